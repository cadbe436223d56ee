using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Log read answer: a 2-byte write index followed by a full log file.
    /// </summary>
    public class LogReadResponse : IPacket
    {
        public const int Size = sizeof(ushort);

        private ushort _writeIndex;
        // Az olvasott loginformációk
        private LogFile _logFile;
        public byte[] Adat;

        public LogReadResponse()
        {
            LogFile = new LogFile();
        }

        public ushort WriteIndex
        {
            get
            {
                return _writeIndex;
            }
            set
            {
                _writeIndex = value;
            }
        }

        public LogFile LogFile
        {
            get
            {
                return _logFile;
            }
            set
            {
                _logFile = value;
            }
        }

        /// <summary>
        /// Az objektum aktuális hossza.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSize()
        {
            return LogFile.GetSize() + Size;
        }

        public int GetSizeFromBytes()
        {
            // Before parsing, the new LogFile has no records, so the minimum is 2 + 13 + 2 = 17
            // bytes.
            return new LogFile().GetSize() + Size;
        }

        /// <summary>
        /// Az objektum byte reprezentációja.
        /// </summary>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(WriteIndex);
                bw.Write(LogFile.ToBytes());
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// A byte array alapján hozzáadja az adatokat az objektumhoz.
        /// </summary>
        /// <param name="data">A byte array.</param>
        /// Akkor dobódik, ha a 'data' értéke null.
        /// <exception cref="System.ArgumentNullException"></exception>
        /// Akkor dobódik, ha a 'data' nem tartalmaz nulla megjelenítésű adatot v. ha a 'data' mérete kisebb, mint amit a 'GetSize' visszaadott.
        /// <exception cref="Quarinor.Communications.PacketException"></exception>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _writeIndex);
                // Everything after the first 2 bytes goes to the log file, so its length is
                // data.Length − 2.
                byte[] logData = new byte[data.Length - Size];
                Buffer.BlockCopy(data, Size, logData, 0, data.Length - Size);
                // A new LogFile replaces the old one so earlier records and error flags do not
                // carry over.
                LogFile = new LogFile();
                LogFile.FromBytes(logData);
            }
        }
    }
}
