/*
 * Combines a common status packet and a full status packet into one fixed-size frame, with the
 * status part first. ToBytes writes the two parts back to back, and FromBytes splits incoming
 * bytes in the same order. FromBytes fills the two existing part objects, so both must already
 * exist, which the constructor ensures.
 */
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;


namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    public class StatusExtendedPacket : IPacket
    {
        #region fields

        /// <summary>
        /// Sum of the two part sizes; it is the declared frame length, used both as the buffer
        /// capacity and as the minimum input length.
        /// </summary>
        public static int Size = StatusPacket.Size + FullStatusPacket.Size;

        private StatusPacket _statusPacket;
        private FullStatusPacket _fullStatusPacket;

        #endregion fields

        #region constructor

        public StatusExtendedPacket()
        {
            this.StatusPacket = new TalsaTixWeatherStationCommon.StatusPacket();
            this.FullStatusPacket = new FullStatusPacket();
        }

        #endregion constructor

        #region property

        public StatusPacket StatusPacket
        {
            get
            {
                return _statusPacket;
            }

            set
            {
                _statusPacket = value;
            }
        }

        public FullStatusPacket FullStatusPacket
        {
            get
            {
                return _fullStatusPacket;
            }

            set
            {
                _fullStatusPacket = value;
            }
        }

        #endregion property

        #region public method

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

                // GetBuffer returns the stream's whole internal array rather than a trimmed copy,
                // so its length is Size only when the two parts write exactly Size bytes between
                // them.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                _statusPacket.FromBytes(br.ReadBytes(StatusPacket.Size));
                // The second part gets every byte after the status part, not just
                // FullStatusPacket.Size bytes: for input of Size + 3 bytes it receives
                // FullStatusPacket.Size + 3.
                _fullStatusPacket.FromBytes(br.ReadBytes((int)(data.Length - StatusPacket.Size)));
            }
        }

        #endregion public method
    }
}
