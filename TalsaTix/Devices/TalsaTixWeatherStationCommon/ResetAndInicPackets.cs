/*
 * Fixed-size command and status packets, each a plain byte layout described in the block comment
 * above its class. The status, version, write-index, reset and install packets can be parsed. The
 * factory-default, init and sleep packets can only be built, and their FromBytes throws
 * NotSupportedException. Text markers become fixed-length byte arrays through
 * Packets.GetBytesFromString and are written ahead of the numeric fields, which BinaryWriter
 * writes little-endian. Every ToBytes returns the MemoryStream buffer created with GetSize()
 * capacity, so each size constant has to equal the bytes written.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.Database;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon {
    /***************************************************************************
    * StatusPacket: 
    * ParamsVersion(2)
    * WriteFileIndex(4)
    * ReadFileIndex(4)
    **************************************************************************/
    public class StatusPacket : IPacket {
        /// <summary>
        /// MinSize and Size are both 10 bytes (2 + 4 + 4); GetSize and the FromBytes check use
        /// Size.
        /// </summary>
        public const int MinSize = 10;

        public const int Size = 10;

        private UInt16 _paramsVersion;

        public UInt16 ParamsVersion {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        private UInt32 _writeFileIndex;

        public UInt32 WriteFileIndex {
            get { return _writeFileIndex; }
            set { _writeFileIndex = value; }
        }

        private UInt32 _readFileIndex;

        public UInt32 ReadFileIndex {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }

        public StatusPacket()
        {
        }

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// The field order ParamsVersion, WriteFileIndex, ReadFileIndex matches the layout above
        /// and the read order in FromBytes.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(ParamsVersion);
                writer.Write(WriteFileIndex);
                writer.Write(ReadFileIndex);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Longer input is accepted, and only the first 10 bytes are read.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _paramsVersion);
                Packets.ReadFromReader(reader, ref _writeFileIndex);
                Packets.ReadFromReader(reader, ref _readFileIndex);
            }
        }
    }

    /***************************************************************************
    * PacketAsyncParamsVersion
    * uint16 version
    *
    * 2 byte
    **************************************************************************/
    public class PacketAsyncParamsVersion : IPacket {

        /// <summary>
        /// One UInt16 version, 2 bytes.
        /// </summary>
        public const int BaseSize = 2;

        private UInt16 _verzio;

        public UInt16 Verzio {
            get { return _verzio; }
            set { _verzio = value; }
        }

        public PacketAsyncParamsVersion()
        {
        }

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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(Verzio);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Reads only the first 2 bytes; anything after them is ignored.
        /// </summary>
        public void FromBytes(byte[] data)
        {

            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                Packets.ReadFromReader(reader, ref _verzio);
            }
        }
    }

    /***************************************************************************
    * PacketAsyncWriteIndex
    * uint32 writeFileIndex
    *
    * 4 byte
    **************************************************************************/
    public class PacketAsyncWriteIndex : IPacket {

        /// <summary>
        /// One UInt32 write file index, 4 bytes.
        /// </summary>
        public const int BaseSize = 4;

        private UInt32 _writeIndex;

        public uint WriteIndex {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        public PacketAsyncWriteIndex()
        {
        }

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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(WriteIndex);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Longer input is accepted, and only the first 4 bytes are read.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _writeIndex);
            }
        }
    }

    /***************************************************************************
    * ResetPacket
    * Reset 6 byte "RESET"
    * recordId 4 byte
    * 
    * 10 byte
    **************************************************************************/
    public class ResetPacket : IPacket {

        /// <summary>
        /// A 6-byte marker plus a 4-byte record id.
        /// </summary>
        public const int BaseSize = 10;

        private byte[] _reset;
        public byte[] Reset {
            get { return _reset; }
            set { _reset = value; }
        }

        private String _resetString;
        public String ResetString {
            get { return _resetString; }
            set { _resetString = value; }
        }

        private UInt32 _recordId;
        public uint RecordId {
            get { return _recordId; }
            set { _recordId = value; }
        }

        /// <summary>
        /// The 5-character text "RESET" is requested as a 6-byte array. The text and its bytes are
        /// kept in separate properties.
        /// </summary>
        public ResetPacket(UInt32 rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }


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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                // Marker first, then RecordId as 4 little-endian bytes, giving 10 bytes when the
                // marker is 6.
                writer.Write(Reset);

                writer.Write(RecordId);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Parses into the Reset array and RecordId but leaves ResetString as the constructor set
        /// it, so after parsing the two can differ.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _reset);
                Packets.ReadFromReader(reader, ref _recordId);
            }
        }
    }

    /***************************************************************************
    * PacketGyariAllapotWithFileId
    * Default 8 byte "DEFAULT"
    * RecordId 4 byte UInt32
    * FileIndex 4 byte UInt32
    * 
    * 16 byte
    **************************************************************************/
    public class PacketGyariAllapotWithFileId : IPacket {
        /// <summary>
        /// An 8-byte marker + a 4-byte record id + a 4-byte file index = 16.
        /// </summary>
        public const int SIZE = 16;

        private byte[] _default;
        public byte[] Default {
            get { return _default; }
            set { _default = value; }
        }

        private UInt32 _recordId;
        public uint RecordId {
            get { return _recordId; }
            set { _recordId = value; }
        }

        private UInt32 _fileIndex;

        public UInt32 FileIndex {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        /// <summary>
        /// Takes the record id first and the file index second, the same order they are written.
        /// </summary>
        public PacketGyariAllapotWithFileId(UInt32 rekordId, UInt32 fileId)
        {
            RecordId = rekordId;

            // The 7-character marker is requested as 8 bytes to match the layout.
            _default = Packets.GetBytesFromString("DEFAULT", 8);

            FileIndex = fileId;
        }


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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_default);
                writer.Write(_recordId);
                writer.Write(_fileIndex);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Outgoing only: parsing is not supported and always throws.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    /***************************************************************************
    * PacketInicWithFileId
    * inic 5 byte "INIC"
    * recordId 4 byte UInt32
    * fileIndex 4 byte UInt32
    * 
    * 13 byte
    **************************************************************************/
    public class PacketInicWithFileId : IPacket {
        /// <summary>
        /// A 5-byte marker + record id + file index = 13.
        /// </summary>
        public const int SIZE = 13;

        private byte[] _inic;
        public byte[] Inic {
            get { return _inic; }
            set { _inic = value; }
        }

        private UInt32 _recordId;
        public uint RecordId {
            get { return _recordId; }
            set { _recordId = value; }
        }

        private UInt32 _fileIndex;
        public UInt32 FileIndex {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        /// <summary>
        /// Takes the file index first and the record id second, while ToBytes writes the record id
        /// before the file index. This is the opposite parameter order from
        /// PacketGyariAllapotWithFileId, so callers must follow this constructor's order.
        /// </summary>
        public PacketInicWithFileId(UInt32 fileIndex, UInt32 recordId)
        {
            // The 4-character marker is requested as 5 bytes to match the layout.
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
        }


        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        /// <summary>
        /// Layout: marker, then RecordId and FileIndex, each a little-endian UInt32.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_inic);
                writer.Write(_recordId);
                writer.Write(_fileIndex);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Outgoing only; always throws.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    /***************************************************************************
   * PacketNodeInicWithFileId
   * inic 5 byte "INIC"
   * recordId 4 byte UInt32
   * fileIndex 4 byte UInt32
   * NodeIndex B1
   * 
   * 14 byte
   **************************************************************************/
    public class PacketNodeInicWithFileId : IPacket {
        /// <summary>
        /// Same as PacketInicWithFileId plus a trailing 1-byte node index: 13 + 1 = 14.
        /// </summary>
        public const int SIZE = 14;

        private byte[] _inic;
        public byte[] Inic {
            get { return _inic; }
            set { _inic = value; }
        }

        private UInt32 _recordId;
        public uint RecordId {
            get { return _recordId; }
            set { _recordId = value; }
        }

        private UInt32 _fileIndex;
        public UInt32 FileIndex {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        private byte _nodeIndex;
        public byte NodeIndex {

            get { return _nodeIndex; }
            set { _nodeIndex = value; }
        }

        /// <summary>
        /// Same argument order as PacketInicWithFileId, with the node index last.
        /// </summary>
        public PacketNodeInicWithFileId(UInt32 fileIndex, UInt32 recordId, byte nodeIndex)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
            NodeIndex = nodeIndex;
        }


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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_inic);
                writer.Write(_recordId);
                writer.Write(_fileIndex);
                // The node index goes last, after the file index, as the single extra byte.
                writer.Write(_nodeIndex);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Outgoing only; always throws.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    /***************************************************************************
    * PacketSleep
    * sleep 6 byte "SLEEP"
    * 
    * 6 byte
    **************************************************************************/
    public class PacketSleep : IPacket {
        /// <summary>
        /// A 6-byte marker with no other fields.
        /// </summary>
        public const int SIZE = 6;

        private byte[] _sleep;
        public byte[] Sleep {
            get { return _sleep; }
            set { _sleep = value; }
        }

        /// <summary>
        /// The 5-character text is requested as a 6-byte array to match SIZE.
        /// </summary>
        public PacketSleep()
        {
            _sleep = Packets.GetBytesFromString("SLEEP", 6);
        }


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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_sleep);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Outgoing only; always throws.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    /***************************************************************************
     * InstallPacket: 
     * Off(8): "INSTALL"
     **************************************************************************/
    public class InstallPacket : IPacket {

        /// <summary>
        /// An 8-byte marker only.
        /// </summary>
        public const int BaseSize = 8;

        private byte[] _off;
        public byte[] Off {
            get { return _off; }
            set { _off = value; }
        }

        private String _offString;
        public String OffString {
            get { return _offString; }
            set { _offString = value; }
        }


        /// <summary>
        /// The 7-character text is requested as an 8-byte array to match BaseSize.
        /// </summary>
        public InstallPacket()
        {
            OffString = "INSTALL";
            Off = Packets.GetBytesFromString(OffString, 8);
        }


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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(Off);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Parses into Off but leaves OffString as the constructor set it.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _off);
            }
        }
    }
}
