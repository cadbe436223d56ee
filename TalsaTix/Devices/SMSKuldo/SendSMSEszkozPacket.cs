/*
 * A fixed-size packet addressing an SMS to a specific device. It carries a 4-byte uint EszkozId,
 * then the phone number and the message, each converted by Packets.GetBytesFromString with lengths
 * 20 and 158. FromBytes reads the same three fields back in the same order.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
	public class SendSMSEszkozPacket : IPacket
	{
		/// <summary>
		/// 158-byte message plus 20-byte phone number plus 4-byte uint id, giving 182 bytes.
		/// </summary>
		public static int BaseSize = 158+20+4;
		private uint _eszkozId;
		private string _telefonszam;
		const int TelefonszamLength = 20;
		private string _uzenet;
		const int UzenetLength = 158;

		public SendSMSEszkozPacket()
		{
			Telefonszam = "";
			Uzenet = "";
		}

		public uint EszkozId {
			get {
				return _eszkozId;
			}
			set {
				_eszkozId = value;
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
			using (var memoryStream = new MemoryStream(GetSize())) {
				var writer = new BinaryWriter(memoryStream);
				writer.Write(_eszkozId);
				writer.Write(Packets.GetBytesFromString(_telefonszam, TelefonszamLength));
				writer.Write(Packets.GetBytesFromString(_uzenet, UzenetLength));

				writer.Flush();
				// GetBuffer returns the internal array, which is 182 long only while the writes
				// total exactly BaseSize.
				return memoryStream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			// Data shorter than 182 bytes is rejected, and any bytes beyond 182 are ignored.
			if(data.Length < GetSizeFromBytes())
				throw new Exception("A csomag mérete túl kicsi.");
			using (Stream memoryStream = new MemoryStream(data)){
				BinaryReader reader = new BinaryReader(memoryStream);
				// Reads the uint straight into the backing field by ref.
				Packets.ReadFromReader(reader, ref _eszkozId);
				Telefonszam = Packets.GetStringFromBytes(reader.ReadBytes(TelefonszamLength), 0);
				Uzenet = Packets.GetStringFromBytes(reader.ReadBytes(UzenetLength), 0);
			}
		}
	}
}
