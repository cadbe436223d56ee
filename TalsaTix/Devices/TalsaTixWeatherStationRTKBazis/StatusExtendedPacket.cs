/*
 * Pairs a 10-byte common StatusPacket with the RTK base FullStatusPacket, laid out in that order.
 * Size is 10 + 8 = 18, which FromBytes also uses as its minimum. The first 10 bytes go to the
 * status packet and everything after to the full status packet, so a 20-byte input hands it 10
 * bytes.
 */
using System;
using System.IO;

using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    /// <summary>
    /// Státusz packetet kiegészíti, az eszköz belső adataival.
    /// </summary>
    public class StatusExtendedPacket : IPacket
    {
        public static int Size =
            10 +
            FullStatusPacket.Size;

        TalsaTixWeatherStationCommon.StatusPacket _statusPacket;
        public TalsaTixWeatherStationCommon.StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        FullStatusPacket _fullStatusPacket;
        public FullStatusPacket FullStatusPacket
        {
            get { return _fullStatusPacket; }
            set { _fullStatusPacket = value; }
        }

        /// <summary>
        /// Both parts are created here because FromBytes fills the existing objects rather than
        /// making new ones.
        /// </summary>
        public StatusExtendedPacket()
        {
            StatusPacket = new TalsaTixWeatherStationCommon.StatusPacket();
            FullStatusPacket = new FullStatusPacket();
        }

        #region IPacket Members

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
                bw.Write(FullStatusPacket.ToBytes());

                bw.Flush();
                // ToArray returns exactly the bytes written.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Null input throws ArgumentNullException, and input under 18 bytes throws PacketException
        /// before either part is filled.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            int minPacketSize = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minPacketSize) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                _statusPacket.FromBytes(br.ReadBytes(10));
                FullStatusPacket.FromBytes(br.ReadBytes(data.Length - 10));
            }
        }



        #endregion
    }
}
