/*
 * Reads and writes the device's log records. Each event is a type byte and a one-byte seconds
 * offset, followed by a body whose class is chosen from the type code. The nested LogFileHeader
 * and LogFile describe a stored log file: an 18-byte header, two checksum bytes, then the packed
 * event bytes. A caller first fills a LogFile with FromBytes, which checks the checksum, and then
 * calls Kibontas. Kibontas walks the packed bytes and builds one LogEventBase per counted event,
 * timing each from the header time plus the running offset set by type-10 events.
 */
namespace TalsaTix.Devices.GsmAtjelzo
{
	using System;
	using TalsaTix.Communications;
	using System.IO;

	public class LogEventBase : IPacket, ILog
	{
		/// <summary>
		/// Fixed part of every event: the type byte and the seconds-offset byte.
		/// </summary>
		public const int Size = 2;

		/// <summary>
		/// Seconds offset already in effect when this event is read; FromBytes adds it to the
		/// event's own SecOffset byte.
		/// </summary>
		public int SecOffsetExt = 0;

		public LogEventBase()
		{
			UDatumIdo = new MicroDateTime();
		}

		/// <summary>
		/// dt is the base time that FromBytes later shifts by the two offsets.
		/// </summary>
		public LogEventBase(byte type, DateTime dt, int secOffsetExt)
			: this()
		{
			LogTipus = type;

			SecOffsetExt = secOffsetExt;

			// Type codes map to body classes: 9 is debug, 1–3 reset, 7 date-time, 10 seconds
			// offset, and 20, 60–62 and 70–74 status. Any other code leaves ILog null, so the
			// event is only its two fixed bytes.
			switch (this.LogTipus)
			{
				case 9: ILog = new LogEventDebug(); break;
				case 1:
				case 2:
				case 3: ILog = new LogEventReset(); break;
				case 7: ILog = new LogEventDatumIdo(); break;
				case 10: ILog = new LogEventSecOffset(); break;
				case 20:
				case 60:
				case 61:
				case 62:
				case 70:
				case 71:
				case 72:
				case 73:
				case 74: ILog = new LogEventStatusGSMAtjelzo();
					break;
			}

			this.DTDatumIdo = dt;
		}

		/// <summary>
		/// Type-specific body; null when the type code is not mapped or after the parameterless
		/// constructor.
		/// </summary>
		public ILog ILog { get; set; }

		/// <summary>
		/// Raw bytes last passed to FromBytes; null until then.
		/// </summary>
		public byte[] Adat { get; private set; }

		public byte LogTipus;

		public byte SecOffset;

		public DateTime DTDatumIdo;

		public MicroDateTime UDatumIdo;

		public override string ToString()
		{
			// ILog can be null, for example for an unlisted type or after the parameterless
			// constructor. Then the body text is left empty.
			return "LogType:" + this.LogTipus + "; UTC:" + this.UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss") + "; Log:" + (this.ILog != null ? this.ILog.ToString() : "");
		}

		/// <summary>
		/// Two fixed bytes plus the body size; for example, a 6-byte body gives 8.
		/// </summary>
		public int GetSize()
		{
			if (ILog != null)
				return ILog.GetSize() + 2;

			else return 2;
		}

		public int GetSizeFromBytes()
		{
			if (ILog != null)
				return ILog.GetSize() + 2;

			else return 2;
		}

		/// <summary>
		/// Writes the type, SecOffset, then any body bytes, in the order FromBytes reads them back.
		/// </summary>
		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);

				writer.Write(this.LogTipus);
				writer.Write(this.SecOffset);

				if (ILog != null)
					writer.Write(ILog.ToBytes());

				writer.Flush();
				return stream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			// Only the two fixed bytes are checked here; the body is read afterwards from whatever
			// remains.
			if (data.Length < Size)
				throw new PacketException("A 'data' mérete túl kicsi.");

			this.Adat = data;

