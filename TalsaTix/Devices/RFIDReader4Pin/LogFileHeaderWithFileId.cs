/*
 * Converts a log file header between its properties and a little-endian byte layout. ToBytes
 * writes FileIndex, ReadFileIndex, the MicroDateTime bytes, LogFileCount, LogFileLength and
 * SzoftverVerzio in that order. FromBytes reads them back in the same order and keeps the raw
 * input in Adat. It then sets DTDatumIdo from the parsed time, or from the local clock if
 * IsSzerverDatumIdo was set beforehand.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class LogFileHeaderWithFileId : IPacket
    {
        /// <summary>
        /// 4 + 4 + 6 for the time (MicroDateTime.SIZE) + 1 + 2 + 1 = 18 bytes.
        /// </summary>
        public const int Size = 18;

        private UInt32 _fileIndex;
        private UInt32 _readFileIndex;
        private MicroDateTime _dateTime;
        private byte _logFileCount;
        private UInt16 _logFileLength;
        private byte _szoftverVerzio;
        private DateTime _dtDatumIdo;

        public LogFileHeaderWithFileId()
        {
            // Inside this class the property named DateTime hides the System.DateTime type. For
            // that reason the type is written with its namespace here and in FromBytes.
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _fileIndex = 0;
            _readFileIndex = 0;            
            _logFileCount = 0;
            _logFileLength = 0;
            // Adat is an empty array, not null, until FromBytes replaces it with the parsed input.
            Adat = new byte[0];
        }
        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }
        public UInt32 ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }

        public MicroDateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }
        public byte LogFileCount
        {
            get { return _logFileCount; }
            set { _logFileCount = value; }
        }
        public UInt16 LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }
        public byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }
        /// <summary>
        /// A bytokból lett kiolvasva
        /// </summary>
        public byte[] Adat { get; private set; }

        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        public bool IsSzerverDatumIdo { get; set; }

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// The fixed-width fields add up to 12 bytes, and the rest comes from
        /// MicroDateTime.ToBytes. Size is used only as the stream's starting capacity, and the
        /// array returned is the stream's own buffer.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);

                w.Write(FileIndex);
                w.Write(ReadFileIndex);
                w.Write(DateTime.ToBytes());
                w.Write(LogFileCount);
                w.Write(LogFileLength);
                w.Write(SzoftverVerzio);

                w.Flush();
                return m.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");

            // Only a minimum length is enforced. A longer array is accepted, its extra bytes are
            // not read, and the whole array is still kept in Adat.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream m = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(m);
                Packets.ReadFromReader(r, ref _fileIndex);
                Packets.ReadFromReader(r, ref _readFileIndex);
                Packets.ReadFromReader(r, _dateTime);
                Packets.ReadFromReader(r, ref _logFileCount);
                Packets.ReadFromReader(r, ref _logFileLength);
                Packets.ReadFromReader(r, ref _szoftverVerzio);

                // DTDatumIdo takes the device time exactly as ToDateTime returns it, with no
                // time-zone conversion here.
                DTDatumIdo = DateTime.ToDateTime();
                // When set before parsing, this replaces the device's clock with the local server
                // time. Every record time is then based on arrival time.
                if (IsSzerverDatumIdo)
                {
                    DTDatumIdo = System.DateTime.Now;
                    DateTime = new MicroDateTime(DTDatumIdo);
                }
            }
        }
    }
}
