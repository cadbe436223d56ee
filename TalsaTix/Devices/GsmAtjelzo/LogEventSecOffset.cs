/*
 * Represents a 2-byte log event carrying a single unsigned 16-bit Offset, and converts it to and
 * from bytes.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.GsmAtjelzo
{
    /*
     * Secundum overflow log esemény (2 byte!)
     */
    public class LogEventSecOffset : ILog, IPacket
    {
        public const int Size = 2;
        public UInt16 Offset;

        public LogEventSecOffset()
        {

        }

        public byte[] Adat { get; private set; }

        public int GetSize()
        {
            return LogEventSecOffset.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogEventSecOffset.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // Offset is written as two little-endian bytes, which make up the whole packet.
                writer.Write(Offset);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) { throw new ArgumentNullException("A 'data' értéke null."); }
            if (data.Length < GetSizeFromBytes()) { throw new PacketException("A 'data' mérete túl kicsi."); }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref Offset);
            }
            // Adat is set only after Offset has been read, and it keeps any bytes beyond the first
            // two.
            Adat = data;
        }
    }
}
