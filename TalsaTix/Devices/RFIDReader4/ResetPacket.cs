/*
 * Command packet of 10 bytes in all: a marker built from the text "RESET" with length argument 6,
 * followed by a little-endian uint record id. ResetString keeps the text the marker was built
 * from, but only the Reset bytes and RecordId are written or read.
 */
using System;

using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class ResetPacket
        : IPacket
    {
        /// <summary>
        /// 6 bytes for the Reset marker plus 4 for RecordId; the total holds only while Reset stays
        /// 6 bytes.
        /// </summary>
        public const int BaseSize = 10;
        #region Member
        private byte[] _reset;
        private string _resetString;
        private uint _recordId;
        #endregion
        #region Constructors
        public ResetPacket(uint rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            // Reset is derived once here; assigning ResetString later does not rebuild it, so the
            // two must be kept in step by hand.
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }
        #endregion
        #region Properties
        public byte[] Reset
        {
            get
            {
                return _reset;
            }
            set
            {
                _reset = value;
            }
        }
        public string ResetString
        {
            get
            {
                return _resetString;
            }
            set
            {
                _resetString = value;
            }
        }
        public uint RecordId
        {
            get
            {
                return _recordId;
            }
            set
            {
                _recordId = value;
            }
        }
        #endregion
        #region IPacket Member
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
                // Example: RecordId 5 appends 05 00 00 00 at offsets 6-9.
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
                // FromBytes updates Reset and RecordId but leaves ResetString as the constructor
                // set it.
                Packets.ReadFromReader(br, ref _reset);
                Packets.ReadFromReader(br, ref _recordId);
            }
        }
        #endregion
    }
}
