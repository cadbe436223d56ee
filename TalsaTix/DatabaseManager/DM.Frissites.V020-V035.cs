/*
 * Applies a series of schema and data upgrade steps to a Firebird database, each as a public
 * method of the partial DM class. Every method follows the same path: a debug log,
 * `_beginTransaction(true)`, one or more SQL commands sent through `_DBPort`,
 * `AdatbazisVerzioRegisztacio` with the step's `AdatbazisAzonosito` value, `_commit`, then an
 * information log. Any exception rolls back, is logged and is rethrown wrapped in a `DBException`.
 * Several steps depend on earlier ones: each added column must exist before the method that fills
 * it or the procedure that uses it runs, and TERULET with its generators must exist before
 * `SP_I_TERULET` and `SP_U_TERULET` are created.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Log;

namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        #region adatbázis szintre vonátkozó módosítások

        #region TÁROLT ELJÁRÁSOK FRISSSÍTÉSE

        /// <summary>
        /// SP_GET_VERZIOK tárolt eljárás frissítése
        /// </summary>
        public void SP_GET_VERZIOK_FRISSITES()
        {
            // The ALTER, the GRANT and the version registration sit in one try block, so a failure
            // in any of them reaches the same rollback and `DBException`.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_GET_VERZIOK tárolt eljárás frissítése");

                _beginTransaction(true);

                // Each block sets NEV, reads the matching generator with `gen_id(..., 0)`, which
                // returns its current value without incrementing it, and `suspend` emits one row.
                // ID starts at 0 and rises by one per row, so CSATORNA is 0, ESZKOZ is 1 and
                // BEALLITAS_PC, the last of the 22 rows, is 21. Anything that relies on these IDs
                // or on the row order depends on the order of the blocks here.
                string Command =
                        string.Format(@"ALTER PROCEDURE SP_GET_VERZIOK 
RETURNS (
    ID INTEGER,
    NEV VARCHAR(32),
    ERTEK BIGINT)
AS
begin
     ID = 0;
     NEV = 'CSATORNA';
     ERTEK =  gen_id(gen_csatorna_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'ESZKOZ';
     ERTEK =  gen_id(gen_eszkoz_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'BEALLITAS';
     ERTEK =  gen_id(gen_beallitas_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'FELHASZNALO_CSOPORT';
     ERTEK =  gen_id(gen_felhasznalo_csoport_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'FELHASZNALO';
     ERTEK =  gen_id(gen_felhasznalo_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'PROGRAM_BEALLITAS';
     ERTEK =  gen_id(gen_program_beallitas_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA_CSOPORT';
     ERTEK =  gen_id(gen_kartya_csoport_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA_CSOPORT_ESZKOZ';
     ERTEK =  gen_id(gen_kartya_csoport_verzio_e,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA';
     ERTEK =  gen_id(gen_kartya_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA_ESZKOZ';
     ERTEK =  gen_id(gen_kartya_verzio_eszkoz,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA_INDEX_ESZKOZ';
     ERTEK =  gen_id(gen_kartya_index_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'BENTLEVO';
     ERTEK =  gen_id(gen_bentlevo_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'BENTLEVO_ESZKOZ';
     ERTEK =  gen_id(gen_bentlevo_verzio_eszkoz,0);
     suspend;
     ID = ID +1;

     NEV = 'TULAJDONSAG';
     ERTEK =  gen_id(gen_tulajdonsag_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'VENDEG_CSOPORT';
     ERTEK =  gen_id(gen_vendeg_csoport_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'VENDEG';
     ERTEK =  gen_id(gen_vendeg_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'ZONA';
     ERTEK =  gen_id(gen_zona_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'PARANCS';
     ERTEK =  gen_id(gen_parancs_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'STRUKTURA';
     ERTEK =  gen_id(gen_struktura_verzio,0);
     suspend;
     ID = ID + 1;
     
     NEV = 'HIBALISTA';
     ERTEK =  gen_id(gen_hibalista_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'MERO_MODUL';
     ERTEK =  gen_id(gen_mero_modul_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'BEALLITAS_PC';
     ERTEK =  gen_id(gen_beallitas_pc_verzio,0);
     suspend;
     ID = ID + 1;
END");

                // The procedure is altered before the GRANT, which names it.
                _DBPort.ExecuteCommand(Command, false, 10);

                // Gives the BABILON user execute rights on the procedure.
                Command =
                        string.Format(@"GRANT EXECUTE ON PROCEDURE SP_GET_VERZIOK TO BABILON");

                _DBPort.ExecuteCommand(Command, false, 10);

                // Registration happens before `_commit`, so if it fails the catch block also rolls
                // back the altered procedure.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_GET_VERZIOK_FRISSITES);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_GET_VERZIOK_FRISSITES sikeres");
            }
            catch (Exception ex)
            {
                // The transaction is rolled back before logging, and the original exception is
                // kept inside the `DBException` so the caller sees why the step failed.
                _rollback();
                LogException(ex, "SP_GET_VERZIOK_FRISSITES", "Hiba az SP_GET_VERZIOK tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        #endregion TÁROLT ELJÁRÁSOK FRISSSÍTÉSE

        #region ESZKOZ_SEGED TÁBLA ADATOK KITÖLTÉSE

        /// <summary>
        /// ESZKOZ_SEGED tábla frissítése CSATLAKOZAS_ID oszloppal
        /// </summary>
        public void ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_OSZLOP_LETREHOZAS()
        {
            // The added column is nullable, so existing ESZKOZ_SEGED rows hold null in it until
            // `ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_ADAT_FRISSITES` fills it.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_SEGED_TABLA tábla frissítése CSATLAKOZAS_ID oszloppal");

                _beginTransaction(true);

                string Command =
                        string.Format(@"alter table ESZKOZ_SEGED
  add CSATLAKOZAS_ID int32");

                // Runs the single ALTER TABLE statement.
                _DBPort.ExecuteCommand(Command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_OSZLOP_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                // Same failure path as every other step: roll back, log with the step name,
                // rethrow as `DBException`.
                _rollback();
                LogException(ex, "ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_OSZLOP_LETREHOZAS", "Hiba az ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID adat frissítése
        /// </summary>
        public void ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_ADAT_FRISSITES()
        {
            // Needs the CSATLAKOZAS_ID column added by the previous step; without it every UPDATE
            // built below fails and the step is rolled back.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID adat frissítése");

                _beginTransaction(true);

                // The repository is built with a `RepositoryInfo` that wraps this DM instance.
                CsatlakozasRepository _CsatlakozasLogic = new CsatlakozasRepository(new RepositoryInfo(this));

                // `CsatlakozasLekerdezes` supplies the connections whose ids are copied below.
                List<DBCsatlakozas> CsatlakozasLista = _CsatlakozasLogic.CsatlakozasLekerdezes();

                List<string> Commands = new List<string>();

                // Builds one UPDATE per connection, copying its Id onto the eszkoz_seged row whose
                // eszkoz_id is the connection's device id. For example, connection 5 on device 12
                // gives `update eszkoz_seged t1 set t1.csatlakozas_id = 5 where t1.eszkoz_id =
                // 12`. An empty list yields no commands, and rows with no matching connection keep
                // null. Two connections on one device produce two updates of the same row, and a
                // null Eszkoz throws here and rolls the step back.
                foreach (DBCsatlakozas Csatlakozas in CsatlakozasLista)
                {
                    Commands.Add(string.Format("update eszkoz_seged t1 set t1.csatlakozas_id = {0} where t1.eszkoz_id = {1}", Csatlakozas.Id, Csatlakozas.Eszkoz.Id));
                }

                // All collected updates are handed over at once, before the step is registered and
                // committed.
                _DBPort.ExecuteCommandList(Commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_ADAT_FRISSITES);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_ADAT_FRISSITES sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_ADAT_FRISSITES", "Hiba az ESZKOZ_SEGED_TABLA_CSATLAKOZAS_ID_ADAT_FRISSITES eljárásban");
                throw new DBException(ex);
            }
        }

        #endregion ESZKOZ_SEGED TÁBLA ADATOK KITÖLTÉSE

        #region ESZKOZ TÁBLA BŐVÍTÉSE TELEFONSZÁM OSZLOPPAL

        /// <summary>
        /// ESZKOZ tábla frissítése TELEFONSZAM oszloppal
        /// </summary>
        public void ESZKOZ_TABLA_TELEFONSZAM_OSZLOP_LETREHOZAS()
        {
            // TELEFONSZAM is added as a nullable STRING_32 column. It must exist before
            // `SP_I_ESZKOZ_FRISSITES_2` and `SP_U_ESZKOZ_FRISSITES` run, because both procedure
            // bodies write it.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ tábla frissítése TELEFONSZAM oszloppal");

                _beginTransaction(true);

                // Existing devices get null in the new column.
                string Command =
                        string.Format(@"alter table ESZKOZ add TELEFONSZAM STRING_32");

                _DBPort.ExecuteCommand(Command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_TABLA_TELEFONSZAM_OSZLOP_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_TABLA_TELEFONSZAM_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "ESZKOZ_TABLA_TELEFONSZAM_OSZLOP_LETREHOZAS", "Hiba az ESZKOZ_TABLA_TELEFONSZAM_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// SP_I_ESZKOZ tárolt eljárás frissítése
        /// </summary>
        public void SP_I_ESZKOZ_FRISSITES_2()
        {
            // Replaces the body of SP_I_ESZKOZ so that it takes and stores a phone number.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_ESZKOZ tárolt eljárás frissítése");

                _beginTransaction(true);

                // The procedure refuses to insert when a non-deleted device (d = 0) has the same
                // gyari_szam and hardver: it returns ERROR 1 with ID 0 and exits. Otherwise it
                // takes the next ID from gen_eszkoz_id and inserts the row. szoftver, build, the
                // three counters, d and s are set to 0, and gyartasi_ido gets a fixed literal. It
                // then returns ERROR 0 with the new ID. A deleted device with the same pair does
                // not block the insert.
                string Command =
                        string.Format(@"ALTER PROCEDURE SP_I_ESZKOZ (
    PAR_GYARI_SZAM BIGINT,
    PAR_HARDVER VARCHAR(250),
    PAR_ESZKOZ_TIPUS_ID INTEGER,
    PAR_NEV VARCHAR(250),
    PAR_MEGJEGYZES VARCHAR(1000),
    PAR_TELEFONSZAM VARCHAR(32),
    PAR_ZONA_ID INTEGER,
    PAR_CSATORNA_ID INTEGER,
    PAR_APA_ID BIGINT,
    PAR_DATUM_IDO TIMESTAMP)
RETURNS (
    ERROR INTEGER,
    ID BIGINT)
AS
DECLARE VARIABLE VAR_ESZKOZ_ID INTEGER;
begin
     ID = 0;
     ERROR = 0;
     select first 1 t1.id from eszkoz t1
     where (t1.d = 0 and t1.gyari_szam = :par_gyari_szam and t1.hardver = :par_hardver) into :VAR_ESZKOZ_ID;
     if (:VAR_ESZKOZ_ID is not null) then
     begin
        error = 1;
        suspend;
        exit;
     end

  ID =  gen_id(gen_eszkoz_id,1);
  insert into eszkoz (id, gyari_szam, hardver, szoftver, build, gyartasi_ido, eszkoz_tipus_id, nev, megjegyzes, telefonszam, zona_id,
  csatorna_id, apa_id, ujraindulasok_szama, kuldott_csomagok, fogadott_csomagok, datum_ido, d, s)
  values (:ID, :par_gyari_szam, :par_hardver, 0, 0, '2000.01.01. 01:01', :par_eszkoz_tipus_id, :par_nev, :par_megjegyzes, :par_telefonszam,
   :par_zona_id, :par_csatorna_id, :par_apa_id, 0, 0, 0, :par_datum_ido, 0, 0);
  suspend;
END");

                // The procedure is altered before it is granted.
                _DBPort.ExecuteCommand(Command, false, 10);

                // Gives the BABILON user execute rights on SP_I_ESZKOZ.
                Command =
                        string.Format(@"GRANT EXECUTE ON PROCEDURE SP_I_ESZKOZ TO BABILON");

                _DBPort.ExecuteCommand(Command, false, 10);

                // Registered inside the try block so a failure still triggers the rollback.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_ESZKOZ_FRISSITES_2);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_ESZKOZ frissítése sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_I_ESZKOZ_FRISSITES_2", "Hiba az SP_I_ESZKOZ tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// SP_U_ESZKOZ tárolt eljárás frissítése
        /// </summary>
        public void SP_U_ESZKOZ_FRISSITES()
        {
            // Replaces the body of SP_U_ESZKOZ so that it also updates the phone number.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_U_ESZKOZ tárolt eljárás frissítése");

                _beginTransaction(true);

                // Updates only the editable fields of the device with PAR_ID: nev, megjegyzes,
                // telefonszam, zona_id, csatorna_id, apa_id and datum_ido. No duplicate check is
                // made, and ERROR is 0 even when no row has that id, so ERROR cannot tell a
                // missing device from a successful update. gyari_szam, hardver and the counters
                // are left untouched.
                string Command =
                        string.Format(@"ALTER PROCEDURE SP_U_ESZKOZ (
    PAR_ID BIGINT,
    PAR_NEV VARCHAR(250),
    PAR_MEGJEGYZES VARCHAR(1000),
    PAR_TELEFONSZAM VARCHAR(32),
    PAR_ZONA_ID INTEGER,
    PAR_CSATORNA_ID INTEGER,
    PAR_APA_ID BIGINT,
    PAR_DATUM_IDO TIMESTAMP)
RETURNS (
    ERROR INTEGER)
AS
DECLARE VARIABLE VAR_ESZKOZ_ID INTEGER;
begin
    error = 0;
    
  update eszkoz t1 set t1.nev = :par_nev, t1.megjegyzes = :par_megjegyzes, t1.telefonszam = :par_telefonszam,
  t1.zona_id = :par_zona_id, t1.csatorna_id = :par_csatorna_id,
  t1.apa_id = :par_apa_id, t1.datum_ido = :par_datum_ido where t1.id = :par_id;
  error = 0;
  suspend;
END");

                // The procedure is altered before it is granted.
                _DBPort.ExecuteCommand(Command, false, 10);

                Command =
                        string.Format(@"GRANT EXECUTE ON PROCEDURE SP_U_ESZKOZ TO BABILON");

                // Gives the BABILON user execute rights on SP_U_ESZKOZ.
                _DBPort.ExecuteCommand(Command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_ESZKOZ_FRISSITES);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_ESZKOZ frissítése sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_U_ESZKOZ_FRISSITES", "Hiba az SP_U_ESZKOZ tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        #endregion ESZKOZ TÁBLA BŐVÍTÉSE TELEFONSZÁM OSZLOPPAL

        #region PROGRAM MODUL TÁBLA LÉTREHOZÁSA

        /// <summary>
        /// PROGRAM_MODUL tábla létrehozása
        /// </summary>
        public void PROGRAM_MODUL_TABLA_LETREHOZAS()
        {
            // PROGRAM_MODUL gets no generator or trigger. Every column is NOT NULL, so each insert
            // must supply ID and all other values itself.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "PROGRAM_MODUL tábla létrehozása");

                _beginTransaction(true);

                List<string> Commands = new List<string>();

                // The table is created first, because the constraint and the grant that follow
                // refer to it.
                Commands.Add(
                        @"CREATE TABLE PROGRAM_MODUL (
                ID                      INT32 NOT NULL,               
                NEV                     STRING_1000 NOT NULL,                
                MEGJEGYZES              STRING_8192 NOT NULL,
                APA_ID                  INT32 NOT NULL,           
                AKTIV                   SMALLINT NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                D                       SMALLINT NOT NULL,
                S                       SMALLINT NOT NULL               
                );");

                // The primary key makes a second row with the same ID fail.
                Commands.Add("ALTER TABLE PROGRAM_MODUL ADD CONSTRAINT PK_PROGRAM_MODUL PRIMARY KEY (ID)");
                // With GRANT OPTION, BABILON may pass its rights on this table to other users.
                Commands.Add("GRANT ALL ON PROGRAM_MODUL TO BABILON WITH GRANT OPTION");

                // All three statements go in one call, in list order.
                _DBPort.ExecuteCommandList(Commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.PROGRAM_MODUL_TABLA_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> PROGRAM_MODUL_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "PROGRAM_MODUL_TABLA_LETREHOZAS", "Hiba az PROGRAM_MODUL tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        #endregion PROGRAM MODUL TÁBLA LÉTREHOZÁSA

        #region ESZKOZ_TIPUS TÁBLA BŐVÍTÉSE AKTÍV OSZLOPPAL

        /// <summary>
        /// ESZKOZ TIPUS tábla frissítése AKTIV oszloppal
        /// </summary>
        public void ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_LETREHOZAS()
        {
            // AKTIV is added as nullable, so existing ESZKOZ_TIPUS rows hold null until
            // `ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_INICIALIZALAS` runs.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ TIPUS tábla frissítése AKTIV oszloppal");

                _beginTransaction(true);

                string Command =
                        string.Format(@"alter table ESZKOZ_TIPUS add AKTIV SMALLINT");

                _DBPort.ExecuteCommand(Command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_LETREHOZAS", "Hiba az ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// ESZKOZ TIPUS tábla AKTIV oszlop inicializálása
        /// </summary>
        public void ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_INICIALIZALAS()
        {
            // Needs the AKTIV column from `ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_LETREHOZAS`.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ TIPUS tábla AKTIV oszlop inicializálása");

                _beginTransaction(true);

                // Reads every row, including those with d above 0, so each existing type receives
                // an AKTIV value.
                string selectCommand = string.Format(@"select t1.id, t1.d from ESZKOZ_TIPUS t1");
                DataTable dataTable = _DBPort.ReadDataTable(selectCommand);

                List<string> Commands = new List<string>();

                // AKTIV is set to the inverse of the D flag: D = 0 gives aktiv = 1, and any D
                // above 0 gives aktiv = 0. For example, row ID 7 with D 1 yields `update
                // eszkoz_tipus t1 set t1.aktiv = 0 where t1.id = 7`. A D that `byte.Parse` cannot
                // read, such as a negative SMALLINT, throws and the step is rolled back.
                foreach (DataRow row in dataTable.Rows)
                {
                    Commands.Add(string.Format(@"update eszkoz_tipus t1 set t1.aktiv = {0} where t1.id = {1}", (byte.Parse(row["D"].ToString()) > 0 ? 0 : 1), int.Parse(row["ID"].ToString())));
                }

                // An empty table yields an empty command list, and the step is still registered.
                _DBPort.ExecuteCommandList(Commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_INICIALIZALAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_INICIALIZALAS", "Hiba az ESZKOZ_TIPUS_TABLA_AKTIV_OSZLOP_INICIALIZALAS eljárásban");
                throw new DBException(ex);
            }
        }

        #endregion ESZKOZ_TIPUS TÁBLA BŐVÍTÉSE AKTÍV OSZLOPPAL

        #region TERULET TÁBLA LÉTREHOZÁSA

        /// <summary>
        /// TERULET tábla létrehozása
        /// </summary>
        public void TERULET_TABLA_LETREHOZAS()
        {
            // Creates the generators, then the table, key and triggers, in the order their
            // dependencies need: the triggers call the generators and refer to the table.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "TERULET tábla létrehozása");

                _beginTransaction(true);

                List<string> Commands = new List<string>();

                // GEN_TERULET_ID is set to 100, so the first id taken with `GEN_ID(..., 1)` is
                // 101.
                Commands.Add(
                        @"CREATE GENERATOR GEN_TERULET_ID");
                Commands.Add(
                        @"SET GENERATOR GEN_TERULET_ID TO 100");

                // The version generator starts at 0, so the first row written gets VERZIO 1.
                Commands.Add(
                        @"CREATE GENERATOR GEN_TERULET_VERZIO");
                Commands.Add(
                        @"SET GENERATOR GEN_TERULET_VERZIO TO 0");

                // VERZIO is NOT NULL, yet inserts need not supply it, because TERULET_BI assigns
                // it before the row is stored.
                Commands.Add(
                        @"CREATE TABLE TERULET (
                ID                      UINT32 NOT NULL,
                NEV                     STRING_1000,                
                MEGJEGYZES              STRING_1000,
                TIPUS                   INT32 NOT NULL,
                KEP                     BLOB_512,
                VERZIO                  UINT32 NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                D                       SMALLINT NOT NULL,
                S                       SMALLINT NOT NULL               
                );");
                
                // The primary key rejects duplicate IDs.
                Commands.Add("ALTER TABLE TERULET ADD CONSTRAINT PK_TERULET PRIMARY KEY (ID)");

                // The insert trigger draws an ID from GEN_TERULET_ID only when none is given. It
                // always overwrites VERZIO with the next version number, so any VERZIO passed in
                // an INSERT is replaced.
                Commands.Add(
                        @"CREATE TRIGGER TERULET_BI FOR TERULET
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_TERULET_ID,1);   
                NEW.VERZIO = GEN_ID(GEN_TERULET_VERZIO,1);            
                END");

                // The update trigger bumps VERZIO only when the UPDATE left it unchanged. For
                // example, a row at VERZIO 4 with the generator at 9 gets VERZIO 10 after a plain
                // update, while an UPDATE that sets VERZIO to another value keeps that value.
                Commands.Add(
                        @"CREATE TRIGGER TERULET_BU FOR TERULET
                ACTIVE BEFORE UPDATE POSITION 0
                AS
                BEGIN
                IF (OLD.VERZIO = NEW.VERZIO) THEN
                    NEW.VERZIO = GEN_ID(GEN_TERULET_VERZIO,1);  
                END");

                // Grants all rights on TERULET to BABILON, who may pass them on.
                Commands.Add("GRANT ALL ON TERULET TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(Commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.TERULET_TABLA_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> TERULET_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "TERULET_TABLA_LETREHOZAS", "Hiba az TERULET tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        #endregion TERULET TÁBLA LÉTREHOZÁSA

        #region SP_I_TERULET LÉTREHOZÁSA

        /// <summary>
        /// SP_I_TERULET tárolt eljárás létrehozása
        /// </summary>
        public void SP_I_TERULET_LETREHOZAS()
        {
            // Needs TERULET and GEN_TERULET_ID from `TERULET_TABLA_LETREHOZAS`, since the
            // procedure body refers to both.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_TERULET tárolt eljárás létrehozása");

                _beginTransaction(true);

                // Names must be unique, ignoring case, among non-deleted rows. If a row named 'a1'
                // has d = 0, inserting 'A1' returns ERROR 1 and ID 0 and adds nothing. Otherwise
                // the procedure takes the ID from gen_terulet_id itself, so TERULET_BI skips its
                // ID branch but still sets VERZIO. A deleted row with the same name does not block
                // the insert.
                string Command =
                        string.Format(@"CREATE PROCEDURE SP_I_TERULET (
    PAR_NEV VARCHAR(1000),
    PAR_MEGJEGYZES VARCHAR(1000),
    PAR_TIPUS INTEGER,    
    PAR_KEP BLOB SUB_TYPE 0 SEGMENT SIZE 512,    
    PAR_DATUM_IDO TIMESTAMP)
RETURNS (
    ERROR INTEGER,
    ID BIGINT)
AS
DECLARE VARIABLE VAR_TERULET_ID BIGINT;
begin
     ID = 0;
     ERROR = 0;
     select first 1 t1.id from terulet t1
     where ((t1.d = 0) and (upper (t1.nev) = upper (:par_nev))) into :VAR_TERULET_ID;
     if (:VAR_TERULET_ID is not null) then
     begin
        error = 1;
        suspend;
        exit;
     end     

  ID =  gen_id(gen_terulet_id,1);
  insert into terulet (id, nev, megjegyzes, tipus, kep, datum_ido, d, s)
  values (:ID, :par_nev, :par_megjegyzes, :par_tipus, :par_kep, :par_datum_ido, 0, 0);
  suspend;
END");

                // The procedure is created before it is granted.
                _DBPort.ExecuteCommand(Command, false, 10);

                Command =
                        string.Format(@"GRANT EXECUTE ON PROCEDURE SP_I_TERULET TO BABILON");

                // Gives the BABILON user execute rights on SP_I_TERULET.
                _DBPort.ExecuteCommand(Command, false, 10);

                // Registered before commit, so a failure here rolls back the new procedure as
                // well.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_TERULET_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_TERULET létrehozás sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_I_TERULET_LETREHOZAS", "Hiba az SP_I_TERULET tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        #endregion SP_I_TERULET LÉTREHOZÁSA

        #region SP_U_TERULET LÉTREHOZÁSA

        /// <summary>
        /// SP_U_TERULET tárolt eljárás létrehozása
        /// </summary>
        public void SP_U_TERULET_LETREHOZAS()
        {
            // Needs TERULET from `TERULET_TABLA_LETREHOZAS`.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_U_TERULET tárolt eljárás létrehozása");

                _beginTransaction(true);

                // The duplicate check skips the row being edited (`t1.id <> :par_id`), so saving
                // an area under its own name, or changing only its case, passes, while another
                // live row with that name returns ERROR 1. datum_ido is not changed. Because
                // VERZIO is not set here, TERULET_BU gives the row a new version on each update.
                // If no row has PAR_ID, nothing changes and ERROR is 0.
                string Command =
                        string.Format(@"CREATE PROCEDURE SP_U_TERULET (
    PAR_ID         BIGINT,
    PAR_NEV VARCHAR(1000),
    PAR_MEGJEGYZES VARCHAR(1000),
    PAR_TIPUS INTEGER,    
    PAR_KEP BLOB SUB_TYPE 0 SEGMENT SIZE 512 
)
    RETURNS (
        ERROR INTEGER)
    AS
    DECLARE VARIABLE VAR_TERULET_ID BIGINT;
    begin
         ERROR = 0;
         select first 1 t1.id from terulet t1
         where ((t1.d = 0) and (upper (t1.nev) = upper (:par_nev)) and (t1.id <> :par_id)) into :VAR_TERULET_ID;
         if (:VAR_TERULET_ID is not null) then
         begin
            ERROR = 1;
            suspend;
            exit;
         end
       
         update terulet t1 set t1.nev = :par_nev, t1.megjegyzes = :par_megjegyzes, t1.tipus = :par_tipus, t1.kep = :par_kep
         where t1.id = :par_id;      
         suspend;
    END");

                // The procedure is created before it is granted.
                _DBPort.ExecuteCommand(Command, false, 10);

                Command =
                        string.Format(@"GRANT EXECUTE ON PROCEDURE SP_U_TERULET TO BABILON");

                // Gives the BABILON user execute rights on SP_U_TERULET.
                _DBPort.ExecuteCommand(Command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_TERULET_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_TERULET létrehozás sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_U_TERULET_LETREHOZAS", "Hiba az SP_U_TERULET tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        #endregion SP_U_TERULET LÉTREHOZÁSA

        #region PROGRAM_FUNKCIO TÁBLA BŐVÍTÉSE AKTÍV OSZLOPPAL

        /// <summary>
        /// PROGRAM_FUNKCIO tábla frissítése AKTIV oszloppal
        /// </summary>
        public void PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_LETREHOZAS()
        {
            // AKTIV is added as nullable, so existing PROGRAM_FUNKCIO rows hold null until
            // `PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_INICIALIZALAS` runs.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "PROGRAM_FUNKCIO tábla frissítése AKTIV oszloppal");

                _beginTransaction(true);

                string Command =
                        string.Format(@"alter table PROGRAM_FUNKCIO add AKTIV SMALLINT");

                _DBPort.ExecuteCommand(Command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_LETREHOZAS", "Hiba az PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// PROGRAM_FUNKCIO tábla AKTIV oszlop inicializálása
        /// </summary>
        public void PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_INICIALIZALAS()
        {
            // Needs the AKTIV column from `PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_LETREHOZAS`.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "PROGRAM_FUNKCIO tábla AKTIV oszlop inicializálása");

                _beginTransaction(true);

                // Reads every row regardless of its D flag, so each existing function receives an
                // AKTIV value.
                string selectCommand = string.Format(@"select t1.id, t1.d from PROGRAM_FUNKCIO t1");
                DataTable dataTable = _DBPort.ReadDataTable(selectCommand);

                List<string> Commands = new List<string>();

                // Same rule as for ESZKOZ_TIPUS: D = 0 gives aktiv = 1 and D above 0 gives aktiv =
                // 0, so row ID 3 with D 0 yields `set t1.aktiv = 1 where t1.id = 3`. A D that
                // `byte.Parse` cannot read throws, and the step is rolled back.
                foreach (DataRow row in dataTable.Rows)
                {
                    Commands.Add(string.Format(@"update PROGRAM_FUNKCIO t1 set t1.aktiv = {0} where t1.id = {1}", (byte.Parse(row["D"].ToString()) > 0 ? 0 : 1), int.Parse(row["ID"].ToString())));
                }

                // All collected updates run before the step is registered and committed.
                _DBPort.ExecuteCommandList(Commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_INICIALIZALAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_INICIALIZALAS", "Hiba az PROGRAM_FUNKCIO_TABLA_AKTIV_OSZLOP_INICIALIZALAS eljárásban");
                throw new DBException(ex);
            }
        }

        #endregion PROGRAM_FUNKCIO TÁBLA BŐVÍTÉSE AKTÍV OSZLOPPAL

        #region ESEMENY TÁBLA BŐVÍTÉSE REKORD_ID OSZLOPPAL

        /// <summary>
        /// ESEMENY tábla frissítése REKORD_ID oszloppal
        /// </summary>
        public void ESEMENY_TABLA_REKORD_ID_OSZLOP_LETREHOZAS()
        {
            // REKORD_ID is added as a nullable UINT32 column. Existing ESEMENY rows keep null in
            // it, since no data step fills it.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESEMENY tábla frissítése REKORD_ID oszloppal");

                _beginTransaction(true);

                string Command =
                        string.Format(@"alter table ESEMENY add REKORD_ID UINT32");

                // Runs the single ALTER TABLE statement.
                _DBPort.ExecuteCommand(Command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESEMENY_TABLA_REKORD_ID_OSZLOP_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESEMENY_TABLA_REKORD_ID_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                // Same failure path as every other step: roll back, log with the step name,
                // rethrow as `DBException`.
                _rollback();
                LogException(ex, "ESEMENY_TABLA_REKORD_ID_OSZLOP_LETREHOZAS", "Hiba az ESEMENY_TABLA_REKORD_ID_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        #endregion ESEMENY TÁBLA BŐVÍTÉSE REKORD_ID OSZLOPPAL

        #endregion adatbázis szintre vonátkozó módosítások
    }
}
