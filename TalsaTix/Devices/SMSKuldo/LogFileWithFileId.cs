/*
 * Reads a stored log file: the header, 2 checksum bytes, then LogFileLength bytes of record data.
 * The outcome goes into Serult, which is 0 as set by the constructor, 1 when the header's
 * WriteIndex is 0xFFFF, and 2 when the checksum does not match. The checksum is a byte-wise sum
 * and XOR over the header's raw bytes followed by the record data. ToBytes writes the header, the
 * CRC bytes and then each BaseLogArray entry.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    public class LogFileWithFileId : IPacket
    {
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;
        /// <summary>
        /// Index 0 holds the expected byte sum and index 1 the expected XOR; FromBytes fills this
        /// array by ref.
        /// </summary>
        private Byte[] _crc;                         // 2 byte
        private Byte[] _rekordData;
        private BaseLogPacket[] _baseLogArray;

        // Az eredeti adat
        public Byte[] Adat;

        public LogFileWithFileId()
        {
            this._logFileHeader = new LogFileHeaderWithFileId();
            this._baseLogArray = new BaseLogPacket[0];
            this._rekordData = new Byte[0];
            this._crc = new Byte[2];

            this.Serult = 0x00;
            this.Adat = new byte[] { };
        }

        #region Properties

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

        public Byte[] CRC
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

        public Byte[] RekordData
        {
            get
            {
                return _rekordData;
            }
            set
            {
                _rekordData = value;
            }
        }

        public BaseLogPacket[] BaseLogArray
        {
            get
            {
                return _baseLogArray;
            }
            set
            {
                _baseLogArray = value;
            }
        }

        public BaseLogPacket LastStatusLog { get; set; }

        public Byte Serult { get; set; }
        // Hogy kinek az olvasásból jött ei adat, annak az azonosítója. Periodikus, esemény, költöztetés a tényleges tárban, aztán a HLAllapot vagy IDAsync.
        public UInt32 RekordId { get; set; }

        public String GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(Adat);
        }

        #endregion

        #region IPacket Members

        /// <summary>
        /// 2+8+8+2+2+4+1 = 27 fixed bytes, which equals the header Size 25 plus the 2 CRC bytes;
        /// each BaseLogPacket then adds its own size, so an empty array gives 27.
        /// </summary>
        public System.Int32 GetSize()
        {
            int blpTotalSize = 0;
            foreach (BaseLogPacket blp in this.BaseLogArray)
            {
                blpTotalSize += blp.GetSize();
            }

            return 2 + 8 + 8 + 2 + 2 + 4 + 1 + blpTotalSize;
        }

        public System.Int32 GetSizeFromBytes()
        {
            int blpTotalSize = 0;
            foreach (BaseLogPacket blp in this.BaseLogArray)
            {
                blpTotalSize += blp.GetSize();
            }

            return 2 + 8 + 8 + 2 + 2 + 4 + 1 + blpTotalSize;
        }

        public System.Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                bw.Write(this.LogFileHeader.ToBytes());
                bw.Write(this.CRC);

                foreach (ILog il in this.BaseLogArray)
                {
                    bw.Write(il.ToBytes());
                }

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(System.Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            // The check uses the current BaseLogArray, so on a fresh instance any input of at
            // least 27 bytes passes.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Eredeti adat
            this.Adat = data;

            using (
                MemoryStream msData = new MemoryStream(data
                )
            )
            {
                BinaryReader br = new BinaryReader(msData);

                Packets.ReadFromReader(br, this.LogFileHeader);

                // A WriteIndex of 0xFFFF sets Serult to 1 and ends parsing before the CRC and
                // record data are read, so both keep their previous values.
                if (LogFileHeader.WriteIndex == 0xFFFF)
                {
                    this.Serult = 0x01;
                    return;
                }

                Packets.ReadFromReader(br, ref _crc);

                this.RekordData = new Byte[this.LogFileHeader.LogFileLength];

                // Record data starts right after the header and the 2 CRC bytes, at offset 27.
                // Example: LogFileLength 100 copies bytes 27 to 126, and Buffer.BlockCopy throws
                // ArgumentException if data holds fewer than 127 bytes.
                Buffer.BlockCopy(data, (int)this.LogFileHeader.GetSize() + 2, this.RekordData, 0, (int)(this.LogFileHeader.LogFileLength));

                // A mismatch only sets Serult to 2; no exception is thrown, and RekordData keeps
                // the copied bytes.
                if (!_checkDataCRC()) return;
            }
        }

        #region Adat CRC Metódusok

        /// <summary>
        /// Both accumulators are bytes, so the sum wraps modulo 256. Example: the bytes 0x10 and
        /// 0xF5 give a sum of 0x05 and an XOR of 0xE5, which must equal CRC[0] and CRC[1].
        /// </summary>
        private bool _checkDataCRC()
        {
            byte sumValue = 0x00;
            byte xorValue = 0x00;

            // The header's Adat is whatever array its FromBytes received, so the checksum covers
            // exactly those bytes before the record data.
            for (int i = 0; i < this.LogFileHeader.Adat.Length; i++)
            {
                sumValue += this.LogFileHeader.Adat[i];
                xorValue ^= this.LogFileHeader.Adat[i];
            }
            for (int i = 0; i < this.RekordData.Length; i++)
            {
                sumValue += this.RekordData[i];
                xorValue ^= this.RekordData[i];
            }

            if ((this.CRC[0] != sumValue) || (this.CRC[1] != xorValue))
            {
                this.Serult = 0x02;
                return false;
            }

            return true;
        }

        #endregion

        #endregion
    }
}
