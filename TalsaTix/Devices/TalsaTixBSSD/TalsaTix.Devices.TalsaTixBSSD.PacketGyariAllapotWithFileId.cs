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
	/// Factory-default packet of 16 bytes: the "DEFAULT" bytes padded to 8, then a 4-byte record id
	/// and a 4-byte file index.
	/// </summary>
	public class PacketGyariAllapotWithFileId : IPacket
	{
		public const int SIZE = 16;

		private byte[] _default;
		/// <summary>
		/// Restart üzenet a készülék belső változóinak gyári alapértelmezésbe
		///     állításához
		/// </summary>
		public byte[] Default { get { return _default; } set { _default = value; } }

		private uint _recordId;
		/// <summary>
		/// Állapot tábla rekord id-ja. A cfg-ben lehet beállítani, hogy mely
		///     sorban keressen.
		/// </summary>
		public uint RecordId { get { return _recordId; } set { _recordId = value; } }

		private uint _fileIndex;
		/// <summary>
		/// WriteFileIndex - NaploSegedIndex thj.\nTL5000.cfg alapján WriteFileIndex
		///     vagy StrokeCount az aktuális file index értéke
		/// </summary>
		public uint FileIndex { get { return _fileIndex; } set { _fileIndex = value; } }

        public PacketGyariAllapotWithFileId(uint rekordId, uint fileId)
		{
            this.RecordId = rekordId;
            // The length of 8 is part of SIZE. Changing it shifts the id and the index that
            // follow.
            this._default = Packets.GetBytesFromString("DEFAULT", 8);
            this.FileIndex = fileId;
		}

		/// <summary>
		/// Returns the size of the current instance in bytes
		/// </summary>
		public int GetSize()
		{
			return SIZE;
		}

		/// <summary>
		/// Returns the size from a raw array in bytes
		/// </summary>
		public int GetSizeFromBytes()
		{
			return SIZE;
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
				writer.Write((Byte[])this._default);
				writer.Write((UInt32)this.RecordId);
				writer.Write((UInt32)this.FileIndex);

				writer.Flush();
				return ms.GetBuffer();
			}
		}

		/// <summary>
		/// Reading this packet from a raw array is not supported
		/// </summary>
		/// <exception cref="NotSupportedException" />
		public void FromBytes(byte[] data)
		{
			// This packet is only ever sent, so decoding always throws.
			throw new NotSupportedException();
		}
	}
}
