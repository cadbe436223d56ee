/*
 * Represents a debug log event. Its 16 raw bytes are kept in Uzenet, a printable form in
 * UzenetString and the input array in Adat.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.GsmAtjelzo
{
    // Debug log esemény (16 byte!)
    //=============
    public class LogEventDebug : ILog, IPacket
    {
        public const int Size = 16;

        /// <summary>
        /// Starts as 16 zero bytes and is written out unchanged by ToBytes; assigning it directly
        /// does not update UzenetString.
        /// </summary>
        public byte[] Uzenet;
        public string UzenetString { get; set; }
        public byte[] Adat { get; private set; }
        
        public LogEventDebug()
        {
            Uzenet = new byte[Size];
            UzenetString = "";
        }

        public override string ToString()
        {
            // UzenetString stays empty until FromBytes has run.
            return string.Format("Üzenet: {0}; ", UzenetString);
        }

        public int GetSize()
        {
            return LogEventDebug.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogEventDebug.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Uzenet);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) { throw new ArgumentNullException("A 'data' értéke null."); }
            if (data.Length < GetSizeFromBytes()) { throw new PacketException("A 'data' mérete túl kicsi."); }

            // Adat is assigned before parsing, so it holds the input even if reading Uzenet fails.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref Uzenet);
                // The text form is produced by Packets.ByteDumpWithoutAppendLine from the bytes
                // just read, with a single space passed as the separator argument.
                UzenetString = Packets.ByteDumpWithoutAppendLine(Uzenet, " ");
            }
        }
    }
}
