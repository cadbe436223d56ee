/*
 * Builds the 16-byte DEFAULT command packet, which carries a record id and a file index. The
 * constructor fixes the 8-byte command text and stores both numbers. ToBytes lays out the text,
 * RecordId and FileIndex in that order, and FromBytes reads them back in the same order. There is
 * no parameterless constructor, so both numbers must be supplied when the packet is created.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Gyári állapot csomag
    /// </summary>
    /// <CreateDate>2013.01.17.</CreateDate>
    /// <LastUpdate>2014.06.21.</LastUpdate>
	public class PacketGyariAllapotWithFileId : IPacket
    {
        /// <summary>
        /// Méret
        /// </summary>
        public const int SIZE = 16;

        #region Fields

        /// <summary>
        /// Command bytes, 8 long when built by the constructor; together with two 4-byte uints this
        /// gives SIZE 16.
        /// </summary>
        private byte[] _default;
        private uint _recordId;
        private uint _fileIndex;

        #endregion

        #region Classes

        /// <summary>
        /// Alapértelmezett konstruktor
        /// </summary>
        public PacketGyariAllapotWithFileId(uint rekordId, uint fileId)
        {
            RecordId = rekordId;
            // The length 8 covers the seven letters of DEFAULT plus one more byte; changing it
            // would shift both numbers in the output.
            this._default = Packets.GetBytesFromString("DEFAULT", 8);
            FileIndex = fileId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public byte[] Default
        {
            get
            {
                return _default;
            }

            set
            {
                _default = value;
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

        /// <summary>
        /// 
        /// </summary>
        public uint FileIndex
        {
            get
            {
                return _fileIndex;
            }

            set
            {
                _fileIndex = value;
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
            // The constant 16 is 8 text bytes + 4 for RecordId + 4 for FileIndex; it is not
            // computed from the fields.
            return PacketGyariAllapotWithFileId.SIZE;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return PacketGyariAllapotWithFileId.SIZE;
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
                bw.Write(_default);
                // Each uint is written as 4 little-endian bytes. For example, RecordId 5 becomes
                // 05 00 00 00 at offset 8, and FileIndex follows at offset 12.
                bw.Write(_recordId);
                bw.Write(_fileIndex);
                // -->

                bw.Flush();
                // Returns the stream's backing array, whose capacity was set to 16.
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

            // Fewer than 16 bytes throws PacketException; null input has already thrown
            // ArgumentNullException.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // -->
                Packets.ReadFromReader(br, ref _default);
                // The order must match ToBytes: text first, then RecordId, then FileIndex.
                Packets.ReadFromReader(br, ref _recordId);
                Packets.ReadFromReader(br, ref _fileIndex);
                // -->
            }
        }

        #endregion
    }
}
