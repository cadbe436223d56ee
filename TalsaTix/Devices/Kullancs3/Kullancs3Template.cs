/*
 * Builds a fixed catalogue of five Kullancs3 templates, numbered 0 to 4. Each template bundles a
 * name, a list of log-type bytes, two DBEszkozNaploAdat lists, a Kullancs3Parameters set and a
 * ParametersPC set. The static constructor builds every template once, in id order: it fills fresh
 * local lists and parameter objects, passes them to the private constructor, then registers the
 * instance in DictKullancs3Template under its Id. Callers then reach templates through the named
 * static fields, the dictionary or the two list helpers. The lists are exposed read-only, while
 * the parameter objects are returned as held.
 */
using TalsaTix.DatabaseManager.Entities;
using System.Collections.Generic;
using System.Linq;

namespace TalsaTix.Devices.Kullancs3
{
    /// <summary>
    /// The constructor is private and only the static constructor calls it, so every instance of
    /// this class is one of the five built there.
    /// </summary>
    public class Kullancs3Template
    {
        /// <summary>
        /// TESZT is id 0. It and the four fields below are assigned once in the static constructor
        /// and are the same objects stored in DictKullancs3Template.
        /// </summary>
        public static readonly Kullancs3Template TESZT;

        public static readonly Kullancs3Template NYOMKOVETO;
        public static readonly Kullancs3Template NYOMKOVETO_HOMERO_SZINTJEL;
        public static readonly Kullancs3Template ROUTER;
        public static readonly Kullancs3Template NYOMKOVETO_RFID;

        /// <summary>
        /// Keyed by template Id. Static field initializers run before the static constructor body,
        /// so the dictionary exists when the constructor adds to it, even though it is declared
        /// after the template fields. The field is readonly, but the dictionary itself stays
        /// mutable, and Add throws if an Id is already present.
        /// </summary>
        public static readonly Dictionary<uint, Kullancs3Template> DictKullancs3Template = new Dictionary<uint, Kullancs3Template>();

        /// <summary>
        /// Backing fields for Id and Nev; the constructor sets both through the public setters.
        /// </summary>
        private uint _id = 0;
        private string _nev = null;
        /// <summary>
        /// The constructor stores the caller's list reference here without copying, so that list
        /// must not be reused or cleared after construction.
        /// </summary>
        private readonly List<byte> _listLogTipus;

        /// <summary>
        /// Exposed only through read-only wrappers; like _listLogTipus, these hold the lists passed
        /// in, not copies.
        /// </summary>
        private readonly List<DBEszkozNaploAdat> _listEszkozNaploAdatSpec;
        private readonly List<DBEszkozNaploAdat> _listEszkozNaploAdatMeres;

        /// <summary>
        /// Not readonly, but only assigned in the constructor; the getters return these objects
        /// directly.
        /// </summary>
        private Kullancs3Parameters _parameters;
        private ParametersPC _parametersPC;

        /// <summary>
        /// Each block creates new lists and new parameter objects instead of clearing the previous
        /// ones. The constructor keeps references, so clearing and refilling a list would also
        /// change the template built before it.
        /// </summary>
        static Kullancs3Template()
        {
            // TESZT is the only template with both log types 0x80 and 0x81 and with all ten
            // measurement entries; the later templates use a subset or none.
            List<byte> listLogTipus = new List<byte>
            {
                0x80,
                0x81
            };
            List<DBEszkozNaploAdat> listEszkozNaploAdatMeres = new List<DBEszkozNaploAdat>
            {
                DBEszkozNaploAdat.M_MOZGAS_INTENZITAS,
                DBEszkozNaploAdat.M_W1_HOMERSEKLET,
                DBEszkozNaploAdat.M_AT30_HOMERSEKLET,
                DBEszkozNaploAdat.M_SZINTJEL1,
                DBEszkozNaploAdat.M_ANALOG_MULTI_IN0,
                DBEszkozNaploAdat.M_ANALOG_MULTI_IN1,
                DBEszkozNaploAdat.M_ANALOG_FENY,
                DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN0,
                DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN1,
                DBEszkozNaploAdat.M_MULTI_IN
            };
            List<DBEszkozNaploAdat> listEszkozNaploAdatSpec = new List<DBEszkozNaploAdat>
            {
                DBEszkozNaploAdat.KARTYA_SZABVANY,
                DBEszkozNaploAdat.KARTYA_SZAM,
                DBEszkozNaploAdat.ADAT_HEX_STRING_250
            };

            // For TESZT only TEMPLATE and RIASZTAS are set; every other parameter keeps whatever a
            // fresh Kullancs3Parameters holds.
            Kullancs3Parameters parameters = new Kullancs3Parameters();
            parameters[Kullancs3ParameterName.TEMPLATE].Value = "0FFFFFB1000300302000000000000000";
            parameters[Kullancs3ParameterName.RIASZTAS].Value = "FFFF0000FFFF0000FFFFFF0000000000";

            // Each ParametersPC is created for the KULLANCS3 device type.
            ParametersPC parametersPC = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);
            // K3_TEMPLATE is always set to the template's own id as a string, here "0", so the
            // stored PC parameters carry the template number.
            parametersPC[ParameterNamePC.K3_TEMPLATE].Value = 0.ToString();

