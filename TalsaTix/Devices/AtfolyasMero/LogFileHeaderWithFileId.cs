/*
 * Holds the fixed 25-byte header of a log file: write and read indexes, file and record indexes, a
 * date, a log file count, the record data length and a structure id. FromBytes keeps its whole
 * input array in Adat, which LogFileWithFileId later includes in its checksum. FromBytes also
 * refreshes DTDatumIdo from the parsed date. ToBytes writes the fields in the same order that
 * FromBytes reads them.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.AtfolyasMero
{
	/// <summary>
	/// LogFileHeaderWithFileId
	/// </summary>
	public class LogFileHeaderWithFileId : IPacket
	{
		/// <summary>
		/// 2+2+4+4 bytes, the date, then 1+2+4 bytes: 19 bytes plus the date, so the date takes the
		/// remaining 6.
		/// </summary>
		public const int Size = 25;
		private UInt16 			    _writeIndex;
		private UInt16 			    _readIndex;
		private UInt32 			    _fileIndex;
		private UInt32				_recordIndex;
		private MicroDateTime		_dateTime;
		private Byte 			    _logFileCount;
		private UInt16 			    _logFileLength;
		private UInt32				_structureId;
		private DateTime			_dtDatumIdo;

		
		public LogFileHeaderWithFileId()
		{
			// A non-null date object is required because FromBytes fills it in place.
			DateTime					= new MicroDateTime(System.DateTime.MinValue);
			_writeIndex	 				= 0;
			_readIndex	 				= 0;
			_fileIndex	 				= 0;
			_recordIndex				= 0;
			_logFileCount 				= 0;
			_logFileLength				= 0;
			Adat				= new byte[0];
		}

		/// <summary>
		/// Write index 2 bytes.
		/// </summary>
		public UInt16 WriteIndex
		{
			get { return _writeIndex; }
			set { _writeIndex = value; }
		}

		/// <summary>
		/// Read index 2 bytes.
		/// </summary>
		public UInt16 ReadIndex
		{
			get { return _readIndex; }
			set { _readIndex = value; }
		}

		/// <summary>
		/// 4 bytes.
		/// </summary>
		public UInt32 FileIndex
		{
			get { return _fileIndex; }
			set { _fileIndex = value; }
		}

		/// <summary>
		/// 4 bytes.
		/// </summary>
		public UInt32 RecordIndex
		{
			get { return _recordIndex; }
			set { _recordIndex = value; }
		}

		/// <summary>
		/// 6 bytes.
		/// </summary>
		public MicroDateTime DateTime
		{
			get { return _dateTime; }
			set { _dateTime = value; }
		}

		/// <summary>
		/// 1 byte.
		/// </summary>
		public byte LogFileCount
		{
			get { return _logFileCount; }
			set { _logFileCount = value; }
		}

		/// <summary>
		/// Logfile length 2 bytes.
		/// </summary>
		public UInt16 LogFileLength
		{
			get { return _logFileLength; }
			set { _logFileLength = value; }
		}

		/// <summary>
		/// 4 bytes.
		/// </summary>
		public uint StructureId
		{
			get { return _structureId; }
			set { _structureId = value; }
		}

		/// <summary>
		/// Adat byte tömb
		/// </summary>
		public byte[] Adat { get; private set; }

		/// <summary>
		/// A fejléc dátuma DateTime-ként.
		/// </summary>
		public DateTime DTDatumIdo
		{
			// Set by FromBytes or by a caller; assigning DateTime does not update it.
			get { return _dtDatumIdo; }
			set { _dtDatumIdo = value; }
		}

		#region	IPacket Members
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
			using(MemoryStream packet = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(packet);

				// The header starts with WriteIndex and then ReadIndex, the reverse of the order
				// used in AtfolyasMeroAllapotPacket.
				writer.Write(WriteIndex);
				writer.Write(ReadIndex);
				writer.Write(FileIndex);
				writer.Write(RecordIndex);

				writer.Write(DateTime.ToBytes());

				writer.Write(LogFileCount);
				writer.Write(LogFileLength);
				writer.Write(StructureId);
				writer.Flush();

				return packet.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			// Arrays longer than 25 bytes are accepted, and only the first 25 are parsed.
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			// Stored whole before parsing, including any bytes past the header, so Adat can be
			// longer than Size.
			Adat = data;

			using(MemoryStream packet = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(packet);

				Packets.ReadFromReader(reader, ref _writeIndex);
				Packets.ReadFromReader(reader, ref _readIndex);
				Packets.ReadFromReader(reader, ref _fileIndex);
				Packets.ReadFromReader(reader, ref _recordIndex);

				// Reads into the existing MicroDateTime object rather than replacing it.
				Packets.ReadFromReader(reader, _dateTime);

				Packets.ReadFromReader(reader, ref _logFileCount);
				Packets.ReadFromReader(reader, ref _logFileLength);
				Packets.ReadFromReader(reader, ref _structureId);

				// Recomputed after the date is parsed, so it reflects the new header.
				DTDatumIdo = DateTime.ToDateTime();
			}
		}
		#endregion
	}
}
