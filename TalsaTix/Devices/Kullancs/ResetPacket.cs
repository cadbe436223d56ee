/*
 * Builds the 10-byte RESET command for a given record. The constructor stores the id and encodes
 * the word into a 6-byte field. ToBytes writes the word, then the id. FromBytes reads both back
 * once the data holds at least 10 bytes.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class ResetPacket : IPacket
    {
        #region Constans

        /// <summary>
        /// 6 bytes of command word plus 4 bytes of uint record id. Changing either width means
        /// changing this value too.
        /// </summary>
        public const int BaseSize = 10;

        #endregion

        #region Private fields

        private byte[] _reset;
        private string _resetString;

        private uint _recordId;

        #endregion

        #region Constructor

        public ResetPacket(uint rekordID)
        {
            RecordId = rekordID;

            ResetString = "RESET";
            // This width of 6 must stay in step with BaseSize. Changing ResetString afterwards
            // does not update Reset.
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }

        #endregion

        #region Public propeties

        #region Reset

        public byte[] Reset
        {
            get { return _reset; }
            set { _reset = value; }
        }

        public string ResetString
        {
            get { return _resetString; }
            set { _resetString = value; }
        }

        #endregion

        #region RecordId

        /// <summary>
        /// Written as a 4-byte uint, so any value from 0 to 4294967295 fits.
        /// </summary>
        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        #endregion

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
            // The writer appends the 6-byte command word then the 4-byte little-endian record id,
            // filling BaseSize exactly.
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                bw.Write(_reset);
                bw.Write(_recordId);

                bw.Flush();

                // GetBuffer returns the whole backing array; here capacity equals BaseSize so the
                // result is 10 bytes.
                return buffer.GetBuffer();
            }
        }

        /// <summary>
        /// Both fields are overwritten from the data, but ResetString is left as it was, so it can
        /// disagree with the decoded Reset.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Anything shorter than 10 bytes is rejected before reading starts.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream buffer = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(buffer);

                // Fields are read back in the same order they were written: command word first,
                // then record id.
                Packets.ReadFromReader(br, ref _reset);
                Packets.ReadFromReader(br, ref _recordId);
            }
        }

        #endregion
    }
}
