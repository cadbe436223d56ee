/*
 * Carries a settings version that serializes to exactly two bytes; StatusBasePacket is not part of
 * its size or its bytes. ToBytes writes ParamsVersion through BinaryWriter, which is
 * little-endian, so 0x0102 becomes 0x02, 0x01. FromBytes rejects null or arrays shorter than two
 * bytes, reads the first two, and ignores any extra bytes.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.ProcesszFigyelo
{
    public class StatusPacket : IPacket
    {
        public const int BaseSize = 2;

        #region Fields
        private ushort _paramsVersion;
        #endregion

        public StatusPacket() 
        {
            // Created so the property is never null, though serialization never touches it.
            StatusBasePacket = new ProcesszFigyeloStatusBasePacket();
        }

        #region Properties
        public ushort ParamsVersion
        {
            get
            {
                return _paramsVersion;
            }
            set
            {
                _paramsVersion = value;
            }
        }

        public ProcesszFigyeloStatusBasePacket StatusBasePacket
        {
            get;
            set;
        }

        #endregion

        #region IPacket interface
        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            // The stream is created with a capacity of exactly BaseSize, and writing the two-byte
            // ushort fills it, so GetBuffer returns a two-byte array.
            using (var memory = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(memory);
                writer.Write(ParamsVersion);
                writer.Flush();
                return memory.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (var memory = new MemoryStream(data))
            {
                var reader = new BinaryReader(memory);
                // Reads into the field by reference, leaving any bytes after the first two unread.
                Packets.ReadFromReader(reader, ref _paramsVersion);
            }
        }
        #endregion
    }
}
