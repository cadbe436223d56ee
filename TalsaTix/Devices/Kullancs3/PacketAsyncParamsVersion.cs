/*
 * Wraps a single 2-byte version number as a packet. ToBytes writes Verzio with BinaryWriter in
 * little-endian order, and FromBytes reads it back from the start of the data after rejecting null
 * or shorter input.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class PacketAsyncParamsVersion : IPacket
    {
        /// <summary>
        /// One ushort, so the written packet is always 2 bytes of content.
        /// </summary>
        public const int BaseSize = 0x02;
        private ushort _verzio;

        public PacketAsyncParamsVersion()
        {
            
        }

        #region Properities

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
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(Verzio);
                binWriter.Flush();

                // Returns the stream's underlying buffer, which was allocated with capacity
                // GetSize().
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Only input shorter than 2 bytes is rejected; longer arrays pass this check.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader binReader = new BinaryReader(memStream);
                Packets.ReadFromReader(binReader, ref _verzio);
            }
        }

        #endregion
    }

}
