/*
 * Parses a log-read reply: a 5-byte head of one error byte and a 32-bit write index. Every byte
 * after the head is kept as FileAdat, and Adat holds the whole raw reply.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class LogReadResponseWithFileId : IPacket
    {
        #region Fields

        /// <summary>
        /// 1 error byte plus 4 bytes of WriteIndex.
        /// </summary>
        public const int Size = 0x05;
        private byte _error;
        private uint _writeIndex;

        public byte[] FileAdat;
        #endregion Fields

        #region Constructors

        public LogReadResponseWithFileId()
        {
        }

        public byte[] Adat;
        #endregion Constructors


        public byte Error
        {
            get
            {
                return this._error;
            }
            set
            {
                this._error = value;
            }
        }

        public uint WriteIndex
        {
            get
            {
                return this._writeIndex;
            }
            set
            {
                this._writeIndex = value;
            }
        }

        #region IPacket Members

        public int GetSize()
        {
            return LogReadResponseWithFileId.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogReadResponseWithFileId.Size;
        }

        /// <summary>
        /// Writes only the 5-byte head. FileAdat is not included.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);

                br.Write(this.Error);
                br.Write(this.WriteIndex);

                br.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref this._error);
                Packets.ReadFromReader(br, ref this._writeIndex);

                // Everything after the head becomes FileAdat. For example, a 105-byte reply gives
                // 100 bytes, and a reply of exactly 5 bytes gives an empty array.
                this.FileAdat = br.ReadBytes(data.Length - LogReadResponseWithFileId.Size);
            }
        }

        #endregion IPacket Members
    }
}
