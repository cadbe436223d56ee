/*
 * Parses the device's answer to a log read: a one-byte Error, a 4-byte WriteIndex, then the log
 * file bytes. The file bytes are kept in FileAdat for LogFileWithFileId to parse. ToBytes writes
 * only the 5-byte prefix.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class LogReadResponseWithFileId : IPacket
    {
        public const int Size = 5;

        //! 1 = Nincs log
        private byte _error;

        //! A log fájl sorszáma
        private UInt32 _writeIndex;

        //! Adat tömb melyből összeépítettük a jelenlegi statuszt
        public byte[] Adat;

        //! A log fájl adata
        public byte[] FileAdat;

        public LogReadResponseWithFileId()
        {

        }

        public byte Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public uint WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        public int GetSize()
        {
            return LogReadResponseWithFileId.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogReadResponseWithFileId.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(Error);
                bw.Write(WriteIndex);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            // Only the prefix is required, so a response with no file bytes is accepted.
            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                Packets.ReadFromReader(br, ref _error);
                Packets.ReadFromReader(br, ref _writeIndex);

                // Takes everything after the 5-byte prefix: a 5-byte response leaves FileAdat
                // empty, and a 25-byte one gives 20 bytes.
                FileAdat = br.ReadBytes(data.Length - Size);
            } 
        }
    }
    
}
