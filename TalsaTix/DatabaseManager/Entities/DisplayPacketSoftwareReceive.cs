/*
 * Holds a ushort count, a ushort index and the block bytes, in the same order in which
 * DisplayPacketSoftware writes them. FromBytes fills all three, and ToBytes writes them back
 * unchanged.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketSoftwareReceive : IPacket
    {
        public DisplayPacketSoftwareReceive()
        {
            // Empty data lets the size methods and ToBytes work before FromBytes.
            Data = new byte[0];
        }

        public ushort Count
        {
            get;
            private set;
        }

        public ushort Index
        {
            get;
            private set;
        }

        public byte[] Data
        {
            get;
            private set;
        }

        public const int BASE_SIZE = 4;

        #region IPacket Members

        public int GetSize()
        {
            return BASE_SIZE + Data.Length;
        }

        public int GetSizeFromBytes()
        {
            // Uses the data held now, so a new instance requires only the four header bytes, while
            // a reused one also requires room for its previous block.
            return BASE_SIZE + Data.Length;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(Count);
                writer.Write(Index);
                writer.Write(Data);
                writer.Flush();

                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("Az 'adat' értéke null.");
            else if (data.Length < GetSizeFromBytes())
                throw new ArgumentException("Az 'adat' értéke kisebb a minimálisnál.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Count = reader.ReadUInt16();
                Index = reader.ReadUInt16();
                // All bytes after the count and index become Data; for example, a 244-byte input
                // gives a 240-byte block.
                Data = reader.ReadBytes(data.Length - BASE_SIZE);
            }
        }

        #endregion
    }
}
