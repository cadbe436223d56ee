/*
 * Carries a parameter version as one unsigned 16-bit value in a 2-byte packet, written and read
 * little-endian by BinaryWriter and BinaryReader.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
	public class PacketAsyncParamsVersion : IPacket
	{
		public const int BaseSize = 2;

		private ushort _verzio;

		public PacketAsyncParamsVersion()
		{
		}

		public ushort Verzio
		{
			get { return _verzio; }
			set { _verzio = value; }
		}

		public int GetSize()
		{
			return BaseSize;
		}

		public int GetSizeFromBytes()
		{
			return BaseSize;
		}

		/// <summary>
		/// The stream capacity is GetSize(), which is 2, so GetBuffer returns just the two written
		/// bytes; version 0x0102 gives 02 01.
		/// </summary>
		public byte[] ToBytes()
		{
			using (MemoryStream memoryStream = new MemoryStream(this.GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(memoryStream);

				bw.Write(Verzio);

				bw.Flush();
				return memoryStream.GetBuffer();
			}
		}
		
		/// <summary>
		/// Rejects null and anything shorter than 2 bytes, and ignores bytes after the first two.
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

				Packets.ReadFromReader(reader, ref this._verzio);
			}
		}
	}
}
