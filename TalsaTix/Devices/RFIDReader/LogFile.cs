using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Log állomány.
    /// </summary>
    public class LogFile : IPacket
    {
        /// <summary>
        /// Size of the 2-byte CRC, not of the whole file.
        /// </summary>
        public const int Size = sizeof(ushort);

        // LogFile fejléce.
        private LogFileHeader _logFileHeader;
        // CRC.
        private byte[] _crc;
        // LogFile rekordok.
        private BaseLogPacket[] _baseLogArray;
        // A LogFile rekordok byte-os tömbje CRC ellenőrzéshez.
        private byte[] _rekordData;

        public byte[] Adat;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public LogFile()
        {
            _logFileHeader = new LogFileHeader();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[0x02];
            Serult = 0x00;
            Adat = new byte[0x00];
        }

        /// <summary>
        /// Az utoljára érkezett státusz.
        /// </summary>
        public BaseLogPacket LastStatusLog
        {
            get;
            set;
        }

        // Ellenőrzés során keletkezett hibakód:
        // 0x0 ==> Minden OK
        // 0x1 ==> logfile rekord index mutató hiba
        // 0x2 ==> CRC mismatch
        public byte Serult
        {
            get;
            set;
        }

        // A log sorszáma.
        public UInt32 Sorszam
        {
            get;
            set;
        }

        // A naplólog file rekordazonosítója.
        public UInt32 RekordId
        {
            get;
            set;
        }

        public LogFileHeader LogFileHeader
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

        public byte[] CRC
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

        public byte[] RekordData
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

        /// <summary>
        /// A bejövő adat, byte tömbként.
        /// </summary>
        /// <returns></returns>
        public string GetAdatString()
        {
            return Packets.GetHexStringFromByteArray(Adat);
        }

        /// <summary>
        /// Az objektum aktuális hossza.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSize()
        {
            int tartalmakHossza = 0;
            foreach (BaseLogPacket blp in BaseLogArray)
                tartalmakHossza += blp.GetSize();
            // E.g. 13 header bytes, 2 CRC bytes and two 9-byte records make 33 bytes.
            return LogFileHeader.Size + Size + tartalmakHossza; // Fejléc + CRC + tartalmak
        }

        public int GetSizeFromBytes()
        {
            int tartalmakHossza = 0;
            foreach (BaseLogPacket blp in BaseLogArray)
                tartalmakHossza += blp.GetSize();
            return LogFileHeader.Size + Size + tartalmakHossza; // Fejléc + CRC + tartalmak
        }

        /// <summary>
        /// Az objektum byte reprezentációja.
        /// </summary>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(this.LogFileHeader.ToBytes());
                bw.Write(_crc);
                foreach (ILog log in BaseLogArray)
                    bw.Write((log).ToBytes());
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// A byte array alapján hozzáadja az adatokat az objektumhoz.
        /// </summary>
        /// <param name="data">A byte array.</param>
        /// Akkor dobódik, ha a 'data' értéke null.
        /// <exception cref="System.ArgumentNullException"></exception>
        /// Akkor dobódik, ha a 'data' nem tartalmaz nulla megjelenítésű adatot v. ha a 'data' mérete kisebb, mint amit a 'GetSize' visszaadott.
        /// <exception cref="Quarinor.Communications.PacketException"></exception>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, LogFileHeader);
                // Ha a fejléc szerint olyan hibás logot kérdeztünk le, amely már nem létezik, akkor nem kell több byte-ot átolvasni a streamból, a FromByte-ból kilépünk.
                if (LogFileHeader.WriteIndex == 0xFFFF)
                {
                    Serult = 0x01;
                    return;
                }
                Packets.ReadFromReader(br, ref _crc);
                RekordData = new byte[LogFileHeader.LogFileLength];
                // The record area is copied directly from offset 15 (13 + 2) for the checksum; the
                // stream position is not moved, so the records are then parsed from the same
                // offset.
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + Size, RekordData, 0x00, (int)LogFileHeader.LogFileLength);

                // Records are parsed only when the checksum matches; on a mismatch BaseLogArray
                // stays as it was.
                _checkDataCRC();
                if (Serult == 0)
                {
                    BaseLogArray = new BaseLogPacket[LogFileHeader.LogFileCount];
                    for (int i = 0; i < BaseLogArray.Length; i++)
                    {
                        // The type byte is peeked and then stepped back, because BaseLogPacket
                        // reads the type again itself.
                        byte type = br.ReadByte();
                        br.BaseStream.Seek(-1, SeekOrigin.Current);
                        BaseLogPacket blp = new BaseLogPacket(type, LogFileHeader.DateTime.ToDateTime());
                        Packets.ReadFromReader(br, blp);
                        BaseLogArray[i] = blp;

                        // Only type 10 updates this; the last such record in the file wins.
                        if (type == 10)
                            LastStatusLog = blp;
                    }
                }
            }
        }

        /// <summary>
        /// Ellenőrzi, hogy a logfile tartalma megfelelő-e.
        /// </summary>
        /// <returns>Igaz, ha minden rendben volt. Hamis, ha elszállt.</returns>
        private bool _checkDataCRC()
        {
            // Two checksums over header and records: an 8-bit sum that wraps and an XOR. E.g.
            // bytes 0x80, 0x90 give sum 0x10 and XOR 0x10.
            byte calcCRC1 = 0x00;
            byte calcCRC2 = 0x00;
            for (int i = 0; i < LogFileHeader.Adat.Length; i++)
            {
                calcCRC1 += LogFileHeader.Adat[i];
                calcCRC2 ^= LogFileHeader.Adat[i];
            }
            for (int i = 0; i < RekordData.Length; i++)
            {
                calcCRC1 += RekordData[i];
                calcCRC2 ^= RekordData[i];
            }

            // CRC byte 0 must match the sum and byte 1 the XOR.
            if (CRC[0] != calcCRC1 || CRC[1] != calcCRC2)
            {
                Serult = 2;
                return false;
            }
            return true;
        }
    }
}
