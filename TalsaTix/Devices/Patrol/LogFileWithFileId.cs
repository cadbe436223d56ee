/*
 * Parses a whole log file read from the device: the header, a two-byte checksum and a block of
 * LogFileLength record bytes. FromBytes only splits these parts and checks the checksum, putting
 * any failure in Serult. The records are decoded later, when FileAdatKibontasWithFileId walks
 * RekordData and builds BaseLogArray. ToBytes writes the header, the checksum and the encoded
 * records back in that order.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Egy log file-t tartalmaz: fejléc, CRC és a naplórekordok.
    /// </summary>
    public class LogFileWithFileId : IPacket
    {
        /// <summary>
        /// Length of the checksum field between the header and the records, so the records start at
        /// byte 18 + 2 = 20.
        /// </summary>
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;
        private BaseLogPacket[] _baseLogArray;

        public byte[] Adat;

        #region Konstruktorok

        public LogFileWithFileId()
        {
            this._logFileHeader = new LogFileHeaderWithFileId();
            this._baseLogArray = new BaseLogPacket[] { };
            this._rekordData = new byte[] { };
            this._crc = new byte[2];
            // 0 means no damage was found; FromBytes sets 2 on a checksum mismatch, and
            // FileAdatKibontasWithFileId sets 5 or 14 when the records fail to decode.
            this.Serult = 0;
            this.Adat = new byte[] { };
        }

        #endregion

        #region Getterek, setterek

        public LogFileHeaderWithFileId LogFileHeader
        {
            get { return this._logFileHeader; }
            set { this._logFileHeader = value; }
        }

        public byte[] CRC
        {
            get { return this._crc; }
            set { this._crc = value; }
        }

        public byte[] RekordData
        {
            get { return this._rekordData; }
            set { this._rekordData = value; }
        }

        public BaseLogPacket[] BaseLogArray
        {
            get { return this._baseLogArray; }
            set { this._baseLogArray = value; }
        }

        public BaseLogPacket LastStatusLog { get; set; }

        /// <summary>
        /// Sérülés kódja.
        /// </summary>
        public byte Serult { get; set; }

        public uint RekordId { get; set; }

        #endregion

        #region Metódúsok

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(this.Adat);
        }

        /// <summary>
        /// Szétbontja a filet.
        /// </summary>
        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile, bool isLyuk = false)
        {
            // Builds one BaseLogPacket for each record counted by LogFileCount. If the bytes run
            // out or any record fails, BaseLogArray is left unchanged and the error is rethrown as
            // a LogException, with code 14 when isLyuk is set and 5 otherwise.
            try
            {
                // Beolvasott log rekordok listája.
                BaseLogPacket[] logbpArr = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];
                using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                {                    
                    BinaryReader reader = new BinaryReader(ms);

                    // Running total of the offsets of type 10 records, passed to every later
                    // record so its time is header time + own offset + total; with header time T,
                    // a type 10 record with offset 200 gets T+200, the total becomes 200, and a
                    // following record with offset 3 gets T+203.
                    int secOffsetExt = 0;
                    for (int i = 0; i < logbpArr.Length; i++ )
                    {
                        // Peeks at the type byte and steps back one byte, so the record is created
                        // with the right payload class while its own parsing still starts at the
                        // type byte.
                        byte type = reader.ReadByte();
                        reader.BaseStream.Seek(-1, SeekOrigin.Current);
                        BaseLogPacket bp = new BaseLogPacket(type, logFile.LogFileHeader.DTDatumIdo, secOffsetExt);
                        Packets.ReadFromReader(reader, bp);
                        // The total grows only after the type 10 record has been built, so that
                        // record's own time used just the earlier total.
                        if (type == 10)
                        {
                            secOffsetExt += bp.SecOffset;
                        }
                        logbpArr[i] = bp;
                    }
                }
                logFile.BaseLogArray = logbpArr;
            }
            catch (Exception ex)
            {
                if (isLyuk)
                {
                    logFile.Serult = 14;
                    throw new LogException(14, ex.ToString());
                }
                else
                {
                    logFile.Serult = 5;
                    throw new LogException(5, ex.ToString());
                }
            }
        }

        public int GetSize()
        {
            int rekordSize = 0;
            // Before FileAdatKibontasWithFileId has run, the array is empty and the size is 2 + 18
            // = 20 bytes.
            foreach (BaseLogPacket bp in this.BaseLogArray)
            {
                rekordSize = rekordSize + bp.GetSize();
            }
            return Size + LogFileHeaderWithFileId.Size + rekordSize;
        }

        public int GetSizeFromBytes()
        {
            int rekordSize = 0;
            foreach (BaseLogPacket bp in this.BaseLogArray)
            {
                rekordSize = rekordSize + bp.GetSize();
            }
            return Size + LogFileHeaderWithFileId.Size + rekordSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                br.Write(LogFileHeader.ToBytes());
                br.Write(CRC);
                foreach (BaseLogPacket log in this.BaseLogArray)
                {
                    br.Write(log.ToBytes());
                }
                br.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // GetSizeFromBytes counts the current BaseLogArray, so on a new object the minimum is
            // 20 bytes, the header plus the checksum.
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, this.LogFileHeader);
                Packets.ReadFromReader(reader, ref this._crc);

                // Kiszedjük a log naplórekordok adatát külön tömbbe, aztán majd
                // a CRC ellenőrzés után ezt bontjuk szét.
                this.RekordData = new byte[this.LogFileHeader.LogFileLength];
                // Copies LogFileLength bytes from offset 20; if the input has fewer bytes than
                // that after offset 20, BlockCopy throws an ArgumentException.
                System.Buffer.BlockCopy(data, LogFileHeaderWithFileId.Size + 2, this.RekordData,
                    0, (int)this.LogFileHeader.LogFileLength);

                // CRC hiba esetén visszatérünk.
                if (!this._checkDataCRC())
                    return;
            }            
        }

        #region private metódusok


        /// <summary>
        /// CRC ellenőrzés a fejlécre és a naplórekordokra.
        /// </summary>
        /// <returns></returns>
        private bool _checkDataCRC()
        {
            // The checksum is a byte sum that wraps modulo 256 and a running XOR, both started
            // from fixed seeds, over the header's Adat and then RekordData; with only bytes 0x01
            // and 0x02 the sum is 0xC2+1+2 = 0xC5 and the XOR is 0xB3^0x01^0x02 = 0xB0.
            byte realCRCL = 0xc2;
            byte realCRCR = 0xb3;

            for (int i = 0; i < this.LogFileHeader.Adat.Length; i++)
            {
                realCRCL += this.LogFileHeader.Adat[i];
                realCRCR ^= this.LogFileHeader.Adat[i];
            }

            for (int i = 0; i < RekordData.Length; i++)
            {
                realCRCL += this.RekordData[i];
                realCRCR ^= this.RekordData[i];
            }

            // CRC[0] must equal the sum and CRC[1] the XOR.
            if (!(this.CRC[0] == realCRCL && this.CRC[1] == realCRCR))
            {
                this.Serult = 2;
                return false;
            }
            return true;
        }

        #endregion

        #endregion
    }
}
