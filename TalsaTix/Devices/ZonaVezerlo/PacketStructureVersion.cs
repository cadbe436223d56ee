using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
	/// <summary>
	/// Fixed-size log body holding a four-byte structure version; used for log types 30 and 32 in
	/// BaseLogPacket.
	/// </summary>
	public class PacketStructureVersion : ILog
	{
		public const int BaseSize = 4;
		
		/// <summary>
		/// Struktura ID-ja.
		/// </summary>
		uint _structureVersion;
		
		public PacketStructureVersion()
		{
			// Starts empty so Adat is never null before the first FromBytes.
			Adat = new byte[0];
		}
		
		/// <summary>
		/// Struktura verzió azonosító.
		/// </summary>
		public uint StructureVersion {
			get { return _structureVersion; }
			set { _structureVersion = value; }
		}

		public byte[] Adat
		{
			get;
			private set;
		}
		
		public int GetSize()
        {
			return BaseSize;
        }

		/// <summary>
		/// A bemenő byte adatok mérete.
		/// </summary>
		/// <returns><see cref="int" />.</returns>
		public int GetSizeFromBytes()
		{
			return BaseSize;
		}
		
		/// <summary>
		/// Összeállítja a byte adatsort a <see cref=
		/// "PacketStructureVersion" /> csomagból.
		/// </summary>
		/// <returns><see cref="T:System.Byte[]" />.</returns>
		public byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(ms);

				bw.Write(StructureVersion);
				bw.Flush();
				
				// GetBuffer returns the whole internal array, whose capacity was set to four bytes
				// from GetSize.
				return ms.GetBuffer();
			}
		}

		/// <summary>
		/// Bejövő byte adat feldolgozása
		/// </summary>
		/// <param name="data">Bejövő byte vektor. Nem lehet null és beteltt feltételezi a teljes csomagot.</param>
		public void FromBytes(byte[] data)
		{
			if(data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if(data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

			using(MemoryStream ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);

				// Reads only the first four bytes; extra input stays in Adat but is not parsed.
				Packets.ReadFromReader(br, ref _structureVersion);
			}
		}

	}
}
