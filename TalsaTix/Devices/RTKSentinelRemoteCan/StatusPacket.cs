/*
 * Defines the device status packet of 10 bytes: a 2-byte parameter version followed by the 4-byte
 * write and read positions. ToBytes writes the three fields little-endian in that order. FromBytes
 * reads them back in the same order after checking for null and for at least 10 bytes.
 * StatusExtendedPacket embeds this packet as its first 10 bytes.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// A berendezés státusz csomagja.
    /// </summary>
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// 2 + 4 + 4 bytes; StatusExtendedPacket uses this constant to split its input.
        /// </summary>
        public const int Size = 10; // a packetnak a saját mérete

        private UInt16 _paramsVersion;
        private UInt32 _writeFileIndex;
        private UInt32 _readFileIndex;

        public StatusPacket()
        {
            
        }

        /// <summary>
        /// A paraméterterület verziója.
        /// </summary>
        public ushort ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        /// <summary>
        /// Az aszinkron naplóterület aktuális írópozíciója (FLASH lapcím).
        /// </summary>
        public uint WriteFileIndex
        {
            get { return _writeFileIndex; }
            set { _writeFileIndex = value; }
        }

        /// <summary>
        /// Az aszinkron naplóterület olvasási pozíciója (FLASH lapcím).
        /// </summary>
        public uint ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                // Example: ParamsVersion 3, WriteFileIndex 0x100 and ReadFileIndex 0x80 give 03
                // 00, then 00 01 00 00, then 80 00 00 00.
                writer.Write(ParamsVersion);
                writer.Write(WriteFileIndex);
                writer.Write(ReadFileIndex);
                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if(data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Input longer than 10 bytes passes this check; the three reads start at its first
            // byte.
            if(data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");
            using(MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                Packets.ReadFromReader(reader, ref _paramsVersion);
                Packets.ReadFromReader(reader, ref _writeFileIndex);
                Packets.ReadFromReader(reader, ref _readFileIndex);
            }
        }

        #endregion
    }
}
