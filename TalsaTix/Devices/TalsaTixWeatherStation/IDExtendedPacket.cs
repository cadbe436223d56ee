/*
 * Serializes a device identification block followed by a log-index limit and a command-table
 * record id into one binary packet, and parses it back. ToBytes writes the inner IDPacketNew bytes
 * first, then the ushort and the uint. FromBytes reads them in the same order from one stream, so
 * the field order in the two methods must stay matched.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
	public class IDExtendedPacket : IPacket
	{
		/// <summary>
		/// Bytes added after the inner ID packet: 2 for the ushort MaxNaploIndex plus 4 for the
		/// uint ParancsTablaRekordId.
		/// </summary>
		public const int BaseSize = 6;

		private IDPacketNew _idPacket;
		public IDPacketNew IDPacket
		{
			get { return _idPacket; }
		}

		ushort _maxNaploIndex;
		/// <summary>
		/// Muszáj lekérdezni minden induláskor
		/// </summary>
		public ushort MaxNaploIndex
		{
			get { return _maxNaploIndex; }
			set { _maxNaploIndex = value; }
		}

		uint _parancsTablaRekordId;
		/// <summary>
		/// ParancsTabla belső id...Ahoz, hogy regisztrálni tudom az Összekapcsot azonosítóhoz.
		/// </summary>
		public uint ParancsTablaRekordId
		{
			get
			{ return _parancsTablaRekordId; }
			set
			{ _parancsTablaRekordId = value; }
		}

		public IDExtendedPacket()
		{
			_idPacket = new IDPacketNew();
		}

		#region IPacket Members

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
			using (MemoryStream ms = new MemoryStream( GetSize() ))
			{
				BinaryWriter bw = new BinaryWriter( ms );

				bw.Write( this.IDPacket.ToBytes() );
				bw.Write( MaxNaploIndex );
				bw.Write( ParancsTablaRekordId );
				
				bw.Flush();
				return ms.GetBuffer();
			}
		}

		public void FromBytes( byte[] data )
		{
			if (data == null)
				throw new ArgumentNullException( "A 'data' értéke null." );

			// The minimum length uses the inner packet's current size, so data shorter than 6 plus
			// that size is rejected before any field is read.
			if (data.Length < GetSizeFromBytes())
				throw new PacketException( "A 'data' mérete túl kicsi." );

			using (MemoryStream ms = new MemoryStream( data ))
			{
				BinaryReader br = new BinaryReader( ms );
				Packets.ReadFromReader( br, _idPacket );
				Packets.ReadFromReader( br, ref _maxNaploIndex );
				Packets.ReadFromReader( br, ref _parancsTablaRekordId );
			}
		}

		#endregion
	}
}
