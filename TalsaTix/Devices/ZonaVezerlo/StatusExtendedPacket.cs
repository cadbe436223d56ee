using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class StatusExtendedPacket : IPacket
    {
        /// <summary>
        /// Static and computed once from the two sizes; it is a mutable field, unlike the const
        /// sizes of the other packets.
        /// </summary>
        public static int Size = StatusPacket.Size + ZonaVezerloFullStatusPacket.Size;

        /// <summary>
        /// Állapot csomag.
        /// </summary>
        private StatusPacket _statusPacket;

        /// <summary>
        /// Zóna figyelő berendezés - Dinamikus paraméterek csomag.
        /// </summary>
        private ZonaVezerloFullStatusPacket _zonaVezerloFullStatusPacket;

        #region Konstruktorok
        public StatusExtendedPacket()
        {
            StatusPacket = new StatusPacket();
            ZonaVezerloFullStatusPacket = new ZonaVezerloFullStatusPacket();
        }
        #endregion


        #region Property-k
        /// <summary>
        /// Státusz csomag.
        /// </summary>
        public  StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        /// <summary>
        /// Zóna vezérlő dinamikus paraméterek.
        /// </summary>
        public ZonaVezerloFullStatusPacket ZonaVezerloFullStatusPacket
        {
            get { return _zonaVezerloFullStatusPacket; }
            set { _zonaVezerloFullStatusPacket = value; }
        }
        #endregion

        #region Metódusok
        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// Csomag konvertálása byte tömbbé.
        /// </summary>
        /// <returns>Byte tömb.</returns>
        public byte[] ToBytes()
        {
            // The status part goes first, and FromBytes relies on that order when splitting the
            // input.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(StatusPacket.ToBytes());
                bw.Write(ZonaVezerloFullStatusPacket.ToBytes());

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kitölti a csomagot a megadott byte tömb alapján.
        /// </summary>
        /// <param name="data">Byte tömb.</param>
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

                // The first StatusPacket.Size bytes go to the status part, always 18 regardless of
                // the input length.
                _statusPacket.FromBytes(br.ReadBytes(StatusPacket.Size));
                // All the remaining input goes to the full status part, so extra trailing bytes
                // are passed on rather than dropped here.
                _zonaVezerloFullStatusPacket.FromBytes(br.ReadBytes(data.Length - StatusPacket.Size));
            }
        }
        #endregion
    }
}
