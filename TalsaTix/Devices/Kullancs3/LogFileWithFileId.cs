/*
 * Holds one log file downloaded from the device: an 18-byte header, a 2-byte checksum and a record
 * area of LogFileLength bytes. FromBytes reads the header and checksum, copies the record area
 * into RekordData and checks the checksum, setting Serult to 2 on a mismatch. The static
 * FileAdatKibontasWithFileId must run afterwards to split RekordData into BaseLogArray; if that
 * fails it sets Serult to 5 and throws LogException. ToBytes writes the header, the checksum and
 * the parsed records in that order.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class LogFileWithFileId : IPacket
    {
        /// <summary>
        /// Size of the checksum field that follows the header.
        /// </summary>
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;

        private byte[] _crc;

        private byte[] _rekordData;

        private BaseLogPacket[] _baseLogArray;

        /// <summary>
        /// The whole input given to FromBytes; GetAdatString returns it as hex text.
        /// </summary>
        public byte[] Adat;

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

        public byte Serult { get; set; }

        public uint RekordId { get; set; }

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(this.Adat);
        }

        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)
        {

            try
            {
                // The array length comes from the header count, so exactly LogFileCount records
                // are read even if RekordData holds more bytes; too few bytes make a read throw,
                // which ends in the catch below.
                BaseLogPacket[] baseLogs = new BaseLogPacket[(int)logFile.LogFileHeader.LogFileCount];
                using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                using (BinaryReader br = new BinaryReader(ms))
                {
                    // Running seconds offset passed to each new record as SecOffsetExt; only type
                    // 10 records raise it.
                    int logIdo = 0;
                    for (int i = 0; i < baseLogs.Length; i++)
                    {
                        // Peeks the type so the record can be built with the right body class; the
                        // following Seek moves back one byte because BaseLogPacket.FromBytes reads
                        // the type again as its first byte.
                        byte x = br.ReadByte();

                        //mert neki kell
                        br.BaseStream.Seek(-1, SeekOrigin.Current);

                        BaseLogPacket baseLog = new BaseLogPacket(x, logFile.LogFileHeader.DTDatumIdo, logIdo);
                        Packets.ReadFromReader(br, baseLog);

                        // Example: header time 08:00:00. A type 10 record with SecOffset 20 gets
                        // 08:00:20 and raises logIdo to 20, so a later record with SecOffset 3
                        // gets 08:00:23.
                        if (x == 10)
                        {
                            logIdo += baseLog.SecOffset;
                        }

                        baseLogs[i] = baseLog;
                    }
                }
                // Assigned only after every record has been parsed, so a failure leaves the
                // earlier BaseLogArray in place.
                logFile.BaseLogArray = baseLogs;
            }
            catch (Exception e)
            {
                // Error code 5 is stored on the file before the throw, so a caller that catches
                // LogException can also read it from Serult.
                logFile.Serult = 5;
                throw new LogException(5, e.ToString());
            }

        }

        public int GetSize()
        {
            int baseLogSize = 0;
            foreach (BaseLogPacket log in BaseLogArray)
            {
                baseLogSize += log.GetSize();
            }
            return LogFileHeaderWithFileId.Size + LogFileWithFileId.Size + baseLogSize;
        }

        /// <summary>
        /// Before unpacking, BaseLogArray is empty, so FromBytes on a new instance needs at least
        /// 18 + 2 = 20 bytes.
        /// </summary>
        public int GetSizeFromBytes()
        {
            int baseLogSize = 0;
            foreach(BaseLogPacket log in BaseLogArray)
            {
                baseLogSize += log.GetSize();
            }
            return LogFileHeaderWithFileId.Size + LogFileWithFileId.Size + baseLogSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(this.LogFileHeader.ToBytes());
                bw.Write(this.CRC);
                foreach (BaseLogPacket log in BaseLogArray)
                {
                    bw.Write(log.ToBytes());
                }
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                //log fájl header
                Packets.ReadFromReader(br, _logFileHeader);

                // CRC
                Packets.ReadFromReader(br, ref _crc);

                // másolat a napló fájl adatból
                RekordData = new byte[LogFileHeader.LogFileLength];
                // The record area starts right after the header and checksum, at offset 20;
                // Buffer.BlockCopy throws ArgumentException when data is shorter than 20 +
                // LogFileLength.
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + Size, RekordData, 0, (int)LogFileHeader.LogFileLength);

                // A mismatch ends parsing with Serult set to 2 and no exception, so callers must
                // check Serult before unpacking the records.
                if (!this._checkDataCRC())
                    return;
            }
        }

        /// <summary>
        /// Two-byte checksum over the header's Adat bytes and then RekordData: the first byte is a
        /// wrapping sum starting at 0xc2, the second an XOR starting at 0xb3. Example: a single
        /// byte 0x01 gives 0xc3 and 0xb2.
        /// </summary>
        private bool _checkDataCRC()
        {
            byte crc1 = 0xc2;
            byte crc2 = 0xb3;
            for (int i = 0; i < LogFileHeader.Adat.Length; i++)
            {
                crc1 += LogFileHeader.Adat[i];
                crc2 ^= LogFileHeader.Adat[i];
            }
            for (int i = 0; i < RekordData.Length; i++)
            {
                crc1 += RekordData[i];
                crc2 ^= RekordData[i];
            }
            if (CRC[0] != crc1 || CRC[1] != crc2)
            {
                Serult = 2;
                return false;
            }
            return true;
        }

    }//class
}
