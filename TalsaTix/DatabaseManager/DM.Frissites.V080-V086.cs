/*
 * Schema-upgrade steps on the partial DM class, each a public method that runs one database change
 * and records it as an applied version. Every step follows the same frame: open a transaction,
 * issue its SQL through _DBPort, call AdatbazisVerzioRegisztacio with its own AdatbazisAzonosito
 * value, commit, and log success; any exception rolls back, is logged and is rethrown as a
 * DBException. The steps copy error-list rows into the notification tables, redefine the
 * SP_GET_VERZIOK and SP_I_ESZKOZ procedures, and create the NAPLO_FILE_2, KULDOTT_SMS_FELHASZNALO
 * and FOGADOTT_SMS tables. NAPLO_FILE_2_TABLA_LETREHOZAS must run before
 * SP_I_NAPLO_FILE_2_1_LETREHOZAS, because the procedure inserts into that table and draws ids from
 * its generator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;

namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Copies every error-list row into ERTESITES and FELHASZNALO_ERTESITES, so both tables
        /// must already exist. Consecutive rows that share a timestamp, device and type become one
        /// ERTESITES row with one FELHASZNALO_ERTESITES row per source row. All inserts share one
        /// transaction, so a failure on any row leaves both tables untouched.
        /// </summary>
        public void HIBALISTA_KONVERZIO_ERTESITES_TABLABA() {
            try {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "HIBALISTA_KONVERZIO_ERTESITES_TABLABA");
                // Every insert below and the version registration join this transaction, so they
                // are committed or rolled back together.
                _beginTransaction(true);

                // The previous source row and the notification built from it. They start as fresh
                // instances before the first row and are replaced at the end of each iteration.
                DBHiba aktualisHiba = new DBHiba();
                DBErtesites prevErtesites = new DBErtesites();

                // Only adjacent rows are merged below, so grouping depends on the order this query
                // returns. Matching rows that are not next to each other produce separate
                // ERTESITES rows.
                List<DBHiba> hibalista = new HibalistaRepository(new RepositoryInfo(this)).OsszesHibalistaLekerdezesVerzio();
                foreach(DBHiba hiba in hibalista) {
                    // Builds a notification from the error row. Only some of these fields reach
                    // the SQL below: device, type, message and time for ERTESITES, and user,
                    // states, dates and the deleted flag for FELHASZNALO_ERTESITES.
                    DBErtesites ertesites = new DBErtesites();
                    ertesites.Eszkoz = hiba.Eszkoz;
                    ertesites.Felhasznalo = hiba.Felhasznalo;
                    ertesites.ErtesitesDatumIdo = hiba.DateTime;
                    ertesites.ErtesitesDatumIdoString = hiba.DatumIdoString;
                    ertesites.DateTime = hiba.DateTime;
                    ertesites.DatumIdoString = hiba.DatumIdoString;
                    ertesites.DTEmail = hiba.DTEmail;
                    ertesites.DTOlvasva = hiba.DTOlvasva;
                    ertesites.DTOlvasvaString = hiba.DTOlvasvaString;
                    ertesites.DTSMS = hiba.DTSMS;
                    // The state values are stored as int here and cast again to byte for the
                    // parameters, so they must fit in 0..255.
                    ertesites.EmailAllapot = (int)hiba.EmailAllapot;
                    ertesites.EmailAllapotString = hiba.EmailAllapotString;
                    ertesites.IsDeleted = hiba.IsDeleted;
                    ertesites.IsDeletedString = hiba.IsDeletedString;
                    ertesites.IsEmail = hiba.IsEmail;
                    ertesites.IsOlvasva = hiba.IsOlvasva;
                    ertesites.IsSMS = hiba.IsSMS;
                    ertesites.SMSAllapot = (int)hiba.SMSAllapot;
                    ertesites.SMSAllapotString = hiba.SMSAllapotString;
                    ertesites.Uzenet = hiba.Uzenet;
                    ertesites.Tipus = hiba.Tipus;
                    ertesites.TipusString = hiba.TipusString;
                    ertesites.Verzio = hiba.Verzio;

                    // Same moment, same device id and same type as the previous row means the same
                    // event seen by another user. Example: rows (t1, device 5, type 2, user 10),
                    // (t1, device 5, type 2, user 11), (t2, device 5, type 2, user 10). The first
                    // creates ERTESITES id N plus link (N,10), the second only adds link (N,11),
                    // and the third creates a new ERTESITES row.
                    if(aktualisHiba.DateTime == hiba.DateTime && aktualisHiba.Eszkoz.Id == hiba.Eszkoz.Id && aktualisHiba.Tipus == hiba.Tipus) {
                        // Reuses the id assigned to the previous notification. This works because
                        // prevErtesites is updated at the end of every iteration, whichever branch
                        // ran.
                        ertesites.Id = prevErtesites.Id;

                        List<IDbDataParameter> parameterList2 = new List<IDbDataParameter>();
                        // Per-user link: which notification, which user, and that user's email,
                        // SMS, read and deleted state.
                        parameterList2.Add(_DBPort.CreateDataParameter("@par_ertesites_id", ertesites.Id));
                        parameterList2.Add(_DBPort.CreateDataParameter("@par_felhasznalo_id", ertesites.Felhasznalo.Id));
                        parameterList2.Add(_DBPort.CreateDataParameter("@PAR_EMAIL_ERTESITES_ALLAPOT", (byte)ertesites.EmailAllapot));
                        parameterList2.Add(_DBPort.CreateDataParameter("@PAR_EMAIL_ERTESITES_DATUM_IDO", ertesites.DTEmail));
                        parameterList2.Add(_DBPort.CreateDataParameter("@PAR_SMS_ERTESITES_ALLAPOT", (byte)ertesites.SMSAllapot));
                        parameterList2.Add(_DBPort.CreateDataParameter("@PAR_SMS_ERTESITES_DATUM_IDO", ertesites.DTSMS));
                        parameterList2.Add(_DBPort.CreateDataParameter("@PAR_OLVASVA_DATUM_IDO", ertesites.DTOlvasva));
                        parameterList2.Add(_DBPort.CreateDataParameter("@par_d", (ertesites.IsDeleted ? 1 : 0)));

                        // string.Format with no arguments returns the text unchanged only while it
                        // contains no braces. Adding a literal { or } here would throw
                        // FormatException.
                        string cmd2 = string.Format(@"insert into FELHASZNALO_ERTESITES (ertesites_id, felhasznalo_id, email_allapot, email_datum_ido, sms_allapot, sms_datum_ido, olvasva_datum_ido, d)
        values (@par_ertesites_id, @par_felhasznalo_id, @PAR_EMAIL_ERTESITES_ALLAPOT, @PAR_EMAIL_ERTESITES_DATUM_IDO, @PAR_SMS_ERTESITES_ALLAPOT, @PAR_SMS_ERTESITES_DATUM_IDO, @PAR_OLVASVA_DATUM_IDO, @PAR_D);");

                        DBPort.ExecuteCommand(cmd2, parameterList2, false, 10);
                    }
                    else {
                        // First row of a new group: insert the shared ERTESITES row, read back its
                        // id, then link the row's user to it.
                        int id = 0;
                        List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
                        parameterList.Add(_DBPort.CreateDataParameter("@par_eszkoz_id", ertesites.Eszkoz.Id));
                        parameterList.Add(_DBPort.CreateDataParameter("@par_tipus", ertesites.Tipus));
                        parameterList.Add(_DBPort.CreateDataParameter("@par_uzenet", ertesites.Uzenet));
                        // The SMS text column gets the same message as the main text.
                        parameterList.Add(_DBPort.CreateDataParameter("@par_sms_uzenet", ertesites.Uzenet));
                        // One parameter feeds both ertesites_datum_ido and datum_ido, so both
                        // columns hold the error's timestamp. The d column is always written as 0,
                        // while the link row carries the source's deleted flag.
                        parameterList.Add(_DBPort.CreateDataParameter("@par_datum_ido", ertesites.DateTime));
                        // Receives the id from the returning clause. It must stay the last
                        // parameter, because the value is read back by position as the list's last
                        // element.
                        parameterList.Add(_DBPort.CreateDataParameter("@par_id", id, DbType.Int32, ParameterDirection.ReturnValue));

                        string cmd = string.Format(@"insert into ERTESITES (eszkoz_id, tipus, uzenet, sms_uzenet, ertesites_datum_ido, datum_ido, d)
values (@par_eszkoz_id, @par_tipus, @par_uzenet, @par_sms_uzenet, @par_datum_ido, @par_datum_ido, 0) returning id;");

                        DBPort.ExecuteCommand(cmd, parameterList, false, 10);
                        // The returned id arrives as an object, so it is converted through its
                        // string form. If the value does not parse as an int, the exception ends
                        // the loop and rolls back every row.
                        ertesites.Id = int.Parse(parameterList[parameterList.Count - 1].Value.ToString());
                        parameterList.Clear();

                        parameterList = new List<IDbDataParameter>();
                        // Same link insert as in the merging branch, now pointing at the freshly
                        // created notification id.
                        parameterList.Add(_DBPort.CreateDataParameter("@par_ertesites_id", ertesites.Id));
                        parameterList.Add(_DBPort.CreateDataParameter("@par_felhasznalo_id", ertesites.Felhasznalo.Id));
                        parameterList.Add(_DBPort.CreateDataParameter("@PAR_EMAIL_ERTESITES_ALLAPOT", (byte)ertesites.EmailAllapot));
                        parameterList.Add(_DBPort.CreateDataParameter("@PAR_EMAIL_ERTESITES_DATUM_IDO", ertesites.DTEmail));
                        parameterList.Add(_DBPort.CreateDataParameter("@PAR_SMS_ERTESITES_ALLAPOT", (byte)ertesites.SMSAllapot));
                        parameterList.Add(_DBPort.CreateDataParameter("@PAR_SMS_ERTESITES_DATUM_IDO", ertesites.DTSMS));
                        parameterList.Add(_DBPort.CreateDataParameter("@PAR_OLVASVA_DATUM_IDO", ertesites.DTOlvasva));
                        parameterList.Add(_DBPort.CreateDataParameter("@par_d", (ertesites.IsDeleted ? 1 : 0)));
                        string cmd3 = string.Format(@"insert into FELHASZNALO_ERTESITES (ertesites_id, felhasznalo_id, email_allapot, email_datum_ido, sms_allapot, sms_datum_ido, olvasva_datum_ido, d)
        values (@par_ertesites_id, @par_felhasznalo_id, @PAR_EMAIL_ERTESITES_ALLAPOT, @PAR_EMAIL_ERTESITES_DATUM_IDO, @PAR_SMS_ERTESITES_ALLAPOT, @PAR_SMS_ERTESITES_DATUM_IDO, @PAR_OLVASVA_DATUM_IDO, @PAR_D);");

                        DBPort.ExecuteCommand(cmd3, parameterList, false, 10);

                    }
                    // Stores this row and its notification for the next comparison. Without this,
                    // rows would never merge and the reused id would be stale.
                    aktualisHiba = hiba;
                    prevErtesites = ertesites;
                }




                // The version is registered inside the same transaction, so it is recorded only if
                // the whole conversion commits.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.HIBALISTA_KONVERZIO_ERTESITES_TABLABA);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> HIBALISTA_KONVERZIO_ERTESITES_TABLABA sikeres");
            }
            catch(Exception ex) {
                // Rolls back all notification and link rows inserted so far before the error is
                // reported.
                _rollback();
                LogException(ex, "HIBALISTA_KONVERZIO_ERTESITES_TABLABA", "Hiba az HIBALISTA_KONVERZIO_ERTESITES_TABLABA eljárásban");
                // Callers receive a DBException wrapping the original error, after it has already
                // been logged here.
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Redefines the selectable procedure SP_GET_VERZIOK so it reports the current value of
        /// each version generator, now including rows for ERTESITES and FELHASZNALO_ERTESITES.
        /// </summary>
        public void SP_GET_VERZIOK_FRISSITES_3() {
            try {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "SP_GET_VERZIOK tárolt eljárás frissítése harmadszor");
                _beginTransaction(true);


// ALTER requires the procedure to already exist. Each block emits one row: gen_id(generator, 0)
// reads the generator without changing it, and suspend outputs the row. ID counts from 0, giving
// 25 rows with ids 0 to 24, CSATORNA first and FELHASZNALO_ERTESITES last. A new entry keeps the
// ID = ID + 1 step after its suspend so the following ids stay consecutive.
string cmd = string.Format(@"ALTER PROCEDURE SP_GET_VERZIOK 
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

     NEV = 'TERULET';
     ERTEK =  gen_id(gen_terulet_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'ERTESITES';
     ERTEK =  gen_id(gen_ertesites_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'FELHASZNALO_ERTESITES';
     ERTEK =  gen_id(gen_felhasznalo_ertesites_ver,0);
     suspend;
     ID = ID + 1;

END");

                // The redefinition runs first; the grant is reissued afterwards in the same
                // transaction.
                _DBPort.ExecuteCommand(cmd, false, 10);
                // Gives the BABILON user the right to execute the procedure.
                cmd = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_GET_VERZIOK TO BABILON");
                _DBPort.ExecuteCommand(cmd, false, 10);

                // Recorded with its own identifier, so this third revision counts as a separate
                // applied version.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_GET_VERZIOK_FRISSITES_3);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_GET_VERZIOK_FRISSITES_3 sikeres");
            }
            catch(Exception ex) {
                _rollback();
                LogException(ex, "SP_GET_VERZIOK_FRISSITES_3", "Hiba az SP_GET_VERZIOK tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates the NAPLO_FILE_2 table together with its id generator, key, device foreign key,
        /// lookup index, id-filling trigger and permissions.
        /// </summary>
        public void NAPLO_FILE_2_TABLA_LETREHOZAS()
        {
            try {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "NAPLO_FILE_2 tábla létrehozása");
                _beginTransaction(true);

                // The statements run in list order, and later ones depend on earlier ones:
                // constraints and index need the table, and the trigger needs both the table and
                // the generator.
                List<string> cmdList = new List<string>();
                // The generator starts at 0, so the first id it hands out is 1.
                cmdList.Add("CREATE GENERATOR GEN_NAPLO_FILE_2_ID");
                cmdList.Add("SET GENERATOR GEN_NAPLO_FILE_2_ID TO 0");
                // Column types such as UINT32, BYTE, DATETIME and BLOB_32 are domains that must
                // already exist in the database, or CREATE TABLE fails.
                cmdList.Add(@"CREATE TABLE NAPLO_FILE_2 (
                ID                      UINT32 NOT NULL,
                ESZKOZ_ID               UINT32 NOT NULL,
                SORSZAM                 UINT32 NOT NULL, 
                OLVASASI_INDEX          UINT32 NOT NULL, 
                DATUM_IDO               DATETIME NOT NULL,         
                BEJEGYZESEK_SZAMA       BYTE NOT NULL,
                BEJEGYZESEK_HOSSZA      INT32 NOT NULL,
                SZOFTVER_VERZIO         BYTE NOT NULL,       
                CRC_ADD                 BYTE NOT NULL,
                CRC_XOR                 BYTE NOT NULL,            
                SERULT                  SMALLINT NOT NULL,
                FOGADAS_DATUM_IDO       DATETIME NOT NULL,
                ADAT                    BLOB_32
                );");
                cmdList.Add(@"ALTER TABLE NAPLO_FILE_2 ADD CONSTRAINT PK_NAPLO_FILE_2 PRIMARY KEY (ID)");
                // Each row must refer to an existing ESZKOZ row. A changed device id cascades to
                // these rows, and deleting a device sets ESZKOZ_ID to its default.
                cmdList.Add(@"ALTER TABLE NAPLO_FILE_2 ADD CONSTRAINT FK_NAPLO_FILE_2 FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // Supports lookups by device and time range.
                cmdList.Add(string.Format(@"CREATE ASCENDING INDEX NAPLO_FILE_2_IDX1 ON NAPLO_FILE_2 (ESZKOZ_ID,DATUM_IDO);"));
                // Fills ID from the generator only when the insert leaves it null, so inserts that
                // supply their own id keep it.
                cmdList.Add(@"CREATE TRIGGER NAPLO_FILE_2_BI FOR NAPLO_FILE_2
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_NAPLO_FILE_2_ID,1);                 
                END");
                cmdList.Add(@"GRANT ALL ON NAPLO_FILE_2 TO BABILON WITH GRANT OPTION");

                // Runs the whole list through the enumerator. If one statement fails, the catch
                // block rolls back the transaction.
                _DBPort.ExecuteCommandList(cmdList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_FILE_2_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_FILE_2_TABLA_LETREHOZAS sikeres");
            }
            catch(Exception ex) {
                _rollback();
                LogException(ex, "NAPLO_FILE_2_TABLA_LETREHOZAS", "Hiba a NAPLO_FILE_2 tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates SP_I_NAPLO_FILE_2_1, which inserts one NAPLO_FILE_2 row and returns its new id.
        /// It depends on the table and generator created by NAPLO_FILE_2_TABLA_LETREHOZAS.
        /// </summary>
        public void SP_I_NAPLO_FILE_2_1_LETREHOZAS() {
            try {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "SP_I_NAPLO_FILE_2_1 tárolt eljárás létrehozása");
                _beginTransaction(true);

                // The procedure takes the id from gen_naplo_file_2_id itself, so the trigger's
                // null check does not fire, and suspend returns that id as one row for the caller
                // to select. The parameters use wider types than the columns, BIGINT for UINT32
                // and SMALLINT for BYTE, so the column domains decide which values are accepted.
                // PAR_ADAT is a binary blob of sub type 0.
                string cmd = string.Format(@"CREATE PROCEDURE SP_I_NAPLO_FILE_2_1 (
    PAR_ESZKOZ_ID BIGINT,
    PAR_SORSZAM BIGINT,
    PAR_OLVASASI_INDEX BIGINT,
    PAR_DATUM_IDO TIMESTAMP,
    PAR_BEJEGYZESEK_SZAMA SMALLINT,
    PAR_BEJEGYZESEK_HOSSZA INTEGER,    
    PAR_SZOFTVER_VERZIO SMALLINT,
    PAR_CRC_ADD SMALLINT,
    PAR_CRC_XOR SMALLINT,
    PAR_SERULT SMALLINT,
    PAR_FOGADAS_DATUM_IDO TIMESTAMP,
    PAR_ADAT BLOB SUB_TYPE 0 SEGMENT SIZE 32)
RETURNS (
    ID BIGINT)
AS
begin
     ID =  gen_id(gen_naplo_file_2_id,1);

     insert into naplo_file_2 (id, eszkoz_id, sorszam, olvasasi_index, datum_ido, bejegyzesek_szama, bejegyzesek_hossza, szoftver_verzio, crc_add, crc_xor, serult, fogadas_datum_ido, adat)
     values (:ID, :par_eszkoz_id, :par_sorszam, :PAR_OLVASASI_INDEX, :PAR_DATUM_IDO, :par_bejegyzesek_szama, 
:PAR_BEJEGYZESEK_HOSSZA, :PAR_SZOFTVER_VERZIO, :PAR_CRC_ADD, :PAR_CRC_XOR, :PAR_SERULT, :par_fogadas_datum_ido,
:par_adat);
  suspend;
END");

                // CREATE fails if the procedure already exists, which aborts the step and rolls it
                // back.
                _DBPort.ExecuteCommand(cmd, false, 10);
                cmd = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_I_NAPLO_FILE_2_1 TO BABILON");
                _DBPort.ExecuteCommand(cmd, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_NAPLO_FILE_2_1_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_NAPLO_FILE_2_1_LETREHOZAS sikeres");
            }
            catch(Exception ex) {
                _rollback();
                LogException(ex, "SP_I_NAPLO_FILE_2_1_LETREHOZAS", "Hiba az SP_I_NAPLO_FILE_2_1 tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Redefines SP_I_ESZKOZ so that a device matching a live one is refused instead of
        /// inserted.
        /// </summary>
        public void SP_I_ESZKOZ_FRISSITES_3()
        {
            try {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "SP_I_ESZKOZ tárolt eljárás frissítése harmadszor");
                _beginTransaction(true);

// Looks for a row with d = 0 and the same serial number and device type. If one exists, the
// procedure returns ERROR = 1 and ID = 0 and exits without inserting. Otherwise it takes a new id
// from gen_eszkoz_id, inserts fixed start values (0 for szoftver, build, the counters, d and s,
// plus a constant gyartasi_ido), and returns ERROR = 0 with that id. Example: serial 1234 of type
// 3 already live returns (1, 0); if that row has d = 1, a new row is inserted.
string cmd = string.Format(@"ALTER PROCEDURE SP_I_ESZKOZ(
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
     where (t1.d = 0 and t1.gyari_szam = :par_gyari_szam and t1.eszkoz_tipus_id = :PAR_ESZKOZ_TIPUS_ID) into :VAR_ESZKOZ_ID;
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
END
");

                // ALTER keeps the procedure name, so callers keep working; the grant that follows
                // is reissued within the same transaction.
                _DBPort.ExecuteCommand(cmd, false, 10);
                cmd = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_I_ESZKOZ TO BABILON");
                _DBPort.ExecuteCommand(cmd, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_ESZKOZ_FRISSITES_3);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_ESZKOZ_FRISSITES_3 sikeres");
            }
            catch(Exception ex) {
                _rollback();
                LogException(ex, "SP_I_ESZKOZ_FRISSITES_3", "Hiba az SP_I_ESZKOZ tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates KULDOTT_SMS_FELHASZNALO, a table of SMS messages with a device, a user, a phone
        /// number, the text and a time, along with its generator, keys, index, trigger and grant.
        /// </summary>
        public void KULDOTT_SMS_FELHASZNALO_TABLA_LETREHOZAS()
        {
            try {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "KULDOTT_SMS_FELHASZNALO tábla létrehozása");
                _beginTransaction(true);

                List<string> cmdList = new List<string>();

                cmdList.Add("CREATE GENERATOR GEN_KULDOTT_SMS_FELHASZNALO_ID");
                cmdList.Add("SET GENERATOR GEN_KULDOTT_SMS_FELHASZNALO_ID TO 0");
                // Every column is NOT NULL, so each row needs a device, user, phone number,
                // message and time. ID is filled in by the trigger below when the insert omits it.
                cmdList.Add(@"CREATE TABLE KULDOTT_SMS_FELHASZNALO (
                ID                      INT32 NOT NULL,  
                ESZKOZ_ID               UINT32 NOT NULL,
                FELHASZNALO_ID          INT32 NOT NULL,
                TELEFONSZAM             STRING_250 NOT NULL,             
                SMS_UZENET              STRING_250 NOT NULL,        
                DATUM_IDO               DATETIME NOT NULL                                
                );");
                cmdList.Add(@"ALTER TABLE KULDOTT_SMS_FELHASZNALO ADD CONSTRAINT PK_KULDOTT_SMS_FELHASZNALO PRIMARY KEY (ID)");
                cmdList.Add(@"ALTER TABLE KULDOTT_SMS_FELHASZNALO ADD CONSTRAINT FK_KULDOTT_SMS_FELHASZNALO_1 FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // The second foreign key ties each row to an existing FELHASZNALO row, with the
                // same cascade and set-default rules as the device key.
                cmdList.Add(@"ALTER TABLE KULDOTT_SMS_FELHASZNALO ADD CONSTRAINT FK_KULDOTT_SMS_FELHASZNALO_2 FOREIGN KEY (FELHASZNALO_ID) REFERENCES FELHASZNALO (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // Index led by DATUM_IDO, so time-range lookups can use it, optionally narrowed by
                // user.
                cmdList.Add(string.Format(@"CREATE ASCENDING INDEX KULDOTT_SMS_FELHASZNALO_IDX1 ON KULDOTT_SMS_FELHASZNALO (DATUM_IDO, FELHASZNALO_ID);"));
                cmdList.Add(@"CREATE TRIGGER KULDOTT_SMS_FELHASZNALO_BI FOR KULDOTT_SMS_FELHASZNALO
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_KULDOTT_SMS_FELHASZNALO_ID,1);                 
                END");
                cmdList.Add(@"GRANT ALL ON KULDOTT_SMS_FELHASZNALO TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(cmdList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KULDOTT_SMS_FELHASZNALO_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> KULDOTT_SMS_FELHASZNALO_TABLA_LETREHOZAS sikeres");
            }
            catch(Exception ex) {
                _rollback();
                LogException(ex, "KULDOTT_SMS_FELHASZNALO_TABLA_LETREHOZAS", "Hiba a KULDOTT_SMS_FELHASZNALO tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

/// <summary>
/// Creates FOGADOTT_SMS, structured like KULDOTT_SMS_FELHASZNALO but without a user column, so it
/// has a device foreign key only.
/// </summary>
public void FOGADOTT_SMS_TABLA_LETREHOZAS()
        {
            try {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "FOGADOTT_SMS tábla létrehozása");
                _beginTransaction(true);

                List<string> cmdList = new List<string>();

                cmdList.Add("CREATE GENERATOR GEN_FOGADOTT_SMS_ID");
                cmdList.Add("SET GENERATOR GEN_FOGADOTT_SMS_ID TO 0");
                // ID comes from GEN_FOGADOTT_SMS_ID through the trigger below when an insert
                // leaves it null.
                cmdList.Add(@"CREATE TABLE FOGADOTT_SMS (
                ID                      INT32 NOT NULL,   
                ESZKOZ_ID               UINT32 NOT NULL,              
                TELEFONSZAM             STRING_250 NOT NULL,             
                SMS_UZENET              STRING_250 NOT NULL,        
                DATUM_IDO               DATETIME NOT NULL                                
                );");
                cmdList.Add(@"ALTER TABLE FOGADOTT_SMS ADD CONSTRAINT PK_FOGADOTT_SMS PRIMARY KEY (ID)");
                cmdList.Add(@"ALTER TABLE FOGADOTT_SMS ADD CONSTRAINT FK_FOGADOTT_SMS_1 FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // Only the time is indexed, so lookups by device alone cannot use this index.
                cmdList.Add(string.Format(@"CREATE ASCENDING INDEX FOGADOTT_SMS_IDX1 ON FOGADOTT_SMS (DATUM_IDO);"));
                cmdList.Add(@"CREATE TRIGGER FOGADOTT_SMS_BI FOR FOGADOTT_SMS
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_FOGADOTT_SMS_ID,1);                 
                END");
                cmdList.Add(@"GRANT ALL ON FOGADOTT_SMS TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(cmdList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FOGADOTT_SMS_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FOGADOTT_SMS_TABLA_LETREHOZAS sikeres");
            }
            catch(Exception ex) {
                _rollback();
                LogException(ex, "FOGADOTT_SMS_TABLA_LETREHOZAS", "Hiba a FOGADOTT_SMS tábla létrehozásakor");
                throw new DBException(ex);
            }
        }
    }
}