            // A duplicate key in Add would throw inside the static constructor, so any later
            // access to the type would fail with TypeInitializationException.
            TESZT = new Kullancs3Template(0, "Teszt", listLogTipus, listEszkozNaploAdatMeres, listEszkozNaploAdatSpec, parameters, parametersPC);
            DictKullancs3Template.Add(TESZT.Id, TESZT);


            // Template 1 (NYOMKOVETO) has no log types and no measurement entries; only the
            // KARTYA_SZABVANY, KARTYA_SZAM and ADAT_HEX_STRING_250 spec entries remain.
            listLogTipus = new List<byte>();
            listEszkozNaploAdatMeres = new List<DBEszkozNaploAdat>();
            listEszkozNaploAdatSpec = new List<DBEszkozNaploAdat>
            {
                DBEszkozNaploAdat.KARTYA_SZABVANY,
                DBEszkozNaploAdat.KARTYA_SZAM,
                DBEszkozNaploAdat.ADAT_HEX_STRING_250
            };

            // Templates 1 to 4 set the same eleven MNG, LOG and GSENS entries. Nine of them have
            // equal values in all four; only LOG_STATUSZ_PERIOD_TIME and LOG_MERES_PERIOD_TIME
            // vary. The TEMPLATE and RIASZTAS strings are chosen per template.
            parameters = new Kullancs3Parameters();
            parameters[Kullancs3ParameterName.MNG_WAKE_PERIOD_TIME].Value = "120";
            parameters[Kullancs3ParameterName.MNG_ACTIVE_PERIOD_TIME].Value = "4";
            parameters[Kullancs3ParameterName.MNG_SLEEP_PERIOD_TIME].Value = "60";
            parameters[Kullancs3ParameterName.MNG_STANDBY_PERIOD_TIME].Value = "500";
            parameters[Kullancs3ParameterName.LOG_MAX_COUNT].Value = "10";
            parameters[Kullancs3ParameterName.LOG_CLOSE_PERIOD_TIME].Value = "240";
            parameters[Kullancs3ParameterName.LOG_STATUSZ_PERIOD_TIME].Value = "30";
            parameters[Kullancs3ParameterName.LOG_MERES_PERIOD_TIME].Value = "0";
            parameters[Kullancs3ParameterName.GSENS_TRESHOLD].Value = "18";
            parameters[Kullancs3ParameterName.GSENS_DEBOUNCE].Value = "1";
            parameters[Kullancs3ParameterName.GSENS_PERIOD].Value = "3";
            parameters[Kullancs3ParameterName.TEMPLATE].Value = "01AF2810000000400000000000000000";
            parameters[Kullancs3ParameterName.RIASZTAS].Value = "27010000260100002700270000000000";

