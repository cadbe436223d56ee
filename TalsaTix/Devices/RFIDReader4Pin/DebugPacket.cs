/*
 * Holds a fixed 16-byte debug message that can be rebuilt from raw bytes or from a stored row's
 * hex text, and written back out. FromBytes keeps the whole input in Adat, reads the message into
 * the _uzenet buffer and refreshes UzenetString as a dump of that buffer with a space separator,
 * which ToString then reports. ToBytes writes the buffer back with BinaryWriter.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using System.Data;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class DebugPacket : ILog, IPacket
    { 
        #region Konstansok

        /// <summary>
        /// Fixed wire size. Both size methods return it, so FromBytes rejects any input shorter
        /// than 16 bytes.
        /// </summary>
        public const int BaseSize = 16; // 16 bajt

        #endregion

        #region Privát adattagok

        private Byte[] _uzenet;

        #endregion

        #region Konstruktorok

        public DebugPacket()
        {
            // Preallocated buffer that FromBytes hands by ref to Packets.ReadFromReader.
            _uzenet = new Byte[DebugPacket.BaseSize];
            UzenetString = "";
        }

        public DebugPacket(DataRow dr)
            : this()
        {
            // The ADAT_STRING column holds the packet as hex text. After decoding it goes through
            // the same length check as raw input, so fewer than 16 decoded bytes raise
            // PacketException.
            FromBytes(TalsaTix.Communications.Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion

        #region Properties

        public Byte[] Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }

        public string UzenetString { get; set; }

        public byte[] Adat { get; private set; }
        #endregion

        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ", UzenetString);
        }

        #region Interface Members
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(_uzenet);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            // Stored before parsing, so Adat keeps the full input, including any bytes past the
            // first 16.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _uzenet);
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet," ");
            }
        }

        #endregion
    }
}
