/*
 * Holds three write-side command packets, each a text keyword followed by little-endian uint
 * fields. ResetPacket is "RESET" in 6 bytes plus a record id, 10 bytes in all, and it is the only
 * one that can also be parsed back. PacketGyariAllapotWithFileId is "DEFAULT" in 8 bytes, a record
 * id and a file index, 16 bytes in all. PacketInicWithFileId is "INIC" in 5 bytes, a record id and
 * a file index, 13 bytes in all; it and the DEFAULT packet throw NotSupportedException from
 * FromBytes.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class ResetPacket : IPacket
    {
        /// <summary>
        /// 6 keyword bytes plus 4 bytes of record id.
        /// </summary>
        public const int BaseSize = 10; // a packetnak a saját mérete

        private byte[] _reset;//6
        private String _resetString;
        private UInt32 _recordId;//4

        /// <summary>
        /// Example: new ResetPacket(7).ToBytes() gives the six RESET keyword bytes followed by 07
        /// 00 00 00.
        /// </summary>
        public ResetPacket(uint rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            // Length 6 matches the keyword's share of BaseSize.
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }

        public byte[] Reset
        {
            get { return _reset; }
            set { _reset = value; }
        }

        public String ResetString
        {
            get { return _resetString; }
            set { _resetString = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                // Keyword first, then the id; FromBytes reads them back in the same order.
                writer.Write(Reset);
                writer.Write(RecordId);

                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                // Both values are read into the existing fields in write order; ResetString is not
                // updated.
                Packets.ReadFromReader(reader, ref _reset);
                Packets.ReadFromReader(reader, ref _recordId);
            }
        }

        #endregion
    }

    public class PacketGyariAllapotWithFileId : IPacket
    {
        /// <summary>
        /// 8 keyword bytes plus 4 bytes of record id plus 4 bytes of file index.
        /// </summary>
        public const int SIZE = 16;
        private byte[] _default;
        private UInt32 _recordId;
        private UInt32 _fileIndex;

        /// <summary>
        /// Takes the record id first and the file id second, which matches the byte order that
        /// ToBytes writes.
        /// </summary>
        public PacketGyariAllapotWithFileId(uint rekordId, uint fileId)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            FileIndex = fileId;
        }

        public byte[] Default
        {
            get { return _default; }
            set { _default = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(_default);
                writer.Write(_recordId);
                writer.Write(_fileIndex);

                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class PacketInicWithFileId : IPacket
    {
        /// <summary>
        /// 5 keyword bytes plus 4 bytes of record id plus 4 bytes of file index.
        /// </summary>
        public const int SIZE = 13;
        private byte[] _inic;
        private UInt32 _recordId;
        private UInt32 _fileIndex;

        /// <summary>
        /// Takes the file index first but writes the record id first. For example, (2, 9) gives the
        /// keyword bytes, then 09 00 00 00, then 02 00 00 00.
        /// </summary>
        public PacketInicWithFileId(uint fileIndex, uint recordId)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
        }

        public byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(_inic);
                writer.Write(_recordId);
                writer.Write(_fileIndex);

                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // Write-only, like PacketGyariAllapotWithFileId.
            throw new NotSupportedException();
        }

        #endregion
    }

}
