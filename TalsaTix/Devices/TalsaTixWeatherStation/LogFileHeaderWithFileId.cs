    /*
     * Reads and writes the fixed 18-byte header of a weather station log file: two uint indexes, a
     * packed MicroDateTime, a one-byte record count, a ushort record area length and a one-byte
     * software version. ToBytes writes these fields in a fixed order and FromBytes reads them back
     * in that same order. FromBytes also keeps the received array in Adat and derives a local
     * DTDatumIdo from the time it read. Size is constant, so both size methods return 18 without
     * looking at any data.
     */
    using System;
    using TalsaTix.Communications;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        /// <summary>
        /// Az LOG fájl header része
        /// </summary>
        public class LogFileHeaderWithFileId : IPacket
        {
            public LogFileHeaderWithFileId()
            {
                // The time starts as a real instance rather than null, because FromBytes fills
                // _dateTime in place and cannot replace it.
                DateTime = new MicroDateTime(System.DateTime.MinValue);
                _fileIndex = 0;
                _readFileIndex = 0;
                _logFileCount = 0;
                _logFileLength = 0;
                // Adat stays an empty array until FromBytes stores the received bytes.
                Adat = new byte[0];
            }

            #region MetaData
            /// <summary>
            /// 4 (file index) + 4 (read index) + 6 (time) + 1 (count) + 2 (length) + 1 (version) =
            /// 18.
            /// </summary>
            public const int Size = 18;
            #endregion

            #region Fields
            private uint _fileIndex;

            private uint _readFileIndex;

            /// <summary>
            /// If this is set to null through the DateTime setter, ToBytes and FromBytes throw when
            /// they reach the time field.
            /// </summary>
            private MicroDateTime _dateTime;

            /// <summary>
            /// The count is a byte, so a file holds at most 255 records.
            /// </summary>
            private byte _logFileCount;

            /// <summary>
            /// The record area length is a ushort, so at most 65535 bytes.
            /// </summary>
            private ushort _logFileLength;

            /// <summary>
            /// The constructor does not set this field, so it keeps its default of 0 until
            /// FromBytes reads a value.
            /// </summary>
            private byte _szoftverVerzio;
            #endregion

            #region Properties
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

            public byte[] Adat { get; private set; }

            public DateTime DTDatumIdo
            {
                get { return _dtDatumIdo; }
                set { _dtDatumIdo = value; }
            }
            /// <summary>
            /// Only FromBytes and the setter change this value. ToBytes never writes it, so editing
            /// it has no effect on the bytes produced.
            /// </summary>
            private DateTime _dtDatumIdo;
            #endregion

            #region IPacket Members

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
                // The stream starts with Size as its capacity. GetBuffer returns the stream's
                // internal array without trimming it to the bytes written.
                using (MemoryStream ms = new MemoryStream(GetSize()))
                {
                    BinaryWriter wr = new BinaryWriter(ms);

                    wr.Write(FileIndex);
                    wr.Write(ReadFileIndex);
                    wr.Write(DateTime.ToBytes());
                    wr.Write(LogFileCount);
                    wr.Write(LogFileLength);
                    wr.Write(SzoftverVerzio);

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            /// <summary>
            /// Field order must match ToBytes exactly.
            /// </summary>
            public void FromBytes(byte[] data)
            {
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                // Input longer than 18 bytes is accepted. The bytes after the 18th are never read,
                // but they are still kept in Adat.
                if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

                Adat = data;

                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    // Values are read by ref straight into the backing fields, so the property
                    // setters are bypassed.
                    Packets.ReadFromReader(rd, ref _fileIndex);
                    Packets.ReadFromReader(rd, ref _readFileIndex);
                    // _dateTime is passed without ref, so the reader can only fill the existing
                    // object. It cannot swap in a new one.
                    Packets.ReadFromReader(rd, _dateTime);
                    Packets.ReadFromReader(rd, ref _logFileCount);
                    Packets.ReadFromReader(rd, ref _logFileLength);
                    Packets.ReadFromReader(rd, ref _szoftverVerzio);
                    // The device time is converted to local time. DateTime keeps the value read,
                    // so ToBytes writes the device time back.
                    DTDatumIdo = DateTime.ToDateTime().ToLocalTime();
                }
            }

            #endregion
        } 
    }
