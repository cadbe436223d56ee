/*
 * Holds a 10-byte status record: a 2-byte parameter version followed by two 4-byte file indexes,
 * one for writing and one for reading. ToBytes writes the three fields in that order with
 * BinaryWriter (little-endian). FromBytes reads them back in the same order after checking that
 * the input is non-null and at least 10 bytes long.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// 0x0A = 10 bytes: ushort ParamsVersion (2) + uint WriteFileIndex (4) + uint ReadFileIndex
        /// (4). StatusExtendedPacket uses this value to split its input.
        /// </summary>
        public const int Size = 0x0A;

        private ushort _paramsVersion;
        private uint _writeFileIndex;
        private uint _readFileIndex;

        public StatusPacket()
        {
        }

        #region Properties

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

        #region IPacket Members

        public int GetSize()
        {
            return StatusPacket.Size;
        }

        public int GetSizeFromBytes()
        {
            return StatusPacket.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                // The field order here must match the read order in FromBytes.
                binWriter.Write(ParamsVersion);
                binWriter.Write(WriteFileIndex);
                binWriter.Write(ReadFileIndex);

                binWriter.Flush();

                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader binReader = new BinaryReader(memStream);

                Packets.ReadFromReader(binReader, ref _paramsVersion);
                Packets.ReadFromReader(binReader, ref _writeFileIndex);
                Packets.ReadFromReader(binReader, ref _readFileIndex);
            }
        }

        #endregion
    }

}
