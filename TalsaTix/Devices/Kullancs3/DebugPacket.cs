/*
 * Holds a fixed 16-byte debug message body, the one BaseLogPacket attaches for log type 9.
 * FromBytes reads the bytes into Uzenet and builds UzenetString, a dump of those bytes separated
 * by spaces, which ToString shows. The DataRow constructor sends the hex text of the ADAT_STRING
 * column through the same path.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using System.Data;

namespace TalsaTix.Devices.Kullancs3
{
    public class DebugPacket : ILog, IPacket
    {
        public const int BaseSize = 16;

        //! Hibaüzenetenként más és más
        private byte[] _uzenet;

        public DebugPacket()
        {
            // Starts as 16 zero bytes, so an unparsed packet serializes to 16 zero bytes.
            _uzenet = new byte[BaseSize];
            UzenetString = "";
        }

        //! DataRow-ból konstruálás.
        //! @param dr Adatokat tartalmazó DataRow
        public DebugPacket(DataRow dr)
            : this()
        {
            // The hex text is turned into bytes and parsed; if the conversion yields fewer than 16
            // bytes, FromBytes throws PacketException.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #region Property

        public byte[] Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }

        public string UzenetString
        {
            get;
            set;
        }

        public byte[] Adat { get; private set; }

        #endregion

        public override string ToString()
        {
            return String.Format("Üzenet: {0}; ", UzenetString);
        }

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
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(Uzenet);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                Packets.ReadFromReader(br, ref _uzenet);
                // The dump is joined with single spaces; Adat keeps the whole input, which may be
                // longer than the 16 bytes read.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }
    }
}
