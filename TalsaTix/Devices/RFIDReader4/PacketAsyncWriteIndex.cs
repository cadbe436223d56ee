/*
 * Carries a single 4-byte write index. ToBytes writes WriteIndex as a little-endian uint, and
 * FromBytes reads the first four bytes back, throwing on null or shorter input.
 */
using System;

using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class PacketAsyncWriteIndex
        : IPacket
    {
        /// <summary>
        /// Matches the 4 bytes of a uint; ToBytes uses it as its buffer capacity, and FromBytes
        /// uses it as the minimum input length.
        /// </summary>
        public const int BaseSize = 4;
        #region Member
        private uint _writeIndex;
        #endregion
        #region Constructors
        public PacketAsyncWriteIndex() { }
        #endregion
        #region Properties
        public uint WriteIndex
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
        #endregion
        #region IPacket Member
        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Example: WriteIndex 258 (0x102) becomes bytes 02 01 00 00.
                bw.Write(WriteIndex);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Longer input is accepted; bytes after the fourth are ignored.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Reading through ref writes straight into the backing field of WriteIndex.
                Packets.ReadFromReader(br, ref _writeIndex);
            }
        }
        #endregion
    }
}
