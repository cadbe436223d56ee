using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// 18-byte header, little-endian: uint32 FileIndex, uint32 ReadFileIndex, a 4-byte
    /// MicroDateTime, byte LogFileCount, ushort LogFileLength, byte SzoftverVerzio.
    /// </summary>
    public class LogFileHeaderWithFileId : IPacket
    {
        public const int Size = 18;

        private uint _fileIndex;
        private uint _readFileIndex;
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        private ushort _logFileLength;
        private byte _szoftverVerzio;
        private DateTime _dtDatumIdo;

        public LogFileHeaderWithFileId()
        {
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _fileIndex = 0;
            _readFileIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            Adat = new byte[0];
        }

        /// <summary>
        /// byte 0 - Hex hibajelzo
        /// byte 1 - "<"
        /// byte 2 - Hex hibajelzo
        /// byte 3 - "<"
        /// byte 4 - Az Adat elejeig számolva a log file indexe. 
        /// byte 4:byte 7 
        ///             - a Log beolvasási pozícióját (íráncsal egyben, ez a meglévő logsorok!) adja meg
        ///             - beolvasási cím = indexedLogFileHeader.Index * 255 + indexedLogFileHeader.FileRemaining
        /// byte 8:11  - olvasott Logfile indexe
        /// byte 12:15 - MicroDateTime
        /// 	byte 0:3 - Unix Idő int32-ben UTC +03:00 MOSZKVA
        /// 		byte 0 - SZ min
        /// 		byte 1 - PERC min
        /// 		byte 2 - ÓRA min
        /// 		byte 3 - NAP min
        /// byte 16 - logFile Index > 255
        /// byte 17 - Log verzió
        /// </summary>
        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        public uint ReadFileIndex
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

        public ushort LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }

        public byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }

        public byte[] Adat
        {
            get;
            private set;
        }


        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        #region IPacket tagjai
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
            using (var stream = new MemoryStream(this.GetSize()))
            {
                var writer = new BinaryWriter(stream);

                writer.Write(this.FileIndex);
                writer.Write(this.ReadFileIndex);
                writer.Write(this.DateTime.ToBytes());
                writer.Write(this.LogFileCount);
                writer.Write(this.LogFileLength);
                writer.Write(this.SzoftverVerzio);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException(@"A 'data' mérete túl kicsi.");

            // Adat keeps the caller's whole array, not just 18 bytes, and the block checksum is
            // computed over it.
            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _fileIndex);
                Packets.ReadFromReader(reader, ref _readFileIndex);
                Packets.ReadFromReader(reader, this._dateTime);
                Packets.ReadFromReader(reader, ref _logFileCount);
                Packets.ReadFromReader(reader, ref _logFileLength);
                Packets.ReadFromReader(reader, ref _szoftverVerzio);

                // The raw time is turned into local time; DateTime keeps the value as received.
                // Entry times are built on DTDatumIdo.
                DTDatumIdo = DateTime.ToDateTime().ToLocalTime();

            }
        }
        #endregion
    }
}
