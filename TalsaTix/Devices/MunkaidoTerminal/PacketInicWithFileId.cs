/*
 * Builds an outgoing 13-byte command: the text INIC converted to 5 bytes, followed by the record
 * id and the file index as little-endian UInt32 values. Only serialization is supported; FromBytes
 * throws NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class PacketInicWithFileId : IPacket
    {
        #region Constants

        /// <summary>
        /// 5 bytes of command text plus two 4-byte ids. Inic must stay 5 bytes long to keep this
        /// size.
        /// </summary>
        public const int SIZE = 5 + 4 + 4;

        #endregion // Constants

        #region Fields

        private byte[] _inic = null;
        private UInt32 _recordId;
        private UInt32 _fileIndex;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// The constructor takes the file index first and the record id second, while ToBytes
        /// writes the record id before the file index, so callers must follow the constructor's
        /// parameter order.
        /// </summary>
        public PacketInicWithFileId(UInt32 fileIndex, UInt32 recordId)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
        }

        #endregion // Constructor

        #region Methods

        #region Properties
        public byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
        }

        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        #endregion // Properties

        #region Overrides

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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                // Layout: text at bytes 0 to 4, record id at 5, file index at 9.
                writer.Write(_inic);
                writer.Write(_recordId);
                writer.Write(_fileIndex);

                writer.Flush();
                return stream.GetBuffer();
            }
        }


        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion // Overrides

        #endregion // Methods
    }
}
