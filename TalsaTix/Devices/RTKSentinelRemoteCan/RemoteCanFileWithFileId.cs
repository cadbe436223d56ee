using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// Reply to a log read: an error byte and a uint32 write index, 5 bytes, followed by the raw
    /// file bytes in FileAdat.
    /// </summary>
    public class LogReadResponseWithFileId : IPacket
    {
        public const int Size = (1 + 4);

        private byte _error;
        private uint _writeIndex;

        //Ebből fogom mintaként a szerveren generálni a LogFileWithTimeIndex objektumot
        //Rekord adat //max 65535 byte
        public byte[] Adat;

        public byte[] FileAdat;

        public LogReadResponseWithFileId()
        {
        }

        /// <summary>
        /// QuarinorReadFile2 Hibák:
        /// 0 - Ok
        /// 1 - Hiba a file megnyitásakor
        /// 2 - Cím tartományon kívüli a kérés
        /// 3 - File-ból olvasásnál exception
        /// 5 - Crc hiba
        /// 6 - Csekszám hiba
        /// 7 - Logfile verzió hiba
        /// 
        /// Log hibák:
        /// 10 - LogFileWithTimeIndex készítésénél exception
        /// 11 - Log read Request struct méret túl kicsi
        /// 12 - Log read Request struct létezik de nem json
        /// 13 - Log this network Helyi logmásolatról null exception
        /// 14 - Log this network Lyukak javításánál exception
        /// </summary>
        public byte Error
        {
            get { return _error; }
            set { _error = value; }
        }

        //Az olvasott file egy 4byteos indexe. Ezzel kompatibilis.
        //Az utólsó rekord indexe vagy a következő szabad hely indexének lehet tekinteni
        public uint WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        #region IPacket tagjai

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
            using (var stream = new MemoryStream(this.GetSize()))
            {
                var writer = new BinaryWriter(stream);

                writer.Write(this.Error);
                writer.Write(this.WriteIndex);
                if (this.FileAdat != null)
                    writer.Write(this.FileAdat);

                writer.Flush();

                return stream.ToArray();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException(@"A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _error);
                Packets.ReadFromReader(reader, ref _writeIndex);

                // Everything after the 5 fixed bytes is file data. With exactly 5 bytes, FileAdat
                // is empty.
                FileAdat = reader.ReadBytes(data.Length - 5);
            }
        }

        #endregion
    }

    /// <summary>
    /// A log file block: an 18-byte header, a 2-byte checksum, then LogFileLength bytes of packed
    /// log entries.
    /// </summary>
    public class LogFileWithFileId : IPacket
    {
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;
        private BaseLogPacket[] _baseLogArray;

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

        ///<summary>
        ///Az utolsó Log rekord beolvasott LOGj.
        ///Ez adja a kocsiidő korrekciót.
        ///</summary>
        public BaseLogPacket LastStatusLog { get; set; }

        /// <summary>
        /// Az esetleges Log sor olvasási hiba száma.
        /// </summary>
        public byte Serult { get; set; }
        public byte[] Adat;

        //LogFile Rekord Id
        public uint RekordId { get; set; }//Logsor Id
        
        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(Adat);
        }

        /// <summary>
        /// A log adat hexából két részbe bontja.
        /// Az elsõ rész maga a szerveren tárolásra szánt adat
        /// a második rész (byte[] _crc) a terminál logfile adatsorhoz tartozik;
        /// </summary>
        /// <param name="logFile"></param>
        /// <param name="isLyuk"></param>
        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile, bool isLyuk = false)
        {
            try
            {
                // LogFileCount is a byte, so a block holds at most 255 entries.
                var baseLogArray = new BaseLogPacket[(int)logFile.LogFileHeader.LogFileCount];

                using (var ms = new MemoryStream(logFile.RekordData))
                {
                    var reader = new BinaryReader(ms);
                    var secOffsetExt = 0;

                    for (var i = 0; i < baseLogArray.Length; i++)
                    {
                        // Peek at the type byte and step back one byte, because
                        // BaseLogPacket.FromBytes reads the type byte again itself.
                        byte type = reader.ReadByte();
                        reader.BaseStream.Seek(-1, SeekOrigin.Current);

                        BaseLogPacket a = new BaseLogPacket(type, logFile.LogFileHeader.DTDatumIdo, secOffsetExt);
                        Packets.ReadFromReader(reader, a);

                        // A type 10 entry adds its SecOffset to the base of every entry after it.
                        // This lets the one-byte offsets reach beyond 255 seconds.
                        if(type == 10)
                            secOffsetExt += a.SecOffset;
                        
                        baseLogArray[i] = a;
                    }
                }

                logFile.BaseLogArray = baseLogArray;       
            }
            catch (Exception ex)
            {
                // Error code 5 is used for normal reads and 14 when isLyuk is set. Either way the
                // exception is rethrown, and BaseLogArray is left unchanged.
                if (!isLyuk)
                {
                    logFile.Serult = 5;
                    throw new LogException(5, ex.ToString());
                }

                logFile.Serult = 14;
                throw new LogException(14, ex.ToString());
            }
        }

        #region IPacket tagjai

        public int GetSize()
        {
            int crcLength = 0;

            foreach (BaseLogPacket b in this.BaseLogArray)
            {
                crcLength += b.GetSize();
            }

            // Computed from BaseLogArray, which is empty until unpacking. On a new object this is
            // therefore 20, so FromBytes only checks for header plus checksum.
            return 18 + 2 + crcLength;  // LogFileHeader (18) + CRC (2) + a logrekordok hossza
        }

        public int GetSizeFromBytes()
        {
            int crcLength = 0;

            foreach (BaseLogPacket b in this.BaseLogArray)
            {
                crcLength += b.GetSize();
            }

            return 18 + 2 + crcLength;  // LogFileHeader (18) + CRC (2) + a logrekordok hossza
        }


        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream(this.GetSize()))
            {
                var writer = new BinaryWriter(stream);

                writer.Write(this.LogFileHeader.ToBytes());
                writer.Write(this.CRC);
                foreach (BaseLogPacket item in BaseLogArray)
                {
                    writer.Write(item.ToBytes());
                }

                writer.Flush();

                return stream.GetBuffer();
            }
        }


        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException(@"A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, this.LogFileHeader);
                Packets.ReadFromReader(reader, ref this._crc);

                this.RekordData = new byte[this.LogFileHeader.LogFileLength];

                // Record bytes start at offset 20, after the header and CRC. If data is shorter
                // than 20 + LogFileLength, Array.Copy throws.
                Array.Copy(data, this.LogFileHeader.GetSize() + 2, this.RekordData, 0, (int)this.LogFileHeader.LogFileLength);

                // A checksum mismatch does not throw. It only sets Serult to 2, so callers have to
                // check Serult.
                if (_checkDataCRC() == false)
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Two-byte check: the first byte is a byte-wise sum and the second a running XOR, over the
        /// header's Adat and then RekordData. They start at 0xC2 and 0xB3, and the byte addition
        /// wraps modulo 256.
        /// </summary>
        private bool _checkDataCRC()
        {
            byte calcHead_1 = 0xC2;
            byte calcHead_2 = 0xB3;

            //header
            for (var i = 0; i < LogFileHeader.Adat.Length; i++)
            {
                // This covers all of LogFileHeader.Adat, which is the array passed to the header's
                // FromBytes. In LogFileWithFileId.FromBytes that array is the 18 header bytes that
                // Packets.ReadFromReader reads.
                calcHead_1 += LogFileHeader.Adat[i];
                calcHead_2 ^= LogFileHeader.Adat[i];
            }

            //rekordok
            for (var i = 0; i < RekordData.Length; i++)
            {
                calcHead_1 += RekordData[i];
                calcHead_2 ^= RekordData[i];
            }

            if (CRC[0] != calcHead_1 || CRC[1] != calcHead_2)
            {
                Serult = 2;
                return false;
            }

            return true;
        }

        #endregion
    }
}
