/*
 * Carries a single 2-byte parameter version. ToBytes writes Verzio as a little-endian ushort, and
 * FromBytes reads the first two bytes back into it, rejecting null or shorter input.
 */
using System;

using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class PacketAsyncParamsVersion
        : IPacket
    {
        public const int BaseSize = 2;
        #region Member
        private ushort _verzio;
        #endregion
        #region Constructors
        public PacketAsyncParamsVersion() { }
        #endregion
        #region Properties
        public ushort Verzio
        {
            get
            {
                return _verzio;
            }
            set
            {
                _verzio = value;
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
                // Example: Verzio 0x0102 is written as bytes 02 01, filling the 2-byte capacity
                // exactly.
                bw.Write(Verzio);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Input longer than 2 bytes is accepted; only the first two are read.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Reading through ref fills the backing field directly, so Verzio reflects the
                // parsed value without a separate assignment.
                Packets.ReadFromReader(br, ref _verzio);
            }
        }
        #endregion
    }
}
