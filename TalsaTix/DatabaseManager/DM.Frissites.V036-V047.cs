/*
 * Applies a series of schema and data migrations to the database, one public DM method per step:
 * stored procedures, a view, tables, generators, triggers, an index, columns and a data backfill.
 * Every step logs, opens a transaction with _beginTransaction(true), sends its SQL through
 * _DBPort, records its AdatbazisAzonosito value with AdatbazisVerzioRegisztacio, then commits and
 * logs success. On any exception it rolls back, logs via LogException and rethrows as DBException.
 * Some steps need objects made by others, such as the TRANZAKCIO_ESEMENY.VENDEG_ID column and the
 * VENDEG_TR_SEGED table, so their order matters.
 */
using TalsaTix.Database;
using TalsaTix.Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Adatbázis kezelő DB módosító műveletek 
    /// </summary>
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Ide kerülnek a közös frissítésekhez szükséges eljárások
        /// </summary>
        #region adatbazis frissites eljárások. Átfutás közben észleltem a változást/Idővonal0138

        public void SP_I_ESEMENY_FRISSITES()
        {
            // Replaces the body of SP_I_ESEMENY in place with ALTER, so the procedure must already
            // exist; on a database without it the command fails and the step is rolled back.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_ESEMENY tárolt eljárás frissítése");
                _beginTransaction(true);
                string sql;

                // The SQL goes through string.Format with no arguments, so it comes back
                // unchanged, but a literal brace added to the text would make string.Format throw
                // FormatException. The procedure takes a fresh ID from gen_esemeny_id, inserts the
                // event with d and s set to 0, and returns a single row with ERROR 0 and that ID.
                sql = string.Format(
@"ALTER PROCEDURE SP_I_ESEMENY (
    PAR_FELHASZNALO_ID INTEGER,
    PAR_ESZKOZ_ID BIGINT,
    PAR_TIPUS INTEGER,
    PAR_REKORD_ID BIGINT,
    PAR_UZENET VARCHAR(1000),
    PAR_MEGJEGYZES_1 VARCHAR(1000),
    PAR_MEGJEGYZES_2 VARCHAR(1000),
    PAR_DATUM_IDO TIMESTAMP)
RETURNS (
    ERROR INTEGER,
    ID INTEGER)
AS
DECLARE VARIABLE VAR_KARTYA_ID INTEGER;
begin
     ERROR = 0;
     ID =  gen_id(gen_esemeny_id,1);
     insert into esemeny (id, felhasznalo_id, eszkoz_id, tipus, rekord_id, uzenet, megjegyzes_1, megjegyzes_2, datum_ido, d, s)
     values (:id, :PAR_FELHASZNALO_ID, :PAR_ESZKOZ_ID, :PAR_TIPUS, :par_rekord_id, :PAR_UZENET, :PAR_MEGJEGYZES_1, :PAR_MEGJEGYZES_2, :PAR_DATUM_IDO, 0, 0);
     suspend;
END");
                _DBPort.ExecuteCommand(sql);

                sql = string.Format(
@"GRANT EXECUTE ON PROCEDURE SP_I_ESEMENY TO BABILON");
                _DBPort.ExecuteCommand(sql);

                // Marks this step as applied; it runs before _commit and inside the try, so a
                // failing registration also leads to _rollback and DBException.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_ESEMENY_FRISSITES);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_ESEMENY_FRISSITES sikeres");
            }
            catch (Exception ex)
            {
                // Rollback comes before logging so that a failure inside LogException cannot leave
                // the transaction open.
                _rollback();
                LogException(ex, "SP_I_ESEMENY_FRISSITES", "Hiba az SP_I_ESEMENY tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Rewrites SP_GET_VERZIOK as a selectable procedure returning one row per version counter:
        /// 23 rows with ID 0 to 22 in the listed order, NEV the counter's label and ERTEK its
        /// current value. gen_id with a step of 0 reads a generator without advancing it, so
        /// calling the procedure changes no counter.
        /// </summary>
        public void SP_GET_VERZIOK_FRISSITES_2()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_GET_VERZIOK tárolt eljárás frissítése");
                _beginTransaction(true);
                string sql;
                                
                // ID is the row's position, not a stored key: appending a new counter at the end
                // keeps every existing ID, while inserting one in the middle shifts every later
                // row, e.g. a new row placed before ZONA would move ZONA from 16 to 17.
                sql = string.Format(
@"ALTER PROCEDURE SP_GET_VERZIOK 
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

END");
                _DBPort.ExecuteCommand(sql);  

                sql = string.Format(
@"GRANT EXECUTE ON PROCEDURE SP_GET_VERZIOK TO BABILON");
                _DBPort.ExecuteCommand(sql);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_GET_VERZIOK_FRISSITES_2);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_GET_VERZIOK_FRISSITES_2 sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_GET_VERZIOK_FRISSITES_2", "Hiba az SP_GET_VERZIOK tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates the NR_MULTI_RFIDREADER table together with its ID generator, primary key,
        /// foreign key to ESZKOZ, auto-ID trigger, three indexes and grant, all sent as one ordered
        /// command list.
        /// </summary>
        public void NR_MULTI_RFIDREADER_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NR_MULTI_RFIDREADER tábla létrehozása");
                _beginTransaction(true);

                List<string> SQLList = new List<string>();
                
                // The generator has to exist before the trigger that calls GEN_ID on it is
                // created; it starts at 0, so the first trigger-assigned ID is 1.
                SQLList.Add(@"CREATE GENERATOR GEN_NR_MULTI_RFIDREADER_ID");
                SQLList.Add(@"SET GENERATOR GEN_NR_MULTI_RFIDREADER_ID TO 0");

                // UINT32, INT32, DATETIME and STRING_8192 are not built-in column types, so they
                // must be domains already defined in the database for this statement to succeed.
                // NAPLO_FILE_ID, ADAT_STRING, BELEPESI_AZONOSITO and KARTYA_ID may be null; the
                // rest are required.
                SQLList.Add(@"CREATE TABLE NR_MULTI_RFIDREADER (
                ID                      UINT32 NOT NULL,
                ESZKOZ_ID               UINT32 NOT NULL,   
                SORSZAM                 UINT32 NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                LOG_TIPUS               INT32 NOT NULL,
                SECOFFSET               INT32 NOT NULL,
                READ_INDEX              INT32 NOT NULL,
                NAPLO_FILE_ID           UINT32,
                ADAT_STRING             STRING_8192,
                BELEPESI_AZONOSITO      UINT32,
                KARTYA_ID               INTEGER
                );");

                SQLList.Add(@"ALTER TABLE NR_MULTI_RFIDREADER ADD CONSTRAINT PK_NR_MULTI_RFIDREADER PRIMARY KEY (ID)");
                // ON UPDATE CASCADE rewrites ESZKOZ_ID here when the referenced ESZKOZ ID changes;
                // ON DELETE SET DEFAULT assigns the column's default when that ESZKOZ row is
                // deleted.
                SQLList.Add(@"ALTER TABLE NR_MULTI_RFIDREADER ADD CONSTRAINT FK_NR_MULTI_RFIDREADER FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE"); 

                // The trigger fills ID only when the insert leaves it null; an ID supplied by the
                // insert is kept and does not advance GEN_NR_MULTI_RFIDREADER_ID.
                SQLList.Add(@"CREATE TRIGGER NR_MULTI_RFIDREADER_BI FOR NR_MULTI_RFIDREADER
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_NR_MULTI_RFIDREADER_ID,1);               
                END");

                SQLList.Add(string.Format(@"CREATE ASCENDING INDEX NR_MULTI_RFIDREADER_IDX1 ON NR_MULTI_RFIDREADER (DATUM_IDO);"));

                SQLList.Add(string.Format(@"CREATE ASCENDING INDEX NR_MULTI_RFIDREADER_IDX2 ON NR_MULTI_RFIDREADER (LOG_TIPUS);"));

                SQLList.Add(string.Format(@"CREATE ASCENDING INDEX NR_MULTI_RFIDREADER_IDX3 ON NR_MULTI_RFIDREADER (SORSZAM);"));

                SQLList.Add(@"GRANT ALL ON NR_MULTI_RFIDREADER TO BABILON WITH GRANT OPTION");

                // ExecuteCommandList receives an enumerator over SQLList, so commands run in the
                // order they were added: generator, table, constraints, trigger, indexes, grant.
                _DBPort.ExecuteCommandList(SQLList.GetEnumerator());


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NR_MULTI_RFIDREADER_TABLA_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NR_MULTI_RFIDREADER_TABLA_LETREHOZAS sikeres");
            }
            catch(Exception ex)
            {
                _rollback();
                LogException(ex, "NR_MULTI_RFIDREADER_TABLA_LETREHOZAS", "Hiba az NR_MULTI_RFIDREADER tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds a nullable SZABVANY integer column to KARTYA; rows already in the table get null
        /// there. SP_I_KARTYA_2 matches cards on SZAM together with SZABVANY, so this column has to
        /// exist before that procedure is created.
        /// </summary>
        public void KARTYA_TABLA_SZABVANY_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "KARTYA tábla frissítése SZABVANY oszloppal");

                _beginTransaction(true);

                string sql;

                sql = string.Format(
@"alter table KARTYA add SZABVANY Int32");
                _DBPort.ExecuteCommand(sql);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_TABLA_SZABVANY_OSZLOP_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> KARTYA_TABLA_SZABVANY_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "KARTYA_TABLA_SZABVANY_OSZLOP_LETREHOZAS", "Hiba az KARTYA_TABLA_SZABVANY_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates SP_I_KARTYA_2, which either inserts a card identified by number and SZABVANY,
        /// revives a matching card whose d is not 0, or refuses a live duplicate, returning one row
        /// of ERROR and ID.
        /// </summary>
        public void SP_I_KARTYA_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_KARTYA_2 tárolt eljárás létrehozása");
                _beginTransaction(true);

                string sql;

                // VAR_KARTYA_ID stays null when no card matches, which sends control to the insert
                // branch. A live match (d = 0) returns ERROR 1 with ID 0; any other match is
                // updated in place with d reset to 0 and its own ID returned, leaving its
                // szabvany, verzio and jog_eszkoz_kartya rows as they were; no match inserts a
                // card with verzio 0 plus one jog_eszkoz_kartya row with jog 0 for each eszkoz
                // whose s and d are 0. Equality with null is never true, so a card whose SZABVANY
                // is still null is never found.
                sql = string.Format(
@"CREATE PROCEDURE SP_I_KARTYA_2 (
    PAR_SZAM BIGINT,
    PAR_SZABVANY INTEGER,
    PAR_VENDEG_ID INTEGER,
    PAR_KARTYA_CSOPORT_ID INTEGER,
    PAR_MEGJEGYZES VARCHAR(1000),
    PAR_CSATOLMANY BLOB SUB_TYPE 1 SEGMENT SIZE 512,
    PAR_DATUM_IDO TIMESTAMP)
RETURNS (
    ERROR INTEGER,
    ID INTEGER)
AS
DECLARE VARIABLE VAR_KARTYA_ID INTEGER;
DECLARE VARIABLE VAR_ESZKOZ_ID BIGINT;
DECLARE VARIABLE VAR_D SMALLINT;
begin
     ID = 0;
     ERROR = 0;
     select first 1 t1.id, t1.d from KARTYA t1 where (t1.szam = :par_szam and t1.szabvany = :par_szabvany) into :VAR_KARTYA_ID, :VAR_D;
     if (:VAR_KARTYA_ID is not null) then
     begin
         if (:VAR_D = 0) then
         begin
            error = 1;
            suspend;
            exit;
         end
         else
            begin
                update kartya t1 set t1.d = 0, t1.vendeg_id = :par_vendeg_id, t1.kartya_csoport_id = :par_kartya_csoport_id,
                t1.megjegyzes = :par_megjegyzes, t1.csatolmany = :par_csatolmany, t1.datum_ido = :par_datum_ido
                where t1.id = :VAR_KARTYA_ID;
                ID = :VAR_KARTYA_ID;
                suspend;
                exit;
            end
     end

     ID =  gen_id(gen_kartya_id,1);
     insert into kartya (id, szam, szabvany, vendeg_id, kartya_csoport_id, megjegyzes, csatolmany, verzio, datum_ido, d, s)
     values (:id, :par_szam, :par_szabvany, :par_vendeg_id, :par_kartya_csoport_id, :par_megjegyzes, :par_csatolmany, 0, :par_datum_ido, 0, 0);

     for
     select t1.id from eszkoz t1 where t1.s = 0 and t1.d = 0 into :var_eszkoz_id
     do begin
          insert into jog_eszkoz_kartya (eszkoz_id, kartya_id, jog, datum_ido, d) values (:var_eszkoz_id, :ID, 0, :par_datum_ido, 0);
     end

     suspend;
END");
                _DBPort.ExecuteCommand(sql);

                sql = string.Format(
@"GRANT EXECUTE ON PROCEDURE SP_I_KARTYA_2 TO BABILON");
                _DBPort.ExecuteCommand(sql);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_KARTYA_2_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_KARTYA_2 létrehozás sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_I_KARTYA_2_LETREHOZAS", "Hiba az SP_I_KARTYA_2 tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates VW_KARTYA_2, which lists each card once per jog_eszkoz_kartya row, carrying that
        /// row's jog and eszkoz_id.
        /// </summary>
        public void VW_KARTYA_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "VW_KARTYA_2 nézet létrehozása");
                _beginTransaction(true);

                string sql;

                // Both joins are inner: a card with no jog_eszkoz_kartya row, or whose
                // kartya_csoport_id is null or names no kartya_csoport row, is left out. No
                // kartya_csoport column is selected, so that join only filters rows.
                sql = string.Format(
@"CREATE VIEW VW_KARTYA_2(
    ID,
    VERZIO_ESZKOZ,
    SZAM,
    SZABVANY,
    KARTYA_CSOPORT_ID,
    JOG,
    ESZKOZ_ID)
AS
select t1.id, t1.verzio_eszkoz, t1.szam, t1.szabvany, t1.kartya_csoport_id, t2.jog, t2.eszkoz_id from kartya t1
inner join jog_eszkoz_kartya t2 on ( t2.kartya_id = t1.id )
inner join kartya_csoport t3 on (t3.id = t1.kartya_csoport_id);");
                _DBPort.ExecuteCommand(sql);

                sql = string.Format(
@"GRANT ALL ON VW_KARTYA_2 TO BABILON WITH GRANT OPTION");
                _DBPort.ExecuteCommand(sql);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VW_KARTYA_2_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> VW_KARTYA_2 létrehozás sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "VW_KARTYA_2_LETREHOZAS", "Hiba az VW_KARTYA_2 nézet létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds an ascending index on NAPLO_FILE.FOGADAS_DATUM_IDO under the name
        /// NAPLO_FILE_IDX_FOGADAS, which differs from the method and version identifier names; any
        /// later statement on the index has to use that shorter name.
        /// </summary>
        public void NAPLO_FILE_IDX_FOGADAS_DATUM_IDO_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_FILE_IDX_FOGADAS_DATUM_IDO létrehozás");
                _beginTransaction(true);

                string sql;

                sql = string.Format(
@"CREATE ASCENDING INDEX NAPLO_FILE_IDX_FOGADAS ON NAPLO_FILE (FOGADAS_DATUM_IDO)");
                _DBPort.ExecuteCommand(sql);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_FILE_IDX_FOGADAS_DATUM_IDO_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_FILE_IDX_FOGADAS_DATUM_IDO_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NAPLO_FILE_IDX_FOGADAS_DATUM_IDO_LETREHOZAS", "Hiba az NAPLO_FILE_IDX_FOGADAS_DATUM_IDO_LETREHOZAS futtatásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds a nullable VENDEG_ID column to TRANZAKCIO_ESEMENY with a foreign key to VENDEG;
        /// existing rows start with null there, and
        /// TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_ADAT_FRISSITES fills them from KARTYA where it can.
        /// </summary>
        public void TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "TRANZAKCIO_ESEMENY tábla frissítése VENDEG_ID oszloppal");

                _beginTransaction(true);

                string sql;

                sql = string.Format(
@"alter table TRANZAKCIO_ESEMENY add VENDEG_ID Int32");
                _DBPort.ExecuteCommand(sql);

                // The constraint names the column added by the previous command, so it must follow
                // it; null VENDEG_ID values pass the foreign key without being checked against
                // VENDEG.
                sql = "ALTER TABLE TRANZAKCIO_ESEMENY ADD CONSTRAINT FK_TRANZAKCIO_ESEMENY_VI FOREIGN KEY (VENDEG_ID) REFERENCES VENDEG (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE";
                _DBPort.ExecuteCommand(sql);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS", "Hiba az TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates SP_I_TRANZAKCIO_ESEMENY_2, which takes its ID from gen_tranzakcio_esemeny_id,
        /// inserts one TRANZAKCIO_ESEMENY row with the given values and returns that ID in a single
        /// row. Its insert names the vendeg_id column, so the column step has to run before this
        /// one.
        /// </summary>
        public void SP_I_TRANZAKCIO_ESEMENY_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_TRANZAKCIO_ESEMENY_2 tárolt eljárás létrehozása");
                _beginTransaction(true);

                string sql;

                sql = string.Format(
@"CREATE PROCEDURE SP_I_TRANZAKCIO_ESEMENY_2 (
    PAR_KARTYA_ID INTEGER,
    PAR_VENDEG_ID INTEGER,
    PAR_ESZKOZ_ID BIGINT,
    PAR_ZONA_ID INTEGER,
    PAR_BELEPESI_AZONOSITO BIGINT,
    PAR_TIPUS INTEGER,
    PAR_NAPLO_REKORD_ID BIGINT,
    PAR_FIZETETT_OSSZEG INTEGER,
    PAR_ESEMENY_ID INTEGER,
    PAR_DATUM_IDO TIMESTAMP)
