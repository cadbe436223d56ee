/*
 * Holds a reader log file: a header, a two-byte checksum and a record area that is split into
 * BaseLogPacket entries. FromBytes fills the header, checksum and raw RekordData, then verifies
 * the checksum and marks Serult on a mismatch. FileAdatKibontasWithFileId must be called
 * afterwards to parse RekordData into BaseLogArray, using the header's entry count and base time.
 * ToBytes writes the header, checksum and entries in that order.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using System.Windows;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class LogFileWithFileId : IPacket
    {
        public const int Size = 2;

        private LogFileHeaderWithFileId _logFileHeader;
        private byte[] _crc;
        private byte[] _rekordData;
        private BaseLogPacket[] _baseLogArray;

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
        /// <summary>
        /// Status code: 0 after construction, 2 after a checksum mismatch in FromBytes, and 5 after
        /// a parse failure in FileAdatKibontasWithFileId.
        /// </summary>
        public byte Serult { get; set; }
        public UInt32 RekordId { get; set; }
        public string GetAdatString()
        {
            return TalsaTix.Communications.Packets.GetHexStringFromByteArray(Adat);
        }

        public static void FileAdatKibontasWithFileId(LogFileWithFileId logFile)
        {
            try
            {                
                // Exactly LogFileCount entries are read. If RekordData runs out first, ReadByte
                // throws and the catch below is taken.
                BaseLogPacket[] bPs = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];
                using (MemoryStream m = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader r = new BinaryReader(m);
                    int secOffsetExt = 0;
                    for (int i = 0; i < bPs.Length; i++)
                    {
                        // The type byte is peeked and the stream moved back. The constructor needs
                        // the type to choose the body class, while the entry's own read consumes
                        // the type byte again.
                        byte type = r.ReadByte();
                        r.BaseStream.Seek(-1, SeekOrigin.Current);
                        BaseLogPacket blp = new BaseLogPacket(type, logFile.LogFileHeader.DTDatumIdo, secOffsetExt);
                        Packets.ReadFromReader(r, blp);
                        // A type 10 entry adds its SecOffset to the extension used by every later
                        // entry, while it was itself built with the previous value. Example: a
                        // type 10 entry with offset 200, then an entry with offset 5, dates the
                        // second one 205 seconds after the header time.
                        if(type == 10)
                        {
                            secOffsetExt += blp.SecOffset;
                        }
                        bPs[i] = blp;                        
                    }
                }
                // Assigned only after every entry parses, so a failure leaves the previous
                // BaseLogArray in place.
                logFile.BaseLogArray = bPs;
            }
            catch (Exception ex)
            {
                // Any exception marks the file with code 5 and is rethrown as a LogException
                // carrying the same code and the exception text.
                logFile.Serult = 5;
                throw new LogException((byte)5, ex.ToString());
                
            }
        }

        public int GetSize()
        {
            int size = 0;
            foreach (var p in BaseLogArray)
            {
                size += p.GetSize();
            }

            // The extra 2 is the checksum.
            return size + LogFileHeaderWithFileId.Size + 2;
        }

        public int GetSizeFromBytes()
        {
            int size = 0;
            foreach (var p in BaseLogArray)
            {
                size += p.GetSize();
            }

            return size + LogFileHeaderWithFileId.Size + 2;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);
                w.Write(LogFileHeader.ToBytes());
                w.Write(CRC);
                foreach (BaseLogPacket p in BaseLogArray)
                {
                    w.Write(p.ToBytes());
                }

                w.Flush();
                return m.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {

            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");

            // While BaseLogArray is still empty, as after construction, the minimum is the header
            // size plus the two checksum bytes.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream m = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(m);
                Packets.ReadFromReader(r, LogFileHeader);
                Packets.ReadFromReader(r, ref _crc);

                RekordData = new byte[LogFileHeader.LogFileLength];
                // The record area starts after the header and checksum and is LogFileLength bytes
                // long. If data is shorter, BlockCopy throws.
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0, LogFileHeader.LogFileLength);
                if (!_checkDataCRC())
                    return;
            }

        }

        /// <summary>
        /// The high byte is a running sum that wraps at 256, and the low byte is a running XOR.
        /// Both start from fixed seeds and run over the header's Adat and then RekordData. Example:
        /// with only the bytes 0x01 and 0x02 in all, high is 0xC2+1+2 = 0xC5 and low is
        /// 0xB3^0x01^0x02 = 0xB0. These must equal CRC[0] and CRC[1].
        /// </summary>
        private bool _checkDataCRC()
        {
            byte crcHigh = 0xC2;
            byte crcLow = 0xB3;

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
            if ((CRC[0] != crcHigh) || (CRC[1] != crcLow))
            {                
                Serult = 2;
                return false;
            }
            return true;
        }


    }
}
