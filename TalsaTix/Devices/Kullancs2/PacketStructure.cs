/*
 * Serializes a list of Structure entries behind a start-index byte and a count byte. ToBytes
 * writes StartIndex, Count and each entry's bytes in list order. FromBytes reads only StartIndex
 * and leaves ListStructure unchanged, so the count byte and any entry bytes in the input are not
 * read.
 */
namespace TalsaTix.Devices.Kullancs2
{
    using TalsaTix.Communications;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class PacketStructure : IPacket
    {
        public const int BaseSize = 2;

        private byte _startIndex;

        private List<Structure> _listStructure;

        public PacketStructure()
        {
            ListStructure = new List<Structure>();
        }        

        public byte StartIndex
        {
            get { return _startIndex; }
            set { _startIndex = value; }
        }

        /// <summary>
        /// Cast to byte, so 256 entries would be written as 0 and 300 as 44.
        /// </summary>
        public byte Count
        {
            get { return (byte)ListStructure.Count; }
        }

        public List<Structure> ListStructure
        {
            get { return _listStructure; }
            set { _listStructure = value; }
        }

        public int GetSize()
        {
            int structureSize = 0;

            // Assumes every entry is as long as the first: three entries of 10 bytes give 2 + 30 =
            // 32.
            if ( ListStructure.Count > 0 )
                structureSize = ListStructure.Count * ListStructure[0].GetSize();

            return BaseSize + structureSize;
        }

        public int GetSizeFromBytes()
        {
            // Only the two leading bytes are required, whatever the list holds.
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using ( var ms = new MemoryStream( this.GetSize() ) )
            {
                var writer = new BinaryWriter( ms );

                writer.Write( StartIndex );
                writer.Write( Count );

                for ( int i = 0; i < ListStructure.Count; i++ )
                {
                    writer.Write( ListStructure[i].ToBytes() );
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

            using ( var ms = new MemoryStream( data ) )
            {
                var reader = new BinaryReader( ms );                

                Packets.ReadFromReader( reader, ref _startIndex );                
            }
        }
    }
}
