/*
 * Holds the fixed 18-byte header of a log file transfer: two indexes, a start time, the number of
 * log records, the byte length of the record data and the device software version. FromBytes reads
 * the fields in that order and converts the start time into DTDatumIdo, which the record unpacking
 * in LogFileWithFileId uses as the base date for every record.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Infopult
{
    public class LogFileHeaderWithFileId : IPacket
    {
        #region Publikus konstansok
        /// <summary>Méret</summary>
        public const int Size = 18;
        #endregion

        #region Privát tagváltozók
        private uint _fileIndex;
        private uint _readFileIndex;
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        private ushort _logFileLength;
        private byte _szoftverVerzio;
        private DateTime _dtDatumIdo;
        #endregion

        #region Public konstruktorok

        public LogFileHeaderWithFileId()
        {
            // Stays at DateTime.MinValue until a header is read.
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _fileIndex = 0;
            _readFileIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            // Stays empty until FromBytes stores the received bytes; the file checksum runs over
            // this array, so before a header is read it adds nothing.
            Adat = new byte[0];
        }

        #endregion

        #region Property-k

        /// <summary>
        /// A log megnyitásakor kapott sorszám
        /// </summary>
        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        /// <summary>
        /// A log olvasása közben generált sorszám
        /// </summary>
        public uint ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }


        /// <summary>
        /// DateTime ahonnet a fájlt olvassuk kezdve
        /// </summary>
        public MicroDateTime DateTime
        {
            get { return _dateTime; }
            set{ _dateTime = value;}
        }

        /// <summary>
        /// Másolásra talált logok száma
        /// </summary>
        public byte LogFileCount
        {
            get { return _logFileCount; }
            set { _logFileCount = value; }
        }

        /// <summary>
        /// Eddig másolt log elemek éppen aktuális mérete byte-okban
        /// </summary>
        public ushort LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }

        public byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }

        #endregion

        #region Publikus metódusok és property-k

        public byte[] Adat { get; private set; }

        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo;}
            set { _dtDatumIdo = value; }
        }
        #endregion // Publikus metódusok és property-k

        #region IPacket interfész tagjai


        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Layout, little-endian: FileIndex 4 bytes, ReadFileIndex 4, the time 6 (the rest
                // of the 18), LogFileCount 1, LogFileLength 2 and SzoftverVerzio 1.
                bw.Write(FileIndex);
                bw.Write(ReadFileIndex);
                bw.Write(DateTime.ToBytes());
                // LogFileCount is one byte, so a file can announce at most 255 records.
                bw.Write(LogFileCount);
                bw.Write(LogFileLength);
                bw.Write(SzoftverVerzio);
                bw.Flush();

                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Fewer than 18 bytes throws PacketException; the full array, extra bytes included, is
            // kept in Adat.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _fileIndex);
                Packets.ReadFromReader(br, ref _readFileIndex);
                Packets.ReadFromReader(br, DateTime);
                Packets.ReadFromReader(br, ref _logFileCount);
                // LogFileLength tells LogFileWithFileId how many record bytes follow the header
                // and the checksum.
                Packets.ReadFromReader(br, ref _logFileLength);
                Packets.ReadFromReader(br, ref _szoftverVerzio);

                // Derived only after the time has been read; LogFileWithFileId passes it to each
                // record as the base date.
                DTDatumIdo = DateTime.ToDateTime();
            }

            return;
        }

        #endregion
    } // class
}
