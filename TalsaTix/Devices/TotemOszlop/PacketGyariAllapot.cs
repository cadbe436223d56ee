/*
 * Builds an outgoing 12-byte packet that carries a fixed "DEFAULT" marker field followed by a
 * record id; it can only be serialized, because FromBytes throws NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TotemOszlop
{
    public class PacketGyariAllapot : IPacket
    {
        public const int SIZE = 12;
        private byte[] _default;
        private uint _recordId;

        public PacketGyariAllapot(uint rekordId)
        {
            this.RecordId = rekordId;
            // The marker is packed into an 8-byte field, and SIZE 12 counts those 8 bytes plus the
            // 4-byte uint RecordId written after it.
            this._default=Packets.GetBytesFromString("DEFAULT",8);
        }
        public byte[] Default { get { return _default; } set { _default = value; } }
        public uint RecordId { get { return _recordId; } set { _recordId = value; } }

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
                var writer = new BinaryWriter(ms);
                writer.Write(this._default);
                writer.Write(this._recordId);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}
