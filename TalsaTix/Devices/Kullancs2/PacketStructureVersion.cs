/*
 * Holds a single 4-byte StructureVersion, which BaseLogPacket uses as the body of its
 * structure-version log types. ToBytes writes the uint little-endian through BinaryWriter and
 * FromBytes reads it back. FromBytes also keeps its input in Adat.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using TalsaTix.Communications;
    using System;
    using System.IO;

    public class PacketStructureVersion : ILog, IPacket
    {
        public const int BaseSize = 4;

        private uint _structureVersion;

        public PacketStructureVersion()
        {
            Adat = new byte[0];
        }

        public uint StructureVersion
        {
            get { return this._structureVersion; }
            set { this._structureVersion = value; }
        }

        public byte[] Adat { get; private set; }

        public int GetSize()
        {
            // Fixed at BaseSize, so a BaseLogPacket with this body is 6 bytes in the device layout
            // and 15 in the database layout.
            return 4;
        }

        public int GetSizeFromBytes()
        {
            return 4;
        }

        public byte[] ToBytes()
        {
            using ( var ms = new MemoryStream( this.GetSize() ) )
            {
                var writer = new BinaryWriter( ms );

                writer.Write( this.StructureVersion );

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

            // Keeps the whole input array, even when it is longer than the 4 bytes read.
            Adat = data;

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );

                Packets.ReadFromReader( reader, ref this._structureVersion );
            }
        }
    }
}
