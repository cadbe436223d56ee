using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.ZonaVezerlo;

namespace TalsaTix.Devices.ZonaVezerlo
{
   /// <summary>
   /// Reply to a log read: a two-byte write index followed by one whole log file.
   /// </summary>
   public class LogReadResponse:IPacket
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
        LogFile _logFile;

        public byte[] Adat;

        public LogReadResponse()
        {
            LogFile = new LogFile();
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
        public LogFile LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        public int GetSize()
        {
            // The size depends on how many entries BaseLogArray holds at the moment, so it changes
            // once entries are added.
            return LogFile.GetSize() + 2;
        }

        public int GetSizeFromBytes()
        {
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

            // With a new LogFile and no entries the minimum is 2 + 23 = 25 bytes.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br,ref _writeIndex);
                // Everything after the write index goes to the log file, whose own checks enforce
                // the header and length limits.
                LogFile.FromBytes(br.ReadBytes(data.Length - 2));


            }

        }
    }
}
