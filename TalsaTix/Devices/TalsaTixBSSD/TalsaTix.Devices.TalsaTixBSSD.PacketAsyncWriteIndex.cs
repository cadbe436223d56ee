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
	/// A 4-byte packet carrying the write request's sequence number.
	/// </summary>
	public class PacketAsyncWriteIndex : IPacket
	{
		public const int BaseSize = 4;

		/*
		 *  uint32_t	Kiíratási kérés sorszáma (ez nő minden egyes azonosításkor).
		 */

		private uint _writeIndex;
		/// <summary>
		/// Kiíratási kérés sorszáma (ez nő minden egyes azonosításkor).
		/// </summary>
		public uint WriteIndex { get { return _writeIndex; } set { _writeIndex = value; } }

        public PacketAsyncWriteIndex()
        {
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
				writer.Write((UInt32)this.WriteIndex);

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
				Packets.ReadFromReader(reader, ref _writeIndex);
			}
		}
	}
}
