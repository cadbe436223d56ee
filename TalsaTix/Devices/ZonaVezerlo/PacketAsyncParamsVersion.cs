using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class PacketAsyncParamsVersion  : IPacket
    {
        #region Constants
        /// <summary>
        /// 2 bytes: the packet holds only the parameter version.
        /// </summary>
        public const int BaseSize = sizeof(ushort);
        #endregion

        #region Attribútumok
        /// <summary>
        /// Paraméterek verziója.
        /// </summary>
        private ushort _verzio;
        #endregion


        #region Konstruktorok
        /// <summary>
        /// Alapértelmezett konstruktor.
        /// </summary>
        public PacketAsyncParamsVersion()
        {
        }
        #endregion


        #region Property-k
        /// <summary>
        /// Paraméterek verziója.
        /// </summary>
        public ushort Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }
        #endregion


        #region Metódusok
        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSize()
        {
            return sizeof(ushort);
        }

        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSizeFromBytes()
        {
            return sizeof(ushort);
        }

        /// <summary>
        /// Csomag konvertálása byte tömbbé.
        /// </summary>
        /// <returns>Byte tömb.</returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(Verzio);

                bw.Flush();

                // Returns exactly 2 bytes because the 2-byte buffer is filled completely.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kitölti a csomagot a megadott byte tömb alapján.
        /// </summary>
        /// <param name="data">Byte tömb.</param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Inputs shorter than 2 bytes are rejected; extra bytes are ignored.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _verzio);
            }
        }
        #endregion
    }
}
