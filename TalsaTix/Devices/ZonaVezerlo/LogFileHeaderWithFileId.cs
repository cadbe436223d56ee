using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
	/// <summary>
	/// File header with a file index: like LogFileHeader but with a four-byte FileIndex after the
	/// read index.
	/// </summary>
	public class LogFileHeaderWithFileId : IPacket
	{
        /// <summary>
        /// Field widths in read and write order: 2 + 2 + 4 + 4 + 8 + 1 + 2 + 2 = 25. Adding a field
        /// means changing this sum and the 25 in LogFileWithFileId together.
        /// </summary>
        public const int Size = 2 + 2 + 4 + 4 + 8 + 1 + 2 + 2;

        /// <summary>
        /// Az utolsó beírandó rekord kezdőcíme.
        /// </summary>
        ushort _writeIndex;

        /// <summary>
        /// Az első kiólvasandó rekord kezdőcíme.
        /// </summary>
        ushort _readIndex;

        uint _fileIndex;
        /// <summary>
        /// PC FILEID-je.
        /// </summary>
        public uint FileIndex
        {
          get { return _fileIndex; }
          set { _fileIndex = value; }
        }

        uint _recordIndex;
        /// <summary>
        /// Rekord sorszáma.
        /// </summary>
        public uint RecordIndex
        {
          get { return _recordIndex; }
          set { _recordIndex = value; }
        }

		MicroDateTime _dateTime;

        /// <summary>
        /// A RekordIndex generálása utáni első esemény időpontja.
        /// </summary>
        public MicroDateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }
		
        /// <summary>
        /// A csomaban levő rekordok száma.
        /// </summary>
        byte _logFileCount;

        /// <summary>
        /// A csomag teljes hossza.
        /// </summary>
        ushort _logFileLength;

        /// <summary>
        /// Az éppen futó szoftver StructureId-ja.
        /// </summary>
        uint _structureId;

		DateTime _dtDatumIdo;
		
		public LogFileHeaderWithFileId()
		{
            // Starts at DateTime.MinValue so the timestamp object exists before FromBytes reads
            // into it.
            DateTime = new MicroDateTime(System.DateTime.MinValue);
            _writeIndex = 0;
            _readIndex = 0;
            _fileIndex = 0;
            _recordIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
			// Starts empty so the checksum loop over Adat works on a header that was never parsed.
			Adat = new Byte[0];
		}

        /// <summary>
        /// Az utolsó beírandó rekord kezdőcíme.
        /// </summary>
        public ushort WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        /// <summary>
        /// Az első kiólvasandó rekord kezdőcíme
        /// </summary>
        public ushort ReadIndex
        {
            get { return _readIndex; }
            set { _readIndex = value; }
        }
        /// <summary>
        /// A csomaban levő rekordok száma.
        /// </summary>
        public byte LogFileCount
        {
            get { return _logFileCount; }
            set { _logFileCount = value; }
        }

        /// <summary>
        /// A csomag teljes hossza.
        /// </summary>
        public ushort LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }

        /// <summary>
        /// Az éppen futó szoftver StructureId-ja.
        /// </summary>
        public uint StructureId
        {
            get { return _structureId; }
            set { _structureId = value; }
        }


		public byte[] Adat
		{
			get;
			private set;
		}
		
		public DateTime DTDatumIdo { get { return _dtDatumIdo; } set { _dtDatumIdo = value; } }

		public int GetSize()
        {
			return Size;
        }

		/// <summary>
		/// A bemenő byte adatok mérete.
		/// </summary>
		/// <returns><see cref="int" />.</returns>
		public int GetSizeFromBytes()
		{
			return Size;
		}
		
		/// <summary>
		/// Összeállítja a byte adatsort a <see cref=
		/// "LogFileHeaderWithFileId" /> csomagból.
		/// </summary>
		/// <returns><see cref="T:System.Byte[]" />.</returns>
		public byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(WriteIndex);
                bw.Write(ReadIndex);
                // FileIndex comes before RecordIndex on the wire; this is the only difference from
                // the 21-byte header.
                bw.Write(FileIndex);
                bw.Write(RecordIndex);
				bw.Write(DateTime.ToBytes());
                bw.Write(LogFileCount);
                bw.Write(LogFileLength);
                bw.Write(StructureId);
				
				bw.Flush();
				
				// GetBuffer returns the whole internal array, sized to the 25-byte capacity.
				return ms.GetBuffer();
			}
		}

		/// <summary>
		/// Bejövő byte adat feldolgozása
		/// </summary>
		/// <param name="data">Bejövő byte vektor. Nem lehet null és beteltt feltételezi a teljes csomagot.</param>
		public void FromBytes(byte[] data)
		{
			if(data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if(data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

            // The raw input is kept whole, including any bytes past the header, and the checksum
            // uses all of it.
            Adat = data;

			using (MemoryStream ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _fileIndex);
                Packets.ReadFromReader(br, ref _recordIndex);
				// The timestamp object is filled in place, so it must not be null when parsing
				// starts.
				Packets.ReadFromReader(br, _dateTime);
                Packets.ReadFromReader(br, ref _logFileCount);
                Packets.ReadFromReader(br, ref _logFileLength);
                Packets.ReadFromReader(br, ref _structureId);
                // The value read is turned into local time; DateTime keeps the value read, so
                // ToBytes writes it back.
                DTDatumIdo = DateTime.ToDateTime().ToLocalTime();
            }
		}
	}
}
