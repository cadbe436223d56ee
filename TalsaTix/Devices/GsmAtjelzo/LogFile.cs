/*
 * Models a stored log file: an 18-byte LogFileHeader, two checksum bytes, and LogFileLength bytes
 * of packed events. FromBytes splits raw bytes into these parts and checks the checksum, marking
 * Serult 2 on a mismatch. Kibontas then turns the event bytes into LogEventBase objects, carrying
 * the seconds offset from each type-10 event to the events after it. Serult 5 marks a failed
 * unpacking.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.GsmAtjelzo
{
	public class LogFile : IPacket
	{
		public const int Size = 2;

		public LogFileHeader LogFileHeader;

		public byte[] CRC;

		public byte[] LogFileData;

		public LogEventBase[] LogEventArray;

		public byte Serult;

		public byte[] Adat;

		public LogFile()
		{
			this.LogFileHeader = new LogFileHeader();
			this.CRC = new byte[2];
			this.LogFileData = new byte[0];
			this.LogEventArray = new LogEventBase[0];
			this.Serult = 0;
			this.Adat = new byte[0];
		}

		public int GetSize()
		{
			int size = 0;
			foreach (var eventt in this.LogEventArray)
				size += eventt.GetSize();

			// 18 + 2 + the event sizes; an empty file gives 20.
			return LogFileHeader.Size + Size + size;
		}

		public int GetSizeFromBytes()
		{
			int size = 0;
			foreach (var eventt in this.LogEventArray)
				size += eventt.GetSize();

			return LogFileHeader.Size + Size + size;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(this.LogFileHeader.ToBytes());
				writer.Write(this.CRC);
				foreach (LogEventBase log in this.LogEventArray)
					writer.Write(log.ToBytes());

				writer.Flush();
				return stream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			this.Adat = data;

			using (MemoryStream memory_stream = new MemoryStream(data))
			{
				BinaryReader tReader = new BinaryReader(memory_stream);

				tReader.ReadFromReader(this.LogFileHeader);
				tReader.ReadFromReader(ref this.CRC);
				this.LogFileData = new byte[this.LogFileHeader.LogFileLength];
				// Event bytes begin after the header and checksum at offset 20; BlockCopy throws
				// if data holds fewer than LogFileLength bytes there.
				Buffer.BlockCopy(data, this.LogFileHeader.GetSize() + LogFile.Size, this.LogFileData, 0, this.LogFileHeader.LogFileLength);

				// On a mismatch only Serult changes, to 2; LogEventArray stays as it was.
				if (!LogFile.CheckCrc(this.LogFileHeader.Adat, this.LogFileData, this.CRC))
				{
					this.Serult = 2;
					return;
				}
			}
		}

		public string GetAdatString()
		{
			return Packets.GetHexStringFromByteArray(Adat);
		}

		public static bool CheckCrc(byte[] header, byte[] data, byte[] CRC)
		{
			// Seeded byte sum (b1, wrapping past 255, e.g. 194+100 gives 38) and seeded XOR (b2),
			// compared with CRC[0] and CRC[1].
			byte b1 = 194;
			byte b2 = 179;

			int headerLength = header.Length;
			int dataLength = data.Length;

			for (int i = 0; i < headerLength; i++)
			{
				b1 += header[i];
				b2 ^= header[i];
			}

			for (int i = 0; i < dataLength; i++)
			{
				b1 += data[i];
				b2 ^= data[i];
			}

			if (CRC[0] != b1 || CRC[1] != b2)
				return false;

			return true;
		}

		/// <summary>
		/// Call after FromBytes; the loop count comes from LogFileCount, not from the length of
		/// LogFileData.
		/// </summary>
		public static void Kibontas(LogFile logFile)
		{
			try
			{
				int secOffset = 0;
				byte tipus = 0;
				DateTime dt = logFile.LogFileHeader.DTDatumIdo;
				LogEventBase[] tmpEventArray = new LogEventBase[logFile.LogFileHeader.LogFileCount];

				using (MemoryStream memory_stream = new MemoryStream(logFile.LogFileData))
				{
					BinaryReader tReader = new BinaryReader(memory_stream);

					for (int i = 0; i < tmpEventArray.Length; i++)
					{
						//Elmentem itt a tipust, mert gondjaink vannak a memóriastreammel, 
						//ez u-ú a legokosabb út...
						tipus = tReader.ReadByte();
						// Peek the type so the constructor can pick the body class, then step back
						// so the event reads its type byte itself.
						tReader.BaseStream.Seek(-1, SeekOrigin.Current);

						LogEventBase tEvent = new LogEventBase(tipus, dt, secOffset);
						tReader.ReadFromReader(tEvent);
						if (tipus == 10)
						{
							// From here on, events use this offset in place of the previous one.
							secOffset = ((LogEventSecOffset)tEvent.ILog).Offset;
							tEvent.DTDatumIdo = dt.AddSeconds(secOffset);
							tEvent.UDatumIdo = new MicroDateTime(tEvent.DTDatumIdo);
						}

						tmpEventArray[i] = tEvent;
					}
				}

				// Assigned only when every event parsed.
				logFile.LogEventArray = tmpEventArray;
			}
			catch (Exception ex)
			{
				// Marks the file unpackable and rethrows with code 5 and the original exception
				// text.
				logFile.Serult = 5;
				throw new LogException(5, ex.ToString());
			}
		}
	}
}
