/*
 * Represents a whole log file as received: the 18-byte header, a 2-byte checksum and LogFileLength
 * bytes of raw record data. FromBytes splits these parts and verifies the checksum, and it marks
 * Serult on a mismatch. The static FileAdatKibontasWithFileId then walks the raw data and builds
 * one BaseLogPacket per record, timed from the header date. Serult stays 0 on success, becomes 2
 * on a checksum mismatch and 5 when unpacking fails.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// LogFile, amely a hálózaton utazik fileId-vel, hibakóddal és a hibakód adatfeldolgozásával együtt
    /// </summary>
    public class LogFileWithFileId : IPacket
    {
        #region Publikus konstansok
        /// <summary>Méret</summary>
        public const int Size = 2;
        #endregion

        #region Privát tagváltozók
        private LogFileHeaderWithFileId _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;

        private BaseLogPacket[] _baseLogArray;
        #endregion

        #region Publikus változók
        /// <summary>Csomag teljes adata</summary>
        public byte[] Adat;
        #endregion

        #region Construktor
        public LogFileWithFileId()
        {
            _logFileHeader = new LogFileHeaderWithFileId();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            // Two bytes for the checksum; FromBytes reads into this array by reference.
            _crc = new byte[2];
            Serult = 0;
            Adat = new byte[0];
        }
        #endregion

        #region Property-k

        /// <summary>
        /// LogFileHeader
        /// </summary>
        public LogFileHeaderWithFileId LogFileHeader
        {
            get
            {
                return _logFileHeader;
            }
            set
            {
                _logFileHeader = value;
            }
        }

        /// <summary>
        /// CRC
        /// </summary>
        public byte[] CRC
        {
            get
            {
                return _crc;
            }
            set
            {
                _crc = value;
            }
        }

        /// <summary>
        /// Log file, nyers adata
        /// </summary>
        public byte[] RekordData
        {
            get { return _rekordData; }
            set { _rekordData = value; }
        }

        /// <summary>
        /// BaseLog rekord tömb
        /// </summary>
        public BaseLogPacket[] BaseLogArray
        {
            get { return _baseLogArray; }
            set
            {
                _baseLogArray = value;

            }
        }

        /// <summary>
        /// Legutoljára beérkezett státuszlog
        /// </summary>
        public BaseLogPacket LastStatusLog { get; set; }

        /// <summary>
        /// Error code: 0 initially, 2 after a checksum mismatch, 5 after a failed unpack.
        /// </summary>
        public byte Serult { get; set; }

        /// <summary>
        /// Az adatbázishoz legutoljára hozzáadott rekord Id
        /// </summary>
        public uint RekordId { get; set; }

        #endregion

        #region Public metódusok

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray( Adat);
        }

        /// <summary>
        /// Az eszköztől kapott log file kibontása.
        /// A rekordok idejét a fejléc dátuma és a rekordok másodperc eltolása alapján számolja.
        /// </summary>
        /// <param name="logFile">Log file</param>
        // Log file kibontása hibakód ellenőrzéssel
        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)
        {
            try
            {
                // One slot for each record announced in the header.
                BaseLogPacket[] baseLogArray =
                    new BaseLogPacket[logFile.LogFileHeader.LogFileCount];

                using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader br = new BinaryReader(ms);
                    // Running total of the offsets of 0x0A records, passed to each later record.
                    int secOffSetExt = 0;
                    // Log rekordok feldolgozása
                    for (int i = 0; i < baseLogArray.Length; i++)
                    {
                        byte logType = br.ReadByte();
                        // The type byte is only peeked: the stream steps back one byte so the
                        // record's own FromBytes reads it again as its first field.
                        br.BaseStream.Seek(-1, SeekOrigin.Current);

                        // The type decides the body class, and the header's software version
                        // decides which status body variant is used.
                        BaseLogPacket packetBaseLog = new BaseLogPacket( logType, logFile.LogFileHeader.DTDatumIdo,
                            secOffSetExt, logFile.LogFileHeader.SzoftverVerzio);
                        Packets.ReadFromReader(br, packetBaseLog);
                        // A 0x0A record's SecOffset is added to the running total after the record
                        // is read, so later records are timed from it. Example: with a total of 0,
                        // a 0x0A record with offset 200 lands at header date +200 s and raises the
                        // total to 200; a following record with offset 5 lands at +205 s.
                        if (logType == 0x0A)
                        {
                            secOffSetExt += packetBaseLog.SecOffset;
                        }
                        baseLogArray[i] = packetBaseLog;
                    }
                } // using
                // Assigned only when every record was read; on failure the earlier array is kept.
                logFile.BaseLogArray = baseLogArray;
            }
            catch (Exception e)
            {
                // Any failure, such as reading past the end of RekordData when the count is larger
                // than the data, sets Serult to 5 and rethrows as LogException.
                logFile.Serult = 5;
                throw new LogException(5, e.ToString());
            }
        }

        #endregion

        #region IPacket interfész tagjai


        public int GetSize()
        {
            int len = 0;
            foreach (BaseLogPacket baseLogPacket in BaseLogArray)
            {
                len += baseLogPacket.GetSize();
            }

            // 18 header bytes, plus 2 checksum bytes, plus each record's size.
            return LogFileHeaderWithFileId.Size + Size + len;
        }

        public int GetSizeFromBytes()
        {
            int len = 0;
            foreach (BaseLogPacket baseLogPacket in BaseLogArray)
            {
                len += baseLogPacket.GetSize();
            }

            return LogFileHeaderWithFileId.Size + Size + len;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(LogFileHeader.ToBytes());
                // The stored CRC is written as it is; it is not recalculated from the current
                // contents.
                bw.Write(CRC);

                foreach (BaseLogPacket bl in BaseLogArray)
                {
                    bw.Write(bl.ToBytes());
                }

                bw.Flush();

                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // With no records loaded the minimum is 20 bytes; records already in BaseLogArray
            // raise it.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, LogFileHeader);
                Packets.ReadFromReader(br, ref _crc);

                // Records start right after the header and the 2 checksum bytes, at offset 20.
                // Example: 100 bytes of data with LogFileLength 90 leave 80 bytes, so
                // PacketException is thrown.
                int rekordOffset = LogFileHeader.GetSize() + 2;
                if (data.Length - rekordOffset < LogFileHeader.LogFileLength)
                    throw new PacketException("A 'data' mérete túl kicsi.");

                RekordData = new byte[LogFileHeader.LogFileLength];

                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0, LogFileHeader.LogFileLength);

                // A mismatch only sets Serult to 2, and the method returns normally either way, so
                // callers must check Serult before unpacking.
                if (!(_checkDataCRC()))
                    return;
            }
        } // FromBytes()

        #endregion // IPacket

        #region Privát metódusok

        /// <summary>
        /// Two running values start from fixed seeds: a byte sum that wraps at 256 and a byte XOR,
        /// taken over the header bytes and then the record bytes. Example: with one byte 0x50 the
        /// sum is 0xC2 + 0x50 = 0x112, which wraps to 0x12, and the XOR is 0xB3 ^ 0x50 = 0xE3.
        /// </summary>
        private bool _checkDataCRC()
        {
            byte _crc1 = 0xc2;
            byte _crc2 = 0xb3;

            // The header part uses LogFileHeader.Adat, the bytes given to the header's FromBytes.
            for (int i = 0; i < LogFileHeader.Adat.Length; i++)
            {
                _crc1 += LogFileHeader.Adat[i];
                _crc2 ^= LogFileHeader.Adat[i];
            }

            for (int i = 0; i < RekordData.Length; i++)
            {
                _crc1 += RekordData[i];
                _crc2 ^= RekordData[i];
            }

            // CRC[0] holds the expected sum and CRC[1] the expected XOR.
            if (CRC[0] != _crc1 || CRC[1] != _crc2)
            {
                Serult = 2;
                return false;
            }

            return true;
        } // file CRC ellenőrzés

        #endregion // Privát metódusok
    } // class
}
