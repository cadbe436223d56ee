/*
 * Carries a parameter version number as one little-endian 16-bit unsigned value, 2 bytes long, for
 * sending and for parsing from the start of a reply.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class StatusPacket : IPacket
    {
        public const int Size = 2;
        private ushort _paramsVersion;

        #region Constructor
        public StatusPacket()
        {
        }
        #endregion

        #region Properties
        public ushort ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // Low byte first, so ParamsVersion 513 is written as 01 02.
                writer.Write(ParamsVersion);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Fewer than 2 bytes are rejected; longer input is accepted.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // Reads into the backing field by ref, so ParamsVersion shows the parsed value.
                Packets.ReadFromReader(reader, ref _paramsVersion);
            }
        }
        #endregion
    }
}
