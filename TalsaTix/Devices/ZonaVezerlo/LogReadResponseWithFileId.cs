using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.ZonaVezerlo;

namespace TalsaTix.Devices.ZonaVezerlo
{
   /// <summary>
   /// Same reply as LogReadResponse, but its log file carries the header with the four-byte file
   /// index.
   /// </summary>
   public class LogReadResponseWithFileId:IPacket
    {
        /// <summary>
        /// A válasz csomag mérete.
        /// </summary>
        public const int Size = 2;

        /// <summary>
        /// Az utolsó csomag indexe.
        /// </summary>
        ushort _writeIndex;

        /// <summary>
        /// A válasz csomag.
        /// </summary>
        LogFileWithFileId _logFile;

        public byte[] Adat;

        public LogReadResponseWithFileId()
        {
            LogFile = new LogFileWithFileId();
        }

        /// <summary>
        /// Az utolsó csomag indexe.
        /// </summary>
        public ushort WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        /// <summary>
        /// A válasz csomag.
        /// </summary>
        public LogFileWithFileId LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        public int GetSize()
        {
            return LogFile.GetSize() + 2;
        }

        public int GetSizeFromBytes()
        {
            // With a new file and no entries the minimum is 2 + 27 = 29 bytes.
            return LogFile.GetSize() + 2;
        }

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
        /// Bejövő byte adat feldolgozása
        /// </summary>
        /// <param name="data">Bejövő byte vektor. Nem lehet null és beteltt feltételezi a teljes csomagot.</param>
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
                Packets.ReadFromReader(br,ref _writeIndex);
                // Everything after the write index goes to the log file, which checks its own
                // header and data length.
                LogFile.FromBytes(br.ReadBytes(data.Length - 2));
            }

        }
    }
}
