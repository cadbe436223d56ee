/*
 * Builds a fixed 20-byte command: an 8-byte text marker followed by the record id, record index
 * and file index as little-endian UInt32 values. Only ToBytes is implemented; FromBytes throws
 * NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

// Csak írásra használt csomag.

namespace TalsaTix.Devices.SMSKuldo
{
    public class PacketGyariAllapotWithFileId : IPacket
    {
        /// <summary>
        /// 8 bytes of marker plus three 4-byte values gives 8 + 4 + 4 + 4 = 20.
        /// </summary>
        public const Int32 SIZE = 20;

        private Byte[] _default;
        private UInt32 _recordId;    // Egy konstans értéket itt fogunk átadni (FW:278,NO_RECORD_ID) 

        private UInt32 _recordIndex;
        private UInt32 _fileIndex;

        /// <summary>
        /// The third argument goes to FileIndex, and the marker is fixed here rather than taken
        /// from the caller.
        /// </summary>
        public PacketGyariAllapotWithFileId(UInt32 rekordId, UInt32 recordIndex, UInt32 fileId)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);

            RecordIndex = recordIndex;
            FileIndex = fileId;
        }

        #region Properties

        public Byte[] Default
        {
            get
            {
                return _default;
            }
            set
            {
                _default = value;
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

        public UInt32 RecordIndex
        {
            get
            {
                return _recordIndex;
            }
            set
            {
                _recordIndex = value;
            }
        }

        public UInt32 FileIndex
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

        #region IPacket Members

        public Int32 GetSize()
        {
            return SIZE;
        }

        public Int32 GetSizeFromBytes()
        {
            return SIZE;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                // Default is written as stored, so setting it to an array of another length moves
                // the output away from SIZE; the remaining values follow in the order record id,
                // record index, file index.
                bw.Write(this._default);
                bw.Write(this._recordId);
                bw.Write(this._recordIndex);
                bw.Write(this._fileIndex);

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            // This packet is only ever serialized, so any attempt to parse one throws.
            throw new NotSupportedException();
        }
        #endregion
    }
}
