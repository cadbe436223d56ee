/*
 * Carries one 32-bit WriteIndex as a fixed 4-byte packet. ToBytes writes it least significant byte
 * first, and FromBytes reads it back after checking that the input is non-null and at least 4
 * bytes long; trailing bytes are never read.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
	public class PacketAsyncWriteIndex : IPacket
    {
        #region Constants
        /// <summary>
        /// Four bytes, the width of the UInt32 WriteIndex.
        /// </summary>
        public const int BaseSize = 4;
        #endregion
        #region Private Members
        private UInt32 _writeIndex;
        #endregion
        #region Constructors
        public PacketAsyncWriteIndex() : base()
        {
        }
        #endregion

        #region Public Properties
        public UInt32 WriteIndex
        {
            get { return this._writeIndex; }
            set { this._writeIndex = value; }
        }
        #endregion

        #region Public Methods
        #region IPacket members
        public int GetSize()
        {
            return BaseSize;
        }
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }
        public byte[] ToBytes()
        {
            using (MemoryStream dataStream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(dataStream);

                // Little-endian output: WriteIndex 300 (0x0000012C) is written as 2C 01 00 00.
                writer.Write(this.WriteIndex);

                writer.Flush();
                return dataStream.GetBuffer();
            }
        }
        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // A 3-byte array fails here with PacketException before any read is attempted.
            if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream dataStream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(dataStream);
                Packets.ReadFromReader(reader, ref this._writeIndex);
            }
        }
        #endregion
        #endregion
    }
}
