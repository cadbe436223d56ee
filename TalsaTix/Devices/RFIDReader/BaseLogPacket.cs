using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// One log record: a type byte, a seconds offset byte, then a body chosen by the type.
    /// </summary>
    public class BaseLogPacket : IPacket
    {
        public const int BaseSize = 2;

        public byte LogTipus;
        public byte SecOffset;

        private uint _logIndex;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;

        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        public BaseLogPacket(byte type, DateTime dt)
            : this()
        {
            LogTipus = type;
            // Any type not listed leaves ILog null, so only the 2-byte header is read and the next
            // record's reading starts straight after it.
            switch (LogTipus)
            {
                case 1:
                case 2:
                    ILog = new PacketResetLog();
                    break;
                case 6:
                    ILog = new DebugPacket();
                    break;
                case 10:
                case 101:
                case 110:
                case 120:
                case 130:
                    ILog = new RFIDReaderStatusBasePacket();
                    break;
                case 100:
                case 102:
                    ILog = new PacketKartyaSzam();
                    break;
            }
            // The base time of the record; FromBytes adds SecOffset to it.
            _dtDatumIdo = dt;
        }

        /// <summary>
        /// Az adott tartalom.
        /// </summary>
        public ILog ILog
        {
            get;
            set;
        }

        /// <summary>
        /// A beérkezett adatcsomag. Tartalma: byte-ok tömbje.
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }

        /// <summary>
        /// A Log rekordazonosítója.
        /// </summary>
        public uint LogIndex
        {
            get
            {
                return _logIndex;
            }
            set
            {
                _logIndex = value;
            }
        }

        public DateTime DTDatumIdo
        {
            get
            {
                return _dtDatumIdo;
            }
            set
            {
                _dtDatumIdo = value;
            }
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

        public UInt32 NaploLogFileRekordId
        {
            get;
            set;
        }

        /// <summary>
        /// String-é alakítja a csomag adatait.
        /// </summary>
        /// <returns>A String.</returns>
        public override string ToString()
        {
            // ILog is null for a type with no body; the Log part is then empty.
            return String.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", LogTipus, LogIndex, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : String.Empty);
        }

        /// <summary>
        /// Az objektum aktuális hossza.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSize()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

        /// <summary>
        /// Az adatcsomag hossza a Length értéke alapján.
        /// Akkor hasznos, ha a FromBytes metódus 'data' tömbméretét akarjuk kiszámolni.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSizeFromBytes()
        {
            // Before FromBytes a DebugPacket body has Length 0, so this gives 2 + 0 and the real
            // debug length is learned only while reading.
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

        /// <summary>
        /// Az objektum byte reprezentációja.
        /// </summary>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(LogTipus);
                bw.Write(SecOffset);
                if (ILog != null)
                    bw.Write(ILog.ToBytes());
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// A byte array alapján hozzáadja az adatokat az objektumhoz.
        /// </summary>
        /// <param name="data">A byte array.</param>
        /// Akkor dobódik, ha a 'data' értéke null.
        /// <exception cref="System.ArgumentNullException"></exception>
        /// Akkor dobódik, ha a 'data' nem tartalmaz nulla megjelenítésű adatot v. ha a 'data' mérete kisebb, mint amit a 'GetSize' visszaadott.
        /// <exception cref="Quarinor.Communications.PacketException"></exception>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // This overwrites the type that was given to the constructor, but the body type
                // chosen there is not changed.
                Packets.ReadFromReader(br, ref LogTipus);
                Packets.ReadFromReader(br, ref SecOffset);
                // The timestamp is the header time plus up to 255 seconds, e.g. base 10:00:00 with
                // offset 75 gives 10:01:15.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset);
                UDatumIdo = new MicroDateTime(DTDatumIdo);
                if (ILog != null)
                    Packets.ReadFromReader(br, ILog);
            }
        }
    }
}
