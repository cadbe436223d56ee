/*
 * A 4-byte status packet made of a 2-byte ParamsVersion, a GSM status byte and an SMS status byte.
 * FromBytes also unpacks GSMStatusz into a signal level, a percentage and 0/1 flags.
 * SMSKuldoDisplayStatusBasePacket.RefreshFromStatus then copies those values.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
	public class StatusPacket : EntityBase, IPacket
	{
		public const int BaseSize = 4;
		
		public ushort ParamsVersion;
		public byte GSMStatusz;
		public byte SMSStatusz;
		
		public byte GSMTerero;
		public byte GSMTereroSzazalek;
		public byte GSMPowerOn;
		public byte GSMConnectionActive;
		public byte GPRSConnectionActive;
        
		public StatusPacket()
		{
		}
		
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

				// Writing ushort, byte, byte gives the 4 bytes of BaseSize, in the same order
				// FromBytes reads them.
				writer.Write(ParamsVersion); //2
				writer.Write(GSMStatusz); //3
				writer.Write(SMSStatusz); //4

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

			using (var memoryStream = new MemoryStream(data)) {
				var reader = new BinaryReader(memoryStream);
				Packets.ReadFromReader(reader, ref ParamsVersion);
				Packets.ReadFromReader(reader, ref GSMStatusz);
				Packets.ReadFromReader(reader, ref SMSStatusz);
				
				GSMTerero = (byte) (GSMStatusz & 0x1F);
				// Scales the 0 to 31 level to 0 to 100, and the byte cast truncates. For example,
				// 15 gives 48.39, which becomes 48, and 31 gives 100.
				GSMTereroSzazalek = (byte)(GSMTerero * 100.0 / 31);
				// Each flag bit is normalized to 0 or 1, so the display packet's change checks
				// compare plain booleans held as bytes.
				GSMPowerOn = (GSMStatusz & 0x20) > 0 ? (byte)1 : (byte)0;
				GSMConnectionActive = (GSMStatusz & 0x40) > 0 ? (byte)1 : (byte)0;
				GPRSConnectionActive = (GSMStatusz & 0x80) > 0 ? (byte)1 : (byte)0;
			}
		}
	}
}
