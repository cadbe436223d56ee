/*
 * Wraps a single 32-bit write index as a 4-byte packet with no type byte or header of its own.
 * ToBytes writes it with BinaryWriter and FromBytes reads it back through Packets.ReadFromReader.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class PacketAsyncWriteIndex : IPacket
    {
        public const int BaseSize = 4;

        private UInt32 _writeIndex;

        //! Konstruktor
        public PacketAsyncWriteIndex()
        {
        }

        //! Fájl index
        public UInt32 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        //! A mérete byteba.
        public int GetSize()
        {
            return BaseSize;
        }

        //! A bináris üzenet mérete byte-ban.
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        //! Byte tömbbe rakja össze
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // BinaryWriter is little-endian, so WriteIndex 258 is written as bytes 02 01 00
                // 00.
                bw.Write(WriteIndex);

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        //! Bájt tömből összerakás
        //! \param data
        public void FromBytes(byte[] data)
        {
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            // Inputs of fewer than 4 bytes throw PacketException; only the first 4 are read.
            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                Packets.ReadFromReader(br, ref _writeIndex);
            }
        }
    }
}
