/*
 * Holds one downloaded log file: a header, two check bytes and a block of record bytes that is
 * split into BaseLogPacket records. FromBytes copies the block out and verifies the check bytes
 * over header and block. Only on a match does it parse as many records as the header's count says,
 * each record starting with its own type byte. FileAdatKibontasWithFileId reparses an already
 * filled RekordData into records and turns any failure into a LogException. Serult holds a nonzero
 * code after a failed check or parse.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class LogFileWithFileId : IPacket
    {
        #region Fields

        public const int Size = 2;
        private TalsaTix.Devices.TalsaTixWeatherStationCommon.LogFileHeaderWithFileId _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;

        /// <summary>
        /// Filled only after a successful check and parse, and empty until then.
        /// </summary>
        private BaseLogPacket[] _baseLogArray;
        
        #endregion Fields

        public byte[] Adat;

        #region Constructors

        public LogFileWithFileId()
        {
            this._logFileHeader = new TalsaTix.Devices.TalsaTixWeatherStationCommon.LogFileHeaderWithFileId();
            this._baseLogArray = new BaseLogPacket[0];
            this._rekordData = new byte[0];
            this._crc = new byte[2];
            this.Serult = 0;
            this.Adat = new byte[0];
        }


        #endregion Constructors


        public TalsaTix.Devices.TalsaTixWeatherStationCommon.LogFileHeaderWithFileId LogFileHeader
        {
            get
            {
                return this._logFileHeader;
            }
            set
            {
                this._logFileHeader = value;
            }
        }

        public byte[] CRC
        {
            get
            {
                return this._crc;
            }
            set
            {
                this._crc = value;
            }
        }

        public byte[] RekordData
        {
            get
            {
                return this._rekordData;
            }
            set
            {
                this._rekordData = value;
            }
        }

        public BaseLogPacket[] BaseLogArray
        {
            get
            {
                return this._baseLogArray;
            }
            set
            {
                this._baseLogArray = value;
            }
        }

        public BaseLogPacket LastStatusLog { get; set; }

        public byte Serult { get; set; }

        public uint RekordId { get; set; }

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(this.Adat);
        }

        /// <summary>
        /// Rebuilds BaseLogArray from RekordData. The array is assigned only after every record has
        /// been read, so on any failure the previous records stay, Serult becomes 5 and the error
        /// is rethrown as a LogException with code 5.
        /// </summary>
        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)
        {
            try
            {
                long logCount = (long)logFile.LogFileHeader.LogFileCount;
                // Each record is at least 5 bytes, so the block size bounds the count. For
                // example, a 23-byte block allows at most 4 records.
                if (logCount < 0 || logCount > logFile.RekordData.Length / BaseLogPacket.BaseSize)
                    throw new PacketException("A log darabszám hibás.");

                BaseLogPacket[] logs = new BaseLogPacket[logCount];
                using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader br = new BinaryReader(ms);

                    int lastSecOff = 0;
                    for (int i = 0; i < logs.Length; i++)
                    {
                        // Peeks the type byte and steps back one byte, so the record's own
                        // FromBytes reads the full head including that byte.
                        byte LogType = br.ReadByte();
                        br.BaseStream.Seek(-1, SeekOrigin.Current);

                        BaseLogPacket log = new BaseLogPacket(LogType, logFile.LogFileHeader.DTDatumIdo, lastSecOff);
                        Packets.ReadFromReader(br, log);
                        logs[i] = log;
                    }
                }

                logFile.BaseLogArray = logs;

            }
            catch (Exception ex)
            {
                logFile.Serult = (byte)5;
                throw new LogException((byte)5, ex.ToString());
            }

        }
        
        #region IPacket Members

        /// <summary>
        /// A fixed 20 bytes plus the size of every parsed record. With no records parsed, as before
        /// FromBytes, this is 20, which FromBytes uses as the minimum input length.
        /// </summary>
        public int GetSize()
        {
            int allLogsSize = 0;

            foreach (BaseLogPacket log in this.BaseLogArray)
            {
                allLogsSize += log.GetSize();
            }

            return 20 + allLogsSize;
        }

        public int GetSizeFromBytes()
        {
            int allLogsSize = 0;

            foreach (BaseLogPacket log in this.BaseLogArray)
            {
                allLogsSize += log.GetSize();
            }

            return 20 + allLogsSize;
        }
        
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                // Writes the header, then the check bytes, then the records, which is the layout
                // FromBytes reads.
                br.Write(this.LogFileHeader.ToBytes());
                br.Write(this.CRC);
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
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // After the header and the two check bytes, the reader sits exactly where the
                // record block starts.
                Packets.ReadFromReader(br, this._logFileHeader);
                Packets.ReadFromReader(br, ref this._crc);

                long rekordLength = (long)this.LogFileHeader.LogFileLength;
                // The block must fit in what follows the header and the 2 check bytes. With a
                // header of H bytes, at most data.Length - H - 2 bytes are allowed.
                if (rekordLength < 0 || rekordLength > (long)data.Length - this.LogFileHeader.GetSize() - 2)
                    throw new PacketException("A log fájl hossza hibás.");

                this.RekordData = new byte[(int)rekordLength];

                Buffer.BlockCopy(data, this.LogFileHeader.GetSize() + 2, this.RekordData, 0, (int)rekordLength);

                // On a check mismatch the method returns without parsing, leaving BaseLogArray as
                // it was and Serult at 2.
                if (!this._checkDataCRC())
                    return;

                long logCount = (long)this.LogFileHeader.LogFileCount;
                if (logCount < 0 || logCount > rekordLength / BaseLogPacket.BaseSize)
                    throw new PacketException("A log darabszám hibás.");

                this.BaseLogArray = new BaseLogPacket[logCount];
                // The BlockCopy above does not move the reader, so it is still at the block start
                // and records are read straight from data.
                for (int i = 0; i < this.BaseLogArray.Length; i++)
                {
                    byte LogType = br.ReadByte();
                    br.BaseStream.Seek(-1, SeekOrigin.Current);

                    // Each record's timestamp is the header date plus its own offset, with no
                    // extra offset added.
                    BaseLogPacket log = new BaseLogPacket(LogType, this.LogFileHeader.DTDatumIdo, 0);
                    Packets.ReadFromReader(br, log);
                    this.BaseLogArray[i] = log;
                }
            }
        }

        /// <summary>
        /// Starts from two fixed seed bytes and runs over the header's Adat bytes, then over the
        /// record block. Each byte is added into crcHi, wrapping modulo 256, and XORed into crcLo.
        /// Both results must equal CRC[0] and CRC[1].
        /// </summary>
        private bool _checkDataCRC()
        {
            byte crcHi = 0xC2;
            byte crcLo = 0xB3;
            int i;

            for (i = 0; i < this.LogFileHeader.Adat.Length; i++)
            {
                crcHi += this.LogFileHeader.Adat[i];
                crcLo ^= this.LogFileHeader.Adat[i];
            }

            for (i = 0; i < this.RekordData.Length; i++)
            {
                crcHi += this.RekordData[i];
                crcLo ^= this.RekordData[i];
            }


            if ((this.CRC[0] != crcHi) ||
                (this.CRC[1] != crcLo))
            {
                this.Serult = (byte)2;
                return false;
            }
            return true;
        }

        #endregion IPacket Members
    }

}
