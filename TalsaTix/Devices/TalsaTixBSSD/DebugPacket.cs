/*
 * Holds the payload of a debug log entry as a fixed 16-byte message, parsed from raw bytes or from
 * a stored row whose ADAT_STRING column holds hex text. Both routes go through FromBytes, which
 * checks the length, keeps the input in Adat, fills the message array and renders it into
 * UzenetString for ToString. ToBytes writes the message array back out. BaseLogPacket creates this
 * payload for log types 6 and 9.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class DebugPacket : ISpecPacket, ILog
    {
        #region Fields

        /// <summary>
        /// Debug text is a fixed 16-byte block, not length-prefixed.
        /// </summary>
        public const int BaseSize = 16;

        private byte[] _uzenet;

        #endregion Fields

        #region Constructors

        public DebugPacket() {
            // Preset to 16 bytes because the reader fills an array by reference; the array length
            // decides how many bytes are read.
            this._uzenet = new byte[DebugPacket.BaseSize];
            this.UzenetString = "";
        }
        /// <summary>
        /// Chains to the default constructor so the message array already has 16 bytes before
        /// FromBytes fills it.
        /// </summary>
        public DebugPacket(DataRow dr)
            : this()
        {
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion Constructors

        public byte[] Uzenet
        {
            get
            {
                return this._uzenet;
            }
            set
            {
                this._uzenet = value;
            }
        }

        /// <summary>
        /// Only FromBytes refreshes this text; assigning Uzenet directly leaves it unchanged.
        /// </summary>
        public string UzenetString { get; set; }

        public byte[] Adat { get; private set; }

        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ", this.UzenetString);
        }

        #region IPacket Members

        public int GetSize()
        {
            return DebugPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return DebugPacket.BaseSize;
        }
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);

                // The whole current Uzenet array is written, so the output length follows that
                // array's length.
                br.Write(this.Uzenet);
                br.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Input longer than 16 bytes is accepted, and only the first 16 bytes are read.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref this._uzenet);

                // The text is a byte dump joined by spaces, not a decoded string.
                this.UzenetString = Packets.ByteDumpWithoutAppendLine(this._uzenet, " ");
            }
        }

        #endregion IPacket Members

    }
}
