/*
 * Represents the display status part nested in AtfolyasMeroAllapotPacket. It holds an error value
 * serialised as 4 bytes, plus an error text. It can be built empty or from a DataRow whose
 * ADAT_STRING column holds the bytes as hex text. Refresh and Copy move the error value and the
 * text between instances.
 */
using System;
using TalsaTix.Communications;
using TalsaTix.Classes;
using System.IO;
using System.Data;

namespace TalsaTix.Devices.AtfolyasMero
{
	/// <summary>
	/// Átfolyásmérő Státusz packet.
	/// Ezt rakja be  a DBTorzsbe a DBRegisztráció
	/// Ezt küldi el újra egyenként a protokoll aszinkon táblából.
	/// Státuszt elemeit állítja ezzel a kliens a monitoor packetnok [IServerProtokol]
	/// </summary>
	public class AtfolyasMeroDisplayStatusBasePacket : AStatusBasePacket
	{
		/// <summary>
		/// Both the minimum and the actual encoded length are 4 bytes, the width of the error
		/// value.
		/// </summary>
		public const int MinSize = 4;
		public const int Size = 4;


		#region konstruktor
		public AtfolyasMeroDisplayStatusBasePacket() : base()
		{
			ErrorString = "";
		}

		public AtfolyasMeroDisplayStatusBasePacket(AtfolyasMeroFullStrukturaPacket k2fsp) : this()
		{
		}

		public AtfolyasMeroDisplayStatusBasePacket(DataRow dr) : this()
		{
			// FromBytes throws PacketException if the decoded hex gives fewer than 4 bytes.
			FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
		}
		#endregion

		public override string ToString()
		{
			// Only the error text appears, formatted as "Hiba <text>; ".
			return string.Format("Hiba {0}; ", ErrorString);
		}

		#region metodusok
		public override void Refresh(AStatusBasePacket s)
		{
			// The cast throws InvalidCastException if s is another AStatusBasePacket subtype.
			AtfolyasMeroDisplayStatusBasePacket tmp = ((AtfolyasMeroDisplayStatusBasePacket)s);
			Error = tmp.Error;
			ErrorString = tmp.ErrorString;
		}

		public override AStatusBasePacket Copy()
		{
			AtfolyasMeroDisplayStatusBasePacket ret = new AtfolyasMeroDisplayStatusBasePacket();
			ret.Refresh(this);
			return ret;
		}


		/// <summary>
		/// Hibák összegyűjtése
		/// </summary>
		/// <returns></returns>
		public override UInt32 GetError()
		{
			// Returns the stored error value unchanged, with no further collection or masking.
			return Error;
		}


		/// <summary>
		/// Hibák szövege string
		/// </summary>
		private void _setErrorString(){ }

		#endregion


		#region IProcol Members

		public override int GetSize()
		{
			return Size;

		}

		public override int GetSizeFromBytes()
		{
			return Size;
		}

		public override byte[] ToBytes()
		{
			using(MemoryStream packet = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(packet);

				// The error value is the whole payload, and FromBytes reads it back from offset 0.
				writer.Write(Error);

				writer.Flush();

				return packet.GetBuffer();
			}
		}

		public override void FromBytes(byte[] data)
		{
			// This local shadows the Size constant and has the same value, 4.
			int Size = GetSizeFromBytes();

			if(data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if(data.Length < Size)
				throw new PacketException("A 'data' mérete túl kicsi.");

			using(MemoryStream packet = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(packet);

				Packets.ReadFromReaderCheckLength(reader, ref _error);

				_setErrorString();
			}
		}

		#endregion
	}
}
