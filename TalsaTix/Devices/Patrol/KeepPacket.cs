/*
 * Represents the fixed KEEP command as a five-byte packet. The constructor turns the command text
 * into a byte array of length 5, and only that array is ever written or read. OffString is kept
 * alongside it but is never serialized. ToBytes writes the array unchanged, and FromBytes replaces
 * it from incoming data after a null check and a minimum-length check.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Keep csomag
    /// </summary>
    /// <CreateDate>2013.01.17.</CreateDate>
    /// <LastUpdate>2014.06.21.</LastUpdate>
    public class KeepPacket : IPacket
    {
        /// <summary>
        /// Alap méret
        /// </summary>
        public const int BaseSize = 5;

        #region Fields

        /// <summary>
        /// The bytes that are actually sent; GetSize reports 5 whatever this array's length is.
        /// </summary>
        private byte[] _off;
        /// <summary>
        /// Text form only; changing it after construction does not rebuild _off, and FromBytes does
        /// not update it.
        /// </summary>
        private string _offString;

        #endregion

        #region Classes

        /// <summary>
        /// Alapértelmezett konstruktor
        /// </summary>
        public KeepPacket()
        {
            OffString = "KEEP";
            // The length 5 equals BaseSize: the four letters of KEEP plus one more byte produced
            // by GetBytesFromString.
            Off = Packets.GetBytesFromString(OffString, 5);
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public byte[] Off
        {
            get
            {
                return _off;
            }
            set
            {
                _off = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string OffString
        {
            get
            {
                return _offString;
            }
            set
            {
                _offString = value;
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
            // A fixed size, not derived from the Off array.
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
                bw.Write(Off);
                // -->
                bw.Flush();
                // Returns the stream's backing array; with capacity 5 and a 5-byte Off, this is
                // exactly the packet.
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

            // Input shorter than 5 bytes is rejected with PacketException; null input has already
            // thrown ArgumentNullException.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // -->
                Packets.ReadFromReader(br, ref _off);
                // -->
            }
        }

        #endregion
    }
}
