/*
 * Builds a 10-byte reset command: the text RESET with length 6, followed by the 4-byte RecordId
 * given to the constructor. FromBytes reads the same layout back into the byte array and RecordId,
 * leaving ResetString at its constructor value.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class ResetPacket : IPacket
    {
        public const int BaseSize = 10;

        private byte[] _reset;

        private string _resetString;

        private uint _recordId;

        public ResetPacket(uint rekordID)
        {
            RecordId = rekordID; 
            ResetString = "RESET";
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }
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

        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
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
                // Text first, then the record id: 6 + 4 = 10 bytes, matching BaseSize and the read
                // order in FromBytes.
                bw.Write(Reset);
                bw.Write(RecordId);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            // Inputs of fewer than 10 bytes throw PacketException; any extra bytes are ignored.
            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                Packets.ReadFromReader(br, ref _reset);
                Packets.ReadFromReader(br, ref _recordId);
            }
        }
    }
}
