/*
 * Wraps a log file record in a read response: a 16-bit write index followed by the complete
 * LogFileWithFileId bytes. FromBytes reads the index and hands every remaining byte to the log
 * file. The log file then does its own checks for an empty record and for the CRC.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MultiRFIDReader
{
    public class LogReadResponseWithFileId : TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// Matches the 16-bit WriteIndex prefix. The size methods add a literal 2 for it.
        /// </summary>
        public const int Size = 2;

        #region Private fields

        private UInt16 _writeIndex;
        private LogFileWithFileId _logFile;

        #endregion

        #region Constructors

        public LogReadResponseWithFileId()
        {
            this.LogFile = new LogFileWithFileId();
        }

        #endregion

        #region Properties

        /// <summary>
        /// GET, SET
        /// </summary>
        public UInt16 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        /// <summary>
        /// GET, SET
        /// </summary>
        public LogFileWithFileId LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        /// <summary>
        /// GET 
        /// </summary>
        public byte[] Adat;

        #endregion

        #region Implementation of IPacket

        public int GetSize()
        {
            // The log file's size is computed from its current BaseLogArray. Before any decoding
            // that array is empty, so the size is 27 and the smallest input FromBytes accepts is
            // 29 bytes.
            return LogFile.GetSize() + 2; 
        }

        public int GetSizeFromBytes()
        {
            return LogFile.GetSize() + 2;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter bWriter = new BinaryWriter(memStream);

                bWriter.Write(WriteIndex);
                bWriter.Write(LogFile.ToBytes());

                bWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader bReader = new BinaryReader(memStream);
                Packets.ReadFromReader(bReader, ref _writeIndex);
                // data.Length - 2 is exactly what is left after the index, so the log file
                // receives the whole remainder, header, CRC and all log entries included.
                LogFile.FromBytes(bReader.ReadBytes(data.Length - 2));
            }
        }

        #endregion

    }
}
