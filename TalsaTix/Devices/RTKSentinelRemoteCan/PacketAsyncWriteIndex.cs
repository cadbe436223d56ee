/*
 * Carries a single 4-byte write index. ToBytes writes it little-endian through BinaryWriter, and
 * FromBytes checks for null and for at least 4 bytes before reading it back into the same field.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class PacketAsyncWriteIndex : IPacket
    {
        public const int BaseSize = 4; // a packetnak a saját mérete

        private UInt32 _writeIndex;

        public PacketAsyncWriteIndex()
        {
        }

        /// <summary>
        /// WriteIndex
        /// </summary>
        public uint WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        #region IPacket Members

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
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                // Example: WriteIndex 0x00000010 becomes the bytes 10 00 00 00.
                writer.Write(WriteIndex);
                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Input shorter than 4 bytes throws PacketException; longer input passes the check.
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                Packets.ReadFromReader(reader, ref _writeIndex);
            }
        }

        #endregion
    }
}
