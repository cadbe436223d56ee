/*
 * Parses a device log file whose header is a LogFileHeaderWithFileId: the header, a two-byte
 * checksum, then LogFileLength record bytes copied into RekordData. A WriteIndex of
 * ushort.MaxValue in the header ends parsing with Serult set to 1. A checksum that does not match
 * the header's Adat plus the record bytes sets Serult to 2. It follows LogFile step for step,
 * except for the header type and a fixed part of 27 bytes rather than 23, and it has no Sorszam.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using System;
    using System.IO;
    using TalsaTix.Communications;

    public class LogFileWithFileId : IPacket
    {
        /// <summary>
        /// Length of the checksum after the header; it is added to the header size to find where
        /// record data starts.
        /// </summary>
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;
        private BaseLogPacket[] _baseLogArray;

        public byte[] Adat;

        public LogFileWithFileId()
        {
            _logFileHeader = new LogFileHeaderWithFileId();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            Serult = 0;
            Adat = new byte[0];
        }

        public LogFileHeaderWithFileId LogFileHeader
        {
            get { return _logFileHeader; }
            set { _logFileHeader = value; }
        }

        public byte[] CRC
        {
            get { return _crc; }
            set { _crc = value; }
        }

        public byte[] RekordData
        {
            get { return _rekordData; }
            set { _rekordData = value; }
        }

        public BaseLogPacket[] BaseLogArray
        {
            get { return _baseLogArray; }
            set { _baseLogArray = value; }
        }

        public BaseLogPacket LastStatusLog { get; set; }

        /// <summary>
        /// 0 after construction, 1 for a WriteIndex of ushort.MaxValue, 2 for a checksum mismatch;
        /// it is never reset, so a reused object keeps the earlier value.
        /// </summary>
        public byte Serult { get; set; }

        
        public uint RekordId { get; set; }

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray( Adat );
        }

        public int GetSize()
        {
            Int32 logSize = 0;
            foreach ( BaseLogPacket log in BaseLogArray )
            {
                logSize += log.GetSize();
            }

            // 27 fixed bytes, 4 more than LogFile, before any record sizes; with an empty
            // BaseLogArray this is also the shortest input FromBytes accepts.
            return 27 + logSize;
        }

        public int GetSizeFromBytes()
        {
            Int32 logSize = 0;
            foreach ( BaseLogPacket log in BaseLogArray )
            {
                logSize += log.GetSize();
            }

            return 27 + logSize;
        }

        public byte[] ToBytes()
        {
            using ( var ms = new MemoryStream( this.GetSize() ) )
            {
                var writer = new BinaryWriter( ms );

                writer.Write( LogFileHeader.ToBytes() );
                writer.Write( CRC );
                foreach ( BaseLogPacket log in BaseLogArray )
                {
                    writer.Write( log.ToBytes() );
                }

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

            Adat = data;

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );

                Packets.ReadFromReader( reader, LogFileHeader );
                // Stops before reading the checksum, leaving CRC and RekordData unchanged.
                if ( LogFileHeader.WriteIndex == ushort.MaxValue )
                {
                    Serult = 1;
                    return;
                }
                Packets.ReadFromReader( reader, ref _crc );
                RekordData = new byte[LogFileHeader.LogFileLength];
                // The start offset is the header's own GetSize plus the 2 checksum bytes. data
                // must reach that offset plus LogFileLength, or BlockCopy throws.
                Buffer.BlockCopy( data, LogFileHeader.GetSize() + Size, RekordData, 0, LogFileHeader.LogFileLength );
                if ( !_checkDataCRC() )
                    return;
            }
        }

        /// <summary>
        /// Byte 0 is the sum modulo 256 and byte 1 the XOR of the header's Adat followed by
        /// RekordData. Both must equal the stored CRC bytes; otherwise Serult is set to 2.
        /// </summary>
        private bool _checkDataCRC()
        {
            byte checkCRC0 = 0;
            byte checkCRC1 = 0;
            for ( int i = 0; i < LogFileHeader.Adat.Length; i++ )
            {
                checkCRC0 += LogFileHeader.Adat[i];
                checkCRC1 ^= LogFileHeader.Adat[i];
            }
            for ( int i = 0; i < RekordData.Length; i++ )
            {
                checkCRC0 += RekordData[i];
                checkCRC1 ^= RekordData[i];
            }

            if ( CRC[0] != checkCRC0 || CRC[1] != checkCRC1 )
            {
                Serult = 2;
                return false;
            }
            return true;
        }
    }
}
