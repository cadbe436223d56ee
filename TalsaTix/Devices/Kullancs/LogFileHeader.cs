/*
 * Reads and writes the 13-byte header of a device log file. In order, it holds the write and read
 * indexes, a timestamp, a file count and a file length. FromBytes fills the fields from raw bytes,
 * turns the timestamp into local time in DTDatumIdo and then replaces DateTime with a value built
 * from that local time. As a result, ToBytes called after FromBytes writes the converted time
 * rather than the bytes that were read.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class LogFileHeader : IPacket
    {
        #region Constans

        /// <summary>
        /// Layout: two 2-byte indexes, the timestamp bytes, one count byte and a 2-byte length.
        /// </summary>
        public const int Size = 13;

        #endregion

        #region Private fields

        private UInt16 _writeIndex; //Utolsó kiírt elem idnexe a file-ban.
        private UInt16 _readIndex; //Utolsó kiolvasott elem indexe a file-ból.
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        private UInt16 _logFileLength;
        private DateTime _dtDatumIdo;

        #endregion

        #region Contructor

        public LogFileHeader()
        {
            // FromBytes passes this object to the reader without ref, so it must already exist to
            // be filled in place.
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _writeIndex = 0;
            _readIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            Adat = new byte[]{};
        }
        #endregion

        #region Public Properties

        public ushort WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        public ushort ReadIndex
        {
            get { return _readIndex; }
            set { _readIndex = value; }
        }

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

        public byte LogFileCount
        {
            get { return _logFileCount; }
            set { _logFileCount = value; }
        }

        public ushort LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }

        public byte[] Adat { get; private set; }
        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        #endregion

        #region IPacket Members

        /// <summary>
        /// A packet méretét adja vissza.
        /// </summary>
        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// Teljes packetet átalakítja byte tömbbé.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                // BinaryWriter writes each ushort field as two little-endian bytes.
                bw.Write(WriteIndex);
                bw.Write(ReadIndex);
                bw.Write(DateTime.ToBytes());
                bw.Write(LogFileCount);
                bw.Write(LogFileLength);
                bw.Flush();

                return buffer.GetBuffer();
            }
        }

        /// <summary>
        /// Byte tömbből visszaállítja a Packet objectet.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Longer input is accepted; only the fields up to the 2-byte length are read, and any
            // further bytes are ignored.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;
            using (MemoryStream buffer = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(buffer);

                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, _dateTime);
                Packets.ReadFromReader(br, ref _logFileCount);
                Packets.ReadFromReader(br, ref _logFileLength);

                // ToLocalTime treats a DateTime of Unspecified kind as UTC and returns a Local one
                // unchanged.
                DTDatumIdo = DateTime.ToDateTime().ToLocalTime();
                
                DateTime = new MicroDateTime(DTDatumIdo);
            }
        }

        #endregion
    }
}
