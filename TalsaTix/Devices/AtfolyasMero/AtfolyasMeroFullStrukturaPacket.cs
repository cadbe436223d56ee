/*
 * Parses a fixed 41-byte status record into public fields: flag bytes, signed GSensorVec values,
 * supply and battery readings, temperatures, GPS data, a mode and an error word. After reading, it
 * derives a percentage from GSMTereroRaw and a battery percentage through
 * AData.ConvertKullancs2Akku. It also derives signed latitude and longitude from packed raw values
 * via AData.FokPerc. The input array is kept in Adat.
 */
using System;
using System.Text;
using TalsaTix.Communications;
using TalsaTix.Classes;
using System.IO;
using System.Data;


namespace TalsaTix.Devices.AtfolyasMero
{
	public class AtfolyasMeroFullStrukturaPacket : EntityBase, IPacket
	{
		/// <summary>
		/// Sum of the fields read in FromBytes: 11 flag bytes, 3 sbytes, 2 bytes, 3 UInt16, 2
		/// Int16, 3 bytes, 2 UInt32 and 2 UInt16 give 11+3+2+6+4+3+8+4 = 41.
		/// </summary>
		public const int BaseSize = 41;

		public byte		IsTap;
		public byte		GSMPowerOn;
		public byte		GSMConnectionActive;
		public byte 	GPRSConnectionActive;
		public byte 	GSensorAlert;
		public byte 	TapfeszultsegMegvaltozott;
		public byte		CsorgetesJelzes;
		public byte 	GSensorHiba;
		public byte 	TempW1Hiba;
		public byte 	TempTCN75Hiba;
		public byte 	RTCHiba;
		public SByte 	GSensorVec0; 
		public SByte 	GSensorVec1; 
		public SByte 	GSensorVec2;
		public byte 	GSensorDiffMax;
		public byte 	GSMTereroRaw;
		public UInt16	GSMTap;
		public UInt16 	AkkumulatorSzintMV;
        public UInt16 	Tapfeszultseg;
		public Int16  	TempW1;
		public Int16  	TempTCN75;
		public byte 	GPSValos;
		public byte 	Sebesseg;
		public byte 	MuholdakSzama;
		public UInt32 	SzelessegRaw;
		public UInt32 	HosszusagRaw;
		public UInt16 	Mode;
        public UInt16 	MCMDHiba;
		public byte 	AkkumulatorSzintSzazalek;
        public byte 	GSMTereroSzazalek;
		/// <summary>
		/// Derived in FromBytes from SzelessegRaw and HosszusagRaw; these are not part of the byte
		/// layout.
		/// </summary>
		public double 	Szelesseg;
		public double 	Hosszusag;



		public AtfolyasMeroFullStrukturaPacket() : base()
		{
			// Stays empty until FromBytes stores the parsed array.
			Adat = new Byte[0];
		}


		/// <summary>
		/// A logfile rekordból kinyert hexadecimális adat konvertálva byte tömbbé.
		/// </summary>
		public byte[] Adat { get; set; }


		#region IPacket Members

		/// <summary>
		/// Csomag hely foglalás. Amennyi helyet foglal akkora helyet lehet belőle (toBytes) kinyerni, 
		/// ha nem annyi lett leküldve a klienstől akkor exception (FromBytes).
		/// A GetSize() visszatérési értéke mindig a BaseSize.
		/// </summary>
		public virtual int GetSize()
		{
			return BaseSize;
		}

		/// <summary>
		/// Ahogy értelmezi a csomagban lévő byte tömböt.
		/// </summary>
		public virtual int GetSizeFromBytes()
		{
			return BaseSize;
		}

		public virtual byte[] ToBytes()
		{
			using(MemoryStream packet = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(packet);


				writer.Flush();

				return packet.GetBuffer();
			}
		}

