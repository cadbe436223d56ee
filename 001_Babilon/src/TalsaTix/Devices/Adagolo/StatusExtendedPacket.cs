/*
 * Joins a 2-byte StatusPacket and an AdagoloFullStatusPacket into one packet, in that order on the
 * wire. The constructor creates both parts and ToBytes concatenates their bytes. FromBytes splits
 * the input at offset 2: the first two bytes go to the status part and everything after goes to
 * the full-status part. The property setters can replace either part, and FromBytes then fills
 * whichever instances are current.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class StatusExtendedPacket : IPacket
    {
        /// <summary>
        /// The 2 bytes the StatusPacket part takes at the start; both size methods add the
        /// full-status part's size on top of it.
        /// </summary>
        public static int Size = 2;
        StatusPacket _statusPacket;
        AdagoloFullStatusPacket _AdagoloFullStatusPacket;

        public StatusExtendedPacket()
        {
            this.StatusPacket = new StatusPacket();
            this.AdagoloFullStatusPacket = new AdagoloFullStatusPacket();
        }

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

        public int GetSize()
        {
            int size = StatusExtendedPacket.Size;
            size += AdagoloFullStatusPacket.Size;
            return size;
        }

        /// <summary>
        /// Adds the full-status part's MinSize instead of its Size, so the length check in
        /// FromBytes only demands that part's minimum.
        /// </summary>
        public int GetSizeFromBytes()
        {
            int size = StatusExtendedPacket.Size;
            size += AdagoloFullStatusPacket.MinSize;
            return size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(this.StatusPacket.ToBytes());
                bw.Write(this.AdagoloFullStatusPacket.ToBytes());

                bw.Flush();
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
                BinaryReader br = new BinaryReader(ms);

                _statusPacket.FromBytes(br.ReadBytes(2));
                // All remaining bytes go to the full-status part; for example, a 40-byte array
                // gives 2 bytes to the status part and 38 here, so that part sees any trailing
                // bytes too.
                _AdagoloFullStatusPacket.FromBytes(br.ReadBytes(data.Length - 2));

            }
        }
    }
}
