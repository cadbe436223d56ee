/*
 * Reads and writes the fixed 18-byte log file header: two 32-bit indexes, a MicroDateTime stamp,
 * the event count, the event byte length and a version byte. Fields go out and in through
 * BinaryWriter and BinaryReader in the same order. FromBytes keeps the raw input in Adat, which
 * LogFile uses for its checksum.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.GsmAtjelzo
{
	public class LogFileHeader : IPacket
	{
		/// <summary>
		/// The fields other than the timestamp take 12 of these 18 bytes.
		/// </summary>
		public const int Size = 18;

		public uint FileIndex;

		public uint ReadFileIndex;

		public MicroDateTime DateTime;

		/// <summary>
		/// Number of events Kibontas reads from the file.
		/// </summary>
		public byte LogFileCount;

		/// <summary>
		/// Number of event bytes that follow the header and checksum.
		/// </summary>
		public UInt16 LogFileLength;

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
			return Size;
		}

		public int GetSizeFromBytes()
		{
			return Size;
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

			// Inputs longer than 18 bytes are accepted, and all of them are stored in Adat.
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

				// Derives DTDatumIdo from the stamp and rebuilds DateTime from it, so both hold
				// the same moment.
				this.DTDatumIdo = this.DateTime.ToDateTime();
				this.DateTime = new MicroDateTime(DTDatumIdo);
			}
		}
	}
}
