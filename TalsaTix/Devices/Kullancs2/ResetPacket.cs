/*
 * Builds a 10-byte reset command: six bytes made from the text "RESET" through
 * Packets.GetBytesFromString, followed by the 4-byte record id passed to the constructor.
 * FromBytes reads the two parts back in the same order. There is no parameterless constructor, so
 * every instance, including one used only for parsing, is created with a record id.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs2
{
    public class ResetPacket : IPacket
    {
        public const int BaseSize = 10;

        #region Construct

        public ResetPacket(UInt32 rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }

        #endregion

        #region Properties

        private byte[] _reset;
        public byte[] Reset
        {
            get { return _reset; }
            set
            {
                _reset = value;
            }
        }

        private string _resetString;
        public string ResetString
        {
            get { return _resetString; }
            set
            {
                _resetString = value;
            }
        }

        private UInt32 _recordId;
        public UInt32 RecordId
        {
            get { return _recordId; }
            set
            {
                _recordId = value;
            }
        }

        #endregion

        #region IPacket belső implementáció

        public int GetSize() { return BaseSize; }

        public int GetSizeFromBytes() { return BaseSize; }

        #region To-From Bytes

        /// <summary>
        /// The layout is 6 command bytes followed by RecordId in little-endian order, so GetSize is
        /// 6 + 4 = 10. For id 5 the last four bytes are 05 00 00 00.
        /// </summary>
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
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The order matters: the command bytes come first, so the id is taken from bytes 6
                // to 9. ResetString is not updated from the input.
                Packets.ReadFromReader(br, ref _reset);
                Packets.ReadFromReader(br, ref _recordId);
            }
        }

        #endregion

        #endregion
    }




}
