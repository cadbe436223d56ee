/*
 * Models a whole log file block: the 18-byte header, a 2-byte checksum, then LogFileLength bytes
 * of record data. FromBytes reads the header and checksum, copies the record slice into RekordData
 * and checks the checksum, setting Serult to 2 if it does not match. FileAdatKibontasWithFileId is
 * a separate step run after FromBytes. It splits RekordData into LogFileCount BaseLogPacket
 * records; on any failure it sets Serult to 5 and throws LogException. ToBytes rebuilds the block
 * from the header, the stored CRC and each record's own bytes, not from RekordData.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    public class LogFileWithFileId : IPacket
    {
        /// <summary>
        /// 2 is the length of the checksum field.
        /// </summary>
        public const int Size = 2;
        private LogFileHeaderWithFileId _logFileHeader;     // 18
        private byte[] _crc;                                // 2        LogFileHeader+RekordData-ból kell számolni

        private byte[] _rekordData;                         // Ezek a log –ban tárolt byte[]  tömb ebben.
        private BaseLogPacket[] _baseLogArray;
        
        /// <summary>
        /// The raw input given to FromBytes; GetAdatString returns it as hex.
        /// </summary>
        public byte[] Adat;

        public LogFileWithFileId()
        {
            _logFileHeader = new LogFileHeaderWithFileId();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            // 0 means no problem was found; this file sets 2 for a checksum mismatch and 5 for a
            // failed split.
            Serult = 0;
            Adat = new byte[0];
        }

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

        public BaseLogPacket[] BaseLogArray
        {
            get { return _baseLogArray; }
            set { _baseLogArray = value; }
        }

        /// <summary>
        /// Utolsó státusz log bejegyzés
        /// </summary>
        public BaseLogPacket LastStatusLog { get; set; }

        public byte Serult { get; set; }

        /// <summary>
        /// Az adatbázisból származó azonosító
        /// </summary>
        public uint RekordId { get; set; }

        #endregion

        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(Adat);
        }

        /// <summary>
        /// Ez a , rekordData mezőjében lévő BaseLogPacket-okból összetevődő tömbot osztja szét log esemény logEsemeny[]
        /// </summary>
        /// <param name="logFile"></param>
        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)
        {

            try
            {
                // The record count comes from the header, not from the data length. If the data
                // runs out early, the reads throw and the catch below handles it.
                BaseLogPacket[] arr = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];

                using (var msIn = new MemoryStream(logFile.RekordData))
                {
                    var brIn = new BinaryReader(msIn);
                    //UTC secOffset írt index
                    int usec = 0;
                    for (var i = 0; i < arr.Length; i++)
                    {
                        // Peeks at the type byte and steps back one byte, so the record's own
                        // FromBytes reads the type byte again as part of its header.
                        var t = brIn.ReadByte();
                        brIn.BaseStream.Seek(-1L, SeekOrigin.Current);
                        // Each record gets the header time plus the running usec; FromBytes then
                        // adds the record's own SecOffset.
                        BaseLogPacket p = new BaseLogPacket(t, logFile.LogFileHeader.DTDatumIdo, usec);
                        Packets.ReadFromReader(brIn, p);
                        // ha time set akkor a secOffset átrakódik, kiszámoljuk az UTC-t és a további sec -okat okositjuk.
                        if (t == 10)  // 10 -> idő beáliít , jeigyzés az UTC csp secOffset
                        {
                            // Worked example: records (type 5, offset 3), (type 10, offset 20),
                            // (type 0x66, offset 4) get times base+3, base+20 and base+24, because
                            // usec becomes 20 only after the type 10 record.
                            usec += p.SecOffset;
                        }
                        arr[i] = p;

                    }
                }
                logFile.BaseLogArray = arr;
            }
            catch (Exception ex)
            {
                // Marks the file before rethrowing, so a caller that catches LogException can
                // still read Serult.
                logFile.Serult = 5;  //Különben hülyeséget csinál, mert kibontás miatt van ez
                throw new LogException(5, ex.ToString());
            }
        }

        /// <summary>
        /// Visszaadja, hogy mennyi méretű adatot foglal le a csomag.
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            // The total is built from BaseLogArray, so it is 18 + 2 = 20 until the records have
            // been split.
            int length = 0;
            foreach (var logEsemeny in BaseLogArray)
            {
                length += logEsemeny.GetSize();
            }
            return LogFileHeader.GetSize() + 2 + length;
        }

        /// <summary>
        /// Visszaadja, hogy mennyi méretű rajta a priori.
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            int length = 0;
            foreach (var logEsemeny in BaseLogArray)
            {
                length += logEsemeny.GetSize();
            }
            // Same total as GetSize with the header fixed at 18. On a fresh object with no
            // records, FromBytes therefore needs at least 20 bytes.
            return 20 + length;
        }
        /// <summary>
        /// Visszaadja a csomag byte[] tartalmát.
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            using (var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                brOut.Write(LogFileHeader.ToBytes());
                // Writes the stored CRC as it is; it is not recalculated from the current
                // contents.
                brOut.Write(CRC);
                foreach (var logEsemeny in BaseLogArray)
                {
                    brOut.Write(logEsemeny.ToBytes());
                }
                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;

            using (var msIn = new MemoryStream(data))
            {
                var brIn = new BinaryReader(msIn);

                Packets.ReadFromReader(brIn, LogFileHeader);
                Packets.ReadFromReader(brIn, ref _crc);
                RekordData = new byte[LogFileHeader.LogFileLength];
                // The record data starts right after the 18 + 2 header and checksum bytes.
                // BlockCopy throws if data is shorter than 20 + LogFileLength.
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0, LogFileHeader.LogFileLength);

                // A mismatch only sets Serult to 2. RekordData is still filled, and no exception
                // is thrown.
                if (!_checkDataCRC()) { return; };
                
            }

        }
        private bool _checkDataCRC()
        {
            // Two one-byte checks: a running sum and a running XOR, each starting from a fixed
            // seed and wrapping at 256. For example, one data byte 0x10 gives a sum of 0xD2 and an
            // XOR of 0xA3.
            byte testCRC1 = 0xC2;
            byte testCRC2 = 0xB3;

            // Includes every byte of LogFileHeader.Adat, meaning whatever array the header's
            // FromBytes received.
            for (var i = 0; i < LogFileHeader.Adat.Length; i++)
            {
                testCRC1 += LogFileHeader.Adat[i];
                testCRC2 ^= LogFileHeader.Adat[i];
            }

            for (var i = 0; i < RekordData.Length; i++)
            {
                testCRC1 += RekordData[i];
                testCRC2 ^= RekordData[i];
            }

            if (CRC[0] != testCRC1 || CRC[1] != testCRC2)
            {
                Serult = 2; // CRC hibás.
                return false;
            }

            return true;
        }
    }
}
