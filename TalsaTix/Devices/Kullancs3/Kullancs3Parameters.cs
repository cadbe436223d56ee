/*
 * Holds the device's set of thirty configuration parameters in a dictionary keyed by each
 * parameter's enum name, and converts the whole set to and from a binary block. The default
 * constructor fills every entry with its default value, display texts, editor kind and group. Copy
 * and the copy constructor clone every parameter and rebuild ListAzonosErtekuParameterek so it
 * points at the clones. The binary form is a 2-byte Verzio followed by the parameters in enum
 * order 1 to 30, each taking its own GetSize bytes, and ToBytes and FromBytes must keep that same
 * order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TalsaTix;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class Kullancs3Parameters : AParameters
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public Kullancs3Parameters() {
            // Starts empty; the constructor adds nothing to it, but both copy paths require each
            // of its entries to have a matching key in DictParameters.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();
            
            AParameter tmp;
            
            // Each entry is keyed by DBName, which the indexer expects to equal the enum name
            // passed as the first argument; the second argument runs 1 to 30 in order.
            // Dictionary.Add throws on a duplicate key, so two entries with the same name fail
            // construction.
            tmp = new ParameterString(Kullancs3ParameterName.GSM_IP_CIM.ToString(), 1, "203.0.113.10", "Szerver IP Cím", "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, 17); tmp.ParameterGroup = 4; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.GSM_PORT.ToString(), 2, "18699", ParameterType.UInt16, "Szerver Port", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true); tmp.ParameterGroup = 4; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte, "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<string>{"TCP", "UDP"}); tmp.ParameterGroup = 4; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterString(Kullancs3ParameterName.GSM_APN.ToString(), 4, "QUARINOR", "GSM APN", "Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 33); tmp.ParameterGroup = 4; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterString(Kullancs3ParameterName.GSM_PPP_FELHASZNALO.ToString(), 5, "", "GSM PPP Felhasználó", "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 17); tmp.ParameterGroup = 4; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterString(Kullancs3ParameterName.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó", " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 17); tmp.ParameterGroup = 4; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte, "GSM Max hiba szám [darab]", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255); tmp.ParameterGroup = 4; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "40", ParameterType.Byte, "GSM Total hiba szám [darab]", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255); tmp.ParameterGroup = 4; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterString(Kullancs3ParameterName.MNG_TEL.ToString(), 9, "+36301234567", "Admin Telefonszám", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 20); tmp.ParameterGroup = 4; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.MNG_WAKE_PERIOD_TIME.ToString(), 10, "2", ParameterType.UInt16, "Aktív állapotba lépési időköz [perc]", "Ennyi időnként biztosan aktív állapotba lép ", VisualType.NumBox, true, 1, 14400); tmp.ParameterGroup = 5; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(), 11, "5", ParameterType.UInt16, "Aktív állapotban töltött idő [perc]", " Aktív állapotban ennyi ideig van, ha nem jön alert ", VisualType.NumBox, true, 1, 14400); tmp.ParameterGroup = 5; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.MNG_SLEEP_PERIOD_TIME.ToString(), 12, "1", ParameterType.UInt16, "Alvás maximális ideje [perc]", "Ennyi időközönként felébred az eszköz és önellenőrzést végez", VisualType.NumBox, true, 1, 14400); tmp.ParameterGroup = 5; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.MNG_STANDBY_PERIOD_TIME.ToString(), 13, "500", ParameterType.UInt16, "Készenlét maximális ideje [ms]", "Legfeljebb ennyi ideig végzi az önellenőrzést", VisualType.NumBox, true, 2, 65535); tmp.ParameterGroup = 5; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.GSM_ON_PERIOD_TIME.ToString(), 14, "14400", ParameterType.UInt16, "Bekapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 1, 14400); tmp.ParameterGroup = 5; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.GSM_OFF_PERIOD_TIME.ToString(), 15, "0", ParameterType.UInt16, "Kikapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 1, 14400); tmp.ParameterGroup = 5; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.MNG_OFF_MODE.ToString(), 16, "0", ParameterType.Byte, "Off üzemmód", "Kikapcsol mindent és csak a táp állapotra ébred", VisualType.CheckBox, true); tmp.ParameterGroup = 5; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.MNG_ONLINE_MOD_ON.ToString(), 17, "0", ParameterType.Byte, "Online mód", "Az eszköz online módba állítása. Online módban nem alszik el az eszköz.", VisualType.CheckBox, true); tmp.ParameterGroup = 5; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.LOG_MAX_COUNT.ToString(), 18, "10", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250); tmp.ParameterGroup = 6; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 19, "120", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535); tmp.ParameterGroup = 6; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 20, "15", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, 65535); tmp.ParameterGroup = 6; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.LOG_MERES_PERIOD_TIME.ToString(), 21, "15", ParameterType.UInt16, "Mérési adatok mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment mérési adatot az eszköz", VisualType.NumBox, true, 0, 65535); tmp.ParameterGroup = 6; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.GSENS_TRESHOLD.ToString(), 22, "18", ParameterType.Byte, "G szenzor küszöbérték [0,063 g]", " G szenzor érzékenységi küszöbszint", VisualType.NumBox, true, 1, 127); tmp.ParameterGroup = 7; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.GSENS_DEBOUNCE.ToString(), 23, "1", ParameterType.Byte, "G szenzor pergésmentesítés [darab]", "G szenzor pergésmentesítés", VisualType.NumBox, true); tmp.ParameterGroup = 7; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.GSENS_PERIOD.ToString(), 24, "3", ParameterType.Byte, "G szenzor üzemmód [speciális]", "Gsensor mérési időköz 0-7 [speciális] 0 = 1,25 ms , 1 = 2,5 ms , 2 = 5 ms , 3 = 10 ms , 4 = 20 ms , 5 = 80 ms , 6 = 160 ms , 7 = 640 ms", VisualType.NumBox, true, 0, 7); tmp.ParameterGroup = 7; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.MOZGAS_RIASZTAS_FENNTARTASI_IDO.ToString(), 25, "20", ParameterType.UInt16, "Mozgás riasztás fenntartási idő [másodperc]", "Ha mozgást érzékelt az eszköz, akkor ennyi másodpercig nem riasztja az újabb mozgás érzékelést", VisualType.NumBox, true, 15, 65535); tmp.ParameterGroup = 7; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), 26, "90", ParameterType.Byte, "GPS újraindítás időköz [másodperc]", " GPS resetelési időköze, ha nincsmegfelelő adat", VisualType.NumBox, true, 10, 255); tmp.ParameterGroup = 7; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterNumber(Kullancs3ParameterName.RIASZTAS_SMS.ToString(), 27, "0", ParameterType.Byte, "Értesítés SMS-ben eszközről", "Ha riasztást érzékel az eszköz, akkor SMS-t küld az admin telefonszámra (pl: mozgás riasztás)", VisualType.ComboBox, true, new List<string>{"Nincs", "Riasztáskor", "Riasztás megszűnésekor", "Mindkét esetben"}); tmp.ParameterGroup = 8; DictParameters.Add(tmp.DBName,tmp);
			// These two byte-array entries are marked IsEnabled = false, yet they still count in
			// GetSize and are written and read like the others.
			tmp = new ParameterByteArray(Kullancs3ParameterName.TEMPLATE.ToString(), 28, "00000000000000000000000000000000", "Template HEX", "", VisualType.TextBox, true, 16); tmp.IsEnabled = false; tmp.ParameterGroup = 8; DictParameters.Add(tmp.DBName,tmp);
			tmp = new ParameterByteArray(Kullancs3ParameterName.RIASZTAS.ToString(), 29, "00000000000000000000000000000000", "Riasztás HEX", "", VisualType.TextBox, true, 16); tmp.IsEnabled = false; tmp.ParameterGroup = 8; DictParameters.Add(tmp.DBName,tmp);
			// Added last; FromBytes reads this one separately from the first 29.
			tmp = new ParameterNumber(Kullancs3ParameterName.RFID_KIKAPCSOLAS_KESLETETES.ToString(), 30, "60", ParameterType.UInt16, "RFID olvasó kikapcsolás késleltetés [másodperc]", "RFID olvasó kikapcsolás késleltetés ha van gyújtás [másodperc]", VisualType.NumBox, true, 0, 65535); tmp.ParameterGroup = 7; DictParameters.Add(tmp.DBName,tmp);

        }
        
        /// <summary>
        /// Copy consctructor.
        /// </summary>
        /// <param name="p">Copied instance.</param>
        public Kullancs3Parameters(Kullancs3Parameters p) {
            // Each parameter is cloned through its own Copy method rather than shared by reference
            // with the source.
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter item in p.DictParameters.Values)
            {
            	DictParameters.Add(item.DBName, item.Copy());
            }
            
            // Rebuilt by DBName lookup in the new dictionary, so the list holds the clones rather
            // than the source's objects; an entry with no matching key throws
            // KeyNotFoundException.
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter item in p.ListAzonosErtekuParameterek) {
            	ListAzonosErtekuParameterek.Add(DictParameters[item.DBName]);
            }
        }
        #endregion
        
        /// <summary>
        /// Equals the number of parameters the constructor adds; ToBytes writes exactly this many
        /// and GetSizeFromBytes sums exactly this many.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 30;
        
        /// <summary>
        /// Looks up by the enum value's name, so the key must match a DBName; a missing key throws
        /// KeyNotFoundException on get. Setting replaces only the dictionary entry and leaves
        /// ListAzonosErtekuParameterek unchanged.
        /// </summary>
        public AParameter this[Kullancs3ParameterName dpn] {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }        

        #region Public methods
        /// <summary>
        /// Builds a default instance, then replaces its dictionary with clones of this one's
        /// parameters, rebuilds the list against those clones and carries Verzio over.
        /// </summary>
        public override IParameters Copy() {
            Kullancs3Parameters kp = new Kullancs3Parameters();
            
            kp.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter item in this.DictParameters.Values)
            {
            	kp.DictParameters.Add(item.DBName, item.Copy());
            }
            
            kp.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter item in this.ListAzonosErtekuParameterek) {
            	kp.ListAzonosErtekuParameterek.Add(kp.DictParameters[item.DBName]);
            }
            kp.Verzio = this.Verzio;
            
            return kp;
        }
        #endregion
        
        #region IEntity implementation
        /// <summary>
        /// IEntity implementáció.
        /// </summary>
        public override int GetSize ()
        {
            int size = 2; // Verzió hossza.
            
            // Every parameter in the dictionary counts here, whatever the number that ToBytes
            // writes.
            foreach (AParameter item in this.DictParameters.Values) {
                size += item.GetSize();
            }
                        
            return size;
        }
        
        /// <summary>
        /// IEntity implementáció.
        /// </summary>
        public override int GetSizeFromBytes ()
        {
            int size = 2; // Verzió hossza.
            
            // The counter is checked after adding, so exactly MIN_PARAMETER_COUNT items are
            // summed: counter 1 adds the first, counter 30 adds the thirtieth and breaks. With the
            // thirty constructor entries this equals GetSize.
            int counter = 1;
            foreach (AParameter item in this.DictParameters.Values) {
                size += item.GetSize();
                if (counter == MIN_PARAMETER_COUNT) break;
                counter++;
            }
            return size;
        }
        
        /// <summary>
        /// IEntity implementáció.
        /// </summary>
        public override byte[] ToBytes ()
        {
        	byte[] buffer;
        	
        	// MemoryStream streambe írjuk az üzenetet.
				using (MemoryStream ms = new MemoryStream (this.GetSize ())) {
					// Capacity is preset from GetSize; GetBuffer returns the internal array, not a
					// trimmed copy, so its length matches the written data only when the written
					// bytes fill that capacity.
					BinaryWriter bw = new BinaryWriter(ms);
					
					bw.Write(Verzio);
					
					// Writes by enum index 1 to 30, not in dictionary order; each index must map
					// to a name present in DictParameters or the indexer throws.
					for (int index = 1; index <= MIN_PARAMETER_COUNT; index++) {
						AParameter p = this[(Kullancs3ParameterName) (byte) index];
						bw.Write(p.ToBytes());
					}
					bw.Flush();
                    buffer = ms.GetBuffer();
                }
            return buffer;
        }
        
        /// <summary>
        /// IEntity implementáció.
        /// </summary>
        public override void FromBytes (byte[] data)
        {
            int minSize = GetSizeFromBytes ();
            
            // The minimum is the first thirty parameter sizes plus the 2-byte version; if the
            // parameters total 300 bytes, anything under 302 is rejected.
            if (data.Length < minSize)
                throw new PacketException (String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, minSize));
            using (Stream stream = new MemoryStream (data)) {
                BinaryReader reader = new BinaryReader(stream);
                // Read as a 2-byte unsigned value, matching the 2 bytes counted in GetSize.
                this.Verzio = reader.ReadUInt16();
                
                // The first 29 parameters each take exactly their own GetSize bytes, in the same
                // enum order ToBytes uses; one size mismatch shifts every later parameter.
                for (byte index = 1; index <= 29; index++) {
	                AParameter p = this[(Kullancs3ParameterName) (byte) index];
	                p.FromBytes(reader.ReadBytes(p.GetSize()));
				}
            
                // The thirtieth parameter is read through Packets.ReadFromReaderCheckLength
                // instead of the fixed-size ReadBytes call used for the others.
                AParameter lastParameter = this[Kullancs3ParameterName.RFID_KIKAPCSOLAS_KESLETETES];
                Packets.ReadFromReaderCheckLength(reader, lastParameter);
            }
        }
        #endregion
    }
}
