/*
 * Represents a date/time-change log event whose 6-byte body is a single MicroDateTime, and
 * converts it to and from bytes.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.GsmAtjelzo
{
    // Datum/idő változás log esemény (6 byte!)
    //=========================
    public class LogEventDatumIdo : IPacket, ILog
    {
        /// <summary>
        /// Both size methods return this fixed value, so FromBytes rejects any input shorter than 6
        /// bytes.
        /// </summary>
        public const int Size = 6;
        public MicroDateTime DatumIdo;

        public LogEventDatumIdo()
        {
            DatumIdo = new MicroDateTime();
        }

        public byte[] Adat { get; set; }

        public int GetSize()
        {
            return LogEventDatumIdo.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogEventDatumIdo.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // The output consists only of DatumIdo's own serialized bytes.
                writer.Write(DatumIdo.ToBytes());
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            if (data == null) { throw new ArgumentNullException("A 'data' értéke null."); }
            if (data.Length < minSize) { throw new PacketException("A 'data' mérete túl kicsi."); }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, DatumIdo);
            }
            // Adat keeps the whole input array, extra bytes included, and is set only after
            // reading DatumIdo has returned without an exception.
            Adat = data;
        }
    }
}
