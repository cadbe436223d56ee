/*
 * Carries a fixed 16-byte debug message between the device and its log. FromBytes takes a buffer
 * of at least 16 bytes, keeps the whole buffer in Adat and builds a space-separated dump in
 * UzenetString. ToBytes writes the held message bytes back out. The DataRow constructor converts
 * the ADAT_STRING column from hex text into bytes and sends them through the same FromBytes path.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using Newtonsoft.Json;


namespace TalsaTix.Devices.Kullancs2
{
    public class DebugPacket : ILog, IPacket
    {

        public const int BaseSize = 16;
        #region Construct

        /// <summary>
        /// Starts with 16 zero bytes and an empty dump, so ToBytes gives a 16-byte result even
        /// before FromBytes has run.
        /// </summary>
        public DebugPacket()
        {
            _uzenet = new byte[BaseSize];
            UzenetString = "";
        }

        public DebugPacket(DataRow dr)
            : this()
        {
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion

        #region Properties

        private byte[] _uzenet;
        public byte[] Uzenet
        {
            get { return _uzenet; }
            set
            {
                _uzenet = value;
            }
        }

        public string UzenetString
        {
            get;
            set;
        }

        public byte[] Adat
        {
            get;
            private set;
        }

        #endregion

        #region Functions

        public override string ToString()
        {
            return String.Format("Üzenet: {0}; ", this.UzenetString);
        }


        #endregion

        #region IPacket belső implementáció

        public int GetSize() { return BaseSize; }

        public int GetSizeFromBytes() { return BaseSize; }

        #region To-From Bytes

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Uzenet);

                bw.Flush();
                // GetBuffer returns the stream's own array, so its length is the 16-byte capacity
                // only while Uzenet is no longer than that.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat holds the caller's array itself, including any bytes past the first 16.
            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _uzenet);
                this.UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }

        #endregion

        #endregion
    }
}
