/*
 * Builds the ten-byte RESET command: six bytes of command text followed by a four-byte record id.
 * The constructor fixes the text and stores the id. ToBytes writes the text and then RecordId, and
 * FromBytes reads them back in that order after a null check and a length check. ResetString is
 * only a text companion of the Reset bytes and is never serialized.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Reset Csomag
    /// </summary>
    /// <CreateDate>2013.01.17.</CreateDate>
    /// <LastUpdate>2014.06.21.</LastUpdate>
    public class ResetPacket : IPacket
    {
        /// <summary>
        /// Alap méret
        /// </summary>
        public const int BaseSize = 10;

        #region Fields

        /// <summary>
        /// Command bytes, 6 long when built by the constructor.
        /// </summary>
        private byte[] _reset;
        /// <summary>
        /// Never written or read; changing it does not rebuild _reset.
        /// </summary>
        private string _resetString;
        private uint _recordId;

        #endregion

        #region Classes

        /// <summary>
        /// Alapértelmezett konstruktor
        /// </summary>
        public ResetPacket(uint rekordID)
        {
            // Set before the command bytes; the two do not depend on each other.
            RecordId = rekordID;
            ResetString = "RESET";
            // The five letters of RESET plus one more byte give 6, which with the 4-byte id makes
            // BaseSize 10.
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public byte[] Reset
        {
            get
            {
                return _reset;
            }
            set
            {
                _reset = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string ResetString
        {
            get
            {
                return _resetString;
            }
            set
            {
                _resetString = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public uint RecordId
        {
            get
            {
                return _recordId;
            }
            set
            {
                _recordId = value;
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
            // A constant 10, not computed from the Reset array's length.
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
                bw.Write(Reset);
                // RecordId goes at offset 6 as a little-endian uint; for example, 300 becomes 2C
                // 01 00 00.
                bw.Write(RecordId);
                // -->

                bw.Flush();
                // Returns the stream's backing array, whose capacity was set to 10.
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

            // Fewer than 10 bytes throws PacketException; null input has already thrown
            // ArgumentNullException.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // -->
                Packets.ReadFromReader(br, ref _reset);
                // The order matches ToBytes: the command bytes, then the record id.
                Packets.ReadFromReader(br, ref _recordId);
                // -->
            }
        }

        #endregion
    }
}
