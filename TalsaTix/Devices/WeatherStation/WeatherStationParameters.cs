/*
 * Builds the weather station's configuration as named parameters and turns it into bytes and back.
 * The default constructor registers 23 parameters with their defaults, value ranges, UI settings
 * and groups, keyed by their enum name. The copy constructor and Copy rebuild that dictionary from
 * copies of each parameter. ToBytes writes a version followed by the parameters in enum order.
 * FromBytes reads the version, then the first 21 parameters at their fixed sizes, then the last
 * two separately. Its minimum-size check counts only the version and those first 21.
 */
#region Using

using System.Collections.Generic;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;

#endregion

namespace TalsaTix.Devices.WeatherStation
{
    /// <summary>
    /// Időjárásjelző adattárolás, melyben különböző típusú lehet az érték
    /// </summary>
    public class WeatherStationParameters : AParameters
    {
        // Minimum paraméterek száma
        const int MIN_PARAMETER_COUNT = 21;

        #region Konstruktor függvények

        /// <summary>
        /// Paraméterek hozzáadása a dictionary-hez
        /// </summary>
        public WeatherStationParameters()
        {
            // Both collections are created fresh here. The second constructor argument of each
            // parameter below runs from 1 to 23 in the order they are added.
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            this.DictParameters = new Dictionary<string, AParameter>();
            AParameter param;
            // The communication group covers the first nine parameters. The string parameters
            // declare a size one greater than the maximum length given in their description, for
            // example 17 against 16 characters.
            param = new ParameterString(
                  WeatherStationParameterName.GSM_IP_CIM.ToString(),
                  1,
                  "203.0.113.62",
                  "Szerver IP Cím:",
                  "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)",
                  VisualType.TextBox, isVisible: true, size: 17);
            param.ParameterGroup = ParamGroup.Kommunikacio; this.DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(
                  WeatherStationParameterName.GSM_PORT.ToString(),
                  2,
                  "30100",
                  ParameterType.UInt16,
                  "Szerver Port:",
                  "Ezen a porton csatlakozik az eszköz",
                  VisualType.NumBox,
                  isVisible: true);
            param.ParameterGroup = ParamGroup.Kommunikacio; this.DictParameters.Add(param.DBName, param);

            // This is a Byte-typed number shown as a combo box with two items, "TCP" and "UDP". It
            // is registered hidden (isVisible false).
            param = new ParameterNumber(
                WeatherStationParameterName.GSM_TCP_UDP.ToString(),
                3,
                "0",
                ParameterType.Byte,
                "GSM TCP vagy UDP:",
                "Gprs kapcsolat Tcp vagy Udp",
                VisualType.ComboBox,
                isVisible: false,                 // Nem újrainicilizálja,
                comboboxItems: new List<string> { "TCP", "UDP" });
            param.ParameterGroup = ParamGroup.Kommunikacio; this.DictParameters.Add(param.DBName, param);

            param = new ParameterString(
                WeatherStationParameterName.GSM_APN.ToString(),
                4,
                "kite.internet.gr.hu",
                "GSM APN",
                "Gprs Apn neve (Max 32 karakter):",
                VisualType.TextBox,
                isVisible: true,
                size: 33);
            param.ParameterGroup = ParamGroup.Kommunikacio; this.DictParameters.Add(param.DBName, param);

            param = new ParameterString(
                WeatherStationParameterName.GSM_PPP_FELHASZNALO.ToString(),
                5,
                "",
                "GSM PPP Felhasználó:",
                "Gprs PPP felhasználói név (Max 16 karakter)",
                VisualType.TextBox,
                isVisible: true,
                size: 17);
            param.ParameterGroup = ParamGroup.Kommunikacio; this.DictParameters.Add(param.DBName, param);

            param = new ParameterString(
                WeatherStationParameterName.GSM_PPP_JELSZO.ToString(),
                6,
                "",
                "GSM PPP Jelszó:",
                " Gprs PPP jelszó (Max 16 karakter)",
                VisualType.TextBox,
                isVisible: true,
                size: 17);
            param.ParameterGroup = ParamGroup.Kommunikacio; this.DictParameters.Add(param.DBName, param);

            // The per-task error limit accepts values from 10 to 255. The global limit below
            // accepts values from 20 to 255, and its default of 40 is twice this default of 20.
            param = new ParameterNumber(
                WeatherStationParameterName.GSM_MAX_HIBA_SZAM.ToString(),
                7,
                "20",
                ParameterType.Byte,
                "GSM Max hiba szám [darab]:",
                "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)",
                VisualType.NumBox,
                isVisible: true,
                minValue: 10, maxValue: 255);
            param.ParameterGroup = ParamGroup.Kommunikacio; this.DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(
                WeatherStationParameterName.GSM_TOTAL_HIBA_SZAM.ToString(),
                8,
                "40",
                ParameterType.Byte,
                "GSM Total hiba szám [darab]:",
                "Gsm AT parancs hibaszámláló (Globális)",
                VisualType.NumBox,
                isVisible: true,
                minValue: 20, maxValue: 255);
            param.ParameterGroup = ParamGroup.Kommunikacio; this.DictParameters.Add(param.DBName, param);

            param = new ParameterString(
                WeatherStationParameterName.MNG_TEL.ToString(),
                9,
                "+36701234567",
                "Admin Telefonszám:",
                "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)",
                VisualType.TextBox,
                isVisible: true,
                size: 20);
            param.ParameterGroup = ParamGroup.Kommunikacio; this.DictParameters.Add(param.DBName, param);

            // The four Log group parameters start here. The close period defaults to 600 seconds,
            // which is 10 minutes. The status and measurement periods accept 0 as their minimum.
            param = new ParameterNumber(
                WeatherStationParameterName.LOG_MAX_COUNT.ToString(),
                10,
                "10",
                ParameterType.Byte,
                "Log file eseményeinek maximális száma [db]:",
                "Log fájl események maximális száma 1 fájlon belül",
                VisualType.NumBox,
                isVisible: true,
                minValue: 1, maxValue: 250);
            param.ParameterGroup = ParamGroup.Log; this.DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(
                WeatherStationParameterName.LOG_CLOSE_PERIOD_TIME.ToString(),
                11,
                "600",
                ParameterType.UInt16,
                "Log file lezárásának időlimitje [másodperc]:",
                "Ennyi másodpercen belül lezárásra kerül az aktuális file",
                VisualType.NumBox,
                isVisible: true,
                minValue: 10, maxValue: 65535);
            param.ParameterGroup = ParamGroup.Log; this.DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(
                WeatherStationParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(),
                12,
                "60",
                ParameterType.UInt16,
                "Státusz mentésének periódusideje [másodperc]:",
                "Ennyi másodpercenként ment állapot adatot az eszköz",
                VisualType.NumBox,
                isVisible: true,
                minValue: 0, maxValue: 65535);
            param.ParameterGroup = ParamGroup.Log; this.DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(
                WeatherStationParameterName.LOG_MERES_PERIOD_TIME.ToString(),
                13,
                "60",
                ParameterType.UInt16,
                "Mérési adatok mentésének periódusideje [másodperc]:",
                "Ennyi másodpercenként ment mérési adatot az eszköz",
                VisualType.NumBox,
                isVisible: true,
                minValue: 0, maxValue: 65535);
            param.ParameterGroup = ParamGroup.Log; this.DictParameters.Add(param.DBName, param);

            // The Menezsment group covers parameters 14 to 21. The wake, active and sleep times,
            // counted in minutes, accept up to 14400, which is 240 hours or 10 days.
            param = new ParameterNumber(
                WeatherStationParameterName.MNG_WAKE_PERIOD_TIME.ToString(),
                14,
                "10",
                ParameterType.UInt16,
                "Aktív állapotba lépési időköz [perc]:",
                "Ennyi időnként biztosan aktív állapotba lép ",
                VisualType.NumBox,
                isVisible: true,
                minValue: 1, maxValue: 14400);
            param.ParameterGroup = ParamGroup.Menezsment; this.DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(
                WeatherStationParameterName.MNG_WAKE_PERIOD_TIME_LOW.ToString(),
                15,
                "100",
                ParameterType.UInt16,
                "Aktív állapotba lépési időköz,\nha alacsony az akkumulátor feszültség [perc]:",
                "Ennyi időnként biztosan aktív állapotba lép, ha alacsony az akkumulátor feszültség ",
                VisualType.NumBox,
                isVisible: true,
                minValue: 1, maxValue: 14400);
            param.ParameterGroup = ParamGroup.Menezsment; this.DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(
                WeatherStationParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(),
                16,
                "2",
                ParameterType.UInt16,
                "Aktív állapotban töltött idő [perc]:",
                " Aktív állapotban ennyi ideig van, ha nem jön alert ",
                VisualType.NumBox,
                isVisible: true,
                minValue: 1, maxValue: 14400);
            param.ParameterGroup = ParamGroup.Menezsment; this.DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(
                WeatherStationParameterName.MNG_SLEEP_PERIOD_TIME.ToString(),
                17,
                "1",
                ParameterType.UInt16,
                "Alvás maximális ideje [perc]:",
                "Ennyi időközönként felébred az eszköz és önellenőrzést végez",
                VisualType.NumBox,
                isVisible: true,
                minValue: 1, maxValue: 14400);
            param.ParameterGroup = ParamGroup.Menezsment; this.DictParameters.Add(param.DBName, param);

            // The standby times are in milliseconds. The measurement extension's maximum of 50000
            // still fits the UInt16 type, whose limit is 65535.
            param = new ParameterNumber(
                WeatherStationParameterName.MNG_STANDBY_PERIOD_TIME.ToString(),
                18,
                "500",
                ParameterType.UInt16,
                "Készenlét maximális ideje [ms]:",
                "Legfeljebb ennyi ideig végzi az önellenőrzést",
                VisualType.NumBox,
                isVisible: true,
                minValue: 250, maxValue: 5000);
            param.ParameterGroup = ParamGroup.Menezsment; this.DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(
                WeatherStationParameterName.MNG_STANDBY_MEASURE_TIME.ToString(),
                19,
                "10000",
                ParameterType.UInt16,
                "Készenlét ideje mérés esetén ennyivel tolódhat ki [ms]:",
                "",
                VisualType.NumBox,
                isVisible: true,
                minValue: 2000, maxValue: 50000);
            param.ParameterGroup = ParamGroup.Menezsment; this.DictParameters.Add(param.DBName, param);

            // This is a Byte number edited as a check box. It defaults to "0", the unchecked
            // state.
            param = new ParameterNumber(
                WeatherStationParameterName.MNG_ONLINE_MOD_ON.ToString(),
                20,
                "0",
                ParameterType.Byte,
                "Online mód:",
                "Az eszköz online módba állítása. Online módban nem alszik el az eszköz.",
                VisualType.CheckBox,
                isVisible: true);
            param.ParameterGroup = ParamGroup.Menezsment; this.DictParameters.Add(param.DBName, param);

            // The id comes from MIN_PARAMETER_COUNT, so this is the 21st parameter and the last
            // one counted by GetSizeFromBytes and read in the FromBytes loop.
            param = new ParameterNumber(
                WeatherStationParameterName.MNG_BATTERY_MIN_VOLTAGE.ToString(),
                (byte)MIN_PARAMETER_COUNT,
                "11000",
                ParameterType.UInt16,
                "Minimális akkumulátor feszültség,\nhogy még a GSM felcsatlakozzon:",
                "",
                VisualType.NumBox,
                isVisible: true,
                minValue: 10000, maxValue: 16000);
            param.ParameterGroup = ParamGroup.Menezsment; this.DictParameters.Add(param.DBName, param);

            // This is the first of the two CR1000-group parameters, a two-byte array. It and the
            // next one fall outside the minimum size, and FromBytes reads them after its loop.
            param = new ParameterByteArray(
                  WeatherStationParameterName.CR1000_TABLA_DEFINICIO.ToString(),
                  22,
                  "E22E",
                  "CR1000 tábla definíciós aláírás:",
                  "",
                  VisualType.TextBox,
                  isVisible: true,
                  size: 2);
            param.ParameterGroup = ParamGroup.CR1000; this.DictParameters.Add(param.DBName, param);

            // This is the last parameter registered. ToBytes uses its enum value as the upper
            // bound of its write loop.
            param = new ParameterNumber(
                WeatherStationParameterName.GSM_NO_GPRS_DATA_RESTART.ToString(),
                23,
                "1",
                ParameterType.Byte,
                "GSM modul újraindítási időköz [óra]:",
                "Ha ennyi ideig nem kap a Gprs csatornán üzenetet, akkor újraindítja a gsm modult (0 = letiltva)",
                VisualType.NumBox,
                isVisible: true,
                minValue: 0, maxValue: 100);
            param.ParameterGroup = ParamGroup.CR1000; this.DictParameters.Add(param.DBName, param);
        }

