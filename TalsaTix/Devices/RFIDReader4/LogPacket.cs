/*
 * Parses and rebuilds byte packets for three layouts: a 5-byte reply prefix with trailing bytes,
 * an 18-byte file header, and a file made of that header, two check bytes and a block of log
 * records. LogFileWithFileId.FromBytes reads the header through Packets.ReadFromReader, copies
 * LogFileLength record bytes into RekordData and compares the two CRC bytes against a running sum
 * and XOR of the header and record bytes. A failed check only sets Serult.
 * FileAdatKibontasWithFileId must run afterwards to split RekordData into BaseLogPacket entries
 * and give each one its time. Every FromBytes keeps the raw input array in Adat.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4
{
    /// <summary>
    /// A 1-byte error code followed by a 4-byte little-endian write index (BinaryWriter byte
    /// order), plus whatever bytes follow them.
    /// </summary>
    public class LogReadResponseWithFileId : TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// Error:1; WriteIndex:4;
        /// </summary>
        public const int Size = 5;

        private byte _error;
        private uint _writeIndex;
        public byte[] Adat;
        public byte[] FileAdat;

        public LogReadResponseWithFileId()
        {
        }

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

        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// FromBytes uses this fixed 5 as its minimum input length; trailing bytes are optional and
        /// not counted.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// Only the 5-byte prefix is written; FileAdat is not serialized, so a FromBytes/ToBytes
        /// round trip drops the trailing bytes. GetBuffer returns the stream's internal buffer,
        /// whose capacity here is the 5 from GetSize.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                bw.Write(Error);
                bw.Write(WriteIndex);

                bw.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);

                Packets.ReadFromReader(br, ref _error);
                Packets.ReadFromReader(br, ref _writeIndex);

                // The literal 5 must stay equal to Size. For a 12-byte input, FileAdat gets the
                // last 7 bytes; an input of exactly 5 bytes gives an empty FileAdat.
                FileAdat = br.ReadBytes(data.Length - 5);
            }
        }
    }

    public class LogFileWithFileId : TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// Counts only the two CRC bytes; GetSize adds the 18-byte header and each log's size.
        /// </summary>
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;
        private BaseLogPacket[] _baseLogArray;
        /// <summary>
        /// Starts at 0 and is set to an ErrorCimke code by a failed CRC check or a failed record
        /// split, so callers must read it after FromBytes.
        /// </summary>
        public byte Serult { get; set; }
        public byte[] Adat;
        public uint RekordId { get; set; }
        
        public LogFileWithFileId()
        {
            _logFileHeader = new LogFileHeaderWithFileId();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            Serult = 0;
            Adat = new byte[0];
        }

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

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(this.Adat);
        }

        /// <summary>
        /// Requires FromBytes to have run first, because it reads LogFileCount, DTDatumIdo and
        /// RekordData from the parsed file. A count of 0 yields an empty array.
        /// </summary>
        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)
        {
            try
            {
                BaseLogPacket[] logs = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];

                using (MemoryStream stream = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader br = new BinaryReader(stream);
                    int secOffsetExt = 0;

                    for (int i = 0; i < logs.Length; i++)
                    {
                        // The type byte is peeked and the stream moved back one byte, so the
                        // packet read below still starts at its own type byte.
                        byte type = br.ReadByte();
                        br.BaseStream.Seek(-1, SeekOrigin.Current);

                        // Every entry gets the header time as its base plus the SecOffset total of
                        // earlier NapValtas entries; BaseLogPacket.FromBytes then adds the entry's
                        // own SecOffset.
                        BaseLogPacket log = new BaseLogPacket(type, logFile.LogFileHeader.DTDatumIdo, secOffsetExt);

                        Packets.ReadFromReader(br, log);

                        // Napváltás utáni módosítás
                        if (type == (byte)LogTipusok.NapValtas)
                        {
                            // The NapValtas entry itself was created with the old total, so its
                            // offset only affects later entries. Example: base 10:00:00, a
                            // NapValtas entry with SecOffset 200 reads as 10:03:20, and a
                            // following entry with SecOffset 5 reads as 10:03:25.
                            secOffsetExt += log.SecOffset;
                        }

                        logs[i] = log;
                    }
                }

                // Assigned only after every entry parsed, so on failure BaseLogArray keeps its
                // previous contents.
                logFile.BaseLogArray = logs;
            }
            catch (Exception ex)
            {
                // Any failure, including running past the end of RekordData when LogFileCount
                // promises more entries than it holds, is recorded in Serult and rethrown as a
                // LogException carrying the full exception text.
                logFile.Serult = (byte)ErrorCimke.LogHibaNemKepviselhetoAzido;
                throw new LogException((byte)ErrorCimke.LogHibaNemKepviselhetoAzido, ex.ToString());
            }
        }

        public int GetSize()
        {
            int logsSize = 0;

            foreach (BaseLogPacket log in BaseLogArray)
            {
                logsSize += log.GetSize();
            }

            return LogFileHeaderWithFileId.Size + Size + logsSize;
        }

        /// <summary>
        /// Depends on the current BaseLogArray. On a new instance it is empty, so FromBytes then
        /// only demands 18 + 2 = 20 bytes.
        /// </summary>
        public int GetSizeFromBytes()
        {
            int logsSize = 0;

            foreach (BaseLogPacket log in this.BaseLogArray)
            {
                logsSize += log.GetSize();
            }

            return LogFileHeaderWithFileId.Size + Size + logsSize;
        }

        /// <summary>
        /// Writes the stored CRC bytes as they are; they are not recomputed from the header and log
        /// bytes.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                bw.Write(this.LogFileHeader.ToBytes());
                bw.Write(this.CRC);

                foreach (ILog log in this.BaseLogArray)
                {
                    bw.Write(log.ToBytes());
                }

                bw.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);

                // The header is read first. Its Adat is used later by _checkDataCRC, so the check
                // must run after this call.
                Packets.ReadFromReader(br, this.LogFileHeader);
                Packets.ReadFromReader(br, ref _crc);

                RekordData = new byte[LogFileHeader.LogFileLength];
                // Record bytes start after the fixed 18-byte header and the 2 CRC bytes, at offset
                // 20. If data is shorter than 20 + LogFileLength, BlockCopy throws an
                // ArgumentException, because the length check above does not cover the record
                // block.
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0, (int)LogFileHeader.LogFileLength);

                // A mismatch is visible only through Serult; the method returns normally either
                // way.
                if (!_checkDataCRC())
                    return;
            }
        }

        /// <summary>
        /// Starts a byte sum and a byte XOR from fixed seeds, folds in the header's Adat and then
        /// RekordData, and compares the results with CRC[0] and CRC[1]. Byte addition wraps modulo
        /// 256.
        /// </summary>
        private bool _checkDataCRC()
        {
            // Example with a single data byte 16: the sum becomes 194 + 16 = 210 and the XOR
            // becomes 179 ^ 16 = 163, so CRC must be {210, 163}.
            byte crcSollSum = 194;
            byte crcSollXor = 179;

            for (int i = 0; i < LogFileHeader.Adat.Length; i++)
            {
                crcSollSum += LogFileHeader.Adat[i];
                crcSollXor ^= LogFileHeader.Adat[i];
            }

            for (int i = 0; i < RekordData.Length; i++)
            {
                crcSollSum += RekordData[i];
                crcSollXor ^= RekordData[i];
            }

            if (this.CRC[0] != crcSollSum || this.CRC[1] != crcSollXor)
            {
                this.Serult = (byte)ErrorCimke.LogHibaAzAdatHibasCRC;
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// An 18-byte header. The field order shared by ToBytes and FromBytes is: FileIndex (4),
    /// ReadFileIndex (4), the MicroDateTime bytes, LogFileCount (1), LogFileLength (2) and
    /// SzoftverVerzio (1).
    /// </summary>
    public class LogFileHeaderWithFileId : TalsaTix.Communications.IPacket
    {
        public const int Size = 18;
        private uint _fileIndex;
        private uint _readFileIndex;
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        private ushort _logFileLength;
        private byte _szoftverVerzio;

        private DateTime _dtDatumIdo;
        
        public LogFileHeaderWithFileId()
        {
            // Inside this class, DateTime names the property, so the framework type has to be
            // written as System.DateTime. The instance must exist before FromBytes, which fills it
            // in place.
            DateTime = new MicroDateTime(System.DateTime.MinValue);

            _fileIndex = 0;
            _readFileIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;

            Adat = new byte[0];
        }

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
        
        public byte[] Adat { get; private set; }

        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        public bool IsSzerverDatumIdo { get; set; }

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
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                bw.Write(this.FileIndex);
                bw.Write(this.ReadFileIndex);
                bw.Write(this.DateTime.ToBytes());
                bw.Write(this.LogFileCount);
                bw.Write(this.LogFileLength);
                bw.Write(this.SzoftverVerzio);
                
                bw.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);

                Packets.ReadFromReader(br, ref _fileIndex);
                Packets.ReadFromReader(br, ref _readFileIndex);
                // _dateTime is passed by value, not by ref, so it is filled in place and never
                // replaced. A null here would leave nothing to fill.
                Packets.ReadFromReader(br, _dateTime);
                Packets.ReadFromReader(br, ref _logFileCount);
                Packets.ReadFromReader(br, ref _logFileLength);
                Packets.ReadFromReader(br, ref _szoftverVerzio);

                // DTDatumIdo becomes the base time that FileAdatKibontasWithFileId hands to every
                // log entry.
                DTDatumIdo = DateTime.ToDateTime();

                // IsSzerverDatumIdo must be set before FromBytes. It replaces the received time
                // with the local clock and rebuilds the MicroDateTime, so a later ToBytes writes
                // the new time.
                if(IsSzerverDatumIdo)
                {
                    DTDatumIdo = System.DateTime.Now;
                    DateTime = new MicroDateTime(DTDatumIdo);
                }
            }
        }
    }
}
