/*
 * Carries one little-endian UInt16 parameter version, 2 bytes on the wire. ToBytes writes it and
 * FromBytes reads it back after rejecting null or input shorter than 2 bytes.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Paraméterverzió változást (async státusz) kérdező csomag.
    /// 
    /// [         Összes mező        ]                                                                         :   2 bájt (1..2)
    /// [             Verzió         ]                                                                         :   2 bájt (1..2)
    /// 
    /// </summary>
    public class PacketAsyncParamsVersion : IPacket
    {
        /// <summary>
        /// Two bytes for the single UInt16 field.
        /// </summary>
        public const int BaseSize = 2;

        private UInt16 _verzio;

        #region Constructors

        public PacketAsyncParamsVersion()
        {
        }

        #endregion

        #region Fields

        public UInt16 Verzio { get { return this._verzio; } set { this._verzio = value; } }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return PacketAsyncParamsVersion.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketAsyncParamsVersion.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(stream);

                // BinaryWriter writes little-endian, so Verzio 0x0102 becomes the bytes 02 01.
                w.Write(this.Verzio);

                w.Flush();

                // Capacity equals the 2 written bytes, so the internal buffer holds only the
                // version.
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Longer input is accepted; only the first two bytes are read.
            if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(stream);

                Packets.ReadFromReader(r, ref this._verzio);
            }
        }

        #endregion
    }
}
