/*
 * Carries a single 32-bit WriteIndex as a 4-byte packet. ToBytes writes it little-endian through
 * BinaryWriter. FromBytes rejects null input or input shorter than 4 bytes, then reads the first 4
 * bytes into the field and ignores the rest.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class PacketAsyncWriteIndex : IPacket
    {
        #region Konstansok

        /// <summary>
        /// Matches the one UInt32 field. For example, 0x00000102 goes out as 02 01 00 00.
        /// </summary>
        public const int BaseSize = 4; // 4 bytes

        #endregion

        #region Private adattagok

        private UInt32 _writeIndex;

        #endregion

        #region Konstruktorok
        public PacketAsyncWriteIndex()
            : base()
        {
        }
        #endregion

        #region "Properties"

        public UInt32 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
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
                bw.Write(WriteIndex);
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
                Packets.ReadFromReader(br, ref _writeIndex);
            }
        }

        #endregion
    }
}
