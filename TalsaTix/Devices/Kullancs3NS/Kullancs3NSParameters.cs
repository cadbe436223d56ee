/*
 * Holds the configuration parameter set of one device model and converts it to and from a flat
 * binary packet. The default constructor registers 37 parameters in a dictionary keyed by enum
 * name, each with a default value and UI hints. The copy constructor and Copy clone them deeply.
 * ToBytes writes the version, parameters 1 to 25 in order, the eight DISABLE_* switches packed
 * into one byte, then parameters 34 to 37. FromBytes reads the same layout back after checking the
 * data against a minimum size that leaves out the last parameter, with GetSize and
 * GetSizeFromBytes deriving both sizes from the per-parameter sizes.
 */
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    public class Kullancs3NSParameters : AParameters
    {
        /// <summary>
        /// Ordinal of the last parameter a packet must hold. GetSizeFromBytes sums this many
        /// entries and FromBytes reads 34 up to it directly, so parameter 37 is outside the minimum
        /// size check.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 36;
        /// <summary>
        /// The eight DISABLE_* parameters are counted one by one in the size sums but travel as a
        /// single packed byte. If each counts as one byte, their 8 bytes become 1 on the wire,
        /// which is the 7 subtracted here.
        /// </summary>
        public const int SIZE_DIFF = 7;

        public Kullancs3NSParameters()
        {
            // Nothing in this constructor adds to this list. Copy and the copy constructor rebuild
            // it from a source instance.
            ListAzonosErtekuParameterek = new List<AParameter>();

            // Keyed by the enum name string, which the indexer and the serializers use to find
            // each entry. Add throws if a name is registered twice.
            DictParameters = new Dictionary<string, AParameter>();

            AParameter a;

            // The second argument is the parameter's ordinal, 1 to 37 in this constructor. The
            // final 17 is one more than the 16-character maximum in the description; the APN (33
            // for 32) and phone number (20 for 19) follow the same pattern.
            a = new ParameterString(Kullancs3NSParameterName.GSM_IP_CIM.ToString(), 1, "203.0.113.10", "Szerver IP Cím", "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, 17);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.GSM_PORT.ToString(), 2, "18699", ParameterType.UInt16, "Szerver Port", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte, "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<string>() { "TCP", "UDP" });

            DictParameters.Add(a.DBName, a);

            a = new ParameterString(Kullancs3NSParameterName.GSM_APN.ToString(), 4, "QUARINOR", "GSM APN", "Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 33);

            DictParameters.Add(a.DBName, a);

            a = new ParameterString(Kullancs3NSParameterName.GSM_PPP_FELHASZNALO.ToString(), 5, "", "GSM PPP Felhasználó", "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 17);

            DictParameters.Add(a.DBName, a);

            a = new ParameterString(Kullancs3NSParameterName.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó", " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 17);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte, "GSM Max hiba szám [darab]", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "40", ParameterType.Byte, "GSM Total hiba szám [darab]", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);

            DictParameters.Add(a.DBName, a);

            a = new ParameterString(Kullancs3NSParameterName.MNG_TEL.ToString(), 9, "+36201234567", "Admin Telefonszám", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 20);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.MNG_WAKE_PERIOD_TIME.ToString(), 10, "60", ParameterType.UInt16, "Aktív állapotba lépési időköz [perc]", "Ennyi időnként biztosan aktív állapotba lép ", VisualType.NumBox, true, 1, 14400);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(), 11, "2", ParameterType.UInt16, "Aktív állapotban töltött idő [perc]", " Aktív állapotban ennyi ideig van, ha nem jön alert ", VisualType.NumBox, true, 1, 14400);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.MNG_SLEEP_PERIOD_TIME.ToString(), 12, "10", ParameterType.UInt16, "Alvás maximális ideje [perc]", "Ennyi időközönként felébred az eszköz és önellenőrzést végez", VisualType.NumBox, true, 1, 14400);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.MNG_STANDBY_PERIOD_TIME.ToString(), 13, "500", ParameterType.UInt16, "Készenlét maximális ideje [ms]", "Legfeljebb ennyi ideig végzi az önellenőrzést", VisualType.NumBox, true, 2, 65535);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.LOG_MAX_COUNT.ToString(), 14, "60", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 15, "120", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 16, "15", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment adatot az eszköz", VisualType.NumBox, true, 0, 65535);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.KEEP_ALIVE_TIME.ToString(), 17, "15000", ParameterType.UInt16, "Kommunikáció fentartási idő [ms]", "Kommunikáció fentartási idő ha nem jön újabb csomag [ms]", VisualType.NumBox, true);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), 18, "90", ParameterType.Byte, "GPS újraindítás időköz [másodperc]", " GPS resetelési időköze, ha nincsmegfelelő adat", VisualType.NumBox, true, 10, 255);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.GPS_HIBERNATE.ToString(), 19, "1", ParameterType.Byte, "GPS hibernálás mód bekapcsolása", "GPS modul hibárnálása, kikapcsolás helyett. Ezáltal gyorsabban lehet újra éleszteni a modult, visszont nővekszik a fogyasztás.", VisualType.CheckBox, true);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.GSENS_TRESHOLD.ToString(), 20, "18", ParameterType.Byte, "G szenzor küszöbérték [0,063 g]", " G szenzor érzékenységi küszöbszint", VisualType.NumBox, true, 1, 127);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.GSENS_DEBOUNCE.ToString(), 21, "1", ParameterType.Byte, "G szenzor pergésmentesítés [darab]", "G szenzor pergésmentesítés", VisualType.NumBox, true);

            DictParameters.Add(a.DBName, a);

            // The trailing 0 and 7 match the eight measurement codes listed in the description.
            a = new ParameterNumber(Kullancs3NSParameterName.GSENS_PERIOD.ToString(), 22, "3", ParameterType.Byte, "G szenzor üzemmód [speciális]", "Gsensor mérési időköz 0-7 [speciális] 0 = 1,25 ms , 1 = 2,5 ms , 2 = 5 ms , 3 = 10 ms , 4 = 20 ms , 5 = 80 ms , 6 = 160 ms , 7 = 640 ms", VisualType.NumBox, true, 0, 7);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.MOZGAS_RIASZTAS_FENNTARTASI_IDO.ToString(), 23, "20", ParameterType.UInt16, "Mozgás riasztás fenntartási idő [másodperc]", "Ha mozgást érzékelt az eszköz, akkor ennyi másodpercig nem riasztja az újabb mozgás érzékelést", VisualType.NumBox, true, 15, 65535);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.MNG_ONLINE_MOD_ON.ToString(), 24, "0", ParameterType.Byte, "Online mód", "Az eszköz online módba állítása. Online módban folyamatosan küldi a státusz adatokat.", VisualType.CheckBox, false);

            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.MNG_OFF_MODE.ToString(), 25, "0", ParameterType.Byte, "Off üzemmód", "", VisualType.CheckBox, true);

            DictParameters.Add(a.DBName, a);

            // The eight DISABLE_* switches (ordinals 26 to 33) each get IsEnabled false and all
            // share IndexOnDevice 26, because ToBytes and FromBytes carry them as bits 0 to 7 of
            // one byte at that place in the packet.
            a = new ParameterNumber(Kullancs3NSParameterName.DISABLE_GSENSOR.ToString(), 26, "1", ParameterType.Byte, "G szenzor kikapcsolása", "", VisualType.CheckBox, true);
            a.IsEnabled = false;
            // idx tracks the device-side index. It stays 26 for all eight flags and is then
            // pre-incremented, so ordinals 34, 35 and 36 land on 27, 28 and 29.
            byte idx = 26;
            a.IndexOnDevice = idx;
            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.DISABLE_RTC.ToString(), 27, "0", ParameterType.Byte, "Óra IC és NVRam kikapcsolása", "", VisualType.CheckBox, true);
            a.IsEnabled = false;
            a.IndexOnDevice = idx;

            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(Kullancs3NSParameterName.DISABLE_SD.ToString(), 28, "1", ParameterType.Byte, "SD kártya kikapcsolása", "", VisualType.CheckBox, true);
            a.IsEnabled = false;
            a.IndexOnDevice = idx;

            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(Kullancs3NSParameterName.DISABLE_CAN.ToString(), 29, "0", ParameterType.Byte, "CAN kikapcsolása", "", VisualType.CheckBox, true);
            a.IsEnabled = false;
            a.IndexOnDevice = idx;

            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(Kullancs3NSParameterName.DISABLE_GPS.ToString(), 30, "0", ParameterType.Byte, "GPS kikapcsolása", "", VisualType.CheckBox, true);
            a.IsEnabled = false;
            a.IndexOnDevice = idx;

            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(Kullancs3NSParameterName.DISABLE_GSM.ToString(), 31, "0", ParameterType.Byte, "GSM kikapcsolása", "", VisualType.CheckBox, true);
            a.IsEnabled = false;
            a.IndexOnDevice = idx;

            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(Kullancs3NSParameterName.DISABLE_FLASH.ToString(), 32, "0", ParameterType.Byte, "Flash kikapcsolása", "", VisualType.CheckBox, true);
            a.IsEnabled = false;
            a.IndexOnDevice = idx;
            DictParameters.Add(a.DBName, a);
            a = new ParameterNumber(Kullancs3NSParameterName.DISABLE_LED.ToString(), 33, "0", ParameterType.Byte, "Led kikapcsolása", "", VisualType.CheckBox, true);
            a.IsEnabled = false;
            a.IndexOnDevice = idx;
            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.GSM_ON_PERIOD_TIME.ToString(), 34, "14400", ParameterType.UInt16, "Bekapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 2, 14400);
            a.IndexOnDevice = ++idx;
            DictParameters.Add(a.DBName, a);

            a = new ParameterNumber(Kullancs3NSParameterName.GSM_OFF_PERIOD_TIME.ToString(), 35, "10", ParameterType.UInt16, "Kikapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 0, 14400);
            a.IndexOnDevice = ++idx;
            DictParameters.Add(a.DBName, a);

            // Uses MIN_PARAMETER_COUNT as its ordinal, making this the last parameter that the
            // minimum packet size includes.
            a = new ParameterNumber(Kullancs3NSParameterName.GPS_VALOS_LED.ToString(), MIN_PARAMETER_COUNT, "0", ParameterType.Byte, "Ha a GPS adatok valósak a Zöld LED folyamatosan világít", "", VisualType.ComboBox, true, new List<string>() { "Nem", "Igen" });
            a.IndexOnDevice = ++idx;
            DictParameters.Add(a.DBName, a);

            // Ordinal 37 gets ParameterGroup 7 and keeps whatever IndexOnDevice the parameter
            // class starts with. It lies past MIN_PARAMETER_COUNT, so GetSizeFromBytes leaves it
            // out and FromBytes reads it through Packets.ReadFromReaderCheckLength.
            a = new ParameterNumber(Kullancs3NSParameterName.RFID_KIKAPCSOLAS_KESLETETES.ToString(), 37, "60", ParameterType.UInt16, "RFID olvasó kikapcsolás késleltetés [másodperc]", "RFID olvasó kikapcsolás késleltetés ha van gyújtás [másodperc]", VisualType.NumBox, true, 0, 65535);
            a.ParameterGroup = 7;
            DictParameters.Add(a.DBName, a);
        }

        /// <summary>
        /// Deep-copies p: each parameter is cloned with Copy, and the list is rebuilt by DBName
        /// from the new dictionary so it points at the clones, not at p's objects. A list entry
        /// whose DBName is not in the dictionary throws KeyNotFoundException. Verzio is not
        /// assigned here, while Copy assigns it.
        /// </summary>
        public Kullancs3NSParameters(Kullancs3NSParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();

            foreach (var d in p.DictParameters.Values)
            {
                DictParameters.Add(d.DBName, d.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();

            foreach (var a in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[a.DBName]);
            }
        }

        /// <summary>
        /// Looks entries up by the enum member's ToString name. The serializers cast plain ints to
        /// the enum, so an int with no named member turns into its digit string and the get throws
        /// KeyNotFoundException. The setter replaces an existing entry or adds a new one.
        /// </summary>
        public AParameter this[Kullancs3NSParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        /// <summary>
        /// Starts from a fully built default instance, then throws away its dictionary and list in
        /// favour of clones of this one's. The result holds exactly this instance's entries and its
        /// Verzio.
        /// </summary>
        public override IParameters Copy()
        {
            var p = new Kullancs3NSParameters();
            p.DictParameters = new Dictionary<string, AParameter>();

            foreach (var d in DictParameters.Values)
            {
                p.DictParameters.Add(d.DBName, d.Copy());
            }

            p.ListAzonosErtekuParameterek = new List<AParameter>();

            foreach (var a in ListAzonosErtekuParameterek)
            {
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[a.DBName]);
            }
            p.Verzio = Verzio;

            return p;
        }

        public override int GetSize()
        {
            // 2 covers the version field read back as a UInt16 in FromBytes.
            var tart = 2;

            foreach (var p in DictParameters.Values)
            {
                tart += p.GetSize();
            }

            return tart - SIZE_DIFF;
        }

        public override int GetSizeFromBytes()
        {
            // count starts at 1 and is checked after the addition, so exactly MIN_PARAMETER_COUNT
            // entries are summed in the dictionary's enumeration order. When that is insertion
            // order, these are ordinals 1 to 36, giving the packet size without parameter 37.
            var tart = 2;
            var count = 1;

            foreach (var p in DictParameters.Values)
            {
                tart += p.GetSize();

                if (count == MIN_PARAMETER_COUNT)
                    break;

                count++;
            }

            return tart - SIZE_DIFF;
        }

        /// <summary>
        /// The field order written here must match FromBytes step for step, or every later field
        /// would be read at the wrong offset. GetSize only sets the stream's initial capacity.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);

                writer.Write(Verzio);

                // Ordinals 1 to 25, each in its own encoding via the parameter's ToBytes.
                for (int i = 1; i < 26; i++)
                {
                    var p = this[(Kullancs3NSParameterName) i];
                    writer.Write(p.ToBytes());
                }

                // Each flag value is cast to int and shifted to its bit, from GSENSOR at bit 0 to
                // LED at bit 7. With the defaults (GSENSOR 1, SD 1, the rest 0) this gives
                // 0b00000101 = 5.
                byte flags = 0;
                flags |= (byte) (int) (((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_GSENSOR]).GetValue());
                flags |= (byte) ((int) (((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_RTC]).GetValue()) << 1);
                flags |= (byte) ((int) (((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_SD]).GetValue()) << 2);
                flags |= (byte) ((int) (((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_CAN]).GetValue()) << 3);
                flags |= (byte) ((int) (((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_GPS]).GetValue()) << 4);
                flags |= (byte) ((int) (((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_GSM]).GetValue()) << 5);
                flags |= (byte) ((int) (((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_FLASH]).GetValue()) << 6);
                flags |= (byte) ((int) (((ParameterNumber)this[Kullancs3NSParameterName.DISABLE_LED]).GetValue()) << 7);
                writer.Write(flags);

                // Ordinals 34 to 37 follow the flag byte. Unlike in FromBytes, 37 is written in
                // the same loop as the others.
                for (int i = 34; i <= 37; i++)
                {
                    var p = this[(Kullancs3NSParameterName)i];
                    writer.Write(p.ToBytes());
                }

                writer.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// The length is checked first so the fixed part can be read without running short. Data
        /// below the minimum raises PacketException with both sizes in the message.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            var min = GetSizeFromBytes();

            if (data.Length < min)
                throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, min));

            using (Stream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                // Verzio comes first, matching the first write in ToBytes.
                Verzio = reader.ReadUInt16();

                for (int i = 1; i < 26; i++)
                {
                    var p = this[(Kullancs3NSParameterName)i];
                    // Each parameter takes exactly its own GetSize bytes, so the reader advances
                    // in step with ToBytes.
                    p.FromBytes(reader.ReadBytes(p.GetSize()));
                }

                // The single flag byte is unpacked bit by bit back into the eight DISABLE_* values
                // as "1" or "0". For example, 5 sets GSENSOR and SD to "1" and clears the other
                // six.
                byte ov = reader.ReadByte();
                this[Kullancs3NSParameterName.DISABLE_GSENSOR].Value = (ov & 0b00000001) > 0 ? "1" : "0";
                this[Kullancs3NSParameterName.DISABLE_RTC].Value = (ov & 0b00000010) > 0 ? "1" : "0";
                this[Kullancs3NSParameterName.DISABLE_SD].Value = (ov & 0b00000100) > 0 ? "1" : "0";
                this[Kullancs3NSParameterName.DISABLE_CAN].Value = (ov & 0b00001000) > 0 ? "1" : "0";
                this[Kullancs3NSParameterName.DISABLE_GPS].Value = (ov & 0b00010000) > 0 ? "1" : "0";
                this[Kullancs3NSParameterName.DISABLE_GSM].Value = (ov & 0b00100000) > 0 ? "1" : "0";
                this[Kullancs3NSParameterName.DISABLE_FLASH].Value = (ov & 0b01000000) > 0 ? "1" : "0";
                this[Kullancs3NSParameterName.DISABLE_LED].Value = (ov & 0b10000000) > 0 ? "1" : "0";

                // Reads only 34 to 36, the last ones the minimum size covers.
                for (int i = 34; i <= MIN_PARAMETER_COUNT; i++)
                {
                    var p = this[(Kullancs3NSParameterName)i];
                    p.FromBytes(reader.ReadBytes(p.GetSize()));
                }

                // Parameter 37 is handed with the reader to Packets.ReadFromReaderCheckLength
                // instead of being read directly. The length check above does not count its bytes.
                var lastGroup = this[Kullancs3NSParameterName.RFID_KIKAPCSOLAS_KESLETETES];
                Packets.ReadFromReaderCheckLength(reader, lastGroup);
            }
        }
    }
}
