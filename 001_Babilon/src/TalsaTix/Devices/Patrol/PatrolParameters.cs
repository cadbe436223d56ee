/*
 * Holds the full set of Patrol device settings, keyed by their PatrolParameterName text, and
 * converts them to and from the binary settings packet. The default constructor fills the
 * dictionary with each setting's default value, limits and display data, and Copy duplicates it
 * through the copy constructor. ToBytes writes a two-byte version followed by the settings in
 * enum-number order. It packs the DISABLE_* flags into one byte and converts the watchdog start
 * and end hours from local time to UTC. FromBytes reads the same layout back and reverses both
 * steps, after checking the packet against the minimum length from GetSizeFromBytes.
 */
using System;
using System.Collections.Generic;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Eszköz paraméterek
    /// </summary>
    public class PatrolParameters : AParameters
    {
        /// <summary>
        /// A paraméterek minimum száma (ennek kell lennie)
        /// </summary>
        const int MIN_PARAMETER_COUNT = 41;

        /// <summary>
        /// A verzióhoz viszonyított csomag mérete val kisebb (ebből számolom a csomagböl a méretet)
        /// </summary>
        public const int SIZE_DIFF = 5;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public PatrolParameters()
        {
            // This constructor adds nothing to the list. The copy constructor rebuilds it so that
            // its entries point at the copied parameter objects.
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            // Every setting is stored under its PatrolParameterName text, which is the key the
            // indexer looks up. Dictionary.Add throws on a repeated key, so each name can be added
            // only once.
            DictParameters = new Dictionary<string, AParameter>();

            // For string settings the last argument is a length limit. Here it is 17 while the
            // description allows at most 16 characters, and the same one-above pattern holds for
            // the APN (33 vs 32), PPP and phone settings.
            AParameter parameter = new ParameterString(PatrolParameterName.GSM_IP_CIM.ToString(), 1, "203.0.113.10", "Szerver IP Cím", "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)",
                VisualType.TextBox, true, 17);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.GSM_PORT.ToString(), 2, "18699", ParameterType.UInt16, "Szerver Port", "Ezen a porton csatlakozik az eszköz",
                VisualType.NumBox, true);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte, "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp", 
                VisualType.ComboBox, false, new List<string>(){"TCP", "UDP"});
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterString(PatrolParameterName.GSM_APN.ToString(), 4, "QUARINOR", "GSM APN", "Gprs Apn neve (Max 32 karakter)",
                VisualType.TextBox, true, 33);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterString(PatrolParameterName.GSM_PPP_FELHASZNALO.ToString(), 5, "", "GSM PPP Felhasználó", "Gprs PPP felhasználói név (Max 16 karakter)",
                VisualType.TextBox, true, 17);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterString(PatrolParameterName.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó", " Gprs PPP jelszó (Max 16 karakter)",
                VisualType.TextBox, true, 17);
            DictParameters.Add(parameter.DBName, parameter);

            // Numeric settings end with a minimum and a maximum. For example, this counter accepts
            // 10 to 255 and defaults to 20.
            parameter = new ParameterNumber(PatrolParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte, "GSM Max hiba szám [darab]", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)",
                VisualType.NumBox, true, 10, 255);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "60", ParameterType.Byte, "GSM Total hiba szám [darab]", "Gsm AT parancs hibaszámláló (Globális)",
                VisualType.NumBox, true, 20, 255);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterString(PatrolParameterName.MNG_TEL.ToString(), 9, "+36700000000", "Admin Telefonszám", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)",
                VisualType.TextBox, true, 20);
            DictParameters.Add(parameter.DBName, parameter);

            // The wake, active and sleep periods share the range 1 to 14400 minutes, which is up
            // to 240 hours or ten days.
            parameter = new ParameterNumber(PatrolParameterName.MNG_WAKE_PERIOD_TIME.ToString(), 10, "600", ParameterType.UInt16, "Aktív állapotba lépési időköz [perc]", "Ennyi időnként biztosan aktív állapotba lép ",
                VisualType.NumBox, true, 1, 14400);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(), 11, "6000", ParameterType.UInt16, "Aktív állapotban töltött idő [perc]", " Aktív állapotban ennyi ideig van, ha nem jön alert ",
                VisualType.NumBox, true, 1, 14400);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.MNG_SLEEP_PERIOD_TIME.ToString(), 12, "10", ParameterType.UInt16, "Alvás maximális ideje [perc]", "Ennyi időközönként felébred az eszköz és önellenőrzést végez",
                VisualType.NumBox, true, 1, 14400);
            DictParameters.Add(parameter.DBName, parameter);

            // This period is in milliseconds, unlike the minute-based periods above, and its
            // UInt16 range of 2 to 65535 ms tops out at about 65.5 seconds.
            parameter = new ParameterNumber(PatrolParameterName.MNG_STANDBY_PERIOD_TIME.ToString(), 13, "2000", ParameterType.UInt16, "Készenlét maximális ideje [ms]", "Legfeljebb ennyi ideig végzi az önellenőrzést",
                VisualType.NumBox, true, 2, 65535);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.LOG_MAX_COUNT.ToString(), 14, "20", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül",
                VisualType.NumBox, true, 1, 250);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 15, "40", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file",
                VisualType.NumBox, true, 10, 65535);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 16, "40", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment adatot az eszköz",
                VisualType.NumBox, true, 0, 65535);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.KEEP_ALIVE_TIME.ToString(), 17, "15000", ParameterType.UInt16, "Kommunikáció fentartási idő [ms]", "Kommunikáció fentartási idő ha nem jön újabb csomag [ms]", VisualType.NumBox, true);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), 18, "10", ParameterType.Byte, "GPS újraindítás időköz [másodperc]", " GPS resetelési időköze, ha nincsmegfelelő adat",
                VisualType.NumBox, true, 10, 255);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.GPS_HIBERNATE.ToString(), 19, "0", ParameterType.Byte, "GPS hibernálás mód bekapcsolása", "GPS modul hibárnálása, kikapcsolás helyett. Ezáltal gyorsabban lehet újra éleszteni a modult, visszont nővekszik a fogyasztás.",
                VisualType.CheckBox, true);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.GSENS_TRESHOLD.ToString(), 20, "18", ParameterType.Byte, "G szenzor küszöbérték [0,063 g]", " G szenzor érzékenységi küszöbszint",
                VisualType.NumBox, true, 1, 127);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.GSENS_DEBOUNCE.ToString(), 21, "1", ParameterType.Byte, "G szenzor pergésmentesítés [darab]", "G szenzor pergésmentesítés",
                VisualType.NumBox, true);
            DictParameters.Add(parameter.DBName, parameter);

            // The default of 3 selects the 10 ms entry in the list given in the description, and
            // the range 0 to 7 covers exactly the eight listed periods.
            parameter = new ParameterNumber(PatrolParameterName.GSENS_PERIOD.ToString(), 22, "3", ParameterType.Byte, "G szenzor üzemmód [speciális]", "Gsensor mérési időköz 0-7 [speciális] 0 = 1,25 ms , 1 = 2,5 ms , 2 = 5 ms , 3 = 10 ms , 4 = 20 ms , 5 = 80 ms , 6 = 160 ms , 7 = 640 ms",
                VisualType.NumBox, true, 0, 7);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.MOZGAS_RIASZTAS_FENNTARTASI_IDO.ToString(), 23, "60", ParameterType.UInt16, "Mozgás riasztás fenntartási idő [másodperc]", "Ha mozgást érzékelt az eszköz, akkor ennyi másodpercig nem riasztja az újabb mozgás érzékelést",
                VisualType.NumBox, true, 15, 65535);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.MNG_ONLINE_MOD_ON.ToString(), 24, "0", ParameterType.Byte, "Online mód", "Az eszköz online módba állítása. Online módban folyamatosan küldi a státusz adatokat.",
                VisualType.CheckBox, true);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.MNG_OFF_MODE.ToString(), 25, "0", ParameterType.Byte, "Off üzemmód", "",
                VisualType.CheckBox, true);
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.DISABLE_GSENSOR.ToString(), 26, "0", ParameterType.Byte, "G szenzor kikapcsolása", "",
                VisualType.CheckBox, true);
            // DISABLE_GSENSOR, DISABLE_RTC, DISABLE_SD, DISABLE_GPS and DISABLE_LED are given
            // device index 26 through CurrentIndex, matching the single flag byte ToBytes packs
            // them into. The later settings then count on from this value.
            byte CurrentIndex = 26; parameter.IndexOnDevice = CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.DISABLE_RTC.ToString(), 27, "0", ParameterType.Byte, "Óra IC és NVRam kikapcsolása", "",
                VisualType.CheckBox, true);
            // IsEnabled is cleared here and for the SD and flash flags. ToBytes still packs their
            // values into the flag byte.
            parameter.IsEnabled = false; parameter.IndexOnDevice = CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.DISABLE_SD.ToString(), 28, "1", ParameterType.Byte, "SD kártya kikapcsolása", "",
                VisualType.CheckBox, true);
            parameter.IsEnabled = false; parameter.IndexOnDevice = CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.DISABLE_GPS.ToString(), 29, "0", ParameterType.Byte, "GPS kikapcsolása", "",
                VisualType.CheckBox, true);
            parameter.IndexOnDevice = CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.DISABLE_FLASH.ToString(), 30, "0", ParameterType.Byte, "Flash kikapcsolása", "",
                VisualType.CheckBox, true);
            parameter.IsEnabled = false;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.DISABLE_LED.ToString(), 31, "0", ParameterType.Byte, "Led kikapcsolása", "",
                VisualType.CheckBox, true);
            parameter.IndexOnDevice = CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.GSM_ON_PERIOD_TIME.ToString(), 32, "10", ParameterType.UInt16, "Bekapcsolt gsm periódus idő aktív állapotban [perc]", "",
                VisualType.NumBox, true, 2, 14400);
            // Pre-incrementing makes this 27, so the settings after the flag byte take device
            // indexes 27 to 36 in the order they are added.
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.GSM_OFF_PERIOD_TIME.ToString(), 33, "10", ParameterType.UInt16, "Kikapcsolt gsm periódus idő aktív állapotban [perc]", "",
                VisualType.NumBox, true, 0, 14400);
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.KARTYA_MEGTARTAS_IDEJE.ToString(), 34, "10", ParameterType.UInt16, "Kártya szám megtartás ideje [tizedmásodperc]", "",
                VisualType.NumBox, true, 10, 50);
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.ZUMMER_IDEJE_OK.ToString(), 35, "2", ParameterType.UInt16, "Hangjelzés ideje [tizedmásodperc]", "Kártya beolvasás után a csippanási idő",
                VisualType.NumBox, true, 1, 10);
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.RFID_ACTIVE_TIME.ToString(), 36, "10", ParameterType.UInt16, "Kártyaolvasó aktiv állapotának ideje [tizedmásodperc]", "Gombnyomás vagy kártyabeolvasás után az olvasó még ennyi ideig marad bekapcsolva [tized masodperc]",
                VisualType.NumBox, true, 10, 50);
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            // The watchdog start and end hours are held in local time (0 to 23). ToBytes converts
            // them to UTC and FromBytes converts them back.
            parameter = new ParameterNumber(PatrolParameterName.WATCHDOG_KEZDESI_ORA.ToString(), 37, "14", ParameterType.Byte, "Éberség figyelő kezdő ideje [óra]", "",
                VisualType.NumBox, true, 0, 23);
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.WATCHDOG_VEG_ORA.ToString(), 38, "14", ParameterType.Byte, "Éberség figyelő vég ideje [óra]", "",
                VisualType.NumBox, true, 0, 23);
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.WATCHDOG_PERIOD_TIME.ToString(), 37, "0", ParameterType.UInt16, "Éberség figyelő jelzésének periódus ideje [perc]", "",
                VisualType.NumBox, true, 0, 255);
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            parameter = new ParameterNumber(PatrolParameterName.WATCHDOG_ALERT_TIME.ToString(), 40, "0", ParameterType.UInt16, "Éberség figyelő 1 jelzésének időtartam [másodperc]", "",
                VisualType.NumBox, true, 0, 255);
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);

            // This last setting is not read with a fixed size in FromBytes. It goes through the
            // length-checking packet helper instead.
            parameter = new ParameterNumber(PatrolParameterName.WATCHDOG_BEKAPCSOLASA.ToString(), 41, "0", ParameterType.Byte, "Éberség figyelő bekapcsolása", "",
                VisualType.CheckBox, true, 0, 255);
            parameter.IndexOnDevice = ++CurrentIndex;
            DictParameters.Add(parameter.DBName, parameter);
        }

        /// <summary>
        /// Másolat konstruktor
        /// </summary>
        /// <param name="p"></param>
        public PatrolParameters(PatrolParameters p)
        {
            // The copy constructor does not share this dictionary with the source.
            DictParameters = new Dictionary<string, AParameter>();

            foreach (AParameter ap in p.DictParameters.Values)
            {
                // Each entry is the result of the source parameter's Copy method, stored under the
                // same DBName key.
                DictParameters.Add(ap.DBName, ap.Copy());
            }
            
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            // Each source entry's DBName is looked up in the new dictionary, so the list refers to
            // the copy's own parameter objects. An entry whose DBName is not a dictionary key
            // throws KeyNotFoundException.
            foreach (AParameter ap in p.ListAzonosErtekuParameterek)
            {
                this.ListAzonosErtekuParameterek.Add( DictParameters[ap.DBName] );
            }
        }

        /// <summary>
        /// Paraméterek elérése
        /// </summary>
        /// <param name="dpn"></param>
        /// <returns></returns>
        public AParameter this[PatrolParameterName dpn]
        {
            // The key is the enum member's name, the same text the constructor used for DBName. A
            // name with no entry throws KeyNotFoundException on get.
            get
            {
                return base.DictParameters[dpn.ToString()];
            }  
            set
            {
                // Set adds or replaces the dictionary entry only. ListAzonosErtekuParameterek
                // keeps whatever object it held before.
                base.DictParameters[dpn.ToString()] = value;
            } 
        }

        /// <summary>
        /// Másolási funkció
        /// </summary>
        /// <returns></returns>
        public override IParameters Copy()
        {
            return new PatrolParameters(this);
        }

        /// <summary>
        /// A csomag mérete: 2 byte (verzio) + az összes paraméter mérete
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            // Starts at 2 for the version field that ToBytes writes first and FromBytes reads as a
            // UInt16. Then each parameter's own size is added, and SIZE_DIFF is removed for the
            // packed flag byte.
            int i = 2;
            foreach (AParameter ap in DictParameters.Values)
            {
                i += ap.GetSize();
            }

            return i - SIZE_DIFF;
        }

        /// <summary>
        /// A csomag mérete: 2 byte (verzio) + az első MIN_PARAMETER_COUNT paraméter mérete
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            int i = 2;
            // c counts entries from 1, so the break fires right after the 41st size has been
            // added. With the 41 entries the default constructor creates, this gives the same
            // total as GetSize.
            int c = 1;
            foreach (AParameter ap in DictParameters.Values)
            {
                i += ap.GetSize();
                if (c == MIN_PARAMETER_COUNT)
                    break;
                c++;
            }

            return i - SIZE_DIFF;
        }

        /// <summary>
        /// The layout written here is the one FromBytes reads back: version, settings 1 to 25, the
        /// flag byte, settings 32 to 36, the two watchdog hours in UTC, then settings 39 to 41. The
        /// numbers are PatrolParameterName values.
        /// </summary>
        public override byte[] ToBytes()
        {
            // The stream's initial capacity is the packet length from GetSize.
            using (System.IO.MemoryStream MS = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter BW = new System.IO.BinaryWriter(MS);

                BW.Write(this.Verzio);

                // Each setting is found by casting the loop counter to PatrolParameterName, so the
                // wire order follows the enum's numeric values. Each setting writes its own
                // ToBytes output.
                for (int i = 1; i < 26; i++)
                {
                    AParameter ap = this[(PatrolParameterName)i];
                    BW.Write(ap.ToBytes());
                }

                byte b;
                byte ora;
                DateTime dt;
                DateTime utc;

                // Each flag is shifted to its own bit: G sensor bit 0, RTC bit 1, SD bit 2, GPS
                // bit 4, flash bit 6 and LED bit 7, while bits 3 and 5 stay 0. For example, GPS =
                // 1 and LED = 1 with the rest 0 gives 0x10 | 0x80 = 0x90. Flag values are expected
                // to be 0 or 1, because a larger value would also set neighbouring bits.
                b = 0;
                b |= (byte)((ParameterNumber)this[PatrolParameterName.DISABLE_GSENSOR]).GetValue();
                b |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_RTC]).GetValue() << 1);
                b |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_SD]).GetValue() << 2);
                b |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_GPS]).GetValue() << 4);
                b |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_FLASH]).GetValue() << 6);
                b |= (byte)(((ParameterNumber)this[PatrolParameterName.DISABLE_LED]).GetValue() << 7);
                BW.Write((byte)b);

                // Settings 32 to 36 follow the flag byte. They come before the two watchdog hours,
                // which need converting and are written separately below.
                for (int i = 32; i < 37; i++)
                {
                    AParameter ap = this[(PatrolParameterName)i];
                    BW.Write(ap.ToBytes());
                }

                // Az éberség figyelő órái UTC-ben mennek az eszközre
                ora = (byte)((ParameterNumber)this[PatrolParameterName.WATCHDOG_KEZDESI_ORA]).GetValue();
                // The hour is placed on today's date with unspecified kind, which ToUniversalTime
                // treats as local time, so today's offset is applied. In a UTC+2 zone, 14 is sent
                // as 12 and 1 as 23, since only the hour is kept. A stored hour above 23 makes the
                // DateTime constructor throw.
                dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, ora, 0, 0);
                utc = dt.ToUniversalTime();
                BW.Write((byte)utc.Hour);

                ora = (byte)((ParameterNumber)this[PatrolParameterName.WATCHDOG_VEG_ORA]).GetValue();
                dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, ora, 0, 0);
                utc = dt.ToUniversalTime();
                BW.Write((byte)utc.Hour);

                // The loop runs through MIN_PARAMETER_COUNT inclusive, so the last setting written
                // is number 41.
                for (int i = 39; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter ap = this[(PatrolParameterName)i];
                    BW.Write(ap.ToBytes());
                }

                BW.Flush();

                // GetBuffer hands back the stream's internal array, whose length is the capacity
                // given from GetSize unless more bytes were written.
                return MS.GetBuffer();
            }
        }

        /// <summary>
        /// Paraméterek beolvasása a csomagból
        /// </summary>
        /// <param name="data"></param>
        public override void FromBytes(byte[] data)
        {
            int s1 = GetSizeFromBytes();
            // The minimum length comes from GetSizeFromBytes. A shorter packet is rejected with a
            // PacketException before anything is read, so no setting changes.
            if (data.Length < s1)
                throw new Communications.PacketException(String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, s1));

            using (System.IO.Stream MS = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader BR = new System.IO.BinaryReader(MS);
                this.Verzio = BR.ReadUInt16();

                // Reads in the same order as ToBytes writes. Each parameter consumes exactly its
                // own GetSize bytes from the reader.
                for (int i = 1; i < 26; i++)
                {
                    AParameter ap = this[(PatrolParameterName)i];
                    ap.FromBytes(BR.ReadBytes(ap.GetSize()));
                }

                byte b;
                byte ora;
                DateTime dt;
                DateTime local;
                // The flag byte is split using the same bit positions as ToBytes. Each flag
                // becomes "1" if its bit is set and "0" otherwise, so 0x90 turns on GPS and LED
                // and clears the rest. Bits 3 and 5 are ignored.
                b = BR.ReadByte();

                this[PatrolParameterName.DISABLE_GSENSOR].Value = (b & 0x01) > 0 ? "1" : "0";
                this[PatrolParameterName.DISABLE_RTC].Value = (b & 0x02) > 0 ? "1" : "0";
                this[PatrolParameterName.DISABLE_SD].Value = (b & 0x04) > 0 ? "1" : "0";
                this[PatrolParameterName.DISABLE_GPS].Value = (b & 0x10) > 0 ? "1" : "0";
                this[PatrolParameterName.DISABLE_FLASH].Value = (b & 0x40) > 0 ? "1" : "0";
                this[PatrolParameterName.DISABLE_LED].Value = (b & 0x80) > 0 ? "1" : "0";

                for (int i = 32; i < 37; i++)
                {
                    AParameter ap = this[(PatrolParameterName)i];
                    ap.FromBytes(BR.ReadBytes(ap.GetSize()));
                }

                // Az éberség figyelő órái UTC-ben jönnek az eszközről
                ora = BR.ReadByte();
                // A DateTime with unspecified kind is treated as UTC by ToLocalTime, so today's
                // offset is added. In a UTC+2 zone, 12 becomes 14 and 23 becomes 1. A byte above
                // 23 makes the DateTime constructor throw ArgumentOutOfRangeException.
                dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, ora, 0, 0);
                local = dt.ToLocalTime();
                this[PatrolParameterName.WATCHDOG_KEZDESI_ORA].Value = ((byte)local.Hour).ToString();

                ora = BR.ReadByte();
                dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, ora, 0, 0);
                local = dt.ToLocalTime();
                this[PatrolParameterName.WATCHDOG_VEG_ORA].Value = ((byte)local.Hour).ToString();

                // Only settings 39 and 40 are read here with a fixed size taken from their
                // GetSize.
                for (int i = 39; i <= 40; i++)
                {
                    AParameter ap = this[(PatrolParameterName)i];
                    ap.FromBytes(BR.ReadBytes(ap.GetSize()));
                }

                AParameter last = this[PatrolParameterName.WATCHDOG_BEKAPCSOLASA];
                // The final setting is handed to Packets.ReadFromReaderCheckLength as an IPacket
                // together with the reader, and that helper performs the last read from the
                // packet.
                Communications.Packets.ReadFromReaderCheckLength(BR, (Communications.IPacket)last);
            }
        }
    }
}
