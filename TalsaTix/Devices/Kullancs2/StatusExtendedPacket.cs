/*
 * Combines a StatusPacket and a Kullancs2FullStrukturaPacket into one 59-byte packet, with the
 * status part first. ToBytes appends the results of each part's own ToBytes. FromBytes passes the
 * first 18 bytes to the status part and the rest of the reader to Packets.ReadFromReader for the
 * structure part. The constructor creates both parts, and FromBytes fills the instances held in
 * the fields.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;
using System.Timers;
using System.Drawing.Imaging;

namespace TalsaTix.Devices.Kullancs2
{
    public class StatusExtendedPacket : IPacket
    {

        #region Fields

        /// <summary>
        /// This is a public static field, not a const, so any code can change it. A change alters
        /// GetSize and the minimum length FromBytes accepts, for every instance.
        /// </summary>
        public static int Size = 59;

        private StatusPacket _statusPacket;
        private Kullancs2FullStrukturaPacket _kullancs2FullStrukturaPacket;
        #endregion

        #region Construct

        public StatusExtendedPacket()
        {
            StatusPacket = new StatusPacket();
            Kullancs2FullStrukturaPacket = new Kullancs2FullStrukturaPacket();
        }

        #endregion

        #region Properties

        public StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        public Kullancs2FullStrukturaPacket Kullancs2FullStrukturaPacket
        {
            get { return _kullancs2FullStrukturaPacket; }
            set { _kullancs2FullStrukturaPacket = value; }
        }

        #endregion

        #region IPacket belső implementáció

        public int GetSize() { return Size; }

        public int GetSizeFromBytes() { return Size; }

        #region To-From Bytes

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(StatusPacket.ToBytes());
                bw.Write(Kullancs2FullStrukturaPacket.ToBytes());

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

                // The split at 18 bytes must match the size of the status part, and whatever
                // follows goes to the structure part. These two reads therefore follow the order
                // in which ToBytes writes the parts.
                _statusPacket.FromBytes(br.ReadBytes(18));
                Packets.ReadFromReader(br, _kullancs2FullStrukturaPacket);
            }
        }

        #endregion

        #endregion

    }
}
