/*
 * Carries a single 2-byte version number. ToBytes writes Verzio little-endian through
 * BinaryWriter, and FromBytes reads it back from the start of the data after checking for null and
 * for at least 2 bytes.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class PacketAsyncParamsVersion : IPacket
    {
        public const int BaseSize = 2; // a packetnak a saját mérete

        private UInt16 _verzio;

        public PacketAsyncParamsVersion()
        {
        }

        /// <summary>
        /// Verzió szám
        /// </summary>
        public ushort Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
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
                // Example: Verzio 0x0102 is written as the bytes 02 01.
                writer.Write(Verzio);
                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Input shorter than 2 bytes throws PacketException; longer input passes the check.
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                Packets.ReadFromReader(reader, ref _verzio);
            }
        }

        #endregion
    }
}
