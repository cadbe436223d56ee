/*
 * Schema-upgrade steps of DM, each creating or changing database objects in its own transaction:
 * tables for sent SMS records, routes, route nodes, their link tables and travelled routes, an
 * upsert procedure, a KARTYA data update and a new SP_GET_VERZIOK body. Every step logs, calls
 * _beginTransaction(true), runs its SQL, records its AdatbazisAzonosito value through
 * AdatbazisVerzioRegisztacio and commits; on any exception it rolls back, logs and rethrows
 * wrapped in DBException. Steps depend on one another: UTVONAL and UTVONAL_CSOMOPONT must exist
 * before the link tables and the SP_GET_VERZIOK rewrite, and REL_ESZKOZ_UTVONAL must exist before
 * its procedure.
 */
using System;
using System.Collections.Generic;

using TalsaTix.Database;
using TalsaTix.Log;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Ebben a namespace-ben lévő osztály a DM osztály egyes funkcionalitásait bontja ki metódusokba  
    /// </summary>
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Creates KULDOTT_SMS_ESZKOZ, whose two foreign keys point to ESZKOZ, so ESZKOZ must
        /// already exist. Unlike the route tables, it has no VERZIO or D column and no version
        /// trigger.
        /// </summary>
        public void KULDOTT_SMS_ESZKOZ_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "KULDOTT_SMS_ESZKOZ tábla létrehozása");
                // The transaction opens before the command list is built, so everything up to
                // _commit, including the version registration, falls under the _rollback in the
                // catch.
                _beginTransaction(true);
                List<string> qry = new List<string>();               

                // Commands are added in dependency order: the generator before the trigger that
                // calls GEN_ID on it, and the table before its constraints, index and grant.
                qry.Add("CREATE GENERATOR GEN_KULDOTT_SMS_ESZKOZ_ID");
                // Starting the generator at 0 makes GEN_ID(...,1) return 1 for the first row that
                // needs an ID, then 2, 3 and so on.
                qry.Add("SET GENERATOR GEN_KULDOTT_SMS_ESZKOZ_ID TO 0");
        
                qry.Add(@"CREATE TABLE KULDOTT_SMS_ESZKOZ (
                ID                      INT32 NOT NULL,  
                ESZKOZ_ID               UINT32 NOT NULL,
                CEL_ESZKOZ_ID           UINT32 NOT NULL,
                TELEFONSZAM             STRING_250 NOT NULL,             
                SMS_UZENET              STRING_250 NOT NULL,        
                DATUM_IDO               DATETIME NOT NULL                                
                );");
                qry.Add("ALTER TABLE KULDOTT_SMS_ESZKOZ ADD CONSTRAINT PK_KULDOTT_SMS_ESZKOZ PRIMARY KEY (ID)");

                // ON DELETE SET DEFAULT sets the referencing column to its default when the ESZKOZ
                // row is deleted, rather than refusing the delete. ON UPDATE CASCADE carries a
                // changed ESZKOZ.ID into this table.
                qry.Add(@"ALTER TABLE KULDOTT_SMS_ESZKOZ ADD CONSTRAINT FK_KULDOTT_SMS_ESZKOZ_1 FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // Both the sending and the target device reference ESZKOZ, so each inserted row
                // needs two existing ESZKOZ ids.
                qry.Add(@"ALTER TABLE KULDOTT_SMS_ESZKOZ ADD CONSTRAINT FK_KULDOTT_SMS_ESZKOZ_2 FOREIGN KEY (CEL_ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                // The composite index serves lookups by device that filter or order on DATUM_IDO.
                // string.Format is given no arguments here, so the text passes through unchanged.
                qry.Add(string.Format(@"CREATE ASCENDING INDEX KULDOTT_SMS_ESZKOZ_IDX1 ON KULDOTT_SMS_ESZKOZ (ESZKOZ_ID, DATUM_IDO);"));

                // Only a missing ID is filled from the generator. An insert that supplies its own
                // ID keeps it and does not advance the generator.
                qry.Add(@"CREATE TRIGGER KULDOTT_SMS_ESZKOZ_BI FOR KULDOTT_SMS_ESZKOZ
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_KULDOTT_SMS_ESZKOZ_ID,1);                 
                END");
                // The grant comes last because it needs the table to exist. WITH GRANT OPTION lets
                // the grantee pass these rights on.
                qry.Add("GRANT ALL ON KULDOTT_SMS_ESZKOZ TO BABILON WITH GRANT OPTION");

                // If any command fails, its exception reaches the catch and nothing later in this
                // method runs, including the version registration.
                _DBPort.ExecuteCommandList(qry.GetEnumerator());
                // Registration runs before _commit, so a failure while recording the version also
                // lands in the catch and is rolled back together with the schema commands.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KULDOTT_SMS_ESZKOZ_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> KULDOTT_SMS_ESZKOZ_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                // _rollback runs before logging, so the transaction is closed even if LogException
                // throws. The original exception then reaches callers wrapped in DBException.
                _rollback();
                LogException(ex, "KULDOTT_SMS_ESZKOZ_TABLA_LETREHOZAS", "Hiba a KULDOTT_SMS_ESZKOZ tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates UTVONAL with two generators: one for row IDs and one for VERZIO. VERZIO is the
        /// counter that the route triggers advance and that SP_GET_VERZIOK reads.
        /// </summary>
        public void UTVONAL_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "UTVONAL tábla létrehozása");
                _beginTransaction(true);
                List<string> qry = new List<string>();

                qry.Add("CREATE GENERATOR GEN_UTVONAL_ID");
                qry.Add("SET GENERATOR GEN_UTVONAL_ID TO 0");
                
                // GEN_UTVONAL_VERZIO is shared by this table's triggers and by the REL_UTVONAL_UCS
                // and REL_ESZKOZ_UTVONAL triggers, so every change in any of them draws from the
                // same sequence.
                qry.Add("CREATE GENERATOR GEN_UTVONAL_VERZIO");
                qry.Add("SET GENERATOR GEN_UTVONAL_VERZIO TO 0");

                qry.Add(@"CREATE TABLE UTVONAL (
                   ID                      INT32 NOT NULL,                         
                   NEV                     STRING_250,
                   MEGJEGYZES              STRING_250,                 
                   IDO_TURES               TIME NOT NULL,
                   TAV_TURES               INT32 NOT NULL,
                   AZONOSITO               UINT32 NOT NULL,
                   VERZIO                  UINT32 NOT NULL,               
                   DATUM_IDO               DATETIME NOT NULL,
                   D                       SMALLINT NOT NULL
                   );");

                qry.Add("ALTER TABLE UTVONAL ADD CONSTRAINT PK_UTVONAL PRIMARY KEY (ID)");

                // Only the ID assignment is conditional. The VERZIO assignment runs on every
                // insert, so any VERZIO the caller gives is replaced by the next generator value.
                qry.Add(@"CREATE TRIGGER UTVONAL_BI FOR UTVONAL
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_UTVONAL_ID,1);   
                   NEW.VERZIO = GEN_ID(GEN_UTVONAL_VERZIO,1);            
                   END");

                // An update that leaves VERZIO unchanged gets a fresh one: with VERZIO 5 and the
                // generator at 9, renaming a route stores VERZIO 10. An update that sets VERZIO
                // itself keeps that value, which lets the link-table triggers bump a route without
                // drawing twice.
                qry.Add(@"CREATE TRIGGER UTVONAL_BU FOR UTVONAL
                   ACTIVE BEFORE UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.VERZIO = NEW.VERZIO) THEN
                       NEW.VERZIO = GEN_ID(GEN_UTVONAL_VERZIO,1);  
                   END");


                qry.Add("GRANT ALL ON UTVONAL TO BABILON WITH GRANT OPTION");
         
                // The route table must be committed before the link tables and MEGTETT_UTVONAL can
                // reference it.
                _DBPort.ExecuteCommandList(qry.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.UTVONAL_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> UTVONAL_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "UTVONAL_TABLA_LETREHOZAS", "Hiba az UTVONAL tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates UTVONAL_CSOMOPONT with the same ID and VERZIO generator scheme as UTVONAL. Apart
        /// from VERZIO, DATUM_IDO and D, only NEV is required; AZONOSITO, the GPS coordinates and
        /// CIM may be null.
        /// </summary>
        public void UTVONAL_CSOMOPONT_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "UTVONAL_CSOMOPONT tábla létrehozása"); 
                _beginTransaction(true);
                List<string> qry = new List<string>();

                qry.Add("CREATE GENERATOR GEN_UTVONAL_CSOMOPONT_ID");
                qry.Add("SET GENERATOR GEN_UTVONAL_CSOMOPONT_ID TO 0");

                qry.Add("CREATE GENERATOR GEN_UTVONAL_CSOMOPONT_VERZIO");
                qry.Add("SET GENERATOR GEN_UTVONAL_CSOMOPONT_VERZIO TO 0");

                qry.Add(@"CREATE TABLE UTVONAL_CSOMOPONT (
                   ID                      INT32 NOT NULL,                        
                   NEV                     STRING_250 NOT NULL,
                   MEGJEGYZES              STRING_250,
                   AZONOSITO               UINT32,
                   GPS_SZELESSEG           DOUBLE PRECISION,
                   GPS_HOSSZUSAG           DOUBLE PRECISION,
                   CIM                     STRING_250,                   
                   VERZIO                  UINT32 NOT NULL,               
                   DATUM_IDO               DATETIME NOT NULL,
                   D                       SMALLINT NOT NULL
                   );");

                qry.Add("ALTER TABLE UTVONAL_CSOMOPONT ADD CONSTRAINT PK_UTVONAL_CSOMOPONT PRIMARY KEY (ID)");

                // As in UTVONAL, the ID is filled only when null, while VERZIO is overwritten from
                // GEN_UTVONAL_CSOMOPONT_VERZIO on every insert.
                qry.Add(@"CREATE TRIGGER UTVONAL_CSOMOPONT_BI FOR UTVONAL_CSOMOPONT
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_UTVONAL_CSOMOPONT_ID,1);   
                   NEW.VERZIO = GEN_ID(GEN_UTVONAL_CSOMOPONT_VERZIO,1);            
                   END");

                // Draws a new version only when the update did not change VERZIO itself.
                qry.Add(@"CREATE TRIGGER UTVONAL_CSOMOPONT_BU FOR UTVONAL_CSOMOPONT
                   ACTIVE BEFORE UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.VERZIO = NEW.VERZIO) THEN
                       NEW.VERZIO = GEN_ID(GEN_UTVONAL_CSOMOPONT_VERZIO,1);  
                   END");

                qry.Add("GRANT ALL ON UTVONAL_CSOMOPONT TO BABILON WITH GRANT OPTION");

                // UTVONAL_CSOMOPONT must exist before REL_UTVONAL_UCS, whose second foreign key
                // refers to it.
                _DBPort.ExecuteCommandList(qry.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.UTVONAL_CSOMOPONT_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> UTVONAL_CSOMOPONT_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "UTVONAL_CSOMOPONT_TABLA_LETREHOZAS", "Hiba az UTVONAL_CSOMOPONT tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates REL_UTVONAL_UCS, linking UTVONAL and UTVONAL_CSOMOPONT. Both tables and
        /// GEN_UTVONAL_VERZIO must already exist, so the two route-table methods must run first.
        /// </summary>
        public void REL_UTVONAL_UTVONAL_CSOMOPONT_TABLA_LETREHOZAS()
        {
            try
            {
                // The log text uses the shorter REL_UTVONAL_UCS name, which is the table actually
                // created below.
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "REL_UTVONAL_UCS tábla létrehozása"); 
                _beginTransaction(true);
                List<string> qry = new List<string>();

                qry.Add("CREATE GENERATOR GEN_REL_UTVONAL_UCS_ID");
                qry.Add("SET GENERATOR GEN_REL_UTVONAL_UCS_ID TO 0");
              
                qry.Add(@"CREATE TABLE REL_UTVONAL_UCS (
                   ID                      INT32 NOT NULL,                        
                   UTVONAL_ID              INT32 NOT NULL,
                   UTVONAL_CSOMOPONT_ID    INT32 NOT NULL,
                   SORSZAM                 BYTE NOT NULL,
                   IDO                     TIME NOT NULL,
                   D                       SMALLINT NOT NULL
                   );");

                qry.Add("ALTER TABLE REL_UTVONAL_UCS ADD CONSTRAINT PK_REL_UTVONAL_UCS PRIMARY KEY (ID)");

                // Deleting a route sets UTVONAL_ID to its default rather than blocking the delete,
                // and a changed UTVONAL.ID cascades here.
                qry.Add(@"ALTER TABLE REL_UTVONAL_UCS ADD CONSTRAINT FK_REL_UTVONAL_UCS_1 FOREIGN KEY (UTVONAL_ID) REFERENCES UTVONAL (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                qry.Add(@"ALTER TABLE REL_UTVONAL_UCS ADD CONSTRAINT FK_REL_UTVONAL_UCS_2 FOREIGN KEY (UTVONAL_CSOMOPONT_ID) REFERENCES UTVONAL_CSOMOPONT (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                // Besides filling the ID, inserting a link bumps the parent route's VERZIO.
                // Because that UPDATE sets VERZIO itself, UTVONAL_BU sees OLD.VERZIO differ from
                // NEW.VERZIO and does not draw a second value.
                qry.Add(@"CREATE TRIGGER REL_UTVONAL_UCS_BI FOR REL_UTVONAL_UCS
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_REL_UTVONAL_UCS_ID,1);                      
                   UPDATE UTVONAL t1 set t1.verzio = gen_id(gen_utvonal_verzio,1) where t1.id = new.utvonal_id;                                                
                   END");

                // After an update, the route version is bumped only when D or SORSZAM changed.
                // Changing only IDO or UTVONAL_CSOMOPONT_ID leaves it as is, and only the route in
                // NEW.UTVONAL_ID is touched.
                qry.Add(@"CREATE TRIGGER REL_UTVONAL_UCS_AU FOR REL_UTVONAL_UCS
                   ACTIVE AFTER UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.D <> NEW.D or OLD.SORSZAM <> NEW.SORSZAM) THEN
                       UPDATE UTVONAL t1 set t1.verzio = gen_id(gen_utvonal_verzio,1) where t1.id = new.utvonal_id;
                   END");

                qry.Add("GRANT ALL ON REL_UTVONAL_UCS TO BABILON WITH GRANT OPTION");
                

                // A failure here, for example because UTVONAL or UTVONAL_CSOMOPONT is absent,
                // stops the method before registration.
                _DBPort.ExecuteCommandList(qry.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_UTVONAL_UTVONAL_CSOMOPONT_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_UTVONAL_UTVONAL_CSOMOPONT_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "REL_UTVONAL_UTVONAL_CSOMOPONT_TABLA_LETREHOZAS", "Hiba a REL_UTVONAL_UCS tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates REL_ESZKOZ_UTVONAL, linking devices to routes. It needs ESZKOZ, UTVONAL and the
        /// gen_eszkoz_verzio and gen_utvonal_verzio generators to exist.
        /// </summary>
        public void REL_ESZKOZ_UTVONAL_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "REL_ESZKOZ_UTVONAL tábla létrehozása"); 
                _beginTransaction(true);
                List<string> qry = new List<string>();

                qry.Add("CREATE GENERATOR GEN_REL_ESZKOZ_UTVONAL_ID");
                qry.Add("SET GENERATOR GEN_REL_ESZKOZ_UTVONAL_ID TO 0");
                
                qry.Add(@"CREATE TABLE REL_ESZKOZ_UTVONAL (
                   ID                      INT32 NOT NULL,
                   ESZKOZ_ID               UINT32 NOT NULL,
                   UTVONAL_ID              INT32 NOT NULL,
                   D                       SMALLINT NOT NULL
                   );");

                qry.Add("ALTER TABLE REL_ESZKOZ_UTVONAL ADD CONSTRAINT PK_REL_ESZKOZ_UTVONAL PRIMARY KEY (ID)");

                qry.Add(@"ALTER TABLE REL_ESZKOZ_UTVONAL ADD CONSTRAINT FK_REL_ESZKOZ_UTVONAL_1 FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                qry.Add(@"ALTER TABLE REL_ESZKOZ_UTVONAL ADD CONSTRAINT FK_REL_ESZKOZ_UTVONAL_2 FOREIGN KEY (UTVONAL_ID) REFERENCES UTVONAL (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                // Each new link advances both the device's and the route's VERZIO, so
                // SP_GET_VERZIOK reports a change under both ESZKOZ and UTVONAL.
                qry.Add(@"CREATE TRIGGER REL_ESZKOZ_UTVONAL_BI FOR REL_ESZKOZ_UTVONAL
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_REL_ESZKOZ_UTVONAL_ID,1);                      
                   UPDATE ESZKOZ t1 set t1.verzio = gen_id(gen_eszkoz_verzio,1) where t1.id = new.eszkoz_id;                 
                   UPDATE UTVONAL t1 set t1.verzio = gen_id(gen_utvonal_verzio,1) where t1.id = new.utvonal_id;                             
                   END");

                // Only a change of D bumps the two versions. The inner BEGIN...END groups both
                // UPDATEs under the IF, unlike the single-statement IF in the insert triggers.
                qry.Add(@"CREATE TRIGGER REL_ESZKOZ_UTVONAL_AU FOR REL_ESZKOZ_UTVONAL
                   ACTIVE AFTER UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.D <> NEW.D) THEN
                   BEGIN
                        UPDATE ESZKOZ t1 set t1.verzio = gen_id(gen_eszkoz_verzio,1) where t1.id = new.eszkoz_id;
                        UPDATE UTVONAL t1 set t1.verzio = gen_id(gen_utvonal_verzio,1) where t1.id = new.utvonal_id;
                   END
                   END");
                qry.Add("GRANT ALL ON REL_ESZKOZ_UTVONAL TO BABILON WITH GRANT OPTION");

                // This table must exist before SP_U_REL_ESZKOZ_UTVONAL_LETREHOZAS runs, because
                // that procedure reads and writes it.
                _DBPort.ExecuteCommandList(qry.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_ESZKOZ_UTVONAL_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_ESZKOZ_UTVONAL_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "REL_ESZKOZ_UTVONAL_TABLA_LETREHOZAS", "Hiba a REL_ESZKOZ_UTVONAL tábla létrehozásakor");
                throw new DBException(ex);
            }
        }


        /// <summary>
        /// Creates SP_U_REL_ESZKOZ_UTVONAL. Unlike the table steps, it runs two single commands
        /// rather than a command list.
        /// </summary>
        public void SP_U_REL_ESZKOZ_UTVONAL_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_U_REL_ESZKOZ_UTVONAL tárolt eljárás létrehozása");
                _beginTransaction(true);

                // Upsert keyed on the (eszkoz_id, utvonal_id) pair. A local variable starts as
                // NULL, and a SELECT with no match leaves it NULL, so the else branch inserts;
                // REL_ESZKOZ_UTVONAL_BI then supplies the ID. Example: a call with D=1 for a new
                // pair inserts a row and bumps both versions. A later call with D=0 updates the
                // row, and REL_ESZKOZ_UTVONAL_AU bumps them again. Repeating D=0 rewrites the row
                // but leaves the versions unchanged.
                string str_qry = string.Format(@"CREATE PROCEDURE SP_U_REL_ESZKOZ_UTVONAL(
    PAR_ESZKOZ_ID BIGINT,
    PAR_UTVONAL_ID INTEGER,
    PAR_D SMALLINT)
AS
DECLARE VARIABLE VAR_REL_ESZKOZ_UTVONAL_ID INTEGER;
begin
     SELECT t1.id FROM REL_ESZKOZ_UTVONAL t1 WHERE t1.eszkoz_id = :par_eszkoz_id and
     t1.utvonal_id = :par_utvonal_id into :VAR_REL_ESZKOZ_UTVONAL_ID;
     if (:VAR_REL_ESZKOZ_UTVONAL_ID is not null) then
        UPDATE REL_ESZKOZ_UTVONAL t1 set t1.d = :par_d where t1.id = :VAR_REL_ESZKOZ_UTVONAL_ID;
     else
        INSERT into REL_ESZKOZ_UTVONAL (eszkoz_id, utvonal_id, d)
        values (:PAR_ESZKOZ_ID, :PAR_UTVONAL_ID, :PAR_D);
END
");
                _DBPort.ExecuteCommand(str_qry);

                // The execute grant needs the procedure to exist, so it follows the CREATE in the
                // same transaction.
                str_qry = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_U_REL_ESZKOZ_UTVONAL TO BABILON");
                _DBPort.ExecuteCommand(str_qry);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_REL_ESZKOZ_UTVONAL_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_REL_ESZKOZ_UTVONAL_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_U_REL_ESZKOZ_UTVONAL_LETREHOZAS", "Hiba az SP_U_REL_ESZKOZ_UTVONAL tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Data-only step: KARTYA rows whose szabvany is NULL or 0 get 1. Other values are left
        /// alone, so running the step a second time changes nothing further.
        /// </summary>
        public void KARTYA_TABLA_SZABVANY_OSZLOP_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "KARTYA_TABLA_SZABVANY_OSZLOP_FRISSITES");
                _beginTransaction(true);

                // NULL needs its own condition, because NULL = 0 is not true in SQL and such rows
                // would otherwise be skipped.
                string str_qry = string.Format(@"update kartya t1 set t1.szabvany = 1 where (t1.szabvany is null) or (t1.szabvany = 0)");
                _DBPort.ExecuteCommand(str_qry);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_TABLA_SZABVANY_OSZLOP_FRISSITES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> KARTYA_TABLA_SZABVANY_OSZLOP_FRISSITES sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "KARTYA_TABLA_SZABVANY_OSZLOP_FRISSITES", "Hiba a KARTYA_TABLA_SZABVANY_OSZLOP_FRISSITES eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// SP_GET_VERZIOK 4
        /// </summary>
        public void SP_GET_VERZIOK_FRISSITES_4()
        {
            // ALTER PROCEDURE replaces the body of an existing SP_GET_VERZIOK, so that procedure
            // must already exist. The body ends with rows for UTVONAL_CSOMOPONT and UTVONAL, so
            // their generators must be created first.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_GET_VERZIOK tárolt eljárás frissítése negyedszer");
                _beginTransaction(true);

                // Each block sets NEV and reads its generator with GEN_ID(...,0), which returns
                // the current value without advancing it; SUSPEND then emits one row. The 27 rows
                // come out with ID 0 to 26, UTVONAL last at 26. Appending new blocks at the end
                // keeps the existing IDs unchanged.
                string str_qry = string.Format(@"ALTER PROCEDURE SP_GET_VERZIOK 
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

     NEV = 'UTVONAL_CSOMOPONT';
     ERTEK =  gen_id(gen_utvonal_csomopont_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'UTVONAL';
     ERTEK =  gen_id(gen_utvonal_verzio,0);
     suspend;
     ID = ID + 1;

END");
                _DBPort.ExecuteCommand(str_qry);

                str_qry = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_GET_VERZIOK TO BABILON");
                _DBPort.ExecuteCommand(str_qry);

                // The identifier recorded here marks this step as done, matching the method name
                // like every other step.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_GET_VERZIOK_FRISSITES_4);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_GET_VERZIOK_FRISSITES_4 sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_GET_VERZIOK_FRISSITES_4", "Hiba az SP_GET_VERZIOK tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates MEGTETT_UTVONAL, a time-stamped record pairing a device with a route. ESZKOZ and
        /// UTVONAL must exist first. There is no version trigger, so inserts here do not change
        /// what SP_GET_VERZIOK reports.
        /// </summary>
        public void MEGTETT_UTVONAL_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "MEGTETT_UTVONAL tábla létrehozása"); 
                _beginTransaction(true);
                List<string> qry = new List<string>();

                qry.Add("CREATE GENERATOR GEN_MEGTETT_UTVONAL_ID");
                qry.Add("SET GENERATOR GEN_MEGTETT_UTVONAL_ID TO 0");

                qry.Add(@"CREATE TABLE MEGTETT_UTVONAL (
                   ID                      INT32 NOT NULL,                         
                   ESZKOZ_ID               UINT32 NOT NULL,
                   UTVONAL_ID              INT32 NOT NULL,   
                   DATUM_IDO               DATETIME NOT NULL
                   );");

                // The primary key and both foreign keys are added after the table. Deleting a
                // device or route sets the referencing column to its default instead of failing.
                qry.Add("ALTER TABLE MEGTETT_UTVONAL ADD CONSTRAINT PK_MEGTETT_UTVONAL PRIMARY KEY (ID)");
                qry.Add(@"ALTER TABLE MEGTETT_UTVONAL ADD CONSTRAINT FK_MEGTETT_UTVONAL_1 FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                qry.Add(@"ALTER TABLE MEGTETT_UTVONAL ADD CONSTRAINT FK_MEGTETT_UTVONAL_2 FOREIGN KEY (UTVONAL_ID) REFERENCES UTVONAL (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                // Only a NULL ID is filled from GEN_MEGTETT_UTVONAL_ID, starting at 1.
                qry.Add(@"CREATE TRIGGER MEGTETT_UTVONAL_BI FOR MEGTETT_UTVONAL
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_MEGTETT_UTVONAL_ID,1);          
                   END");

                qry.Add("GRANT ALL ON MEGTETT_UTVONAL TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(qry.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MEGTETT_UTVONAL_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> MEGTETT_UTVONAL_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "MEGTETT_UTVONAL_TABLA_LETREHOZAS", "Hiba a MEGTETT_UTVONAL tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

    }
}
