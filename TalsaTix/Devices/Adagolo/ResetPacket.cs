/*
 * Represents the RESET command: the text in a 6-byte field followed by a record id as a
 * little-endian 32-bit unsigned number, 10 bytes in all. ToBytes writes both, and FromBytes reads
 * them back in the same order, replacing the field and the id but leaving ResetString as set by
 * the constructor.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class ResetPacket : IPacket
    {
        public const int BaseSize = 10;
        private byte[] _reset;
        private string _resetString;
        private uint _recordId;

        #region Constructor
        public ResetPacket(uint rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            // Requests 6 bytes so the record id starts at offset 6 and the total matches BaseSize.
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }
        #endregion

        #region Properties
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

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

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
            // Input shorter than 10 bytes is rejected before reading.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // The text field must be read first because the id follows it in the layout.
                Packets.ReadFromReader(reader, ref _reset);
                Packets.ReadFromReader(reader, ref _recordId);
            }
        }
        #endregion
    }
}