RETURNS (
    ID INTEGER)
AS
begin
    ID =  gen_id(gen_tranzakcio_esemeny_id,1);
    insert into tranzakcio_esemeny (id, kartya_id, vendeg_id, eszkoz_id, zona_id, belepesi_azonosito, tipus,
    naplo_rekord_id, fizetett_osszeg, esemeny_id, datum_ido)
    values (:ID, :PAR_KARTYA_ID, :PAR_VENDEG_ID, :PAR_ESZKOZ_ID, :PAR_ZONA_ID,
    :PAR_BELEPESI_AZONOSITO, :PAR_TIPUS, :PAR_NAPLO_REKORD_ID, :PAR_FIZETETT_OSSZEG, :PAR_ESEMENY_ID, :PAR_DATUM_IDO);
    suspend;   
END");
                _DBPort.ExecuteCommand(sql);             

                sql = string.Format(
@"GRANT EXECUTE ON PROCEDURE SP_I_TRANZAKCIO_ESEMENY_2 TO BABILON");
                _DBPort.ExecuteCommand(sql);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_TRANZAKCIO_ESEMENY_2_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_TRANZAKCIO_ESEMENY_2 létrehozás sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_I_TRANZAKCIO_ESEMENY_2_LETREHOZAS", "Hiba az SP_I_TRANZAKCIO_ESEMENY_2 tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Fills TRANZAKCIO_ESEMENY.VENDEG_ID, for rows where it is still null, with the vendeg_id
        /// of the card each row refers to.
        /// </summary>
        public void TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_ADAT_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID adat frissítése");

                _beginTransaction(true);

                string sql;

                // The inner join drops transaction rows whose kartya_id is null or names no card,
                // so those keep a null VENDEG_ID.
                sql = string.Format(
@"select t1.id, t1.kartya_id, t2.vendeg_id from tranzakcio_esemeny t1 inner join kartya t2 on (t1.kartya_id = t2.id) where t1.vendeg_id is null");
                DataTable table = _DBPort.ReadDataTable(sql);

                List<string> SQLList = new List<string>();

                foreach (DataRow row in table.Rows)
                {
                    // A card without a guest yields a null vendeg_id; that transaction row is
                    // skipped and stays null.
                    if (row["vendeg_id"] == DBNull.Value)
                        continue;
                    // Values are parsed from their string form; a value outside the int range
                    // throws OverflowException, which sends the whole step to rollback.
                    int id = int.Parse(row["id"].ToString());
                    int vendeg_id = int.Parse(row["vendeg_id"].ToString());
                    // Only parsed integers are formatted into the statement, e.g. transaction id
                    // 15 whose card has vendeg_id 7 gives "update tranzakcio_esemeny t1 set
                    // t1.vendeg_id = 7 where t1.id = 15".
                    SQLList.Add(string.Format("update tranzakcio_esemeny t1 set t1.vendeg_id = {0} where t1.id = {1}", vendeg_id, id));
                }

                // Updates are collected during the loop and sent together afterwards, inside the
                // same transaction that did the read; if no row qualified the list is empty.
                _DBPort.ExecuteCommandList(SQLList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_ADAT_FRISSITES);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_ADAT_FRISSITES sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_ADAT_FRISSITES", "Hiba az TRANZAKCIO_ESEMENY_TABLA_VENDEG_ID_ADAT_FRISSITES eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates the VENDEG_TR_SEGED table with one generator for IDs and one for row versions,
        /// its primary key, insert and update triggers and grant.
        /// </summary>
        public void VENDEG_TR_SEGED_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "VENDEG_TR_SEGED tábla létrehozása");
                _beginTransaction(true);

                List<string> SQLList = new List<string>();

                SQLList.Add(@"CREATE GENERATOR GEN_VENDEG_TR_SEGED_ID");
                SQLList.Add(@"SET GENERATOR GEN_VENDEG_TR_SEGED_ID TO 0");
                SQLList.Add(@"CREATE GENERATOR GEN_VENDEG_TR_SEGED_VERZIO");
                SQLList.Add(@"SET GENERATOR GEN_VENDEG_TR_SEGED_VERZIO TO 0");

                // Only ID, VENDEG_ID and VERZIO are NOT NULL; the six UTOLSO_ columns may be null
                // and start that way for rows inserted by the VENDEG_AI trigger.
                SQLList.Add(@"CREATE TABLE VENDEG_TR_SEGED (
                ID                      UINT32 NOT NULL,
                VENDEG_ID               INT32 NOT NULL,                
                UTOLSO_BELEPES_DATUM_IDO           DATETIME,
                UTOLSO_BELEPES_TR_E_ID             INT32,
                UTOLSO_TR_E_DATUM_IDO              DATETIME,
                UTOLSO_TR_E_ID                     INT32,
                UTOLSO_KILEPES_DATUM_IDO           DATETIME,
                UTOLSO_KILEPES_TR_E_ID             INT32,
                VERZIO                  UINT32 NOT NULL                       
                );");

                SQLList.Add(@"ALTER TABLE VENDEG_TR_SEGED ADD CONSTRAINT PK_VENDEG_TR_SEGED PRIMARY KEY (ID)");

                // Without BEGIN the IF governs only the ID assignment; the VERZIO line runs on
                // every insert, taking a new value from GEN_VENDEG_TR_SEGED_VERZIO and overwriting
                // any the insert gave, which also satisfies the NOT NULL on VERZIO.
                SQLList.Add(@"CREATE TRIGGER VENDEG_TR_SEGED_BI FOR VENDEG_TR_SEGED
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_VENDEG_TR_SEGED_ID,1);   
                NEW.VERZIO = GEN_ID(GEN_VENDEG_TR_SEGED_VERZIO,1);            
                END");

                // A fresh VERZIO is assigned only when the update leaves VERZIO unchanged, so a
                // caller that sets VERZIO itself keeps its value. Both triggers share one
                // generator, so versions rise across all rows, e.g. an insert gets 1, an update of
                // that row 2, the next insert 3.
                SQLList.Add(@"CREATE TRIGGER VENDEG_TR_SEGED_BU FOR VENDEG_TR_SEGED
                ACTIVE BEFORE UPDATE POSITION 0
                AS
                BEGIN
                IF (OLD.VERZIO = NEW.VERZIO) THEN
                    NEW.VERZIO = GEN_ID(GEN_VENDEG_TR_SEGED_VERZIO,1);  
                END");

                SQLList.Add(@"GRANT ALL ON VENDEG_TR_SEGED TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(SQLList.GetEnumerator());


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VENDEG_TR_SEGED_TABLA_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> VENDEG_TR_SEGED_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "VENDEG_TR_SEGED_TABLA_LETREHOZAS", "Hiba az VENDEG_TR_SEGED tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates an after-insert trigger on VENDEG that adds a VENDEG_TR_SEGED row holding the
        /// new guest's ID, with the helper row's ID and VERZIO filled by VENDEG_TR_SEGED_BI. The
        /// table has to exist first, so VENDEG_TR_SEGED_TABLA_LETREHOZAS must already have run;
        /// guests inserted before this trigger exists get no helper row from it.
        /// </summary>
        public void VENDEG_AI_TRIGGER_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "VENDEG_AI trigger létrehozása");
                _beginTransaction(true);

                List<string> SQLList = new List<string>();

                SQLList.Add(@"CREATE TRIGGER VENDEG_AI FOR VENDEG
                ACTIVE AFTER INSERT POSITION 0
                AS
                BEGIN
                    insert into VENDEG_TR_SEGED (vendeg_id) values (new.id);
                END");

                // The trigger runs within the statement that inserts the guest, so a failure
                // inserting the helper row makes that VENDEG insert fail as well.
                _DBPort.ExecuteCommandList(SQLList.GetEnumerator());


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VENDEG_AI_TRIGGER_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> VENDEG_AI_TRIGGER_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "VENDEG_AI_TRIGGER_LETREHOZAS", "Hiba VENDEG_AI trigger létrehozásakor");
                throw new DBException(ex);
            }
        }

        #endregion
    }
}
