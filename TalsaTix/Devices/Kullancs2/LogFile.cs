/*
 * Parses one log file read from the device: a LogFileHeader, a two-byte checksum, then
 * LogFileLength bytes of record data. If the header's WriteIndex is ushort.MaxValue, FromBytes
 * sets Serult to 1 and stops. Otherwise it copies the record bytes into RekordData and checks
 * them, together with the header's raw bytes, against the checksum, setting Serult to 2 on a
 * mismatch. Records stay as raw bytes in RekordData; BaseLogArray only feeds sizing and ToBytes.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using System;
    using System.IO;
    using TalsaTix.Communications;

    public class LogFile : IPacket
    {
        /// <summary>
        /// Length of the checksum after the header; FromBytes adds it to the header size to find
        /// where record data starts.
        /// </summary>
        public const int Size = 2;

        private LogFileHeader _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;
        private BaseLogPacket[] _baseLogArray;

        public byte[] Adat;

        public LogFile()
        {
            _logFileHeader = new LogFileHeader();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            Serult = 0;
            Adat = new byte[0];
        }

        public LogFileHeader LogFileHeader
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
        /// 0 after construction, 1 when the header's WriteIndex is ushort.MaxValue, 2 on a checksum
        /// mismatch; a successful FromBytes leaves the previous value in place.
        /// </summary>
        public byte Serult { get; set; }

        public uint Sorszam { get; set; }
        public uint RekordId { get; set; }

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray( Adat );
        }
        
        /// <summary>
        /// The 23 fixed bytes are the 21-byte header plus the 2-byte checksum; two 6-byte records
        /// would make 35.
        /// </summary>
        public int GetSize()
        {
            Int32 logSize = 0;
            foreach ( BaseLogPacket log in BaseLogArray )
            {
                logSize += log.GetSize();
            }

            return 23 + logSize;
        }

        public int GetSizeFromBytes()
        {
            Int32 logSize = 0;
            foreach ( BaseLogPacket log in BaseLogArray )
            {
                logSize += log.GetSize();
            }

            return 23 + logSize;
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

            // With an empty BaseLogArray the minimum is 23 bytes; the record length from the
            // header is not part of this check.
            if ( data.Length < GetSizeFromBytes() )
                throw new PacketException( "A 'data' mérete túl kicsi." );

            Adat = data;

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );

                Packets.ReadFromReader( reader, LogFileHeader );
                // Parsing ends here, leaving CRC and RekordData as they were before the call.
                if ( LogFileHeader.WriteIndex == ushort.MaxValue )
                {
                    Serult = 1;
                    return;
                }
                Packets.ReadFromReader( reader, ref _crc );
                RekordData = new byte[LogFileHeader.LogFileLength];
                // Record data starts at offset 21 + 2 = 23. If data holds fewer than 23 +
                // LogFileLength bytes, BlockCopy throws.
                Buffer.BlockCopy( data, LogFileHeader.GetSize() + Size, RekordData, 0, LogFileHeader.LogFileLength );
                if ( !_checkDataCRC() )
                    return;
            }
        }

        /// <summary>
        /// Computes two bytes over the header's Adat followed by RekordData: byte 0 is the sum
        /// modulo 256 and byte 1 the XOR of every byte. Example: bytes 0x03 and 0xFF give 0x02 and
        /// 0xFC.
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
