/*
 * Fixed-layout binary packets for Infopult status, version and write index, and for reset,
 * factory-default and initialisation commands. Each follows one pattern: GetSize gives the byte
 * length, ToBytes writes the fields in order with a BinaryWriter into a MemoryStream of that
 * capacity, and FromBytes rejects a null or too-short array before reading the fields back in the
 * same order. StatusExtendedPacket joins a StatusPacket with one of two full-status packets,
 * chosen in its constructor by comparing the software version with a threshold, and every later
 * size, write and read follows that choice. The command packets begin with a text marker from
 * Packets.GetBytesFromString.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Infopult
{
    #region StatusPacket
    public class StatusPacket : IPacket
    {
        #region Const.
        /// <summary>
        /// 2 bytes of ParamsVersion plus 4 bytes each for WriteFileIndex and ReadFileIndex.
        /// </summary>
        public const Int32 Size = 10;
        #endregion

        #region Változók
        //[uint16_t ParamsVersion;][uint32_t WriteFileIndex;][uint32_t ReadFileIndex;]
        private UInt16 _paramsVersion;
        private UInt32 _writeFileIndex;
        private UInt32 _readFileIndex;
        #endregion

        #region Konstruktor
        public StatusPacket()
        {
        }

        #endregion

        #region Tulajdonságok
        public UInt16 ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        public UInt32 WriteFileIndex
        {
            get { return _writeFileIndex; }
            set { _writeFileIndex = value; }
        }

        public UInt32 ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }
        #endregion

        #region IPacket
        public Int32 GetSize()
        {
            return StatusPacket.Size;
        }

        public Int32 GetSizeFromBytes()
        {
            return StatusPacket.Size;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // BinaryWriter writes little-endian, so ParamsVersion sits at offset 0,
                // WriteFileIndex at 2 and ReadFileIndex at 6.
                bw.Write(ParamsVersion);
                bw.Write(WriteFileIndex);
                bw.Write(ReadFileIndex);
                bw.Flush();
                // Because the capacity equals GetSize and the three writes fill it exactly, the
                // returned internal array is 10 bytes long.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            Int32 estimatedSize = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < estimatedSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Read order mirrors ToBytes; bytes after the first ten are ignored.
                Packets.ReadFromReader(br, ref _paramsVersion);
                Packets.ReadFromReader(br, ref _writeFileIndex);
                Packets.ReadFromReader(br, ref _readFileIndex);
            }
        }
        #endregion
    }

    #endregion

    /// <summary>
    /// Carries the status fields followed by the full-status block of whichever version the
    /// constructor selected; the other full-status property stays null.
    /// </summary>
    public class StatusExtendedPacket : IPacket
     {
        #region Const.
        /// <summary>
        /// Length of the leading StatusPacket part, matching StatusPacket.Size; as a static field
        /// it is shared by every instance.
        /// </summary>
        public static Int32 Size = 10;
        #endregion

        #region Változók
        private Byte _szoftverVerzio;
        private Byte _szoftverVerzioHatar;

        private StatusPacket _statusPacket;
        private InfopultFullStatusPacket _InfopultFullStatusPacket;
        private InfopultFullStatusPacket2 _InfopultFullStatusPacket2;

        #endregion

        #region Konstruktor
        /// <summary>
        /// A software version below the threshold selects InfopultFullStatusPacket, and one equal
        /// to or above it selects InfopultFullStatusPacket2. With threshold 5, version 4 gets the
        /// first and version 5 the second. Nothing after the constructor changes the version
        /// fields.
        /// </summary>
        public StatusExtendedPacket(Byte szoftverVerzio, Byte szoftverVerzioHatar)
        {
            _szoftverVerzio = szoftverVerzio;
            _szoftverVerzioHatar = szoftverVerzioHatar;
            StatusPacket = new StatusPacket();
            // The same version test is repeated in GetSize, GetSizeFromBytes, ToBytes and
            // FromBytes, so each of them uses only the packet created here.
            if ( _szoftverVerzio < _szoftverVerzioHatar)
                InfopultFullStatusPacket = new InfopultFullStatusPacket();
            else
                InfopultFullStatusPacket2 = new InfopultFullStatusPacket2();
        }

        #endregion

        #region Tulajdonságok

        public Byte SzoftverVerzio { get { return _szoftverVerzio; } }
        public Byte SzoftverVerzioHatar { get { return _szoftverVerzioHatar; } }

        public StatusPacket StatusPacket {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        /// <summary>
        /// Replacing a packet through these setters is possible, but setting the unselected one has
        /// no effect on size, writing or reading.
        /// </summary>
        public InfopultFullStatusPacket InfopultFullStatusPacket {
            get { return _InfopultFullStatusPacket; }
            set { _InfopultFullStatusPacket = value; }
        }

        public InfopultFullStatusPacket2 InfopultFullStatusPacket2
        {
            get { return _InfopultFullStatusPacket2; }
            set { _InfopultFullStatusPacket2 = value; }
        }
        #endregion

        #region IPacket
        /// <summary>
        /// Total length is the status part plus the selected full-status packet's Size, for example
        /// 10 plus that packet's Size.
        /// </summary>
        public int GetSize()
        {
            int Teny = Size;
            if ( _szoftverVerzio < _szoftverVerzioHatar )
                Teny += InfopultFullStatusPacket.Size;
            else
                Teny += InfopultFullStatusPacket2.Size;
            return Teny;
        }

        /// <summary>
        /// Identical to GetSize, because the layout depends only on the version chosen at
        /// construction, not on the incoming bytes.
        /// </summary>
        public int GetSizeFromBytes()
        {
            int Teny = Size;

            if (_szoftverVerzio < _szoftverVerzioHatar)
                Teny += InfopultFullStatusPacket.Size;
            else
                Teny += InfopultFullStatusPacket2.Size;
            return Teny;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Status bytes come first, then the chosen full-status block; FromBytes splits the
                // data at StatusPacket.Size in the same order.
                bw.Write(StatusPacket.ToBytes());
                if (_szoftverVerzio < _szoftverVerzioHatar)
                    bw.Write(InfopultFullStatusPacket.ToBytes());
                else
                    bw.Write(InfopultFullStatusPacket2.ToBytes());
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // The minimum is computed from the version chosen at construction, not from the data.
            Int32 estimatedSize = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < estimatedSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // The first StatusPacket.Size bytes go to the status part, and everything after
                // them, however long, is handed to the selected full-status packet.
                _statusPacket.FromBytes(br.ReadBytes(StatusPacket.Size));
                if ( _szoftverVerzio < _szoftverVerzioHatar)
                    _InfopultFullStatusPacket.FromBytes(br.ReadBytes(data.Length - StatusPacket.Size));
                else
                    _InfopultFullStatusPacket2.FromBytes(br.ReadBytes(data.Length - StatusPacket.Size));
            }

        }

        #endregion

    }

    /// <summary>
    /// Two-byte packet carrying only a parameters version number.
    /// </summary>
    public class PacketAsyncParamsVersion : IPacket
    {
        #region BaseSize
        public const Int32 BaseSize = 2;
        #endregion

        #region Változók
        private UInt16 _verzio;
        #endregion

        public PacketAsyncParamsVersion()
        {
        }

        #region Tulajdonságok
        public UInt16 Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }
        #endregion

        #region IPacket
        public Int32 GetSize()
        {
            // Fixed at two bytes; FromBytes accepts longer arrays and reads only the first two.
            return BaseSize;
        }

        public Int32 GetSizeFromBytes()
        {
            return BaseSize;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Verzio);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _verzio);
            }
        }
        #endregion

    }

    /// <summary>
    /// Four-byte packet carrying only a write index.
    /// </summary>
    public class PacketAsyncWriteIndex : IPacket
    {
        #region BaseSize
        public const Int32 BaseSize = 4;
        #endregion

        #region Változók
        private UInt32 _writeIndex;
        #endregion

        public PacketAsyncWriteIndex()
        {
        }

        #region Tulajdonságok
        public UInt32 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }
        #endregion

        #region IPacket
        public Int32 GetSize()
        {
            // Fixed at four bytes; longer input is accepted and only the first four bytes are
            // read.
            return BaseSize;
        }

        public Int32 GetSizeFromBytes()
        {
            return BaseSize;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(WriteIndex);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _writeIndex);
                }
        }
        #endregion
    }

    /// <summary>
    /// Reset command: the "RESET" marker converted into 6 bytes, then a 4-byte record id, giving
    /// BaseSize 10.
    /// </summary>
    public class ResetPacket : IPacket
    {
        #region BaseSIze
        public const Int32 BaseSize = 10;
        #endregion

        #region Változók
        private Byte[] _reset;
        private string _resetString;
        private UInt32 _recordId;
        #endregion

        /// <summary>
        /// The marker bytes are derived from ResetString, so ResetString must be set before Reset.
        /// </summary>
        public ResetPacket(UInt32 rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            // The 6-byte marker length plus the 4-byte RecordId makes up BaseSize; changing
            // ResetString later does not rebuild Reset.
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }

        #region Tulajdonságok
        public Byte[] Reset
        {
            get { return _reset; }
            set { _reset = value; }
        }

        public string ResetString
        {
            get { return _resetString; }
            set { _resetString = value; }
        }

        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }
        #endregion

        #region IPacket
        public Int32 GetSize()
        {
            return ResetPacket.BaseSize;
        }

        public Int32 GetSizeFromBytes()
        {
            return ResetPacket.BaseSize;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Reset);
                bw.Write(RecordId);
                bw.Flush();
                // Returns the stream's own buffer, whose length is the capacity set from GetSize,
                // here exactly filled by 6 + 4 bytes.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // ResetString keeps its constructor value; only Reset and RecordId come from the
                // received bytes.
                Packets.ReadFromReader(br, ref _reset);
                Packets.ReadFromReader(br, ref _recordId);
            }
        }
        #endregion


    }

    /// <summary>
    /// Factory-default command: an 8-byte "DEFAULT" marker, the record id and the file index, 8 + 4
    /// + 4 = 16 bytes.
    /// </summary>
    public class PacketGyariAllapotWithFileId : IPacket
    {
        #region Const
        public const int SIZE = 16;

        #endregion

        private Byte[] _default;
        private UInt32 _recordId;
        private UInt32 _fileIndex;

        /// <summary>
        /// Parameters come record id first and file id second; PacketInicWithFileId takes them the
        /// other way round, so callers must not swap them.
        /// </summary>
        public PacketGyariAllapotWithFileId(UInt32 rekordId, UInt32 fileId)
        {
            RecordId = rekordId;
            // The marker is requested at 8 bytes to fill its slot in the 16-byte layout.
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            FileIndex = fileId;
        }

        #region Tulajdonságok
        public Byte[] Default
        {
            get { return _default; }
            set { _default = value; }
        }

        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }
        #endregion

        #region IPacket
        public int GetSize()
        {
            return PacketGyariAllapotWithFileId.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketGyariAllapotWithFileId.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(_default);
                bw.Write(_recordId);
                bw.Write(_fileIndex);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Reads fixed widths directly, 8 marker bytes and then two little-endian UInt32
                // values, matching the write order in ToBytes.
                _default = br.ReadBytes(8);
                _recordId = br.ReadUInt32();
                _fileIndex = br.ReadUInt32();
            }
        }

        #endregion
    }

    /// <summary>
    /// Initialisation command: a 5-byte "INIC" marker, the record id and the file index, 5 + 4 + 4
    /// = 13 bytes.
    /// </summary>
    public class PacketInicWithFileId : IPacket
    {
        #region Const
        public const int SIZE = 13;

        #endregion

        private Byte[] _inic;
        private UInt32 _recordId;
        private UInt32 _fileIndex;

        /// <summary>
        /// Takes the file index first and the record id second, while the wire order in ToBytes
        /// puts the record id before the file index.
        /// </summary>
        public PacketInicWithFileId(UInt32 fileIndex, UInt32 recordId)
        {
            // The requested length of 5 fixes the marker's width in the 13-byte layout.
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
        }

        #region Tulajdonságok
        public Byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
        }

        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }
        #endregion

        #region IPacket
        public int GetSize()
        {
            return PacketInicWithFileId.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketInicWithFileId.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Writes the marker, the record id and then the file index; FromBytes reads them
                // back in this order.
                bw.Write(_inic);
                bw.Write(_recordId);
                bw.Write(_fileIndex);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // The marker is read as exactly 5 bytes, so it must match the 5 passed to
                // GetBytesFromString in the constructor.
                _inic = br.ReadBytes(5);
                _recordId = br.ReadUInt32();
                _fileIndex = br.ReadUInt32();
            }
        }

        #endregion
    }
}
