/*
 * Wraps a single 32-bit write index as a four-byte packet. ToBytes writes WriteIndex with
 * BinaryWriter in little-endian order. FromBytes reads it back through Packets.ReadFromReader
 * after requiring non-null input of at least four bytes.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Async csomag
    /// </summary>
    /// <CreateDate>2014.06.26.</CreateDate>
    public class PacketAsyncWriteIndex : IPacket
    {
        /// <summary>
        /// Alap méret
        /// </summary>
        public const int BaseSize = 4;

        #region Fields

        /// <summary>
        /// The only serialized field; it stays 0 until it is set or parsed.
        /// </summary>
        private uint _writeIndex;
        
        #endregion

        #region Classes

        /// <summary>
        /// 
        /// </summary>
        public PacketAsyncWriteIndex()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public uint WriteIndex
        {
            get
            {
                return _writeIndex;
            }
            set
            {
                _writeIndex = value;
            }
        }
        
        #endregion

        #region Packet members

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            // 4 bytes, the size of one uint.
            return BaseSize;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                
                // -->
                bw.Write(WriteIndex);
                // -->


                bw.Flush();
                // For example, WriteIndex 258 (0x102) becomes 02 01 00 00; GetBuffer returns the
                // backing array, whose capacity was set to 4.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Null input throws ArgumentNullException and fewer than 4 bytes throws
            // PacketException; longer input passes the check.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // -->
                Packets.ReadFromReader(br, ref _writeIndex);
                // -->
            }
        }

        #endregion
    }
}
