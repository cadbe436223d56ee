/*
 * Holds a 16-byte debug message taken from a log record and turns it into a space-separated byte
 * dump for display. BaseLogPacket creates one empty for log type 9. It can also be built from a
 * database row whose ADAT_STRING column holds the bytes as hex text. In both cases FromBytes fills
 * Uzenet and UzenetString together.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Naplóban levő debug üzenetek kinyerésére késziüt. Olyan 16 hosszúságú
    /// byte tömb, amiben benne van a benyomott üzenet.
    /// </summary>
    public class DebugPacket : ILog, IPacket
    {
        public const int BaseSize = 16;
        
        private byte[] _uzenet;

        public DebugPacket()
        {
            // Starts as 16 zero bytes, so ToBytes on a packet that was never parsed gives 16
            // zeros.
            this._uzenet = new byte[BaseSize];
            this.UzenetString = "";
        }

        public DebugPacket(DataRow dr)
            : this()
        {
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #region Getterek, setterek

        public byte[] Uzenet
        {
            get { return this._uzenet; }
            set { this._uzenet = value; }
        }

        public string UzenetString { get; set; }

        public byte[] Adat { get; private set; }

        #endregion

        #region Metódúsok

        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ", this.UzenetString);
        }

        public int GetSize()
        {
            return BaseSize;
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
                br.Write(this.Uzenet);
                br.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Input longer than 16 bytes is accepted, and Adat keeps the whole array.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref this._uzenet);

                // UzenetString is set only here, so assigning Uzenet directly leaves the text from
                // the last FromBytes call, or the empty string.
                this.UzenetString = Packets.ByteDumpWithoutAppendLine(this._uzenet, " ");
            }
        }

        #endregion
    }
}
