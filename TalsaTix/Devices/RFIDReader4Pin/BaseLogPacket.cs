/*
 * Represents one reader log entry: a two-byte head of log type and second offset, followed by a
 * type-specific body held in ILog. The typed constructor must run before FromBytes. It picks the
 * body class from the type and stores the base time that FromBytes later shifts by the offsets.
 * FromBytes reads the head, works out the entry's time and lets the body read the rest from the
 * same reader. ToBytes writes the head and body back but no time.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class BaseLogPacket : IPacket
    {
        /// <summary>
        /// Bytes of the head only: LogTipus and SecOffset, one byte each.
        /// </summary>
        public const int BaseSize = 2;

        private UInt32 _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;

        /// <summary>
        /// Built this way, ILog stays null, so the entry reads and writes only its two-byte head.
        /// </summary>
        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt) : this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;

            // Types without a case here, such as 10, keep ILog null and take just BaseSize bytes.
            // The log file reader treats type 10 as a time-offset entry.
            switch (LogTipus)
            {
                case 9:
                    ILog = new DebugPacket();//debug packet
                    break;
                case 1:
                case 2:
                case 3:
                     ILog = new PacketResetLog();//reset packet
                    break;
                case 7:
                    ILog = new PacketDatumIdo();//rendszerido hiba packet
                    break;
                case 20:
                    ILog = new RFIDReader4PinFullStatusPacket();
                    break;

                case 100:
                case 101:
                case 102:
                case 103:
                case 104:
                case 110:
                case 120:
                case 125:
                    ILog = new PacketKartyaSzam();
                    break;

                case 80:
                    ILog = new PacketGomb();
                    break;
                default:
                    break;
            }

            // Stored as the base time. FromBytes adds the offsets to whatever this holds, so it
            // must be set before reading.
            _dtDatumIdo = dt;

        }

        public ILog ILog { get; set; }

        public byte[] Adat { get; private set; }


        public byte LogTipus;

        public UInt32 Sorszam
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
            get
            {
                return _uDatumIdo;
            }
            set
            {
                _uDatumIdo = value;
            }
        }

        /// <summary>
        /// Seconds after the base time, read from the second head byte. SecOffsetExt carries extra
        /// seconds collected from earlier entries.
        /// </summary>
        public byte SecOffset;
        public int SecOffsetExt = 0;

        public UInt32 NaploLogFileRekordId { get; set; }

        public override string ToString()
        {
            // ILog is null for any type without a body class; the log part is then empty.
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", LogTipus, Sorszam, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : string.Empty);
        }


        /// <summary>
        /// The head plus the body's own size, e.g. a 4-byte body gives 6.
        /// </summary>
        public int GetSize()
        {
            if(ILog!=null)
                return ILog.GetSize() + BaseSize;

            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;

            return BaseSize;
        }
        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);
                
                w.Write(LogTipus);
                w.Write(SecOffset);

                if (ILog != null)
                    w.Write(ILog.ToBytes());
                
                w.Flush();
                return m.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < BaseSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream m = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(m);
                Packets.ReadFromReader(r, ref LogTipus);
                Packets.ReadFromReader(r, ref SecOffset);

                // For example, a base of 12:00:00 with SecOffset 30 and SecOffsetExt 600 gives
                // 12:10:30. UDatumIdo is then rebuilt from the shifted time.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);
                UDatumIdo = new MicroDateTime(DTDatumIdo);

                // The body continues from the reader position just after the two head bytes.
                if (ILog != null)
                {
                    Packets.ReadFromReader(r, (IPacket)ILog);
                }
            }
        }


    }
}
