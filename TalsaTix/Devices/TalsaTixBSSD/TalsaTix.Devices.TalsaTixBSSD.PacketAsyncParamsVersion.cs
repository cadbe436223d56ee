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
	/// A 2-byte packet carrying the parameter version.
	/// </summary>
	public class PacketAsyncParamsVersion : IPacket
	{
		public const int BaseSize = 2;

		/*
		 *  uint16_t	Paraméter leíró file tartalmának verziója a "Verzio" bejegyzésből.
		 */

		private ushort _verzio;
		/// <summary>
		/// Paraméter leíró file tartalmának verziója a "Verzio" bejegyzésből.
		/// </summary>
		public ushort Verzio { get { return _verzio; } set { _verzio = value; } }

        public PacketAsyncParamsVersion()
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
				writer.Write((UInt16)this.Verzio);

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
				Packets.ReadFromReader(reader, ref _verzio);
			}
		}
	}
}
