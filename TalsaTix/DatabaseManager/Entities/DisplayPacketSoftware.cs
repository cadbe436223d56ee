/*
 * Splits a byte array into fixed-size blocks and serializes one block at a time as a ushort block
 * count, a ushort block index and the block bytes. The data constructor computes the count and
 * prepares block zero. Callers then send ToBytes, call Next to advance Index and refresh
 * NextBlock, and use HasNext to stop once Index passes the end of the data. FromBytes reads the
 * count and index and stores the remaining bytes in Data, not in NextBlock.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketSoftware : IPacket
    {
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

        private const int DEFAULT_SIZE = 240;

        /// <summary>
        /// The block length used for every block except possibly the last; the constructor sets it
        /// once.
        /// </summary>
        private int SIZE;

        public const int BASE_SIZE = 4;

        /// <summary>
        /// The block that ToBytes sends, copied from Data at the current Index.
        /// </summary>
        private byte[] NextBlock
        {
            get;
            set;
        }

        public DisplayPacketSoftware(int size = DEFAULT_SIZE)
        {
            Data = new byte[0];
            NextBlock = new byte[0];
            SIZE = size;
        }

        public DisplayPacketSoftware(byte[] data, int size = DEFAULT_SIZE)
            : this(size)
        {
            Data = data;
            // Example: 500 bytes with the default block size give 500 / 240 = 2.083.
            double countCounter = (double)data.Length / (double)SIZE;

            // The cast truncates to 2, and the nonzero remainder then adds one for a partial last
            // block, giving 3.
            Count = (ushort)countCounter;
            if ((countCounter - Math.Round(countCounter)) != 0)
                Count++;

            NextBlock = _getNextByteArray();
        }

        public bool HasNext()
        {
            // Example: with 500 bytes and size 240, indices 0, 1 and 2 pass (0, 240 and 480 are
            // below 500), and index 3 fails at 720.
            if (Index * SIZE < Data.Length)
                return true;
            else
                return false;
        }

        public void Next()
        {
            // Index advances before the check, so NextBlock is rebuilt only when the new index
            // still has data; past the end, the last block stays in place.
            Index++;

            if (HasNext())
                NextBlock = _getNextByteArray();
        }

        private byte[] _getNextByteArray()
        {
            byte[] sr = new byte[SIZE];
            int length = SIZE;

            // True only for the final partial block; with 500 bytes at index 2, 480 + 240 exceeds
            // 500, so 20 bytes are copied.
            if (Data.Length < (Index * SIZE) + SIZE)
            {
                length = Data.Length - (Index * SIZE);
                sr = new byte[length];
            }
            Buffer.BlockCopy(Data, Index * SIZE, sr, 0, length);

            return sr;
        }

        #region IPacket Members

        public int GetSize()
        {
            // Four header bytes plus the current block; a full default block gives 244.
            return BASE_SIZE + NextBlock.Length;
        }

        public int GetSizeFromBytes()
        {
            // Based on the block held before reading, so a default-constructed instance requires
            // only four bytes.
            return BASE_SIZE + NextBlock.Length;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(Count);
                writer.Write(Index);
                writer.Write(NextBlock);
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
                // Everything after the four header bytes becomes Data.
                Data = reader.ReadBytes(data.Length - BASE_SIZE);
            }
        }

        #endregion
    }
}
