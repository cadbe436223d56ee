/*
 * Represents an 8-byte reset log event holding two 32-bit values, RekordId and
 * InicializalasFileSorszam, and converts it to and from bytes in that order.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.GsmAtjelzo
{
    //Reset log esemény (8 byte!)
    //=============
    public class LogEventReset : ILog, IPacket
    {
        /// <summary>
        /// Two UInt32 fields at 4 bytes each give the 8 bytes that FromBytes requires as a minimum.
        /// </summary>
        public const int Size = 8;

        public UInt32 RekordId;
        public UInt32 InicializalasFileSorszam;

        public LogEventReset()
        {
        }

        public byte[] Adat { get; private set; }

        public override string ToString()
        {
            return string.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }

        public int GetSize()
        {
            return LogEventReset.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogEventReset.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // BinaryWriter writes each UInt32 in little-endian order, and FromBytes reads them
                // back in the same sequence.
                writer.Write(RekordId);
                writer.Write(InicializalasFileSorszam);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) { throw new ArgumentNullException("A 'data' értéke null."); }
            if (data.Length < GetSizeFromBytes()) { throw new PacketException("A 'data' mérete túl kicsi."); }

            // Adat is assigned before reading, so it holds the input even if parsing fails; bytes
            // past the first 8 are ignored but remain in Adat.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref RekordId);
                Packets.ReadFromReader(reader, ref InicializalasFileSorszam);
            }
        }
    }
}
