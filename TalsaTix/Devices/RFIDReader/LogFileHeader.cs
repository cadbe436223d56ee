using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// LogFile fejléce.
    /// </summary>
    public class LogFileHeader : IPacket
    {
        /// <summary>
        /// 13 bytes: write index 2, read index 2, MicroDateTime, count 1 and record length 2; the
        /// MicroDateTime must therefore take 6 bytes.
        /// </summary>
        public const int Size = 13;

        // A következő beírandó rekord indexe.
        private ushort _writeIndex;
        // Az utolsó leolvasott rekord indexe.
        private ushort _readIndex;
        // Utolsó frissítés dátum-idejéből, az első log rekord bejegyzés dátumából álló MicroDateTime struktúra.
        private MicroDateTime _dateTime;
        // Logfile-ban rekordok száma.
        private byte _logFileCount;
        // Logfile rekord adat hossza.
        private ushort _logFileLength;

        private DateTime _dtDatumIdo;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public LogFileHeader()
        {
            // MinValue serves as the "no time read yet" state until FromBytes fills it in.
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _writeIndex = 0;
            _readIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
        }

        /// <summary>
        /// Az adott tartalom.
        /// </summary>
        public ushort WriteIndex
        {
            get
            {
                return _writeIndex;
            }
            set
            {
                _writeIndex = value;
            }
        }

        /// <summary>
        /// Az adott tartalom.
        /// </summary>
        public ushort ReadIndex
        {
            get
            {
                return _readIndex;
            }
            set
            {
                _readIndex = value;
            }
        }

        /// <summary>
        /// Az adott tartalom.
        /// </summary>
        public MicroDateTime DateTime
        {
            get
            {
                return _dateTime;
            }
            set
            {
                _dateTime = value;
            }
        }

        /// <summary>
        /// Az adott tartalom.
        /// </summary>
        public byte LogFileCount
        {
            get
            {
                return _logFileCount;
            }
            set
            {
                _logFileCount = value;
            }
        }

        /// <summary>
        /// Az adott tartalom.
        /// </summary>
        public ushort LogFileLength
        {
            get
            {
                return _logFileLength;
            }
            set
            {
                _logFileLength = value;
            }
        }

        /// <summary>
        /// A beérkezett adatcsomag.
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }

        /// <summary>
        /// A fejléchez tartozó dátum-idő.
        /// </summary>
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

        /// <summary>
        /// Az objektum aktuális hossza.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Az adatcsomag hossza, jelen esetben fix 13 byte.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSizeFromBytes()
        {
            return Size;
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
                // The field order here must match FromBytes and the device layout; the bytes also
                // feed into the LogFile checksum.
                bw.Write(WriteIndex);
                bw.Write(ReadIndex);
                bw.Write(DateTime.ToBytes());
                bw.Write(LogFileCount);
                bw.Write(LogFileLength);
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// A byte array alapján hozzáadja az adatokat az objektumhoz, jelen esetben fix 13 byte-ot.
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

            // The raw header bytes are kept because LogFile adds them into its checksum, so they
            // must be set before that check runs.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _readIndex);
                // No ref here: the MicroDateTime instance is filled in place, so it must not be
                // null.
                Packets.ReadFromReader(br, _dateTime);
                Packets.ReadFromReader(br, ref _logFileCount);
                // LogFileLength is the byte length of the record area that follows the header and
                // CRC, and LogFileCount is the number of records in it.
                Packets.ReadFromReader(br, ref _logFileLength);
                // Refreshed on every parse so it always matches DateTime.
                DTDatumIdo = DateTime.ToDateTime();
            }
        }
    }
}
