/*
 * Wraps a LogFile reply behind a leading two-byte WriteIndex. FromBytes reads the index and hands
 * every remaining byte to LogFile.FromBytes. The result of that parse then shows in LogFile's
 * Serult.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using System;
    using System.IO;
    using TalsaTix.Communications;

    public class LogReadResponse : IPacket
    {
        public const int Size = 2;

        private ushort _writeIndex;
        private LogFile _logFile;

        public byte[] Adat;

        public LogReadResponse()
        {
            LogFile = new LogFile();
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

        public LogFile LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        public int GetSize()
        {
            // 2 bytes of WriteIndex plus the LogFile size; with a fresh LogFile this is 2 + 23 =
            // 25, the shortest input FromBytes accepts.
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
                // Example: a 100-byte reply passes 98 bytes to LogFile. If LogFile.FromBytes
                // throws, Adat and WriteIndex have already been set.
                LogFile.FromBytes( reader.ReadBytes( data.Length - 2 ) );                
            }
        }
    }
}
