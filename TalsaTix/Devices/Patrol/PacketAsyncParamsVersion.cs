/*
 * Wraps a single 16-bit version number as a two-byte packet. ToBytes writes Verzio with
 * BinaryWriter in little-endian order. FromBytes reads it back after checking that the input is
 * not null and has at least two bytes.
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
    public class PacketAsyncParamsVersion : IPacket
    {
        /// <summary>
        /// Alap méret
        /// </summary>
        public const int BaseSize = 2;

        #region Fields

        /// <summary>
        /// The only serialized field; it stays 0 until it is set or parsed.
        /// </summary>
        private ushort _verzio;
        
        #endregion

        #region Classes

        /// <summary>
        /// 
        /// </summary>
        public PacketAsyncParamsVersion()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public ushort Verzio
        {
            get
            {
                return _verzio;
            }
            set
            {
                _verzio = value;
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
            // 2 bytes, the size of one ushort.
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
                bw.Write(Verzio);
                // -->


                bw.Flush();
                // For example, Verzio 0x0102 is written as the bytes 02 01; GetBuffer returns the
                // backing array, whose capacity was set to 2.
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

            // Null input throws ArgumentNullException and fewer than 2 bytes throws
            // PacketException; longer input passes the check.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // -->
                Packets.ReadFromReader(br, ref _verzio);
                // -->
            }
        }

        #endregion
    }
}
