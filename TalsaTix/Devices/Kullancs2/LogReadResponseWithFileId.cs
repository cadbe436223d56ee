/*
 * Wraps a LogFileWithFileId reply behind a leading two-byte WriteIndex. FromBytes reads the index
 * and passes all remaining bytes to the file's FromBytes. Whether the file parsed then shows in
 * its Serult.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using System;
    using System.IO;
    using TalsaTix.Communications;

    public class LogReadResponseWithFileId : IPacket
    {
        public const int Size = 2;

        private ushort _writeIndex;
        private LogFileWithFileId _logFile;

        public byte[] Adat;

        public LogReadResponseWithFileId()
        {
            LogFile = new LogFileWithFileId();
        }

        public ushort WriteIndex
        {
            get
            {
                return _writeIndex;
            }
            set
            {
                _writeIndex = value;
            }
        }

        public LogFileWithFileId LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        public int GetSize()
        {
            // With a fresh LogFileWithFileId this is 2 + 27 = 29, the shortest input FromBytes
            // accepts.
            return LogFile.GetSize() + 2;
        }

        public int GetSizeFromBytes()
        {
            return LogFile.GetSize() + 2;
        }

        public byte[] ToBytes()
        {
            using ( var ms = new MemoryStream( this.GetSize() ) )
            {
                var writer = new BinaryWriter( ms );

                writer.Write( _writeIndex );
                writer.Write( this.LogFile.ToBytes() );

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes( byte[] data )
        {
            if ( data == null )
                throw new ArgumentNullException( "A 'data' értéke null." );

            if ( data.Length < GetSizeFromBytes() )
            {
                throw new PacketException( "A 'data' mérete túl kicsi." );
            }

            Adat = data;

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );

                Packets.ReadFromReader( reader, ref _writeIndex );
                // Example: a 120-byte reply gives 118 bytes to the file. This WriteIndex is kept
                // apart from the one in the file's header.
                LogFile.FromBytes( reader.ReadBytes( data.Length - 2 ) );
            }
        }
    }
}
