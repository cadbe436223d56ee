/*
 * Serves two jobs for DM: reading the GSM relay developer log of one device, and bringing the
 * database schema up to date. Each SQL text built here is run through _DBPort.ReadDataTable, and
 * progress goes to _DatabaseLogger under the NAME label. The log query runs two Firebird SELECTs
 * with the same date and type filter, one on the device's standard table and one on its special
 * table, then turns each row into a record and sorts the merged list. UpdateDatabase first calls
 * AdatbazisVerzioTablaEllenorzes, reads the stored version numbers once, runs each listed step
 * whose number is absent, and ends with checks that run every time. All three public methods log
 * any exception and rethrow it as DBException.
 */
using System;
using TalsaTix.Log;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.Devices;
using TalsaTix.Devices.GsmAtjelzo;

namespace TalsaTix.DatabaseManager {

    public partial class DM : IDataProvider, ILog2 {

        #region Constants and fields

        public const int STRING_32 = 32;
        public const int STRING_250 = 250;
        public const int STRING_1000 = 1000;
        /// <summary>
        /// Source label written with every log entry from this class.
        /// </summary>
        public const string NAME = "Adatbazis";
        /// <summary>
        /// Row cap applied separately to each log query, not to the merged result.
        /// </summary>
        private const int SELECT_MAX_COUNT = 100000;

