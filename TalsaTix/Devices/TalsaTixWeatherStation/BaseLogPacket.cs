    /*
     * Parses and builds one log record: a type byte, a one-byte second offset, then a
     * type-specific body held in ILog. The constructor that takes a type must run before
     * FromBytes. It picks the ILog body class, which fixes how many bytes GetSize and the read
     * expect, so LogFileWithFileId peeks the type byte first. The record's timestamp is not stored
     * in its bytes. FromBytes derives it by adding the offset byte and the carried-in SecOffsetExt
     * to the base time given to the constructor.
     */
    using System;
    using System.IO;
    using TalsaTix.Communications;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class BaseLogPacket : IPacket
        {
            /// <summary>
            /// The parameterless constructor leaves ILog null, so such an instance reads and writes
            /// only the two base bytes.
            /// </summary>
            public BaseLogPacket()
            {
                UDatumIdo = new MicroDateTime();
            }

            public BaseLogPacket(byte type, DateTime dt, int secOffsetExt)
                : this()
            {
                LogTipus = type;
                SecOffsetExt = secOffsetExt;
                switch (LogTipus)
                {
                    case (byte)LogTipusok.Debug:
                        ILog = new DebugPacket();
                        break;
                    case (byte)LogTipusok.Reset:
                    case (byte)LogTipusok.Inic:
                    case (byte)LogTipusok.GyariAllapot:
                        ILog = new PacketResetLog();
                        break;
                    case (byte)LogTipusok.DatumIdo:
                        ILog = new PacketDatumIdo();
                        break;
                    case (byte)LogTipusok.SecOffset:
                        ILog = new SecOffsetPacket();
                        break;
                    case (byte)LogTipusok.WeatherMeasure:
                        ILog = new TalsaTixWeatherStationMeasure130Packet();
                        break;
                    default:
                        // A type of 20, or one inside 60..91 such as 75, selects the full-status
                        // body. Any other unmatched type keeps ILog null, so the record is only
                        // the two base bytes.
                        if (LogTipus == FullStatusLogTipus ||
                            (LogTipus >= FullStatusLogTipusElso && LogTipus <= FullStatusLogTipusUtolso))
                            ILog = new TalsaTixWeatherStationFullStatusPacket();
                        break;
                }

                // Stored as the base time only; FromBytes later shifts it by the offsets.
                _dtDatumIdo = dt;
            }

            #region Type Enums and Constants

            public const int BaseSize = 2;

            private const byte FullStatusLogTipus = 20;
            private const byte FullStatusLogTipusElso = 60;
            private const byte FullStatusLogTipusUtolso = 91;

            #endregion

            #region Fields

            /// <summary>
            /// These are public fields rather than properties because FromBytes passes them by ref
            /// to Packets.ReadFromReader, which properties cannot be.
            /// </summary>
            public byte LogTipus;

            
            public byte SecOffset;
            

            private uint _sorszam;

            private DateTime _dtDatumIdo;
            /// <summary>
            /// Seconds carried in from the latest SecOffset record of the same file. FromBytes adds
            /// them on top of SecOffset, and they are never serialized.
            /// </summary>
            public int SecOffsetExt = 0;
            private MicroDateTime _uDatumIdo;

            #endregion

            #region Properties

            public ILog ILog { get; set; }

            public byte[] Adat { get; private set; }

            // A belső log rekord indexe.
            public uint Sorszam
            {
                get { return _sorszam; }
                set { _sorszam = value; }
            }

            public DateTime DTDatumIdo
            {
                get { return _dtDatumIdo; }
                set { _dtDatumIdo = value; }
            }

            public MicroDateTime UDatumIdo
            {
                get { return _uDatumIdo; }
                set { _uDatumIdo = value; }
            }

            public uint NaploLogFileRekordId { get; set; }

            #endregion

            #region Overrides

            public override string ToString()
            {
                return String.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}",
                    LogTipus,
                    Sorszam,
                    UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"),
                    ILog != null ? ILog.ToString() : String.Empty);
            }
            #endregion

            #region IPacket Members

            /// <summary>
            /// The size depends on ILog, so it is only correct once the type-taking constructor has
            /// chosen the body.
            /// </summary>
            public int GetSize()
            {
                if (ILog != null)
                    return (ILog.GetSize() + BaseSize);
                else
                    return BaseSize;
            }

            public int GetSizeFromBytes()
            {
                if (ILog != null)
                    return (ILog.GetSize() + BaseSize);
                else
                    return BaseSize;
            }

            /// <summary>
            /// Writes in the same order FromBytes reads: type, offset byte, body. DTDatumIdo and
            /// SecOffsetExt are not written, so they are lost on a round trip.
            /// </summary>
            public byte[] ToBytes()
            {
                using (MemoryStream ms = new MemoryStream(GetSize()))
                {
                    BinaryWriter wr = new BinaryWriter(ms);

                    wr.Write(LogTipus);
                    
                    wr.Write(SecOffset);
                    if(ILog != null)
                        wr.Write(ILog.ToBytes());

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                if (data.Length < BaseSize) throw new PacketException("A 'data' mérete túl kicsi.");

                // Keeps a reference to the caller's array, not a copy.
                Adat = data;
                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    Packets.ReadFromReader(rd, ref LogTipus);

                    Packets.ReadFromReader(rd, ref SecOffset);  
                    
                    // Example: base 12:00:00, SecOffsetExt 300 and offset byte 7 give 12:05:07.
                    // Because the sum is added to the current DTDatumIdo, a second call on the
                    // same instance shifts the time again.
                    DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);

                    UDatumIdo = new MicroDateTime(DTDatumIdo);

                    // The body is read from the bytes that follow the two base bytes; with no
                    // body, nothing past them is read.
                    if (ILog != null)
                        Packets.ReadFromReader(rd, (ILog as IPacket));
                }
            }

            #endregion
        }
    }
