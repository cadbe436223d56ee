/*
 * Holds a fixed 16-byte debug message, either parsed from raw bytes or rebuilt from a stored row
 * whose ADAT_STRING column holds the bytes as hex text. Parsing keeps the raw input in Adat, reads
 * the message bytes into Uzenet and turns them into a space-separated dump in UzenetString, which
 * ToString shows. ToBytes writes Uzenet back out unchanged.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using System.Data;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class DebugPacket : ILog, IPacket
    {
        public const int BaseSize = 16;
        private byte[] _uzenet;

        #region Constructor
        public DebugPacket()
        {
            _uzenet = new byte[BaseSize];
            UzenetString = "";
        }

        public DebugPacket(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion

        #region Properties
        public byte[] Uzenet
        {
            get { return this._uzenet; }
            set { this._uzenet = value; }
        }

        public string UzenetString
        {
            get;
            set;
        }

        #endregion

        #region ILog Members
        public byte[] Adat {get; private set; }
        #endregion

        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ", UzenetString);
        }

        #region IPacket Members
        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(Uzenet);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Input shorter than 16 bytes is rejected; longer input is accepted.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat refers to the caller's array itself, so later changes to that array show
            // through Adat.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref this._uzenet);

                this.UzenetString = Packets.ByteDumpWithoutAppendLine(this._uzenet, " ");
            }
        }
        #endregion
    }
}
