using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.ZonaVezerlo;
using System.Data;

namespace TalsaTix.Devices.ZonaVezerlo
{
	/// <summary>
	/// Fixed-size log body holding a single four-byte record id; used for log types 1 and 2 in
	/// BaseLogPacket.
	/// </summary>
	public class PacketResetLog : ILog
	{
		public const int BaseSize = 4;

		/// <summary>
		/// RekordId.
		/// </summary>
		uint _rekordId;

        public PacketResetLog()
        {
        }

        public PacketResetLog(DataRow dr)
            : this()
        {
            // The ADAT_STRING column holds the record as hex text; it is turned back into bytes
            // and parsed the same way as device data.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
		
		/// <summary>
		/// RekordId.
		/// </summary>
		public uint RekordId {
			get { return _rekordId; }
			set { _rekordId = value; }
		}

		public byte[] Adat
		{
			get;
            private set;
		}

		/// <summary>
		/// Nyomtatásbarát formára alakítja a csomag nullázásból visszatérő tartalmát.
		/// </summary>
		/// <returns><see cref="string" />.</returns>
		public override string ToString()
		{
			return string.Format("RekordId: {0}; ",
			                     RekordId);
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
		/// "PacketResetLog" /> csomagból.
		/// </summary>
		/// <returns><see cref="T:System.Byte[]" />.</returns>
		public byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(ms);

				bw.Write(RekordId);
				bw.Flush();
				
				// GetBuffer returns the stream's whole internal array, so the length equals the
				// capacity given from GetSize, here four bytes.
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

			// Only the first four bytes are read; any longer input is accepted and kept whole in
			// Adat.
			if(data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat keeps the caller's array itself, so later changes to that array show through
            // here.
            Adat = data;

			using(MemoryStream ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);

				Packets.ReadFromReader(br, ref _rekordId);
			}
		}

	}
}
