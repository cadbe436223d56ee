/*
 * Builds an outgoing 16-byte command: the text DEFAULT converted to 8 bytes, followed by the
 * record id and the file index as little-endian UInt32 values. The type can only be serialized;
 * FromBytes throws NotSupportedException, so it can't be parsed from received data.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class PacketGyariAllapotWithFileId : IPacket
    {
        #region Constants

        /// <summary>
        /// 8 bytes of command text plus two 4-byte ids. The Default array must stay 8 bytes long
        /// for ToBytes to produce this size.
        /// </summary>
        public const int SIZE = 8 + 4 + 4;

        #endregion // Constants

        #region Fields

        private byte[] _default = null;
        private UInt32 _recordId;
        private UInt32 _fileIndex;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// The parameter order matches the write order in ToBytes: record id first, then file id.
        /// </summary>
        public PacketGyariAllapotWithFileId(UInt32 rekordId, UInt32 fileId)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            FileIndex = fileId;
        }

        #endregion // Constructor

        #region Methods

        #region Properties
        public byte[] Default
        {
            get { return _default; }
            set { _default = value; }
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

                // The order here fixes the layout: text at bytes 0 to 7, record id at 8, file
                // index at 12.
                writer.Write(_default);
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
