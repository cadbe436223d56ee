/*
 * Carries a single 16-bit version number in a 2-byte packet. BinaryWriter writes it in
 * little-endian order, and FromBytes reads it back through Packets.ReadFromReader.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs2
{
    public class PacketAsyncParamsVersion : IPacket
    {
        public const int BaseSize = 2;
        #region Construct

        public PacketAsyncParamsVersion()
        {
            
        }
        #endregion

        #region Properties

        private UInt16 _verzio;
        public UInt16 Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }

        #endregion

        #region IPacket belső implementáció

        public int GetSize() { return BaseSize; }

        public int GetSizeFromBytes() { return BaseSize; }

        #region To-From Bytes

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Little-endian order: Verzio 258 (0x0102) goes out as the bytes 02 01.
                bw.Write(Verzio);

                bw.Flush();
                return ms.GetBuffer();
            }
        }


        /// <summary>
        /// A buffer shorter than 2 bytes throws PacketException, and null throws
        /// ArgumentNullException, before anything is read.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _verzio);
            }
        }
        #endregion

        #endregion

    }
}
