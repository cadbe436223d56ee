/*
 * Builds a fixed 13-byte command: a 5-byte text marker followed by the record index and file index
 * as little-endian UInt32 values. FromBytes throws NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

// Csak írásra használt csomag.

namespace TalsaTix.Devices.SMSKuldo
{
    public class PacketInicWithFileId : IPacket
    {
        /// <summary>
        /// 5 bytes of marker plus two 4-byte values gives 5 + 4 + 4 = 13.
        /// </summary>
        public const Int32 SIZE = 13;

        private Byte[] _inic;
        private UInt32 _recordIndex;

        private UInt32 _fileIndex;

        /// <summary>
        /// Parameters arrive as the file index and then the record index, but ToBytes writes the
        /// record index first.
        /// </summary>
        public PacketInicWithFileId(UInt32 fileIndex, UInt32 rekordIndex)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            _recordIndex = rekordIndex;
        }

        #region Properties

        public Byte[] Inic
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

                // Inic is written as stored, so setting it to an array of another length moves the
                // output away from SIZE.
                bw.Write(this._inic);
                bw.Write(this._recordIndex);
                bw.Write(this._fileIndex);

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
