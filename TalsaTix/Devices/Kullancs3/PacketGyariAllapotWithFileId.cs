/*
 * Builds an outbound 16-byte packet: the text DEFAULT with length 8, then RecordId and FileIndex
 * as 4-byte little-endian values. It is send-only; FromBytes throws NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class PacketGyariAllapotWithFileId : IPacket
    {
        public const int SIZE = 16;

        private byte[] _default;

        private UInt32 _recordId;

        private UInt32 _fileIndex;

        /// <summary>
        /// The record id comes first and the file id second; PacketInicWithFileId takes them in the
        /// opposite order, so each call must match its own constructor.
        /// </summary>
        public PacketGyariAllapotWithFileId(uint rekordId, uint fileId)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            FileIndex = fileId;
        }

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
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // This order fixes the wire layout: 8 + 4 + 4 bytes make up SIZE.
                bw.Write(_default);
                bw.Write(_recordId);
                bw.Write(_fileIndex);
                bw.Flush();
                
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}
