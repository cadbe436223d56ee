/*
 * Parses and writes the fixed 25-byte header of a stored log file: write and read indexes, file
 * and record indexes, a timestamp, the count and length of the log data, and a structure
 * identifier. FromBytes keeps the raw input in Adat and converts the timestamp into DTDatumIdo.
 * LogFileWithFileId reads this header first, checks WriteIndex for a stop marker, uses
 * LogFileLength to cut out the record data, and sums Adat into its checksum.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    public class LogFileHeaderWithFileId : IPacket
    {
        /// <summary>
        /// The fixed-width fields take 2+2+4+4+1+2+4 = 19 bytes; the remaining 6 of the 25 are left
        /// for the MicroDateTime.
        /// </summary>
        public const Int32 Size = 25;
        
        private UInt16 _writeIndex;
        private UInt16 _readIndex;

        private UInt32 _fileIndex;
        private UInt32 _recordIndex;

        /// <summary>
        /// FromBytes fills this instance in place, so it must be non-null before parsing; the
        /// constructor provides one.
        /// </summary>
        private MicroDateTime _dateTime;

        private Byte _logFileCount;                     // 1 byte
        private UInt16 _logFileLength;                  // 2 byte
        private UInt32 _structureId;                    // 4 byte
        private DateTime _dtDatumIdo;

        /// <summary>
        /// StructureId is not assigned here and keeps the UInt32 default of 0. DTDatumIdo keeps
        /// DateTime's default value until FromBytes runs.
        /// </summary>
        public LogFileHeaderWithFileId()
        {
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _writeIndex = 0;
            _readIndex = 0;
            _fileIndex = 0;
            _recordIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;

            // Adat starts as an empty array, so a checksum loop over it adds nothing before any
            // parse.
            Adat = new byte[]{};
        }

        #region Properties

        public UInt16 WriteIndex
        {
            get
            {
                return _writeIndex;
            }
            set
            {
                _writeIndex = value;
            }
        }

        public UInt16 ReadIndex
        {
            get
            {
                return _readIndex;
            }
            set
            {
                _readIndex = value;
            }
        }

        public UInt32 FileIndex
        {
            get
            {
                return _fileIndex;
            }
            set
            {
                _fileIndex = value;
            }
        }

        public UInt32 RecordIndex
        {
            get
            {
                return _recordIndex;
            }
            set
            {
                _recordIndex = value;
            }
        }

        public MicroDateTime DateTime
        {
            get
            {
                return _dateTime;
            }
            set
            {
                _dateTime = value;
            }
        }


        public Byte LogFileCount
        {
            get
            {
                return _logFileCount;
            }
            set
            {
                _logFileCount = value;
            }
        }

        /// <summary>
        /// This is the number of record bytes that LogFileWithFileId copies after the header and
        /// CRC; a value of 0 gives an empty RekordData.
        /// </summary>
        public UInt16 LogFileLength
        {
            get
            {
                return _logFileLength;
            }
            set
            {
                _logFileLength = value;
            }
        }

        public UInt32 StructureId
        {
            get
            {
                return _structureId;
            }
            set
            {
                _structureId = value;
            }
        }

        public Byte[] Adat { get; private set; }

        public System.DateTime DTDatumIdo
        {
            get
            {
                return _dtDatumIdo;
            }
            set
            {
                _dtDatumIdo = value;
            }
        }

        #endregion

        #region IPacket Members

        public System.Int32 GetSize()
        {
            return Size;
        }

        public System.Int32 GetSizeFromBytes()
        {
            return Size;
        }

        public System.Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                // The write order here must match the read order in FromBytes; BinaryWriter writes
                // the integers little-endian.
                bw.Write(this.WriteIndex);
                bw.Write(this.ReadIndex);

                bw.Write(this.FileIndex);
                bw.Write(this.RecordIndex);

                bw.Write(this.DateTime.ToBytes());

                bw.Write(this.LogFileCount);
                bw.Write(this.LogFileLength);
                bw.Write(this.StructureId);

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(System.Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat holds the array exactly as passed in, including any bytes beyond the 25 read
            // here.
            this.Adat = data;

            using (
                MemoryStream msData = new MemoryStream(data
                )
            )
            {
                BinaryReader br = new BinaryReader(msData);

                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _readIndex);

                Packets.ReadFromReader(br, ref _fileIndex);
                Packets.ReadFromReader(br, ref _recordIndex);

                Packets.ReadFromReader(br, this._dateTime);

                Packets.ReadFromReader(br, ref _logFileCount);
                Packets.ReadFromReader(br, ref _logFileLength);
                Packets.ReadFromReader(br, ref _structureId);

                // DTDatumIdo is computed after the timestamp is read, so after a successful parse
                // it mirrors the parsed MicroDateTime.
                this.DTDatumIdo = this.DateTime.ToDateTime();
            }
        }

        #endregion
    }
}
