using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Fixed 18-byte log file header: two uint indexes, the packed time, record count, payload
    /// length and software version.
    /// </summary>
    public class LogFileHeaderWithFileId : IPacket
    {
        /// <summary>
        /// Base méret
        /// </summary>
        public const int Size = 18;

        private uint _fileIndex;
        private uint _readFileIndex;
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        private ushort _logFileLength;
        private byte _szoftverVerzio;

        /// <summary>
        /// DateTime értéke
        /// </summary>
        private DateTime _dtDatumIdo;

        /// <summary>
        /// Létrehoz egy példányt.
        /// </summary>
        public LogFileHeaderWithFileId()
        {
            // Starts at the minimum date so an unparsed header has a defined time.
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            this._fileIndex = 0;
            this._readFileIndex = 0;
            this._logFileCount = 0;
            this._logFileLength = 0;
            Adat = new byte[0];
        }

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        public uint ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }

        public MicroDateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }

        /// <summary>
        /// Log fájlban található logok száma
        /// </summary>
        public byte LogFileCount
        {
            get { return _logFileCount; }
            set { _logFileCount = value; }
        }

        /// <summary>
        /// Log fájl hossza byteban
        /// </summary>
        public ushort LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }

        /// <summary>
        /// A napló fájl írásából származó szoftver verzió.
        /// </summary>
        public byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }

        /// <summary>
        /// Holds the exact bytes received, which the file checksum is computed over; it stays empty
        /// until FromBytes runs.
        /// </summary>
        public byte[] Adat { get; private set; }

        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        /// <summary>
        /// Visszatér a csomag méretével.
        /// </summary>
        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Becsüli a csomag méretét, az adatokból.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// Visszatér a csomagnak megfelelő byte tömbbel.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ret = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ret);

                writer.Write(FileIndex);
                writer.Write(ReadFileIndex);
                // The time's byte form must fill the 18 bytes left after 4 + 4 + 1 + 2 + 1 bytes
                // of other fields for the layout to hold.
                writer.Write(DateTime.ToBytes());
                writer.Write(LogFileCount);
                writer.Write(LogFileLength);
                writer.Write(SzoftverVerzio);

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
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _fileIndex);
                Packets.ReadFromReader(reader, ref _readFileIndex);
                // The time object is filled in place, so it must be a non-null instance, which the
                // constructor ensures.
                Packets.ReadFromReader(reader, _dateTime);
                Packets.ReadFromReader(reader, ref _logFileCount);
                Packets.ReadFromReader(reader, ref _logFileLength);
                Packets.ReadFromReader(reader, ref _szoftverVerzio);

                // The device time is taken as UTC and converted to local time; the MicroDateTime
                // keeps the value read.
                DTDatumIdo = DateTime.ToDateTime().ToLocalTime();
            }
        }
    }
}
