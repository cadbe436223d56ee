/*
 * Combines a short status packet and a full status packet into one message: the first Size bytes
 * belong to StatusPacket and everything after them to AdagoloFullStatusPacket. Serialization
 * writes the two parts back to back, and parsing splits the input at Size and hands each part to
 * its own packet.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Adagolo
{
    public class StatusExtendedPacket : IPacket
    {
        /// <summary>
        /// Taken from the constant StatusPacket.Size, so it is 2.
        /// </summary>
        public static int Size = StatusPacket.Size;
        private StatusPacket _statusPacket;
        private AdagoloFullStatusPacket _AdagoloFullStatusPacket;

        #region Constructor
        public StatusExtendedPacket()
        {
            StatusPacket = new StatusPacket();
            AdagoloFullStatusPacket = new AdagoloFullStatusPacket();
        }
        #endregion

        #region Properties
        public StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        public AdagoloFullStatusPacket AdagoloFullStatusPacket
        {
            get { return _AdagoloFullStatusPacket; }
            set { _AdagoloFullStatusPacket = value; }
        }
        #endregion

        #region IPacket Members

        public int GetSize()
        {
            int result = Size;
            result += AdagoloFullStatusPacket.Size;
            return result;
        }

        public int GetSizeFromBytes()
        {
            int result = Size;
            // The minimum accepted input uses MinSize of the full status part instead of its Size.
            result += AdagoloFullStatusPacket.MinSize;
            return result;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(StatusPacket.ToBytes());
                writer.Write(AdagoloFullStatusPacket.ToBytes());

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // Parses into the existing inner packets, so instances set through the properties
                // receive the data.
                _statusPacket.FromBytes(reader.ReadBytes(Size));
                // All remaining bytes go to the full status part; for example a 30-byte input
                // gives 2 bytes to StatusPacket and 28 here.
                _AdagoloFullStatusPacket.FromBytes(reader.ReadBytes(data.Length - Size));
            }
        }
        #endregion
    }
}
