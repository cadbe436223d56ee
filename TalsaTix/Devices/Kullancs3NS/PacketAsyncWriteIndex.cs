/*
 * Carries one little-endian UInt32 file write index, 4 bytes on the wire. ToBytes writes it and
 * FromBytes reads it back after rejecting null or input shorter than 4 bytes.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Fájl write index változást (async státusz) kérdező csomag.
    /// 
    /// [         Összes mező        ]                                                                         :   4 bájt (1..4)
    /// [        Fájl sorszám        ]                                                                         :   4 bájt (1..4)
    /// 
    /// </summary>
    public class PacketAsyncWriteIndex : IPacket
    {
        /// <summary>
        /// Four bytes for the single UInt32 field.
        /// </summary>
        public const int BaseSize = 4;

        private UInt32 _writeIndex;

        #region Constructors

        public PacketAsyncWriteIndex()
        {
        }

        #endregion

        #region Fields

        public UInt32 WriteIndex { get { return this._writeIndex; } set { this._writeIndex = value; } }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return PacketAsyncWriteIndex.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketAsyncWriteIndex.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(stream);

                // Written little-endian, so a WriteIndex of 5 becomes 05 00 00 00.
                w.Write(this.WriteIndex);

                w.Flush();

                // Capacity equals the 4 written bytes, so the returned buffer holds only the
                // index.
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Longer input is accepted; only the first four bytes are read.
            if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(stream);

                Packets.ReadFromReader(r, ref this._writeIndex);
            }
        }

        #endregion
    }
}
