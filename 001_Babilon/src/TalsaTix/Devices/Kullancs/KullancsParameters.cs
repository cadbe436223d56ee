/*
 * Holds the Kullancs device's configuration as named parameters and converts it to and from the
 * device's byte packet. The default constructor registers each parameter in DictParameters, keyed
 * by DBName, with its default value, label, help text, editor type and limits. ToBytes writes a
 * version word and then every parameter in the order DictParameters.Values is enumerated, and
 * FromBytes reads them back in the same walk. The first MIN_PARAMETER_COUNT parameters make up the
 * shortest accepted packet, and the last three are read only when the packet is long enough to
 * hold them. Copy and the copy constructor clone every parameter and point the list of same-valued
 * parameters at the new clones.
 */
namespace TalsaTix.Devices.Kullancs
{
    #region ------------ USING DIRECTIVES  ------------

    using System;
    using System.Collections.Generic;
    using System.IO;

    #endregion

    public class KullancsParameters : AParameters
    {
        /// <summary>
        /// Number of parameters, counted from the start of DictParameters, that every packet must
        /// hold. FromBytes and GetSizeFromBytes stop after this many, so GPS_ALERT_DISTANCE,
        /// IS_HOMERO_FIGYELES and IS_FIX_TAP, the 26th to 28th entries added, are optional tails.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 25;

