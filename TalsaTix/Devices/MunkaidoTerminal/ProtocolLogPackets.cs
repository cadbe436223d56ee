/*
 * Decodes log files read from a terminal and can rebuild their byte images.
 * LogFileWithFileId.FromBytes splits the raw data into an 18-byte LogFileHeaderWithFileId, a
 * 2-byte checksum and LogFileLength bytes of records, then verifies the checksum.
 * FileAdatKibontasWithFileId runs afterwards and cuts those record bytes into BaseLogPacket
 * objects. Each record's time is the header's DTDatumIdo plus its own second offset plus the
 * running total of earlier IdoEltolas offsets. Failures are recorded in the Serult byte, and
 * unpacking errors are also thrown as a LogException; LogReadResponseWithFileId separately splits
 * a read reply into a 5-byte head and the file bytes after it.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    #region BaseLogPacket

    /// <summary>
    /// One log record: a type byte, a one-byte second offset, and a body whose shape depends on the
    /// type.
    /// </summary>
    public class BaseLogPacket : IPacket
    {
        #region Const

        /// <summary>
        /// Type byte plus SecOffset; the body size comes from ILog.
        /// </summary>
        public const int BaseSize = 2;

        #endregion

        #region Adat

        public byte LogTipus;
        public byte SecOffset;
        private uint _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;        
        /// <summary>
        /// Seconds added on top of SecOffset when the time is computed; FileAdatKibontasWithFileId
        /// passes the running IdoEltolas total here.
        /// </summary>
        public int SecOffsetExt = 0;

        #endregion

        #region Constructor

        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// dt is the base time, and FromBytes later adds both offsets to it.
        /// </summary>
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt) : this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;

            // The type chooses the ILog body. Types not listed leave ILog null, so such a record
            // is read as the 2-byte head alone and the next record starts right after it.
            switch (LogTipus)
            {
                case (byte)enmLogTipus.DebugMode:
                    ILog = new DebugPacket();
                    break;
                case (byte)enmLogTipus.ProgramStarted:
                case (byte)enmLogTipus.Watchdog:
                case (byte)enmLogTipus.PowerReset:
                    ILog = new PacketResetLog();
                    break;
                case (byte)enmLogTipus.DatumIdoValtozas:
                    ILog = new PacketDatumIdo();
                    break;

                case (byte) enmLogTipus.MunkaidoTerminalStatusData:
                    ILog = new MunkaidoTerminalFullStatusPacket();
                    break;

                case (byte)enmLogTipus.Belepes:                    //Belépő
                case (byte)enmLogTipus.Kilepes:                    //kilépő
                case (byte)enmLogTipus.MunkalapIndul:              //Végigjáratásos mód esetén munkalap indítása                
                case (byte)enmLogTipus.KivetelesKartyaAdat:            // Valamilyen kivételes esemény történt                
                case (byte)enmLogTipus.Jelenlevo:
                case (byte)enmLogTipus.Athaladas:
                    ILog = new PacketKartyaSzam();
                    break;
                case (byte)enmLogTipus.GombNyomas:
                    ILog = new PacketGomb();
                    break;
                default:
                    break;
            }
            _dtDatumIdo = dt;
        }

        #endregion

        #region Property

        public ILog ILog { get; set; }

        /// <summary>
        /// Raw bytes last passed to FromBytes.
        /// </summary>
        public byte[] Adat { get; private set; }

        public uint Sorszam
        {
            get { return _sorszam; }
            set { _sorszam = value; }
        }

        public DateTime DTDatumIdo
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

        #endregion

        public override string ToString()
        {
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", 
                LogTipus,  Sorszam, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : string.Empty);
        }

        #region IPacket Members

        public int GetSize()
        {
            // The size depends on the type chosen in the constructor, so it reflects the body only
            // for instances built with a type.
            if (ILog != null)
                return ILog.GetSize() + BaseLogPacket.BaseSize;
            else
                return BaseLogPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseLogPacket.BaseSize;
            else
                return BaseLogPacket.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(LogTipus);
                binWriter.Write(SecOffset);

                if (ILog != null)
                    binWriter.Write(ILog.ToBytes());

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Only the 2-byte head is length-checked here.
            if (data.Length < BaseLogPacket.BaseSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader binReader = new BinaryReader(memStream);

                Packets.ReadFromReader(binReader, ref LogTipus);
                Packets.ReadFromReader(binReader, ref SecOffset);
                // Example: base 08:00:00, SecOffset 5 and SecOffsetExt 60 give 08:01:05.
                // AddSeconds starts from the current DTDatumIdo, so a second FromBytes on the same
                // instance adds the offsets again.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);
                UDatumIdo = new MicroDateTime(DTDatumIdo);

                if (ILog != null)
                {
                    // The body is read from the same reader, right after the 2-byte head.
                    Packets.ReadFromReader(binReader, ILog);
                }
            }
        }


        #endregion
    }

    #endregion

    #region LogReadResponseWithFileId

    /// <summary>
    /// Reply to a log read: an error byte, a 4-byte write index, then any remaining bytes as file
    /// data.
    /// </summary>
    public class LogReadResponseWithFileId : IPacket
    {
        public const int Size = 5;

        private byte _error;
        private uint _writeIndex;
        public byte[] Adat;
        public byte[] FileAdat;

        #region Konstruktor

        public LogReadResponseWithFileId()
        {
        }

        #endregion

        #region Property

        public byte Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public uint WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return LogReadResponseWithFileId.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogReadResponseWithFileId.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(Error);
                binWriter.Write(WriteIndex);

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader binReader = new BinaryReader(memStream);

                Packets.ReadFromReader(binReader, ref _error);
                Packets.ReadFromReader(binReader, ref _writeIndex);
                // Everything after the first 5 bytes becomes FileAdat; with exactly 5 bytes it is
                // an empty array.
                FileAdat = binReader.ReadBytes(data.Length - LogReadResponseWithFileId.Size);
            }
        }

        #endregion
    }

    #endregion

    #region LogFileWithFileId

    /// <summary>
    /// A whole log file: header, 2-byte checksum, record bytes, and, once unpacked, the decoded
    /// records.
    /// </summary>
    public class LogFileWithFileId : IPacket
    {
        public const int Size = 2;

        #region Adat

        private LogFileHeaderWithFileId _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;
        private BaseLogPacket[] _baseLogArray;
        public byte[] Adat;

        #endregion

        #region Konstruktor

        public LogFileWithFileId()
        {
            _logFileHeader = new LogFileHeaderWithFileId();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            // Starts at 0; only the checksum check and the record unpacking change it, to an
            // enmLogResult error code.
            Serult = (byte) 0;
            Adat = new byte[0];
        }

        #endregion

        #region Property

        public LogFileHeaderWithFileId LogFileHeader
        {
            get { return _logFileHeader; }
            set { _logFileHeader = value; }
        }

        public byte[] CRC
        {
            get { return _crc; }
            set { _crc = value; }
        }

        public byte[] RekordData
        {
            get { return _rekordData; }
            set { _rekordData = value; }
        }

        public BaseLogPacket[] BaseLogArray
        {
            get { return _baseLogArray; }
            set { _baseLogArray = value; }
        }


        public BaseLogPacket LastStatusLog { get; set; }

        public byte Serult { get; set; }

        public uint RekordId { get; set; }
        

        #endregion

        #region Tevékenységek

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(Adat);
        }


        /// <summary>
        /// Reads LogFileCount, DTDatumIdo and RekordData that FromBytes fills, so it has to run
        /// after FromBytes. BaseLogArray is replaced only when every record decodes.
        /// </summary>
        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)
        {
            try
            {
                // One slot per record counted in the header; a count of 0 yields an empty array.
                BaseLogPacket[] logPacket = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];

                using(MemoryStream memStream = new MemoryStream(logFile.RekordData)) 
                {
                    BinaryReader binReader = new BinaryReader(memStream);
                    int totalSec = 0;
                    for (int i = 0; i < logPacket.Length; i++)
                    {
                        byte naploTipus = binReader.ReadByte();
                        // The type is only peeked: stepping back one byte lets the record's own
                        // read start at its type byte.
                        binReader.BaseStream.Seek(-1, SeekOrigin.Current);

    					BaseLogPacket baseLog = new BaseLogPacket(naploTipus, logFile.LogFileHeader.DTDatumIdo, totalSec);
                        Packets.ReadFromReader(binReader, baseLog);

                        // An IdoEltolas record shifts all later records by its SecOffset, while
                        // its own time uses the total from before it. Example: with header
                        // 08:00:00, an IdoEltolas with SecOffset 60 lands at 08:01:00, and a
                        // following record with SecOffset 3 lands at 08:01:03.
                        if (naploTipus == (byte) enmLogTipus.IdoEltolas)
                        {
                            totalSec += baseLog.SecOffset;
                        }

                        logPacket[i] = baseLog;
                    }
                }

                logFile.BaseLogArray = logPacket;
            }
            catch (Exception ex)
            {
                // Any failure, including reading past the end of RekordData, marks the file with
                // ErrorToBytes and rethrows with the full exception text.
                logFile.Serult = (byte)enmLogResult.ErrorToBytes;
                throw new LogException((byte)enmLogResult.ErrorToBytes, ex.ToString());
            }
        }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            int baseLogSize = 0;
            foreach (BaseLogPacket baselog in this.BaseLogArray)
            {
                baseLogSize += baselog.GetSize();
            }

            // 20 is the 18-byte header plus the 2-byte checksum.
            return 20 + baseLogSize;
        }

        public int GetSizeFromBytes()
        {
            int baseLogSize = 0; 
            foreach (BaseLogPacket baselog in this.BaseLogArray)
            {
                baseLogSize += baselog.GetSize();
            }

            return 20 + baseLogSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(LogFileHeader.ToBytes());
                binWriter.Write(CRC);

                foreach (IPacket baselog in this.BaseLogArray)
                {
                    binWriter.Write(baselog.ToBytes());
                }

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // On a fresh instance BaseLogArray is empty, so this only demands the 20 bytes of
            // header and checksum.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader binReader = new BinaryReader(memStream);

                // Header and checksum are consumed first; the record bytes are then copied
                // straight from data at offset header size + 2, which is 20.
                Packets.ReadFromReader(binReader, LogFileHeader);
                Packets.ReadFromReader(binReader, ref _crc);

                // If data is shorter than 20 + LogFileLength, Buffer.BlockCopy throws
                // ArgumentException.
                RekordData = new byte[LogFileHeader.LogFileLength];
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0, LogFileHeader.LogFileLength);

                // A checksum mismatch returns quietly with Serult set, so callers have to inspect
                // Serult; RekordData is already filled either way.
                if (!_checkDataCRC())
                    return;
            }
        }

        /// <summary>
        /// Rekordok hibaellenörzése.
        /// </summary>
        private bool _checkDataCRC()
        {
            // Two running checks cover the header's raw bytes and then the records: a byte sum and
            // a byte XOR, each starting from a fixed value. Byte addition wraps, so 194 + 100
            // gives 38.
            byte crcData1 = 194;
            byte crcData2 = 179;

            for (int i = 0; i < LogFileHeader.Adat.Length; i++)
            {
				crcData1 += LogFileHeader.Adat[i];
                crcData2 ^= LogFileHeader.Adat[i];
            }

            for (int i = 0; i < RekordData.Length; i++)
            {
                crcData1 += RekordData[i];
                crcData2 ^= RekordData[i];
            }

            // CRC[0] must equal the sum and CRC[1] the XOR.
            if (CRC[0] != crcData1 || CRC[1] != crcData2)
            {
                Serult = (byte)enmLogResult.ErrorDataCRC;
                return false;
            }
            return true;
        }

        #endregion
    }

    #endregion

    #region LogFileHeaderWithFileId

    /// <summary>
    /// 18-byte log file header holding file indexes, a timestamp, the record count, the record byte
    /// length and a version byte.
    /// </summary>
    public class LogFileHeaderWithFileId : IPacket
    {
        public const int Size = 18;

        #region Adat

        private uint _fileIndex;        //FileKezdoCim
        private uint _readFileIndex;    //FileVegeCim
        private MicroDateTime _dateTime;          //DateTime
        private byte _logFileCount;     //FileDarab
        private ushort _logFileLength;   //FileMeret
        private byte _szoftverVerzio;

        private DateTime _dtDatumIdo;

        #endregion

        #region Konstruktor

        public LogFileHeaderWithFileId()
        {
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _fileIndex = 0;
            _readFileIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            Adat = new byte[0];
        }

        #endregion

        #region Property

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        public uint ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }

        public MicroDateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }

        public byte LogFileCount
        {
            get { return _logFileCount; }
            set { _logFileCount = value; }
        }

        public ushort LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }

        public byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }

        /// <summary>
        /// Raw bytes last given to FromBytes; the file checksum runs over all of them.
        /// </summary>
        public byte[] Adat { get; private set; }

        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        /// <summary>
        /// Has effect only if set before FromBytes.
        /// </summary>
        public bool IsSzerverDatumIdo { get; set; }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return LogFileHeaderWithFileId.Size;
        }

        public int GetSizeFromBytes()
        {
            return LogFileHeaderWithFileId.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(FileIndex);
                binWriter.Write(ReadFileIndex);
                binWriter.Write(DateTime.ToBytes());
                binWriter.Write(LogFileCount);
                binWriter.Write(LogFileLength);
                binWriter.Write(SzoftverVerzio);


                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader binReader = new BinaryReader(memStream);

                Packets.ReadFromReader(binReader, ref _fileIndex);
                Packets.ReadFromReader(binReader, ref _readFileIndex);
                Packets.ReadFromReader(binReader, _dateTime);
                Packets.ReadFromReader(binReader, ref _logFileCount);
                Packets.ReadFromReader(binReader, ref _logFileLength);
                Packets.ReadFromReader(binReader, ref _szoftverVerzio);

                DTDatumIdo = DateTime.ToDateTime();
                // When set, the terminal's time is discarded, and both DTDatumIdo and DateTime
                // take the local clock time. That time then becomes the base for every record
                // time.
                if (IsSzerverDatumIdo)
                {
                    DTDatumIdo = System.DateTime.Now;
                    DateTime = new MicroDateTime(DTDatumIdo);
                }
            }
        }

        #endregion
    }

    #endregion
}
