/*
 * Each public method here makes one step of a database schema upgrade: it adds columns, redefines
 * a view or trigger, or rewrites a stored row. Every method follows the same path. It logs a debug
 * entry, opens a transaction, builds and runs its SQL, records its own version number with
 * AdatbazisVerzioRegisztacio, commits, and then logs success. On any exception it rolls back, logs
 * the error and throws a DBException wrapping the original. The version is recorded inside the
 * same transaction as the change, so both are committed together or neither is.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TalsaTix.Database;
using TalsaTix.Log;
using TalsaTix.DatabaseManager.Entities;


namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Adatbázis kezelő
    /// </summary>
    public partial class DM : IDataProvider, ILog2
    {
        #region Adatbázis verzió frissitések

        /// <summary>
        /// Adds eight new measurement columns to the per-device log table of every eszkoz row whose
        /// eszkoz_tipus_id is 70, 71, 72 or 73. The tables are named by device id, so the device
        /// list is read first and the ALTER statements are built from it. If no device matches, the
        /// command list stays empty, but the version is still recorded and committed.
        /// </summary>
        public void METEOROLOGIA_ESZKOZOK_MERES_TABLA_8_UJ_OSZLOP_LETREHOZAS()
        {
            // Used as the log tag in the debug, success and error entries.
            string PROGRAMS = "METEOROLOGIA_ESZKOZOK_MERES_TABLA_8_UJ_OSZLOP_LETREHOZAS";
            try
            {
                LogDebug(PROGRAMS);
                // Everything from here to _commit runs in one transaction, so the catch block's
                // _rollback can discard it.
                _beginTransaction(true);
                

                List<String> CommandList = new List<string>();
                #region METEOROLOGIA_ESZKOZOK_MERES_TABLA_8_UJ_OSZLOP_LETREHOZAS

                // The four type ids are passed as format arguments, so the query reads "... IN
                // (71, 72, 73, 70)".
                string query = String.Format(@"SELECT t1.id FROM eszkoz t1 WHERE t1.eszkoz_tipus_id IN ({0}, {1}, {2}, {3})", new object[]
                {
                    71,
                    72,
                    73,
                    70,
                });
                DataTable dt = DBPort.ReadDataTable(query);

                // Each matching device yields exactly eight statements, so three devices produce
                // 24 statements.
                foreach (DataRow row in dt.Rows)
                {
                    // The id is read by turning the cell into text and parsing it. A null or
                    // non-numeric value throws here and goes through the catch block.
                    int id = int.Parse(row["ID"].ToString());
                    // Column name and SQL type both come from the DBEszkozNaploAdat descriptor.
                    // For id 15 this gives "ALTER TABLE ESZKOZ_NAPLO_MERES_15 ADD " followed by
                    // the descriptor's name and type. A table that already has the column makes
                    // its ALTER fail, which rolls back the whole step.
                    CommandList.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD {1} {2}", (object)id, (object)DBEszkozNaploAdat.M_SZENZOR_ALLAPOT_2.OszlopNev, (object)DBEszkozNaploAdat.M_SZENZOR_ALLAPOT_2.OszlopTipus.Nev));
                    CommandList.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD {1} {2}", (object)id, (object)DBEszkozNaploAdat.M_SZENZOR_HIBA_2.OszlopNev, (object)DBEszkozNaploAdat.M_SZENZOR_HIBA_2.OszlopTipus.Nev));
                    CommandList.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD {1} {2}", (object)id, (object)DBEszkozNaploAdat.M_CR1000_T107_C_2.OszlopNev, (object)DBEszkozNaploAdat.M_CR1000_T107_C_2.OszlopTipus.Nev));
                    CommandList.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD {1} {2}", (object)id, (object)DBEszkozNaploAdat.M_CR1000_T107_C_3.OszlopNev, (object)DBEszkozNaploAdat.M_CR1000_T107_C_3.OszlopTipus.Nev));
                    CommandList.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD {1} {2}", (object)id, (object)DBEszkozNaploAdat.M_CR1000_WEC_1.OszlopNev, (object)DBEszkozNaploAdat.M_CR1000_WEC_1.OszlopTipus.Nev));
                    CommandList.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD {1} {2}", (object)id, (object)DBEszkozNaploAdat.M_CR1000_WEC_2.OszlopNev, (object)DBEszkozNaploAdat.M_CR1000_WEC_2.OszlopTipus.Nev));
                    CommandList.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD {1} {2}", (object)id, (object)DBEszkozNaploAdat.M_CR1000_WP_1.OszlopNev, (object)DBEszkozNaploAdat.M_CR1000_WP_1.OszlopTipus.Nev));
                    CommandList.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD {1} {2}", (object)id, (object)DBEszkozNaploAdat.M_CR1000_WP_2.OszlopNev, (object)DBEszkozNaploAdat.M_CR1000_WP_2.OszlopTipus.Nev));
                }


                // The statements are handed over as an enumerator and run in list order: device by
                // device, eight columns each.
                _DBPort.ExecuteCommandList(CommandList.GetEnumerator());

                // Recording the version before _commit puts the version row in the same
                // transaction as the new columns.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_ESZKOZOK_MERES_TABLA_8_UJ_OSZLOP_LETREHOZAS);
                _commit();
                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", PROGRAMS));
                #endregion
            }
            catch (Exception ex)
            {
                // Undoes whatever the transaction holds. The error is then logged and rethrown as
                // a DBException, so the caller sees the failure.
                _rollback();
                LogException(ex, PROGRAMS, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds a PIN column of type UINT32 to the KARTYA table. The view and trigger steps below
        /// both read kartya.pin.
        /// </summary>
        public void KARTYA_TABLA_PIN_OSZLOP_LETREHOZAS()
        {
            string PROGRAMS = "KARTYA_TABLA_PIN_OSZLOP_LETREHOZAS";
            try
            {
                LogDebug(PROGRAMS);
                _beginTransaction(true);


                List<String> CommandList = new List<string>();
                #region KARTYA_TABLA_PIN_OSZLOP_LETREHOZAS

                // The String.Format call has no arguments, so the statement text is used exactly
                // as written.
                CommandList.Add(String.Format(@"ALTER TABLE KARTYA ADD PIN UINT32"));

                // Runs the single-statement list through the same list executor the other column
                // steps use.
                _DBPort.ExecuteCommandList(CommandList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_TABLA_PIN_OSZLOP_LETREHOZAS);
                _commit();
                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", PROGRAMS));
                #endregion
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, PROGRAMS, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Redefines the VW_KARTYA_2 view so that it also exposes the card's PIN, then grants
        /// rights on it again.
        /// </summary>
        public void VW_KARTYA_2_FRISSITES_2()
        {
            string PROGRAMS = "VW_KARTYA_2_FRISSITES_2";
            try
            {
                LogDebug(PROGRAMS);
                _beginTransaction(true);

                #region VW_KARTYA_2_FRISSITES_2

                // Both joins are inner joins. A card shows up only if it has at least one
                // jog_eszkoz_kartya row and its kartya_csoport_id matches an existing
                // kartya_csoport row. It shows up once for each such jog_eszkoz_kartya row,
                // carrying that row's jog and eszkoz_id. The ten names in the column list map by
                // position to the ten SELECT expressions.
                string query = String.Format(@"ALTER VIEW VW_KARTYA_2(
    ID,
    VERZIO_ESZKOZ,
    SZAM,
    SZABVANY,  
    KARTYA_CSOPORT_ID,
    PIN,
    JOG,
    ESZKOZ_ID,
    D,
    VENDEG_ID)
AS
SELECT t1.id, t1.verzio_eszkoz, t1.szam, t1.szabvany, t1.kartya_csoport_id, t1.pin, t2.jog, t2.eszkoz_id, t1.d, t1.vendeg_id FROM kartya t1
INNER JOIN jog_eszkoz_kartya t2 ON ( t2.kartya_id = t1.id )
INNER JOIN kartya_csoport t3 ON (t3.id = t1.kartya_csoport_id);");
// The view is altered first and the grant comes after it, so the grant applies to the redefined
// view.
_DBPort.ExecuteCommand(query, false, 10);


// Gives all rights on the view, with grant option, to the user named in the statement.
string grant = String.Format(@"GRANT ALL ON VW_KARTYA_2 TO BABILON WITH GRANT OPTION");
_DBPort.ExecuteCommand(grant, false, 10);

                // Reached only if both statements ran without an exception.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VW_KARTYA_2_FRISSITES_2);
                _commit();
                LogInformation(String.Format("AdatbázisVerzió >> {0} sikeres", PROGRAMS));
                #endregion
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, PROGRAMS, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Replaces the body of the KARTYA_BU before-update trigger on the card table. The trigger
        /// now also reacts to PIN changes.
        /// </summary>
        public void KARTYA_BU_TRIGGER_FRISSITES_4()
        {
            string PROGRAMS = "KARTYA_BU_TRIGGER_FRISSITES_4";
            try
            {
                LogDebug(PROGRAMS);
                _beginTransaction(true);

                #region KARTYA_BU_TRIGGER_FRISSITES_4

                
                // The trigger does three independent checks. First, when d goes from 0 to a
                // positive value, every bentlevo row for this card gets osszeg set to 4294967295,
                // which is 2^32−1. Second, if the update left verzio unchanged, verzio takes the
                // next gen_kartya_verzio value. Third, a change in kartya_csoport_id, in d, or in
                // pin gives verzio_eszkoz the next gen_kartya_verzio_eszkoz value. The pin test is
                // split into three clauses because a plain <> yields unknown when either side is
                // null. For example, a pin going from null to 1234 is caught only by the second
                // clause.
                string query = String.Format(@"ALTER TRIGGER KARTYA_BU 
ACTIVE BEFORE UPDATE POSITION 0
AS
BEGIN
   if (old.d = 0 and new.d > 0) then
        begin            
            update bentlevo t2 set t2.osszeg = 4294967295 where t2.kartya_id = new.id;
        end    

   if (old.verzio = new.verzio) then
        new.verzio = gen_id(gen_kartya_verzio,1);

   if ((old.kartya_csoport_id <> new.kartya_csoport_id) or (old.d <> new.d) or (old.pin is null and new.pin is not null) 
        or (old.pin is not null and new.pin is null) or (old.pin is not null and new.pin is not null and old.pin <> new.pin)) then
        begin
            new.verzio_eszkoz = gen_id(gen_kartya_verzio_eszkoz,1);
        end
END");

// The whole trigger is sent as one command, so its inner semicolons stay part of the trigger body.
_DBPort.ExecuteCommand(query, false, 10);

                // Recorded only after the ALTER TRIGGER has succeeded.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_BU_TRIGGER_FRISSITES_4);
                _commit();
                LogInformation(String.Format("AdatbázisVerzió >> {0} sikeres", PROGRAMS));
                #endregion
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, PROGRAMS, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds an INT32 column ELEKTROMOS_AKKU_FESZULTSEG to NAPLO_REKORD_KULLANCS. This is the
        /// same database name that the last entry of the XML written by
        /// ESZKOZ_TIPUS_KULLANCS_XML_FRISSITESE uses.
        /// </summary>
        public void NAPLO_REKORD_KULLANCS_ELEKTROMOS_AKKU_FESZULTSEG_OSZLOP_LETREHOZAS()
        {
            try
            {
                // Logs through DatabaseLogger with NAME directly, instead of the LogDebug helper
                // used by the first four methods.
                DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_KULLANCS_ELEKTROMOS_AKKU_FESZULTSEG_OSZLOP_LETREHOZAS");
                _beginTransaction(true);


                List<String> CommandList = new List<string>();
                #region NAPLO_REKORD_KULLANCS_ELEKTROMOS_AKKU_FESZULTSEG_OSZLOP_LETREHOZAS

                CommandList.Add(String.Format(@"ALTER TABLE NAPLO_REKORD_KULLANCS ADD ELEKTROMOS_AKKU_FESZULTSEG INT32"));

                _DBPort.ExecuteCommandList(CommandList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_KULLANCS_ELEKTROMOS_AKKU_FESZULTSEG_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_KULLANCS_ELEKTROMOS_AKKU_FESZULTSEG_OSZLOP_LETREHOZAS sikeres");
                #endregion
            }
            catch (Exception ex)
            {
                _rollback();
                // The error log here gets a descriptive message as its third argument, where the
                // first four methods pass an empty string.
                LogException(ex, "NAPLO_REKORD_KULLANCS_ELEKTROMOS_AKKU_FESZULTSEG_OSZLOP_LETREHOZAS", "Hiba az NAPLO_REKORD_KULLANCS_ELEKTROMOS_AKKU_FESZULTSEG_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Overwrites the whole XML column of the ESZKOZ_TIPUS row with ID 2 with a fixed
        /// definition.
        /// </summary>
        public void ESZKOZ_TIPUS_KULLANCS_XML_FRISSITESE()
        {
            try
            {
                DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_TIPUS_KULLANCS_XML_FRISSITESE");
                _beginTransaction(true);


                List<String> CommandList = new List<string>();
                #region ESZKOZ_TIPUS_KULLANCS_XML_FRISSITESE

                // The document lists 17 DATA entries, indexed 0 to 16. Each gives a display name,
                // a DATABASE_NAME and numeric type and flag attributes. Entry 16 adds
                // ELEKTROMOS_AKKU_FESZULTSEG.
                string newXml = @"<XML><DATAS><DATA INDEX =""0"" ORIGINAL_NAME=""Hiba"" EDITED_NAME=""Hiba"" DATABASE_NAME=""HIBA"" DATA_COMMUNICATION_TYPE=""0"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""1"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""1"" ORIGINAL_NAME=""Akkumulátor szint (%)"" EDITED_NAME=""Akkumulátor szint (%)"" DATABASE_NAME=""AKKU_SZINT_SZAZALEK"" DATA_COMMUNICATION_TYPE=""0"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""0"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""2"" ORIGINAL_NAME=""Táp"" EDITED_NAME=""Táp"" DATABASE_NAME=""TAP"" DATA_COMMUNICATION_TYPE=""4"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""1"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""3"" ORIGINAL_NAME=""GSM térerő (%)"" EDITED_NAME=""GSM térerő (%)"" DATABASE_NAME=""GSM_TERERO"" DATA_COMMUNICATION_TYPE=""0"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""1"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""4"" ORIGINAL_NAME=""GSM bekapcsolva"" EDITED_NAME=""GSM bekapcsolva"" DATABASE_NAME=""GSM_BEKAPCSOLVA"" DATA_COMMUNICATION_TYPE=""4"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""0"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""5"" ORIGINAL_NAME=""GSM kapcsolat aktív"" EDITED_NAME=""GSM kapcsolat aktív"" DATABASE_NAME=""GSM_KAPCSOLAT_AKTIV"" DATA_COMMUNICATION_TYPE=""4"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""0"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""6"" ORIGINAL_NAME=""GPRS kapcsolat aktív"" EDITED_NAME=""GPRS kapcsolat aktív"" DATABASE_NAME=""GPRS_KAPCSOLAT_AKTIV"" DATA_COMMUNICATION_TYPE=""4"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""0"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""7"" ORIGINAL_NAME=""Sebesség"" EDITED_NAME=""Sebesség"" DATABASE_NAME=""SEBESSEG"" DATA_COMMUNICATION_TYPE=""0"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""0"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""8"" ORIGINAL_NAME=""Gyorsulás"" EDITED_NAME=""Gyorsulás"" DATABASE_NAME=""GYORSULAS"" DATA_COMMUNICATION_TYPE=""0"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""0"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""9"" ORIGINAL_NAME=""Gyorsulás megszakítás"" EDITED_NAME=""Gyorsulás megszakítás"" DATABASE_NAME=""GYORSULAS_MEGSZAKITAS"" DATA_COMMUNICATION_TYPE=""4"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""1"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""10"" ORIGINAL_NAME=""GPS érvényesség"" EDITED_NAME=""GPS érvényesség"" DATABASE_NAME=""GPS_VALOS"" DATA_COMMUNICATION_TYPE=""4"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""3"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""11"" ORIGINAL_NAME=""GPS szélesség"" EDITED_NAME=""GPS szélesség"" DATABASE_NAME=""GPS_SZELESSEG"" DATA_COMMUNICATION_TYPE=""9"" DATA_DATABASE_TYPE=""3"" DATA_VALUE_TYPE=""3"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""12"" ORIGINAL_NAME=""GPS hosszúság"" EDITED_NAME=""GPS hosszúság"" DATABASE_NAME=""GPS_HOSSZUSAG"" DATA_COMMUNICATION_TYPE=""9"" DATA_DATABASE_TYPE=""3"" DATA_VALUE_TYPE=""3"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""13"" ORIGINAL_NAME=""GPS műholdak száma"" EDITED_NAME=""GPS műholdak száma"" DATABASE_NAME=""GPS_MUHOLDAK_SZAMA"" DATA_COMMUNICATION_TYPE=""0"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""3"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""14"" ORIGINAL_NAME=""GPS sebesség"" EDITED_NAME=""GPS sebesség"" DATABASE_NAME=""GPS_SEBESSEG"" DATA_COMMUNICATION_TYPE=""0"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""3"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""15"" ORIGINAL_NAME=""Hőmérséklet"" EDITED_NAME=""Hőmérséklet"" DATABASE_NAME=""HOMERSEKLET"" DATA_COMMUNICATION_TYPE=""0"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""3"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /><DATA INDEX=""16"" ORIGINAL_NAME=""Elektromos akku feszültség"" EDITED_NAME=""Elektromos akku feszültség"" DATABASE_NAME=""ELEKTROMOS_AKKU_FESZULTSEG"" DATA_COMMUNICATION_TYPE=""2"" DATA_DATABASE_TYPE=""0"" DATA_VALUE_TYPE=""3"" IS_NAME_EDITABLE=""0"" IS_DATA_COMMUNICATION_TYPE_EDITABLE=""0"" IS_DATA_VALUE_TYPE_EDITABLE=""0"" IS_OFFSET=""0"" IS_DIVIDER=""0"" IS_MEASURED=""0"" IS_MEASUREABLE=""0"" OFFSET=""0"" DIVIDER=""1"" DATA_CONVERSION_TYPE=""0"" IS_DATA_CONVERSION=""0"" DATA_CONVERSION_VALUE=""0"" /></DATAS></XML>";
                // The XML is placed inside a single-quoted SQL literal by String.Format. It
                // contains no apostrophes, so it is inserted as is; an apostrophe added to the
                // text would end the literal early. The update matches at most the row with ID 2,
                // and if that row is missing nothing changes and the step still commits.
                CommandList.Add(String.Format(@"UPDATE ESZKOZ_TIPUS SET XML = '{0}' WHERE ID = 2", newXml));
                _DBPort.ExecuteCommandList(CommandList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_TIPUS_KULLANCS_XML_FRISSITESE);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_TIPUS_KULLANCS_XML_FRISSITESE sikeres");
                #endregion
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "ESZKOZ_TIPUS_KULLANCS_XML_FRISSITESE", "Hiba az ESZKOZ_TIPUS_KULLANCS_XML_FRISSITESE eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Sets the JELSZO column of the FELHASZNALO row with ID 1 to a fixed literal, with the
        /// same transaction and version handling as the other steps.
        /// </summary>
        public void FEJLESZTO_JELSZO_FRISSITESE()
        {
            try
            {
                DatabaseLogger.AddLog(NAME, LogLevel.Debug, "FEJLESZTO_JELSZO_FRISSITESE");
                _beginTransaction(true);


                List<String> CommandList = new List<string>();
                #region FEJLESZTO_JELSZO_FRISSITESE

                // Only the row with ID 1 is touched. If no such row exists, the update changes
                // nothing and no error is raised.
                CommandList.Add(String.Format(@"UPDATE FELHASZNALO SET JELSZO = 'PASSWORD_PLACEHOLDER' WHERE ID = 1"));
                _DBPort.ExecuteCommandList(CommandList.GetEnumerator());

                // The version is recorded even when the update matched no row.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FEJLESZTO_JELSZO_FRISSITESE);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FEJLESZTO_JELSZO_FRISSITESE sikeres");
                #endregion
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "FEJLESZTO_JELSZO_FRISSITESE", "Hiba az FEJLESZTO_JELSZO_FRISSITESE eljárásban");
                throw new DBException(ex);
            }
        }

        #endregion

    }
}
