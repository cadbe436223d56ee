/*
 * Holds a 16-byte debug message used as a log payload. FromBytes copies the bytes into Uzenet and
 * builds UzenetString, a space-separated byte dump that ToString shows. The DataRow constructor
 * does the same, starting from the hex text in the ADAT_STRING column.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class DebugPacket : ILog, IPacket
    {
        #region Constans

        public const int BaseSize = 16;

        #endregion

        #region Private fields

        private byte[] _uzenet;

        #endregion

        #region Constructor

        public DebugPacket()
        {
            // Starts as 16 zero bytes with empty text, so a packet that was never read serializes
            // to 16 zeros.
            _uzenet = new byte[BaseSize];
            UzenetString = "";
        }

        public DebugPacket(DataRow dr)
            : this()
        {
            // The column value is turned into text, then into bytes from hex, and parsed like
            // device data, so it must yield at least 16 bytes or FromBytes throws PacketException.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion

        #region Public properties

        public byte[] Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }

        public string UzenetString { get; set; }

        public byte[] Adat { get; private set; }

        #endregion

        #region Override methods

        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ", UzenetString);
        }

        #endregion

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
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                bw.Write(Uzenet);

                bw.Flush();

                return buffer.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;

            using (MemoryStream buffer = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(buffer);

                Packets.ReadFromReader(br, ref _uzenet);

                // The text is rebuilt on each read, so it reflects the last bytes parsed; setting
                // Uzenet directly does not update it.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }

        #endregion
    }
}
