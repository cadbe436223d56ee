/*
 * Parses a log read response: one error byte, a 4-byte write index, then any further bytes, which
 * are kept as FileAdat. FromBytes splits the input that way and keeps the whole input in Adat.
 * ToBytes writes only the 5-byte head, so FileAdat is not included in its output.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    public class LogReadResponseWithFileId : IPacket
    {
        /// <summary>
        /// 1 error byte + 4 index bytes.
        /// </summary>
        public const int Size = 5;
        private byte _error;
        private uint _writeIndex;

        public byte[] Adat;
        public byte[] FileAdat;

        public LogReadResponseWithFileId()
        {
            
        }

        #region Properties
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

        #endregion

        #region Methods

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
            using (var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                brOut.Write(Error);
                brOut.Write(WriteIndex);

                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;

            using (var msIn = new MemoryStream(data))
            {
                var brIn = new BinaryReader(msIn);
                Packets.ReadFromReader(brIn, ref _error);
                Packets.ReadFromReader(brIn, ref _writeIndex);
                // Takes everything after the head. For example, 25 input bytes give 20 bytes of
                // FileAdat, and exactly 5 give an empty array.
                FileAdat = brIn.ReadBytes(data.Length - Size);
            }
        }

        #endregion
    }
}
