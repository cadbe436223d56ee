/*
 * Decodes and encodes the header at the start of a log file. It holds two 32-bit file indices, a
 * device time, the record count, the byte length of the record area and a one-byte software
 * version. LogFileWithFileId parses this header first and uses LogFileLength to cut out the record
 * bytes and LogFileCount to split them. It also runs its checksum over the header's raw Adat. It
 * takes DTDatumIdo as the base time to which each record's seconds offset is added.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Log file header.
    /// </summary>
    public class LogFileHeaderWithFileId : IPacket
    {
        /// <summary>
        /// 4 + 4 + 6 + 1 + 2 + 1 bytes, in the order ToBytes writes them, which leaves six bytes
        /// for the MicroDateTime; multi-byte values are little-endian, as BinaryWriter writes them.
        /// </summary>
        public const int Size = 18;

        private uint _fileIndex;
        private uint _readFileIndex;
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        private ushort _logFileLength;
        private byte _szoftverVerzio;

        /// <summary>
        /// Helyi dátum.
        /// </summary>
        private DateTime _dtDatumIdo;

        #region Konstruktorok

        public LogFileHeaderWithFileId()
        {
            // DateTime must not be null before FromBytes, because the time is passed without ref
            // and so is read into this existing object rather than replaced.
            this.DateTime = new MicroDateTime(System.DateTime.MinValue);
            this._fileIndex = 0;
            this._readFileIndex = 0;
            this._logFileCount = 0;
            this._logFileLength = 0;
            // Empty until FromBytes runs, so a header that was never parsed adds nothing to the
            // checksum computed in LogFileWithFileId.
            this.Adat = new byte[] { };
        }

        #endregion

        #region Getterek, setterek

        public uint FileIndex
        {
            get { return this._fileIndex; }
            set { this._fileIndex = value; }
        }

        public uint ReadFileIndex
        {
            get { return this._readFileIndex; }
            set { this._readFileIndex = value; }
        }

        public MicroDateTime DateTime
        {
            get { return this._dateTime; }
            set { this._dateTime = value; }
        }

        public byte LogFileCount
        {
            get { return this._logFileCount; }
            set { this._logFileCount = value; }
        }

        public ushort LogFileLength
        {
            get { return this._logFileLength; }
            set { this._logFileLength = value; }
        }

        public byte SzoftverVerzio
        {
            get { return this._szoftverVerzio; }
            set { this._szoftverVerzio = value; }
        }

        public byte[] Adat { get; private set; }

        /// <summary>
        /// Helyi dátum.
        /// </summary>
        public DateTime DTDatumIdo
        {
            get
            {
                return this._dtDatumIdo;
            }
            set
            { this._dtDatumIdo = value; }
        }

        #endregion

        #region Metódúsok

        public int GetSize()
        {
            return LogFileHeaderWithFileId.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogFileHeaderWithFileId.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                br.Write(FileIndex);
                br.Write(ReadFileIndex);
                br.Write(DateTime.ToBytes());
                br.Write(LogFileCount);
                br.Write(LogFileLength);
                br.Write(SzoftverVerzio);
                br.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Input longer than 18 bytes is accepted and kept whole in Adat.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // Read order must stay the same as the write order in ToBytes; the local-time
                // conversion below needs DateTime to be filled first.
                Packets.ReadFromReader(reader, ref this._fileIndex);
                Packets.ReadFromReader(reader, ref this._readFileIndex);
                Packets.ReadFromReader(reader, this._dateTime);
                Packets.ReadFromReader(reader, ref this._logFileCount);
                Packets.ReadFromReader(reader, ref this._logFileLength);
                Packets.ReadFromReader(reader, ref this._szoftverVerzio);

                // Amikor felbontjuk a dátumot, akkor azt helyi időre bontjuk fel!
                this.DTDatumIdo = this.DateTime.ToDateTime().ToLocalTime();
            }
        }

        #endregion
    }
}
