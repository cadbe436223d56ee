/*
 * Holds one log file read from the device. FromBytes splits the bytes into an 18-byte
 * LogFileHeaderWithFileId, a 2-byte CRC and LogFileLength bytes of record data, then checks the
 * CRC. The protected generic FileAdatKibontasWithFileId<T> then walks RekordData and builds typed
 * BaseLogPacket records into BaseLogArray, so FromBytes must run first. Serult carries the outcome
 * as a code: 0 after construction, 2 on a CRC mismatch and 5 when unpacking fails.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Bazis napló fájl
    /// </summary>
    public abstract class LogFileWithFileId : IPacket
    {
        /// <summary>
        /// A csomag mérete.
        /// </summary>
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;
        /// <summary>
        /// Two check bytes: index 0 is the wrapping byte sum and index 1 the XOR, as computed in
        /// _checkDataCRC.
        /// </summary>
        private byte[] _crc;
        private byte[] _rekordData;
        private BaseLogPacket[] _baseLogArray;
        public byte[] Adat;

        /// <summary>
        /// Fájl adatok kibontása WithFileId
        /// </summary>
        public abstract void FileAdatKibontasWithFileId();

        /// <summary>
        /// Starts with no records, so GetSize and GetSizeFromBytes give 18 + 2 = 20 until
        /// BaseLogArray is filled.
        /// </summary>
        public LogFileWithFileId()
        {
            _logFileHeader = new LogFileHeaderWithFileId();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            Serult = 0;
            Adat = new byte[0];
        }

        /// <summary>
        /// LogFileHeaderWithFileId
        /// </summary>
        public LogFileHeaderWithFileId LogFileHeader
        {
            get { return _logFileHeader; }
            set { _logFileHeader = value; }
        }

        /// <summary>
        /// CRC
        /// </summary>
        public byte[] CRC
        {
            get { return _crc; }
            set { _crc = value; }
        }

        /// <summary>
        /// Rekord adat
        /// </summary>
        public byte[] RekordData
        {
            get { return _rekordData; }
            set { _rekordData = value; }
        }

        /// <summary>
        /// BaseLogPacket tömb
        /// </summary>
        public BaseLogPacket[] BaseLogArray
        {
            get { return _baseLogArray; }
            set { _baseLogArray = value; }
        }

        /// <summary>
        /// Utolsó status napló
        /// </summary>
        public BaseLogPacket LastStatusLog { get; set; }

        public byte Serult { get; set; }

        /// <summary>
        /// Utoljára kielgítő rekord id
        /// </summary>
        public uint RekordId { get; set; }

        /// <summary>
        /// Adat, hexában
        /// </summary>
        /// <returns></returns>
        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(Adat);
        }

        /// <summary>
        /// Fájl adat kibontása WithFileId
        /// </summary>
        protected void FileAdatKibontasWithFileId<T>() where T : BaseLogPacket
        {
            try
            {
                // One slot per record the header announces; a LogFileCount of 0 gives an empty
                // array and no reads.
                var tmpBaseLog = new BaseLogPacket[LogFileHeader.LogFileCount];
                using (var tmp = new MemoryStream(RekordData))
                {
                    var reader = new BinaryReader(tmp);

                    // Seconds offset handed to each record built after the latest type-10 record;
                    // records before the first one get 0.
                    int offset = 0;

                    for (int i = 0; i < tmpBaseLog.Length; ++i)
                    {
                        // Peeks the 5-byte record head (1-byte type, 2-byte id, 2-byte
                        // little-endian payload length), then rewinds so the packet's FromBytes
                        // gets head and payload together: a length of 7 reads 12 bytes.
                        var log = reader.ReadByte();
                        var RecordId = reader.ReadUInt16();
                        var length = reader.ReadUInt16();
                        reader.BaseStream.Seek(-5, SeekOrigin.Current);

                        // T needs a constructor taking (byte, DateTime, int), or this call throws
                        // into the catch below.
                        var blp = (T)Activator.CreateInstance(typeof(T), log, LogFileHeader.DTDatumIdo, offset);
                        blp.FromBytes(reader.ReadBytes(length + 5));

                        // A type-10 record carries a SecOffsetPacket, whose Offset sets this
                        // record's time to header time plus the offset and becomes the offset for
                        // later records: header time 12:00:00 and Offset 90 give 12:01:30.
                        if (log == 10)
                        {
                            offset = ((SecOffsetPacket)blp.ILog).Offset;
                            blp.DTDatumIdo = LogFileHeader.DTDatumIdo.AddSeconds(offset);
                            blp.UDatumIdo = new MicroDateTime(blp.DTDatumIdo);
                        }

                        tmpBaseLog[i] = blp;
                    }
                }

                // Assigned only after every record parsed, so on failure BaseLogArray keeps its
                // previous contents.
                BaseLogArray = tmpBaseLog;
            }
            catch (Exception ex)
            {
                // Any failure, such as reading past the end of RekordData or a failed cast, is
                // reported as code 5 in both Serult and the LogException.
                this.Serult = 5;
                throw new LogException(5, ex.ToString());
            }
        }

        /// <summary>
        /// Visszatér a csomag méretével.
        /// </summary>
        public int GetSize()
        {
            int baseLogSize = 0;
            foreach (var v in BaseLogArray)
            {
                baseLogSize += v.GetSize();
            }

            // Header size plus 2 CRC bytes plus each record's size: records of 10 and 12 bytes
            // give 18 + 2 + 22 = 42.
            return LogFileHeaderWithFileId.Size + 2 + baseLogSize;
        }

        /// <summary>
        /// Becsüli a csomag méretét, az adatokból.
        /// </summary>
        public int GetSizeFromBytes()
        {
            int baseLogSize = 0;
            foreach (var v in BaseLogArray)
            {
                baseLogSize += v.GetSize();
            }

            return LogFileHeaderWithFileId.Size + 2 + baseLogSize;
        }

        /// <summary>
        /// Visszatér a csomagnak megfelelő byte tömbbel.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ret = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ret);

                writer.Write(LogFileHeader.ToBytes());
                writer.Write(CRC);
                foreach (var item in BaseLogArray)
                {
                    writer.Write(item.ToBytes());
                }

                writer.Flush();
                return ret.GetBuffer();
            }
        }

        /// <summary>
        /// Felépíti a csomagot a paraméterül kapott byte tömbből.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Dobódik, ha a data null.
        /// </exception>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Before unpacking, BaseLogArray is normally empty, so this demands only the 20 bytes
            // of header and CRC.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, LogFileHeader);
                Packets.ReadFromReader(reader, ref _crc);
                // Record data is copied from offset 18 + 2 = 20 of the original array; BlockCopy
                // throws if data holds fewer than 20 + LogFileLength bytes.
                RekordData = new byte[LogFileHeader.LogFileLength];
                //Adatok kigyűjtése
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0, LogFileHeader.LogFileLength);

                // The method returns the same way on both paths, so a CRC mismatch is visible only
                // through Serult.
                if (!_checkDataCRC())
                    return;
            }
        }

        /// <summary>
        /// Ellenőrzi az adatok CRC-jét, és belöki a Serult változóba a hibát
        /// </summary>
        /// <returns>Megfelel-e</returns>
        private bool _checkDataCRC()
        {
            //Saját CRC szamítás
            byte crc1 = 0xC2;
            byte crc2 = 0xB3;

            // Both checks start from fixed seeds and run over the header's Adat bytes, then
            // RekordData, with byte arithmetic wrapping modulo 256. Example: no header bytes and
            // records {0x01, 0x02} give sum 0xC2+1+2 = 0xC5 and XOR 0xB3^0x01^0x02 = 0xB0.
            for (int i = 0; i < LogFileHeader.Adat.Length; ++i)
            {
                crc1 += LogFileHeader.Adat[i];
                crc2 ^= LogFileHeader.Adat[i];
            }

            for (int i = 0; i < RekordData.Length; ++i)
            {
                crc1 += RekordData[i];
                crc2 ^= RekordData[i];
            }

            if (CRC[0] != (byte)(crc1 & 0x00FF) || CRC[1] != (byte)(crc2 & 0x00FF))
            {
                this.Serult = 2;
                return false;
            }

            return true;
        }
    }
}
