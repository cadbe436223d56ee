/*
 * Carries a single 16-bit Verzio value as a 2-byte packet. ToBytes writes it through BinaryWriter
 * in little-endian order. FromBytes checks that at least 2 bytes were supplied and then reads it
 * back through Packets.ReadFromReader; longer input is accepted and only its first 2 bytes are
 * used.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class PacketAsyncParamsVersion : IPacket
    {
        #region Konstansok

        /// <summary>
        /// Matches the single UInt16 field. For example, version 0x0102 goes out as 02 01.
        /// </summary>
        public const int BaseSize = 2; // 2 bytes

        #endregion

        #region Private adattagok

        private UInt16 _verzio;

        #endregion

        #region Konstruktorok
        public PacketAsyncParamsVersion()
            : base()
        {
        }
        #endregion

        #region "Properties"

        public UInt16 Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }

        #endregion

        #region "Interface IPacket"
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Verzio);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _verzio);
            }
        }

        #endregion
    }
}
