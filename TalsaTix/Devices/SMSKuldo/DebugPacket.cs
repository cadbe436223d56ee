/*
 * Parses a 16-byte debug payload into a raw byte buffer plus a printable dump of those bytes, and
 * writes the buffer back unchanged. It can also be built from a DataRow whose ADAT_STRING column
 * holds the bytes as hex text.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    public class DebugPacket : ILog
    {
        public const Int32 BaseSize = 16;

        private Byte[] _uzenet;

        /// <summary>
        /// The 16-byte buffer must exist before FromBytes runs, because ReadFromReader fills
        /// _uzenet by ref.
        /// </summary>
        public DebugPacket()
        {
            _uzenet = new byte[BaseSize];
            this.UzenetString = "";
        }

        /// <summary>
        /// Chaining to the parameterless constructor allocates the buffer first. The hex text then
        /// goes through FromBytes, which throws PacketException if the text decodes to fewer than
        /// 16 bytes.
        /// </summary>
        public DebugPacket(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #region Properties

        public Byte[] Uzenet
        {
            get
            {
                return _uzenet;
            }
            set
            {
                _uzenet = value;
            }
        }

        public string UzenetString { get; set; }
        public Byte[] Adat { get; private set; }

        #endregion

        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ", UzenetString);
        }

        #region IPacket Members

        public System.Int32 GetSize()
        {
            return BaseSize;
        }

        public System.Int32 GetSizeFromBytes()
        {
            return BaseSize;
        }

        public System.Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                bw.Write(this.Uzenet); // 16 bájtos

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(System.Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream msData = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(msData);

                Packets.ReadFromReader(br, ref _uzenet);

                // The dump separates bytes with a single space. Until a parse happens,
                // UzenetString holds the empty string set by the constructor.
                this.UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }

        #endregion
    }
}
