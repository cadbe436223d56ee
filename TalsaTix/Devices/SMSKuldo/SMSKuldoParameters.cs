/*
 * Defines the SMS-sending device's configuration as nine named parameters in DictParameters, keyed
 * by the SMSKuldoParameterName string. The parameters cover the server address and port, the
 * TCP/UDP choice, the APN, the PPP user and password, two AT error limits and an admin phone
 * number. The wire form is a 2-byte Verzio followed by each parameter's own bytes in enum order 1
 * to 9. The copy constructor and Copy both duplicate every parameter. They then rebuild
 * ListAzonosErtekuParameterek to point at the new copies, so the list and the dictionary share the
 * same instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
	public class SMSKuldoParameters: AParameters
	{
		private const int MIN_PARAMETER_COUNT = 1;
		
		public SMSKuldoParameters()
		{
			ListAzonosErtekuParameterek = new List<AParameter>();
			DictParameters = new Dictionary<string, AParameter>();
			AParameter param;

			// ToBytes and FromBytes look parameters up by casting the values 1 to 9 to
			// SMSKuldoParameterName, so every one of those enum values needs an entry here. The
			// trailing length (17) is one more than the 16-character maximum stated in the
			// description.
			param = new ParameterString(SMSKuldoParameterName.GSM_IP_CIM.ToString(), 1, "203.0.113.10", "Szerver IP Cím",
			                            "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, 17);
			DictParameters.Add(param.DBName, param);
			param = new ParameterNumber(SMSKuldoParameterName.GSM_PORT.ToString(), 2, "18688", ParameterType.UInt16, "Szerver Port",
			                            "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
			DictParameters.Add(param.DBName, param);
			param = new ParameterNumber(SMSKuldoParameterName.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte, "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false,
			                            new List<string>() {"TCP","UDP"});
			DictParameters.Add(param.DBName, param);
			param = new ParameterString(SMSKuldoParameterName.GSM_APN.ToString(), 4, "internet.vodafone.net", "GSM APN", "Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 33);
			DictParameters.Add(param.DBName, param);
			param = new ParameterString(SMSKuldoParameterName.GSM_PPP_FELHASZNALO.ToString(), 5, "", "GSM PPP Felhasználó",
			                            "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 17);
			DictParameters.Add(param.DBName, param);
			param = new ParameterString(SMSKuldoParameterName.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó", " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 17);
			DictParameters.Add(param.DBName, param);
			param = new ParameterNumber(SMSKuldoParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte,
			                            "GSM Max hiba szám [darab]", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);
			DictParameters.Add(param.DBName, param);
			param = new ParameterNumber(SMSKuldoParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "60", ParameterType.Byte,
			                            "GSM Total hiba szám [darab]", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);
			DictParameters.Add(param.DBName, param);
            param = new ParameterString(SMSKuldoParameterName.MNG_TEL.ToString(), 9, "+36700000000", "Admin Telefonszám",
                                        "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 20);
            DictParameters.Add(param.DBName, param);
		}
		
		public SMSKuldoParameters(SMSKuldoParameters p)
		{
			DictParameters = new Dictionary<string, AParameter>();
			
			foreach (var item in p.DictParameters.Values)
			{
				DictParameters.Add(item.DBName, item.Copy());
			}
			ListAzonosErtekuParameterek = new List<AParameter>();
			foreach (var item in p.ListAzonosErtekuParameterek)
			{
				// Entries are matched by DBName, so every list item must also be a dictionary key;
				// otherwise this throws KeyNotFoundException.
				ListAzonosErtekuParameterek.Add(DictParameters[item.DBName]);
			}
		}
		
		/// <summary>
		/// Uses the enum name as the key. The getter throws KeyNotFoundException for a missing
		/// name, and the setter adds or replaces the entry.
		/// </summary>
		public AParameter this [SMSKuldoParameterName dpn]
		{
			get
			{
				return DictParameters[dpn.ToString()];
			}
			set
			{
				DictParameters[dpn.ToString()] = value;
			}
		}
		public override IParameters Copy()
		{
			// The parameterless constructor builds all the defaults, and its dictionary is then
			// replaced wholesale by copies of this instance's parameters.
			SMSKuldoParameters p = new SMSKuldoParameters();
			p.DictParameters = new Dictionary<string, AParameter>();
			
			foreach (var item in DictParameters.Values)
			{
				p.DictParameters.Add(item.DBName, item.Copy());
			}
			p.ListAzonosErtekuParameterek = new List<AParameter>();
			foreach (var item in ListAzonosErtekuParameterek)
			{
				p.ListAzonosErtekuParameterek.Add(p.DictParameters[item.DBName]);
			}
			return p;
		}
		
		public override int GetSize()
		{
			// Starts at 2 for the ushort Verzio, then adds each parameter's size.
			var size = 2;
			foreach (var item in DictParameters.Values)
			{
				size += item.GetSize();
			}
			return size;
		}
		
		public override int GetSizeFromBytes()
		{
			// Counts only the first MIN_PARAMETER_COUNT (1) parameter the dictionary yields, so
			// the minimum is 2 plus that one parameter's size.
			var size = 2;
			var meretsorolasSzama = 1;
			foreach (var item in DictParameters.Values)
			{
				size += item.GetSize();
				if(meretsorolasSzama == MIN_PARAMETER_COUNT)
					break;
				meretsorolasSzama++;
			}
			return size;
		}
		
		public override byte[] ToBytes()
		{
			using (var memoryStream = new MemoryStream(GetSize())) {
				var writer = new BinaryWriter(memoryStream);
				
				writer.Write(Verzio); //2
				// The fixed 1 to 9 loop sets the wire order by enum value, independent of the
				// dictionary's order.
				for (byte i = 0x01; i <= 0x09; i++) {
					var dijSsmsParameter = this[(SMSKuldoParameterName)i];
					writer.Write(dijSsmsParameter.ToBytes());
				}
				writer.Flush();
				// GetBuffer returns the internal array, whose length is the initial GetSize
				// capacity unless the writes exceeded it.
				return memoryStream.GetBuffer();
			}
		}
		
		public override void FromBytes(byte[] data)
		{
			var minSize = GetSizeFromBytes();
			if(data.Length < minSize)
				throw new PacketException(String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, minSize));
			using (Stream memoryStream = new MemoryStream(data)){
				var reader = new BinaryReader(memoryStream);
				// Verzio comes first as a 2-byte ushort, matching the 2 counted in both size
				// methods.
				Verzio = reader.ReadUInt16(); //2
				for (byte i = 0x01; i <= 0x09; i++) {
					var dijSsmsParameter = this[(SMSKuldoParameterName)i];
					// The up-front size check covers only the first parameter. Later parameters
					// get whatever ReadBytes returns, which is shorter than requested once the
					// data runs out.
					dijSsmsParameter.FromBytes(reader.ReadBytes(dijSsmsParameter.GetSizeFromBytes()));
				}
			}
		}
	}
}
