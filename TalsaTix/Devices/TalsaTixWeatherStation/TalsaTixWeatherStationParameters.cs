/*
 * Defines the weather station's 29 settings, covering server connection, power timing, logging,
 * motion sensor and alert options. Each has a default, a label, a hint text and a display group,
 * and all are stored by name in DictParameters. ToBytes and FromBytes move them as a version value
 * (read back as UInt16) followed by each parameter's own bytes in enum order 1 to 29, so the byte
 * layout comes from the enum values and not from dictionary order. The copy constructor and Copy
 * copy every parameter and re-point ListAzonosErtekuParameterek, so a copy's list entries refer to
 * objects in its own dictionary.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    public class TalsaTixWeatherStationParameters : AParameters
    {
		/// <summary>
		/// GetSizeFromBytes stops summing after this many parameters. The default constructor adds
		/// 29, so with that set the limit is never reached and every parameter's size is counted.
		/// </summary>
		private const int MIN_PARAMETER_COUNT = 30;
		
		/// <summary>
		/// Registers parameters 1 to 29 in enum order and leaves ListAzonosErtekuParameterek empty.
		/// </summary>
		public TalsaTixWeatherStationParameters()
			: base()
		{
			// The second constructor argument of every parameter (1 to 29) must equal its
			// TalsaTixWeatherStationParameterName value. ToBytes and FromBytes cast the loop index
			// to that enum and look the parameter up by name, so a gap or mismatch throws
			// KeyNotFoundException. ParameterGroup groups the parameters for display: 4 is GSM, 5
			// power management, 6 logging, 7 motion sensor and 8 alerts.
			this.ListAzonosErtekuParameterek = new List<AParameter>();
			this.DictParameters = new Dictionary<string, AParameter>();
			
			//gsm ip
			AParameter p = new ParameterString(TalsaTixWeatherStationParameterName.GSM_IP_CIM.ToString(), 1, "203.0.113.10", "Szerver IP Cím", "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, 17);
			p.ParameterGroup = 4;
			this.DictParameters.Add(p.DBName, p);
			//GSM PORT
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.GSM_PORT.ToString(), 2, "18699", ParameterType.UInt16, "Szerver Port", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
			p.ParameterGroup = 4;
			this.DictParameters.Add(p.DBName, p);
			//GSM TCP vagy UDP
			p = new ParameterNumber(
				TalsaTixWeatherStationParameterName.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte,
                "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<string>(){"TCP", "UDP"});
			p.ParameterGroup = 4;
			this.DictParameters.Add(p.DBName, p);
			//GSM APN
			p = new ParameterString(TalsaTixWeatherStationParameterName.GSM_APN.ToString(), 4, "STATIONAPN", "GSM APN", "Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 33);
			p.ParameterGroup = 4;
			this.DictParameters.Add(p.DBName, p);
			//GSM PPP Felhasználó
			p = new ParameterString(TalsaTixWeatherStationParameterName.GSM_PPP_FELHASZNALO.ToString(), 5, "", "GSM PPP Felhasználó", "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 17);
			p.ParameterGroup = 4;
			this.DictParameters.Add(p.DBName, p);
			//GSM PPP Jelszó
			p = new ParameterString(TalsaTixWeatherStationParameterName.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó", " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 17);
			p.ParameterGroup = 4;
			this.DictParameters.Add(p.DBName, p);

			//GSM Max hibaszám
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte, "GSM Max hiba szám [darab]", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);
			p.ParameterGroup = 4;
			this.DictParameters.Add(p.DBName, p);

			//GSM Total hibaszám
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "40", ParameterType.Byte, "GSM Total hiba szám [darab]", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);
			p.ParameterGroup = 4;
			this.DictParameters.Add(p.DBName, p);

			//Admin telefon - Max 20 karakter
			p = new ParameterString(TalsaTixWeatherStationParameterName.MNG_TEL.ToString(), 9, "+36700000000", "Admin Telefonszám", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 20);
			p.ParameterGroup = 4;
			this.DictParameters.Add(p.DBName, p);

            //Aktív állapotba lépési idő
            p = new ParameterNumber(TalsaTixWeatherStationParameterName.MNG_WAKE_PERIOD_TIME.ToString(), 10, "5", ParameterType.UInt16, "Aktív állapotba lépési időköz [perc]", "Ennyi időnként biztosan aktív állapotba lép ", VisualType.NumBox, true, 1, 14400);
			p.ParameterGroup = 5;
			this.DictParameters.Add(p.DBName, p);

			//Aktív állapotban töltött idő
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(), 11, "2", ParameterType.UInt16, "Aktív állapotban töltött idő [perc]", " Aktív állapotban ennyi ideig van, ha nem jön alert ", VisualType.NumBox, true, 1, 14400);
			p.ParameterGroup = 5;
			this.DictParameters.Add(p.DBName, p);

			//Alvásban töltött idő
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.MNG_SLEEP_PERIOD_TIME.ToString(), 12, "1", ParameterType.UInt16, "Alvás maximális ideje [perc]", "Ennyi időközönként felébred az eszköz és önellenőrzést végez", VisualType.NumBox, true, 1, 14400);
			p.ParameterGroup = 5;
			this.DictParameters.Add(p.DBName, p);

			// Készenlét maximális ideje
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.MNG_STANDBY_PERIOD_TIME.ToString(), 13, "500", ParameterType.UInt16, "Készenlét maximális ideje [ms]", "Legfeljebb ennyi ideig végzi az önellenőrzést", VisualType.NumBox, true, 2, 65535);
			p.ParameterGroup = 5;
			this.DictParameters.Add(p.DBName, p);

			// GSM onperiod
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.GSM_ON_PERIOD_TIME.ToString(), 14, "14400", ParameterType.UInt16, "Bekapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 1, 14400);
			p.ParameterGroup = 5;
			this.DictParameters.Add(p.DBName, p);

			// GSM offperiod
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.GSM_OFF_PERIOD_TIME.ToString(), 15, "0", ParameterType.UInt16, "Kikapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 1, 14400);
			p.ParameterGroup = 5;
			this.DictParameters.Add(p.DBName, p);

			//Off üzemmód
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.MNG_OFF_MODE.ToString(), 16, "0", ParameterType.Byte, "Off üzemmód", "Kikapcsol mindent és csak a táp állapotra ébred", VisualType.CheckBox, true);
			p.ParameterGroup = 5;
			this.DictParameters.Add(p.DBName, p);

			//Online mód
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.MNG_ONLINE_MOD_ON.ToString(), 17, "1", ParameterType.Byte, "Online mód", "Az eszköz online módba állítása. Online módban nem alszik el az eszköz.", VisualType.CheckBox, true);
			p.ParameterGroup = 5;
			this.DictParameters.Add(p.DBName, p);


			//Log file max eseményeinek száma
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.LOG_MAX_COUNT.ToString(), 18, "10", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
			p.ParameterGroup = 6;
			this.DictParameters.Add(p.DBName, p);

			//Log file lezárásának időlimitje
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 19, "120", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
			p.ParameterGroup = 6;
			this.DictParameters.Add(p.DBName, p);

			//Státusz mentésének időköze			
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 20, "60", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, 65535);
			p.ParameterGroup = 6;
			this.DictParameters.Add(p.DBName, p);

			//Mért adatok mentésének időköze	
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.LOG_MERES_PERIOD_TIME.ToString(), 21, "60", ParameterType.UInt16, "Mérési adatok mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment mérési adatot az eszköz", VisualType.NumBox, true, 0, 65535);
			p.ParameterGroup = 6;
			this.DictParameters.Add(p.DBName, p);

			//Gsensor küszöbérték		
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.GSENS_TRESHOLD.ToString(), 22, "18", ParameterType.Byte, "G szenzor küszöbérték [0,063 g]", " G szenzor érzékenységi küszöbszint", VisualType.NumBox, true, 1, 127);
			p.ParameterGroup = 7;
			this.DictParameters.Add(p.DBName, p);

			//Gsensor pergésmentesítése		
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.GSENS_DEBOUNCE.ToString(), 23, "1", ParameterType.Byte, "G szenzor pergésmentesítés [darab]", "G szenzor pergésmentesítés", VisualType.NumBox, true);
			p.ParameterGroup = 7;
			this.DictParameters.Add(p.DBName, p);

			//Gsensor üzemmódja			
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.GSENS_PERIOD.ToString(), 24, "3", ParameterType.Byte, "G szenzor üzemmód [speciális]", "Gsensor mérési időköz 0-7 [speciális] 0 = 1,25 ms , 1 = 2,5 ms , 2 = 5 ms , 3 = 10 ms , 4 = 20 ms , 5 = 80 ms , 6 = 160 ms , 7 = 640 ms", VisualType.NumBox, true, 0, 7);
			p.ParameterGroup = 7;
			this.DictParameters.Add(p.DBName, p);

			//Mozgás riasztás fenntartása ideje
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.MOZGAS_RIASZTAS_FENNTARTASI_IDO.ToString(), 25, "20", ParameterType.UInt16, "Mozgás riasztás fenntartási idő [másodperc]", "Ha mozgást érzékelt az eszköz, akkor ennyi másodpercig nem riasztja az újabb mozgás érzékelést", VisualType.NumBox, true, 15, 65535);
			p.ParameterGroup = 7;
			this.DictParameters.Add(p.DBName, p);

			//GPS reset periódusa			
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), 26, "90", ParameterType.Byte, "GPS újraindítás időköz [másodperc]", " GPS resetelési időköze, ha nincsmegfelelő adat", VisualType.NumBox, true, 10, 255);
			p.ParameterGroup = 7;
			this.DictParameters.Add(p.DBName, p);

			// The four combo box entries cover no SMS, SMS on alert, SMS when the alert ends, and
			// both.
			p = new ParameterNumber(TalsaTixWeatherStationParameterName.RIASZTAS_SMS.ToString(), 27, "0", ParameterType.Byte, "Értesítés SMS-ben eszközről", "Ha riasztást érzékel az eszköz, akkor SMS-t küld az admin telefonszámra (pl: mozgás riasztás)", VisualType.ComboBox, true, new List<string>(){"Nincs", "Riasztáskor", "Riasztás megszűnésekor", "Mindkét esetben"});
			p.ParameterGroup = 8;
			this.DictParameters.Add(p.DBName, p);
			//template
			p = new ParameterByteArray(TalsaTixWeatherStationParameterName.TEMPLATE.ToString(), 28, "0FFFFFB1000700302000000000000000", "Template HEX", "", VisualType.TextBox, true, 16);
			p.IsEnabled = false;
			p.ParameterGroup = 8;
			this.DictParameters.Add(p.DBName, p);
			//riasztás
			p = new ParameterByteArray(TalsaTixWeatherStationParameterName.RIASZTAS.ToString(), 29, "FFFF0000FFFF00000F000F0000000000", "Riasztás HEX", "", VisualType.TextBox, true, 16);
			p.IsEnabled = false;
			p.ParameterGroup = 8;
			this.DictParameters.Add(p.DBName, p);
	
		}
		
		/// <summary>
		/// Builds a copy without the default parameter set. Each parameter is copied through its
		/// Copy method, then each entry of the source's ListAzonosErtekuParameterek is swapped for
		/// the copy with the same DBName. A list entry whose DBName is not in the dictionary throws
		/// KeyNotFoundException.
		/// </summary>
		public TalsaTixWeatherStationParameters(TalsaTixWeatherStationParameters p)
		{
			this.DictParameters = new Dictionary<string, AParameter>();
			foreach(var paraminfo in p.DictParameters.Values)
			{
				this.DictParameters.Add(paraminfo.DBName, paraminfo.Copy());
			}
			this.ListAzonosErtekuParameterek = new List<AParameter>();
			foreach(var paraminfo in p.ListAzonosErtekuParameterek)
			{
				this.ListAzonosErtekuParameterek.Add(this.DictParameters[paraminfo.DBName]);
			}
		}
			
		/// <summary>
		/// Looks up by the enum member's name, which is also the DBName each parameter was
		/// registered under. The setter stores the value under that name without checking the
		/// value's own DBName.
		/// </summary>
		public AParameter this[TalsaTixWeatherStationParameterName dpn]
		{
			get{
				return this.DictParameters[dpn.ToString()];
			}
			set{
				this.DictParameters[dpn.ToString()] = value;
			}
		}

		/// <summary>
		/// Builds a fully defaulted instance, then replaces both collections that constructor
		/// filled with copies of this instance's parameters, in the same way as the copy
		/// constructor.
		/// </summary>
		public override IParameters Copy()
		{
			var p = new TalsaTixWeatherStationParameters();
			p.DictParameters = new Dictionary<string, AParameter>();
			foreach(var param in this.DictParameters.Values)
			{
				p.DictParameters.Add(param.DBName, param.Copy());
			}
			p.ListAzonosErtekuParameterek = new List<AParameter>();
			foreach(var param in this.ListAzonosErtekuParameterek)
			{
				p.ListAzonosErtekuParameterek.Add(p.DictParameters[param.DBName]);
			}
			
			return p;
		}
		
		
		public override int GetSize()
		{
			// Two bytes for the version, matching the ReadUInt16 in FromBytes, plus the size of
			// every parameter in the dictionary.
			int size = 2;
			foreach(var param in this.DictParameters.Values)
			{
				size += param.GetSize();
			}
			
			return size;
		}
		
		public override int GetSizeFromBytes()
		{
			int size = 2;
			// Counts the parameters visited so the loop can stop once MIN_PARAMETER_COUNT sizes
			// have been added.
			int i = 1;
			foreach(var param in this.DictParameters.Values)
			{
				size += param.GetSize();
				if(i == MIN_PARAMETER_COUNT) { break; }
				i++;
			}
			
			return size;
		}
		
		public override byte[] ToBytes()
		{
			// The stream's capacity is set to GetSize up front. GetBuffer returns the stream's
			// whole internal array, so it yields exactly the written bytes as long as they add up
			// to GetSize.
			using (MemoryStream mem = new MemoryStream(GetSize()))
			{
				BinaryWriter write = new BinaryWriter(mem);
				write.Write(Verzio);
				// Parameters are written by enum value 1 to 29 rather than in dictionary order, so
				// every enum value in that range must have a registered parameter.
				for(var eni=1;eni<=29;eni++)
				{
					AParameter param = this[(TalsaTixWeatherStationParameterName) eni];
					write.Write(param.ToBytes());
				}
				write.Flush();
				return mem.GetBuffer();
			}
		}
		
		public override void FromBytes(byte[] data)
		{
			int min = GetSizeFromBytes();
			// Rejects data shorter than the summed sizes before anything is read, and reports both
			// lengths in the message.
			if(data.Length < min) throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, min));
			using (Stream mem = new MemoryStream(data))
			{
				BinaryReader read = new BinaryReader(mem);
				// The version is replaced first, before any parameter is touched.
				Verzio = read.ReadUInt16();
				for(var eni=1;eni<=29;eni++)
				{
					AParameter param = this[(TalsaTixWeatherStationParameterName) eni];
					// Each parameter receives exactly its own GetSize bytes, in the same enum
					// order that ToBytes writes. If the stream runs short, ReadBytes returns fewer
					// bytes than requested.
					param.FromBytes(read.ReadBytes(param.GetSize()));
				}
			}
		}
		
		
    }
}
