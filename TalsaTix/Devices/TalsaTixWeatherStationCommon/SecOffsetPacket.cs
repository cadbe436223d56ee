/*
 * Payload that BaseLogPacket picks for the SecOffsetPacket log type: one UInt16 Offset, 2 bytes
 * little-endian. FromBytes keeps the raw input in Adat and reads the value from its first two
 * bytes. ToBytes writes the value back.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon {
    public class SecOffsetPacket : ISpecPacket, ILog {
        public const int BaseSize = 2;

        private UInt16 _offset;
        public UInt16 Offset {
            get { return _offset; }
            set { _offset = value; }
        }

        public byte[] Adat { get; private set; }

        public SecOffsetPacket()
        {
            Adat = new byte[0];
        }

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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(Offset);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Input longer than 2 bytes is accepted; the extra bytes stay in Adat but are not
            // parsed.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _offset);
            }
        }
    }
}
