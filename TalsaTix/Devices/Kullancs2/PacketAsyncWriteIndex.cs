/*
 * Serializes and parses a fixed two-byte packet that holds one unsigned 16-bit write index.
 * ToBytes writes the property through a BinaryWriter into a memory stream sized by GetSize.
 * FromBytes checks the input against GetSizeFromBytes before reading the value back into the
 * backing field.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs2
{
    /// <summary>
    /// Two-byte message carrying a 16-bit write index.
    /// </summary>
    public class PacketAsyncWriteIndex : IPacket
    {
        public const int BaseSize = 2;
        #region Construct

        public PacketAsyncWriteIndex()
        {
            
        }
        #endregion

        #region Properties

        private UInt16 _writeIndex;
        public UInt16 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        #endregion

        #region IPacket belső implementáció

        public int GetSize() { return BaseSize; }

        public int GetSizeFromBytes() { return BaseSize; }

        #region To-From Bytes

        /// <summary>
        /// The index goes out little-endian, filling the whole two-byte buffer.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The UInt16 overload writes exactly two bytes, low byte first, so 0x1234 becomes
                // 0x34, 0x12.
                bw.Write(WriteIndex);

                bw.Flush();
                // GetBuffer hands back the stream's own array, and with capacity 2 and two bytes
                // written its length is exactly 2.
                return ms.GetBuffer();
            }
        }


        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Fewer than two bytes are rejected; anything after the first two is ignored.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // A property cannot be passed by ref, so the backing field goes to the shared
                // reader helper, with the stream positioned at offset 0.
                Packets.ReadFromReader(br, ref _writeIndex);
            }
        }

        #endregion

        #endregion
    }
}
