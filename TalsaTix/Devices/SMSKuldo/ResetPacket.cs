/*
 * Builds and parses a 10-byte reset command: a fixed text marker followed by a UInt32 record id.
 * The constructor derives the marker bytes from ResetString, so the text and its byte form match
 * at construction.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    public class ResetPacket : IPacket
    {
        /// <summary>
        /// The 6 bytes requested for the marker plus the 4-byte RecordId make 10.
        /// </summary>
        public const Int32 BaseSize = 10;

        private Byte[] _reset;
        private string _resetString;
        private UInt32 _recordId; // Egy konstans értéket itt fogunk átadni (FW:278,NO_RECORD_ID)

        public ResetPacket(UInt32 rekordID)
        {
            RecordId = rekordID;

            // ResetString is used here only to produce Reset; changing it later does not update
            // Reset.
            ResetString = "RESET";
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }

        #region Properties

        public Byte[] Reset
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

        public UInt32 RecordId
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

        #region IPacket Members

        public Int32 GetSize()
        {
            return BaseSize;
        }

        public Int32 GetSizeFromBytes()
        {
            return BaseSize;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                bw.Write(Reset);
                bw.Write(RecordId);

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream msData = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(msData);

                // The marker is read into the existing Reset array by ref and ResetString is left
                // unchanged, so the two can differ after parsing.
                Packets.ReadFromReader(br, ref _reset);
                Packets.ReadFromReader(br, ref _recordId);
            }
        }

        #endregion
    }
}
