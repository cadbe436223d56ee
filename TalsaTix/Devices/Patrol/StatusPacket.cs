/*
 * Carries a device status triple, made of a parameter version, a write file index and a read file
 * index, as a fixed ten-byte packet. ToBytes writes the ushort and the two uints in little-endian
 * order. FromBytes reads them back in the same order after requiring at least ten bytes.
 * StatusExtendedPacket relies on this fixed Size to find where the next packet starts.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// 
    /// </summary>
    /// <CreateDate>2017.01.12.</CreateDate>
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// 
        /// </summary>
        public const int Size = 10;

        #region Fields

        /// <summary>
        /// Occupies bytes 0-1.
        /// </summary>
        private ushort _paramsVersion;
        /// <summary>
        /// Occupies bytes 2-5.
        /// </summary>
        private uint _writeFileIndex;
        /// <summary>
        /// Occupies bytes 6-9.
        /// </summary>
        private uint _readFileIndex;

        #endregion

        #region Classes

        /// <summary>
        /// 
        /// </summary>
        public StatusPacket()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public ushort ParamsVersion
        {
            get
            {
                return _paramsVersion;
            }
            set
            {
                _paramsVersion = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public uint WriteFileIndex
        {
            get
            {
                return _writeFileIndex;
            }
            set
            {
                _writeFileIndex = value;
            }
        }

        /// <summary>
        /// Valójában ebben van az eszköz által aktuálisan beleírt NaplóRekord Id. Nem az olvasási index.
        /// </summary>
        public uint ReadFileIndex
        {
            get
            {
                return _readFileIndex;
            }
            set
            {
                _readFileIndex = value;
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
            // 2 + 4 + 4 = 10; StatusExtendedPacket splits its input at this constant.
            return Size;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return Size;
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
                bw.Write(ParamsVersion);
                // For example, ParamsVersion 3, WriteFileIndex 1 and ReadFileIndex 2 give 03 00 01
                // 00 00 00 02 00 00 00.
                bw.Write(WriteFileIndex);
                bw.Write(ReadFileIndex);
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
            // Computed before the null check; since it is a constant, the order has no effect.
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Fewer than 10 bytes throws PacketException; longer input passes the check.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // -->
                Packets.ReadFromReader(br, ref _paramsVersion);
                // The order matches ToBytes: version, then write index, then read index.
                Packets.ReadFromReader(br, ref _writeFileIndex);
                Packets.ReadFromReader(br, ref _readFileIndex);
                // -->
            }
        }

        #endregion
    }

}
