/*
 * Converts a packet of two 16-bit values and a byte payload to and from a byte array. ToBytes
 * writes Count, Index and Data in that order, and FromBytes reads them back in the same order.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketSoftwareReceive : IPacket
    {
        /// <summary>
        /// Bytes taken by Count and Index, two ushorts of two bytes each.
        /// </summary>
        public const int BASE_SIZE = 4;

        #region Properties

        public ushort Count { get; private set; }
        public ushort Index { get; private set; }
        public byte[] Data { get; private set; }
        #endregion
        #region ctors
        public DisplayPacketSoftwareReceive()
        {
            Data = new byte[0];
        }

        #endregion

        #region Methods
        public int GetSize()
        {
            return BASE_SIZE + Data.Length;
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE + Data.Length;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memoryStream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(memoryStream);
                writer.Write(Count);
                writer.Write(Index);
                writer.Write(Data);
                writer.Flush();
                // Capacity equals GetSize and exactly that many bytes are written, so the returned
                // buffer fits the packet, e.g. 3 data bytes give 7.
                return memoryStream.GetBuffer();
            }
        }
        public void FromBytes(byte[] data)
        {
            //Megfelelõ adattal vett input.
            if (data == null) throw new ArgumentNullException("Az 'adat' értéke null.");
            // The minimum uses the current Data, so a new instance needs at least 4 bytes.
            if (data.Length < this.GetSizeFromBytes()) throw new ArgumentException("Az 'adat' értéke kisebb a minimálisnál.");

            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(memoryStream);
                this.Count = reader.ReadUInt16();
                this.Index = reader.ReadUInt16();
                // Every byte after the 4-byte header becomes Data; a 4-byte input leaves it empty.
                this.Data = reader.ReadBytes(data.Length - 4);
            }
        }

        #endregion
    }
}
