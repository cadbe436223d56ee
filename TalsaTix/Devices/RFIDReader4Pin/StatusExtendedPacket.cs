/*
 * Chains a 26-byte StatusPacket with a RFIDReader4PinFullStatusPacket into one packet. ToBytes
 * writes the status bytes followed by the full status bytes. FromBytes splits incoming data at
 * offset 26, giving the first part to the StatusPacket and everything after it to the full status
 * packet.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class StatusExtendedPacket : IPacket
    {
        #region Privát adattagok

        private StatusPacket _statusPacket;
        private RFIDReader4PinFullStatusPacket _RFIDReader4PinFullStatusPacket;
        #endregion

        #region Konstruktorok
        public StatusExtendedPacket()
        {
            StatusPacket = new StatusPacket();
            RFIDReader4PinFullStatusPacket = new RFIDReader4PinFullStatusPacket();
        }
        #endregion

        #region Properties

        public StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        public RFIDReader4PinFullStatusPacket RFIDReader4PinFullStatusPacket
        {
            get { return _RFIDReader4PinFullStatusPacket; }
            set { _RFIDReader4PinFullStatusPacket = value; }
        }

        /// <summary>
        /// Static and computed once from the inner packet's Size. The 26 matches StatusPacket.Size.
        /// </summary>
        public static int Size = 26 + RFIDReader4PinFullStatusPacket.Size;

        #endregion

        #region Interface Members
        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(StatusPacket.ToBytes());
                bw.Write(RFIDReader4PinFullStatusPacket.ToBytes());
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Both inner packets must already exist, which the constructor ensures, because
                // FromBytes fills them in place.
                _statusPacket.FromBytes(br.ReadBytes(26));
                // Takes all remaining bytes, so any trailing data beyond Size also goes to the
                // full status packet.
                _RFIDReader4PinFullStatusPacket.FromBytes(br.ReadBytes(data.Length - 26));
            }
        }

        #endregion
    }
}
