/*
 * Holds a tracking device's full configuration as 37 named parameters and converts it to and from
 * the binary block exchanged with the device. The constructor fills a dictionary, keyed by each
 * parameter's name string, with default values, ranges and UI hints. The indexer, Copy and the two
 * size methods all work over that dictionary. ToBytes and FromBytes share one layout: a version
 * (read back as UInt16), parameters 1–25, one byte holding eight disable flags, then parameters
 * 34–37. Both size methods subtract SIZE_DIFF because that flag byte stands in for eight separate
 * parameters, and the minimum length used by FromBytes leaves the last parameter out.
 */
using System.Collections.Generic;
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.Kullancs3;

namespace TalsaTix.Devices.Kullancs3NS
{
	public class Kullancs3NSParameters : AParameters 
	{
		/// <summary>
		/// Number of parameters FromBytes reads unconditionally. GetSizeFromBytes counts this many
		/// of the 37 to get the minimum packet length, and FromBytes uses it as the upper bound of
		/// its second loop. So parameters 34–36 are read in that loop and parameter 37 is handled
		/// separately.
		/// </summary>
		private const int MIN_PARAMETER_COUNT = 36;

		/// <summary>
		/// Bytes taken off the summed parameter sizes in GetSize and GetSizeFromBytes, because the
		/// eight DISABLE_* parameters are serialized together as a single byte rather than one
		/// after another.
		/// </summary>
		public const int SIZE_DIFF = 7;
		