			using (MemoryStream memory_stream = new MemoryStream(data))
			{
				BinaryReader tReader = new BinaryReader(memory_stream);

				tReader.ReadFromReader(ref this.LogTipus);
				tReader.ReadFromReader(ref this.SecOffset);

				// Event time is the base time plus SecOffset plus SecOffsetExt; a base of 12:00:00
				// with SecOffsetExt 30 and a SecOffset byte of 5 gives 12:00:35. Because it adds
				// to the current DTDatumIdo, it relies on the constructor having set the base
				// time. UDatumIdo is rebuilt so both time fields agree.
				this.DTDatumIdo = this.DTDatumIdo.AddSeconds(this.SecOffset + this.SecOffsetExt);
				UDatumIdo = new MicroDateTime(this.DTDatumIdo);

				// The body is read from the same reader, right after the two fixed bytes.
				if (ILog != null)
					tReader.ReadFromReader(ILog);
			}
		}

		/// <summary>
		/// Fixed 18-byte header of a log file; fields are written and read in the same declared
		/// order.
		/// </summary>
		public class LogFileHeader : IPacket
		{
			public const int Size = 18;

			public uint FileIndex;

			public uint ReadFileIndex;

			public MicroDateTime DateTime;

			public byte LogFileCount;

			public ushort LogFileLength;

			public byte SzoftverVerzio;

			public DateTime DTDatumIdo;

			public LogFileHeader()
			{
				this.DateTime = new MicroDateTime(System.DateTime.MinValue);
				this.FileIndex = 0;
				this.ReadFileIndex = 0;
				this.LogFileCount = 0;
				this.LogFileLength = 0;
				this.Adat = new byte[0];
			}

			public byte[] Adat { get; private set; }

			public int GetSize()
			{
				return LogFileHeader.Size;
			}

			public int GetSizeFromBytes()
			{
				return LogFileHeader.Size;
			}

			public byte[] ToBytes()
			{
				using (MemoryStream stream = new MemoryStream(GetSize()))
				{
					BinaryWriter writer = new BinaryWriter(stream);

					writer.Write(this.FileIndex);
					writer.Write(this.ReadFileIndex);
					writer.Write(this.DateTime.ToBytes());
					writer.Write(this.LogFileCount);
					writer.Write(this.LogFileLength);
					writer.Write(this.SzoftverVerzio);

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

					tReader.ReadFromReader(ref this.FileIndex);
					tReader.ReadFromReader(ref this.ReadFileIndex);
					tReader.ReadFromReader(this.DateTime);
					tReader.ReadFromReader(ref this.LogFileCount);
					tReader.ReadFromReader(ref this.LogFileLength);
					tReader.ReadFromReader(ref this.SzoftverVerzio);

					// Derives DTDatumIdo from the timestamp just read and rebuilds DateTime from
					// it, so both describe the same moment.
					this.DTDatumIdo = this.DateTime.ToDateTime();
					this.DateTime = new MicroDateTime(DTDatumIdo);
				}
			}
		}

		/// <summary>
		/// A stored log file: header, two checksum bytes, then the event bytes.
		/// </summary>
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

				// 18 header bytes plus 2 checksum bytes plus the event sizes; with no events this
				// is 20.
				return ((LogFileHeader.Size) + 2 + size);
			}

			public int GetSizeFromBytes()
			{
				int size = 0;
				foreach (var eventt in this.LogEventArray)
					size += eventt.GetSize();

				return ((LogFileHeader.Size) + 2 + size);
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

				// The minimum comes from the current LogEventArray, so a fresh object needs at
				// least 20 bytes.
				if (data.Length < GetSizeFromBytes())
					throw new PacketException("A 'data' mérete túl kicsi.");

				Adat = data;

				using (MemoryStream memory_stream = new MemoryStream(data))
				{
					BinaryReader tReader = new BinaryReader(memory_stream);

					tReader.ReadFromReader(this.LogFileHeader);
					tReader.ReadFromReader(ref this.CRC);
					this.LogFileData = new byte[this.LogFileHeader.LogFileLength];
					// Event bytes start at offset 20, after the header and checksum, and
					// LogFileLength of them are copied; Buffer.BlockCopy throws if data is
					// shorter.
					Buffer.BlockCopy(data, this.LogFileHeader.GetSize() + 2, this.LogFileData, 0, this.LogFileHeader.LogFileLength);

					// The checksum covers the header's raw bytes (Adat, set by its FromBytes) and
					// the event bytes. On a mismatch Serult becomes 2; on a match Serult keeps its
					// value. Events are not parsed here; that is left to Kibontas.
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
				// b1 is a byte sum that wraps at 256 and b2 is an XOR, both seeded and run over
				// the header, then the data. For header [1,2] and data [3]: b1 = 194+1+2+3 = 200
				// and b2 = 179^1^2^3 = 179.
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
			/// Needs FromBytes to have filled the header and LogFileData first, and reads exactly
			/// LogFileCount events from LogFileData.
			/// </summary>
			public static void Kibontas(LogEventBase.LogFile logFile)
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
							// The type byte is only peeked; stepping back one byte lets the
							// event's own FromBytes read it again.
							tReader.BaseStream.Seek(-1, SeekOrigin.Current);

							// secOffset is the offset from the last type-10 event (0 before any),
							// passed in as SecOffsetExt.
							LogEventBase tEvent = new LogEventBase(tipus, dt, secOffset);

							tReader.ReadFromReader(tEvent);
							// A type-10 event replaces the running offset with its Offset and sets
							// its own time to header time plus that offset, overriding the sum
							// FromBytes computed. Every later event uses the new offset.
							if (tipus == 10)
							{
								secOffset = ((LogEventSecOffset)tEvent.ILog).Offset;
								tEvent.DTDatumIdo = dt.AddSeconds(secOffset);
								tEvent.UDatumIdo = new MicroDateTime(tEvent.DTDatumIdo);
							}

							tmpEventArray[i] = tEvent;
						}
					}

					// The array is swapped in only after every event is read, so a failure keeps
					// the previous LogEventArray.
					logFile.LogEventArray = tmpEventArray;
				}
				catch (Exception ex)
				{
					// Any failure, including reading past LogFileData, sets Serult to 5 and
					// rethrows as LogException code 5 carrying the original exception text.
					logFile.Serult = 5;
					throw new LogException(5, ex.ToString());
				}
			}

		}
	}
}
