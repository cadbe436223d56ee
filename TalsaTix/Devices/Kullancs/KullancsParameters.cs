/*
 * Defines one device's configuration parameter set. It builds the set with defaults, deep-copies
 * it and converts it to and from a byte packet. The constructor fills DictParameters with typed
 * parameter objects keyed by database name. Each object carries an index, default text, value
 * type, labels, display control and, for some, a value range. ToBytes writes a two-byte version
 * followed by each parameter's bytes in dictionary enumeration order, and FromBytes walks that
 * same order. FromBytes accepts an older, shorter packet holding only the first 25 parameters, and
 * it reads each of the three later parameters only while the packet extends past the bytes already
 * accounted for.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TalsaTix.Devices.Kullancs
{
	/// <summary>
	/// Each copy keeps ListAzonosErtekuParameterek pointing at the same parameter objects as its
	/// own DictParameters, so a change through either collection is seen in both.
	/// </summary>
	public class KullancsParameters : AParameters
	{
		/// <summary>
		/// Number of parameters in the older packet layout. GetSizeFromBytes and FromBytes stop
		/// after this many entries, and KEEP_ALIVE_TIME, the last of them, uses it as its index.
		/// </summary>
		private const int MIN_PARAMETER_COUNT = 25;

		public KullancsParameters()
		{
			// The list starts empty, and this constructor adds nothing to it.
			this.ListAzonosErtekuParameterek = new List<AParameter>();
			this.DictParameters = new Dictionary<string, AParameter>();

			// IP cim
			AParameter p = new ParameterString(
				KullancsParameterName.GSM_IP_CIM.ToString(),
				1,
				"203.0.113.10", // default ip
				"Szerver IP Cím",
				"Erre az IP címre csatlakozik az eszköz (Max 16 karakter)",
				VisualType.TextBox,
				isVisible: true,
				size: 16 + 1);
			// DBName is the dictionary key, so a repeated name would make Add throw. The size is
			// the stated maximum length plus one byte, here 16 + 1 = 17 bytes.
			this.DictParameters.Add(p.DBName, p);

			// Port
			p = new ParameterNumber(
				KullancsParameterName.GSM_PORT.ToString(),
				2,
				"30000", // default port
				ParameterType.UInt16,
				"Szerver Port",
				"Ezen a porton csatlakozik az eszköz",
				VisualType.NumBox,
				isVisible: true);
			this.DictParameters.Add(p.DBName, p);

			// TCP vagy UDP
			p = new ParameterNumber(
				KullancsParameterName.GSM_TCP_UDP.ToString(),
				3,
				"0", // default TCP
				ParameterType.Byte,
				"GSM TCP vagy UDP",
				"Gprs kapcsolat Tcp vagy Udp",
				VisualType.ComboBox,
				isVisible: false,
				comboboxItems: new List<string>() { "TCP", "UDP" });
			// Hidden from display but still serialized. The byte holds the combo index, where 0
			// means TCP, the default, and 1 means UDP.
			this.DictParameters.Add(p.DBName, p);

			// APN
			p = new ParameterString(KullancsParameterName.GSM_APN.ToString(),
				4,
				"internet.vodafone.net", // default apn
				"GSM APN",
				"Gprs Apn neve (Max 32 karakter)",
				VisualType.TextBox,
				isVisible: true,
				size: 32 + 1);
			this.DictParameters.Add(p.DBName, p);

			// GSM PPP felhasznalo
			p = new ParameterString(KullancsParameterName.GSM_PPP_FELHASZNALO.ToString(),
				5,
				"", // default empty
				"GSM PPP Felhasználó",
				"Gprs PPP felhasználói név (Max 16 karakter)",
				VisualType.TextBox,
				isVisible: true,
				size: 16 + 1);
			this.DictParameters.Add(p.DBName, p);

			// GSM PPP jelszo
			p = new ParameterString(KullancsParameterName.GSM_PPP_JELSZO.ToString(),
				6,
				"", // default empty
				"GSM PPP Jelszó",
				" Gprs PPP jelszó (Max 16 karakter)",
				VisualType.TextBox,
				isVisible: true,
				size: 16 + 1);
			this.DictParameters.Add(p.DBName, p);

			// GSM MAX hiba szam
			p = new ParameterNumber(KullancsParameterName.GSM_MAX_HIBA_SZAM.ToString(),
				7,
				"20", // default is 20
				ParameterType.Byte,
				"GSM Max hiba szám [darab]",
				"Gsm AT parancs hibaszámláló (Feladatra vonatkozó)",
				VisualType.NumBox,
				isVisible: true,
				minValue: 10,
				maxValue: Byte.MaxValue);
			this.DictParameters.Add(p.DBName, p);

			// GSM TOTAL hiba szam
			p = new ParameterNumber(
				KullancsParameterName.GSM_TOTAL_HIBA_SZAM.ToString(),
				8,
				"60", // default 60
				ParameterType.Byte,
				"GSM Total hiba szám [darab]",
				"Gsm AT parancs hibaszámláló (Globális)",
				VisualType.NumBox,
				isVisible: true,
				minValue: 20,
				maxValue: Byte.MaxValue);
			// The global counter has a minimum of 20 and a default of 60, above the per-task
			// counter's minimum of 10 and default of 20. Both are limited to the byte range.
			this.DictParameters.Add(p.DBName, p);

			// MNG TEl 
			p = new ParameterString(
				KullancsParameterName.MNG_TEL.ToString(),
				9, "+36700000000",
				"Admin Telefonszám",
				"Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)",
				VisualType.TextBox,
				isVisible: true,
				size: 19 + 1);
			this.DictParameters.Add(p.DBName, p);

			// ACTIVE PERIOD TIME 
			p = new ParameterNumber(
				KullancsParameterName.MNG_WAKE_PERIOD_TIME.ToString(),
				10,
				"120", // default 120
				ParameterType.UInt16,
				"Aktív állapotba lépési időköz [perc]",
				"Ennyi időnként biztosan aktív állapotba lép ",
				VisualType.NumBox,
				isVisible: true,
				minValue: 1,
				maxValue: UInt16.MaxValue);
			// The range is 1 to 65535 minutes, the full unsigned 16-bit span above zero.
			this.DictParameters.Add(p.DBName, p);

			// DININAMIC ACTIVE PERIOD TIME
			p = new ParameterNumber(
				KullancsParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(),
				11,
				"2", // default 2
				ParameterType.Byte,
				"Aktív állapotban töltött idő [perc]",
				" Aktív állapotban ennyi ideig van, ha nem jön alert ",
				VisualType.NumBox,
				isVisible: true,
				minValue: 1,
				maxValue: byte.MaxValue);
			this.DictParameters.Add(p.DBName, p);

			// sleep time 
			p = new ParameterNumber(
				KullancsParameterName.MNG_SLEEP_PERIOD_TIME.ToString(),
				12,
				"4000", // default 4000
				ParameterType.UInt16,
				"Alvás maximális ideje [perc]",
				"A Sleep ideje",
				VisualType.NumBox,
				isVisible: true,
				minValue: 1,
				maxValue: UInt16.MaxValue);
			this.DictParameters.Add(p.DBName, p);

			// standby time 
			p = new ParameterNumber(
				KullancsParameterName.MNG_STANDBY_PERIOD_TIME.ToString(),
				13,
				"100", // default 100
				ParameterType.UInt16,
				"Készenlét maximális ideje [ms]",
				"A Standby ideje",
				VisualType.NumBox,
				isVisible: true,
				minValue: 2,
				maxValue: UInt16.MaxValue);
			// The minimum is 2 ms, and the upper bound is the 16-bit maximum.
			this.DictParameters.Add(p.DBName, p);

			// gps period time 
			p = new ParameterNumber(
				KullancsParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(),
				14,
				"10", // default 10
				ParameterType.Byte,
				"GPS újraindítás időköz [másodperc]",
				" GPS resetelési időköze, ha nincsmegfelelő adat",
				VisualType.NumBox,
				isVisible: true,
				minValue: 10,
				maxValue: Byte.MaxValue);
			this.DictParameters.Add(p.DBName, p);

			// LOG STATUS PERIOD TIME 
			p = new ParameterNumber(
				KullancsParameterName.MNG_LOG_STATUS_PERIOD_TIME.ToString(),
				15, "60", // default 60
				ParameterType.Byte,
				"Státusz mentési időköz  [másodperc]",
				"Státusz rekord mentésének periódus ideje",
				VisualType.NumBox,
				isVisible: true,
				minValue: 1,
				maxValue: Byte.MaxValue);
			this.DictParameters.Add(p.DBName, p);

			// LOG WRITE PERIOD TIME 
			p = new ParameterNumber(
				KullancsParameterName.MNG_LOG_WRITE_PERIOD_TIME.ToString(),
				16,
				"240", // default 240
				ParameterType.Byte,
				"Log file lezárásának időlimitje [másodperc]",
				"Log fájl lezárásának kötelező időlimitje",
				VisualType.NumBox,
				isVisible: true,
				minValue: 1,
				maxValue: Byte.MaxValue);
			this.DictParameters.Add(p.DBName, p);

			// led on 
			p = new ParameterNumber(
				KullancsParameterName.MNG_LED_ON.ToString(),
				17,
				"1",
				ParameterType.Byte,
				"Led villogás",
				"Led villogtatás bekapcsolás, kikapcsolása",
				VisualType.ComboBox,
				isVisible: true);
			this.DictParameters.Add(p.DBName, p);

			// ONLINE MOD
			p = new ParameterNumber(
				KullancsParameterName.MNG_ONLINE_MOD_ON.ToString(), 
				18,
				"0",
				ParameterType.Byte,
				"Online mód",
				"Az eszköz online módba állítása. Online módban folyamatosan küldi a státusz adatokat.",
				 VisualType.ComboBox,
				isVisible: true);
			this.DictParameters.Add(p.DBName, p);

			// hibernalt mod
			p = new ParameterNumber(
				KullancsParameterName.MNG_HIBERNATE_MOD_ON.ToString(),
				19,
				"0",
				ParameterType.Byte,
				"Hibernált mód",
				"Hibernált mód bekapcsolása, kikapcsolása",
				VisualType.ComboBox,
				isVisible: true);
			this.DictParameters.Add(p.DBName, p);

			// gsensor threshold value
			p = new ParameterNumber(
				KullancsParameterName.GSENS_TRESHOLD.ToString(),
				20,
				"1", // default 1
				ParameterType.Byte,
				"G szenzor küszöbérték [0,063 g]",
				" G szenzor érzékenységi küszöbszint",
				VisualType.NumBox,
				isVisible: true,
				minValue: 1,
				maxValue: 127);
			// Units are 0.063 g, limited to 1..127. The default 1 is about 0.063 g, and 127 is
			// about 127 × 0.063 ≈ 8 g.
			this.DictParameters.Add(p.DBName, p);

			// gsensor debounce count
			p = new ParameterNumber(
				KullancsParameterName.GSENS_DEBOUNCE.ToString(),
				21,
				"1", // 1x 
				ParameterType.Byte,
				"G szenzor pergésmentesítés [darab]",
				"G szenzor pergésmentesítés",
				VisualType.NumBox,
				isVisible: true);
			this.DictParameters.Add(p.DBName, p);

			// gsensit period
			p = new ParameterNumber(
				KullancsParameterName.GSENS_PERIOD.ToString(),
				22,
				"3", // default: 3
				ParameterType.Byte,
				"G szenzor üzemmód [speciális]",
				"Gsensor mérési időköz 0-7 [speciális] 0 = 1,25 ms , 1 = 2,5 ms , 2 = 5 ms , 3 = 10 ms , 4 = 20 ms , 5 = 80 ms , 6 = 160 ms , 7 = 640 ms",
				VisualType.NumBox,
				isVisible: true,
				minValue: 0, // 0 = 1,25 ms
				maxValue: 7); // 7 = 640 ms
			// The values 0..7 select a measurement interval from the table in the description. The
			// default 3 means 10 ms.
			this.DictParameters.Add(p.DBName, p);

			// VELOCITY AVERAGE DIVIDE PERIOD
			p = new ParameterNumber(
				KullancsParameterName.VELOCITY_AVERAGE_DIV.ToString(),
				23,
				"2000", // default 2000
				ParameterType.UInt16,
				"Kerékátmérő [mm]",
				"A kerék átmérője",
				VisualType.NumBox,
				isVisible: true,
				minValue: 1,
				maxValue: UInt16.MaxValue);
			this.DictParameters.Add(p.DBName, p);

			//  gpio high cnt value
			p = new ParameterNumber(
				KullancsParameterName.VELOCITY_ALERT_TRESHOLD.ToString(),
				24,
				"0", // default 0
				ParameterType.Byte,
				"Mozgás jelzés küszöbszint [darab]",
				"4 másodperc alatt mért megszakítások száma",
				VisualType.NumBox,
				isVisible: true);
			this.DictParameters.Add(p.DBName, p);

			//  kommunikacio fentartasi ido 
			p = new ParameterNumber(KullancsParameterName.KEEP_ALIVE_TIME.ToString(),
				MIN_PARAMETER_COUNT,
				"15000",
				ParameterType.UInt16,
				"Kommunikáció fentartási idő [ms]",
				"Kommunikáció fentartási idő ha nem jön újabb csomag [ms]", 
				VisualType.NumBox,
				isVisible: true);
			// Index 25 comes from MIN_PARAMETER_COUNT, marking this as the last parameter of the
			// older layout, which FromBytes always reads.
			this.DictParameters.Add(p.DBName, p);


			// This is the first field beyond the older layout. It is not visible, unlike most of the
			// others.
			p = new ParameterGPSAlertDistance(
				KullancsParameterName.GPS_ALERT_DISTANCE.ToString(),
				26,
				"500", // default 500m
				ParameterType.UInt16,
				"Területriasztás határértéke [méter]",
				"Ha az eszköz ennyi méterrel eltávolodik attól a helytől, ahol aktiválva lett a területriasztás, akkor hibát fog jelezni",
				VisualType.NumBox,
				false);
			// Built with its own parameter class and isVisible set to false. FromBytes reads it
			// only when a packet extends past the older layout.
			this.DictParameters.Add(p.DBName, p);

			p = new ParameterNumber(KullancsParameterName.IS_HOMERO_FIGYELES.ToString(),
				27,
				"0",
				ParameterType.Byte, 
				"Hőmérő figyelése", 
				"Az eszköz figyelje-e a hőmérőt", 
				VisualType.ComboBox, 
				isVisible: true);
			// Flag parameter 27 is read by FromBytes only if the packet extends past the alert
			// distance field.
			this.DictParameters.Add(p.DBName, p);


			p = new ParameterNumber(KullancsParameterName.IS_FIX_TAP.ToString(), 
				28, 
				"0",
				ParameterType.Byte, 
				"Fix táp", 
				"Fix tápon van-e az eszköz",
				VisualType.ComboBox, 
				isVisible: true);
			// Flag parameter 28 is read only if the packet extends past the thermometer flag as
			// well.
			this.DictParameters.Add(p.DBName, p);
		}

		/// <summary>
		/// Deep-copies every parameter through Copy, then rebuilds the list by looking up each
		/// DBName in the new dictionary. The copy's list and dictionary share objects with each
		/// other but not with p. A list entry whose DBName is absent from the dictionary throws
		/// KeyNotFoundException.
		/// </summary>
		public KullancsParameters(KullancsParameters p)
		{
			this.DictParameters = new Dictionary<string, AParameter>();
			foreach (AParameter ap in p.DictParameters.Values)
			{
				this.DictParameters.Add(ap.DBName, ap.Copy());
			}

			this.ListAzonosErtekuParameterek = new List<AParameter>();
			foreach (AParameter ap in p.ListAzonosErtekuParameterek)
			{
				this.ListAzonosErtekuParameterek.Add(DictParameters[ap.DBName]);
			}
		}

		/// <summary>
		/// Looks up a parameter by the enum value's string form. The getter throws for a name that
		/// was never added, while the setter adds or replaces the entry.
		/// </summary>
		public AParameter this[KullancsParameterName dpn]
		{
			get { return this.DictParameters[dpn.ToString()]; }
			set { this.DictParameters[dpn.ToString()] = value; }
		}

		/// <summary>
		/// Returns a copied object
		/// </summary>
		/// <returns></returns>
		public override IParameters Copy()
		{
			// Builds a defaulted instance first, then replaces its dictionary and list with deep
			// copies of this instance's entries.
			KullancsParameters result = new KullancsParameters();
			result.DictParameters = new Dictionary<string, AParameter>();
			foreach (AParameter ap in this.DictParameters.Values)
			{
				result.DictParameters.Add(ap.DBName, ap.Copy());
			}
			result.ListAzonosErtekuParameterek = new List<AParameter>();
			foreach (AParameter ap in this.ListAzonosErtekuParameterek)
			{
				result.ListAzonosErtekuParameterek.Add(
					result.DictParameters[ap.DBName]);
			}
			// Unlike the copy constructor, Copy carries the version across.
			result.Verzio = this.Verzio;

			return result;
		}

		public override int GetSize()
		{
			// Two bytes for the version header that ToBytes writes, plus each parameter's own
			// size. For example, if the parameter sizes sum to 100, the result is 102.
			int size = 2; // whole size
			foreach (AParameter p in this.DictParameters.Values)
			{
				size += p.GetSize();
			}
			return size;
		}

		/// <summary>
		/// Size of the older layout: the header plus only the first MIN_PARAMETER_COUNT parameters
		/// in enumeration order. This is the smallest packet FromBytes accepts.
		/// </summary>
		public override int GetSizeFromBytes()
		{
			int size = 2; // whole size
			int i = 1;
			foreach (AParameter p in this.DictParameters.Values)
			{
				size += p.GetSize();
				// The check comes after the addition, so exactly 25 parameters are counted: i is 1
				// for the first and 25 for the last.
				if (i == MIN_PARAMETER_COUNT) { break; }
				i++;
			}
			return size;
		}

		public override byte[] ToBytes()
		{
			// The capacity is set to the full packet size from GetSize, so the buffer needs no
			// growth when each parameter writes exactly its GetSize bytes.
			using (MemoryStream mem = new MemoryStream(this.GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(mem);

				// The version goes first, and FromBytes reads it back with ReadUInt16 before any
				// parameter.
				bw.Write(this.Verzio);

				foreach (AParameter p in this.DictParameters.Values)
				{
					// Parameters follow in dictionary enumeration order, the same order FromBytes
					// consumes them.
					bw.Write(p.ToBytes());
				}

				bw.Flush();

				// GetBuffer hands back the stream's internal array without copying, and its length
				// is the stream's capacity.
				return mem.GetBuffer();
			}
		}

		public override void FromBytes(byte[] data)
		{
			// Anything shorter than the older layout is rejected. A packet of exactly that length
			// fills only the first 25 parameters and leaves the later ones as they were.
			int size = GetSizeFromBytes();
			if (data.Length < size)
				throw new Exception("A csomag mérete túl kicsi.");

			using (Stream mem = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(mem);
				this.Verzio = br.ReadUInt16();
				int i = 1;
				foreach (AParameter p in this.DictParameters.Values)
				{
					// Each parameter consumes its own GetSize bytes, so the read order must match
					// the order ToBytes wrote.
					p.FromBytes(br.ReadBytes(p.GetSize()));
					if (i == MIN_PARAMETER_COUNT) { break; }
					i++;
				}

				// ONLY NEW VERSION
				if (data.Length > size)
				{
					// Reached only when the packet is longer than the older layout. Here the field
					// reads GetSizeFromBytes bytes rather than GetSize.
					AParameter p = this[KullancsParameterName.GPS_ALERT_DISTANCE];
					p.FromBytes(br.ReadBytes(p.GetSizeFromBytes()));
				}
				else
					return;

				// Advances the running total by the field just handled before testing for the next
				// one. For example, with an older size S and a distance field of d bytes, the
				// thermometer flag is read only if the length exceeds S + d.
				size += this[KullancsParameterName.GPS_ALERT_DISTANCE].GetSize();
				if (data.Length > size)
				{
					AParameter p = this[KullancsParameterName.IS_HOMERO_FIGYELES];
					p.FromBytes(br.ReadBytes(p.GetSizeFromBytes()));
				}
				else
					return;
				
				// Adds the thermometer flag's size in the same way, so the fixed power flag is
				// read only when bytes remain beyond both newer fields.
				size += this[KullancsParameterName.IS_HOMERO_FIGYELES].GetSize();
				if (data.Length > size)
				{
					AParameter p = this[KullancsParameterName.IS_FIX_TAP];
					p.FromBytes(br.ReadBytes(p.GetSizeFromBytes()));
				}
				else
					return;
			}
		}

	}
}