		/// <summary>
		/// Builds the default parameter set, adding each entry under its DBName; Dictionary.Add
		/// throws on a duplicate name. The second argument runs 1 to 37 in insertion order. ToBytes
		/// and FromBytes address parameters by casting ordinals to Kullancs3NSParameterName, so
		/// that numbering and the enum have to stay in step.
		/// </summary>
		public Kullancs3NSParameters()
		{
			ListAzonosErtekuParameterek = new List<AParameter>();	
			DictParameters = new Dictionary<string, AParameter>();
			
			// For string parameters the last argument is one more than the character limit stated
			// in the description (16 + 1 here).
			AParameter p = new ParameterString(Kullancs3NSParameterName.GSM_IP_CIM.ToString(), 1, "203.0.113.62", "Szerver IP Cím", "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, 16 + 1);
			DictParameters.Add(p.DBName, p);
			
			p = new ParameterNumber(Kullancs3NSParameterName.GSM_PORT.ToString(), 2, "18699", ParameterType.UInt16, "Szerver Port", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte, "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<string> { "TCP", "UDP" });
			DictParameters.Add(p.DBName, p);

			p = new ParameterString(Kullancs3NSParameterName.GSM_APN.ToString(), 4, "TRACKERAPN", "GSM APN", "Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 32 + 1);
			DictParameters.Add(p.DBName, p);

			p = new ParameterString(Kullancs3NSParameterName.GSM_PPP_FELHASZNALO.ToString(), 5, "", "GSM PPP Felhasználó", "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 16 + 1);
			DictParameters.Add(p.DBName, p);

			p = new ParameterString(Kullancs3NSParameterName.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó", " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 16 + 1);
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte, "GSM Max hiba szám [darab]", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "40", ParameterType.Byte, "GSM Total hiba szám [darab]", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);
			DictParameters.Add(p.DBName, p);

			p = new ParameterString(Kullancs3NSParameterName.MNG_TEL.ToString(), 9, "+36701234567", "Admin Telefonszám", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 19 + 1); 
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.MNG_WAKE_PERIOD_TIME.ToString(), 10, "60", ParameterType.UInt16, "Aktív állapotba lépési időköz [perc]", "Ennyi időnként biztosan aktív állapotba lép ", VisualType.NumBox, true, 1, 14400); 
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(), 11, "2", ParameterType.UInt16, "Aktív állapotban töltött idő [perc]", " Aktív állapotban ennyi ideig van, ha nem jön alert ", VisualType.NumBox, true, 1, 14400); 
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.MNG_SLEEP_PERIOD_TIME.ToString(), 12, "10", ParameterType.UInt16, "Alvás maximális ideje [perc]", "Ennyi időközönként felébred az eszköz és önellenőrzést végez", VisualType.NumBox, true, 1, 14400); 
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.MNG_STANDBY_PERIOD_TIME.ToString(), 13, "500", ParameterType.UInt16, "Készenlét maximális ideje [ms]", "Legfeljebb ennyi ideig végzi az önellenőrzést", VisualType.NumBox, true, 2, 65535); 
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.LOG_MAX_COUNT.ToString(), 14, "60", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 15, "120", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 16, "15", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment adatot az eszköz", VisualType.NumBox, true, 0, 65535);
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.KEEP_ALIVE_TIME.ToString(), 17, "15000", ParameterType.UInt16, "Kommunikáció fentartási idő [ms]", "Kommunikáció fentartási idő ha nem jön újabb csomag [ms]", VisualType.NumBox, true);
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), 18, "90", ParameterType.Byte, "GPS újraindítás időköz [másodperc]", " GPS resetelési időköze, ha nincsmegfelelő adat", VisualType.NumBox, true, 10, 255); 
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.GPS_HIBERNATE.ToString(), 19, "1", ParameterType.Byte, "GPS hibernálás mód bekapcsolása", "GPS modul hibárnálása, kikapcsolás helyett. Ezáltal gyorsabban lehet újra éleszteni a modult, visszont nővekszik a fogyasztás.", VisualType.CheckBox, true);
			DictParameters.Add(p.DBName, p);
			
			p = new ParameterNumber(Kullancs3NSParameterName.GSENS_TRESHOLD.ToString(), 20, "18", ParameterType.Byte, "G szenzor küszöbérték [0,063 g]", " G szenzor érzékenységi küszöbszint", VisualType.NumBox, true, 1, 127); 
			DictParameters.Add(p.DBName, p);
			
			p = new ParameterNumber(Kullancs3NSParameterName.GSENS_DEBOUNCE.ToString(), 21, "1", ParameterType.Byte, "G szenzor pergésmentesítés [darab]", "G szenzor pergésmentesítés", VisualType.NumBox, true); 
			DictParameters.Add(p.DBName, p);
			
			p = new ParameterNumber(Kullancs3NSParameterName.GSENS_PERIOD.ToString(), 22, "3", ParameterType.Byte, "G szenzor üzemmód [speciális]", "Gsensor mérési időköz 0-7 [speciális] 0 = 1,25 ms , 1 = 2,5 ms , 2 = 5 ms , 3 = 10 ms , 4 = 20 ms , 5 = 80 ms , 6 = 160 ms , 7 = 640 ms", VisualType.NumBox, true, 0, 7); 
			DictParameters.Add(p.DBName, p);
			
			p = new ParameterNumber(Kullancs3NSParameterName.MOZGAS_RIASZTAS_FENNTARTASI_IDO.ToString(), 23, "20", ParameterType.UInt16, "Mozgás riasztás fenntartási idő [másodperc]", "Ha mozgást érzékelt az eszköz, akkor ennyi másodpercig nem riasztja az újabb mozgás érzékelést", VisualType.NumBox, true, 15, 65535); 
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.MNG_ONLINE_MOD_ON.ToString(), 24, "0", ParameterType.Byte, "Online mód", "Az eszköz online módba állítása. Online módban folyamatosan küldi a státusz adatokat.", VisualType.CheckBox); 
			DictParameters.Add(p.DBName, p);
			
			p = new ParameterNumber(Kullancs3NSParameterName.MNG_OFF_MODE.ToString(), 25, "0", ParameterType.Byte, "Off üzemmód", "", VisualType.CheckBox, true); 
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.DISABLE_GSENSOR.ToString(), 26, "1", ParameterType.Byte, "G szenzor kikapcsolása", "", VisualType.CheckBox, true); 
			p.IsEnabled = false;
			// All eight DISABLE_* flags get the same IndexOnDevice 26, matching the single flag
			// byte they share in ToBytes and FromBytes.
			Byte index = 26;
			p.IndexOnDevice = index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.DISABLE_RTC.ToString(), 27, "0", ParameterType.Byte, "Óra IC és NVRam kikapcsolása", "", VisualType.CheckBox, true); 
			p.IsEnabled = false;
			p.IndexOnDevice = index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.DISABLE_SD.ToString(), 28, "1", ParameterType.Byte, "SD kártya kikapcsolása", "", VisualType.CheckBox, true); 
			p.IsEnabled = false;
			p.IndexOnDevice = index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.DISABLE_CAN.ToString(), 29, "0", ParameterType.Byte, "CAN kikapcsolása", "", VisualType.CheckBox, true); 
			p.IsEnabled = false;
			p.IndexOnDevice = index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.DISABLE_GPS.ToString(), 30, "0", ParameterType.Byte, "GPS kikapcsolása", "", VisualType.CheckBox, true); 
			p.IsEnabled = false;
			p.IndexOnDevice = index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.DISABLE_GSM.ToString(), 31, "0", ParameterType.Byte, "GSM kikapcsolása", "", VisualType.CheckBox, true); 
			p.IsEnabled = false;
			p.IndexOnDevice = index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.DISABLE_FLASH.ToString(), 32, "0", ParameterType.Byte, "Flash kikapcsolása", "", VisualType.CheckBox, true); 
			p.IsEnabled = false;
			p.IndexOnDevice = index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.DISABLE_LED.ToString(), 33, "0", ParameterType.Byte, "Led kikapcsolása", "", VisualType.CheckBox, true); 
			p.IsEnabled = false;
			p.IndexOnDevice = index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.GSM_ON_PERIOD_TIME.ToString(), 34, "14400", ParameterType.UInt16, "Bekapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 2, 14400); 
			// The pre-increment moves past the shared flag index, so GSM_ON_PERIOD_TIME,
			// GSM_OFF_PERIOD_TIME and GPS_VALOS_LED get device indexes 27, 28 and 29.
			p.IndexOnDevice = ++index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.GSM_OFF_PERIOD_TIME.ToString(), 35, "10", ParameterType.UInt16, "Kikapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 0, 14400); 
			p.IndexOnDevice = ++index;
			DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(Kullancs3NSParameterName.GPS_VALOS_LED.ToString(), 36, "0", ParameterType.Byte, "Ha a GPS adatok valósak a Zöld LED folyamatosan világít", "", VisualType.ComboBox, true, new List<string> { "Nem", "Igen" }); 
			p.IndexOnDevice = ++index;
			DictParameters.Add(p.DBName, p);

			// Last parameter in the layout. FromBytes reads it apart from the rest through
			// Packets.ReadFromReaderCheckLength, and GetSizeFromBytes leaves it out of the minimum
			// length.
			p = new ParameterNumber(Kullancs3NSParameterName.RFID_KIKAPCSOLAS_KESLETETES.ToString(), 37, "60", ParameterType.UInt16, "RFID olvasó kikapcsolás késleltetés [másodperc]", "RFID olvasó kikapcsolás késleltetés ha van gyújtás [másodperc]", VisualType.NumBox, true, 0, 65535); 
			p.ParameterGroup = 7;
			DictParameters.Add(p.DBName, p);
			
		}

		/// <summary>
		/// Builds a new dictionary from each parameter's Copy() result instead of reusing p's
		/// dictionary.
		/// </summary>
		public Kullancs3NSParameters(Kullancs3NSParameters p)
		{
			DictParameters = new Dictionary<string, AParameter>();
			foreach (var param in p.DictParameters.Values) {
				DictParameters.Add(param.DBName, param.Copy());	
			}
			ListAzonosErtekuParameterek = new List<AParameter>();
			foreach (var item in p.ListAzonosErtekuParameterek)
			{
				// Looks up the copied parameter by DBName instead of adding item, so each list
				// entry is the same object stored in the new dictionary. A list entry whose name
				// is missing from the dictionary throws KeyNotFoundException.
				ListAzonosErtekuParameterek.Add(DictParameters[item.DBName]);
			}
		}

		/// <summary>
		/// Looks up by the enum member's name, the same string passed as each parameter's first
		/// constructor argument. The getter throws KeyNotFoundException for a name not in the
		/// dictionary, and the setter adds or replaces the entry.
		/// </summary>
		public AParameter this [Kullancs3NSParameterName dpn] 
		{
		    get { return DictParameters[dpn.ToString()]; }
		    set { DictParameters[dpn.ToString()] = value; }
		}
		
		/// <summary>
		/// Performs the same copy as the copy constructor, returned as IParameters.
		/// </summary>
		public override IParameters Copy() 
		{
			// The default constructor fills in defaults first; they are discarded when
			// DictParameters and the list are replaced below.
			Kullancs3NSParameters p = new Kullancs3NSParameters();
			p.DictParameters = new Dictionary<string, AParameter>();
			foreach (var param in DictParameters.Values) {
				p.DictParameters.Add(param.DBName, param.Copy());	
			}
			p.ListAzonosErtekuParameterek = new List<AParameter>();
			foreach (var item in this.ListAzonosErtekuParameterek)
			{
				p.ListAzonosErtekuParameterek.Add(p.DictParameters[item.DBName]);
			}
			return p;
		}
		
		/// <summary>
		/// Size of the serialized block: 2 bytes for the version plus every parameter's GetSize,
		/// minus SIZE_DIFF for the packed flags. ToBytes uses it as the initial stream capacity.
		/// </summary>
		public override int GetSize()
		{
			int size = 2;
			foreach (var param in DictParameters.Values) {
				size += param.GetSize();	
			}
			return size - SIZE_DIFF;
		}

		/// <summary>
		/// Minimum length FromBytes accepts; like GetSize, but it sums only the first
		/// MIN_PARAMETER_COUNT parameters the dictionary enumerates. db counts the parameters
		/// already added: the loop adds parameter 1 and tests 1 against 36, and so on, until the
		/// 36th has been added and db equals 36, then it stops before the 37th.
		/// </summary>
		public override int GetSizeFromBytes()
		{
			int size = 2;
			int db = 1;
			foreach (var param in DictParameters.Values)
			{
				size += param.GetSize();
				if (db == MIN_PARAMETER_COUNT)
				{
					break;
				}
				db++;
			}
			return size - SIZE_DIFF;
		}
		
		/// <summary>
		/// Writes the version, parameters 1–25, the flag byte and parameters 34–37 in that order.
		/// FromBytes reads them back in the same order, so the two must change together.
		/// </summary>
		public override byte[] ToBytes() 
		{
			using(var stream = new System.IO.MemoryStream(GetSize()))
			{
				BinaryWriter w = new BinaryWriter(stream);
				w.Write(Verzio);	
				// Casting i to Kullancs3NSParameterName selects parameters by enum value. Values
				// 26–33 are skipped here because those are the flags packed below.
				for(int i = 1; i < 26; i++)
				{
					var p = this[(Kullancs3NSParameterName)i]; 
					w.Write(p.ToBytes());
				}
				// Packs the flags with DISABLE_GSENSOR in bit 0 up to DISABLE_LED in bit 7. For
				// example, GSENSOR = 1 and SD = 1 with all others 0 give 0x05.
				byte bits = 0;
				bits |= (byte)((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_GSENSOR]).GetValue();	
				bits |= (byte)(((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_RTC]).GetValue() << 1);	
				bits |= (byte)(((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_SD]).GetValue() << 2);	
				bits |= (byte)(((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_CAN]).GetValue() << 3);	
				bits |= (byte)(((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_GPS]).GetValue() << 4);	
				bits |= (byte)(((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_GSM]).GetValue() << 5);	
				bits |= (byte)(((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_FLASH]).GetValue() << 6);	
				bits |= (byte)(((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_LED]).GetValue() << 7);	
				w.Write(bits);
				// Runs through 37, so unlike the matching loop in FromBytes this one also writes
				// RFID_KIKAPCSOLAS_KESLETETES.
				for(int i = 34; i < 38; i++)
				{
					var p = this[(Kullancs3NSParameterName)i]; 
					w.Write(p.ToBytes());
				}
				w.Flush();
				return stream.GetBuffer();
			}
		}

		/// <summary>
		/// Fills this set from a packet in the ToBytes layout by calling FromBytes on the parameter
		/// objects already in the dictionary.
		/// </summary>
		public override void FromBytes(byte[] data)
		{
			int minSize = GetSizeFromBytes();
			// Rejects packets shorter than GetSizeFromBytes before any reading, so a packet may
			// lack the last parameter's bytes and still pass this check.
			if (data.Length < minSize) throw new PacketException(String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, minSize));
			using(System.IO.Stream stream = new System.IO.MemoryStream(data))
			{
				BinaryReader r = new BinaryReader(stream);
				// Each parameter consumes exactly p.GetSize() bytes, so the offsets of later
				// fields depend on the sizes of the parameters currently in this set.
				Verzio = r.ReadUInt16();	
				for(int i = 1; i < 26; i++)
				{
					var p = this[(Kullancs3NSParameterName)i]; 
					p.FromBytes(r.ReadBytes(p.GetSize()));
				}
				// Unpacks the flag byte into the string values "1" or "0". For example, 0x05 sets
				// DISABLE_GSENSOR and DISABLE_SD to "1" and the other six to "0".
				byte bits = r.ReadByte();
				this[Kullancs3NSParameterName.DISABLE_GSENSOR].Value = (bits & 1) > 0 ? "1" : "0";
				this[Kullancs3NSParameterName.DISABLE_RTC].Value = (bits & ( 1 << 1)) > 0 ? "1" : "0";
				this[Kullancs3NSParameterName.DISABLE_SD].Value = (bits & ( 1 << 2)) > 0 ? "1" : "0";
				this[Kullancs3NSParameterName.DISABLE_CAN].Value = (bits & ( 1 << 3)) > 0 ? "1" : "0";
				this[Kullancs3NSParameterName.DISABLE_GPS].Value = (bits & ( 1 << 4)) > 0 ? "1" : "0";
				this[Kullancs3NSParameterName.DISABLE_GSM].Value = (bits & ( 1 << 5)) > 0 ? "1" : "0";
				this[Kullancs3NSParameterName.DISABLE_FLASH].Value = (bits & ( 1 << 6)) > 0 ? "1" : "0";
				this[Kullancs3NSParameterName.DISABLE_LED].Value = (bits & ( 1 << 7)) > 0 ? "1" : "0";
				// Reads parameters 34 to 36, the last ones the minimum length covers.
				for(int i = 34; i <= MIN_PARAMETER_COUNT; i++)
				{
					var p = this[(Kullancs3NSParameterName)i]; 
					p.FromBytes(r.ReadBytes(p.GetSize()));
				}
				// The last parameter goes through Packets.ReadFromReaderCheckLength instead of a
				// direct read, since its bytes lie beyond the minimum length checked above.
				var lastParam = this[Kullancs3NSParameterName.RFID_KIKAPCSOLAS_KESLETETES];
				Packets.ReadFromReaderCheckLength(r, lastParam);
			}
		}
		
	}
}
