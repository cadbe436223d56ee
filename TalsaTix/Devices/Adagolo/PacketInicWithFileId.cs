/*
 * Builds a 13-byte outbound command: the INIC text in a 5-byte field, then a record id and a file
 * index as little-endian 32-bit unsigned numbers. Parsing is not supported.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class PacketInicWithFileId : IPacket
    {
        public const int SIZE = 13;
        private byte[] _inic;
        private uint _recordId;
        private uint _fileIndex;

        #region Constructor
        /// <summary>
        /// Parameters come as file index then record id, while ToBytes writes RecordId before
        /// FileIndex; callers must pass them in this constructor's order.
        /// </summary>
        public PacketInicWithFileId(uint fileIndex, uint recordId)
        {
            // The 5-byte text field puts the two numbers at offsets 5 and 9.
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
        }
        #endregion

        #region Properties
        public byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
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

                writer.Write(_inic);
                writer.Write(_recordId);
                // 5 + 4 + 4 bytes gives the 13 of SIZE.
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
