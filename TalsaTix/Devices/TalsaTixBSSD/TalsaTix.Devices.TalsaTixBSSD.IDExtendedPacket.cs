//Generated Packet
//Generating date: 2012-02-16
using System;
using System.Linq;
using TalsaTix.Communications;
using TalsaTix.Classes;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Schema;
using System.Security.Cryptography;

namespace TalsaTix.Devices.TalsaTixBSSD
{
	/// <summary>
	/// Identification packet. It holds the nested IDPacketNew followed by a fixed 40-byte tail: 13
	/// + 4 + 13 + 2 + 4 + 4.
	/// </summary>
	public class IDExtendedPacket : IPacket
	{
		public const int BaseSize = 40;

		private IDPacketNew _idPacket;
		public IDPacketNew IDPacket { get { return _idPacket; } }

		private byte[] _recipeId;
		/// <summary>
		/// Receptazonosito
		/// </summary>
		public byte[] RecipeId { get { return _recipeId; } set { _recipeId = value; } }

		private uint _externalDeviceId;
		/// <summary>
		/// Állapot tábla rekord id-ja. A TL5000.cfg-ben lehet beállítani, hogy mely
		///     sorban keressen.
		/// </summary>
		public uint ExternalDeviceId { get { return _externalDeviceId; } set { _externalDeviceId = value; } }

		private byte[] _externalRecipeId;
		/// <summary>
		/// A receptet tartalmazo file neve a TL5000 szoftverek altal olvasott
		///     databaseben
		/// </summary>
		public byte[] ExternalRecipeId { get { return _externalRecipeId; } set { _externalRecipeId = value; } }

		private ushort _maxNaploIndex;
		/// <summary>
		/// WriteFileIndex - NaploSegedIndex thj.\nTL5000.cfg alapján WriteFileIndex
		///     vagy StrokeCount az aktuális file index értéke
		/// </summary>
		public ushort MaxNaploIndex { get { return _maxNaploIndex; } set { _maxNaploIndex = value; } }

		private uint _parancsTablaRekordId;
		/// <summary>
		/// Amelyik parancs miatt elindult az azonosítás
		/// </summary>
		public uint ParancsTablaRekordId { get { return _parancsTablaRekordId; } set { _parancsTablaRekordId = value; } }

		private uint _inicFileIndex;
		/// <summary>
		/// A gép esetében ez mindig null, 
		/// mivel csak akkor küldi az azonosítást a gép, ha növekedett a WriteFileIndex
		/// </summary>
		public uint InicFileIndex { get { return _inicFileIndex; } set { _inicFileIndex = value; } }

		public IDExtendedPacket()
		{
			_idPacket = new IDPacketNew();
			// Both recipe arrays must stay 13 bytes long. ToBytes writes them whole, so any other
			// length shifts the later fields and changes the packet size.
			_recipeId = new byte[13];
			_externalRecipeId = new byte[13];
		}

		/// <summary>
		/// Returns the size of the current instance in bytes
		/// </summary>
		public int GetSize()
		{
			return BaseSize + this.IDPacket.GetSize();
		}

		/// <summary>
		/// Returns the size from a raw array in bytes
		/// </summary>
		public int GetSizeFromBytes()
		{
			return BaseSize + this.IDPacket.GetSize();
		}

		/// <summary>
		/// Converts the packet into a raw array representation
		/// </summary>
		/// <returns>The raw array value of the current instance</returns>
		/// <exception cref="PacketException" />
		/// <exception cref="IOException" />
		public byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			using (BinaryWriter writer = new BinaryWriter(ms))
			{
				// The write order sets the wire layout and must match the read order in FromBytes.
				writer.Write(this.IDPacket.ToBytes());
				writer.Write(this.RecipeId);
				writer.Write(this.ExternalDeviceId);
				writer.Write(this.ExternalRecipeId);
				writer.Write(this.MaxNaploIndex);
				writer.Write(this.ParancsTablaRekordId);
				writer.Write(this.InicFileIndex);

				writer.Flush();
				// GetBuffer returns the stream's internal buffer. Its length equals the capacity
				// given at construction only while no more than GetSize bytes are written.
				return ms.GetBuffer();
			}
		}

		/// <summary>
		/// Retrieve the packet value from a raw array
		/// </summary>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="PacketException" />
		/// <exception cref="IOException" />
		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			// The size check uses the current nested packet's size, not a value read from data.
			if (data.Length < this.GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream ms = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(ms))
			{
				Packets.ReadFromReader(reader, this._idPacket);
				Packets.ReadFromReader(reader, ref _recipeId);
				Packets.ReadFromReader(reader, ref _externalDeviceId);
				Packets.ReadFromReader(reader, ref _externalRecipeId);
				Packets.ReadFromReader(reader, ref _maxNaploIndex);
				Packets.ReadFromReader(reader, ref _parancsTablaRekordId);
				Packets.ReadFromReader(reader, ref _inicFileIndex);
			}
		}

	}

}
