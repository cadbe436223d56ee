/*
 * Response to a log read request. It carries a one-byte error code and a 32-bit write index,
 * followed by a tail of any length holding the log file's raw bytes. ToBytes writes only the 5
 * fixed bytes, while FromBytes also keeps the tail in FileAdat.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class LogReadResponseWithFileId : IPacket
    {
        /// <summary>
        /// 1-byte Error plus 4-byte WriteIndex.
        /// </summary>
        public const int Size = 5;

        private byte _error;
        private UInt32 _writeIndex;
        public byte[] Adat;
        public byte[] FileAdat;

        public LogReadResponseWithFileId()
        {
        }

        public byte Error
        {
            get { return _error; }
            set { _error = value; }
        }
        public UInt32 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        #region IPacket members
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
                writer.Write(Error);
                writer.Write(WriteIndex);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            // The whole input, tail included, is kept here.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _error);
                Packets.ReadFromReader(reader, ref _writeIndex);
                // Takes everything after the 5 fixed bytes; an input of exactly 5 bytes gives an
                // empty array.
                FileAdat = reader.ReadBytes(data.Length - 5); //magát a logot visszaadjuk byte tömbben,
                                                                //azt majd a szerveren külön rágjuk szét

            }
        }
        #endregion
    }
}
