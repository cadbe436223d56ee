/*
 * A 5-byte basic status packet made of a battery/power byte, a GSM status byte, speed,
 * acceleration and error. FromBytes keeps the raw data in Adat and unpacks the bit fields into the
 * derived properties. ToBytes writes only the five raw fields, so changes made to the derived
 * properties are not serialized. The DataRow constructor decodes the "ADAT" column, whose value
 * must be a byte[] or the cast throws.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
	public class StatusBasePacket : IPacket
	{
		public const int BaseSize = 5;
		
		public byte AkkumulatorSzintSzazalekTap;
		public byte GSMStatusz;
		public byte Sebesseg;
		public byte Gyorsulas;
		public byte Error;
        
		public StatusBasePacket()
		{
		}
		
		public StatusBasePacket(DataRow dr): this()
		{
			FromBytes((byte[]) dr["ADAT"]);
		}
		
		public byte AkkumulatorSzintSzazalek { get; set; }
		
		public byte Tap { get; set; }
		
		public byte GSMTerero { get; set; }
		
		public byte GSMPowerOn { get; set; }
		
		public byte GSMConnectionActive { get; set; }
		
		public byte GPRSConnectionActive { get; set; }
		
		public byte[] Adat { get; private set; }
		
		public int GetSize()
		{
			return BaseSize;
		}
		
		
		public int GetSizeFromBytes()
		{
			return BaseSize;
		}
		
		public byte[] ToBytes()
		{
			using (var memoryStream = new MemoryStream(GetSize())) {
				var writer = new BinaryWriter(memoryStream);
				writer.Write(AkkumulatorSzintSzazalekTap);
				writer.Write(GSMStatusz);
				writer.Write(Sebesseg);
				writer.Write(Gyorsulas);
				writer.Write(Error); //4

				writer.Flush();
				return memoryStream.GetBuffer();
			}
		}
		
		public void FromBytes(byte[] data)
		{
			if(data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			Adat = data;
			using (var memoryStream = new MemoryStream(data)) {
				var reader = new BinaryReader(memoryStream);
				Packets.ReadFromReader(reader,ref AkkumulatorSzintSzazalekTap);
				// The high bit (0x80) is a power flag and the low 7 bits are the battery percent.
				// For example, 0xC8 (200) gives AkkumulatorSzintSzazalek 72 and Tap 1.
				AkkumulatorSzintSzazalek = AkkumulatorSzintSzazalekTap >= 128 ?
					(byte)(AkkumulatorSzintSzazalekTap - 128) : AkkumulatorSzintSzazalekTap;
				Tap = (AkkumulatorSzintSzazalekTap & 0x80) > 0 ? (byte)1 : (byte)0;
				Packets.ReadFromReader(reader,ref GSMStatusz);
				// The low 5 bits hold the signal level (0 to 31). The three flags keep their
				// masked values, so they read 0 or 32, 64 or 128, unlike the 0/1 flags that
				// StatusPacket produces.
				GSMTerero = (byte) (GSMStatusz & 0x1F);
				GSMPowerOn = (byte) (GSMStatusz & 0x20);
				GSMConnectionActive = (byte) (GSMStatusz & 0x40);
				GPRSConnectionActive = (byte) (GSMStatusz & 0x80);
                Packets.ReadFromReader(reader, ref Sebesseg);
                Packets.ReadFromReader(reader, ref Gyorsulas);
                Packets.ReadFromReader(reader, ref Error);
			}
		}
	}
}
