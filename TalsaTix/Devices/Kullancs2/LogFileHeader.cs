/*
 * Holds the fixed 21-byte header at the start of a device log file. It carries the write and read
 * indexes, a record index, a MicroDateTime, a file count, the length of the record data after it,
 * and a structure id. FromBytes reads the fields in the order ToBytes writes them and keeps its
 * input in Adat, which LogFile includes in its checksum. It also derives DTDatumIdo from the
 * device time.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using TalsaTix.Communications;
    using System;
    using System.IO;

    public class LogFileHeader : IPacket
    {
        /// <summary>
        /// Sum of the field widths ToBytes writes. GetSize and GetSizeFromBytes both return it, and
        /// LogFile uses it to locate the checksum and the record data.
        /// </summary>
        public const int Size = 21;

        /// <summary>
        /// ushort.MaxValue here makes LogFile set Serult to 1 and stop parsing.
        /// </summary>
        private ushort _writeIndex;
        private ushort _readIndex;
        private uint _recordIndex;
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        /// <summary>
        /// Number of record bytes after the header and checksum; LogFile copies exactly this many.
        /// </summary>
        private ushort _logFileLength;
        private uint _structureId;
        private DateTime _dtDatumIdo;

        public LogFileHeader()
        {
            // DateTime starts as a MicroDateTime at DateTime.MinValue; FromBytes passes this same
            // instance to the reader and does not create a new one.
            DateTime = new MicroDateTime( System.DateTime.MinValue );
            _writeIndex = 0;
            _readIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            // Empty until FromBytes runs, so a checksum computed before then covers only the
            // record data.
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
            using ( var ms = new MemoryStream( this.GetSize() ) )
            {
                var writer = new BinaryWriter( ms );

                // BinaryWriter writes little-endian: 2, 2 and 4 bytes, then the MicroDateTime
                // bytes, then 1, 2 and 4 bytes.
                writer.Write( WriteIndex );
                writer.Write( ReadIndex );
                writer.Write( RecordIndex );
                writer.Write( this.DateTime.ToBytes() );
                writer.Write( LogFileCount );
                writer.Write( LogFileLength );
                writer.Write( StructureId );

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes( byte[] data )
        {
            if ( data == null )
                throw new ArgumentNullException( "A 'data' értéke null." );

            if ( data.Length < GetSizeFromBytes() )
                throw new PacketException( "A 'data' mérete túl kicsi." );

            // Keeps the array exactly as given; LogFile adds every byte of it into the checksum.
            Adat = data;

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );

                Packets.ReadFromReader( reader, ref _writeIndex );
                Packets.ReadFromReader( reader, ref _readIndex );
                Packets.ReadFromReader( reader, ref _recordIndex );
                Packets.ReadFromReader( reader, _dateTime );
                Packets.ReadFromReader( reader, ref _logFileCount );
                Packets.ReadFromReader( reader, ref _logFileLength );
                Packets.ReadFromReader( reader, ref _structureId );

                // The device time is converted to local time. DateTime keeps the value read, so
                // writing the header again reproduces the bytes that were read.
                DTDatumIdo = DateTime.ToDateTime().ToLocalTime();
            }
        }
    }
}
