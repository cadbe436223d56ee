/*
 * Builds a fixed registry of five Kullancs3Template instances, with Ids 0 to 4, in the static
 * constructor. Each instance is stored both in its own public static readonly field and in
 * DictKullancs3Template under its Id. Each template bundles a list of log type bytes, two lists of
 * DBEszkozNaploAdat entries, a Kullancs3Parameters set and a ParametersPC set whose K3_TEMPLATE
 * value repeats the template's Id as text. The constructor is private, so only code in this class
 * can create templates, and here that is the static constructor. Callers look a template up by Id
 * in the dictionary, or take all templates or all names through the two static list methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.Kullancs3
{
    /// <summary>
    /// Once built, a template exposes its Id and name through properties, its three lists as
    /// read-only wrappers, and its two parameter sets as the stored instances.
    /// </summary>
    public class Kullancs3Template
    {
        /// <summary>
        /// Each of these is set once in the static constructor and is also placed in
        /// DictKullancs3Template under the same Id, so the field and a dictionary lookup return the
        /// same object.
        /// </summary>
        public static readonly Kullancs3Template TESZT;
        public static readonly Kullancs3Template NYOMKOVETO;
        public static readonly Kullancs3Template NYOMKOVETO_HOMERO_SZINTJEL;
        public static readonly Kullancs3Template ROUTER;
        public static readonly Kullancs3Template NYOMKOVETO_RFID;

        /// <summary>
        /// Keyed by template Id. Its initializer runs before the static constructor body, and that
        /// body needs the dictionary to exist when it calls Add. Add throws on a repeated key, so a
        /// new template that reuses an Id would make the static constructor throw and leave the
        /// whole type unusable.
        /// </summary>
        public static readonly Dictionary<uint, Kullancs3Template> DictKullancs3Template = new Dictionary<uint, Kullancs3Template>();

        private uint _id;
        private string _nev;

        /// <summary>
        /// Log type bytes. The five templates built here always pass a list, possibly empty, and
        /// never null.
        /// </summary>
        private readonly List<byte> _listLogTipus;
        /// <summary>
        /// The spec and measurement lists have the same element type, so the compiler cannot tell
        /// them apart when they are passed around.
        /// </summary>
        private readonly List<DBEszkozNaploAdat> _listEszkozNaploAdatSpec;
        private readonly List<DBEszkozNaploAdat> _listEszkozNaploAdatMeres;

        /// <summary>
        /// Parameters hands out this instance itself, not a copy.
        /// </summary>
        private Kullancs3Parameters _parameters;
        private ParametersPC _parametersPC;

        static Kullancs3Template()
        {           
            // TESZT lists two log types and the largest measurement set of the five templates. Its
            // device parameters set only TEMPLATE and RIASZTAS, so every other Kullancs3Parameters
            // entry keeps whatever value a new Kullancs3Parameters holds.
            List<byte> listLogTipusTESZT = new List<byte>() { (byte)128, (byte)129 };
            List<DBEszkozNaploAdat> listEszkozNaploMeresTESZT = new List<DBEszkozNaploAdat>() 
                    {
                        DBEszkozNaploAdat.M_MOZGAS_INTENZITAS, DBEszkozNaploAdat.M_W1_HOMERSEKLET, DBEszkozNaploAdat.M_AT30_HOMERSEKLET, DBEszkozNaploAdat.M_SZINTJEL1,
                        DBEszkozNaploAdat.M_ANALOG_MULTI_IN0, DBEszkozNaploAdat.M_ANALOG_MULTI_IN1, DBEszkozNaploAdat.M_ANALOG_FENY,
                        DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN0, DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN1, DBEszkozNaploAdat.M_MULTI_IN
                    };
            List<DBEszkozNaploAdat> listEszkozNaploSpecTESZT = new List<DBEszkozNaploAdat>() 
                    { DBEszkozNaploAdat.KARTYA_SZABVANY, DBEszkozNaploAdat.KARTYA_SZAM, DBEszkozNaploAdat.ADAT_HEX_STRING_250  };
            Kullancs3Parameters kullancs3ParamsTESZT = new Kullancs3Parameters();
            // TEMPLATE and RIASZTAS get a 32-character string of hex digits in every template, and
            // the strings are stored as given, with no check in this class.
            kullancs3ParamsTESZT[Kullancs3ParameterName.TEMPLATE].Value = "0FFFFFB1000300302000000000000000";
            kullancs3ParamsTESZT[Kullancs3ParameterName.RIASZTAS].Value = "FFFF0000FFFF0000FFFFFF0000000000";

            ParametersPC parametersPCTESZT = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);
            // K3_TEMPLATE repeats the template Id as text: (uint)0 gives "0". Each later block
            // does the same with its own Id, and the two values must stay equal when a template is
            // added or renumbered.
            parametersPCTESZT[ParameterNamePC.K3_TEMPLATE].Value = ((uint)0).ToString();

            // The arguments go in constructor order: the measurement list comes before the spec
            // list. Because both lists have the same type, swapping them would compile and
            // silently cross them.
            TESZT = new Kullancs3Template((uint)0,
                    "Teszt",
                    listLogTipusTESZT,
                    listEszkozNaploMeresTESZT,
                    listEszkozNaploSpecTESZT,
                    kullancs3ParamsTESZT,
                    parametersPCTESZT
                );

            // Each template is registered straight after it is built, keyed by the Id just given
            // to the constructor.
            DictKullancs3Template.Add(TESZT.Id, TESZT);



            // NYOMKOVETO has no log types and no measurement entries, so its ListLogTipus and
            // ListEszkozNaploAdatMeres come back as empty read-only lists, not null.
            List<byte> listLogTipusNYKO = new List<byte>();
            List<DBEszkozNaploAdat> listEszkozNaploMeresNYKO = new List<DBEszkozNaploAdat>();
            List<DBEszkozNaploAdat> listEszkozNaploSpecNYKO = new List<DBEszkozNaploAdat>()
                    { DBEszkozNaploAdat.KARTYA_SZABVANY, DBEszkozNaploAdat.KARTYA_SZAM, DBEszkozNaploAdat.ADAT_HEX_STRING_250  };
            Kullancs3Parameters kullancs3ParamsNYKO = new Kullancs3Parameters();
            // The MNG, LOG and GSENS values here are the same in NYOMKOVETO,
            // NYOMKOVETO_HOMERO_SZINTJEL, ROUTER and NYOMKOVETO_RFID, with two exceptions:
            // LOG_STATUSZ_PERIOD_TIME is 600 for ROUTER and 30 elsewhere, and
            // LOG_MERES_PERIOD_TIME is 60 for NYOMKOVETO_HOMERO_SZINTJEL and 0 elsewhere.
            kullancs3ParamsNYKO[Kullancs3ParameterName.MNG_WAKE_PERIOD_TIME].Value = "120";
            kullancs3ParamsNYKO[Kullancs3ParameterName.MNG_ACTIVE_PERIOD_TIME].Value = "4";
            kullancs3ParamsNYKO[Kullancs3ParameterName.MNG_SLEEP_PERIOD_TIME].Value = "60";
            kullancs3ParamsNYKO[Kullancs3ParameterName.MNG_STANDBY_PERIOD_TIME].Value = "500";

            kullancs3ParamsNYKO[Kullancs3ParameterName.LOG_MAX_COUNT].Value = "10";
            kullancs3ParamsNYKO[Kullancs3ParameterName.LOG_CLOSE_PERIOD_TIME].Value = "240";
            kullancs3ParamsNYKO[Kullancs3ParameterName.LOG_STATUSZ_PERIOD_TIME].Value = "30";
            // This is 0 here. NYOMKOVETO_HOMERO_SZINTJEL, the only one of these four with
            // measurement entries, uses 60.
            kullancs3ParamsNYKO[Kullancs3ParameterName.LOG_MERES_PERIOD_TIME].Value = "0";

            kullancs3ParamsNYKO[Kullancs3ParameterName.GSENS_TRESHOLD].Value = "18";
            kullancs3ParamsNYKO[Kullancs3ParameterName.GSENS_DEBOUNCE].Value = "1";
            kullancs3ParamsNYKO[Kullancs3ParameterName.GSENS_PERIOD].Value = "3";

            kullancs3ParamsNYKO[Kullancs3ParameterName.TEMPLATE].Value = "01AF2810000000400000000000000000";
            kullancs3ParamsNYKO[Kullancs3ParameterName.RIASZTAS].Value = "27010000260100002700270000000000";

            ParametersPC parametersPCNYKO = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);            
            // The five TERULETFIGYELES entries are set here, in NYOMKOVETO_HOMERO_SZINTJEL and in
            // NYOMKOVETO_RFID. TESZT and ROUTER leave them at what a new ParametersPC holds.
            parametersPCNYKO[ParameterNamePC.IS_TERULETFIGYELES].Value = "0";
            parametersPCNYKO[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = "0.0";
            parametersPCNYKO[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = "0.0";
            parametersPCNYKO[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = "0.0";
            parametersPCNYKO[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = "0.0";
            // The Id as text, "1", matching the first constructor argument below.
            parametersPCNYKO[ParameterNamePC.K3_TEMPLATE].Value = ((uint)1).ToString();
            // Among these alarm flags only IS_FENYERZEKELO_RIASZTAS, IS_SZABOTAZS_RIASZTAS and
            // IS_FELBORULT_RIASZTAS are "1". NYOMKOVETO_HOMERO_SZINTJEL and NYOMKOVETO_RFID use
            // the same pattern, while ROUTER keeps only IS_SZABOTAZS_RIASZTAS at "1".
            parametersPCNYKO[ParameterNamePC.IS_MOZGAS_RIASZTAS].Value = "0";
            parametersPCNYKO[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS].Value = "0";
            parametersPCNYKO[ParameterNamePC.IS_HIVAS_RIASZTAS].Value = "0";
            parametersPCNYKO[ParameterNamePC.IS_GOMB_RIASZTAS].Value = "0";
            parametersPCNYKO[ParameterNamePC.IS_GYUJTAS_RIASZTAS].Value = "0";
            parametersPCNYKO[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS].Value = "1";
            parametersPCNYKO[ParameterNamePC.IS_SZABOTAZS_RIASZTAS].Value = "1";
            parametersPCNYKO[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS].Value = "0";
            parametersPCNYKO[ParameterNamePC.IS_FELBORULT_RIASZTAS].Value = "1";

            NYOMKOVETO = new Kullancs3Template(
                (uint)1,
                "Nyomkövető",
                listLogTipusNYKO,
                listEszkozNaploMeresNYKO,
                listEszkozNaploSpecNYKO,
                kullancs3ParamsNYKO,
                parametersPCNYKO
            );

            DictKullancs3Template.Add(NYOMKOVETO.Id, NYOMKOVETO);
            


            // This template has a single log type, 129, which TESZT also lists. Its two
            // measurement entries are also both in the TESZT list.
            List<byte> listLogTipusNYKOHOSZ = new List<byte>() { (byte)129 };
            List<DBEszkozNaploAdat> listEszkozNaploMeresNYKOHOSZ = new List<DBEszkozNaploAdat>()
                    { DBEszkozNaploAdat.M_W1_HOMERSEKLET, DBEszkozNaploAdat.M_SZINTJEL1 };
            List<DBEszkozNaploAdat> listEszkozNaploSpecNYKOHOSZ = new List<DBEszkozNaploAdat>()
                    { DBEszkozNaploAdat.KARTYA_SZABVANY, DBEszkozNaploAdat.KARTYA_SZAM, DBEszkozNaploAdat.ADAT_HEX_STRING_250  };
            Kullancs3Parameters kullancs3ParamsNYKOHOSZ = new Kullancs3Parameters();
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.MNG_WAKE_PERIOD_TIME].Value = "120";
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.MNG_ACTIVE_PERIOD_TIME].Value = "4";
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.MNG_SLEEP_PERIOD_TIME].Value = "60";
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.MNG_STANDBY_PERIOD_TIME].Value = "500";

            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.LOG_MAX_COUNT].Value = "10";
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.LOG_CLOSE_PERIOD_TIME].Value = "240";
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.LOG_STATUSZ_PERIOD_TIME].Value = "30";
            // This is the only template of the four built with these period values that gives
            // LOG_MERES_PERIOD_TIME a non-zero value.
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.LOG_MERES_PERIOD_TIME].Value = "60";

            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.GSENS_TRESHOLD].Value = "18";
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.GSENS_DEBOUNCE].Value = "1";
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.GSENS_PERIOD].Value = "3";

            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.TEMPLATE].Value = "0FFFB910000200400000000000000000";
            kullancs3ParamsNYKOHOSZ[Kullancs3ParameterName.RIASZTAS].Value = "77010000760100003700370000000000";

            ParametersPC parametersPCNYKOHOSZ = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);
            parametersPCNYKOHOSZ[ParameterNamePC.IS_TERULETFIGYELES].Value = "0";
            parametersPCNYKOHOSZ[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = "0.0";
            parametersPCNYKOHOSZ[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = "0.0";
            parametersPCNYKOHOSZ[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = "0.0";
            parametersPCNYKOHOSZ[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = "0.0";
            // The Id as text, "2", matching the first constructor argument below.
            parametersPCNYKOHOSZ[ParameterNamePC.K3_TEMPLATE].Value = ((uint)2).ToString();
            parametersPCNYKOHOSZ[ParameterNamePC.IS_MOZGAS_RIASZTAS].Value = "0";
            parametersPCNYKOHOSZ[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS].Value = "0";
            parametersPCNYKOHOSZ[ParameterNamePC.IS_HIVAS_RIASZTAS].Value = "0";
            parametersPCNYKOHOSZ[ParameterNamePC.IS_GOMB_RIASZTAS].Value = "0";
            parametersPCNYKOHOSZ[ParameterNamePC.IS_GYUJTAS_RIASZTAS].Value = "0";
            parametersPCNYKOHOSZ[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS].Value = "1";
            parametersPCNYKOHOSZ[ParameterNamePC.IS_SZABOTAZS_RIASZTAS].Value = "1";
            parametersPCNYKOHOSZ[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS].Value = "0";
            parametersPCNYKOHOSZ[ParameterNamePC.IS_FELBORULT_RIASZTAS].Value = "1";

            NYOMKOVETO_HOMERO_SZINTJEL = new Kullancs3Template(
                (uint)2,
                "Nyomkövető+Hőmérő+Szintjel",
                listLogTipusNYKOHOSZ,
                listEszkozNaploMeresNYKOHOSZ,
                listEszkozNaploSpecNYKOHOSZ,
                kullancs3ParamsNYKOHOSZ,
                parametersPCNYKOHOSZ
            );

            DictKullancs3Template.Add(NYOMKOVETO_HOMERO_SZINTJEL.Id, NYOMKOVETO_HOMERO_SZINTJEL);



            // ROUTER's spec list holds only ADAT_HEX_STRING_250. The other four templates also
            // list KARTYA_SZABVANY and KARTYA_SZAM.
            List<byte> listLogTipusROUTER = new List<byte>();
            List<DBEszkozNaploAdat> listEszkozNaploMeresROUTER = new List<DBEszkozNaploAdat>();
            List<DBEszkozNaploAdat> listEszkozNaploSpecROUTER = new List<DBEszkozNaploAdat>() { DBEszkozNaploAdat.ADAT_HEX_STRING_250 };
            Kullancs3Parameters kullancs3ParamsROUTER = new Kullancs3Parameters();
            kullancs3ParamsROUTER[Kullancs3ParameterName.MNG_WAKE_PERIOD_TIME].Value = "120";
            kullancs3ParamsROUTER[Kullancs3ParameterName.MNG_ACTIVE_PERIOD_TIME].Value = "4";
            kullancs3ParamsROUTER[Kullancs3ParameterName.MNG_SLEEP_PERIOD_TIME].Value = "60";
            kullancs3ParamsROUTER[Kullancs3ParameterName.MNG_STANDBY_PERIOD_TIME].Value = "500";

            kullancs3ParamsROUTER[Kullancs3ParameterName.LOG_MAX_COUNT].Value = "10";
            kullancs3ParamsROUTER[Kullancs3ParameterName.LOG_CLOSE_PERIOD_TIME].Value = "240";
            // 600 here, against 30 in the other templates that set this value.
            kullancs3ParamsROUTER[Kullancs3ParameterName.LOG_STATUSZ_PERIOD_TIME].Value = "600";
            kullancs3ParamsROUTER[Kullancs3ParameterName.LOG_MERES_PERIOD_TIME].Value = "0";

            kullancs3ParamsROUTER[Kullancs3ParameterName.GSENS_TRESHOLD].Value = "18";
            kullancs3ParamsROUTER[Kullancs3ParameterName.GSENS_DEBOUNCE].Value = "1";
            kullancs3ParamsROUTER[Kullancs3ParameterName.GSENS_PERIOD].Value = "3";

            kullancs3ParamsROUTER[Kullancs3ParameterName.TEMPLATE].Value = "07A7F908000000000000000000000000";
            kullancs3ParamsROUTER[Kullancs3ParameterName.RIASZTAS].Value = "77000000770000007700770000000000";

            // ROUTER sets K3_TEMPLATE and the alarm flags but none of the TERULETFIGYELES entries.
            ParametersPC parametersPCROUTER = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);
            parametersPCROUTER[ParameterNamePC.K3_TEMPLATE].Value = ((uint)3).ToString();
            parametersPCROUTER[ParameterNamePC.IS_MOZGAS_RIASZTAS].Value = "0";
            parametersPCROUTER[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS].Value = "0";
            parametersPCROUTER[ParameterNamePC.IS_HIVAS_RIASZTAS].Value = "0";
            parametersPCROUTER[ParameterNamePC.IS_GOMB_RIASZTAS].Value = "0";
            parametersPCROUTER[ParameterNamePC.IS_GYUJTAS_RIASZTAS].Value = "0";
            parametersPCROUTER[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS].Value = "0";
            parametersPCROUTER[ParameterNamePC.IS_SZABOTAZS_RIASZTAS].Value = "1";
            parametersPCROUTER[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS].Value = "0";
            parametersPCROUTER[ParameterNamePC.IS_FELBORULT_RIASZTAS].Value = "0";

            ROUTER = new Kullancs3Template(
                (uint)3,
                "Router",
                listLogTipusROUTER,
                listEszkozNaploMeresROUTER,
                listEszkozNaploSpecROUTER,
                kullancs3ParamsROUTER,
                parametersPCROUTER
            );

            DictKullancs3Template.Add(ROUTER.Id, ROUTER);



            // Apart from Id and name, NYOMKOVETO_RFID differs from NYOMKOVETO only in the TEMPLATE
            // and RIASZTAS strings. Its lists, periods and ParametersPC values are the same, and
            // its RIASZTAS string equals that of NYOMKOVETO_HOMERO_SZINTJEL.
            List<byte> listLogTipusNYKORFID = new List<byte>();
            List<DBEszkozNaploAdat> listEszkozNaploMeresNYKORFID = new List<DBEszkozNaploAdat>();
            List<DBEszkozNaploAdat> listEszkozNaploSpecNYKORFID = new List<DBEszkozNaploAdat>()
                    { DBEszkozNaploAdat.KARTYA_SZABVANY, DBEszkozNaploAdat.KARTYA_SZAM, DBEszkozNaploAdat.ADAT_HEX_STRING_250  };
            Kullancs3Parameters kullancs3ParamsNYKORFID = new Kullancs3Parameters();
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.MNG_WAKE_PERIOD_TIME].Value = "120";
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.MNG_ACTIVE_PERIOD_TIME].Value = "4";
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.MNG_SLEEP_PERIOD_TIME].Value = "60";
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.MNG_STANDBY_PERIOD_TIME].Value = "500";

            kullancs3ParamsNYKORFID[Kullancs3ParameterName.LOG_MAX_COUNT].Value = "10";
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.LOG_CLOSE_PERIOD_TIME].Value = "240";
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.LOG_STATUSZ_PERIOD_TIME].Value = "30";
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.LOG_MERES_PERIOD_TIME].Value = "0";

            kullancs3ParamsNYKORFID[Kullancs3ParameterName.GSENS_TRESHOLD].Value = "18";
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.GSENS_DEBOUNCE].Value = "1";
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.GSENS_PERIOD].Value = "3";

            kullancs3ParamsNYKORFID[Kullancs3ParameterName.TEMPLATE].Value = "07AFB990000000400000000000000000";
            kullancs3ParamsNYKORFID[Kullancs3ParameterName.RIASZTAS].Value = "77010000760100003700370000000000";

            ParametersPC parametersPCNYKORFID = new ParametersPC(DBEszkozTipus.KULLANCS3.Id);
            parametersPCNYKORFID[ParameterNamePC.IS_TERULETFIGYELES].Value = "0";
            parametersPCNYKORFID[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = "0.0";
            parametersPCNYKORFID[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = "0.0";
            parametersPCNYKORFID[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = "0.0";
            parametersPCNYKORFID[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = "0.0";
            // The Id as text, "4", matching the first constructor argument below.
            parametersPCNYKORFID[ParameterNamePC.K3_TEMPLATE].Value = ((uint)4).ToString();
            parametersPCNYKORFID[ParameterNamePC.IS_MOZGAS_RIASZTAS].Value = "0";
            parametersPCNYKORFID[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS].Value = "0";
            parametersPCNYKORFID[ParameterNamePC.IS_HIVAS_RIASZTAS].Value = "0";
            parametersPCNYKORFID[ParameterNamePC.IS_GOMB_RIASZTAS].Value = "0";
            parametersPCNYKORFID[ParameterNamePC.IS_GYUJTAS_RIASZTAS].Value = "0";
            parametersPCNYKORFID[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS].Value = "1";
            parametersPCNYKORFID[ParameterNamePC.IS_SZABOTAZS_RIASZTAS].Value = "1";
            parametersPCNYKORFID[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS].Value = "0";
            parametersPCNYKORFID[ParameterNamePC.IS_FELBORULT_RIASZTAS].Value = "1";

            NYOMKOVETO_RFID = new Kullancs3Template(
                (uint)4,
                "Nyomkövető+RFID",
                listLogTipusNYKORFID,
                listEszkozNaploMeresNYKORFID,
                listEszkozNaploSpecNYKORFID,
                kullancs3ParamsNYKORFID,
                parametersPCNYKORFID
            );

            // This is the last registration, so after the static constructor the dictionary holds
            // Ids 0, 1, 2, 3 and 4.
            DictKullancs3Template.Add(NYOMKOVETO_RFID.Id, NYOMKOVETO_RFID);
        }

        /// <summary>
        /// The lists and parameter sets are stored by reference, not copied, so the read-only
        /// wrappers handed out later always show the very lists built in the static constructor.
        /// The measurement list is the fourth parameter and the spec list the fifth.
        /// </summary>
        private Kullancs3Template(uint tipus,
                string nev,
                List<byte> listLogTipus,
                List<DBEszkozNaploAdat> listEszkozNaploAdatMeres,
                List<DBEszkozNaploAdat> listEszkozNaploAdatSpec,
                Kullancs3Parameters parameters,
                ParametersPC parametersPC)
        {
            // The Id and name are assigned through their properties, starting from 0 and null, so
            // both setters store the new value.
            Id = tipus;
            Nev = nev;
            _listLogTipus = listLogTipus;
            _listEszkozNaploAdatMeres = listEszkozNaploAdatMeres;
            _listEszkozNaploAdatSpec = listEszkozNaploAdatSpec;
            _parameters = parameters;
            _parametersPC = parametersPC;
        }

        public static List<Kullancs3Template> GetKullancs3TemplateLista()
        {
            // Returns a new list on each call, so callers may add or remove items without touching
            // the dictionary. The templates in it are the same shared instances.
            return DictKullancs3Template.Values.ToList<Kullancs3Template>();
        }

        /// <summary>
        /// Collects the Nev of each template in the order the dictionary enumerates its values,
        /// which is the same enumeration GetKullancs3TemplateLista copies.
        /// </summary>
        public static List<string> GetKullancs3TemplateNevLista()
        {
            List<string> tmp = new List<string>();
            
            foreach (Kullancs3Template kt in DictKullancs3Template.Values)
            {
                tmp.Add(kt.Nev);
            }
                                
            return tmp;
        }

        #region Properties
        /// <summary>
        /// The setter is public, but the dictionary key is fixed when Add runs. Changing Id
        /// afterwards leaves the template under its old key in DictKullancs3Template.
        /// </summary>
        public uint Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Assigning the current value returns early and changes nothing.
                if (value == _id)
                    return;
                _id = value;
            }
        }

        public String Nev
        {
            get
            {
                return _nev;
            }
            set
            {
                // The value is written only when it differs, so a repeated assignment changes
                // nothing.
                if (_nev != value)
                {
                    _nev = value;
                }
            }
        }

        /// <summary>
        /// AsReadOnly wraps the stored list without copying it. Writes through the returned IList
        /// throw NotSupportedException, while reads see the list's current content.
        /// </summary>
        public IList<byte> ListLogTipus
        {
            get { return _listLogTipus.AsReadOnly(); }
        }

        public IList<DBEszkozNaploAdat> ListEszkozNaploAdatSpec
        {
            get { return _listEszkozNaploAdatSpec.AsReadOnly(); }
        }

        public IList<DBEszkozNaploAdat> ListEszkozNaploAdatMeres
        {
            get { return _listEszkozNaploAdatMeres.AsReadOnly(); }
        }

        /// <summary>
        /// Unlike the list properties, this returns the stored Kullancs3Parameters instance itself,
        /// not a read-only view or a copy.
        /// </summary>
        public Kullancs3Parameters Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Returns the stored ParametersPC instance itself, not a read-only view or a copy.
        /// </summary>
        public ParametersPC ParametersPC
        {
            get { return _parametersPC; }
        }
        
        #endregion Properties
    }
}
