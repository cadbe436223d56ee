/*
 * Builds a 10-byte reset request: a 6-byte field made from the text "RESET" followed by a 4-byte
 * record id. ToBytes writes them in that order, and FromBytes reads them back into the same two
 * fields after the length check.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class ResetPacket : IPacket
    {
        #region Konstansok

        /// <summary>
        /// 6 bytes of request text plus the 4-byte RecordId.
        /// </summary>
        public const int BaseSize = 10; // 10 bajt

        #endregion

        #region Privát adattagok

        private Byte[] _reset;
        private String _resetString;
        private UInt32 _recordId;
        #endregion

        #region Konstruktorok

        public ResetPacket(UInt32 rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            // Reset is filled only here, so later changes to ResetString do not change the bytes
            // that ToBytes sends.
            Reset = Packets.GetBytesFromString(ResetString, 6);
            
        }

        #endregion

        #region Properties

        public Byte[] Reset
        {
            get { return _reset; }
            set { _reset = value; }
        }

        public String ResetString
        {
            get { return _resetString; }
            set { _resetString = value; }
        }

        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        #endregion

        #region Interface Members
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
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Reset);
                bw.Write(RecordId);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Reads into the existing _reset array by ref. ResetString is not updated from the
                // received bytes.
                Packets.ReadFromReader(br, ref _reset);
                Packets.ReadFromReader(br, ref _recordId);
            }
        }
        #endregion
    }
}
