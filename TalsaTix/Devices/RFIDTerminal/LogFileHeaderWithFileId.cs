/*
 * Fixed-size header at the start of a log file. It holds two 32-bit file indexes, a MicroDateTime,
 * the entry count, the byte length of the entry area and a software version byte. ToBytes and
 * FromBytes use the same field order. After reading, FromBytes derives DTDatumIdo, which
 * LogFileWithFileId passes to every entry as its base time. It also keeps the raw input in Adat,
 * which the file's checksum covers.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class LogFileHeaderWithFileId : IPacket
    {
        /// <summary>
        /// The plain fields take 4 + 4 + 1 + 2 + 1 = 12 bytes; the remaining 6 of Size belong to
        /// the MicroDateTime.
        /// </summary>
        public const int Size = 18;

        private UInt32 _fileIndex;
        private UInt32 _readFileIndex;
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        private UInt16 _logFileLength;
        private byte _szoftverVerzio;
        private DateTime _dtDatumIdo;
        
        public LogFileHeaderWithFileId()
        {
            // The property named DateTime hides the System type inside this class, so the type
            // must be written in full here and below. FromBytes fills this object in place, so it
            // must not be left null.
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _fileIndex = 0;
            _readFileIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            Adat = new byte[0];
        }
        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }
        public UInt32 ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }
        public MicroDateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }
        public byte LogFileCount
        {
            get { return _logFileCount; }
            set { _logFileCount = value; }
        }
        public UInt16 LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }
        public byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }
        public byte[] Adat { get;private set; }
        public DateTime DTDatumIdo { get { return _dtDatumIdo; } set { _dtDatumIdo = value; } }
        /// <summary>
        /// Must be set before FromBytes. When it is true, the time read from the device is
        /// discarded and replaced by the server's local clock.
        /// </summary>
        public bool IsSzerverDatumIdo { get; set; }

        #region IPacket members
        public int GetSize()
        {
            return Size;
        }
        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(FileIndex);
                writer.Write(ReadFileIndex);
                writer.Write(DateTime.ToBytes());
                writer.Write(LogFileCount);
                writer.Write(LogFileLength);
                writer.Write(SzoftverVerzio);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _fileIndex);
                Packets.ReadFromReader(reader, ref _readFileIndex);
                // The field is passed without ref, so the existing _dateTime object is filled
                // rather than replaced.
                Packets.ReadFromReader(reader, _dateTime);
                Packets.ReadFromReader(reader, ref _logFileCount);
                Packets.ReadFromReader(reader, ref _logFileLength);
                Packets.ReadFromReader(reader, ref _szoftverVerzio);

                DTDatumIdo = DateTime.ToDateTime();

                if (IsSzerverDatumIdo)
                {
                    DTDatumIdo = System.DateTime.Now;
                    DateTime = new MicroDateTime(DTDatumIdo);
                }
            }
        }
        #endregion
    }
}
