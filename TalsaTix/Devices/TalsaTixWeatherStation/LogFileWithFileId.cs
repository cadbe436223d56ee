    /*
     * Represents one downloaded log file: a header, a two-byte check value and a block of packed
     * log records. FromBytes splits the raw bytes into these three parts and verifies the check
     * value. FileAdatKibontasWithFileId must then be called to cut the record data into
     * BaseLogPacket objects, carrying the time shift from each SecOffset record to the records
     * after it. A check mismatch sets Serult without throwing, while a parse failure sets Serult
     * and throws LogException.
     */
    using System;
    using TalsaTix.Communications;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        /// <summary>
        /// LOG fájl.
        /// </summary>
        public class LogFileWithFileId : IPacket
        {
            /// <summary>
            /// Empty arrays let GetSize and ToBytes run on a fresh instance. The two-byte CRC array
            /// is the buffer FromBytes reads into.
            /// </summary>
            public LogFileWithFileId()
            {
                _logFileHeader = new LogFileHeaderWithFileId();
                _baseLogArray = new BaseLogPacket[0];
                _rekordData = new byte[0];
                _crc = new byte[2];
                Serult = (byte)LogHibak.Nincs;
                Adat = new byte[0];
            }

            #region MetaData
            public const int Size = 2;

            private const byte CrcHiba = 2;
            #endregion

            #region Fields
            private LogFileHeaderWithFileId _logFileHeader;

            private byte[] _crc;

            private byte[] _rekordData;

            private BaseLogPacket[] _baseLogArray;

            public byte[] Adat;
            #endregion

            #region Properties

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

            /// <summary>
            /// A log fájlban beolvasott töredezett log rekordok listája.
            /// </summary>
            public BaseLogPacket[] BaseLogArray
            {
                get { return _baseLogArray; }
                set { _baseLogArray = value; }
            }

            public BaseLogPacket LastStatusLog { get; set; }

            /// <summary>
            /// Segédváltozó (a beolvasása során hibák keletkezhetnek)
            /// </summary>
            public byte Serult { get; set; }

            #endregion

            public uint RekordId { get; set; }

            public String GetAdatString()
            {
                return Packets.GetHexStringFromByteArray(Adat);
            }

            /// <summary>
            /// A LOG fájl nyers formájának az átalakítása.
            /// Itt történik a LOG file analizálása.
            /// </summary>
            public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)
            {
                try
                {
                    // One slot per record announced by the header's LogFileCount. The record data
                    // must hold at least that many records, or reading runs past its end and lands
                    // in the catch.
                    BaseLogPacket[] logList =
                        new BaseLogPacket[logFile.LogFileHeader.LogFileCount];

                    // A rekord LOG-ok kibontása.
                    using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                    {
                        BinaryReader rd = new BinaryReader(ms);
                        int secOffsetExt = 0;
                        for (int recordIndex = 0; recordIndex < logList.Length; recordIndex++)
                        {
                            // LOG típusa
                            byte logTipus = rd.ReadByte();
                            // The type byte is only peeked, because the constructor needs it to
                            // choose the body. The stream moves back one byte so
                            // BaseLogPacket.FromBytes reads it again as its own first byte.
                            rd.BaseStream.Seek(-1, SeekOrigin.Current);
                            
                            BaseLogPacket newLog = 
                                new BaseLogPacket(logTipus, logFile.LogFileHeader.DTDatumIdo, secOffsetExt);
                            Packets.ReadFromReader(rd, newLog);
                            // A SecOffset record replaces the carried shift rather than adding to
                            // it, and its own time becomes header time plus that offset. Example:
                            // header 08:00:00 and Offset 3600 give this record 09:00:00, and a
                            // later record with offset byte 10 then gets 09:00:10.
                            if (logTipus == (byte)LogTipusok.SecOffset)
                            {
                                secOffsetExt = (newLog.ILog as SecOffsetPacket).Offset;
                                newLog.DTDatumIdo = logFile.LogFileHeader.DTDatumIdo.AddSeconds(secOffsetExt);
                                newLog.UDatumIdo = new MicroDateTime(newLog.DTDatumIdo);
                            }
                            logList[recordIndex] = newLog;
                        }
                    }

                    // A kibontott log-ok berakása a BaseLogArray tömbbe.
                    logFile.BaseLogArray = logList;
                }
                catch (Exception ex)
                {
                    // Any failure, including running out of record bytes, lands here before
                    // BaseLogArray is assigned, so the previous array stays. Serult is set before
                    // the exception is rethrown with the original exception's text.
                    logFile.Serult = (byte)LogHibak.FileAnalizalasHiba;
                    throw new LogException((byte)LogHibak.FileAnalizalasHiba, ex.ToString());
                }
            }

            /// <summary>
            /// Változó hosszúságú csomag. 
            /// </summary>
            public int GetSize()
            {
                // A fixed 20 bytes plus every record's size. The 20 is a constant here, not read
                // from the header.
                int recordSize = 0;

                foreach (var logRecord in BaseLogArray)
                {
                    recordSize += logRecord.GetSize();
                }
                return 20 + recordSize;
            }

            public int GetSizeFromBytes()
            {
                int recordSize = 0;

                foreach (var logRecord in BaseLogArray)
                {
                    recordSize += logRecord.GetSize();
                }
                return 20 + recordSize;
            }

            public byte[] ToBytes()
            {
                using (MemoryStream ms = new MemoryStream(GetSize()))
                {
                    BinaryWriter wr = new BinaryWriter(ms);

                    // Layout order is header bytes, the two check bytes, then each record
                    // re-serialized in array order rather than the stored RekordData.
                    wr.Write(LogFileHeader.ToBytes());

                    wr.Write(CRC);

                    foreach (var logRecord in BaseLogArray)
                    {
                        wr.Write(logRecord.ToBytes());
                    }

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                // The minimum depends on the current BaseLogArray, so on a fresh instance only 20
                // bytes are demanded.
                if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

                Adat = data;

                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    Packets.ReadFromReader(rd, LogFileHeader);

                    Packets.ReadFromReader(rd, ref _crc);

                    RekordData = new byte[LogFileHeader.LogFileLength];
                    // Record data is copied by absolute offset (header size plus the two check
                    // bytes) rather than from the reader, for LogFileLength bytes. Input shorter
                    // than that makes BlockCopy throw.
                    Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0, (int)LogFileHeader.LogFileLength);
                    // The record data stays loaded either way, so Serult is the only sign of a
                    // mismatch.
                    if (!_checkDataCRC()) return;
                }
            }

            /// <summary>
            /// Recomputes two check bytes over the header's Adat bytes followed by the record data:
            /// a wrapping byte sum seeded with one constant and a running XOR seeded with another.
            /// Example: header {0x01} and records {0x02} give sum 0xC2+1+2 = 0xC5 and XOR
            /// 0xB3^0x01^0x02 = 0xB0. These must equal CRC[0] and CRC[1].
            /// </summary>
            private bool _checkDataCRC()
            {
                byte ujCRC1 = 0xC2;
                byte ujCRC2 = 0xB3;
                for (int i = 0; i < LogFileHeader.Adat.Length; i++)
                {
                    ujCRC1 += LogFileHeader.Adat[i];
                    ujCRC2 ^= LogFileHeader.Adat[i];
                }

                for (int i = 0; i < RekordData.Length; i++)
                {
                    ujCRC1 += RekordData[i];
                    ujCRC2 ^= RekordData[i];
                }

                if (CRC[0] != ujCRC1 || CRC[1] != ujCRC2)
                {
                    Serult = CrcHiba;
                    return false;
                }
                return true;
            }
        }
    }
