/*
 * Carries an optional ushort block index. ToBytes always writes the two index bytes. FromBytes
 * accepts an empty array and reads the index only when the input has at least one byte.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketSoftwareIndex : IPacket
    {
        /// <summary>
        /// Minimum input length is zero, because the index may be absent.
        /// </summary>
        public const int BASE_SIZE = 0;
        /// <summary>
        /// The width of the ushort index that ToBytes writes.
        /// </summary>
        public const int EXTRA_SIZE = 2;

        public DisplayPacketSoftwareIndex()
        {
        }

        public DisplayPacketSoftwareIndex(ushort index)
        {
            Index = index;
        }

        public ushort Index
        {
            get;
            private set;
        }

        #region IPacket Members

        public int GetSize()
        {
            return EXTRA_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(Index);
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

                // Reads only when at least one byte is present; an empty array leaves Index as it
                // was.
                if (data.Length > GetSizeFromBytes())
                    Index = reader.ReadUInt16();
            }
        }

        #endregion
    }
}
