/*
 * Wraps a single 16-bit Verzio value as a fixed 2-byte packet, written and read little-endian with
 * BinaryWriter and BinaryReader. FromBytes rejects null input and input shorter than 2 bytes
 * before reading, and ignores any bytes after the first two.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
	public class PacketAsyncParamsVersion : IPacket
    {
        #region Constants
        /// <summary>
        /// Two bytes, the width of the UInt16 Verzio field.
        /// </summary>
        public const int BaseSize = 2;
        #endregion
        #region Private Members
        private UInt16 _verzio;
        #endregion
        #region Constructors
        public PacketAsyncParamsVersion() : base()
        {
        }
        #endregion

        #region Public Properties
        public UInt16 Verzio
        {
            get { return this._verzio; }
            set { this._verzio = value; }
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

                // BinaryWriter writes the low byte first, so Verzio 0x0102 becomes the bytes 02
                // 01.
                writer.Write(this.Verzio);

                writer.Flush();
                return dataStream.GetBuffer();
            }
        }
        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Only a lower bound is checked; for example, a 5-byte array is accepted and only its
            // first 2 bytes are read.
            if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream dataStream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(dataStream);
                Packets.ReadFromReader(reader, ref this._verzio);
            }
        }
        #endregion
        #endregion
    }
}