            // In template 1's PC set, IS_TERULETFIGYELES is "0" and all four TERULETFIGYELES
            // coordinates are "0.0". Of the IS_..._RIASZTAS flags, only FENYERZEKELO, SZABOTAZS
            // and FELBORULT are "1". Templates 2 and 4 repeat this PC set exactly, apart from
            // K3_TEMPLATE.
            parametersPC = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);
            parametersPC[ParameterNamePC.IS_TERULETFIGYELES].Value = "0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = "0.0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = "0.0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = "0.0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = "0.0";
            parametersPC[ParameterNamePC.K3_TEMPLATE].Value = 1.ToString();
            parametersPC[ParameterNamePC.IS_MOZGAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_HIVAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_GOMB_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_GYUJTAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS].Value = "1";
            parametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS].Value = "1";
            parametersPC[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_FELBORULT_RIASZTAS].Value = "1";

            // The id passed here must equal the K3_TEMPLATE value set above, because no code
            // compares the two.
            NYOMKOVETO = new Kullancs3Template(1, "Nyomkövető", listLogTipus, listEszkozNaploAdatMeres, listEszkozNaploAdatSpec, parameters, parametersPC);
            DictKullancs3Template.Add(NYOMKOVETO.Id, NYOMKOVETO);


            // Template 2 (NYOMKOVETO_HOMERO_SZINTJEL) keeps only log type 0x81 and two of TESZT's
            // measurement entries, M_W1_HOMERSEKLET and M_SZINTJEL1.
            listLogTipus = new List<byte>
            {
                0x81
            };
            listEszkozNaploAdatMeres = new List<DBEszkozNaploAdat>
            {
                DBEszkozNaploAdat.M_W1_HOMERSEKLET,
                DBEszkozNaploAdat.M_SZINTJEL1
            };
            listEszkozNaploAdatSpec = new List<DBEszkozNaploAdat>
            {
                DBEszkozNaploAdat.KARTYA_SZABVANY,
                DBEszkozNaploAdat.KARTYA_SZAM,
                DBEszkozNaploAdat.ADAT_HEX_STRING_250
            };

            parameters = new Kullancs3Parameters();
            parameters[Kullancs3ParameterName.MNG_WAKE_PERIOD_TIME].Value = "120";
            parameters[Kullancs3ParameterName.MNG_ACTIVE_PERIOD_TIME].Value = "4";
            parameters[Kullancs3ParameterName.MNG_SLEEP_PERIOD_TIME].Value = "60";
            parameters[Kullancs3ParameterName.MNG_STANDBY_PERIOD_TIME].Value = "500";
            parameters[Kullancs3ParameterName.LOG_MAX_COUNT].Value = "10";
            parameters[Kullancs3ParameterName.LOG_CLOSE_PERIOD_TIME].Value = "240";
            parameters[Kullancs3ParameterName.LOG_STATUSZ_PERIOD_TIME].Value = "30";
            // Template 2 is the only one with a nonzero LOG_MERES_PERIOD_TIME ("60"); templates 1,
            // 3 and 4 set "0", and TESZT does not set it.
            parameters[Kullancs3ParameterName.LOG_MERES_PERIOD_TIME].Value = "60";
            parameters[Kullancs3ParameterName.GSENS_TRESHOLD].Value = "18";
            parameters[Kullancs3ParameterName.GSENS_DEBOUNCE].Value = "1";
            parameters[Kullancs3ParameterName.GSENS_PERIOD].Value = "3";
            parameters[Kullancs3ParameterName.TEMPLATE].Value = "0FFFB910000200400000000000000000";
            // Template 4 later uses this same RIASZTAS string.
            parameters[Kullancs3ParameterName.RIASZTAS].Value = "77010000760100003700370000000000";

            parametersPC = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);
            parametersPC[ParameterNamePC.IS_TERULETFIGYELES].Value = "0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = "0.0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = "0.0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = "0.0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = "0.0";
            parametersPC[ParameterNamePC.K3_TEMPLATE].Value = 2.ToString();
            parametersPC[ParameterNamePC.IS_MOZGAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_HIVAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_GOMB_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_GYUJTAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS].Value = "1";
            parametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS].Value = "1";
            parametersPC[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_FELBORULT_RIASZTAS].Value = "1";

            NYOMKOVETO_HOMERO_SZINTJEL = new Kullancs3Template(2, "Nyomkövető+Hőmérő+Szintjel", listLogTipus, listEszkozNaploAdatMeres, listEszkozNaploAdatSpec, parameters, parametersPC);
            DictKullancs3Template.Add(NYOMKOVETO_HOMERO_SZINTJEL.Id, NYOMKOVETO_HOMERO_SZINTJEL);

            // Template 3 (ROUTER) has empty log type and measurement lists, and
            // ADAT_HEX_STRING_250 is its only spec entry.
            listLogTipus = new List<byte>();
            listEszkozNaploAdatMeres = new List<DBEszkozNaploAdat>();
            listEszkozNaploAdatSpec = new List<DBEszkozNaploAdat>
            {
                DBEszkozNaploAdat.ADAT_HEX_STRING_250
            };

            parameters = new Kullancs3Parameters();
            parameters[Kullancs3ParameterName.MNG_WAKE_PERIOD_TIME].Value = "120";
            parameters[Kullancs3ParameterName.MNG_ACTIVE_PERIOD_TIME].Value = "4";
            parameters[Kullancs3ParameterName.MNG_SLEEP_PERIOD_TIME].Value = "60";
            parameters[Kullancs3ParameterName.MNG_STANDBY_PERIOD_TIME].Value = "500";
            parameters[Kullancs3ParameterName.LOG_MAX_COUNT].Value = "10";
            parameters[Kullancs3ParameterName.LOG_CLOSE_PERIOD_TIME].Value = "240";
            // ROUTER uses "600" for LOG_STATUSZ_PERIOD_TIME, where templates 1, 2 and 4 use "30".
            parameters[Kullancs3ParameterName.LOG_STATUSZ_PERIOD_TIME].Value = "600";
            parameters[Kullancs3ParameterName.LOG_MERES_PERIOD_TIME].Value = "0";
            parameters[Kullancs3ParameterName.GSENS_TRESHOLD].Value = "18";
            parameters[Kullancs3ParameterName.GSENS_DEBOUNCE].Value = "1";
            parameters[Kullancs3ParameterName.GSENS_PERIOD].Value = "3";
            parameters[Kullancs3ParameterName.TEMPLATE].Value = "07A7F908000000000000000000000000";
            parameters[Kullancs3ParameterName.RIASZTAS].Value = "77000000770000007700770000000000";

            // ROUTER's PC set does not touch IS_TERULETFIGYELES or the four coordinates, so those
            // keep whatever a fresh ParametersPC holds. SZABOTAZS is its only IS_..._RIASZTAS flag
            // set to "1".
            parametersPC = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);
            parametersPC[ParameterNamePC.K3_TEMPLATE].Value = 3.ToString();
            parametersPC[ParameterNamePC.IS_MOZGAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_HIVAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_GOMB_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_GYUJTAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS].Value = "1";
            parametersPC[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_FELBORULT_RIASZTAS].Value = "0";

            ROUTER = new Kullancs3Template(3, "Router", listLogTipus, listEszkozNaploAdatMeres, listEszkozNaploAdatSpec, parameters, parametersPC);
            DictKullancs3Template.Add(ROUTER.Id, ROUTER);


            // Template 4 (NYOMKOVETO_RFID) gets new lists with the same contents as template 1.
            // Its MNG, LOG, GSENS and PC values also match template 1; only the TEMPLATE and
            // RIASZTAS strings differ.
            listLogTipus = new List<byte>();
            listEszkozNaploAdatMeres = new List<DBEszkozNaploAdat>();
            listEszkozNaploAdatSpec = new List<DBEszkozNaploAdat>
            {
                DBEszkozNaploAdat.KARTYA_SZABVANY,
                DBEszkozNaploAdat.KARTYA_SZAM,
                DBEszkozNaploAdat.ADAT_HEX_STRING_250
            };

            parameters = new Kullancs3Parameters();
            parameters[Kullancs3ParameterName.MNG_WAKE_PERIOD_TIME].Value = "120";
            parameters[Kullancs3ParameterName.MNG_ACTIVE_PERIOD_TIME].Value = "4";
            parameters[Kullancs3ParameterName.MNG_SLEEP_PERIOD_TIME].Value = "60";
            parameters[Kullancs3ParameterName.MNG_STANDBY_PERIOD_TIME].Value = "500";
            parameters[Kullancs3ParameterName.LOG_MAX_COUNT].Value = "10";
            parameters[Kullancs3ParameterName.LOG_CLOSE_PERIOD_TIME].Value = "240";
            parameters[Kullancs3ParameterName.LOG_STATUSZ_PERIOD_TIME].Value = "30";
            parameters[Kullancs3ParameterName.LOG_MERES_PERIOD_TIME].Value = "0";
            parameters[Kullancs3ParameterName.GSENS_TRESHOLD].Value = "18";
            parameters[Kullancs3ParameterName.GSENS_DEBOUNCE].Value = "1";
            parameters[Kullancs3ParameterName.GSENS_PERIOD].Value = "3";
            parameters[Kullancs3ParameterName.TEMPLATE].Value = "07AFB990000000400000000000000000";
            parameters[Kullancs3ParameterName.RIASZTAS].Value = "77010000760100003700370000000000";

            parametersPC = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);
            parametersPC[ParameterNamePC.IS_TERULETFIGYELES].Value = "0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = "0.0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = "0.0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = "0.0";
            parametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = "0.0";
            parametersPC[ParameterNamePC.K3_TEMPLATE].Value = 4.ToString();
            parametersPC[ParameterNamePC.IS_MOZGAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_HIVAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_GOMB_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_GYUJTAS_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS].Value = "1";
            parametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS].Value = "1";
            parametersPC[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS].Value = "0";
            parametersPC[ParameterNamePC.IS_FELBORULT_RIASZTAS].Value = "1";

            NYOMKOVETO_RFID = new Kullancs3Template(4, "Nyomkövető+RFID", listLogTipus, listEszkozNaploAdatMeres, listEszkozNaploAdatSpec, parameters, parametersPC);
            DictKullancs3Template.Add(NYOMKOVETO_RFID.Id, NYOMKOVETO_RFID);
        }

        /// <summary>
        /// Stores the list and parameter references as given, without copying. Id and Nev go
        /// through their setters; for TESZT, the Id setter returns early because 0 already equals
        /// the default, which gives the same result.
        /// </summary>
        private Kullancs3Template(uint tipus, string nev, List<byte> listLogTipus, List<DBEszkozNaploAdat> listEszkozNaploAdatMeres, List<DBEszkozNaploAdat> listEszkozNaploAdatSpec, Kullancs3Parameters parameters, ParametersPC parametersPC)
        {
            Id = tipus;
            Nev = nev;

            _listLogTipus = listLogTipus;
            _listEszkozNaploAdatMeres = listEszkozNaploAdatMeres;
            _listEszkozNaploAdatSpec = listEszkozNaploAdatSpec;

            _parameters = parameters;
            _parametersPC = parametersPC;
        }

        /// <summary>
        /// Returns a new list on each call, so callers can change it without touching the
        /// catalogue. The order is the dictionary's enumeration order, not a sort by Id.
        /// </summary>
        public static List<Kullancs3Template> GetKullancs3TemplateLista()
        {
            return DictKullancs3Template.Values.ToList();
        }

        /// <summary>
        /// Collects each Nev in the same enumeration order as GetKullancs3TemplateLista. Index i in
        /// both lists therefore refers to the same template, as long as the dictionary is not
        /// changed between the two calls.
        /// </summary>
        public static List<string> GetKullancs3TemplateNevLista()
        {
            List<string> listKullancs3TemplateNev = new List<string>();
            foreach (Kullancs3Template k3a in DictKullancs3Template.Values)
            {
                listKullancs3TemplateNev.Add(k3a.Nev);
            }
            return listKullancs3TemplateNev;
        }

        /// <summary>
        /// The setter is public. Changing Id after registration does not move the entry in
        /// DictKullancs3Template, which stays under the old key, and it does not update
        /// K3_TEMPLATE.
        /// </summary>
        public uint Id
        {
            get { return _id; }
            set
            {
                if (value == _id) return;
                _id = value;
            }
        }

        /// <summary>
        /// The display name returned by GetKullancs3TemplateNevLista. The setter compares with
        /// string value equality and only writes when the value differs.
        /// </summary>
        public string Nev
        {
            get { return _nev; }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                }
            }
        }

        /// <summary>
        /// AsReadOnly wraps the stored list without copying. Callers cannot add or remove entries
        /// but see the same contents the template holds, and each get creates a new wrapper.
        /// </summary>
        public IList<byte> ListLogTipus
        {
            get
            {
                return _listLogTipus.AsReadOnly();
            }
        }

        /// <summary>
        /// Same wrapping as ListLogTipus, over the spec entries passed to the constructor.
        /// </summary>
        public IList<DBEszkozNaploAdat> ListEszkozNaploAdatSpec
        {
            get
            {
                return _listEszkozNaploAdatSpec.AsReadOnly();
            }
        }

        /// <summary>
        /// Same wrapping over the measurement entries; this is empty for templates 1, 3 and 4.
        /// </summary>
        public IList<DBEszkozNaploAdat> ListEszkozNaploAdatMeres
        {
            get
            {
                return _listEszkozNaploAdatMeres.AsReadOnly();
            }
        }

        /// <summary>
        /// Unlike the list properties, the parameter objects get no read-only wrapper, so the
        /// template does not guard them against changes made by callers.
        /// </summary>
        public Kullancs3Parameters Parameters
        {
            get
            {
                return _parameters;
            }
        }

        /// <summary>
        /// Returned the same way as Parameters. Its K3_TEMPLATE entry holds the template's id as a
        /// string.
        /// </summary>
        public ParametersPC ParametersPC
        {
            get
            {
                return _parametersPC;
            }
        }
    }
}
