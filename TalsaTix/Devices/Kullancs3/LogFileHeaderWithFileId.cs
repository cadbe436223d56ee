/*
 * Describes the 18-byte header at the start of a log file read from the device: two file indexes,
 * a MicroDateTime stamp, the record count, the byte length of the record area and a software
 * version byte. LogFileWithFileId parses it first. It uses LogFileCount and LogFileLength to copy
 * and split the records, and DTDatumIdo as the base time of every record. FromBytes keeps the raw
 * input in Adat, over which the file checksum is computed.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix;

namespace TalsaTix.Devices.Kullancs3
{
    /// <summary>
    /// A LogFileWithFileId fejléce.
    /// </summary>
    public class LogFileHeaderWithFileId : IPacket
    {
        /// <summary>
        /// Fejrész mérete
        /// </summary>
        public const int Size = 18;

        /// <summary>
        /// A készüléken lévő fájl sorszáma
        /// </summary>
        private UInt32 _fileIndex;

        /// <summary>
        /// A kiolvasandó fájl sorszáma
        /// </summary>
        private UInt32 _readFileIndex;

        /// <summary>
        /// A fájl dátumideje micro formátumban
        /// </summary>
        private MicroDateTime _dateTime;

        /// <summary>
        /// A fájl legyártásának a dátumideje
        /// </summary>
        private DateTime _dtDatumIdo;

        /// <summary>
        /// napló bejegyzések száma
        /// </summary>
        private byte _logFileCount;

        /// <summary>
        /// a log fájl mérete byteban
        /// </summary>
        private UInt16 _logFileLength; //byte

        //3.15-től
        private byte _szoftverVerzio;

        public LogFileHeaderWithFileId()
        {
            // Starts at DateTime.MinValue; _dtDatumIdo stays at its default until FromBytes runs.
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _fileIndex = 0;
            _readFileIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            // Empty rather than null, so a checksum loop over Adat sees zero bytes on an unparsed
            // header.
            Adat = new byte[0];
        }
        #region Property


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

        //3.15-től
        public byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }

        public byte[] Adat { get; private set; }

        #endregion

        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        public int GetSize()
        {
            return LogFileHeaderWithFileId.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogFileHeaderWithFileId.Size;
        }

        /// <summary>
        /// Writes the fields in the order FromBytes reads them, little-endian as BinaryWriter does:
        /// 4 + 4 bytes of indexes, the time stamp, then 1 + 2 + 1 bytes. With Size at 18, this
        /// leaves 6 bytes for the time stamp, the same as the SIZE of PacketDatumIdo.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(FileIndex);
                bw.Write(ReadFileIndex);
                bw.Write(DateTime.ToBytes());

                bw.Write(this.LogFileCount);
                bw.Write(this.LogFileLength);
                bw.Write(this.SzoftverVerzio);
                bw.Flush();
                
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                Packets.ReadFromReader(br, ref _fileIndex);

                Packets.ReadFromReader(br, ref _readFileIndex);

                // Passed without ref, so the value is read into the instance the constructor
                // created; that instance is never replaced here.
                Packets.ReadFromReader(br, _dateTime);

                Packets.ReadFromReader(br, ref _logFileCount);

                Packets.ReadFromReader(br, ref _logFileLength);

                Packets.ReadFromReader(br, ref _szoftverVerzio);
                
                // Converted to local time; this value becomes the base time that LogFileWithFileId
                // adds each record's offset to.
                this.DTDatumIdo = this.DateTime.ToDateTime().ToLocalTime();
            }
        }
    }
}
