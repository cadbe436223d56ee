/*
 * Parses a log file block made of a 25-byte header, a 2-byte checksum and LogFileLength bytes of
 * record data, and verifies the checksum. The result is recorded in Serult: 0 from the
 * constructor, 1 when the header's WriteIndex is 65535, 2 when the checksum does not match. The
 * whole input array is kept in Adat and GetAdatString returns it as hex text.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.AtfolyasMero
{
	/// <summary>
	/// LogFileWithFileId
	/// </summary>
	public class LogFileWithFileId : IPacket
	{
		/// <summary>
		/// Length of the checksum that follows the header, which is also the size of the CRC array.
		/// </summary>
		public const int Size = 2;
		private LogFileHeaderWithFileId		_logFileHeader;
		private byte[]						_crc;
		private byte[] 						_rekordData;
		private BaseLogPacket[] 			_baseLogArray;
		
		public byte[] Adat;
		public LogFileWithFileId()
		{
			_logFileHeader					= new LogFileHeaderWithFileId();
			_baseLogArray 					= new BaseLogPacket[0];
			_rekordData 					= new byte[0];
			_crc							= new byte[Size];

			Serult = 0;
			Adat = new byte[0];
		}
		
		/// <summary>
		/// Log file fejléc adatok
		/// </summary>
		public LogFileHeaderWithFileId LogFileHeader
		{
			get { return _logFileHeader; }
			set { _logFileHeader = value; }
		}
		
		/// <summary>
		/// Log file CheckSum 2 bytes.
		/// </summary>
		public byte[] CRC
		{
			get { return _crc; }
			set { _crc = value; }
		}
		
		/// <summary>
		/// Log rekord.
		/// </summary>
		public byte[] RekordData
		{
			get { return _rekordData; }
			set { _rekordData = value; }
		}

		/// <summary>
		/// Log file rekordok
		/// </summary>
		public BaseLogPacket[] BaseLogArray
		{
			get { return _baseLogArray; }
			set { _baseLogArray = value; }
		}
		
		/// <summary>
		/// A logfile legutolsó státusz rekordja.
		/// </summary>
		public BaseLogPacket LastStatusLog{ get; set;}

		public byte Serult { get; set; }

		public uint RekordId { get; set; }

		public string GetAdatString()
		{
			// Returns the hex of the array last passed to FromBytes, or of an empty array before
			// that.
			return Packets.GetHexStringFromByteArray(Adat);
		}

		#region IPacket Members
		public int GetSize()
		{
			int rekordSzama = 0;
			foreach (BaseLogPacket _baseLogPacket in BaseLogArray)
			{
				rekordSzama += _baseLogPacket.GetSize();
			}

			// Header 25 + checksum 2 + each record's size; with no records this is 27.
			return LogFileHeaderWithFileId.Size + Size + rekordSzama;
		}

		public int GetSizeFromBytes()
		{
			int rekordSzama = 0;
			foreach (BaseLogPacket _baseLogPacket in BaseLogArray)
			{
				rekordSzama += _baseLogPacket.GetSize();
			}

			return LogFileHeaderWithFileId.Size + Size + rekordSzama;
		}

		public byte[] ToBytes()
		{
			using(MemoryStream packet = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(packet);

				writer.Write(LogFileHeader.ToBytes());
				writer.Write(CRC);

				foreach (ILog _baseLogPacket in BaseLogArray)
				{
					writer.Write(_baseLogPacket.ToBytes());
				}
				writer.Flush();

				return packet.GetBuffer();
			}

		}
		/// <summary>
		/// Csak egész LogFileHeader-t és data-t tartalmazó byte[]-re hívható!
		/// </summary>
		/// <param name="data"></param>
		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			// Enforces only the header-plus-checksum minimum, 27 bytes while BaseLogArray is
			// empty; the record data length is not checked here.
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			Adat = data;

			using(MemoryStream packet = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(packet);

				// Parses the header in place; the header keeps the array it receives in its own
				// Adat, which the checksum then reads.
				Packets.ReadFromReader(reader, LogFileHeader);
				// A WriteIndex with all bits set makes Serult 1 and stops, leaving CRC and
				// RekordData with their earlier values.
				if(LogFileHeader.WriteIndex == 65535)
				{
					Serult = 1;
					return;
				}

				Packets.ReadFromReader(reader, ref _crc);

				RekordData = new byte[LogFileHeader.LogFileLength];
				// Record data starts right after the header and checksum, at offset 27. For
				// LogFileLength 100 the array must hold 127 bytes, or Buffer.BlockCopy throws
				// ArgumentException.
				Buffer.BlockCopy(data, LogFileHeader.GetSize() + Size, RekordData, 0, LogFileHeader.LogFileLength);


				if(!_checkDataCRC())
					return;

			}
		}
		#endregion

		/// <summary>
		/// Computes an 8-bit wrapping sum and XOR over the header's Adat followed by the record
		/// data, and compares them with CRC[0] and CRC[1]. Example: the bytes 0xF0 and 0x20 give
		/// sum 0x10 and XOR 0xD0.
		/// </summary>
		private bool _checkDataCRC()
		{
			byte  sum = 0;
			byte xor = 0;

			for (int i = 0; i < LogFileHeader.Adat.Length; i++)
			{
				sum += LogFileHeader.Adat[i];
				xor ^= LogFileHeader.Adat[i];
			}

			for (int i = 0; i < RekordData.Length; i++)
			{
				sum += RekordData[i];
				xor ^= RekordData[i];
			}

			if (CRC[0] != sum || CRC[1] != xor)
			{
				// Serult is not cleared anywhere in FromBytes, so a reused instance keeps an
				// earlier 1 or 2 until this assignment or a caller changes it.
				Serult = 2;
				return false;
			}
			else
				return true;
		}

	}
}
