/*
 * Models one log file read from the terminal: an 18-byte header, a 2-byte checksum and an entry
 * area whose length the header gives. FromBytes splits these parts, copies the entry area into
 * RekordData and checks the checksum, setting Serult on a mismatch. It does not decode entries;
 * FileAdatKibontasWithFileId must be called afterwards to turn RekordData into BaseLogPacket
 * objects using the header's count and base time. ToBytes writes the header, the checksum and the
 * decoded entries in that order.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class LogFileWithFileId : IPacket
    {
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;

        private  BaseLogPacket[] _baseLogArray;  //az adat rész változó számú BaseLogPacket-ből áll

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
        public BaseLogPacket LastStatusLog { get; set; } //Nem része a packetnek
        /// <summary>
        /// Damage code: 0 as constructed, 2 after a checksum mismatch in FromBytes, 5 after a
        /// decoding failure in FileAdatKibontasWithFileId.
        /// </summary>
        public byte Serult { get; set; }
        public UInt32 RekordId { get; set; }
        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(Adat);
        }
        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)//RekordIdvel
        {
            try
            {
                BaseLogPacket[] logArray = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];
                using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader reader = new BinaryReader(ms);
                    int secOffsetExt = 0;
                    for (int i = 0; i < logArray.Length; i++)
                    {
                        //Log típus mező lekérdezése/visszatekerése
                        byte logTipus = reader.ReadByte();
                        // Seeking back one byte lets the packet's own FromBytes read the type byte
                        // again as the first of its two base bytes.
                        reader.BaseStream.Seek(-1, SeekOrigin.Current);
                        BaseLogPacket logPacket = new BaseLogPacket(logTipus, logFile.LogFileHeader.DTDatumIdo, secOffsetExt);
                        Packets.ReadFromReader(reader, logPacket);
                        // Type 10 has no case in BaseLogPacket's switch, so its entry is only two
                        // bytes long. Its SecOffset is added to the running offset for every later
                        // entry. Example: entries 100 (offset 5), 10 (offset 200) and 100 (offset
                        // 3) over header time T get T+5, T+200 and T+203.
                        if (logTipus == 10) //időszinkron
                        {
                            secOffsetExt += logPacket.SecOffset;
                        }
                        logArray[i] = logPacket;
                    }
                }
                // Assigned only after every entry decodes; on an exception BaseLogArray keeps its
                // previous value.
                logFile.BaseLogArray = logArray;
            }
            catch (Exception ex)
            {
                logFile.Serult = 5;
                throw new LogException(5, ex.ToString());
            }
        }

        #region IPacket members
        public int GetSize()
        {
            int len = 0;
            foreach (BaseLogPacket pkt in BaseLogArray)
            {
                len += pkt.GetSize();

            }
            // 18-byte header plus 2 checksum bytes plus each decoded entry. While no entries are
            // decoded, as during FromBytes, this is 20.
            return LogFileHeaderWithFileId.Size + 2 + len;//CRC 
        }
        public int GetSizeFromBytes()
        {
            int len = 0;
            foreach (BaseLogPacket pkt in BaseLogArray)
            {
                len += pkt.GetSize();

            }
            return LogFileHeaderWithFileId.Size + 2 + len;//CRC 
        }

        public byte[] ToBytes()//Mindig csak a logfájlt küldi vissza
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(LogFileHeader.ToBytes());
                writer.Write(CRC);
                foreach (BaseLogPacket pkt in BaseLogArray)
                {
                    writer.Write(pkt.ToBytes());
                }
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;
                //a 18 byte-nyi fejlécet leszedve lesz egy 2 byte-os CRC, és a többi rekord, ami lemásolható
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, LogFileHeader);
                Packets.ReadFromReader(reader, ref _crc);
                // Beyond the 20-byte prefix the array must hold LogFileLength entry bytes; any
                // extra trailing bytes are ignored.
                if (data.Length - (LogFileHeader.GetSize() + 2) < LogFileHeader.LogFileLength)
                    throw new PacketException("A 'data' mérete túl kicsi.");
                RekordData = new byte[LogFileHeader.LogFileLength];
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0, (int)LogFileHeader.LogFileLength);
                // On a mismatch RekordData is still kept, and callers see the failure only through
                // Serult.
                if (!_checkDataCRC())
                    return;
            }
        }
        #endregion
        /// <summary>
        /// Computes two one-byte checks over the header's Adat and then RekordData. The first sums
        /// with byte wraparound starting from 194; the second XORs starting from 179. Example: the
        /// bytes 0x10 and 0x20 alone give 242 and 131, and 194 + 100 wraps to 38. CRC[0] must equal
        /// the sum and CRC[1] the XOR.
        /// </summary>
        private bool _checkDataCRC()
        {
            //az eleje a sima értékadás miatt van
            byte crcHigh = (byte)194;
            byte crcLow = (byte)179;

            for (int i = 0; i < LogFileHeader.Adat.Length; i++)
            {
                crcHigh += LogFileHeader.Adat[i];
                crcLow ^= LogFileHeader.Adat[i];
            }

            for (int i = 0; i < RekordData.Length; i++)
            {
                crcHigh += RekordData[i];
                crcLow ^= RekordData[i];
            }
            if (CRC[0] != crcHigh || CRC[1] != crcLow)
            {
                Serult = 2;
                return false;
            }
            return true;
        }
    }
}
