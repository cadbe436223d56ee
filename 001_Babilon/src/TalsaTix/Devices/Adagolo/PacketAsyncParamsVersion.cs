/*
 * Carries one 16-bit version value as a fixed 2-byte packet. ToBytes writes it with BinaryWriter,
 * and FromBytes checks the length and then reads it back through Packets.ReadFromReader.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class PacketAsyncParamsVersion : IPacket
    {
        /// <summary>
        /// Equals the width of the single UInt16 field, and both size methods return it, so the
        /// packet has no variable part.
        /// </summary>
        public const int BaseSize = 2;
        UInt16 _verzio; //2

        public PacketAsyncParamsVersion() { }

        public UInt16 Verzio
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // BinaryWriter writes the UInt16 little-endian, so 0x0102 becomes the bytes 02 01.
                bw.Write(Verzio);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Any array of at least 2 bytes is accepted, and bytes after the first two are
            // ignored.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The value is read into the field through out, so the Verzio setter is not
                // involved.
                Packets.ReadFromReader(br, out _verzio);
            }
        }
        #endregion
    }
}