        /// <summary>
        /// Builds the full default set of 28 parameters. Serialization walks DictParameters.Values,
        /// so the packet layout depends on the order in which these entries come out. FromBytes
        /// reads only the first 25 and then three named ones, so an entry added after IS_FIX_TAP
        /// would be written by ToBytes but never read back.
        /// </summary>
        public KullancsParameters()
        {
            // Starts empty, and nothing in this constructor adds to it.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();

            // For string parameters the trailing number is one larger than the maximum character
            // count stated in the help text: 17 for 16, 33 for 32 and 20 for 19.
            AParameter lAParam = new ParameterString(KullancsParameterName.GSM_IP_CIM.ToString(),
                                                     1, "203.0.113.10", "Szerver IP Cím",
                                                     "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)",
                                                     VisualType.TextBox, true, 17);
            // Dictionary.Add throws on a duplicate key, so every DBName, taken from the enum
            // member's name, must be unique.
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.GSM_PORT.ToString(), 2, "30000", ParameterType.UInt16,
                                          "Szerver Port", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox,
                                          true);
            DictParameters.Add(lAParam.DBName, lAParam);
            // This entry and GPS_ALERT_DISTANCE are the only ones that pass false as the boolean
            // argument. Here an option list takes the place of the limits.
            lAParam = new ParameterNumber(KullancsParameterName.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte,
                                          "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp",
                                          VisualType.ComboBox, false, new List<string>() { "TCP", "UDP" });
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterString(KullancsParameterName.GSM_APN.ToString(), 4, "internet.vodafone.net",
                                          "GSM APN",
                                          "Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 33);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterString(KullancsParameterName.GSM_PPP_FELHASZNALO.ToString(), 5, "",
                                          "GSM PPP Felhasználó", "Gprs PPP felhasználói név (Max 16 karakter)",
                                          VisualType.TextBox, true, 17);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterString(KullancsParameterName.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó",
                                          " Gprs PPP jelszó (Max 16 karakter)",
                                          VisualType.TextBox, true, 17);
            DictParameters.Add(lAParam.DBName, lAParam);
            // The two trailing numbers are the lower and upper limits, which narrow the Byte range
            // to 10..255. The default of 20 lies inside that range.
            lAParam = new ParameterNumber(KullancsParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte,
                                          "GSM Max hiba szám [darab]", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)",
                                          VisualType.NumBox, true, 10, 255);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "60",
                                          ParameterType.Byte,
                                          "GSM Total hiba szám [darab]", "Gsm AT parancs hibaszámláló (Globális)",
                                          VisualType.NumBox, true, 20, 255);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterString(KullancsParameterName.MNG_TEL.ToString(), 9, "+36701234567",
                                          "Admin Telefonszám", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)",
                                          VisualType.TextBox, true, 20);
            DictParameters.Add(lAParam.DBName, lAParam);
            // UInt16 limited to 1..65535, which excludes zero but still allows the type's maximum.
            lAParam = new ParameterNumber(KullancsParameterName.MNG_WAKE_PERIOD_TIME.ToString(), 10, "120",
                                          ParameterType.UInt16,
                                          "Aktív állapotba lépési időköz [perc]",
                                          "Ennyi időnként biztosan aktív állapotba lép ",
                                          VisualType.NumBox, true, 1, 65535);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(), 11, "2",
                                          ParameterType.Byte,
                                          "Aktív állapotban töltött idő [perc]",
                                          " Aktív állapotban ennyi ideig van, ha nem jön alert ",
                                          VisualType.NumBox, true, 1, 255);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.MNG_SLEEP_PERIOD_TIME.ToString(), 12, "4000",
                                          ParameterType.UInt16,
                                          "Alvás maximális ideje [perc]", "A Sleep ideje",
                                          VisualType.NumBox, true, 1, 65535);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.MNG_STANDBY_PERIOD_TIME.ToString(), 13, "100",
                                          ParameterType.UInt16,
                                          "Készenlét maximális ideje [ms]", "A Standby ideje",
                                          VisualType.NumBox, true, 2, 65535);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), 14, "10",
                                          ParameterType.Byte,
                                          "GPS újraindítás időköz [másodperc]",
                                          " GPS resetelési időköze, ha nincsmegfelelő adat", VisualType.NumBox, true, 10,
                                          255);
            DictParameters.Add(lAParam.DBName,lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.MNG_LOG_STATUS_PERIOD_TIME.ToString(),15,
                                          "60", ParameterType.Byte,
                                          "Státusz mentési időköz  [másodperc]",
                                          "Státusz rekord mentésének periódus ideje", VisualType.NumBox, true, 1, 255);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.MNG_LOG_WRITE_PERIOD_TIME.ToString(), 16, "240",
                                          ParameterType.Byte,
                                          "Log file lezárásának időlimitje [másodperc]",
                                          "Log fájl lezárásának kötelező időlimitje",
                                          VisualType.NumBox, true, 1, 255);
            DictParameters.Add(lAParam.DBName, lAParam);
            // The ComboBox-edited numeric parameters MNG_LED_ON, MNG_ONLINE_MOD_ON,
            // MNG_HIBERNATE_MOD_ON, IS_HOMERO_FIGYELES and IS_FIX_TAP pass neither an option list
            // nor limits.
            lAParam = new ParameterNumber(KullancsParameterName.MNG_LED_ON.ToString(), 17, "1", ParameterType.Byte,
                                          "Led villogás",
                                          "Led villogtatás bekapcsolás, kikapcsolása",
                                          VisualType.ComboBox, true);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.MNG_ONLINE_MOD_ON.ToString(), 18, "0",
                                          ParameterType.Byte, "Online mód",
                                          "Az eszköz online módba állítása. Online módban folyamatosan küldi a státusz adatokat.",
                                          VisualType.ComboBox, true);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.MNG_HIBERNATE_MOD_ON.ToString(), 19, "0",
                                          ParameterType.Byte, "Hibernált mód",
                                          "Hibernált mód bekapcsolása, kikapcsolása", VisualType.ComboBox, true);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.GSENS_TRESHOLD.ToString(), 20, "1", ParameterType.Byte,
                                          "G szenzor küszöbérték [0,063 g]", " G szenzor érzékenységi küszöbszint",
                                          VisualType.NumBox, true, 1, 127);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.GSENS_DEBOUNCE.ToString(), 21, "1", ParameterType.Byte,
                                          "G szenzor pergésmentesítés [darab]", "G szenzor pergésmentesítés",
                                          VisualType.NumBox, true);
            DictParameters.Add(lAParam.DBName,lAParam);
            // Limited to 0..7, so only the eight codes listed in the help text can be entered.
            lAParam = new ParameterNumber(KullancsParameterName.GSENS_PERIOD.ToString(),22, "3", ParameterType.Byte,
                                          "G szenzor üzemmód [speciális]",
                                          "Gsensor mérési időköz 0-7 [speciális] 0 = 1,25 ms , 1 = 2,5 ms , 2 = 5 ms , 3 = 10 ms , 4 = 20 ms , 5 = 80 ms , 6 = 160 ms , 7 = 640 ms",
                                          VisualType.NumBox, true, 0, 7);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.VELOCITY_AVERAGE_DIV.ToString(), 23, "2000",
                                          ParameterType.UInt16, "Kerékátmérő [mm]", "A kerék átmérője", VisualType.NumBox,
                                          true, 1, 65535);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.VELOCITY_ALERT_TRESHOLD.ToString(), 24, "0",
                                          ParameterType.Byte,
                                          "Mozgás jelzés küszöbszint [darab]", "4 másodperc alatt mért megszakítások száma",
                                          VisualType.NumBox, true);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.KEEP_ALIVE_TIME.ToString(), 25, "15000",
                                          ParameterType.UInt16,
                                          "Kommunikáció fentartási idő [ms]",
                                          "Kommunikáció fentartási idő ha nem jön újabb csomag [ms]",
                                          VisualType.NumBox, true);
            DictParameters.Add(lAParam.DBName, lAParam);
            // The only entry built as ParameterGPSAlertDistance. FromBytes reads it with
            // GetSizeFromBytes instead of GetSize, so its read length comes from that class.
            lAParam = new ParameterGPSAlertDistance(KullancsParameterName.GPS_ALERT_DISTANCE.ToString(), 26, "500",
                                          ParameterType.UInt16,
                                          "Területriasztás határértéke [méter]",
                                          "Ha az eszköz ennyi méterrel eltávolodik attól a helytől, ahol aktiválva lett a területriasztás, akkor hibát fog jelezni",
                                          VisualType.NumBox, false);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.IS_HOMERO_FIGYELES.ToString(), 27, "0",
                                          ParameterType.Byte, "Hőmérő figyelése",
                                          "Az eszköz figyelje-e a hőmérőt", VisualType.ComboBox, true);
            DictParameters.Add(lAParam.DBName, lAParam);
            lAParam = new ParameterNumber(KullancsParameterName.IS_FIX_TAP.ToString(),28, "0",
                                          ParameterType.Byte, "Fix táp",
                                          "Fix tápon van-e az eszköz", VisualType.ComboBox, true);
            DictParameters.Add(lAParam.DBName, lAParam);
        }

        /// <summary>
        /// Makes a deep copy by cloning each parameter with Copy(). Each entry of the source's
        /// ListAzonosErtekuParameterek is then looked up by DBName in the new dictionary, so the
        /// new list refers to the clones and not to the source's objects. A list entry whose DBName
        /// is missing from the dictionary makes the indexer throw KeyNotFoundException.
        /// </summary>
        public KullancsParameters(KullancsParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (var lAParameter in p.DictParameters.Values)
            {
                DictParameters.Add(lAParameter.DBName, lAParameter.Copy());
            }
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var lAParameter in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[lAParameter.DBName]);
            }
        }

        /// <summary>
        /// Looks up the entry by the enum member's name, which is the DBName the constructor used.
        /// The getter throws KeyNotFoundException for an absent name. The setter replaces or adds
        /// only the dictionary entry, so ListAzonosErtekuParameterek keeps any reference to the
        /// replaced object.
        /// </summary>
        public AParameter this[KullancsParameterName dpn]
        {
            get { return this.DictParameters[dpn.ToString()]; }
            set { this.DictParameters[dpn.ToString()] = value; }
        }

        public override IParameters Copy()
        {
            // The parameterless constructor builds a full default set, which the next line throws
            // away by replacing the dictionary with clones of this instance's parameters.
            var lKP = new KullancsParameters();
            lKP.DictParameters = new Dictionary<string, AParameter>();
            foreach (var lAParameter in DictParameters.Values)
            {
                lKP.DictParameters.Add(lAParameter.DBName, lAParameter.Copy());
            }
            lKP.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var lAParameter in ListAzonosErtekuParameterek)
            {
                // Resolving each entry again by DBName keeps list members identical to the copy's
                // dictionary entries, so an edit made through either one shows in both.
                lKP.ListAzonosErtekuParameterek.Add(lKP.DictParameters[lAParameter.DBName]);
            }
            return lKP;
        }

        /// <summary>
        /// Full packet length: 2 bytes for the version word followed by each parameter's GetSize.
        /// </summary>
        public override int GetSize()
        {
            int v = 0 + 2;

            foreach (AParameter p in DictParameters.Values)
            {
                v += p.GetSize();
            }
            return v;
        }

        /// <summary>
        /// Length of the shortest accepted packet: 2 bytes for the version word plus the sizes of
        /// the first MIN_PARAMETER_COUNT parameters. The counter starts at 1 and the break comes
        /// after the add, so exactly 25 sizes are summed. A set with fewer parameters has all of
        /// them summed.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int v = 0 + 2;
            int i = 1;
            foreach (AParameter p in DictParameters.Values)
            {
                v += p.GetSize();
                if (i == MIN_PARAMETER_COUNT) break;
                i++;
            }
            return v;
        }

        public override byte[] ToBytes()
        {
            // The stream is sized to GetSize() up front. GetBuffer below returns the stream's
            // underlying array, whose length is that capacity unless the writes outgrow it.
            using (var ms = new MemoryStream(GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                // The version comes first; FromBytes reads it back as a UInt16.
                br.Write(Verzio);
                foreach (AParameter p in DictParameters.Values)
                {
                    br.Write(p.ToBytes());
                }
                br.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads either a packet written by ToBytes or a shorter one that holds only the first 25
        /// parameters, walking the dictionary in the same order as ToBytes. Bytes past the minimum
        /// are taken as GPS_ALERT_DISTANCE, then IS_HOMERO_FIGYELES, then IS_FIX_TAP, each only
        /// while the data is longer than the length counted so far. Example: a packet exactly
        /// GetSizeFromBytes() long returns after the 25th parameter and leaves those three at their
        /// current values, which on a fresh instance are 500, 0 and 0.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            // Rejects a packet too short for the required parameters before any field or the
            // version is changed.
            if (data.Length < size) throw new Exception("A csomag mérete túl kicsi.");
            using (Stream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);
                Verzio = br.ReadUInt16();
                int i = 1;
                foreach (AParameter p in this.DictParameters.Values)
                {
                    p.FromBytes(br.ReadBytes(p.GetSize()));
                    if (i == MIN_PARAMETER_COUNT) break;
                    i++;
                }
                if (data.Length > size)
                {
                    AParameter param = this[KullancsParameterName.GPS_ALERT_DISTANCE];
                    param.FromBytes(br.ReadBytes(param.GetSizeFromBytes()));
                }
                else return;
                // Adds this parameter's GetSize to the expected length before testing whether the
                // next optional field is present, even though the read itself used
                // GetSizeFromBytes.
                size += this[KullancsParameterName.GPS_ALERT_DISTANCE].GetSize();
                if (data.Length > size)
                {
                    AParameter param = this[KullancsParameterName.IS_HOMERO_FIGYELES];
                    param.FromBytes(br.ReadBytes(param.GetSizeFromBytes()));
                }
                else return;
                size += this[KullancsParameterName.IS_HOMERO_FIGYELES].GetSize();
                if (data.Length > size)
                {
                    AParameter param = this[KullancsParameterName.IS_FIX_TAP];
                    param.FromBytes(br.ReadBytes(param.GetSizeFromBytes()));
                }
                else return;

            }
        }
    }
}
