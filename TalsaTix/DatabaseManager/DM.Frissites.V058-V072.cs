/*
 * Applies a series of schema and data upgrades to a Firebird database, one public method per step:
 * a domain, new columns, a table with its generators and triggers, stored procedures, and two data
 * rewrites. Every method follows the same pattern: log at debug level, open a transaction, run its
 * statements through _DBPort, record its step with AdatbazisVerzioRegisztacio using its
 * AdatbazisAzonosito value, commit and log success. Any exception rolls back, is logged and is
 * rethrown wrapped in DBException. Later steps rely on objects from earlier ones: the BOOL_CHAR
 * domain, the AKTIV and SMS_UZENET columns and the ESZKOZ_FELH_ERT table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;




using FirebirdSql.Data.FirebirdClient;

using TalsaTix.Database;
using TalsaTix.Devices;
using TalsaTix.Log;


namespace TalsaTix.DatabaseManager
{
    public partial class DM: IDataProvider, ILog2
    {
        /// <summary>
        /// Creates BOOL_CHAR, a one-character domain that is NOT NULL, defaults to 'F' and rejects
        /// anything but 'T' or 'F'. The AKTIV, SMS and EMAIL columns added later in this class are
        /// declared with it, so this step has to run before them.
        /// </summary>
        public void BOOL_CHAR_DOMAIN_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "BOOL_CHAR_DOMAIN_LETREHOZAS frissítés");

                // Everything up to _commit sits inside the try, so a failure in the DDL or in
                // AdatbazisVerzioRegisztacio lands in the catch and is rolled back, and the
                // success message is never logged.
                _beginTransaction(true);

                List<string> SQL_DOMAINLIST = new List<string>();
                SQL_DOMAINLIST.Add(@"CREATE DOMAIN BOOL_CHAR AS CHAR
                                   DEFAULT 'F' NOT NULL
                                   CHECK(VALUE IN ('T', 'F'));");



                // ExecuteCommandList is given an enumerator, so the statements are consumed in the
                // order they were added to the list.
                _DBPort.ExecuteCommandList(SQL_DOMAINLIST.GetEnumerator());


                // Records this step under its AdatbazisAzonosito value. It runs before _commit, so
                // a failed registration also rolls back the domain.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.BOOL_CHAR_DOMAIN_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> BOOL_CHAR_DOMAIN_LETREHOZAS sikeres");

            }
            catch (Exception ex)
            {
                // The rollback runs before logging and rethrowing. The original exception is kept
                // as the inner cause of the DBException, so callers see one exception type for
                // every failed step.
                _rollback();
                LogException(ex, "BOOL_CHAR_DOMAIN_LETREHOZAS", "Hiba BOOL_CHAR_DOMAIN_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void BEALLITAS_TABLA_AKTIV_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "BEALLITAS_TABLA tábla frissítése AKTIV oszloppal");

                _beginTransaction(true);

                // The column-level DEFAULT 'T' overrides the domain's 'F', so BEALLITAS rows
                // inserted without AKTIV come out active. NOT NULL and the T/F check still come
                // from BOOL_CHAR, which must already exist.
                string SQL = string.Format(
                    "alter table BEALLITAS add AKTIV BOOL_CHAR DEFAULT 'T'");

                _DBPort.ExecuteCommand(SQL, false, 10);


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.BEALLITAS_TABLA_AKTIV_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> BEALLITAS_TABLA_AKTIV_OSZLOP_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "BEALLITAS_TABLA_AKTIV_OSZLOP_LETREHOZAS", "Hiba az BEALLITAS_TABLA_AKTIV_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void BEALLITAS_PC_TABLA_AKTIV_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "BEALLITAS_PC_TABLA tábla frissítése AKTIV oszloppal");

                _beginTransaction(true);

                // Same change as for BEALLITAS: the column default 'T' replaces the domain default
                // 'F' and marks new rows active.
                string SQL = string.Format(
                    "alter table BEALLITAS_PC add AKTIV BOOL_CHAR DEFAULT 'T'");

                _DBPort.ExecuteCommand(SQL, false, 10);


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.BEALLITAS_PC_TABLA_AKTIV_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> BEALLITAS_PC_TABLA_AKTIV_OSZLOP_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "BEALLITAS_PC_TABLA_AKTIV_OSZLOP_LETREHOZAS", "Hiba az BEALLITAS_PC_TABLA_AKTIV_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void SP_BEALLITAS_SET_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_BEALLITAS_SET_2 eljárás létrehozása");

                _beginTransaction(true);

                // Upsert keyed on (ESZKOZ_ID, NEV). When a row exists, only ERTEK and AKTIV are
                // overwritten and PARAMETER_INDEX keeps its old value. Otherwise a row is inserted
                // with the current timestamp and D and S set to 0. The singleton select expects at
                // most one row per pair; Firebird raises an error if more match.
                string SQL = string.Format(
                    @"CREATE PROCEDURE SP_BEALLITAS_SET_2 (
    PAR_ESZKOZ_ID BIGINT,
    PAR_NEV VARCHAR(250),
    PAR_ERTEK VARCHAR(250),
    PAR_PARAMETER_INDEX VARCHAR(32),
    PAR_AKTIV CHAR)
AS
DECLARE VARIABLE ID INTEGER;
DECLARE VARIABLE VAR_NOW TIMESTAMP;
begin
    select t1.id from beallitas t1 where (t1.eszkoz_id = :par_eszkoz_id) and (t1.nev = :par_nev)
    into :id;
    if (:id is not null) then
        begin
            update beallitas set ertek = :par_ertek, aktiv = :par_aktiv where id = :id;
        end
    else
        begin
            select current_timestamp from rdb$database into :var_now;
    
            insert into beallitas (eszkoz_id, nev, ertek, parameter_index, datum_ido, d, s, aktiv)
            values (:par_eszkoz_id, :par_nev, :par_ertek, :par_parameter_index, :var_now, 0, 0, :par_aktiv);
        end
END");

                _DBPort.ExecuteCommand(SQL, false, 10);

                // Execute rights go to BABILON inside the same try, so a failed grant rolls back
                // the procedure creation as well.
                string SQL_GRANT = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_BEALLITAS_SET_2 TO BABILON");
                _DBPort.ExecuteCommand(SQL_GRANT, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_BEALLITAS_SET_2_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_BEALLITAS_SET_2_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_BEALLITAS_SET_2_LETREHOZAS", "Hiba az SP_BEALLITAS_SET_2_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void SP_BEALLITAS_PC_SET_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_BEALLITAS_PC_SET_2 eljárás létrehozása");

                _beginTransaction(true);

                // Same upsert as SP_BEALLITAS_SET_2, but against BEALLITAS_PC and with NEV and
                // ERTEK widened to VARCHAR(1000). It updates ERTEK and AKTIV on a match and
                // inserts with the current timestamp, D = 0 and S = 0 otherwise.
                string SQL = string.Format(
                    @"CREATE PROCEDURE SP_BEALLITAS_PC_SET_2 (
    PAR_ESZKOZ_ID BIGINT,
    PAR_NEV VARCHAR(1000),
    PAR_ERTEK VARCHAR(1000),
    PAR_PARAMETER_INDEX VARCHAR(32),
    PAR_AKTIV CHAR)
AS
DECLARE VARIABLE ID INTEGER;
DECLARE VARIABLE VAR_NOW TIMESTAMP;
begin
    select t1.id from beallitas_pc t1 where (t1.eszkoz_id = :par_eszkoz_id) and (t1.nev = :par_nev)
    into :id;
    if (:id is not null) then
        begin
            update beallitas_pc set ertek = :par_ertek, aktiv = :par_aktiv where id = :id;
        end
    else
        begin
            select current_timestamp from rdb$database into :var_now;
            insert into beallitas_pc (eszkoz_id, nev, ertek, parameter_index, datum_ido, d, s, aktiv)
            values (:par_eszkoz_id, :par_nev, :par_ertek, :par_parameter_index, :var_now, 0, 0, :par_aktiv);
        end
END");

                _DBPort.ExecuteCommand(SQL, false, 10);

                string SQL_GRANT = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_BEALLITAS_PC_SET_2 TO BABILON");
                _DBPort.ExecuteCommand(SQL_GRANT, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_BEALLITAS_PC_SET_2_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_BEALLITAS_PC_SET_2_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_BEALLITAS_PC_SET_2_LETREHOZAS", "Hiba az SP_BEALLITAS_PC_SET_2_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void ESZKOZ_FELH_ERT_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_FELH_ERT_TABLA_LETREHOZAS tábla létrehozása");

                _beginTransaction(true);
  
                // The order matters: both generators must exist before the triggers that call
                // them, and the table before its constraints, triggers, index and grant. The table
                // also needs the BOOL_CHAR domain from the earlier step.
                List<string> SQL_LIST = new List<string>();
                //ESZKOZ_FELH_ERT
                SQL_LIST.Add("CREATE GENERATOR GEN_ESZKOZ_FELH_ERT_ID");                
                // Starting the generator at 0 means the first GEN_ID(..., 1) returns 1, so IDs
                // begin at 1.
                SQL_LIST.Add("SET GENERATOR GEN_ESZKOZ_FELH_ERT_ID TO 0");

                SQL_LIST.Add("CREATE GENERATOR GEN_ESZKOZ_FELH_ERT_VERZIO");
                SQL_LIST.Add("SET GENERATOR GEN_ESZKOZ_FELH_ERT_VERZIO TO 0");

                // One row per (REL_ESZKOZ_FELHASZNALO_ID, ERTESITES_TIPUS) pair holds the SMS and
                // EMAIL switches. VERZIO is filled by the triggers below, so callers never need to
                // supply it.
                SQL_LIST.Add(@"CREATE TABLE ESZKOZ_FELH_ERT (
                ID                          INT32 NOT NULL,
                REL_ESZKOZ_FELHASZNALO_ID   INT32 NOT NULL,   
                ERTESITES_TIPUS             INT32 NOT NULL,
                SMS                         BOOL_CHAR,
                EMAIL                       BOOL_CHAR,
                VERZIO                      UINT32 nOT NULL,
                DATUM_IDO                   DATETIME NOT NULL              
                );");

                SQL_LIST.Add("ALTER TABLE ESZKOZ_FELH_ERT ADD CONSTRAINT PK_ESZKOZ_FELH_ERT PRIMARY KEY (ID)");
                // Each notification row hangs off a REL_ESZKOZ_FELHASZNALO row. ON UPDATE CASCADE
                // carries changes of the parent ID into REL_ESZKOZ_FELHASZNALO_ID.
                SQL_LIST.Add("ALTER TABLE ESZKOZ_FELH_ERT ADD CONSTRAINT FK_ESZKOZ_FELH_ERT FOREIGN KEY (REL_ESZKOZ_FELHASZNALO_ID) REFERENCES REL_ESZKOZ_FELHASZNALO (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                
                // The trigger fills ID from GEN_ESZKOZ_FELH_ERT_ID only when the insert leaves it
                // null, so SP_U_ESZKOZ_FELH_ERT, which supplies its own generator value, is not
                // renumbered. VERZIO is always overwritten with the next value of
                // GEN_ESZKOZ_FELH_ERT_VERZIO.
                SQL_LIST.Add(@"CREATE TRIGGER ESZKOZ_FELH_ERT_BI FOR ESZKOZ_FELH_ERT
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ESZKOZ_FELH_ERT_ID,1);    

                new.verzio = gen_id(GEN_ESZKOZ_FELH_ERT_VERZIO,1);           
                END");

                // VERZIO is bumped only when the update leaves it untouched. For example, an
                // update changing SMS with OLD.VERZIO = 7 gets the next generator value, while an
                // update that sets VERZIO explicitly keeps the value given.
                SQL_LIST.Add(@"CREATE TRIGGER ESZKOZ_FELH_ERT_BU FOR ESZKOZ_FELH_ERT
                ACTIVE BEFORE UPDATE POSITION 0
                AS
                BEGIN
                IF (OLD.VERZIO = NEW.VERZIO) THEN
                    NEW.VERZIO = GEN_ID(GEN_ESZKOZ_FELH_ERT_VERZIO,1);  
                END");

                // The index covers the (relation, type) lookups done by SP_U_ESZKOZ_FELH_ERT and
                // SP_I_HIBALISTA_2.
                SQL_LIST.Add(string.Format("CREATE ASCENDING INDEX ESZKOZ_FELH_ERT_IDX1 ON ESZKOZ_FELH_ERT (REL_ESZKOZ_FELHASZNALO_ID, ERTESITES_TIPUS);"));
                SQL_LIST.Add(@"GRANT ALL ON ESZKOZ_FELH_ERT TO BABILON WITH GRANT OPTION");
                
                _DBPort.ExecuteCommandList(SQL_LIST.GetEnumerator());
                
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_FELH_ERT_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_FELH_ERT_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "ESZKOZ_FELH_ERT_TABLA_LETREHOZAS", "Hiba az ESZKOZ_FELH_ERT tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        public void SP_U_ESZKOZ_FELH_ERT_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_U_ESZKOZ_FELH_ERT tárolt eljárás létrehozása");

                _beginTransaction(true);

                // Returns exactly one row on every path. It first resolves the device/user pair to
                // a REL_ESZKOZ_FELHASZNALO id. If none exists, it returns ERROR = 1 and ID = 0
                // without writing anything. Otherwise it updates SMS and EMAIL of the row with
                // that relation and PAR_ERTESITES_TIPUS, or inserts one with an ID drawn from
                // GEN_ESZKOZ_FELH_ERT_ID, and returns that ID with ERROR = 0.
                string SQL = string.Format(
                    @"CREATE PROCEDURE SP_U_ESZKOZ_FELH_ERT (
    PAR_ESZKOZ_ID BIGINT,
    PAR_FELHASZNALO_ID INTEGER,
    PAR_ERTESITES_TIPUS INTEGER,
    PAR_SMS CHAR,
    PAR_EMAIL CHAR)
RETURNS (
    ID INTEGER,
    ERROR INTEGER)
AS
DECLARE VARIABLE REL_ID INTEGER;
DECLARE VARIABLE VAR_NOW TIMESTAMP;
begin
    ERROR = 0;
    select t1.id from REL_ESZKOZ_FELHASZNALO t1 where (t1.eszkoz_id = :par_eszkoz_id) and (t1.felhasznalo_id = :PAR_FELHASZNALO_ID)
    into :REL_ID;
    if (:REL_ID is not null) then
        begin
             select t1.id from ESZKOZ_FELH_ERT t1 where (t1.REL_ESZKOZ_FELHASZNALO_ID = :rel_id) and (t1.ertesites_tipus = :par_ertesites_tipus)
             into :ID;
             if (:ID is not null) then
             begin
                update ESZKOZ_FELH_ERT set sms = :PAR_SMS, email = :PAR_EMAIL where id = :id;
                suspend;
             end
             else
                begin
                    select current_timestamp from rdb$database into :var_now;
                    ID = gen_id(GEN_ESZKOZ_FELH_ERT_ID,1);
                    insert into ESZKOZ_FELH_ERT (id, REL_ESZKOZ_FELHASZNALO_ID, ertesites_tipus, sms, email, datum_ido)
                    values (:id, :rel_id, :PAR_ERTESITES_TIPUS, :PAR_SMS, :PAR_EMAIL, :var_now);
                    suspend;
                end
        end
    else
        begin          
            ERROR = 1;
            ID = 0;
            suspend;
        end        
END");

                _DBPort.ExecuteCommand(SQL, false, 10);

                string SQL_GRANT = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_U_ESZKOZ_FELH_ERT TO BABILON");
                _DBPort.ExecuteCommand(SQL_GRANT, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_ESZKOZ_FELH_ERT_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_ESZKOZ_FELH_ERT_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_U_ESZKOZ_FELH_ERT_LETREHOZAS", "Hiba az SP_U_ESZKOZ_FELH_ERT_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void HIBALISTA_TABLA_SMS_UZENET_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "HIBALISTA tábla frissítése SMS_UZENET oszloppal");

                _beginTransaction(true);

                // Adds a STRING_1000 column. SP_I_HIBALISTA_2 below writes it, so that procedure
                // can only be created after this step.
                string SQL = string.Format(
                    "alter table HIBALISTA add SMS_UZENET STRING_1000");

                _DBPort.ExecuteCommand(SQL, false, 10);


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.HIBALISTA_TABLA_SMS_UZENET_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> HIBALISTA_TABLA_SMS_UZENET_OSZLOP_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "HIBALISTA_TABLA_SMS_UZENET_OSZLOP_LETREHOZAS", "Hiba az HIBALISTA_TABLA_SMS_UZENET_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void KULDOTT_SMS_DARAB_KULDOTT_SMS_HATAR_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "KULDOTT_SMS_DARAB és KULDOTT_SMS_HATAR beállíátsok létrehozása");

                _beginTransaction(true);

                string SQL = string.Format(
                    @"select t1.id from eszkoz t1");

                // Reads every device ID. With an empty ESZKOZ table the loop does nothing, and
                // only the version registration and commit happen.
                DataTable TABLE = _DBPort.ReadDataTable(SQL);

                // Both parameter objects are built once and reused for every device. Each device
                // receives the same two settings under the same names.
                AParameter KULDOTT_SMS_DARAB = new ParametersPC()._createKuldottSMSDarab();
                AParameter KULDOTT_SMS_HATAR = new ParametersPC()._createKuldottSMSHatar();

                BeallitasokPCRepository REP = new BeallitasokPCRepository(new RepositoryInfo(this));

                foreach(DataRow ROW in TABLE.Rows)
                {
                    // The ID is parsed through its string form. A negative value, or one above
                    // uint.MaxValue, throws and rolls back the whole step.
                    uint ESZKOZ_ID = uint.Parse(ROW["ID"].ToString());

                    // Each device gets both settings written through the BEALLITAS_PC repository
                    // built around this DM instance.
                    REP.BeallitasPCSet(ESZKOZ_ID, KULDOTT_SMS_DARAB);
                    REP.BeallitasPCSet(ESZKOZ_ID, KULDOTT_SMS_HATAR);
                    
                }

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KULDOTT_SMS_DARAB_KULDOTT_SMS_HATAR_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> KULDOTT_SMS_DARAB_KULDOTT_SMS_HATAR_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "KULDOTT_SMS_DARAB_KULDOTT_SMS_HATAR_LETREHOZAS", "Hiba az KULDOTT_SMS_DARAB_KULDOTT_SMS_HATAR_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void SP_I_HIBALISTA_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_HIBALISTA_2 tárolt eljárás létrehozása");

                _beginTransaction(true);

                // Writes one HIBALISTA row per active link (REL d = 0 and FELHASZNALO d = 0)
                // between the device and a user. Email is marked PAR_ERT_ALL_KULDENI_KELL when
                // that user's ESZKOZ_FELH_ERT row for PAR_TIPUS has EMAIL = 'T'. SMS is marked to
                // send only while the device's counter setting is below its limit setting, and
                // each send increments the counter. For example, with counter '4' and limit '5'
                // and two users with SMS on, the first is marked to send and the counter becomes
                // '5'; the second sees 5 < 5 fail and is marked PAR_ERT_ALL_NINCS_KULDVE.
                string SQL = string.Format(
                    @"CREATE PROCEDURE SP_I_HIBALISTA_2 (
    PAR_ESZKOZ_ID BIGINT,
    PAR_TIPUS INTEGER,
    PAR_UZENET VARCHAR(1000),
    PAR_SMS_UZENET VARCHAR(1000),
    PAR_DATUM_IDO TIMESTAMP,
    PAR_ERT_ALL_NINCS_KULDVE SMALLINT,
    PAR_ERT_ALL_KULDENI_KELL SMALLINT,
    PAR_KULDOTT_SMS_DARAB_NEV VARCHAR(1000),
    PAR_KULDOTT_SMS_HATAR_NEV VARCHAR(1000))
AS
DECLARE VARIABLE VAR_FELHASZNALO_ID INTEGER;
DECLARE VARIABLE VAR_REL_ID INTEGER;
DECLARE VARIABLE VAR_EMAIL CHAR;
DECLARE VARIABLE VAR_SMS CHAR;
DECLARE VARIABLE VAR_EMAIL_ERTESITES_ALLAPOT SMALLINT;
DECLARE VARIABLE VAR_SMS_ERTESITES_ALLAPOT SMALLINT;
DECLARE VARIABLE VAR_KULDOTT_SMS_DARAB_ERTEK VARCHAR(1000);
DECLARE VARIABLE VAR_KULDOTT_SMS_HATAR_ERTEK VARCHAR(1000);
begin
    for select t1.id, t1.felhasznalo_id from rel_eszkoz_felhasznalo t1 inner join felhasznalo t2 on (t1.felhasznalo_id = t2.id)
    where ((t1.eszkoz_id = :par_eszkoz_id) and (t1.d = 0) and (t2.d = 0)) into :var_rel_id, :var_felhasznalo_id
    do begin
        select t1.email, t1.sms from eszkoz_felh_ert t1
        where ((t1.rel_eszkoz_felhasznalo_id = :var_rel_id) and (t1.ertesites_tipus = :par_tipus)) into :VAR_EMAIL, :VAR_SMS;
        if (:VAR_EMAIL = 'T') THEN                            
            VAR_EMAIL_ERTESITES_ALLAPOT = :PAR_ERT_ALL_KULDENI_KELL;           
        else
            VAR_EMAIL_ERTESITES_ALLAPOT = :PAR_ERT_ALL_NINCS_KULDVE;
        
        if (:VAR_SMS = 'T') THEN 
             BEGIN
                select t1.ertek from beallitas_pc t1 where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_DARAB_NEV) into :VAR_KULDOTT_SMS_DARAB_ERTEK;
                select t1.ertek from beallitas_pc t1 where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_HATAR_NEV) into :VAR_KULDOTT_SMS_HATAR_ERTEK;
                if (CAST(:VAR_KULDOTT_SMS_DARAB_ERTEK as INTEGER) < CAST(:VAR_KULDOTT_SMS_HATAR_ERTEK as INTEGER)) THEN
                    BEGIN
                        VAR_SMS_ERTESITES_ALLAPOT = :PAR_ERT_ALL_KULDENI_KELL;
                        update beallitas_pc t1 set t1.ertek = CAST((CAST(:VAR_KULDOTT_SMS_DARAB_ERTEK as INTEGER) + 1) as VARCHAR(1000))
                        where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_DARAB_NEV);
                    END
                else
                    VAR_SMS_ERTESITES_ALLAPOT = :PAR_ERT_ALL_NINCS_KULDVE;    
             END
        else
            VAR_SMS_ERTESITES_ALLAPOT = :PAR_ERT_ALL_NINCS_KULDVE;

        
        insert into HIBALISTA (eszkoz_id, felhasznalo_id, tipus, uzenet, sms_uzenet, datum_ido, email_allapot, sms_allapot, d)
        values (:par_eszkoz_id, :var_felhasznalo_id, :par_tipus, :par_uzenet, :par_sms_uzenet, :par_datum_ido, :VAR_EMAIL_ERTESITES_ALLAPOT, :VAR_SMS_ERTESITES_ALLAPOT, 0);
    end
    suspend;
END");

                // The procedure body reads ESZKOZ_FELH_ERT and writes HIBALISTA.SMS_UZENET, so
                // both the table and the column steps must already be applied.
                _DBPort.ExecuteCommand(SQL, false, 10);

                string SQL_GRANT = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_I_HIBALISTA_2 TO BABILON");
                _DBPort.ExecuteCommand(SQL_GRANT, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_HIBALISTA_2_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_HIBALISTA_2_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_I_HIBALISTA_2_LETREHOZAS", "Hiba az SP_I_HIBALISTA_2_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void DEV_FILL_MERO_MODUL_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "DEV_FILL_MERO_MODUL tárolt eljárás létrehozása");

                _beginTransaction(true);

                // Calls sp_i_mero_modul once for each i from PAR_START up to PAR_START + PAR_COUNT
                // - 1, all with one timestamp. For example, start 10 and count 3 gives i = 10, 11
                // and 12, and a count of 0 or less gives no calls. The return values are read into
                // ERROR and ID but not checked.
                string SQL = string.Format(
                    @"CREATE PROCEDURE DEV_FILL_MERO_MODUL (
    PAR_START INTEGER,
    PAR_COUNT INTEGER,
    PAR_ESZKOZ_ID INTEGER)
AS
DECLARE VARIABLE VAR_NOW TIMESTAMP;
DECLARE VARIABLE I INTEGER;
DECLARE VARIABLE ERROR INTEGER;
DECLARE VARIABLE ID INTEGER;
DECLARE VARIABLE VEG INTEGER;
begin
select timestamp 'NOW' from rdb$database into :var_now;
    VEG = :PAR_START + :PAR_COUNT;
    i = :PAR_START;
    while (i < :VEG) do
    begin
        execute procedure sp_i_mero_modul(:PAR_ESZKOZ_ID, :i, '', 1,
        '<XML><SHAPE><SHAPE_RECTANGLE NAME={0}{0} X={0}140{0} Y={0}225{0} WIDTH={0}100{0} HEIGHT={0}100{0} /></SHAPE></XML>',
        :var_now, 64) returning_values :ERROR, :ID;
        i = :i + 1;
    end
END", @"""");

                // string.Format replaces every {0} in the XML literal with a double quote, so
                // X={0}140{0} becomes X="140" and NAME={0}{0} becomes NAME="".
                _DBPort.ExecuteCommand(SQL, false, 10);

                string SQL_GRANT = string.Format(@"GRANT EXECUTE ON PROCEDURE DEV_FILL_MERO_MODUL TO BABILON");
                _DBPort.ExecuteCommand(SQL_GRANT, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.DEV_FILL_MERO_MODUL_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> DEV_FILL_MERO_MODUL_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "DEV_FILL_MERO_MODUL_LETREHOZAS", "Hiba az DEV_FILL_MERO_MODUL_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void MERO_MODUL_TABLA_ANALOG_KUSZOB_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "MERO_MODUL tábla frissítése ANALOG_KUSZOB oszloppal");

                _beginTransaction(true);

                // Adds an INT32 column with DEFAULT 0 to MERO_MODUL. The next step adds
                // ANALOG_KUSZOB_ALSO in the same way.
                string SQL = string.Format(
                    "alter table MERO_MODUL add ANALOG_KUSZOB INT32 DEFAULT 0");

                _DBPort.ExecuteCommand(SQL, false, 10);


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MERO_MODUL_TABLA_ANALOG_KUSZOB_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> MERO_MODUL_TABLA_ANALOG_KUSZOB_OSZLOP_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "MERO_MODUL_TABLA_ANALOG_KUSZOB_OSZLOP_LETREHOZAS", "Hiba az MERO_MODUL_TABLA_ANALOG_KUSZOB_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void MERO_MODUL_TABLA_ANALOG_KUSZOB_ALSO_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "MERO_MODUL tábla frissítése ANALOG_KUSZOB_ALSO oszloppal");

                _beginTransaction(true);

                string SQL = string.Format(
                    "alter table MERO_MODUL add ANALOG_KUSZOB_ALSO INT32 DEFAULT 0");

                _DBPort.ExecuteCommand(SQL, false, 10);


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MERO_MODUL_TABLA_ANALOG_KUSZOB_ALSO_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> MERO_MODUL_TABLA_ANALOG_KUSZOB_ALSO_OSZLOP_LETREHOZAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "MERO_MODUL_TABLA_ANALOG_KUSZOB_ALSO_OSZLOP_LETREHOZAS", "Hiba az MERO_MODUL_TABLA_ANALOG_KUSZOB_ALSO_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void PARANCS_TABLA_KOD_MODOSITAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "PARANCS_TABLA_KOD_MODOSITAS");

                _beginTransaction(true);

                List<string> SQL_LIST = new List<string>();

                // Reads every command together with its device's type. The inner join leaves out
                // commands whose device no longer exists in ESZKOZ.
                string SQL = string.Format(@"select t1.id, t1.eszkoz_id, t1.kod, t2.eszkoz_tipus_id from parancs t1 inner join eszkoz t2 on (t1.eszkoz_id = t2.id)");

                DataTable TABLE = _DBPort.ReadDataTable(SQL);

                foreach (DataRow ROW in TABLE.Rows)
                {
                    uint ID = uint.Parse(ROW["id"].ToString());
                    uint EZSKOZ_ID = uint.Parse(ROW["eszkoz_id"].ToString());
                    int ESZKOZ_TIPUS_ID = int.Parse(ROW["eszkoz_tipus_id"].ToString());

                    // KOD is read as hexadecimal text. A value that is not valid hex, or that is
                    // above uint.MaxValue, throws and rolls back every row.
                    uint KOD_ELOTTE = uint.Parse(ROW["kod"].ToString(), System.Globalization.NumberStyles.HexNumber);

                    uint KOD_UTANNA = KOD_ELOTTE;

                    // Only code 0x52 (82) on devices of type 2 or 4 is remapped, to 100004. Every
                    // other code keeps its numeric value.
                    if ((KOD_ELOTTE == 0x52 == true) && (ESZKOZ_TIPUS_ID == 2 || (ESZKOZ_TIPUS_ID == 4 == true)))
                        KOD_UTANNA = 100004u;


                    // Every joined row is rewritten, not just the remapped ones, and the value is
                    // written in decimal. For example, a stored '1A' becomes 26 and a stored '52'
                    // on a type 2 device becomes 100004.
                    SQL_LIST.Add(
                        string.Format("update parancs t1 set t1.kod = {0} where t1.id = {1}", KOD_UTANNA, ID));

                }



                // All updates go out as one list in the same transaction, so a single failing row
                // leaves every KOD unchanged.
                _DBPort.ExecuteCommandList(SQL_LIST.GetEnumerator());


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.PARANCS_TABLA_KOD_MODOSITAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> PARANCS_TABLA_KOD_MODOSITAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "PARANCS_TABLA_KOD_MODOSITAS", "Hiba a PARANCS_TABLA_KOD_MODOSITAS eljárásban");
                throw new DBException(ex);
            }
        }

        public void PARANCS_TABLA_KOD_TIPUS_MODOSITAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "PARANCS_TABLA_KOD_TIPUS_MODOSITAS");

                _beginTransaction(true);

                List<string> SQL_LIST = new List<string>();

                // Repoints PARANCS.KOD to the INT32 domain. Firebird 3 refuses updates of the system
                // catalog, so this is its own ALTER; it cannot turn a character column into a number,
                // so the schema script creates KOD as INT32 already.
                string SQL = string.Format(@"ALTER TABLE PARANCS ALTER COLUMN KOD TYPE INT32");

                // Only the column type changes. The values already stored must be convertible to
                // INT32, or the statement fails and the step is rolled back.
                _DBPort.ExecuteCommand(SQL, false, 10);


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.PARANCS_TABLA_KOD_TIPUS_MODOSITAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> PARANCS_TABLA_KOD_TIPUS_MODOSITAS sikeres");


            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "PARANCS_TABLA_KOD_TIPUS_MODOSITAS", "Hiba a PARANCS_TABLA_KOD_TIPUS_MODOSITAS eljárásban");
                throw new DBException(ex);
            }
        }

    }
}
