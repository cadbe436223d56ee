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
	/// Reset command packet. It holds the six bytes made from "RESET", padded out, followed by a
	/// 4-byte record id, giving 10 bytes in total.
	/// </summary>
	public class ResetPacket : IPacket
	{
		public const int BaseSize = 10;

		private byte[] _reset;
		/// <summary>
		/// "RESET" karakter sorozat
		/// </summary>
		public byte[] Reset { get { return _reset; } set { _reset = value; } }

		private string _resetString;
		/// <summary>
		/// "RESET" karakter sorozat
		/// </summary>
		public string ResetString { get { return _resetString; } set { _resetString = value; } }

		private uint _recordId;
		/// <summary>
		/// RekordId
		/// </summary>
		public uint RecordId { get { return _recordId; } set { _recordId = value; } }

		public ResetPacket(uint rekordID)
		{
			RecordId = rekordID;
			ResetString = "RESET";
			// The length of 6 together with the 4-byte id gives BaseSize 10. If this length
			// changes, BaseSize must change with it.
			Reset = Packets.GetBytesFromString(ResetString, 6);
		}
		
		/// <summary>
		/// Returns the size of the current instance in bytes
		/// </summary>
		public int GetSize()
		{
			return BaseSize;
		}

		/// <summary>
		/// Returns the size from a raw array in bytes
		/// </summary>
		public int GetSizeFromBytes()
		{
			return BaseSize;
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
				writer.Write(this.Reset);
				writer.Write(this.RecordId);

				writer.Flush();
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
			if (data.Length < this.GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream ms = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(ms))
			{
				// Only the bytes and the id are read back. ResetString is not updated from data.
				Packets.ReadFromReader(reader, ref _reset);
				Packets.ReadFromReader(reader, ref _recordId);
			}
		}
	}
}
