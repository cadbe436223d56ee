/*
 * Carries one status byte, Success, written and read as a single byte.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using TalsaTix.Communications;
    using System;
    using System.IO;

    public class PacketStructureVersionResponse : IPacket
    {
        /// <summary>
        /// GetSize and GetSizeFromBytes both return this. FromBytes therefore accepts any input of
        /// at least one byte and reads only the first.
        /// </summary>
        public const int Size = 1;

        private byte _success;

        public PacketStructureVersionResponse()
        {

        }

        public byte Success
        {
            get { return this._success; }
            set { this._success = value; }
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

                writer.Write( this.Success );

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

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );

                Packets.ReadFromReader( reader, ref this._success );
            }
        }
    }
}