        /// <summary>
        /// Másolat készítése
        /// </summary>
        /// <param name="p"></param>
        public WeatherStationParameters(WeatherStationParameters p)
        {
            // The copy gets its own dictionary of copied parameters, so later edits to it don't
            // reach the source's parameter objects.
            this.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter param in p.DictParameters.Values)
            {
                this.DictParameters.Add(param.DBName, param.Copy());
            }

            this.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter param in p.ListAzonosErtekuParameterek)
            {
                // Entries are looked up by DBName in the new dictionary. The copy's list therefore
                // points at the copied objects, not the source's. For example, if the source list
                // holds GSM_PORT, the copy's list holds the copy's own GSM_PORT object.
                this.ListAzonosErtekuParameterek.Add(this.DictParameters[param.DBName]);
            }
        }

        #endregion

        /// <summary>
        /// Paraméterek kezelése
        /// </summary>
        /// <param name="dpn"></param>
        /// <returns></returns>
        public AParameter this[WeatherStationParameterName dpn]
        {
            // Lookup uses the enum member's name as the key. A value that isn't a member
            // registered in the constructor throws KeyNotFoundException.
            get
            {
                return this.DictParameters[dpn.ToString()];
            }
            // The setter replaces only the dictionary entry. A reference held in
            // ListAzonosErtekuParameterek keeps pointing at the object it had before.
            set
            {
                this.DictParameters[dpn.ToString()] = value;
            }
        }

        /// <summary>
        /// A másolat függvénye.
        /// </summary>
        /// <returns></returns>
        public override IParameters Copy()
        {
            // The default constructor runs first and builds the full default set. Both of its
            // collections are then replaced by copies of this instance's parameters.
            WeatherStationParameters param = new WeatherStationParameters();
            param.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter p in this.DictParameters.Values)
            {
                param.DictParameters.Add(p.DBName, p.Copy());
            }

            // As in the copy constructor, list entries are re-resolved by DBName so that they
            // refer to the objects in the new dictionary.
            param.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter p in this.ListAzonosErtekuParameterek)
            {
                param.ListAzonosErtekuParameterek.Add(param.DictParameters[p.DBName]);
            }

            return param;
        }

        /// <summary>
        /// Csomag méretének visszaadása
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            // The 2 bytes for the version match the ReadUInt16 in FromBytes. Each parameter's own
            // size is added to that, so all 23 parameters are counted.
            int size = 2;           // Verzió
            foreach (AParameter p in this.DictParameters.Values)
            {
                size += p.GetSize();
            }
            return size;
        }

        /// <summary>
        /// Ha csak az elejét vesszük át a csomagból, akkor csal amekkora méret szükséges hozzá
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            // The result is the smallest input FromBytes accepts. It counts 2 version bytes plus
            // the first 21 sizes the dictionary enumerates, which FromBytes then reads with
            // fixed-size ReadBytes.
            int size = 2;           // Verzió

            // Csak az első 21 paramétert vesszük bele
            // 21-edik után (CR1000_TABLA_DEFINICIO)csomag project adatok vannak.
            int i = 1;
            // The counter i starts at 1 and the break comes after the 21st size is added. As an
            // example with three parameters of 2, 17 and 2 bytes, the partial total would be 2 + 2
            // + 17 + 2 = 23.
            foreach (AParameter p in this.DictParameters.Values)
            {
                size += p.GetSize();
                if (i == MIN_PARAMETER_COUNT) break;
                ++i;
            }

            return size;
        }
        
        /// <summary>
        /// Byte tömbbé konvertálása
        /// </summary>
        public override byte[] ToBytes()
        {
            // The stream's capacity is reserved at GetSize(), the full length including all 23
            // parameters.
            using (MemoryStream str = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(str);

                w.Write(Verzio);

                // Parameters are written in numeric enum order from 1 up to
                // GSM_NO_GPRS_DATA_RESTART, not in dictionary order. Every value in that range
                // must name a registered parameter, or the indexer throws.
                for (byte b = 1; b <= (byte)WeatherStationParameterName.GSM_NO_GPRS_DATA_RESTART; ++b)
                {
                    AParameter p = this[(WeatherStationParameterName)b];
                    w.Write(p.ToBytes());
                }

                w.Flush();
                // GetBuffer returns the stream's internal array rather than a trimmed copy. Its
                // length is the capacity reserved from GetSize() unless more bytes were written
                // than that.
                return str.GetBuffer();
            }
        }

        /// <summary>
        /// Kiolvasás bytetömbből
        /// </summary>
        /// <param name="data"></param>
        public override void FromBytes(byte[] data)
        {
            // Miniumum méret
            int n = this.GetSizeFromBytes();

            // Csomag méretének ellenörzése
            if (data.Length < n) throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}",
                data.Length, n));

            // Stream létrehozása
            using (Stream str = new MemoryStream(data))
            {
                // The size check above has already passed, so there are enough bytes for the
                // version and the first 21 parameters.
                BinaryReader reader = new BinaryReader(str);

                // A csomag verziója
                this.Verzio = reader.ReadUInt16();

                // The parameter numbered by MIN_PARAMETER_COUNT is included, so 21 parameters are
                // read here. Each one consumes exactly its own GetSize() bytes, in the same
                // numeric order ToBytes writes them.
                for (byte b = 1; b <= MIN_PARAMETER_COUNT; ++b)
                {
                    AParameter p = this[(WeatherStationParameterName)b];
                    // Each parameter receives only its own slice of the input. The reader's
                    // position advances by that many bytes for the next one.
                    p.FromBytes(reader.ReadBytes(p.GetSize()));
                }

                // CR1000 tábla definíció
                AParameter pr = this[WeatherStationParameterName.CR1000_TABLA_DEFINICIO];
                // The minimum size check doesn't cover this parameter or the next one, so the
                // input may end before them. They are read through a separate helper instead of
                // the fixed-size ReadBytes used in the loop.
                Packets.ReadFromReaderCheckLength(reader, pr);

                // GSM modul újraindítási időköz
                pr = this[WeatherStationParameterName.GSM_NO_GPRS_DATA_RESTART];
                // This is the last field read, and it matches the upper bound of the loop in
                // ToBytes.
                Packets.ReadFromReaderCheckLength(reader, pr);
            }
        }
    }
}
