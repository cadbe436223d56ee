/*
 * Outgoing-only command packet of 13 bytes in all. It holds a marker built from the text "INIC"
 * with length argument 5, then a record id and a file index as little-endian uints. FromBytes
 * always throws NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4
{
    public class PacketInicWithFileId
        : IPacket
    {
        /// <summary>
        /// 5 bytes for the marker plus 4 for RecordId and 4 for FileIndex; the total holds only
        /// while Inic stays 5 bytes.
        /// </summary>
        public const int SIZE = 13;
        #region Member
        private byte[] _inic;
        private uint _recordId;
        private uint _fileIndex;
        #endregion
        #region Constructors
        /// <summary>
        /// The file index comes first here but is written last. Callers that pass the record id
        /// first, as PacketGyariAllapotWithFileId expects, would swap the two values on the wire.
        /// </summary>
        public PacketInicWithFileId(uint fileIndex, uint recordId)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
        }
        #endregion
        #region Properties
        public byte[] Inic
        {
            get
            {
                return _inic;
            }
            set
            {
                _inic = value;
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
        public uint FileIndex
        {
            get
            {
                return _fileIndex;
            }
            set
            {
                _fileIndex = value;
            }
        }
        #endregion
        #region IPacket Member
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
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(_inic);
                bw.Write(_recordId);
                // Example: RecordId 7 and FileIndex 3 give 07 00 00 00 at offsets 5-8 and 03 00 00
                // 00 at offsets 9-12.
                bw.Write(_fileIndex);

                bw.Flush();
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
