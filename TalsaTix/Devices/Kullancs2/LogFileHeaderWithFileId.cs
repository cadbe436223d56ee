/*
 * Converts a 25-byte log file header to and from a little-endian byte array using BinaryWriter and
 * BinaryReader. ToBytes and FromBytes handle the fields in the same sequence. FromBytes fills the
 * fields in place, including the MicroDateTime object the constructor creates, so that object must
 * exist before any read. After reading, FromBytes also keeps the raw input in Adat and sets
 * DTDatumIdo to a local-time copy of the device time.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using TalsaTix.Communications;
    using System;
    using System.IO;

    /// <summary>
    /// Same layout as LogFileHeader, with a 4-byte FileIndex after ReadIndex. That makes it 25
    /// bytes instead of 21.
    /// </summary>
    public class LogFileHeaderWithFileId : IPacket
    {
        /// <summary>
        /// Worked total: 2 (WriteIndex) + 2 (ReadIndex) + 4 (FileIndex) + 4 (RecordIndex) + 6
        /// (MicroDateTime) + 1 (LogFileCount) + 2 (LogFileLength) + 4 (StructureId) = 25.
        /// </summary>
        public const int Size = 25;

        private ushort _writeIndex;
        private ushort _readIndex;
        private uint _fileIndex;
        private uint _recordIndex;
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        private ushort _logFileLength;
        private uint _structureId;
        private DateTime _dtDatumIdo;

        /// <summary>
        /// Until FromBytes runs, StructureId is 0, DTDatumIdo is DateTime.MinValue and Adat is an
        /// empty array rather than null.
        /// </summary>
        public LogFileHeaderWithFileId()
        {
            DateTime = new MicroDateTime( System.DateTime.MinValue );
            _writeIndex = 0;
            _readIndex = 0;
            _fileIndex = 0;
            _recordIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            Adat = new byte[0];
        }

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

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        public uint RecordIndex
        {
            get { return _recordIndex; }
            set { _recordIndex = value; }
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

        public uint StructureId
        {
            get { return _structureId; }
            set { _structureId = value; }
        }

        /// <summary>
        /// Holds the exact array passed to FromBytes, so bytes past the 25th are kept here even
        /// though no field reads them.
        /// </summary>
        public byte[] Adat { get; private set; }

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
            // The stream starts with capacity 25, and GetBuffer returns its whole internal array,
            // so the result is exactly 25 bytes only while the writes add up to that capacity.
            using ( var ms = new MemoryStream( this.GetSize() ) )
            {
                var writer = new BinaryWriter( ms );

                // BinaryWriter writes each integer little-endian, so a WriteIndex of 0x0102
                // becomes the bytes 02 01.
                writer.Write( WriteIndex );
                writer.Write( ReadIndex );
                writer.Write( FileIndex );
                writer.Write( RecordIndex );
                writer.Write( this.DateTime.ToBytes() );
                writer.Write( LogFileCount );
                writer.Write( LogFileLength );
                writer.Write( StructureId );

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// The field order must stay the same as in ToBytes, with FileIndex third.
        /// </summary>
        public void FromBytes( byte[] data )
        {
            if ( data == null )
                throw new ArgumentNullException( "A 'data' értéke null." );

            // Both checks run before any field changes, so a rejected call leaves the previous
            // values intact.
            if ( data.Length < GetSizeFromBytes() )
                throw new PacketException( "A 'data' mérete túl kicsi." );

            Adat = data;

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );

                Packets.ReadFromReader( reader, ref _writeIndex );
                Packets.ReadFromReader( reader, ref _readIndex );
                Packets.ReadFromReader( reader, ref _fileIndex );
                Packets.ReadFromReader( reader, ref _recordIndex );
                // This reads into the existing _dateTime instance, which the constructor always
                // creates.
                Packets.ReadFromReader( reader, _dateTime );
                Packets.ReadFromReader( reader, ref _logFileCount );
                Packets.ReadFromReader( reader, ref _logFileLength );
                Packets.ReadFromReader( reader, ref _structureId );

                // The time is stored as local time. DateTime keeps the raw device time.
                DTDatumIdo = DateTime.ToDateTime().ToLocalTime();
            }
        }
    }
}
