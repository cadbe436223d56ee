/*
 * Builds a 16-byte outbound command: the DEFAULT text in an 8-byte field, then a record id and a
 * file index, each a little-endian 32-bit unsigned number. It is send-only, and FromBytes rejects
 * any input.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class PacketGyariAllapotWithFileId : IPacket
    {
        public const int SIZE = 16;
        private byte[] _default;
        private uint _recordId;
        private uint _fileIndex;

        #region Constructor
        /// <summary>
        /// Takes the record id first and the file id second, the same order in which ToBytes writes
        /// them.
        /// </summary>
        public PacketGyariAllapotWithFileId(uint rekordId, uint fileId)
        {
            RecordId = rekordId;
            // Requests 8 bytes so the text field has a fixed width ahead of the two numbers.
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            FileIndex = fileId;
        }
        #endregion

        #region Properties
        public byte[] Default
        {
            get { return _default; }
            set { _default = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }
        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // 8 + 4 + 4 bytes gives the 16 of SIZE.
                writer.Write(_default);
                writer.Write(_recordId);
                writer.Write(_fileIndex);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
