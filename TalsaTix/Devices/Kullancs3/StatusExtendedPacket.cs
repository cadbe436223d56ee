/*
 * Combines a StatusPacket and a Kullancs3FullStatusPacket into one packet laid out back to back.
 * ToBytes joins the two sub-packets' own serializations. FromBytes splits the input: the first
 * StatusPacket.Size bytes go to the status packet and everything after them goes to the full
 * status packet. The constructor creates both sub-packets so FromBytes can fill them in place.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class StatusExtendedPacket : IPacket
    {
        /// <summary>
        /// A static field rather than a const, computed from both sub-packets' sizes; it is the
        /// minimum length FromBytes accepts.
        /// </summary>
        public static int Size = StatusPacket.Size + Kullancs3FullStatusPacket.Size;


        private StatusPacket _statusPacket;
        private Kullancs3FullStatusPacket _Kullancs3FullStatusPacket;

        public StatusExtendedPacket()
        {
            this.StatusPacket = new StatusPacket();
            this.Kullancs3FullStatusPacket = new Kullancs3FullStatusPacket();
        }

        #region Properties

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

        public Kullancs3FullStatusPacket Kullancs3FullStatusPacket
        {
            get
            {
                return _Kullancs3FullStatusPacket;
            }
            set
            {
                _Kullancs3FullStatusPacket = value;
            }
        }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return StatusExtendedPacket.Size;
        }

        public int GetSizeFromBytes()
        {
            return StatusExtendedPacket.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(this.StatusPacket.ToBytes());
                binWriter.Write(this.Kullancs3FullStatusPacket.ToBytes());

                binWriter.Flush();

                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader binReader = new BinaryReader(memStream);

                // ReadBytes advances the stream, so the status part must be read first.
                this._statusPacket.FromBytes(binReader.ReadBytes(StatusPacket.Size));
                // Takes all remaining bytes, not just Kullancs3FullStatusPacket.Size. For example,
                // with 50 input bytes and a StatusPacket.Size of 10, the full status packet
                // receives 40 bytes.
                this._Kullancs3FullStatusPacket.FromBytes(binReader.ReadBytes(data.Length - StatusPacket.Size));
            }
        }

        #endregion
    }

}
