/*
 * Decodes an incoming SMS packet. FromBytes reads a fixed 20-byte phone number field and treats
 * every remaining byte as the message text, converting both through Packets.GetStringFromBytes.
 * The packet is receive-only: ToBytes throws NotSupportedException. GetSize and GetSizeFromBytes
 * report only the 20-byte phone field, which is the minimum accepted length.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
	public class ReadSMSPacket : IPacket
	{
		public static int BaseSize = 20;
		private byte[] _telefonszamArray;
		private string _telefonszam;
		const int TelefonszamLength = 20;
		private string _uzenet;

		public ReadSMSPacket()
		{
			TelefonszamArray = new byte[TelefonszamLength];
			Telefonszam = "";
			Uzenet = "";
		}

		public byte[] TelefonszamArray {
			get {
				return _telefonszamArray;
			}
			set {
				_telefonszamArray = value;
			}
		}

		public string Telefonszam {
			get {
				return _telefonszam;
			}
			set {
				_telefonszam = value;
			}
		}

		public string Uzenet {
			get {
				return _uzenet;
			}
			set {
				_uzenet = value;
			}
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
			throw new NotSupportedException();
		}

		public void FromBytes(byte[] data)
		{
			if(data.Length < GetSizeFromBytes())
				throw new Exception("A csomag mérete túl kicsi.");
			using (Stream memoryStream = new MemoryStream(data)){
				BinaryReader reader = new BinaryReader(memoryStream);
				// The raw phone bytes are kept in the backing field as well as being decoded into
				// Telefonszam.
				_telefonszamArray = reader.ReadBytes(TelefonszamLength);
				Telefonszam = Packets.GetStringFromBytes(_telefonszamArray, 0);
				// The message takes everything after the phone field. For example, a 50-byte
				// packet gives a 30-byte message, and a 20-byte packet gives ReadBytes(0), an
				// empty array.
				Uzenet = Packets.GetStringFromBytes(reader.ReadBytes(data.Length-TelefonszamLength), 0);
			}
		}
	}
}
