/*
 * Serializes and parses a composite packet made of an embedded IDPacketNew followed by a 2-byte
 * MaxNaploIndex and a 4-byte ParancsTablaRekordId. ToBytes and FromBytes walk these fields in the
 * same order: first the ID packet's bytes, then the ushort, then the uint, all little-endian
 * through BinaryWriter and BinaryReader. The total size is not fixed, because it depends on the
 * size of the embedded packet currently held.
 */
using TalsaTix.Communications;
using System.IO;
using System;

namespace TalsaTix.Devices.RFIDReader4
{
	public class IDExtendedPacket : IPacket
	{
		#region Constants
		/// <summary>
		/// Counts only the fixed tail after the embedded packet: 2 bytes for the ushort plus 4 for
		/// the uint.
		/// </summary>
		public const int BaseSize = 6;
		#endregion

		#region Private Members
		private IDPacketNew _idPacket;
		private ushort _maxNaploIndex;
		private uint _parancsTablaRekordId;
		#endregion

		#region Constructors
		public IDExtendedPacket() : base()
		{
			this._idPacket = new IDPacketNew();
		}
		#endregion

		#region Public Properties
		public IDPacketNew IDPacket
		{
			get { return this._idPacket; }
			set { this._idPacket = value; }
		}
		public ushort MaxNaploIndex
		{
			get { return this._maxNaploIndex; }
			set { this._maxNaploIndex = value; }
		}
		public uint ParancsTablaRekordId
		{
			get { return this._parancsTablaRekordId; }
			set { this._parancsTablaRekordId = value; }
		}
		#endregion

		#region Public Methods
		#region IPacket members
		public int GetSize()
		{
			return BaseSize + this.IDPacket.GetSize();
		}
		public int GetSizeFromBytes()
		{
			return BaseSize + this.IDPacket.GetSize();
		}
		public byte[] ToBytes()
		{
			using (MemoryStream dataStream = new MemoryStream(this.GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(dataStream);

				writer.Write(this.IDPacket.ToBytes()); 
				writer.Write(this.MaxNaploIndex);
				writer.Write(this.ParancsTablaRekordId);

				writer.Flush();
				return dataStream.GetBuffer();
			}
		}
		public void FromBytes(byte[] data)
		{
			if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
			// The minimum length comes from the embedded packet already held, so replacing
			// IDPacket changes which inputs count as too short.
			if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream dataStream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(dataStream);
				Packets.ReadFromReader(reader, this._idPacket);
				Packets.ReadFromReader(reader, ref this._maxNaploIndex);
				Packets.ReadFromReader(reader, ref this._parancsTablaRekordId);
			}
		}
		#endregion
		#endregion
	}
}
