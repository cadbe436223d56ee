/*
 * An SMS request packet carrying only a phone number and a message, with no device id. The phone
 * number is converted to 20 bytes and the message to 158, giving a fixed 178-byte layout read back
 * in the same order. The second constructor fills the packet from a DBErtesites notification.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.SMSKuldo
{
	public class SendSMSPacket : IPacket
	{
		public static int BaseSize = 158+20;
		public string Telefonszam;
		const int TelefonszamLength = 20;
		public string Uzenet;
		const int UzenetLength = 158;
		
		public SendSMSPacket()
		{
			Telefonszam = "";
			Uzenet = "";
		}
		
		public SendSMSPacket(DBErtesites ertesites)
		{
			// ertesites and its Felhasznalo must be non-null, or this throws
			// NullReferenceException.
			Telefonszam = ertesites.Felhasznalo.Telefonszam;
			Uzenet = ertesites.SMSUzenet;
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

				writer.Write(Packets.GetBytesFromString(Telefonszam, TelefonszamLength));
				writer.Write(Packets.GetBytesFromString(Uzenet, UzenetLength));

				writer.Flush();
				// GetBuffer returns the internal array, which is 178 long while the two fields
				// fill it exactly.
				return memoryStream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			// Data shorter than 178 bytes is rejected, and any extra trailing bytes are ignored.
			if(data.Length < GetSizeFromBytes())
				throw new Exception("A csomag mérete túl kicsi.");
			using (Stream memoryStream = new MemoryStream(data)){
				BinaryReader reader = new BinaryReader(memoryStream);
				
				Telefonszam = Packets.GetStringFromBytes(reader.ReadBytes(TelefonszamLength), 0);
				Uzenet = Packets.GetStringFromBytes(reader.ReadBytes(UzenetLength), 0);
			}
		}
	}
}
