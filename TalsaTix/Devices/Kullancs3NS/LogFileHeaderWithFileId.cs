/*
 * Reads and writes the 18-byte header at the front of a log file block. The fields are laid out in
 * order: two 4-byte indexes, a 6-byte MicroDateTime, a 1-byte record count, a 2-byte record data
 * length and a 1-byte software version, with the multi-byte values little-endian as BinaryWriter
 * writes them. FromBytes fills the fields in that order and then derives DTDatumIdo as a local
 * time. LogFileWithFileId uses LogFileCount and LogFileLength to cut and split its record data. It
 * uses DTDatumIdo as the base time of every record and includes Adat in its checksum.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    public class LogFileHeaderWithFileId : IPacket
    {
        /// <summary>
        /// 4 + 4 + 6 + 1 + 2 + 1 = 18 bytes.
        /// </summary>
        public const int Size = 18;
        private uint _fileIndex;             // 4 byte
        private uint _readFileIndex;         // 4 byte
        private MicroDateTime _dateTime;        // 6 byte
        private byte _logFileCount;             // 1 byte
        private ushort _logFileLength;            // 2 byte
        private byte _szoftverVerzio;           // 1 byte

        #region Constructors
        public LogFileHeaderWithFileId()
        {
            // Creates the timestamp object up front because FromBytes reads into this existing
            // instance.
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _fileIndex = 0;
            _readFileIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            // An empty Adat means the checksum in LogFileWithFileId adds nothing for the header
            // until a read has happened.
            Adat = new byte[0];
            
        }

        #endregion

        #region Properties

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


        public byte[] Adat { get; private set; }
        public DateTime DTDatumIdo { get; set; }

        #endregion


        #region Methods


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
            using (var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                brOut.Write(FileIndex);
                brOut.Write(ReadFileIndex);
                brOut.Write(DateTime.ToBytes());      // 6
                brOut.Write(LogFileCount);
                brOut.Write(LogFileLength);
                brOut.Write(SzoftverVerzio);
                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            // Adat keeps the array exactly as passed, whatever its length.
            Adat = data;

            using (var msIn = new MemoryStream(data))
            {
                var brIn = new BinaryReader(msIn);
                Packets.ReadFromReader(brIn, ref _fileIndex);
                Packets.ReadFromReader(brIn, ref _readFileIndex);
                // There is no ref here: the timestamp is filled in place, so _dateTime must not be
                // null at this point.
                Packets.ReadFromReader(brIn, _dateTime);
                Packets.ReadFromReader(brIn, ref _logFileCount);
                Packets.ReadFromReader(brIn, ref _logFileLength);
                Packets.ReadFromReader(brIn, ref _szoftverVerzio);

                // Converts to the machine's local time; BaseLogPacket adds the record offsets to
                // this local value.
                DTDatumIdo = DateTime.ToDateTime().ToLocalTime();


            }

        }
        #endregion
    }
}