		public virtual void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			// Only the first 41 bytes are parsed; longer arrays are accepted and stored whole in
			// Adat.
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using(MemoryStream packet = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(packet);
			
				// The order and width of these reads define the wire layout. Reordering or
				// retyping any field shifts every later one.
				Packets.ReadFromReader(reader, ref IsTap);
				Packets.ReadFromReader(reader, ref GSMPowerOn);
				Packets.ReadFromReader(reader, ref GSMConnectionActive);
				Packets.ReadFromReader(reader, ref GPRSConnectionActive);

				Packets.ReadFromReader(reader, ref GSensorAlert);
				Packets.ReadFromReader(reader, ref TapfeszultsegMegvaltozott);
				Packets.ReadFromReader(reader, ref CsorgetesJelzes);
				Packets.ReadFromReader(reader, ref GSensorHiba);
				Packets.ReadFromReader(reader, ref TempW1Hiba);
				Packets.ReadFromReader(reader, ref TempTCN75Hiba);
				Packets.ReadFromReader(reader, ref RTCHiba);
				Packets.ReadFromReader(reader, ref GSensorVec0);
				Packets.ReadFromReader(reader, ref GSensorVec1);
				Packets.ReadFromReader(reader, ref GSensorVec2);
				Packets.ReadFromReader(reader, ref GSensorDiffMax);
				Packets.ReadFromReader(reader, ref GSMTereroRaw);
				Packets.ReadFromReader(reader, ref GSMTap);
				Packets.ReadFromReader(reader, ref AkkumulatorSzintMV);
				Packets.ReadFromReader(reader, ref Tapfeszultseg);
				Packets.ReadFromReader(reader, ref TempW1);
				Packets.ReadFromReader(reader, ref TempTCN75);
				Packets.ReadFromReader(reader, ref GPSValos);
				Packets.ReadFromReader(reader, ref Sebesseg);
				Packets.ReadFromReader(reader, ref MuholdakSzama);
				Packets.ReadFromReader(reader, ref SzelessegRaw);
				Packets.ReadFromReader(reader, ref HosszusagRaw);
				Packets.ReadFromReader(reader, ref Mode);
				Packets.ReadFromReader(reader, ref MCMDHiba);

                // Treats 31 as full scale and truncates the result: 31 gives 100, and 15 gives 48.
                GSMTereroSzazalek 			= (byte)((double)GSMTereroRaw / 31 * 100);
                AkkumulatorSzintSzazalek 	= (byte)AData.ConvertKullancs2Akku(AkkumulatorSzintMV);

                //Szélessség N minus S
                byte[] bytes = BitConverter.GetBytes(SzelessegRaw);
                // BitConverter uses machine byte order, so on a little-endian machine bytes[3] is
                // the top byte of the UInt32. That top byte is used as the degree part.
                byte fokSzelesseg = bytes[3];

                var byteArray = new byte[4];
                // Copies only the low three bytes; the fourth byte of byteArray stays 0, so the
                // degree byte is left out of the minutes value.
                System.Buffer.BlockCopy(bytes, 0, byteArray, 0, 3);
                //Az irány kinyerése a byte tömbből
                byte iranySzelesseg = (byte)(byteArray[2] & (byte)128);
                // Bit 7 of the third byte, bit 23 overall, is the direction flag. It is saved
                // first and then cleared, so the remaining 23 bits form the minutes value.
                // Example: raw 0x2F801234 gives degree 47, the flag set and minutes 0x1234 = 4660.
                byteArray[2] &= (byte)127;
                uint percSzelesseg = BitConverter.ToUInt32(byteArray, 0);

                double Szelesseg = AData.FokPerc(fokSzelesseg, percSzelesseg);

                // A cleared direction bit makes the result negative; a set bit leaves it positive.
                if (iranySzelesseg == 0)
                    Szelesseg *= -1;

                // The local variable shadows the field, hence the explicit this.
                this.Szelesseg = Szelesseg;

                 // Hosszúság +E minus - W

                bytes = BitConverter.GetBytes(HosszusagRaw);
                // Longitude uses the same packing as latitude: degree in the top byte, direction
                // in bit 23 and minutes in the low 23 bits.
                byte fokHosszusag = bytes[3];
                byteArray = new byte[4];
                System.Buffer.BlockCopy(bytes, 0, byteArray, 0, 3);
                byte iranyHosszusag = (byte)(byteArray[2] & (byte)128);
                byteArray[2] &= (byte)127;
                uint percHosszusag = BitConverter.ToUInt32(byteArray, 0);

                double Hosszusag = AData.FokPerc(fokHosszusag, percHosszusag);

                if (iranyHosszusag == 0)
                    Hosszusag *= -1;

                this.Hosszusag = Hosszusag;

			}
			// Stores the caller's array itself, and only after parsing has finished without an
			// exception.
			Adat = data;
		}
		#endregion
	}
}
