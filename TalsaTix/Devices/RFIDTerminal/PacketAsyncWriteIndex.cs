/*
 * Wraps a single 4-byte write index as a packet. ToBytes emits it little-endian through
 * BinaryWriter, and FromBytes reads it back from the start of a buffer of at least four bytes.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// NDAT
    /// </summary>
    public class PacketAsyncWriteIndex : IPacket
    {
        /// <summary>4B</summary>
        public const int BaseSize = 4;

        uint _writeIndex;


        public PacketAsyncWriteIndex()
        {

        }

        public uint WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return PacketAsyncWriteIndex.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketAsyncWriteIndex.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                bw.Write(WriteIndex);

                bw.Flush();
                // The four written bytes exactly fill the initial capacity, so the returned buffer
                // has no spare length; for example, index 300 becomes 2C 01 00 00.
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Bytes past the first four are accepted and ignored.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);
                Packets.ReadFromReader(br, ref _writeIndex);
            }
        }

        #endregion
    }
}
