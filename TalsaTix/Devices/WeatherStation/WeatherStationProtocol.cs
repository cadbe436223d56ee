/*
 * Builds and parses the fixed-layout binary packets exchanged with a weather station, and unpacks
 * the station's log files into individual timed entries. Command packets write a text tag followed
 * by little-endian unsigned integers. Log packets also keep the raw bytes they were parsed from in
 * Adat. LogFileWithFileId.FromBytes reads a header, a two-byte checksum and the record bytes, then
 * verifies the checksum. FileAdatKibontasWithFileId must then be called to split the record bytes
 * into BaseLogPacket entries. Each entry picks its payload type from its first byte and takes its
 * time from the header time plus second offsets.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
namespace TalsaTix.Devices.WeatherStation
{
    /// <summary>
    /// Command packet of 0x0A bytes: 6 bytes for the reset tag, then RecordId as a 4-byte
    /// little-endian uint, so RecordId 1 ends the packet with 01 00 00 00.
    /// </summary>
    public class ResetPacket : IPacket
    {
        public const int BaseSize = 0x0A;

        private byte[] _reset;
        public byte[] Reset
        {
            get { return _reset; }
            set { _reset = value; }
        }
        private string _resetString;
        public string ResetString
        {
            get { return _resetString; }
            set { _resetString = value; }
        }
        private uint _recordId;

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }
        /// <summary>
        /// Fixes the tag to the bytes of "RESET", fitted to 6 bytes by Packets.GetBytesFromString,
        /// so only RecordId varies between instances.
        /// </summary>
        public ResetPacket(uint rekordID)
        {
            RecordId = rekordID;

            ResetString = "RESET";
            Reset = Packets.GetBytesFromString(ResetString, 6);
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
            // The stream's capacity is GetSize(), and GetBuffer returns its internal array, so the
            // result is GetSize() bytes long as long as the writes fit in that capacity.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Reset);
                writer.Write(RecordId);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Rejects null and anything shorter than 10 bytes before reading, then fills the tag and
        /// RecordId in wire order; bytes past the first 10 are ignored.
        /// </summary>
        public void FromBytes(byte[] data)        
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _reset);
                Packets.ReadFromReader(reader, ref _recordId);
            }
        }

        #endregion
    }

    /// <summary>
    /// Outgoing-only command of 16 bytes: an 8-byte tag, RecordId and FileIndex, each as a 4-byte
    /// little-endian uint.
    /// </summary>
    public class PacketGyariAllapotWithFileId : IPacket
    {
        public const int SIZE = 16;

        private byte[] _default;
        public byte[] Default
        {
            get { return _default; }
            set { _default = value; }
        }
        private uint _recordId;

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }
        private uint _fileIndex;

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        /// <summary>
        /// The arguments come in the same order as the fields are written: record id first, then
        /// file index.
        /// </summary>
        public PacketGyariAllapotWithFileId(uint rekordId, uint fileId)
        {
            RecordId = rekordId;

            _default = Packets.GetBytesFromString("DEFAULT", 8);

            FileIndex = fileId;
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(_default);
                writer.Write(_recordId);
                writer.Write(_fileIndex);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// This packet is only ever sent, so parsing it is refused.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Outgoing-only command of 13 bytes: a 5-byte tag, RecordId, then FileIndex.
    /// </summary>
    public class PacketInicWithFileId : IPacket
    {
        public const int SIZE = 13;

        private byte[] _inic;
        public byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
        }
        private uint _recordId;

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }
        private uint _fileIndex;

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        /// <summary>
        /// The constructor takes fileIndex first, but ToBytes writes RecordId before FileIndex, so
        /// callers must not read the argument order as the wire order.
        /// </summary>
        public PacketInicWithFileId(uint fileIndex, uint recordId)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(_inic);
                writer.Write(_recordId);
                writer.Write(_fileIndex);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Outgoing-only command made of a 6-byte tag and nothing else.
    /// </summary>
    public class PacketSleep : IPacket
    {
        public const int SIZE = 6;

        private byte[] _sleep;
        public byte[] Sleep
        {
            get { return _sleep; }
            set { _sleep = value; }
        }

        public PacketSleep()
        {
            _sleep = Packets.GetBytesFromString("SLEEP", 6);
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(_sleep);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Five-byte command made of the tag alone; GetSize and GetSizeFromBytes return the literal 5,
    /// which matches BaseSize.
    /// </summary>
    public class KeepPacket : IPacket
    {
        public const int BaseSize = 0x05;

        private byte[] _off;
        public byte[] Off
        {
            get { return _off; }
            set { _off = value; }
        }
        private string _offString;
        public string OffString
        {
            get { return _offString; }
            set { _offString = value; }
        }

        public KeepPacket()
        {
            OffString = "KEEP";

            Off = Packets.GetBytesFromString(OffString, 5);
        }

        #region IPacket Members

        public int GetSize()
        {
            return 5;
        }

        public int GetSizeFromBytes()
        {
            return 5;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Off);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Accepts any array of at least 5 bytes and reads only the tag back into Off; OffString is
        /// not updated from the bytes.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _off);
            }
        }

        #endregion
    }

    /// <summary>
    /// Log payload of 6 bytes holding one encoded date-time.
    /// </summary>
    public class PacketDatumIdo : IPacket, ILog
    {
        public const int SIZE = 6;

        private MicroDateTime _datumIdo;
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }
        /// <summary>
        /// Holds the array passed to FromBytes. It is only set after a successful read, so a failed
        /// parse leaves the previous value.
        /// </summary>
        public byte[] Adat
        {
            get;
            set;
        }

        public PacketDatumIdo()
        {
            _datumIdo = new MicroDateTime();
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(_datumIdo.ToBytes());
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// The size is checked only after the null test, so a null array raises
        /// ArgumentNullException and not PacketException.
        /// </summary>
        public void FromBytes(byte[] data)        
        {
            int size = GetSizeFromBytes();
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < size)
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // The existing MicroDateTime instance is passed in and filled from the reader,
                // which is why the constructor creates it first.
                Packets.ReadFromReader(reader, _datumIdo);
            }

            Adat = data;
        }

        #endregion
    }

    /// <summary>
    /// Log payload of 16 raw message bytes, kept both as bytes and as a readable dump.
    /// </summary>
    public class DebugPacket : ILog, IPacket
    {
        public const int BaseSize = 16;

        private byte[] _uzenet;
        public byte[] Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }
        public string UzenetString
        {
            get;
            set;
        }
        public byte[] Adat
        {
            get;
            private set;
        }


        public DebugPacket()
        {
            _uzenet = new byte[BaseSize];
            UzenetString = "";
        }

        /// <summary>
        /// Builds the packet from a stored row by converting the text of its ADAT_STRING column
        /// back to bytes and parsing them.
        /// </summary>
        public DebugPacket(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        public override string ToString()
        {
            return String.Format("Üzenet: {0}; ", UzenetString);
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(Uzenet);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Adat is set before the bytes are read, so it holds the input even if reading throws.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _uzenet);
                // The text form is a dump of all 16 bytes with a space separator, and it is what
                // ToString shows.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }
        #endregion
    }

    /// <summary>
    /// Log payload of two 4-byte uints, used for log types 1, 2 and 3: the record id and the file
    /// sequence number.
    /// </summary>
    public class PacketResetLog : ILog, IPacket
    {
        public const int BaseSize = 2 * sizeof(uint); // 8

        private uint _rekordId;
        public uint RekordId
        {
            get { return _rekordId; }
            set { _rekordId = value; }
        }
        private uint _inicializalasFileSorszam;
        public uint InicializalasFileSorszam
        {
            get { return _inicializalasFileSorszam; }
            set { _inicializalasFileSorszam = value; }
        }
        public byte[] Adat
        {
            get;
            private set;
        }

        public PacketResetLog()
        {
        }

        /// <summary>
        /// Rebuilds the payload from the hex text stored in the row's ADAT_STRING column.
        /// </summary>
        public PacketResetLog(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #region General Members

        public override string ToString()
        {
            return String.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }
        #endregion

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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(RekordId);
                writer.Write(InicializalasFileSorszam);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Needs at least 8 bytes; it stores the input in Adat first, then reads RekordId and then
        /// InicializalasFileSorszam, both little-endian.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _rekordId);
                Packets.ReadFromReader(reader, ref _inicializalasFileSorszam);
            }
        }
        #endregion
    }

    /// <summary>
    /// Log payload for type 10 carrying a 2-byte second offset. FileAdatKibontasWithFileId uses it
    /// to time this entry and every entry after it.
    /// </summary>
    public class SecOffsetPacket : ILog, IPacket
    {
        public const int BaseSize = 2; // 1*2

        private ushort _offset;
        public ushort Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }
        public byte[] Adat { get; private set; }

        public SecOffsetPacket()
        {            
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Offset);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads the ushort from the first 2 bytes, little-endian, so 2C 01 gives 300 seconds. Adat
        /// is set only after the read succeeds.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _offset);
            }

            Adat = data;
        }

        #endregion
    }


    /// <summary>
    /// One log entry: a type byte and a one-byte second offset, followed by a payload whose class
    /// is chosen from the type.
    /// </summary>
    public class BaseLogPacket : IPacket
    {
        public const int  BaseSize = 1 + 1;
        /// <summary>
        /// Entry type as read from the first byte; the constructor uses it to pick the payload
        /// class.
        /// </summary>
        public byte LogTipus;
        /// <summary>
        /// Seconds after the running base time, 0 to 255, read from the second byte of the entry.
        /// </summary>
        public byte SecOffset;
        private uint _sorszam;
        private System.DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;
        /// <summary>
        /// Base offset in seconds carried over from the last type-10 entry in the file and added to
        /// SecOffset when the time is computed.
        /// </summary>
        public int SecOffsetExt = 0;

        public ILog ILog { get; set; }
        public byte[] Adat {get; private set;}
        public uint Sorszam
        {
            get { return _sorszam; }
            set { _sorszam = value; }
        }
        public System.DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }
        public MicroDateTime UDatumIdo
        {
            get { return _uDatumIdo; }
            set { _uDatumIdo = value; }
        }
        public uint NaploLogFileRekordId { get; set; }

        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// Payload selection: 9 is a debug message, 1 to 3 a reset log, 7 a date-time, 10 a second
        /// offset, 20 and 130 station status and measurement. Types 4, 5, 6, 8 and any unknown type
        /// leave ILog null, so the entry is just its 2 base bytes.
        /// </summary>
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt)
            : this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;

            switch (LogTipus)
            {
                case 9:
                    ILog = new DebugPacket();
                    break;
                case 1:
                case 2:
                case 3:
                    ILog = new PacketResetLog();
                    break;
                case 7:
                    ILog = new PacketDatumIdo();
                    break;
                case 10:
                    ILog = new SecOffsetPacket();
                    break;
                case 20:
                    ILog = new WeatherStationFullStatusPacket();
                    break;
                case 130:
                    ILog = new WeatherStationMeasure130Packet();
                    break;
                case 4:
                case 5:
                case 6:
                case 8:
                default:
                    break;
            }

            // dt is the base time that FromBytes adds the offsets to, so it must be set here
            // before any read.
            _dtDatumIdo = dt;
        }

        #region General Members

        public override string ToString()
        {
            string sBaseLog = String.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}",
                                            LogTipus, Sorszam, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : String.Empty);

            return sBaseLog;
        }
        #endregion
        /// <summary>
        /// Size is the 2 base bytes plus the payload's own size, for example 2 + 16 = 18 for a type
        /// 9 debug entry.
        /// </summary>
        public int GetSize()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(LogTipus);
                writer.Write(SecOffset);
                if(ILog != null)
                    writer.Write(ILog.ToBytes());
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Only the 2 base bytes are checked here; a short payload fails inside the payload read
        /// instead.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < BaseSize)
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }
           
            Adat = data;
            
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref LogTipus);
                Packets.ReadFromReader(reader, ref SecOffset);

                // Entry time is base time plus SecOffsetExt plus SecOffset; with a base of
                // 10:00:00, an inherited offset of 300 and SecOffset 5 the entry is timed
                // 10:05:05. Calling FromBytes twice adds the offsets again, because it starts from
                // the current DTDatumIdo.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);
                UDatumIdo = new MicroDateTime(DTDatumIdo);
                
                if (ILog != null)
                {
                    // The payload is read from the same reader, so it starts right after the two
                    // base bytes.
                    Packets.ReadFromReader(reader, ILog as IPacket);
                }
            }
        }
    }

    /// <summary>
    /// Reply to a log read: an error byte and a 4-byte write index, then the file bytes that
    /// follow.
    /// </summary>
    public class LogReadResponseWithFileId : IPacket
    {
        public const int Size = 5;

        private byte _error;
        public byte Error
        {
            get { return _error; }
            set { _error = value; }
        }
        private uint _writeIndex;
        public uint WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }
        public byte[] Adat;
        public byte[] FileAdat;

        public LogReadResponseWithFileId()
        {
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

        /// <summary>
        /// Writes only the 5-byte header; FileAdat is not serialized.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(Error);
                writer.Write(WriteIndex);
                

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _error);
                Packets.ReadFromReader(reader, ref _writeIndex);
                // Everything after the 5 header bytes becomes FileAdat, so a 105-byte reply yields
                // 100 bytes and a reply of exactly 5 yields an empty array.
                FileAdat = reader.ReadBytes(data.Length - Size);
            }
        }

        #endregion
    }

    /// <summary>
    /// A log file: an 18-byte header, a 2-byte checksum, then LogFileLength bytes of records that
    /// hold LogFileCount entries.
    /// </summary>
    public class LogFileWithFileId : IPacket
    {
        public byte[] Adat;
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;
        public LogFileHeaderWithFileId LogFileHeader
        {
            get { return _logFileHeader; }
            set { _logFileHeader = value; }
        }
        private byte[] _crc;
        public byte[] CRC
        {
            get { return _crc; }
            set { _crc = value; }
        }
        private byte[] _rekordData;
        public byte[] RekordData
        {
            get { return _rekordData; }
            set { _rekordData = value; }
        }
        private BaseLogPacket[] _baseLogArray;
        public BaseLogPacket[] BaseLogArray
        {
            get { return _baseLogArray; }
            set { _baseLogArray = value; }
        }
        public BaseLogPacket LastStatusLog { get; set; }
        /// <summary>
        /// Damage code: 0x00 by default, 0x02 when the checksum does not match and 0x05 when
        /// unpacking the entries fails.
        /// </summary>
        public byte Serult { get; set; }
        public uint RekordId { get; set; }

        /// <summary>
        /// Every array starts empty and not null, so GetSize and GetSizeFromBytes work before any
        /// parse.
        /// </summary>
        public LogFileWithFileId()
        {
            _logFileHeader = new LogFileHeaderWithFileId();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            Serult = 0x00;
            Adat = new byte[0];
        }

        /// <summary>
        /// A RekordData-ból "kibontja" a napló file beolvasásakor kapott bájtszekvenciából
        /// az egyes naprólog fájlba mentett logokat.
        /// </summary>
        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)
        {
            // Needs FromBytes to have filled RekordData and the header first, since the entry
            // count and the base time come from the header. Any failure sets Serult to 0x05 and
            // rethrows as a LogException, and BaseLogArray is then left as it was.
            try
            {
                // LogFileCount is a byte, so one file holds at most 255 entries.
                BaseLogPacket[] tBaseLog = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];

                using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader reader = new BinaryReader(ms);

                    int secOffset = 0;

                    for (int i = 0; i < tBaseLog.Length; ++i)
                    {
                        // The type byte is peeked and the stream stepped back one byte, so the
                        // entry is read starting at its own type byte.
                        byte logTipus = reader.ReadByte();
                        reader.BaseStream.Seek(-1, SeekOrigin.Current);
                        BaseLogPacket b = new BaseLogPacket(logTipus, logFile.LogFileHeader.DTDatumIdo, secOffset);
                        Packets.ReadFromReader(reader, b);

                        // A type-10 entry resets the running offset. Its own time becomes header
                        // time plus the new offset, without its SecOffset, and later entries build
                        // on that offset. With header 08:00:00 and an offset of 600, the next
                        // entry with SecOffset 3 gets 08:10:03.
                        if (logTipus == 10)
                        {
                            secOffset = (b.ILog as SecOffsetPacket).Offset;
                            b.DTDatumIdo = logFile.LogFileHeader.DTDatumIdo.AddSeconds(secOffset);
                            b.UDatumIdo = new MicroDateTime(b.DTDatumIdo);
                        }

                        tBaseLog[i] = b;
                    }
                }

                logFile.BaseLogArray = tBaseLog;
            }
            catch (Exception ex)
            {
                logFile.Serult = 0x05;
                throw new LogException(0x05, ex.ToString());
            }
        }

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(Adat);
        }

        #region IPacket Members

        /// <summary>
        /// Size is 18 header bytes plus 2 checksum bytes plus every entry's size, so a file with no
        /// entries reports 20.
        /// </summary>
        public int GetSize()
        {
            int length = 0;

            foreach (BaseLogPacket bl in BaseLogArray)
            {
                length += bl.GetSize();
            }

            return (LogFileHeaderWithFileId.Size + 2 + length);
        }

        public int GetSizeFromBytes()
        {
            int length = 0;

            foreach (BaseLogPacket bl in BaseLogArray)
            {
                length += bl.GetSize();
            }

            return (LogFileHeaderWithFileId.Size + 2 + length);
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(LogFileHeader.ToBytes());
                writer.Write(CRC);

                foreach (BaseLogPacket log in BaseLogArray)
                {
                    writer.Write(log.ToBytes());
                }

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// With BaseLogArray still empty, the minimum accepted length is 20 bytes. The record bytes
        /// begin right after the header and checksum, at byte 20, so input shorter than 20 +
        /// LogFileLength makes Buffer.BlockCopy throw.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, LogFileHeader);
                Packets.ReadFromReader(reader, ref _crc);

                RekordData = new byte[(int)LogFileHeader.LogFileLength];

                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0,
                    (int)LogFileHeader.LogFileLength);

                // A checksum mismatch is reported only through Serult; the method returns normally
                // either way and does not unpack the entries.
                if (!_checkDataCRC())
                    return;
            }
        }

        /// <summary>
        /// Checks two bytes over the header's Adat and then RekordData. One is a wrapping byte sum
        /// that starts at 0xC2 and must equal CRC[0]. The other is an XOR that starts at 0xB3 and
        /// must equal CRC[1]. For a single data byte 0x50 the sum is 0x12, because 0x112 wraps, and
        /// the XOR is 0xE3.
        /// </summary>
        private bool _checkDataCRC()
        {
            byte checkSum = 0xc2;
            byte xorSum = 0xb3;

            for(int i = 0; i < LogFileHeader.Adat.Length; ++i)
            {
                checkSum += LogFileHeader.Adat[i];
                xorSum ^= LogFileHeader.Adat[i];
            }

            for (int i = 0; i < RekordData.Length; ++i)
            {
                checkSum += RekordData[i];
                xorSum ^= RekordData[i];
            }
            if (CRC[0] != checkSum || CRC[1] != xorSum)
            {
                Serult = 0x02;
                return false;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Log file header of 18 bytes: FileIndex and ReadFileIndex as 4-byte uints, the encoded
    /// date-time, the entry count byte, the 2-byte record length and a version byte. Those fields
    /// other than the date-time add up to 12, which leaves 6 bytes of the constant for the
    /// date-time.
    /// </summary>
    public class LogFileHeaderWithFileId : IPacket
    {
        public const int Size = 0x12;
        private uint _fileIndex;
        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }
        private uint _readFileIndex;
        public uint ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }
        private MicroDateTime _dateTime;
        public MicroDateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }
        private byte _logFileCount;
        public byte LogFileCount
        {
            get { return _logFileCount; }
            set { _logFileCount = value; }
        }
        private ushort _logFileLength;
        public ushort LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }        
        private byte _szoftverVerzio;
        public byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }
	    public byte[] Adat { get; private set;}
        private System.DateTime _dtDatumIdo;
        public System.DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        /// <summary>
        /// DateTime starts as an instance built from MinValue, because FromBytes fills that
        /// existing instance instead of replacing it.
        /// </summary>
        public LogFileHeaderWithFileId()
        {
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _fileIndex = 0;
            _readFileIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            Adat = new byte[0];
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(FileIndex);
                writer.Write(ReadFileIndex);
                writer.Write(DateTime.ToBytes());
                writer.Write(LogFileCount);
                writer.Write(LogFileLength);
                writer.Write(SzoftverVerzio);

                writer.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Adat keeps the whole input array, and _checkDataCRC adds it into the checksum, so its
        /// length counts toward the checksum.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _fileIndex);
                Packets.ReadFromReader(reader, ref _readFileIndex);
                Packets.ReadFromReader(reader, _dateTime);
                Packets.ReadFromReader(reader, ref _logFileCount);
                Packets.ReadFromReader(reader, ref _logFileLength);
                Packets.ReadFromReader(reader, ref _szoftverVerzio);
                // The device time is converted to local time, and all entry times derive from
                // DTDatumIdo. DateTime keeps the value read.
                DTDatumIdo = DateTime.ToDateTime().ToLocalTime();
            }
        }
        #endregion
    }
}
