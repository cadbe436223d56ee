/*
 * Holds a device's 41 configuration parameters, with default values, in a dictionary keyed by
 * name, and converts them to and from a binary packet. The constructor fills the dictionary, and
 * the indexer reaches entries by PatrolParameterName. Copy and the copy constructor rebuild both
 * the dictionary and ListAzonosErtekuParameterek from the same name keys. ToBytes and FromBytes
 * walk the parameters in one fixed order: a version word, enum values 1–25, one byte packing six
 * DISABLE_* flags, values 32–36, the two watchdog hours converted between local time and UTC, then
 * values 39–41. GetSize and GetSizeFromBytes give the packet length both sides expect.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Every entry's key is its PatrolParameterName as text, and the indexer and both copy routines
    /// rely on that.
    /// </summary>
    public class PatrolParameters : AParameters
    {
	    /// <summary>
	    /// The number of parameters the constructor registers. It is also the number given to the
	    /// last one, WATCHDOG_BEKAPCSOLASA, and it equals the hard-coded cut-off of 41 in
	    /// GetSizeFromBytes.
	    /// </summary>
	    private const int MIN_PARAMETER_COUNT = 41;
	    
	    /// <summary>
	    /// Bytes subtracted from the summed parameter sizes. ToBytes writes the six DISABLE_*
	    /// parameters as one packed flags byte, so if each of them counts one byte in GetSize, the
	    /// sum overshoots by 6 − 1 = 5.
	    /// </summary>
	    public const int SIZE_DIFF = 5;
	    
	    /// <summary>
	    /// Registers each parameter with its default value. DBName comes from the enum name and
	    /// becomes the dictionary key, so registering the same name twice would throw
	    /// ArgumentException from Dictionary.Add.
	    /// </summary>
	    public PatrolParameters()
        {
            // Created empty, and nothing in the constructor adds to it.
            ListAzonosErtekuParameterek = new List<AParameter>();

            DictParameters = new Dictionary<string, AParameter>();

            AParameter ap;
            // For the string parameters, the final number is one above the maximum length quoted
            // in the description (16 → 17, 32 → 33, 19 → 20).
            ap = new ParameterString(PatrolParameterName.GSM_IP_CIM.ToString(), 1, "203.0.113.10", "Szerver IP Cím", "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, 17);
            DictParameters.Add(ap.DBName, ap);            
            ap = new ParameterNumber(PatrolParameterName.GSM_PORT.ToString(), 2, "18699", ParameterType.UInt16, "Szerver Port", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
            DictParameters.Add(ap.DBName, ap);
            // The value is stored as a byte with default "0", and the choices TCP and UDP are
            // offered in that order.
            ap = new ParameterNumber(PatrolParameterName.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte, "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<string> { "TCP", "UDP" });
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterString(PatrolParameterName.GSM_APN.ToString(), 4, "EXAMPLEAPN", "GSM APN", "Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 33);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterString(PatrolParameterName.GSM_PPP_FELHASZNALO.ToString(), 5, "", "GSM PPP Felhasználó", "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 17);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterString(PatrolParameterName.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó", " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 17);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte, "GSM Max hiba szám [darab]", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "60", ParameterType.Byte, "GSM Total hiba szám [darab]", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterString(PatrolParameterName.MNG_TEL.ToString(), 9, "+36700000000", "Admin Telefonszám", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 20);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.MNG_WAKE_PERIOD_TIME.ToString(), 10, "600", ParameterType.UInt16, "Aktív állapotba lépési időköz [perc]", "Ennyi időnként biztosan aktív állapotba lép ", VisualType.NumBox, true, 1, 14400);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(), 11, "6000", ParameterType.UInt16, "Aktív állapotban töltött idő [perc]", " Aktív állapotban ennyi ideig van, ha nem jön alert ", VisualType.NumBox, true, 1, 14400);
            DictParameters.Add(ap.DBName, ap);                        
            ap = new ParameterNumber(PatrolParameterName.MNG_SLEEP_PERIOD_TIME.ToString(), 12, "10", ParameterType.UInt16, "Alvás maximális ideje [perc]", "Ennyi időközönként felébred az eszköz és önellenőrzést végez", VisualType.NumBox, true, 1, 14400);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.MNG_STANDBY_PERIOD_TIME.ToString(), 13, "2000", ParameterType.UInt16, "Készenlét maximális ideje [ms]", "Legfeljebb ennyi ideig végzi az önellenőrzést", VisualType.NumBox, true, 2, 65535);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.LOG_MAX_COUNT.ToString(), 14, "20", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 15, "40", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 16, "40", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment adatot az eszköz", VisualType.NumBox, true, 0, 65535);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.KEEP_ALIVE_TIME.ToString(), 17, "15000", ParameterType.UInt16, "Kommunikáció fentartási idő [ms]", "Kommunikáció fentartási idő ha nem jön újabb csomag [ms]", VisualType.NumBox, true);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), 18, "10", ParameterType.Byte, "GPS újraindítás időköz [másodperc]", " GPS resetelési időköze, ha nincsmegfelelő adat", VisualType.NumBox, true, 10, 255);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.GPS_HIBERNATE.ToString(), 19, "0", ParameterType.Byte, "GPS hibernálás mód bekapcsolása", "GPS modul hibárnálása, kikapcsolás helyett. Ezáltal gyorsabban lehet újra éleszteni a modult, visszont nővekszik a fogyasztás.", VisualType.CheckBox, true);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.GSENS_TRESHOLD.ToString(), 20, "18", ParameterType.Byte, "G szenzor küszöbérték [0,063 g]", " G szenzor érzékenységi küszöbszint", VisualType.NumBox, true, 1, 127);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.GSENS_DEBOUNCE.ToString(), 21, "1", ParameterType.Byte, "G szenzor pergésmentesítés [darab]", "G szenzor pergésmentesítés", VisualType.NumBox, true);
            DictParameters.Add(ap.DBName, ap);
            // The range 0–7 given here matches the eight mode codes listed in the description; the
            // default 3 means a 10 ms measuring interval.
            ap = new ParameterNumber(PatrolParameterName.GSENS_PERIOD.ToString(), 22, "3", ParameterType.Byte, "G szenzor üzemmód [speciális]", "Gsensor mérési időköz 0-7 [speciális] 0 = 1,25 ms , 1 = 2,5 ms , 2 = 5 ms , 3 = 10 ms , 4 = 20 ms , 5 = 80 ms , 6 = 160 ms , 7 = 640 ms", VisualType.NumBox, true, 0, 7);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.MOZGAS_RIASZTAS_FENNTARTASI_IDO.ToString(), 23, "60", ParameterType.UInt16, "Mozgás riasztás fenntartási idő [másodperc]", "Ha mozgást érzékelt az eszköz, akkor ennyi másodpercig nem riasztja az újabb mozgás érzékelést", VisualType.NumBox, true, 15, 65535);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.MNG_ONLINE_MOD_ON.ToString(), 24, "0", ParameterType.Byte, "Online mód", "Az eszköz online módba állítása. Online módban folyamatosan küldi a státusz adatokat.", VisualType.CheckBox, true);
            DictParameters.Add(ap.DBName, ap);

            // Parameters up to here are written and read one by one. The six DISABLE_* parameters
            // that follow are packed into a single flags byte instead.
            ap = new ParameterNumber(PatrolParameterName.MNG_OFF_MODE.ToString(), 25, "0", ParameterType.Byte, "Off üzemmód", "", VisualType.CheckBox, true);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.DISABLE_GSENSOR.ToString(), 26, "0", ParameterType.Byte, "G szenzor kikapcsolása", "", VisualType.CheckBox, true);
            // i starts at 26 and is given as IndexOnDevice to the flag parameters that share the
            // packed byte.
            byte i = 26;
            ap.IndexOnDevice = i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.DISABLE_RTC.ToString(), 27, "0", ParameterType.Byte, "Óra IC és NVRam kikapcsolása", "", VisualType.CheckBox, true); 
            // The RTC, SD and FLASH flags are created with IsEnabled false, yet ToBytes still
            // packs their values into the flags byte; SD defaults to 1.
            ap.IsEnabled = false;
            ap.IndexOnDevice = i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.DISABLE_SD.ToString(), 28, "1", ParameterType.Byte, "SD kártya kikapcsolása", "", VisualType.CheckBox, true); 
            ap.IsEnabled = false;
            ap.IndexOnDevice = i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.DISABLE_GPS.ToString(), 29, "0", ParameterType.Byte, "GPS kikapcsolása", "", VisualType.CheckBox, true); 
            ap.IndexOnDevice = i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.DISABLE_FLASH.ToString(), 30, "0", ParameterType.Byte, "Flash kikapcsolása", "", VisualType.CheckBox, true); 
            ap.IsEnabled = false;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.DISABLE_LED.ToString(), 31, "0", ParameterType.Byte, "Led kikapcsolása", "", VisualType.CheckBox, true); 
            ap.IndexOnDevice = i;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(PatrolParameterName.GSM_ON_PERIOD_TIME.ToString(), 32, "10", ParameterType.UInt16, "Bekapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 2, 14400);
            // From here ++i numbers the remaining parameters consecutively: GSM_ON_PERIOD_TIME
            // gets 27 and WATCHDOG_BEKAPCSOLASA gets 36.
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.GSM_OFF_PERIOD_TIME.ToString(), 33, "10", ParameterType.UInt16, "Kikapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 0, 14400);
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.KARTYA_MEGTARTAS_IDEJE.ToString(), 34, "10", ParameterType.UInt16, "Kártya szám megtartás ideje [tizedmásodperc]", "", VisualType.NumBox, true, 10, 50);
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.ZUMMER_IDEJE_OK.ToString(), 35, "2", ParameterType.UInt16, "Hangjelzés ideje [tizedmásodperc]", "Kártya beolvasás után a csippanási idő", VisualType.NumBox, true, 1, 10);
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.RFID_ACTIVE_TIME.ToString(), 36, "10", ParameterType.UInt16, "Kártyaolvasó aktiv állapotának ideje [tizedmásodperc]", "Gombnyomás vagy kártyabeolvasás után az olvasó még ennyi ideig marad bekapcsolva [tized masodperc]", VisualType.NumBox, true, 10, 50);
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
            // Both watchdog hours are held in local time within 0–23. ToBytes and FromBytes
            // convert them to and from UTC rather than copying them as they are.
            ap = new ParameterNumber(PatrolParameterName.WATCHDOG_KEZDESI_ORA.ToString(), 37, "14", ParameterType.Byte, "Éberség figyelő kezdő ideje [óra]", "", VisualType.NumBox, true, 0, 23);
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.WATCHDOG_VEG_ORA.ToString(), 38, "14", ParameterType.Byte, "Éberség figyelő vég ideje [óra]", "", VisualType.NumBox, true, 0, 23);
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.WATCHDOG_PERIOD_TIME.ToString(), 37, "0", ParameterType.UInt16, "Éberség figyelő jelzésének periódus ideje [perc]", "", VisualType.NumBox, true, 0, 255);
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(PatrolParameterName.WATCHDOG_ALERT_TIME.ToString(), 40, "0", ParameterType.UInt16, "Éberség figyelő 1 jelzésének időtartam [másodperc]", "", VisualType.NumBox, true, 0, 255);
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
            // Last parameter, numbered with MIN_PARAMETER_COUNT; after the increment on the next
            // line, i holds 36.
            ap = new ParameterNumber(PatrolParameterName.WATCHDOG_BEKAPCSOLASA.ToString(), MIN_PARAMETER_COUNT, "0", ParameterType.Byte, "Éberség figyelő bekapcsolása", "", VisualType.CheckBox, true, 0, 255);
            ap.IndexOnDevice = ++i;
            DictParameters.Add(ap.DBName, ap);
        }

        /// <summary>
        /// Builds an instance from p without the default constructor's registrations. Each entry of
        /// p is replaced by what its Copy returns, under the same DBName. The list is then rebuilt
        /// by looking up each listed DBName in the new dictionary, so list entries are the new
        /// dictionary's objects rather than p's. A listed name missing from the dictionary throws
        /// KeyNotFoundException.
        /// </summary>
        public PatrolParameters(PatrolParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();

            foreach (AParameter ap in p.DictParameters.Values)
            {
                DictParameters.Add(ap.DBName, ap.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();

            foreach (AParameter ap in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[ap.DBName]);
            }

        }

        /// <summary>
        /// Looks up a parameter by the text of its enum name, which equals the DBName used as the
        /// key. Getting a name that was never registered throws KeyNotFoundException. Setting
        /// stores the value under the enum name whether or not that key existed, regardless of the
        /// new value's own DBName.
        /// </summary>
        public AParameter this[PatrolParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        /// <summary>
        /// The fresh PatrolParameters first registers all defaults. Its dictionary is then replaced
        /// wholesale, so only this instance's entries, as returned by their Copy, remain. The list
        /// is rebuilt through the new dictionary, as in the copy constructor.
        /// </summary>
        public override IParameters Copy()
        {
            PatrolParameters p = new PatrolParameters();
            p.DictParameters = new Dictionary<string, AParameter>();

            foreach (AParameter ap in DictParameters.Values)
            {
                p.DictParameters.Add(ap.DBName, ap.Copy());
            }

            p.ListAzonosErtekuParameterek = new List<AParameter>();

            foreach (AParameter ap in ListAzonosErtekuParameterek)
            {
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[ap.DBName]);

            }
            return p;
        }

        /// <summary>
        /// Length of the packet ToBytes produces: 2 bytes for the version word, plus each
        /// parameter's GetSize, minus SIZE_DIFF for the packed flags. For example, if the
        /// parameters sum to 80 bytes, the result is 2 + 80 − 5 = 77.
        /// </summary>
        public override int GetSize()
        {
            int i = 2;
            foreach (AParameter ap in DictParameters.Values)
            {
                i += ap.GetSize();
            }

            return i - SIZE_DIFF;

        }

        /// <summary>
        /// Same sum as GetSize, but it stops after the 41st entry in dictionary enumeration order.
        /// With the 41 parameters the constructor registers, it gives the same value. FromBytes
        /// uses it as the minimum accepted packet length.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int nSize = 2;
            int nCount = 1;
            foreach(AParameter ap in DictParameters.Values)
            {
              nSize += ap.GetSize();
              if(nCount == 41)
              {
                break;
              }
              nCount++;
            }
            return nSize - SIZE_DIFF;
        }
        
        /// <summary>
        /// Writes in a fixed order that FromBytes mirrors step for step. Changing the order, or a
        /// parameter's size, on one side needs the same change on the other.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                // Version word first; FromBytes reads it back as UInt16.
                writer.Write(Verzio);

                // Enum values 1–25 are cast to PatrolParameterName and looked up through the
                // indexer. These loops therefore rely on the enum's numeric values naming
                // registered parameters; a value with no entry throws KeyNotFoundException.
                for (int i = 1; i < 26; i++)
                {
                    var ap = this[(PatrolParameterName)i];
                    writer.Write(ap.ToBytes());
                }

                /// Byte Flags
                byte flags = 0;
                // Bit layout: 0 G sensor, 1 RTC, 2 SD, 4 GPS, 6 flash, 7 LED, with bits 3 and 5
                // left at 0. For example, GPS = 1 and LED = 1 with the rest 0 give 0x10 | 0x80 =
                // 0x90. FromBytes decodes the byte with the matching masks.
                flags |= (byte)((ParameterNumber)this[PatrolParameterName.DISABLE_GSENSOR]).GetValue();
                flags |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_RTC]).GetValue() << 1);
                flags |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_SD]).GetValue() << 2);
                flags |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_GPS]).GetValue() << 4);
                flags |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_FLASH]).GetValue() << 6);
                flags |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_LED]).GetValue() << 7);
                writer.Write(flags);

                // Enum values 32–36 follow. Values 37 and 38, the watchdog hours, are written
                // separately below.
                for (int i = 32; i < 37; i++)
                {
                    var ap = this[(PatrolParameterName)i];
                    writer.Write(ap.ToBytes());
                }

                // The start hour is placed on today's date as a local time and converted to UTC,
                // because DateTime.ToUniversalTime treats an unspecified Kind as local. At UTC+1,
                // hour 14 is sent as 13. The offset is today's, so it shifts with daylight saving.
                // An hour above 23 throws ArgumentOutOfRangeException in the DateTime constructor.
                byte hour = (byte)((ParameterNumber)this[PatrolParameterName.WATCHDOG_KEZDESI_ORA]).GetValue();
                
                var hhh = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, 0, 0);
                var utc = hhh.ToUniversalTime();

                writer.Write((byte)utc.Hour);
                
                // The end hour gets the same local-to-UTC conversion.
                hour = (byte)((ParameterNumber)this[PatrolParameterName.WATCHDOG_VEG_ORA]).GetValue();

                hhh = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, 0, 0);
                utc = hhh.ToUniversalTime();

                writer.Write((byte)utc.Hour);

                // Values 39 through 41 inclusive close the packet.
                for (int i = 39; i <= 41; i++)
                {
                    var ap = this[(PatrolParameterName)i];
                    writer.Write(ap.ToBytes());
                }

                // Flush pushes anything the writer holds into the stream before its buffer is
                // read. GetBuffer returns the stream's whole internal array, whose length is its
                // capacity rather than only the written length; the capacity starts at GetSize().
                writer.Flush();
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Parses a packet in the layout ToBytes writes and overwrites the values of the existing
        /// parameters in place. It assumes the constructor's full set of parameters is present.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            // A packet shorter than the full 41-parameter size is rejected with PacketException
            // before any value changes. Longer packets pass this check.
            int nMinSize = GetSizeFromBytes();
            if (data.Length < nMinSize)
                throw new PacketException(String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, nMinSize));

            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Verzio = reader.ReadUInt16();

                // Each parameter consumes exactly its GetSize bytes, so the reader stays aligned
                // only while the sizes match those used by ToBytes.
                for (int i = 1; i < 26; i++)
                {
                    AParameter ap = this[(PatrolParameterName)i];
                    ap.FromBytes(reader.ReadBytes(ap.GetSize()));
                }

                // Each flag becomes "1" when its bit is set and "0" otherwise; for example, 0x90
                // sets GPS and LED and clears the other four.
                var flg = reader.ReadByte();
                this[PatrolParameterName.DISABLE_GSENSOR].Value = ((flg & 0x01) > 0) ? "1" : "0";
                this[PatrolParameterName.DISABLE_RTC].Value = ((flg & 0x02) > 0) ? "1" : "0";
                this[PatrolParameterName.DISABLE_SD].Value = ((flg & 0x04) > 0) ? "1" : "0";
                this[PatrolParameterName.DISABLE_GPS].Value = ((flg & 0x10) > 0) ? "1" : "0";
                this[PatrolParameterName.DISABLE_FLASH].Value = ((flg & 0x40) > 0) ? "1" : "0";
                this[PatrolParameterName.DISABLE_LED].Value = ((flg & 0x80) > 0) ? "1" : "0";

                for (int i = 32; i < 37; i++)
                {
                    AParameter ap = this[(PatrolParameterName)i];
                    ap.FromBytes(reader.ReadBytes(ap.GetSize()));
                }

                // Hours arrive in UTC and are turned back into local time. ToLocalTime treats an
                // unspecified Kind as UTC, so at UTC+1 a stored 13 becomes 14, undoing the
                // conversion in ToBytes.
                byte hhh = reader.ReadByte();
                var hhhh = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hhh, 0, 0);
                var utc = hhhh.ToLocalTime();

                this[PatrolParameterName.WATCHDOG_KEZDESI_ORA].Value = ((byte)utc.Hour).ToString();

                hhh = reader.ReadByte();
                hhhh = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hhh, 0, 0);
                utc = hhhh.ToLocalTime();

                this[PatrolParameterName.WATCHDOG_VEG_ORA].Value = ((byte)utc.Hour).ToString();

                // Only 39 and 40 go through FromBytes here; the last parameter is read separately
                // below.
                for (int i = 39; i <= 40; i++)
                {
                    AParameter ap = this[(PatrolParameterName)i];
                    ap.FromBytes(reader.ReadBytes(ap.GetSize()));
                }

                // WATCHDOG_BEKAPCSOLASA is passed, together with the reader, to
                // Packets.ReadFromReaderCheckLength instead of being read through its own
                // FromBytes.
                AParameter _ap = this[PatrolParameterName.WATCHDOG_BEKAPCSOLASA];
                
                Packets.ReadFromReaderCheckLength(reader, _ap);
            }
        }
    }
}
