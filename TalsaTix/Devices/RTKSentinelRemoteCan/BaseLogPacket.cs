/*
 * Holds one log entry: a two-byte head (type byte, then a seconds offset byte), optionally
 * followed by a typed body. The constructor that takes a type chooses the body object from the
 * type byte and stores a base time. FromBytes then reads the head, shifts that base time by the
 * offsets and passes the rest of the stream to the body. GetSize and ToBytes use the same layout,
 * so an entry's full length is always its body size plus two.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class BaseLogPacket : IPacket
    {
        /// <summary>
        /// Extra seconds added on top of SecOffset when the entry time is computed; the caller
        /// supplies it at construction.
        /// </summary>
        public int SecOffsetExt = 0;

        public const int BaseSize = 2;  //Type: byte (1 byte), SecOffset: byte (1 byte)

        public byte LogTipus;

        public byte SecOffset;

        private uint _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;

        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt) : this()
        {
            LogTipus = type;
            
            SecOffsetExt = secOffsetExt;

            // Types not listed leave ILog null, so the entry is just the two head bytes and
            // FromBytes reads no body; types 1, 2 and 3 share one body class.
            switch (LogTipus)
            {
                case 9:
                    ILog = new DebugPacket();
                    break;
                case 1:
                case 2:
                case 3:
                    ILog = new PacketResetLog();
                    break;
                case 7:
                    ILog = new PacketDatumIdo();
                    break;
                case 20:
                    ILog = new RTKSentinelRemoteCanFullStatusPacket();
                    break;
            }

            // This is the base time that FromBytes shifts by the offsets, so it must be in place
            // before FromBytes runs.
            _dtDatumIdo = dt;
        }


        public uint Sorszam
        {
            get { return _sorszam; }
            set { _sorszam = value; }
        }

        public ILog ILog
        {
            get;
            set;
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

        public byte[] Adat
        {
            get;
            private set;
        }
            
        /// <summary>
        /// A Log file sorszáma, amiben a rekord van.
        /// </summary>
        public uint NaploLogFileRekordId { get; set; }

        public override string ToString()
        {
            return 
            $"LogType:{LogTipus}; Index:{Sorszam}; UTC:{UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss")}; Log:{(ILog != null ? ILog.ToString() : string.Empty)}";
        }


        #region IPacket tagjai

        public int GetSize()
        {
            // For example, a type 1 entry with a PacketResetLog body gives 8 + 2 = 10 bytes.
            if (ILog != null)
                return ILog.GetSize() + 2;
            else
                return 2;
        }

        public int GetSizeFromBytes()
        {
            if (ILog != null)
                return ILog.GetSize() + 2;
            else
                return 2;
        }

        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream(this.GetSize()))
            {
                var writer = new BinaryWriter(stream);

                writer.Write(this.LogTipus);
                writer.Write(this.SecOffset);

                if (ILog != null)
                    writer.Write(ILog.ToBytes());

                writer.Flush();

                // GetBuffer returns the stream's internal array, whose capacity was set from
                // GetSize.
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");

            // Only the two head bytes are required at this point; the body length is not checked
            // here.
            if (data.Length < BaseSize)
                throw new PacketException(@"A 'data' mérete túl kicsi.");

            // Adat keeps a reference to the caller's array, not a copy.
            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref this.LogTipus);
                Packets.ReadFromReader(reader, ref this.SecOffset);
                // The shift is applied to the current DTDatumIdo, and UDatumIdo is then rebuilt
                // from the result; for example, a base of 10:00:00 with SecOffset 5 and
                // SecOffsetExt 120 gives 10:02:05.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt); //Az inicializálás előtti datumidőknél nem jó
                                                                            //meg nem is kell, saját dátummal van ellátva
                                                                           
                UDatumIdo = new MicroDateTime(DTDatumIdo);


                // The body is read from the same stream, so it must start directly after the two
                // head bytes.
                if (ILog != null)
                {
                    Packets.ReadFromReader(reader, ILog);
                }
            }
        }
        #endregion
    }
}
