using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.MultiRFIDReader
{
	//////////////////////////////LOGS////////////////////////////////////////////
    public class LogFileHeaderWithFileId : TalsaTix.Communications.IPacket
    {
        #region Private fields

        /// <summary>
        /// 2 + 2 + 4 + 4 + time + 1 + 2 + 4 = 25, which leaves 6 bytes for the MicroDateTime.
        /// </summary>
        public const int Size = 25;

		private UInt16 _writeIndex;
        /// <summary>
        /// GET, SET
        /// </summary>
        private UInt16 _readIndex;
        /// <summary>
        /// GET, SET
        /// </summary>
        private uint _fileIndex;
        /// <summary>
        /// GET, SET
        /// </summary>
        private uint _recordIndex;
        /// <summary>
        /// GET, SET
        /// </summary>
        private MicroDateTime _dateTime;
        /// <summary>
        /// GET, SET
        /// </summary>
        private byte _logFileCount;
        /// <summary>
        /// GET, SET
        /// </summary>
        private UInt16 _logFileLength;
        /// <summary>
        /// GET, SET
        /// </summary>
        private uint _structureId;
        /// <summary>
        /// GET, SET
        /// </summary>
        private DateTime _dtDatumIdo;

        #endregion

        #region Constructors

        public LogFileHeaderWithFileId()
        {
			// The default time is DateTime.MinValue until a header is parsed.
			DateTime = new MicroDateTime(System.DateTime.MinValue);
			_writeIndex = 0;
            _readIndex = 0;
            _fileIndex = 0;
            _recordIndex = 0;
            _logFileCount = 0;
            _logFileLength = 0;
            this.Adat = new byte[0];
        }

        #endregion

        #region Properties

        /// <summary>
        /// GET, SET
        /// </summary>
        public UInt16 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        /// <summary>
        /// GET, SET
        /// </summary>
        public UInt16 ReadIndex
        {
            get { return _readIndex; }
            set { _readIndex = value; }
        }
        /// <summary>
        /// GET, SET
        /// </summary>
        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }
        /// <summary>
        /// GET, SET
        /// </summary>
        public uint RecordIndex
        {
            get { return _recordIndex; }
            set { _recordIndex = value; }
        }
        /// <summary>
        /// GET, SET
        /// </summary>
        public MicroDateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }
        /// <summary>
        /// GET, SET
        /// </summary>
        public byte LogFileCount
        {
            get { return _logFileCount; }
            set { _logFileCount = value; }
        }
        /// <summary>
        /// GET, SET
        /// </summary>
        public UInt16 LogFileLength
        {
            get { return _logFileLength; }
            set { _logFileLength = value; }
        }
        /// <summary>
        /// GET, SET
        /// </summary>
        public uint StructureId
        {
            get { return _structureId; }
            set { _structureId = value; }
        }
        
        /// <summary>
        /// GET 
        /// </summary>
        public byte[] Adat { get; private set; }

        /// <summary>
        /// GET, SET
        /// </summary>
        public DateTime DTDatumIdo { get { return _dtDatumIdo; } set { _dtDatumIdo = value; } }

        /// <summary>
        /// When true, FromBytes replaces the reader's time with the server's local clock. It must
        /// be set before parsing.
        /// </summary>
        public bool IsSzerverDatumIdo { get; set; }

        #endregion

        #region IPacket members

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public Int32 GetSize()
        {
            return Size; //25
        }

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public Int32 GetSizeFromBytes()
        {
            return Size;
        }
		/// <summary>
		/// A kártyaolvasó felé küldhető byte tömböt generálja ebből a csomagból
		/// </summary>
		/// <returns>byte tömb a kártyaolvasó felé küldendő csomagból</returns>
		public Byte[] ToBytes()
		{
			using (MemoryStream memStream = new MemoryStream(GetSize()))
			{
				BinaryWriter bWriter = new BinaryWriter(memStream);

				// The field order is the wire layout and must match FromBytes.
				bWriter.Write(WriteIndex);
				bWriter.Write(ReadIndex);
				bWriter.Write(FileIndex);
				bWriter.Write(RecordIndex);
				bWriter.Write(DateTime.ToBytes());
				bWriter.Write(LogFileCount);
				bWriter.Write(LogFileLength);
				bWriter.Write(StructureId);


				bWriter.Flush();
				return memStream.GetBuffer();
			}
		}

		/// <summary>
		/// A kártyaolvasótól kapott byte tömbből csinál csomagot
		/// </summary>
		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			Adat = data;

			using (MemoryStream memStream = new MemoryStream(data))
			{
				BinaryReader bReader = new BinaryReader(memStream);

				Packets.ReadFromReader(bReader, ref _writeIndex);
				Packets.ReadFromReader(bReader, ref _readIndex);
				Packets.ReadFromReader(bReader, ref _fileIndex);
				Packets.ReadFromReader(bReader, ref _recordIndex);
				Packets.ReadFromReader(bReader, _dateTime);
				Packets.ReadFromReader(bReader, ref _logFileCount);
				Packets.ReadFromReader(bReader, ref _logFileLength);
				Packets.ReadFromReader(bReader, ref _structureId);

				// The reader's time is always decoded first, so DateTime and DTDatumIdo agree in
				// both branches.
				DTDatumIdo = DateTime.ToDateTime();
				if (IsSzerverDatumIdo)
				{
					DTDatumIdo = System.DateTime.Now;
					DateTime = new MicroDateTime(DTDatumIdo);
				}
			}
		}
		#endregion
    }
}
