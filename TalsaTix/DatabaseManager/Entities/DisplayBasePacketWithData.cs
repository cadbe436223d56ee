/*
 * Puts the command and device-id header from DisplayBasePacket in front of an arbitrary IPacket
 * payload. Each size is the payload's size plus the five header bytes. ToBytes writes the header
 * bytes and then the payload bytes. FromBytes splits the input at the header length: the first
 * five bytes go to the base class and the rest to the payload. The payload object must be set
 * before any size or byte method is called, because each of them delegates to it.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayBasePacketWithData : DisplayBasePacket
    {
        private IPacket _Data;

        /// <summary>
        /// Uses the parameterless base constructor, so the command and device id start at zero.
        /// </summary>
        public DisplayBasePacketWithData(IPacket data)
        {
            _Data = data;
        }

        public DisplayBasePacketWithData(byte command, IPacket data)
            : base(command)
        {
            _Data = data;
        }

        public DisplayBasePacketWithData(DisplayCommand command, IPacket data)
            : base(command)
        {
            _Data = data;
        }

        public DisplayBasePacketWithData(byte command, uint deviceId, IPacket data)
            : base(command, deviceId)
        {
            _Data = data;
        }

        public IPacket Data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
            }
        }

        public override int GetSize()
        {
            return _Data.GetSize() + base.GetSize();
        }

        /// <summary>
        /// The minimum length that FromBytes accepts, taken from the payload object as it is before
        /// reading.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return _Data.GetSizeFromBytes() + base.GetSizeFromBytes();
        }

        public override byte[] ToBytes()
        {
            // The initial capacity is the combined size, so the header bytes and payload bytes go
            // into one stream.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(base.ToBytes());
                writer.Write(_Data.ToBytes());
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            else if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);
                // Example: a 13-byte input gives its first 5 bytes to the header and the remaining
                // 8 to the payload.
                base.FromBytes(reader.ReadBytes(base.GetSizeFromBytes()));
                _Data.FromBytes(reader.ReadBytes(data.Length - base.GetSizeFromBytes()));
            }
        }
    }
}
