/*
 * Builds the nine-byte INIC command packet, which carries a file index. The constructor fixes the
 * 5-byte command text and stores the index. ToBytes writes the text followed by the little-endian
 * uint, and FromBytes reads both back in that order after requiring at least nine bytes.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Inic Csomag
    /// </summary>
    /// <CreateDate>2013.01.17.</CreateDate>
    /// <LastUpdate>2014.06.21.</LastUpdate>
	public class PacketInicWithFileId : IPacket
    {
        /// <summary>
        /// Méret
        /// </summary>
        public const int SIZE = 9;

        #region Fields

        /// <summary>
        /// INIC command bytes, 5 long when built by the constructor.
        /// </summary>
        private byte[] _inic;
        private uint _fileIndex;

        #endregion

        #region Classes

        /// <summary>
        /// Alapértelmezett konstruktor
        /// </summary>
        public PacketInicWithFileId(uint fileIndex)
        {
            // The four letters of INIC plus one more byte give 5; with the 4-byte file index, that
            // makes the 9 used throughout.
            this._inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public byte[] Inic
        {
            get
            {
                return _inic;
            }

            set
            {
                _inic = value;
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
            // A literal 9 rather than the SIZE constant; both must change together if the layout
            // changes.
            return 9;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return 9;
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
                bw.Write(_inic);
                // FileIndex follows the text at offset 5 as a 4-byte little-endian uint; for
                // example, 1 becomes 01 00 00 00.
                bw.Write(_fileIndex);
                // -->

                bw.Flush();
                // Returns the stream's backing array, whose capacity was set to 9.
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

            // Fewer than 9 bytes throws PacketException; null input has already thrown
            // ArgumentNullException.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // -->
                Packets.ReadFromReader(br, ref _inic);
                // Same order as ToBytes: the text first, then the index.
                Packets.ReadFromReader(br, ref _fileIndex);
                // -->
            }
        }

        #endregion
    }
}
