/*
 * Wraps a single 2-byte version number as a packet. ToBytes writes it little-endian with
 * BinaryWriter, and FromBytes reads it back after checking that the buffer holds at least BaseSize
 * bytes.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// INIC
    /// </summary>
    public class PacketAsyncParamsVersion : IPacket
    {
        /// <summary>BASE_SIZE = 2</summary>
        public const int BaseSize = 2;

        ushort _verzio;


        public PacketAsyncParamsVersion()
        {

        }

        public ushort Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return PacketAsyncParamsVersion.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketAsyncParamsVersion.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                bw.Write(Verzio);

                bw.Flush();
                // Capacity is 2 and exactly 2 bytes are written, so the returned buffer is two
                // bytes long; for example, version 0x0102 gives 02 01.
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Only the first two bytes are read. A longer buffer is accepted and the rest ignored,
            // while a shorter one is rejected with PacketException.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);
                Packets.ReadFromReader(br, ref _verzio);
            }
        }

        #endregion
    }
}