        /// <summary>
        /// Receives the debug messages of these methods; AddLog takes the NAME label, a LogLevel
        /// and a format string with its arguments, as in the eszközId message below.
        /// </summary>
        private ILogger _DatabaseLogger;
        /// <summary>
        /// The log query and the version-table lookup in this file read their rows through
        /// ReadDataTable, which returns the whole result as a DataTable.
        /// </summary>
        private DBPort _DBPort;
        private string _DataSource;
        private string _Database;
        private string _Port;

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the GSM relay developer log of one device for the given date range and log
        /// types. Rows from its standard and special log tables are merged into one list. When both
        /// tables yield nothing, the result is an empty list, not null.
        /// </summary>
        public System.Collections.Generic.List<ANaploRekord> EszkozKimutatasGsmAtjelzoFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, System.Collections.Generic.List<int> listLogTipus) {
            // Everything from building the SQL to sorting runs inside this try, so a failed read,
            // a row a record constructor cannot handle, or a null listLogTipus all end in the
            // catch below.
            try {
                // GSM_ATJELZO's Id is the key into DBEszkozTipus.DictTipus for both column lists,
                // so the standard and special SELECTs always use the same device type entry.
                var type = DBEszkozTipus.GSM_ATJELZO;
                // Start of the elapsed time written at the end; the span covers both queries,
                // building the records and the sort.
                var startTime = Environment.TickCount;
                // Holds records of two concrete types under the common base ANaploRekord, so
                // standard and special rows can share one list and one sort.
                var retVal = new System.Collections.Generic.List<ANaploRekord>();
                // Logged before any SQL runs, so a query that fails still leaves the device id in
                // the debug log.
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "Eszköz GsmAtjelző fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // Stays empty when no log types are given; the empty string then fills the {2}
                // slot of both FROM clauses and adds nothing to either WHERE.
                var whereFilter = "";

                // An empty type list adds no type condition, so every log type in the date range
                // is returned. A null list throws here, and the exception leaves this method as
                // DBException. The same filter text is reused for both the standard and the
                // special query.
                if (listLogTipus.Count > 0) {
                    // The condition on t1.log_tipus comes from _createEntityListWhereClause with
                    // the list as given; the AND is added here because the date clause always
                    // comes before it in the WHERE.
                    whereFilter = string.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                // Firebird applies FIRST after ORDER BY, so each query keeps the earliest
                // SELECT_MAX_COUNT rows by datum_ido. With both tables at the cap, the merged list
                // holds 200000 records, and later rows of the range are left out.
                var sb = new System.Text.StringBuilder();
                // std adatok selectje
                sb.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));

                // The fixed columns id, datum_ido and log_tipus come first, then one column for
                // each entry of ListNaploAdat in the dictionary's enumeration order.
                // DBNaploRekordGSMAtjelzo is built from each row of this result.
                foreach (var naplo in DBEszkozTipus.DictTipus[type.Id].ListNaploAdat.Values)
                {
                    // Each column gets its own leading comma, so the list stays valid however many
                    // entries there are. With two entries a and b, the select part ends
                    // "t1.log_tipus  , a  , b "; with none, only the three fixed columns remain.
                    sb.Append(string.Format(" , {0} ", naplo.OszlopNev));
                }
                // WHERE is always written, so the date clause must never be empty; the type filter
                // follows it with its own leading AND. Each device has its own table, named from
                // its id: eszkozId 7 gives ESZKOZ_NAPLO_7.
                sb.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido"
                                            , string.Format("ESZKOZ_NAPLO_{0}", eszkozId)
                                            , _createDTWhereClause(filter, "datum_ido", "t1")
                                            , whereFilter));

                // The whole result is loaded into one DataTable before any record is built, so up
                // to SELECT_MAX_COUNT rows of this table are held in memory at once.
                System.Data.DataTable dt = _DBPort.ReadDataTable(sb.ToString());

                foreach (System.Data.DataRow dr in dt.Rows) {
                    // The record is built from the DataRow alone, so it depends on the column set
                    // chosen above; a column added to ListNaploAdat changes what this constructor
                    // receives.
                    var rekord = new DBNaploRekordGSMAtjelzo(dr);

                    retVal.Add(rekord);
                }

                // spec adatok selectje
                sb = new System.Text.StringBuilder();
                // The fixed columns and the cap match the standard query, so both results start
                // with id, datum_ido and log_tipus in the same positions.
                sb.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                // The special query takes its extra columns from ListNaploAdatSpec of the same
                // DictTipus entry, and its rows are built as DBNaploRekordSpecGSMAtjelzo.
                foreach (var naplo in DBEszkozTipus.DictTipus[type.Id].ListNaploAdatSpec.Values)
                {
                    // Same leading-comma pattern as above; ListNaploAdat and ListNaploAdatSpec may
                    // name different columns, so the two DataTables can differ after the three
                    // fixed ones.
                    sb.Append(string.Format(" , {0} ", naplo.OszlopNev));
                }
                // The same date and type filter is used as in the standard query, but on the
                // device's special table: eszkozId 7 gives ESZKOZ_NAPLO_SPEC_7.
                sb.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido"
                                            , string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId)
                                            , _createDTWhereClause(filter, "datum_ido", "t1")
                                            , whereFilter));

                // dt is replaced here; the standard rows have already been turned into records, so
                // the method no longer needs the first table.
                dt = _DBPort.ReadDataTable(sb.ToString());

                // A special table with no rows in the range adds nothing here, and the standard
                // records are still returned.
                foreach (System.Data.DataRow dr in dt.Rows) {
                    var rekord = new DBNaploRekordSpecGSMAtjelzo(dr);

                    retVal.Add(rekord);
                }

                // Each query is ordered by datum_ido only within its own table, and all special
                // rows are appended after all standard rows. The merged list is therefore sorted
                // again here with IDBLogComparer; without this the two groups would stay in
                // separate blocks.
                retVal.Sort(new IDBLogComparer());

                // TickCount is a signed millisecond counter that wraps around. The unchecked
                // subtraction still gives the right elapsed time for runs shorter than about 24.9
                // days.
                _addDebugLog(string.Format("Ido: {0}", Environment.TickCount - startTime));

                // A new list is built on every call, so changing the returned list affects no
                // later call.
                return retVal;
            } catch (Exception ex) {
                // The method name and a message go to LogException before the rethrow, so the
                // failure is recorded here even if the caller handles the DBException.
                LogException(ex, "EszkozKimutatasGsmAtjelzoFejlesztoiNaplo", "Hiba az EszkozKimutatasGsmAtjelzoFejlesztoiNaplo eljárásban");
                // Callers see only DBException from this method, built from the original
                // exception; the partly filled list is dropped.
                throw new DBException(ex);
            }
        }
        
        /// <summary>
        /// Brings the schema up to date by running each numbered step whose version is not yet in
        /// the database's version list, then runs the consistency checks. A step is skipped only
        /// when its version number is present. On an up-to-date database no step runs, but the
        /// checks still do.
        /// </summary>
        public void UpdateDatabase() {
            // If reading the versions, any step or any check throws, the rest of the update is
            // skipped and control goes to the catch below; this method does not undo steps that
            // already ran.
            try {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "Adatbázis frissítése");

                // Tábla vagy view amiben a verzió szerepel, csak így frissíthető
                AdatbazisVerzioTablaEllenorzes();

                // The version list is read once, before any step runs, and the variable is not
                // refreshed between steps. Every check below tests this same list, so running one
                // step here does not change which later steps are chosen in this call.
                var verziok = AdatbazisVerzioLekerdezes();

                // Every block below has the same form: the UpdateVerzio member is cast to int and
                // looked up in verziok, and its step runs only when the number is missing. This
                // method never adds a number itself, so a step whose number is absent from the
                // list AdatbazisVerzioLekerdezes returns runs again on the next call. Example:
                // with verziok holding 1 to 25 only, the first step to run is
                // TERULET_TABLA_LETREHOZAS for Verzio_30.
                if (!verziok.Contains((int)UpdateVerzio.Verzio_1)) {
                    // When verziok is empty, every listed step runs in sequence, starting here and
                    // ending with SP_GET_VERZIOK_FRISSITES_7 for Verzio_227.
                    SP_S_TRANZAKCIO_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_2)) {
                    NAPLO_FILE_IDX1_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_3)) {
                    NAPLO_REKORD_RFIDREADER_IDX1_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_4)) {
                    NAPLO_REKORD_KULLANCS_IDX4_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_5)) {
                    NAPLO_REKORD_KULLANCS2_IDX4_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_6)) {
                    NAPLO_FILE_LYUK_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_7)) {
                    ESZKOZ_SEGED_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_8)) {
                    SP_I_NAPLO_FILE_LYUK_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_9)) {
                    NAPLO_FILE_TABLA_FOGADAS_DATUM_IDO_OSZLOP_LETREHOZAS();
                }
              
                if (!verziok.Contains((int)UpdateVerzio.Verzio_10)) {
                    SP_I_NAPLO_FILE_2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_11)) {
                    SP_I_ESZKOZ_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_12)) {
                    NAPLO_REKORD_ZONA_VEZ_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_13)) {
                    MERO_MODUL_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_14)) {
                    SP_I_MERO_MODUL_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_15)) {
                    SP_U_MERO_MODUL_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_16)) {
                    NAPLO_REKORD_PARK_FIGY_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_17)) {
                    NAPLO_REKORD_TOTEM_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_18)) {
                    BEALLITAS_PC_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_19)) {
                    SP_BEALLITAS_PC_SET_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_20)) {
                    // SP_GET_VERZIOK_FRISSITES comes back under Verzio_37, Verzio_81, Verzio_95,
                    // Verzio_108, Verzio_123 and Verzio_227 with suffixes _2 to _7. Each has its
                    // own number, so a database lacking several of them runs them all in this
                    // call, in that order.
                    SP_GET_VERZIOK_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_21)) {
                    ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_22)) {
                    // Comes directly after the Verzio_21 step for the same
                    // ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID name; a database holding Verzio_21 but not
                    // Verzio_22 runs only this step of the pair.
                    ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_ADAT_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_23)) {
                    ESZKOZ_TABLA_TELEFONSZAM_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_24)) {
                    SP_I_ESZKOZ_FRISSITES_2();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_25)) {
                    SP_U_ESZKOZ_FRISSITES();
                }

                // Steps run in the order they appear in this list, not by version number.
                // Verzio_30 is checked here, before Verzio_27 through Verzio_29.
                // SP_I_TERULET_LETREHOZAS (Verzio_31) and SP_U_TERULET_LETREHOZAS (Verzio_32) come
                // after the table they work on. A new step must be placed after every step whose
                // objects it uses.
                if (!verziok.Contains((int)UpdateVerzio.Verzio_30)) {
                    TERULET_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_27)) {
                    PROGRAM_MODUL_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_28)) {
                    ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_LETREHOZAS();
                }

                // Initialization steps follow the step that adds their column (Verzio_28 here).
                // Swapping such a pair would run the initialization before the column exists.
                if (!verziok.Contains((int)UpdateVerzio.Verzio_29)) {
                    ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_31)) {
                    SP_I_TERULET_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_32)) {
                    SP_U_TERULET_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_33)) {
                    PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_34)) {
                    // Repeats the Verzio_28 and Verzio_29 pairing for
                    // PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP: its INICIALIZALAS step comes right after
                    // the LETREHOZAS step of Verzio_33.
                    PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_35)) {
                    ESEMENY_TABLA_REKORD_ID_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_36)) {
                    SP_I_ESEMENY_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_37)) {
                    SP_GET_VERZIOK_FRISSITES_2();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_38)) {
                    NR_MULTI_RFIDREADER_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_39)) {
                    KARTYA_TABLA_SZABVANY_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_40)) {
                    SP_I_KARTYA_2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_41)) {
                    VW_KARTYA_2_LETREHOZAS();
                }
                
                if (!verziok.Contains((int)UpdateVerzio.Verzio_42)) {
                    NAPLO_FILE_IDX_FOGADAS_DATUM_IDO_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_43)) {
                    TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_44)) {
                    SP_I_TRANZAKCIO_ESEMENY_2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_45)) {
                    // Listed after both Verzio_43 and Verzio_44, so on a database missing all
                    // three, TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS and
                    // SP_I_TRANZAKCIO_ESEMENY_2_LETREHOZAS have both run before this step.
                    TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_ADAT_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_46)) {
                    VENDEG_TR_SEGED_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_47)) {
                    VENDEG_AI_TRIGGER_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_48)) {
                    TRANZAKCIO_ESEMENY_AI_TRIGGER_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_49)) {
                    VW_VENDEG_TARTOZKODASI_HELY_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_50)) {
                    CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_51)) {
                    // Same layout as Verzio_43 to Verzio_45: CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO
                    // has its OSZLOP_LETREHOZAS step at Verzio_50 and this ADAT_FRISSITES step at
                    // Verzio_51, ahead of the SP_I and SP_U steps of Verzio_52 and Verzio_53.
                    CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_ADAT_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_52)) {
                    SP_I_CSATORNA_2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_53)) {
                    SP_U_CSATORNA_2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_54)) {
                    NR_ATFOLYAS_MERO_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_55)) {
                    ATFOLYAS_MERO_TANKOLAS_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_56)) {
                    SP_U_ESZKOZ_2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_57)) {
                    ESZKOZ_BU_TRIGGER_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_58)) {
                    BOOL_CHAR_DOMAIN_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_59)) {
                    BEALLITAS_TABLA_AKTIV_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_60)) {
                    BEALLITAS_PC_TABLA_AKTIV_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_61)) {
                    SP_BEALLITAS_SET_2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_62)) {
                    SP_BEALLITAS_PC_SET_2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_63)) {
                    ESZKOZ_FELH_ERT_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_64)) {
                    SP_U_ESZKOZ_FELH_ERT_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_65)) {
                    HIBALISTA_TABLA_SMS_UZENET_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_66)) {
                    KULDOTT_SMS_DARAB_KULDOTT_SMS_HATAR_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_67)) {
                    SP_I_HIBALISTA_2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_68)) {
                    DEV_FILL_MERO_MODUL_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_69)) {
                    MERO_MODUL_TABLA_ANALOG_KUSZOB_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_70)) {
                    MERO_MODUL_TABLA_ANALOG_KUSZOB_ALSO_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_71)) {
                    PARANCS_TABLA_KOD_MODOSITAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_72)) {
                    PARANCS_TABLA_KOD_TIPUS_MODOSITAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_73)) {
                    PARANCS_TABLA_CIM_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_74)) {
                    SP_I_PARANCS_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_75)) {
                    SP_I_HIBALISTA_2_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_76)) {
                    NAPLO_FILE_LYUK_TABLA_ESZKOZ_KULSO_KULCS_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_77)) {
                    ERTESITES_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_78)) {
                    FELHASZNALO_ERTESITES_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_79)) {
                    SP_I_ERTESITES_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_80)) {
                    HIBALISTA_KONVERZIO_ERTESITES_TABLABA();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_81)) {
                    SP_GET_VERZIOK_FRISSITES_3();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_82)) {
                    NAPLO_FILE_2_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_83)) {
                    SP_I_NAPLO_FILE_2_1_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_84)) {
                    SP_I_ESZKOZ_FRISSITES_3();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_85)) {
                    KULDOTT_SMS_FELHASZNALO_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_86)) {
                    FOGADOTT_SMS_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_87)) {
                    KULDOTT_SMS_ESZKOZ_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_88)) {
                    UTVONAL_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_89)) {
                    UTVONAL_CSOMOPONT_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_90)) {
                    REL_UTVONAL_UTVONAL_CSOMOPONT_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_92)) {
                    REL_ESZKOZ_UTVONAL_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_93)) {
                    SP_U_REL_ESZKOZ_UTVONAL_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_94)) {
                    KARTYA_TABLA_SZABVANY_OSZLOP_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_95)) {
                    SP_GET_VERZIOK_FRISSITES_4();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_96)) {
                    MEGTETT_UTVONAL_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_97)) {
                    CSATOLO_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_98)) {
                    // Sits between the LETREHOZAS steps of CSATOLO_TABLA (Verzio_97) and
                    // REL_FELHASZNALO_CSATOLO_TABLA (Verzio_99). On a database lacking Verzio_97
                    // to Verzio_100, the first table has been through both of its steps before the
                    // second is touched.
                    CSATOLO_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_99)) {
                    REL_FELHASZNALO_CSATOLO_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_100)) {
                    REL_FELHASZNALO_CSATOLO_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_101)) {
                    JARMU_GYARTMANY_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_102)) {
                    JARMU_GYARTMANY_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_103)) {
                    JARMU_TIPUS_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_104)) {
                    JARMU_TIPUS_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_105)) {
                    // The JARMU_GYARTMANY pair (Verzio_101, Verzio_102) and the JARMU_TIPUS pair
                    // (Verzio_103, Verzio_104) both finish before this step and before the
                    // SP_I_JARMU and SP_U_JARMU steps of Verzio_106 and Verzio_107.
                    JARMU_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_106)) {
                    SP_I_JARMU_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_107)) {
                    SP_U_JARMU_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_108)) {
                    SP_GET_VERZIOK_FRISSITES_5();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_109)) {
                    REL_ESZKOZ_JARMU_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_110)) {
                    REL_VENDEG_JARMU_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_111)) {
                    SP_GET_CSATOLO_GYEREK_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_112)) {
                    SP_GET_FELHASZNALO_CSATOLO_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_113)) {
                    ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_114)) {
                    ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_115)) {
                    KARTYA_SZABVANY_OSZLOP_NOT_NULL_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_116)) {
                    KARTYA_SZAM_SZABVANY_INDEX_LETREHOZAS();
                }
                
                if (!verziok.Contains((int)UpdateVerzio.Verzio_117)) {
                    CSATOLO_AI_TRIGGER_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_118)) {
                    CIM_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_119)) {
                    CIM_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_120)) {
                    CEG_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_121)) {
                    CEG_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_122)) {
                    // Follows both CEG_TABLA steps (Verzio_120, Verzio_121). The
                    // SP_I_JARMU_FRISSITES and SP_U_JARMU_FRISSITES steps (Verzio_124, Verzio_125)
                    // come after it, with SP_GET_VERZIOK_FRISSITES_6 in between.
                    JARMU_TABLA_CEG_ID_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_123)) {
                    SP_GET_VERZIOK_FRISSITES_6();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_124)) {
                    SP_I_JARMU_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_125)) {
                    SP_U_JARMU_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_126)) {
                    ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_127)) {
                    ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_128)) {
                    VENDEG_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_129)) {
                    FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_130)) {
                    FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_131)) {
                    TULAJDONSAG_AI0_TRIGGER_TORLES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_132)) {
                    VENDEG_CSOPORT_AI0_TRIGGER_TORLES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_134)) {
                    CIM_ID_MODOSITAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_135)) {
                    CSATOLO_ID_MODOSITAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_136)) {
                    CEG_TABLA_INICIALIZALAS_2();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_137)) {
                    FELHASZNALO_CSOPORT_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_138)) {
                    FELHASZNALO_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_139)) {
                    BIZONYLAT_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_140)) {
                    SP_I_ERTESITES_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_141)) {
                    NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_142)) {
                    NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_143)) {
                    KARTYA_BU_TRIGGER_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_144)) {
                    ESZKOZ_AI_TRIGGER_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_145)) {
                    // Verzio_145 to Verzio_155 hold IDX steps for NAPLO_REKORD_KULLANCS2,
                    // NAPLO_REKORD_KULLANCS, NR_MULTI_RFIDREADER and NAPLO_REKORD_RFIDREADER, each
                    // under its own number. A database can therefore hold any subset of them, and
                    // the next call runs exactly the absent ones, still in the order listed here.
                    NAPLO_REKORD_KULLANCS2_IDX2_INACTIVE();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_146)) {
                    NAPLO_REKORD_KULLANCS2_IDX3_INACTIVE();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_147)) {
                    NAPLO_REKORD_KULLANCS2_IDX5_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_148)) {
                    NAPLO_REKORD_KULLANCS_IDX1_INACTIVE();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_149)) {
                    NAPLO_REKORD_KULLANCS_IDX3_INACTIVE();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_150)) {
                    NAPLO_REKORD_KULLANCS_IDX5_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_151)) {
                    NR_MULTI_RFIDREADER_IDX2_INACTIVE();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_152)) {
                    NR_MULTI_RFIDREADER_IDX3_INACTIVE();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_153)) {
                    NR_MULTI_RFIDREADER_IDX5_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_154)) {
                    NAPLO_REKORD_RFIDREADER_IDX2_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_155)) {
                    NAPLO_REKORD_RFIDREADER_IDX5_LETREHOZAS();
                }
                
                if (!verziok.Contains((int)UpdateVerzio.Verzio_156)) {
                    FELHASZNALO_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_157)) {
                    RENDSZER_VENDEG_NEV_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_158)) {
                    FELHASZNALO_TABLA_TOROLOT_FELHASZNALOK_ELLENORZESE();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_159)) {
                    FELHASZNALO_TABLA_U_FELHASZNALO_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_160)) {
                    CSATORNA_TABLA_KULSO_PORT_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_161)) {
                    SP_I_CSATORNA_3_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_162)) {
                    SP_U_CSATORNA_3_LETREHOZAS();
                }
                
                if (!verziok.Contains((int)UpdateVerzio.Verzio_163)) {
                    NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_164)) {
                    // The KARTYA_SZAM column pairs of NR_MULTI_RFIDREADER (Verzio_141, Verzio_142)
                    // and NAPLO_REKORD_RFIDREADER (Verzio_163, Verzio_164) each run their
                    // INICIALIZALAS step straight after their LETREHOZAS step.
                    NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_165)) {
                    MOZGAS_JOGCIM_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_166)) {
                    MOZGAS_JOGCIM_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_167)) {
                    TRANZAKCIO_ESEMENY_MOZGAS_JOGCIM_ID_OSZLOP_LETREHOZAS();
                }
                
                if (!verziok.Contains((int)UpdateVerzio.Verzio_168)) {
                    // Listed far from VENDEG_TR_SEGED_TABLA_LETREHOZAS (Verzio_46), but list order
                    // still puts it after that step, so on a database lacking both, the LETREHOZAS
                    // step runs first.
                    VENDEG_TR_SEGED_TABLA_INICIALIZALAS();
                }
                
                if (!verziok.Contains((int)UpdateVerzio.Verzio_169)) {
                    INFOPULT_ESZKOZ_NAPLO_TABLA_MODOSITAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_170)) {
                    UTVONAL_2_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_171)) {
                    UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_172)) {
                    REL_UTVONAL_UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_173)) {
                    UTVONAL_2_START_UTVONAL_CSOMOPONT_ID_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_174)) {
                    UTVONAL_CSOMOPONT_2_UNIQUE_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_175)) {
                    MOZGAS_JOGCIM_NAPI_MUNKAIDO_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_176)) {
                    MUNKAIDO_SABLON_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_177)) {
                    REL_MUNK_SAB_MOZG_JOG_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_178)) {
                    REL_VEND_CSOP_MUNK_SAB_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_179)) {
                    REL_UTVONAL_UCS_2_SORSZAM_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_180)) {
                    UNQ_REL_UTVONAL_UCS_2_TORLES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_181)) {
                    KARTYA_BU_TRIGGER_FRISSITES_2();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_182)) {
                    VENDEG_CSOPORT_KULSO_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_183)) {
                    VENDEG_KULSO_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_184)) {
                    KARTYA_KULSO_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_185)) {
                    ESZKOZ_CS_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_186)) {
                    JOG_ESZKOZ_CS_VENDEG_CS_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_187)) {
                    ESZKOZ_CS_AI_TRIGGER_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_188)) {
                    VENDEG_CSOPORT_AI_TRIGGER_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_189)) {
                    // Follows the ESZKOZ_CS_TABLA step of Verzio_185 and the two AI trigger steps
                    // of Verzio_187 and Verzio_188, so those three steps have already run when
                    // this one runs on a database missing Verzio_185 to Verzio_189.
                    ESZKOZ_CS_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_190)) {
                    ESZKOZ_TABLA_ESZKOZ_CSOPORT_ID_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_191)) {
                    JOG_ESZKOZ_CS_VENDEG_CS_AU_TRIGGER_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_192)) {
                    SP_U_JOG_ESZKOZ_KARTYA_ECS_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_193)) {
                    SP_U_JOG_ESZKOZ_KARTYA_V_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_194)) {
                    SP_U_JOG_ESZKOZ_KARTYA_VCS_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_195)) {
                    VW_KARTYA_2_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_196)) {
                    // KARTYA_BU_TRIGGER_FRISSITES is listed four times, under Verzio_143,
                    // Verzio_181, Verzio_196 and Verzio_221. A database lacking all four runs them
                    // in that order in one call, so the last one listed is applied last.
                    KARTYA_BU_TRIGGER_FRISSITES_3();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_197)) {
                    KARTYA_AI_TRIGGER_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_198)) {
                    U_KARTYA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_199)) {
                    ESZKOZ_AU_TRIGGER_FRISSITES();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_200)) {
                    D_FLOAT_DOMAIN_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_201)) {
                    MOZGAS_JOGCIM_TABLA_KEZDET_OSZLOP_VEG_OSZLOP_NAPI_MUNKAIDO_OSSZES_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_202)) {
                    KALENDAR_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_203)) {
                    KALENDAR_TABLA_INICIALIZALAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_204)) {
                    METEOROLOGIA_ORAI_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_205)) {
                    METEOROLOGIA_NAPI_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_206)) {
                    METEOROLOGIA_HAVI_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_207)) {
                    MOZGAS_JOGCIM_TABLA_MA_OSZLOP_HOLNAPTOL_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_208)) {
                    TRANZAKCIO_ESEMENY_KAMERA_KEP_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_209)) {
                    METEOROLOGIA_10_PERC_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_210)) {
                    METEOROLOGIA_10_PERC_TABLA_HIBA_PC_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_211)) {
                    // The LEVELNEDVESSEG_SUM column steps of Verzio_211 to Verzio_214 come after
                    // the LETREHOZAS steps of all four METEOROLOGIA tables (ORAI Verzio_204, NAPI
                    // Verzio_205, HAVI Verzio_206, 10_PERC Verzio_209).
                    METEOROLOGIA_10_PERC_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_212)) {
                    METEOROLOGIA_ORAI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_213)) {
                    METEOROLOGIA_NAPI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_214)) {
                    METEOROLOGIA_HAVI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS();
                }
                
                if (!verziok.Contains((int)UpdateVerzio.Verzio_215)) {
                    BEALLITAS_VALTOZAS_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_216)) {
                    ESZKOZ_NAPLO_FILE_TABLA_FELDOLGOZVA_FELDOLGOZAS_DATUM_IDO_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_217)) {
                    METEOROLOGIA_ESZKOZOK_MERES_TABLA_AIRTC2_RH2_FROST_OSZLOPOK_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_218)) {
                    METEOROLOGIA_ESZKOZOK_MERES_TABLA_8_UJ_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_219)) {
                    KARTYA_TABLA_PIN_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_220)) {
                    // VW_KARTYA_2 steps appear under Verzio_41, Verzio_195 and Verzio_220. This
                    // one follows KARTYA_TABLA_PIN_OSZLOP_LETREHOZAS (Verzio_219), and
                    // KARTYA_BU_TRIGGER_FRISSITES_4 (Verzio_221) follows it.
                    VW_KARTYA_2_FRISSITES_2();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_221)) {
                    KARTYA_BU_TRIGGER_FRISSITES_4();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_222)) {
                    NAPLO_REKORD_KULLANCS_ELEKTROMOS_AKKU_FESZULTSEG_OSZLOP_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_223)) {
                    ESZKOZ_TIPUS_KULLANCS_XML_FRISSITESE();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_224)) {
                    FEJLESZTO_JELSZO_FRISSITESE();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_225)) {
                    BSSD_NAPLO_FILE_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_226)) {
                    BEALLITAS_DINAMIKUS_TABLA_LETREHOZAS();
                }

                if (!verziok.Contains((int)UpdateVerzio.Verzio_227)) {
                    // The last version step; a database holding every number checked above except
                    // Verzio_227 runs only this step before the checks. A step added later belongs
                    // after this block and before the checks, under its own UpdateVerzio member.
                    SP_GET_VERZIOK_FRISSITES_7();
                }

                // These checks run on every call, after all steps, whether or not any step was
                // missing, so they can rely on the newest schema.
                EszkozTipusEllenorzes();

                // If EszkozTipusEllenorzes throws, this check, CsatornaEllenorzes and both
                // Nullazas calls are skipped for this call, though the version steps above have
                // already run.
                ProgramFunkcioEllenorzes();

                CsatornaEllenorzes();

                // These two calls also run on every update, after the checks, and are not tied to
                // any version number.
                HibalistaFuggoEmailAllapotNullazas();
                // Runs last, after HibalistaFuggoEmailAllapotNullazas, so a failure in that call
                // skips this one.
                HibalistaFuggoSMSAllapotNullazas();
            } catch (Exception ex) {
                // A DBException thrown by AdatbazisVerzioTablaEllenorzes is caught here too. That
                // failure is then logged by both methods and reaches the caller as a DBException
                // built around the inner one.
                LogException(ex, "UpdateDatabase", "Hiba az adatbázis frissítésekor!");
                // Callers of UpdateDatabase see only DBException; the step that failed can be
                // found from the exception logged just above.
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates the ADATBAZIS_VERZIO table when no relation of that name is found.
        /// UpdateDatabase calls this first because the version list is read from that object.
        /// </summary>
        public void AdatbazisVerzioTablaEllenorzes() {
            // When the name is found, this method only reads rdb$relations and changes nothing;
            // any failure goes to the catch below.
            try {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ADATBAZIS_VERZIO tábla ellenőrzése");
                // rdb$relations lists tables and views, system ones included, so a view named
                // ADATBAZIS_VERZIO also counts as present.
                var Sql = string.Format(@"select rdb$relation_name from rdb$relations");
                // Every relation name is fetched and matched in C# rather than filtered in SQL, so
                // the row count grows with the number of tables and views, system ones included.
                System.Data.DataTable dt = _DBPort.ReadDataTable(Sql);

                // Stays false when the result has no rows, which leads to the creation step below.
                bool letezik = false;

                foreach (System.Data.DataRow dr in dt.Rows) {
                    // Firebird stores rdb$relation_name as a fixed-width CHAR column padded with
                    // blanks, so the value must be trimmed before comparing. Without the Trim no
                    // row would ever match, and the version table would be created again on every
                    // call. The match is exact and case-sensitive, which fits because unquoted
                    // names are stored in upper case.
                    if (dr[0].ToString().Trim() == "ADATBAZIS_VERZIO") {
                        letezik = true;
                        // Stops at the first match, since one matching name is enough.
                        break;
                    }
                }

                // The object is created only when absent, so a second call creates nothing.
                if (!letezik) {
                    // Called only from here in this file, and only after the scan found no
                    // matching name.
                    AdatbazisVerzioTablaLetrehozas();
                }
            } catch (Exception ex) {
                LogException(ex, "AdatbazisVerzioTablaEllenorzes", "Hiba az adatbazis verzió tábla ellenőrzésekor");
                // When this method is called from UpdateDatabase, the DBException thrown here is
                // caught and wrapped once more there.
                throw new DBException(ex);
            }
        }
        #endregion
    }
}
