/*
 * Models the reset command: a 6-byte field made from the text "RESET" followed by a 4-byte record
 * id, 10 bytes in all. ToBytes and FromBytes use the same order, marker first and id second.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TotemOszlop
{
    public class ResetPacket: IPacket
    {
        public const int BaseSize = 10;
        private byte[] _reset;
        private string _resetString;
        private uint _recordId;

        public ResetPacket(uint rekordID)
        {
            this.RecordId = rekordID;
            this.ResetString = "RESET";
            // Reset is derived from ResetString only here, so assigning ResetString later leaves
            // the serialized bytes unchanged; set Reset itself to change them.
            this.Reset = Packets.GetBytesFromString(ResetString,6);
        }

        public byte[] Reset { get { return _reset; } set { _reset = value; } }
        public string ResetString { get { return _resetString; } set { _resetString = value; } }
        public uint RecordId { get { return _recordId; } set { _recordId = value; } }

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
                var writer = new BinaryWriter(ms);
                writer.Write(Reset);
                writer.Write(RecordId);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Only a minimum length is checked; any bytes beyond BaseSize are ignored.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            // Unlike the log packets, this does not keep the input array, only the two fields
            // parsed from it.
            using (System.IO.MemoryStream m = new System.IO.MemoryStream(data))
            {
                var reader = new BinaryReader(m);
                Packets.ReadFromReader(reader, ref  _reset);
                Packets.ReadFromReader(reader, ref  _recordId);
            }
        }
    }
}
