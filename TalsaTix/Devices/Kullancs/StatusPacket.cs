/*
 * Encodes and decodes the device status reply. It starts with a 19-byte header holding the mode,
 * the params version, the read, write and max indexes, the command table record id and a
 * timestamp, followed by an embedded KullancsStatusBasePacket. ToBytes and FromBytes handle the
 * fields in the same order, so any field change must be made in both places and in BaseSize.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
	public class StatusPacket : IPacket
	{
		/// <summary>
		/// The scalar header fields take 13 bytes (1 + 4 × 2 + 4), which leaves 6 of the 19 for the
		/// timestamp.
		/// </summary>
		public const int BaseSize = 19;

		private byte _mode;
		private ushort _paramsVersion;
		private ushort _readIndex;
		private ushort _writeIndex;
		private ushort _maxIndex;
		private UInt32 _parancsTablaRekordId;
		private MicroDateTime _uDateTime;

		/// <summary>
		/// Both sub-objects are created here because FromBytes reads into the existing instances
		/// and GetSize asks StatusBasePacket for its size.
		/// </summary>
		public StatusPacket()
		{
			UDateTime = new MicroDateTime();
			StatusBasePacket = new KullancsStatusBasePacket();
		}

		public byte Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}
		public ushort ParamsVersion
		{
			get { return _paramsVersion; }
			set { _paramsVersion = value; }
		}
		public ushort ReadIndex
		{
			get { return _readIndex; }
			set { _readIndex = value; }
		}
		public ushort WriteIndex
		{
			get { return _writeIndex; }
			set { _writeIndex = value; }
		}
		public ushort MaxIndex
		{
			get { return _maxIndex; }
			set { _maxIndex = value; }
		}
		public UInt32 ParancsTablaRekordId
		{
			get { return _parancsTablaRekordId; }
			set { _parancsTablaRekordId = value; }
		}
		public MicroDateTime UDateTime
		{
			get { return _uDateTime; }
			set { _uDateTime = value; }
		}
		public KullancsStatusBasePacket StatusBasePacket { get; set; }

		/// <summary>
		/// The total length is the header plus the embedded status size, so a 40-byte status block
		/// gives 59.
		/// </summary>
		public int GetSize()
		{
			return StatusPacket.BaseSize + StatusBasePacket.GetSize();
		}

		public int GetSizeFromBytes()
		{
			return StatusPacket.BaseSize + StatusBasePacket.GetSize();
		}

		/// <summary>
		/// The write order here must stay identical to the read order in FromBytes, or every later
		/// field shifts.
		/// </summary>
		public byte[] ToBytes()
		{
			using (MemoryStream memoryStream = new MemoryStream(this.GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(memoryStream);

				bw.Write(Mode);
				bw.Write(ParamsVersion);
				bw.Write(ReadIndex);
				bw.Write(WriteIndex);
				bw.Write(MaxIndex);
				bw.Write(ParancsTablaRekordId);
				bw.Write(UDateTime.ToBytes());

				bw.Write(StatusBasePacket.ToBytes());

				bw.Flush();
				return memoryStream.GetBuffer();
			}
		}

		/// <summary>
		/// Needs at least GetSizeFromBytes() bytes. The header fields are read in the same order
		/// ToBytes writes them, and the remaining bytes go to the existing StatusBasePacket.
		/// </summary>
		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < this.GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream memoryStream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(memoryStream);

				Packets.ReadFromReader(reader, ref this._mode);
				Packets.ReadFromReader(reader, ref this._paramsVersion);
				Packets.ReadFromReader(reader, ref this._readIndex);
				Packets.ReadFromReader(reader, ref this._writeIndex);
				Packets.ReadFromReader(reader, ref this._maxIndex);
				Packets.ReadFromReader(reader, ref this._parancsTablaRekordId);
				Packets.ReadFromReader(reader, this.UDateTime);

				Packets.ReadFromReader(reader, this.StatusBasePacket);
			}
		}
	}
}
