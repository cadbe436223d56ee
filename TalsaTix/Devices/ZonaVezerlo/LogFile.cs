/*
 * Reads a log block made of a fixed 21-byte LogFileHeader, a 2-byte check value and LogFileLength
 * bytes of record data, keeping the raw input in Adat. Serult reports the outcome. It is set to 1
 * when the header's WriteIndex is 0xFFFF, and parsing then stops after the header. It is set to 2
 * when the check value does not match. FromBytes fills RekordData but not BaseLogArray, while
 * ToBytes writes the header, the CRC and the BaseLogArray entries.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.ZonaVezerlo;

namespace TalsaTix.Devices.ZonaVezerlo
{
   public class LogFile:IPacket
    {
        public const int Size = 2;
        /// <summary>
        /// Log file fejléc.
        /// </summary>
        LogFileHeader _logFileHeader;

        byte[] _crc;

        byte[] _rekordData;

        BaseLogPacket[] _baseLogArray;

        public byte[] Adat;

        public LogFile()
        {
            _logFileHeader = new LogFileHeader();
            _baseLogArray = new  BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            Serult = 0;
            Adat = new byte[0];

        }

        /// <summary>
        /// Log file fejléc.
        /// </summary>
        public LogFileHeader LogFileHeader
        {
            get { return _logFileHeader; }
            set { _logFileHeader = value; }
        }

        /// <summary>
        /// Ellenőrző összeg.
        /// </summary>
        public byte[] CRC
        {
            get { return _crc; }
            set { _crc = value; }
        }

        /// <summary>
        /// Fájl adatrésze, csomagok.
        /// </summary>
        public byte[] RekordData
        {
            get { return _rekordData; }
            set { _rekordData = value;}
        }

        public BaseLogPacket[] BaseLogArray
        {
            get { return _baseLogArray; }
            set { _baseLogArray = value; }
        }

        public BaseLogPacket LastStatusLog { get; set; }

        /// <summary>
        /// Serult is 0 from the constructor; FromBytes only ever sets it to 1 or 2 and never resets
        /// it.
        /// </summary>
        public byte Serult { get; set; }

        public uint Sorszam { get; set; }

        public uint RekordId { get; set; }
        
        public string GetAdatString()
        {
            return TalsaTix.Communications.Packets.GetHexStringFromByteArray(Adat);
        }

        /// <summary>
        /// The size is 2 CRC bytes plus the 21 bytes of LogFileHeader.Size plus the size of each
        /// entry, so an empty array gives 23.
        /// </summary>
        public int GetSize()
        {
            int sum = 0;
            foreach (BaseLogPacket log in BaseLogArray)
            {
                sum += log.GetSize();
            }

            return 2 + 21 + sum;
        }

        public int GetSizeFromBytes()
        {
            int sum = 0;
            foreach (BaseLogPacket log in BaseLogArray)
            {
                sum += log.GetSize();
            }


            return 2 + 21 + sum;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(LogFileHeader.ToBytes());
               
                bw.Write(CRC);
                foreach(BaseLogPacket log in BaseLogArray)
                {
                    bw.Write(log.ToBytes());
                }

             
                bw.Flush();

                return ms.GetBuffer();
            }

        }

        /// <summary>
        /// Bejövő byte adat feldolgozása
        /// </summary>
        /// <param name="data">Bejövő byte vektor. Nem lehet null és beteltt feltételezi a teljes csomagot.</param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // The minimum length depends on the current BaseLogArray, so with the default empty
            // array the data must hold at least 23 bytes.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br,LogFileHeader);

                // A WriteIndex of 0xFFFF makes Serult 1, and CRC and RekordData keep their
                // previous values.
                if (LogFileHeader.WriteIndex == 0xFFFF)
                {
                    Serult = 1;
                    return;
                }

                Packets.ReadFromReader(br,ref _crc);

                // Record data starts after the header and the 2 CRC bytes, at offset 23, so a
                // LogFileLength of 100 needs data of at least 123 bytes.
                int rekordOffset = LogFileHeader.GetSize() + 2;
                if (LogFileHeader.LogFileLength > data.Length - rekordOffset)
                    throw new PacketException("A 'data' mérete túl kicsi.");

                RekordData = new byte[LogFileHeader.LogFileLength];
                Buffer.BlockCopy(data, rekordOffset, RekordData, 0, LogFileHeader.LogFileLength);

                // The check result only sets Serult; RekordData stays filled even when the check
                // fails.
                if (!_checkDataCRC())
                    return;
            }

            

        }

        /// <summary>
        /// Computes two check bytes over the header's Adat and then RekordData: crc1 is the byte
        /// sum wrapping at 256 and crc2 is the XOR. For the bytes 0x01 and 0xFF, crc1 is 0x00 and
        /// crc2 is 0xFE, and these must equal CRC[0] and CRC[1].
        /// </summary>
        bool _checkDataCRC()
        {
            byte crc1 = 0;
            byte crc2 = 0;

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

          
            if ((CRC[0] != crc1) || (CRC[1] != crc2))
            {
                Serult = 2;
                return false;
            }
            else
                return true;
        }

    }

}
