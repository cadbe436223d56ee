/*
 * Serializes the reader's 26-byte status block: a 16-bit ParamsVersion followed by six 32-bit
 * values, the write and read file indexes and four table versions. ToBytes writes and FromBytes
 * reads the fields in the same order, little-endian, so the offsets are fixed: ParamsVersion at 0,
 * WriteFileIndex at 2, ReadFileIndex at 6, and the table versions at 10, 14, 18 and 22. Reordering
 * one method without the other breaks the layout.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4
{
	public class StatusPacket : IPacket
	{
		#region Constants
		/// <summary>
		/// 2 bytes for ParamsVersion plus 6 × 4 bytes for the UInt32 fields gives 26.
		/// </summary>
		public const int Size = 26;
		#endregion

        #region Private Members
        private UInt16 _paramsVersion;
		private UInt32 _writeFileIndex;
		private UInt32 _readFileIndex;			
		private UInt32 _bentlevoTablaVerzio;    
		private UInt32 _kartyaTablaVerzio;      
		private UInt32 _kartyaCsoportTablaVerzio;      
		private UInt32 _kartyaIndexTablaVerzio;    
		#endregion

		#region Constructors
		public StatusPacket() : base()
		{			
		}
		#endregion

		#region Public Properties
		public UInt16 ParamsVersion
		{
			get { return this._paramsVersion; }
			set { this._paramsVersion = value; }
		}
		public UInt32 WriteFileIndex
		{
			get { return this._writeFileIndex; }
			set { this._writeFileIndex = value; }
		}
		public UInt32 ReadFileIndex
		{
			get { return this._readFileIndex; }
			set { this._readFileIndex = value; }
		}
		public UInt32 BentlevoTablaVerzio
		{
			get { return this._bentlevoTablaVerzio; }
			set { this._bentlevoTablaVerzio = value; }
		}
		public UInt32 KartyaTablaVerzio
		{
			get { return this._kartyaTablaVerzio; }
			set { this._kartyaTablaVerzio = value; }
		}
		public UInt32 KartyaCsoportTablaVerzio
		{
			get { return this._kartyaCsoportTablaVerzio; }
			set { this._kartyaCsoportTablaVerzio = value; }
		}
		public UInt32 KartyaIndexTablaVerzio
		{
			get { return this._kartyaIndexTablaVerzio; }
			set { this._kartyaIndexTablaVerzio = value; }
		}
		#endregion
		#region Public Methods
		#region IPacket members
		public int GetSize()
		{
			return StatusPacket.Size;
		}
		public int GetSizeFromBytes()
		{
			return StatusPacket.Size;
		}
		public byte[] ToBytes()
		{
			using (MemoryStream dataStream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(dataStream);

				// Fields are written in declaration order; for example, ParamsVersion 1 puts the
				// bytes 01 00 at the start.
				writer.Write(this.ParamsVersion);
				writer.Write(this.WriteFileIndex);
				writer.Write(this.ReadFileIndex);
				writer.Write(this.BentlevoTablaVerzio);
				writer.Write(this.KartyaTablaVerzio);
				writer.Write(this.KartyaCsoportTablaVerzio);
				writer.Write(this.KartyaIndexTablaVerzio);

				writer.Flush();
				return dataStream.GetBuffer();
			}
		}
		public void FromBytes(byte[] data)
		{
			int size = GetSizeFromBytes();
			if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
			// Input shorter than 26 bytes throws PacketException; longer input is accepted, and
			// its extra bytes are not read.
			if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream dataStream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(dataStream);

				// The reads use ref so each parsed value lands directly in its backing field, in
				// the same order that ToBytes writes them.
				Packets.ReadFromReader(reader, ref _paramsVersion);
				Packets.ReadFromReader(reader, ref _writeFileIndex);
				Packets.ReadFromReader(reader, ref _readFileIndex);
				Packets.ReadFromReader(reader, ref _bentlevoTablaVerzio);
				Packets.ReadFromReader(reader, ref _kartyaTablaVerzio);
				Packets.ReadFromReader(reader, ref _kartyaCsoportTablaVerzio);
				Packets.ReadFromReader(reader, ref _kartyaIndexTablaVerzio);
			}
		}
		#endregion
		#endregion
	}
}
