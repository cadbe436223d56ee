/*
 * Parses the device's reply to a log read: a one-byte error code, a 32-bit write index, then any
 * number of file bytes kept unparsed in FileAdat. ToBytes writes only the five fixed bytes, so
 * FileAdat is not part of the encoded form.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    public class LogReadResponseWithFileId : IPacket
    {
        /// <summary>
        /// 1 byte of Error plus 4 bytes of WriteIndex; this is also the smallest input FromBytes
        /// accepts.
        /// </summary>
        public const int Size = 5;

        private byte _error;
        private uint _writeIndex;
        public byte[] Adat;
        public byte[] FileAdat;

        #region Konstruktorok

        /// <summary>
        /// Konstruktor
        /// </summary>
        public LogReadResponseWithFileId()
        {
        }

        #endregion

        #region Getterek, setterek

        public byte Error
        {
            get { return this._error; }
            set { this._error = value; }
        }

        public uint WriteIndex
        {
            get { return this._writeIndex; }
            set { this._writeIndex = value; }
        }

        #endregion

        #region Metódúsok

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
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                br.Write(Error);
                br.Write(WriteIndex);
                br.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kiolvasás byte tömbből.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null) 
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes()) 
                throw new PacketException("A 'data' mérete túl kicsi.");
            // Adat keeps the whole reply, including the file bytes.
            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref this._error);
                Packets.ReadFromReader(reader, ref this._writeIndex);
                // Takes every byte after the first five; an input of exactly five bytes gives an
                // empty FileAdat.
                this.FileAdat = reader.ReadBytes(data.Length - 5);
            }
        }

        #endregion
    }
}
