/*
 * Reads a log block whose header also carries a FileIndex: a fixed 25-byte
 * LogFileHeaderWithFileId, a 2-byte check value, then LogFileLength bytes of record data, with the
 * raw input kept in Adat. Serult becomes 1 when the header's WriteIndex is 0xFFFF, which ends
 * parsing right after the header, and 2 when the computed check bytes differ from CRC. FromBytes
 * copies the record bytes into RekordData but leaves BaseLogArray untouched, whereas ToBytes emits
 * the header, the CRC and each BaseLogArray entry.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.ZonaVezerlo;

namespace TalsaTix.Devices.ZonaVezerlo
{
   public class LogFileWithFileId:IPacket
    {
        public const int Size = 2;
        /// <summary>
        /// Log file fejléc.
        /// </summary>
        LogFileHeaderWithFileId _logFileHeader;

        byte[] _crc;

        byte[] _rekordData;

        BaseLogPacket[] _baseLogArray;

        public byte[] Adat;

        public LogFileWithFileId()
        {
            _logFileHeader = new LogFileHeaderWithFileId();
            _baseLogArray = new  BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            Serult = 0;
            Adat = new byte[0];

        }

        /// <summary>
        /// Log file fejléc.
        /// </summary>
        public LogFileHeaderWithFileId LogFileHeader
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
        /// Serult starts at 0 in the constructor; FromBytes can only change it to 1 or 2.
        /// </summary>
        public byte Serult { get; set; }

        public uint RekordId { get; set; }
        
        public string GetAdatString()
        {
            return TalsaTix.Communications.Packets.GetHexStringFromByteArray(Adat);
        }

        /// <summary>
        /// The size is 2 CRC bytes plus the 25 bytes of LogFileHeaderWithFileId.Size plus the size
        /// of each entry, which gives 27 for an empty array.
        /// </summary>
        public int GetSize()
        {
            int sum = 0;
            foreach (BaseLogPacket log in BaseLogArray)
            {
                sum += log.GetSize();
            }

            return 2 + 25 + sum;
        }

        public int GetSizeFromBytes()
        {
            int sum = 0;
            foreach (BaseLogPacket log in BaseLogArray)
            {
                sum += log.GetSize();
            }


            return 2 + 25 + sum;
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

            // Because the minimum length is taken from the current BaseLogArray, a freshly built
            // object accepts data of 27 bytes or more.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br,LogFileHeader);

                // When WriteIndex is 0xFFFF, Serult becomes 1 and nothing after the header is
                // read, so CRC and RekordData keep their earlier contents.
                if (LogFileHeader.WriteIndex == 0xFFFF)
                {
                    Serult = 1;
                    return;
                }

                Packets.ReadFromReader(br,ref _crc);

                // Record bytes begin at offset 27, after the header and the CRC, so for example a
                // LogFileLength of 100 requires at least 127 bytes of data.
                int rekordOffset = LogFileHeader.GetSize() + 2;
                if (LogFileHeader.LogFileLength > data.Length - rekordOffset)
                    throw new PacketException("A 'data' mérete túl kicsi.");

                RekordData = new byte[LogFileHeader.LogFileLength];
                Buffer.BlockCopy(data, rekordOffset, RekordData, 0, LogFileHeader.LogFileLength);

                // A failed check is visible only through Serult; the copied RekordData is kept.
                if (!_checkDataCRC())
                    return;
            }

            

        }

        /// <summary>
        /// Adds every byte of the header's Adat and then RekordData into crc1, wrapping at 256, and
        /// XORs them into crc2. For example, 0x01 followed by 0xFF yields crc1 0x00 and crc2 0xFE,
        /// which must match CRC[0] and CRC[1] respectively.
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
