/*
 * Carries a single parameter-version number as a 2-byte little-endian value, both for sending and
 * for parsing a reply.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class PacketAsyncParamsVersion : IPacket
    {
        public const int BaseSize = 2;
        private ushort _verzio;

        #region Constructor
        public PacketAsyncParamsVersion()
        {
        }
        #endregion

        #region Properties
        public ushort Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }
        #endregion

        #region IPacket Members

        public int GetSize()
        {
            // Returns the literal 2, the same value as BaseSize.
            return 2;
        }

        public int GetSizeFromBytes()
        {
            return 2;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // BinaryWriter puts the low byte first, so version 258 is sent as 02 01.
                writer.Write(Verzio);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Anything shorter than 2 bytes is rejected before reading.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // Fills the backing field through ref, so Verzio shows the parsed value.
                Packets.ReadFromReader(reader, ref _verzio);
            }
        }
        #endregion
    }
}
