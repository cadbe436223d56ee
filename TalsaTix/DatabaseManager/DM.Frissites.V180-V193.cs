/*
 * Applies a series of schema upgrade steps to the database, one step per public method. Every
 * method follows the same sequence: it logs the step name, opens a transaction, runs one or more
 * DDL or data statements through _DBPort, records its AdatbazisVerzioRegisztacio identifier,
 * commits, and logs success. Any exception rolls the transaction back, is logged, and is rethrown
 * wrapped in DBException, so the caller sees a failed step as an error rather than a partial
 * upgrade. The steps depend on each other's objects: the permission table needs ESZKOZ_CS and
 * VENDEG_CSOPORT, and the insert and update triggers and procedures need that table and the
 * ESZKOZ.ESZKOZ_CSOPORT_ID column.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

using TalsaTix.Database;
using TalsaTix.Log;

#endregion

namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Drops the UNQ_REL_UTVONAL_UCS_2 unique constraint, which allows duplicate value
        /// combinations in REL_UTVONAL_UCS_2 from then on. If the constraint does not exist, the
        /// ALTER fails and the catch block rolls back and throws DBException.
        /// </summary>
        public void UNQ_REL_UTVONAL_UCS_2_TORLES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "UNQ_REL_UTVONAL_UCS_2_TORLES");

                // The statements below and the version registration run between this call and
                // _commit, so an error in any of them goes to the rollback branch.
                _beginTransaction(true);

                List<string> sqlCommandList = new List<string>();
                sqlCommandList.Add(string.Format("ALTER TABLE REL_UTVONAL_UCS_2 DROP CONSTRAINT UNQ_REL_UTVONAL_UCS_2"));

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                // Registration comes after the DDL and before the commit, so a step whose
                // statements threw is never recorded as applied.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.UNQ_REL_UTVONAL_UCS_2_TORLES);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> UNQ_REL_UTVONAL_UCS_2_TORLES sikeres");
            }
            catch(Exception ex)
            {
                // Rollback happens before logging and rethrowing, so no open transaction is left
                // behind when the DBException reaches the caller.
                _rollback();
                LogException(ex, "UNQ_REL_UTVONAL_UCS_2_TORLES", "Hiba az UNQ_REL_UTVONAL_UCS_2_TORLES eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Replaces the body of the existing KARTYA_BU trigger with ALTER TRIGGER, so the trigger
        /// must already exist.
        /// </summary>
        public void KARTYA_BU_TRIGGER_FRISSITES_2()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "KARTYA_BU_TRIGGER frissítése másodszor");

                _beginTransaction(true);

                // The new trigger body works as follows. When a card's d goes from 0 to 1, its
                // jog_eszkoz_kartya rows are marked d = 1 with jog = 0, and its bentlevo rows get
                // osszeg = 4294967295. When d goes from 1 to 0, the rights rows get d = 0 again
                // but keep jog = 0. verzio is bumped from gen_kartya_verzio only when the update
                // left it unchanged. verzio_eszkoz is bumped whenever kartya_csoport_id or d
                // changes.
                string strSqlCommand = string.Format(@"ALTER TRIGGER KARTYA_BU
ACTIVE BEFORE UPDATE POSITION 0
AS
begin
   if (old.d = 0 and new.d = 1) then
        begin
            update jog_eszkoz_kartya t1 set t1.d = 1, t1.jog = 0 where t1.kartya_id = new.id;           
            update bentlevo t2 set t2.osszeg = 4294967295 where t2.kartya_id = new.id;
        end
    if (old.d = 1 and new.d = 0) then
        begin
            update jog_eszkoz_kartya t1 set t1.d = 0 where t1.kartya_id = new.id;
        end

    if (old.verzio = new.verzio) then
        new.verzio = gen_id(gen_kartya_verzio,1);

    if ((old.kartya_csoport_id <> new.kartya_csoport_id) or (old.d <> new.d))
      then
        begin
            new.verzio_eszkoz = gen_id(gen_kartya_verzio_eszkoz,1);
        end
END");
                _DBPort.ExecuteCommand(strSqlCommand, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_BU_TRIGGER_FRISSITES_2);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> KARTYA_BU_TRIGGER_FRISSITES_2 sikeres");
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, "KARTYA_BU_TRIGGER_FRISSITES_2", "Hiba az KARTYA_BU_TRIGGER_FRISSITES_2 eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates VENDEG_CSOPORT_KULSO, which maps each guest group to one external identifier
        /// string. UNQ_1 allows at most one row per group and UNQ_2 allows at most one group per
        /// KULSO_ID. The cascading foreign key deletes the mapping row together with its group.
        /// </summary>
        public void VENDEG_CSOPORT_KULSO_TABLA_LETREHOZAS()
        {
            string procedureName = "VENDEG_CSOPORT_KULSO_TABLA_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);

                List<string> sqlCommandList = new List<string>();
                sqlCommandList.Add("CREATE GENERATOR GEN_VENDEG_CSOPORT_KULSO_ID");
                // With the generator set to 0, the first GEN_ID(...,1) in the insert trigger
                // returns 1, so automatic IDs start at 1.
                sqlCommandList.Add("SET GENERATOR GEN_VENDEG_CSOPORT_KULSO_ID TO 0");

                sqlCommandList.Add(@"CREATE TABLE VENDEG_CSOPORT_KULSO (
                   ID                      INT32 NOT NULL,                         
                   VENDEG_CSOPORT_ID       INT32 NOT NULL,
                   KULSO_ID                STRING_250 NOT NULL,                        
                   DATUM_IDO               DATETIME NOT NULL                  
                );");

                sqlCommandList.Add("ALTER TABLE VENDEG_CSOPORT_KULSO ADD CONSTRAINT PK_VENDEG_CSOPORT_KULSO PRIMARY KEY (ID)");
                sqlCommandList.Add("ALTER TABLE VENDEG_CSOPORT_KULSO ADD CONSTRAINT FK_VENDEG_CSOPORT_KULSO_1 FOREIGN KEY (VENDEG_CSOPORT_ID) REFERENCES VENDEG_CSOPORT (ID) ON DELETE CASCADE ON UPDATE CASCADE");
                sqlCommandList.Add("ALTER TABLE VENDEG_CSOPORT_KULSO ADD CONSTRAINT UNQ_VENDEG_CSOPORT_KULSO_1 UNIQUE (VENDEG_CSOPORT_ID);");
                sqlCommandList.Add("ALTER TABLE VENDEG_CSOPORT_KULSO ADD CONSTRAINT UNQ_VENDEG_CSOPORT_KULSO_2 UNIQUE (KULSO_ID);");

                // The trigger fills ID only when the insert leaves it NULL, so an explicitly
                // supplied ID is kept. Such an ID can later collide with generator values under
                // PK_VENDEG_CSOPORT_KULSO.
                sqlCommandList.Add(string.Format(@"CREATE TRIGGER VENDEG_CSOPORT_KULSO_BI FOR VENDEG_CSOPORT_KULSO
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_VENDEG_CSOPORT_KULSO_ID,1);                     
                   END"));

                // Gives BABILON all privileges on the new table, including the right to grant them
                // further.
                sqlCommandList.Add(string.Format("GRANT ALL ON VENDEG_CSOPORT_KULSO TO BABILON WITH GRANT OPTION"));                   

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VENDEG_CSOPORT_KULSO_TABLA_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Same structure as VENDEG_CSOPORT_KULSO but keyed to VENDEG. Each guest has at most one
        /// KULSO_ID, each KULSO_ID belongs to one guest, and the row is cascade-deleted with the
        /// guest.
        /// </summary>
        public void VENDEG_KULSO_TABLA_LETREHOZAS()
        {
            string procedureName = "VENDEG_KULSO_TABLA_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<string> sqlCommandList = new List<string>();
                sqlCommandList.Add("CREATE GENERATOR GEN_VENDEG_KULSO_ID");
                sqlCommandList.Add("SET GENERATOR GEN_VENDEG_KULSO_ID TO 0");

                sqlCommandList.Add(@"CREATE TABLE VENDEG_KULSO (
                   ID                      INT32 NOT NULL,                         
                   VENDEG_ID               INT32 NOT NULL,
                   KULSO_ID                STRING_250 NOT NULL,                        
                   DATUM_IDO               DATETIME NOT NULL                  
                );");

                sqlCommandList.Add("ALTER TABLE VENDEG_KULSO ADD CONSTRAINT PK_VENDEG_KULSO PRIMARY KEY (ID)");
                sqlCommandList.Add("ALTER TABLE VENDEG_KULSO ADD CONSTRAINT FK_VENDEG_KULSO_1 FOREIGN KEY (VENDEG_ID) REFERENCES VENDEG (ID) ON DELETE CASCADE ON UPDATE CASCADE");
                sqlCommandList.Add("ALTER TABLE VENDEG_KULSO ADD CONSTRAINT UNQ_VENDEG_KULSO_1 UNIQUE (VENDEG_ID);");
                sqlCommandList.Add("ALTER TABLE VENDEG_KULSO ADD CONSTRAINT UNQ_VENDEG_KULSO_2 UNIQUE (KULSO_ID);");

                sqlCommandList.Add(string.Format(@"CREATE TRIGGER VENDEG_KULSO_BI FOR VENDEG_KULSO
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_VENDEG_KULSO_ID,1);                     
                   END"));

                sqlCommandList.Add(string.Format("GRANT ALL ON VENDEG_KULSO TO BABILON WITH GRANT OPTION"));                   

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VENDEG_KULSO_TABLA_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Same one-to-one external identifier table for KARTYA. UNQ_KARTYA_KULSO_1 and
        /// UNQ_KARTYA_KULSO_2 make card and KULSO_ID unique, and deleting a card removes its
        /// mapping through the cascading foreign key.
        /// </summary>
        public void KARTYA_KULSO_TABLA_LETREHOZAS()
        {
            string procedureName = "KARTYA_KULSO_TABLA_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<string> sqlCommandList = new List<string>();
                sqlCommandList.Add("CREATE GENERATOR GEN_KARTYA_KULSO_ID");
                sqlCommandList.Add("SET GENERATOR GEN_KARTYA_KULSO_ID TO 0");

                sqlCommandList.Add(@"CREATE TABLE KARTYA_KULSO (
                   ID                      INT32 NOT NULL,                         
                   KARTYA_ID               INT32 NOT NULL,
                   KULSO_ID                STRING_250 NOT NULL,                        
                   DATUM_IDO               DATETIME NOT NULL                  
                );");

                sqlCommandList.Add("ALTER TABLE KARTYA_KULSO ADD CONSTRAINT PK_KARTYA_KULSO PRIMARY KEY (ID)");
                sqlCommandList.Add("ALTER TABLE KARTYA_KULSO ADD CONSTRAINT FK_KARTYA_KULSO_1 FOREIGN KEY (KARTYA_ID) REFERENCES KARTYA (ID) ON DELETE CASCADE ON UPDATE CASCADE");
                sqlCommandList.Add("ALTER TABLE KARTYA_KULSO ADD CONSTRAINT UNQ_KARTYA_KULSO_1 UNIQUE (KARTYA_ID);");
                sqlCommandList.Add("ALTER TABLE KARTYA_KULSO ADD CONSTRAINT UNQ_KARTYA_KULSO_2 UNIQUE (KULSO_ID);");

                sqlCommandList.Add(string.Format(@"CREATE TRIGGER KARTYA_KULSO_BI FOR KARTYA_KULSO
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_KARTYA_KULSO_ID,1);                     
                   END"));

                sqlCommandList.Add(string.Format("GRANT ALL ON KARTYA_KULSO TO BABILON WITH GRANT OPTION"));                   

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_KULSO_TABLA_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates the device group table ESZKOZ_CS with two generators: one for IDs and one for a
        /// change counter in VERZIO. D and S are smallint flags, and ESZKOZ_CS_TABLA_INICIALIZALAS
        /// fills them from IsDeleted and IsSystem.
        /// </summary>
        public void ESZKOZ_CS_TABLA_LETREHOZAS()
        {
            string procedureName = "ESZKOZ_CS_TABLA_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<string> sqlCommandList = new List<string>();
                sqlCommandList.Add("CREATE GENERATOR GEN_ESZKOZ_CS_ID");
                // Starting at 100 means the first generated ID is 101. IDs 1 to 100 are never
                // issued by the trigger and stay free for rows inserted with an explicit ID.
                sqlCommandList.Add("SET GENERATOR GEN_ESZKOZ_CS_ID TO 100");

                sqlCommandList.Add("CREATE GENERATOR GEN_ESZKOZ_CS_VERZIO_ID");
                sqlCommandList.Add("SET GENERATOR GEN_ESZKOZ_CS_VERZIO_ID TO 0");

                sqlCommandList.Add(@"CREATE TABLE ESZKOZ_CS (
                   ID          INT32 NOT NULL,                         
                   NEV         STRING_250 NOT NULL,
                   MEGJEGYZES  STRING_1000 NOT NULL,
                   VERZIO      UINT32 NOT NULL,
                   DATUM_IDO   DATETIME NOT NULL,
                   D           SMALLINT NOT NULL,
                   S           SMALLINT NOT NULL                
                );");

                sqlCommandList.Add("ALTER TABLE ESZKOZ_CS ADD CONSTRAINT PK_ESZKOZ_CS PRIMARY KEY (ID)");

                // Composite index on (D,S), matching filters on the deleted and system flags
                // together.
                sqlCommandList.Add("CREATE INDEX ESZKOZ_CS_IDX1 ON ESZKOZ_CS (D,S);");

                sqlCommandList.Add("CREATE INDEX ESZKOZ_CS_IDX2 ON ESZKOZ_CS (VERZIO);");

                // The ID is generated only when missing, but VERZIO is overwritten on every
                // insert. Any VERZIO value supplied by the caller is discarded, and each new row
                // gets the next counter value.
                sqlCommandList.Add(string.Format(@"CREATE TRIGGER ESZKOZ_CS_BI FOR ESZKOZ_CS
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                        IF (NEW.ID IS NULL) THEN
                            NEW.ID = GEN_ID(GEN_ESZKOZ_CS_ID,1);          
                        new.verzio = gen_id(GEN_ESZKOZ_CS_VERZIO_ID,1);           
                   END"));

                // VERZIO moves to a new generator value only when the update did not change it
                // itself. An update that sets VERZIO explicitly keeps the given value.
                sqlCommandList.Add(string.Format(@"CREATE TRIGGER ESZKOZ_CS_BU FOR ESZKOZ_CS
                    ACTIVE BEFORE UPDATE POSITION 0
                    AS
                    begin
                        if (old.verzio = new.verzio) then
                            new.verzio = gen_id(GEN_ESZKOZ_CS_VERZIO_ID,1);
                    END"));

                sqlCommandList.Add(string.Format("GRANT ALL ON ESZKOZ_CS TO BABILON WITH GRANT OPTION"));                   

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_CS_TABLA_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates JOG_ESZKOZ_CS_VENDEG_CS, which holds one JOG value per pair of device group and
        /// guest group. It has cascading foreign keys to both group tables, so ESZKOZ_CS and
        /// VENDEG_CSOPORT must exist before this step runs.
        /// </summary>
        public void JOG_ESZKOZ_CS_VENDEG_CS_TABLA_LETREHOZAS()
        {
            string procedureName = "JOG_ESZKOZ_CS_VENDEG_CS_TABLA_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<string> sqlCommandList = new List<string>();
                sqlCommandList.Add("CREATE GENERATOR GEN_JOG_ESZKOZ_CS_VENDEG_CS_ID");
                // As with ESZKOZ_CS, generated IDs start at 101. The VER generator starts at 0, so
                // the first VERZIO is 1.
                sqlCommandList.Add("SET GENERATOR GEN_JOG_ESZKOZ_CS_VENDEG_CS_ID TO 100");

                sqlCommandList.Add("CREATE GENERATOR GEN_JOG_ESZKOZ_CS_VENDEG_CS_VER");
                sqlCommandList.Add("SET GENERATOR GEN_JOG_ESZKOZ_CS_VENDEG_CS_VER TO 0");

                sqlCommandList.Add(@"CREATE TABLE JOG_ESZKOZ_CS_VENDEG_CS (
                   ID                   INT32 NOT NULL,                         
                   ESZKOZ_CSOPORT_ID    INT32 NOT NULL,
                   VENDEG_CSOPORT_ID    INT32 NOT NULL,
                   JOG                  SMALLINT NOT NULL,
                   VERZIO               UINT32 NOT NULL,
                   DATUM_IDO            DATETIME NOT NULL,
                   D                    SMALLINT NOT NULL                   
                );");

                sqlCommandList.Add("ALTER TABLE JOG_ESZKOZ_CS_VENDEG_CS ADD CONSTRAINT PK_JOG_ESZKOZ_CS_VENDEG_CS PRIMARY KEY (ID)");
                sqlCommandList.Add("ALTER TABLE JOG_ESZKOZ_CS_VENDEG_CS ADD CONSTRAINT FK_JOG_ESZKOZ_CS_VENDEG_CS_1 FOREIGN KEY (ESZKOZ_CSOPORT_ID) REFERENCES ESZKOZ_CS (ID) ON DELETE CASCADE ON UPDATE CASCADE;");
                sqlCommandList.Add("ALTER TABLE JOG_ESZKOZ_CS_VENDEG_CS ADD CONSTRAINT FK_JOG_ESZKOZ_CS_VENDEG_CS_2 FOREIGN KEY (VENDEG_CSOPORT_ID) REFERENCES VENDEG_CSOPORT (ID) ON DELETE CASCADE ON UPDATE CASCADE;");
                // A pair of groups can appear only once. This is what lets the triggers and
                // procedures below treat a single JOG value per pair as the rule.
                sqlCommandList.Add("ALTER TABLE JOG_ESZKOZ_CS_VENDEG_CS ADD CONSTRAINT UNQ_JOG_ESZKOZ_CS_VENDEG_CS_1 UNIQUE(ESZKOZ_CSOPORT_ID,VENDEG_CSOPORT_ID);");

                sqlCommandList.Add("CREATE INDEX JOG_ESZKOZ_CS_VENDEG_CS_IDX1 ON ESZKOZ_CS (D);");

                sqlCommandList.Add("CREATE INDEX JOG_ESZKOZ_CS_VENDEG_CS_IDX2 ON ESZKOZ_CS (VERZIO);");

                sqlCommandList.Add(string.Format(@"CREATE TRIGGER JOG_ESZKOZ_CS_VENDEG_CS_BI FOR JOG_ESZKOZ_CS_VENDEG_CS
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                        IF (NEW.ID IS NULL) THEN
                            NEW.ID = GEN_ID(GEN_JOG_ESZKOZ_CS_VENDEG_CS_ID,1);          
                        new.verzio = gen_id(GEN_JOG_ESZKOZ_CS_VENDEG_CS_VER,1);           
                   END"));

                // Same VERZIO rule as ESZKOZ_CS_BU: the value is bumped only when the update
                // leaves it untouched.
                sqlCommandList.Add(string.Format(@"CREATE TRIGGER JOG_ESZKOZ_CS_VENDEG_CS_BU FOR JOG_ESZKOZ_CS_VENDEG_CS
                    ACTIVE BEFORE UPDATE POSITION 0
                    AS
                    begin
                        if (old.verzio = new.verzio) then
                            new.verzio = gen_id(GEN_JOG_ESZKOZ_CS_VENDEG_CS_VER,1);
                    END"));

                sqlCommandList.Add(string.Format("GRANT ALL ON JOG_ESZKOZ_CS_VENDEG_CS TO BABILON WITH GRANT OPTION"));                   

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.JOG_ESZKOZ_CS_VENDEG_CS_TABLA_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds an after-insert trigger on ESZKOZ_CS that creates a permission row for the new
        /// device group paired with every existing guest group. It writes into
        /// JOG_ESZKOZ_CS_VENDEG_CS, so that table must already exist.
        /// </summary>
        public void ESZKOZ_CS_AI_TRIGGER_LETREHOZAS()
        {
            string procedureName = "ESZKOZ_CS_AI_TRIGGER_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<string> sqlCommandList = new List<string>();
                // For example, with 3 guest groups, inserting one device group inserts 3 rows,
                // each with jog 0 and d 0. VERZIO and ID come from the table's BI trigger. If a
                // pair already exists, UNQ_JOG_ESZKOZ_CS_VENDEG_CS_1 rejects it and the original
                // insert fails.
                sqlCommandList.Add(@"CREATE TRIGGER ESZKOZ_CS_AI FOR ESZKOZ_CS
                    ACTIVE AFTER INSERT POSITION 0
                    AS
                    DECLARE VARIABLE vendeg_csoport_id INTEGER;
                    begin
                         FOR SELECT t1.id FROM vendeg_csoport t1 INTO :vendeg_csoport_id DO
                         BEGIN
                            INSERT INTO JOG_ESZKOZ_CS_VENDEG_CS(eszkoz_csoport_id, vendeg_csoport_id,jog, datum_ido, d)
                            VALUES(new.id, :vendeg_csoport_id, 0, current_timestamp, 0);
                         END
                    END");
                    
                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_CS_AI_TRIGGER_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Mirror of ESZKOZ_CS_AI for the other side: inserting a guest group creates a jog 0
        /// permission row for it with every existing device group.
        /// </summary>
        public void VENDEG_CSOPORT_AI_TRIGGER_LETREHOZAS()
        {
            string procedureName = "VENDEG_CSOPORT_AI_TRIGGER_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<string> sqlCommandList = new List<string>();
                // For example, with 4 device groups, one new guest group produces 4 new permission
                // rows. With no device groups the loop body never runs and nothing is inserted.
                sqlCommandList.Add(@"CREATE TRIGGER VENDEG_CSOPORT_AI FOR VENDEG_CSOPORT
                    ACTIVE AFTER INSERT POSITION 0
                    AS
                    DECLARE VARIABLE eszkoz_csoport_id INTEGER;
                    begin
                         FOR SELECT t1.id FROM eszkoz_cs t1 INTO :eszkoz_csoport_id DO
                         BEGIN
                            INSERT INTO JOG_ESZKOZ_CS_VENDEG_CS(eszkoz_csoport_id, vendeg_csoport_id,jog, datum_ido, d)
                            VALUES(:eszkoz_csoport_id, new.id, 0, current_timestamp, 0);
                         END
                    END");
                    
                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VENDEG_CSOPORT_AI_TRIGGER_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Inserts the predefined DBEszkozCsoport.RENDSZER row into ESZKOZ_CS, so
        /// ESZKOZ_CS_TABLA_LETREHOZAS must have run first.
        /// </summary>
        public void ESZKOZ_CS_TABLA_INICIALIZALAS()
        {
            string procedureName = "ESZKOZ_CS_TABLA_INICIALIZALAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<IDbDataParameter> parListEszkozCs = new List<IDbDataParameter>();

                DBEszkozCsoport dbSysteamCsoport = DBEszkozCsoport.RENDSZER;
                // The ID is passed explicitly, so ESZKOZ_CS_BI skips the generator for ID. VERZIO
                // is not in the column list because that trigger assigns it.
                parListEszkozCs.Add(_DBPort.CreateDataParameter("@par_id", dbSysteamCsoport.Id));
                parListEszkozCs.Add(_DBPort.CreateDataParameter("@par_nev", dbSysteamCsoport.Nev));
                parListEszkozCs.Add(_DBPort.CreateDataParameter("@par_megjegyzes", dbSysteamCsoport.Megjegyzes));
                parListEszkozCs.Add(_DBPort.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                // The boolean properties are stored as 1 or 0 in the smallint D and S columns.
                parListEszkozCs.Add(_DBPort.CreateDataParameter("@par_d", dbSysteamCsoport.IsDeleted ? 1 : 0));
                parListEszkozCs.Add(_DBPort.CreateDataParameter("@par_s", dbSysteamCsoport.IsSystem ? 1 : 0));

                string query = string.Format("INSERT INTO eszkoz_cs(id, nev,megjegyzes,datum_ido, d, s)  VALUES(@par_id, @par_nev, @par_megjegyzes, @par_datum_ido,@par_d,@par_s)");

                // Uses parameters rather than string formatting for the values. If ESZKOZ_CS_AI
                // already exists at this point, this insert also creates one permission row per
                // existing guest group.
                _DBPort.ExecuteCommand(query, parListEszkozCs, false, 10);

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_CS_TABLA_INICIALIZALAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds ESZKOZ.ESZKOZ_CSOPORT_ID and links it to ESZKOZ_CS with a cascading foreign key.
        /// Deleting or renumbering a device group therefore deletes or follows through to its
        /// devices.
        /// </summary>
        public void ESZKOZ_TABLA_ESZKOZ_CSOPORT_ID_OSZLOP_LETREHOZAS()
        {
            string procedureName = "ESZKOZ_TABLA_ESZKOZ_CSOPORT_ID_OSZLOP_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<string> sqlCommandList = new List<string>();

                // DEFAULT 0 NOT NULL gives every existing ESZKOZ row the value 0 when the column
                // is added.
                sqlCommandList.Add("ALTER TABLE ESZKOZ ADD ESZKOZ_CSOPORT_ID INT32 DEFAULT 0 NOT NULL");
                // The foreign key is added after the column in the same command list. An existing
                // value that matches no ESZKOZ_CS ID makes this statement fail and rolls the whole
                // step back.
                sqlCommandList.Add("ALTER TABLE ESZKOZ ADD CONSTRAINT FK_ESZKOZ_CSOPORT_ID FOREIGN KEY (ESZKOZ_CSOPORT_ID) REFERENCES ESZKOZ_CS (ID) ON DELETE CASCADE ON UPDATE CASCADE;");

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_TABLA_ESZKOZ_CSOPORT_ID_OSZLOP_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds an after-update trigger that copies a changed JOG from a group pair down to the
        /// per-card, per-device rows in JOG_ESZKOZ_KARTYA. It reads eszkoz.eszkoz_csoport_id, so
        /// the column step must have run first.
        /// </summary>
        public void JOG_ESZKOZ_CS_VENDEG_CS_AU_TRIGGER_LETREHOZAS()
        {
            string procedureName = "JOG_ESZKOZ_CS_VENDEG_CS_AU_TRIGGER_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<string> sqlCommandList = new List<string>();
                // The trigger acts only when JOG actually changes; updates that touch only VERZIO
                // or D do nothing here. It loops over every device in the device group and every
                // card with d = 0 whose guest is in the guest group, then updates only existing
                // rows. For example, 2 devices and 3 live cards give at most 6 row updates.
                // Missing JOG_ESZKOZ_KARTYA rows are not created.
                sqlCommandList.Add(@"CREATE TRIGGER JOG_ESZKOZ_CS_VENDEG_CS_AU FOR JOG_ESZKOZ_CS_VENDEG_CS
ACTIVE AFTER UPDATE POSITION 0
AS
DECLARE VARIABLE eszkoz_id INTEGER;
DECLARE VARIABLE kartya_id INTEGER;
BEGIN
   IF (OLD.JOG <> NEW.JOG) THEN
   BEGIN
      FOR SELECT t1.id FROM eszkoz t1 WHERE t1.eszkoz_csoport_id = new.eszkoz_csoport_id INTO :eszkoz_id DO
      BEGIN
         FOR SELECT t2.id FROM kartya t2 WHERE t2.vendeg_id IN (SELECT t3.id FROM vendeg t3 WHERE t3.vendeg_csoport_id = new.vendeg_csoport_id)
         AND (t2.d = 0) INTO :kartya_id DO
         BEGIN
             UPDATE JOG_ESZKOZ_KARTYA t4 SET t4.jog = new.jog WHERE t4.eszkoz_id = :eszkoz_id AND t4.kartya_id = :kartya_id;
         END
       END
    END
END");

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.JOG_ESZKOZ_CS_VENDEG_CS_AU_TRIGGER_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates a procedure that re-applies group permissions to one device, for example after
        /// it joins a device group.
        /// </summary>
        public void SP_U_JOG_ESZKOZ_KARTYA_ECS_LETREHOZAS()
        {
            string procedureName = "SP_U_JOG_ESZKOZ_KARTYA_ECS_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);   

                List<string> sqlCommandList = new List<string>();
                // For each permission row of PAR_ESZKOZ_CSOPORT_ID, the procedure applies that
                // row's JOG to PAR_ESZKOZ_ID's JOG_ESZKOZ_KARTYA rows for every card of every
                // guest in the paired guest group. Unlike the AU trigger, it does not filter cards
                // on d. If the device group has no permission rows, nothing is updated.
                sqlCommandList.Add(@"CREATE PROCEDURE SP_U_JOG_ESZKOZ_KARTYA_ECS(
    PAR_ESZKOZ_ID BIGINT,
    PAR_ESZKOZ_CSOPORT_ID INTEGER)
AS
DECLARE VARIABLE VAR_JOG SMALLINT;
DECLARE VARIABLE VAR_KARTYA_ID INTEGER;
DECLARE VARIABLE VAR_VENDEG_CSOPORT_ID INTEGER;
BEGIN
   FOR SELECT t1.jog, t1.vendeg_csoport_id FROM jog_eszkoz_cs_vendeg_cs t1
   WHERE t1.eszkoz_csoport_id = :par_eszkoz_csoport_id INTO :VAR_JOG, :VAR_VENDEG_CSOPORT_ID DO
   BEGIN
          FOR SELECT t2.id FROM kartya t2 WHERE t2.vendeg_id IN (SELECT t3.id FROM vendeg t3
          WHERE t3.vendeg_csoport_id = :VAR_VENDEG_CSOPORT_ID) INTO :VAR_KARTYA_ID DO
          BEGIN
              UPDATE JOG_ESZKOZ_KARTYA t4 SET t4.jog = :VAR_JOG WHERE t4.eszkoz_id = :PAR_ESZKOZ_ID AND t4.kartya_id = :VAR_KARTYA_ID;
          END
   END
END");

                // Only EXECUTE is granted to BABILON; the procedure's own updates run under the
                // procedure's rights.
                sqlCommandList.Add(string.Format("GRANT EXECUTE ON PROCEDURE SP_U_JOG_ESZKOZ_KARTYA_ECS TO BABILON"));

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_JOG_ESZKOZ_KARTYA_ECS_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates the card-side counterpart: a procedure that re-applies group permissions to one
        /// card, based on the group of the guest it belongs to.
        /// </summary>
        public void SP_U_JOG_ESZKOZ_KARTYA_V_LETREHOZAS()
        {
            string procedureName = "SP_U_JOG_ESZKOZ_KARTYA_V_LETREHOZAS";
            try
            {
                LogDebug(procedureName);

                _beginTransaction(true);

                List<string> sqlCommandList = new List<string>();
                // The guest's group is read with a scalar subquery. If PAR_VENDEG_ID matches no
                // guest, the result is NULL, no permission row matches, and nothing changes.
                // Otherwise, every permission row of that guest group sets JOG on the card's row
                // for each device in the paired device group. For example, 2 device groups with 5
                // devices in total give at most 5 updates.
                sqlCommandList.Add(@"CREATE PROCEDURE SP_U_JOG_ESZKOZ_KARTYA_V(
    PAR_KARTYA_ID INTEGER,
    PAR_VENDEG_ID INTEGER)
AS
DECLARE VARIABLE VAR_JOG SMALLINT;
DECLARE VARIABLE VAR_ESZKOZ_ID INTEGER;
DECLARE VARIABLE VAR_ESZKOZ_CSOPORT_ID INTEGER;
BEGIN
   FOR SELECT t1.jog, t1.eszkoz_csoport_id FROM jog_eszkoz_cs_vendeg_cs t1
   WHERE t1.vendeg_csoport_id = (SELECT t2.vendeg_csoport_id FROM vendeg t2 WHERE t2.id = :PAR_VENDEG_ID) INTO :VAR_JOG, :VAR_ESZKOZ_CSOPORT_ID DO
   BEGIN
          FOR SELECT t2.id FROM eszkoz t2 WHERE t2.eszkoz_csoport_id = :VAR_ESZKOZ_CSOPORT_ID INTO :VAR_ESZKOZ_ID DO
          BEGIN
              UPDATE JOG_ESZKOZ_KARTYA t4 SET t4.jog = :VAR_JOG WHERE t4.eszkoz_id = :VAR_ESZKOZ_ID AND t4.kartya_id = :PAR_KARTYA_ID;
          END
   END
END");

                // Grants only EXECUTE on the new procedure to BABILON, as with
                // SP_U_JOG_ESZKOZ_KARTYA_ECS.
                sqlCommandList.Add(string.Format("GRANT EXECUTE ON PROCEDURE SP_U_JOG_ESZKOZ_KARTYA_V TO BABILON"));

                _DBPort.ExecuteCommandList(sqlCommandList.GetEnumerator());

                //Adatbázis verzió regiszrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_JOG_ESZKOZ_KARTYA_V_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", procedureName));
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, procedureName, "");
                throw new DBException(ex);
            }
        }
    }
}
