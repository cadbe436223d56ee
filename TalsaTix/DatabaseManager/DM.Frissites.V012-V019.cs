/*
 * Builds the Firebird schema objects for database version steps 12 to 19: three log-record tables
 * with identical layouts, a MERO_MODUL table with its insert and update procedures, and a
 * BEALLITAS_PC table with its set procedure. Each public method is one self-contained step. It
 * opens a transaction, sends its DDL through _DBPort, records the step's AdatbazisAzonosito value
 * with AdatbazisVerzioRegisztacio, and commits. On any failure it rolls back, logs, and rethrows
 * as DBException. The methods never call each other, so the caller must run them in step order.
 * The procedure steps need their table to exist already, and every table's foreign key needs
 * ESZKOZ.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Database;
using TalsaTix.Log;
using FirebirdSql.Data.FirebirdClient;


namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        # region NAPLO_REKORD_ZONA_VEZ

        // 12
        public void NAPLO_REKORD_ZONA_VEZ_TABLA_LETREHOZAS()
        {
            // Every step in this file follows the same pattern: open transaction, DDL, version
            // registration, commit. Any exception undoes the whole step, so a step is either fully
            // applied and registered or not registered at all.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_ZONA_VEZ tábla létrehozása");
                // Everything up to _commit runs inside this transaction, including the version
                // registration, so the schema change and its version record commit together.
                _beginTransaction(true);

                // The commands run in list order, and each one depends on earlier ones. The
                // generator must exist before the trigger that calls GEN_ID on it, and the table
                // must exist before its constraints, trigger and indexes.
                List<string> lista = new List<string>();
                lista.Add("CREATE GENERATOR GEN_NAPLO_REKORD_ZONA_VEZ_ID");
                // Starting the generator at 0 means GEN_ID(...,1) hands out 1 as the first ID.
                lista.Add("SET GENERATOR GEN_NAPLO_REKORD_ZONA_VEZ_ID TO 0");

                // ID is NOT NULL but is normally left out of inserts; the BEFORE INSERT trigger
                // below fills it before the constraint is checked. NAPLO_FILE_ID and ADAT_STRING
                // are the only nullable columns.
                lista.Add(@"CREATE TABLE NAPLO_REKORD_ZONA_VEZ (
                ID                      UINT32 NOT NULL,
                ESZKOZ_ID               UINT32 NOT NULL,   
                SORSZAM                 UINT32 NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                LOG_TIPUS               INT32 NOT NULL,
                SECOFFSET               INT32 NOT NULL,
                READ_INDEX              INT32 NOT NULL,
                NAPLO_FILE_ID           UINT32,
                ADAT_STRING             STRING_8192
                );");

                lista.Add("ALTER TABLE NAPLO_REKORD_ZONA_VEZ ADD CONSTRAINT PK_NAPLO_REKORD_ZONA_VEZ PRIMARY KEY (ID)");
                // Deleting the referenced ESZKOZ row sets ESZKOZ_ID to its default instead of
                // deleting the log rows. Changing ESZKOZ.ID cascades into this column.
                lista.Add("ALTER TABLE NAPLO_REKORD_ZONA_VEZ ADD CONSTRAINT FK_NAPLO_REKORD_ZONA_VEZ FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // Only a NULL ID is replaced, so an insert that supplies its own ID keeps it and
                // does not advance the generator.
                lista.Add(@"CREATE TRIGGER NAPLO_REKORD_ZONA_VEZ_BI FOR NAPLO_REKORD_ZONA_VEZ
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_NAPLO_REKORD_ZONA_VEZ_ID,1);               
                END");

                // Ascending indexes on the timestamp, log type and sequence number columns; these
                // are the columns log queries are expected to filter or sort on.
                lista.Add(String.Format("CREATE ASCENDING INDEX NAPLO_REKORD_ZONA_VEZ_IDX1 ON NAPLO_REKORD_ZONA_VEZ (DATUM_IDO);"));
                lista.Add(String.Format("CREATE ASCENDING INDEX NAPLO_REKORD_ZONA_VEZ_IDX2 ON NAPLO_REKORD_ZONA_VEZ (LOG_TIPUS);"));
                lista.Add(String.Format("CREATE ASCENDING INDEX NAPLO_REKORD_ZONA_VEZ_IDX3 ON NAPLO_REKORD_ZONA_VEZ (SORSZAM);"));
                // The primary key index on ID is ascending. Firebird walks an index in one
                // direction only, so this unique descending index gives ORDER BY ID DESC and
                // MAX(ID) an index path.
                lista.Add(String.Format("CREATE UNIQUE DESCENDING INDEX NAPLO_REKORD_ZONA_VEZ_IDX4 ON NAPLO_REKORD_ZONA_VEZ (ID);"));

                lista.Add("GRANT ALL ON NAPLO_REKORD_ZONA_VEZ TO BABILON WITH GRANT OPTION");

                // Runs the whole list through one enumerator. If one statement throws, the
                // remaining statements are skipped and the catch block rolls back.
                _DBPort.ExecuteCommandList(lista.GetEnumerator());

                // Registered before _commit, so a failed registration also rolls back the table
                // creation and the step can be run again.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_ZONA_VEZ_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_ZONA_VEZ_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                // Undoes whatever DDL already ran in this step before the error is logged.
                _rollback();
                LogException(ex, "NAPLO_REKORD_ZONA_VEZ_TABLA_LETREHOZAS", "Hiba az NAPLO_REKORD_ZONA_VEZ tábla létrehozásakor");
                // The original exception is wrapped, so callers only need to catch DBException.
                throw new DBException(ex);
            }
        }

        # endregion

        # region MERO_MODUL


        // 13
        public void MERO_MODUL_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "MERO_MODUL tábla létrehozása");
                _beginTransaction(true);

                List<string> lista = new List<string>();
                lista.Add("CREATE GENERATOR GEN_MERO_MODUL_ID");
                lista.Add("SET GENERATOR GEN_MERO_MODUL_ID TO 0");
                // A second generator supplies a row version number that is separate from the ID
                // sequence.
                lista.Add("CREATE GENERATOR GEN_MERO_MODUL_VERZIO");
                lista.Add("SET GENERATOR GEN_MERO_MODUL_VERZIO TO 0");

                // VERZIO is NOT NULL but the insert procedure does not set it; the BEFORE INSERT
                // trigger always fills it.
                lista.Add(@"CREATE TABLE MERO_MODUL (
                ID                      UINT32 NOT NULL,
                ESZKOZ_ID               UINT32 NOT NULL,   
                GYARI_SZAM              UINT32 NOT NULL,                
                TIPUS                   INT32 NOT NULL,
                MEGJEGYZES              STRING_1000,
                XML                     BLOB_512_STRING NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                D                       SMALLINT NOT NULL,
                S                       SMALLINT NOT NULL,
                VERZIO                  UINT32 NOT NULL
                );");

                lista.Add("ALTER TABLE MERO_MODUL ADD CONSTRAINT PK_MERO_MODUL PRIMARY KEY (ID)");
                lista.Add("ALTER TABLE MERO_MODUL ADD CONSTRAINT FK_MERO_MODUL FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                // The IF has no BEGIN/END, so it governs only the ID line. VERZIO is overwritten
                // from GEN_MERO_MODUL_VERZIO on every insert, even when the caller supplies a
                // value.
                lista.Add(@"CREATE TRIGGER MERO_MODUL_BI FOR MERO_MODUL
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_MERO_MODUL_ID,1);   
                NEW.VERZIO = GEN_ID(GEN_MERO_MODUL_VERZIO,1);            
                END");

                // An update that leaves VERZIO unchanged gets a fresh generator value. For
                // example, a row at VERZIO 5 with the generator at 9 ends up with 10. An update
                // that sets VERZIO to a different value keeps the caller's value.
                lista.Add(@"CREATE TRIGGER MERO_MODUL_BU FOR MERO_MODUL
                ACTIVE BEFORE UPDATE POSITION 0
                AS
                BEGIN
                IF (OLD.VERZIO = NEW.VERZIO) THEN
                    NEW.VERZIO = GEN_ID(GEN_MERO_MODUL_VERZIO,1);  
                END");

                lista.Add("GRANT ALL ON MERO_MODUL TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(lista.GetEnumerator());

                // The table and its triggers are a separate registered step from the two
                // procedures that follow, which need this table to exist.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MERO_MODUL_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> MERO_MODUL_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "MERO_MODUL_TABLA_LETREHOZAS", "Hiba az MERO_MODUL tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        // 14
        public void SP_I_MERO_MODUL_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_MERO_MODUL tárolt eljárás létrehozása");
                _beginTransaction(true);

                // This is a selectable procedure (RETURNS with SUSPEND), so callers read its
                // single result row with SELECT. ERROR 1 means an active row (D = 0) with the same
                // GYARI_SZAM and TIPUS already exists for any device. ERROR 2 means the device
                // already has PAR_MAX_MERO_MODUL_SZAM or more active rows: with a maximum of 4 and
                // 4 active rows, 4 >= 4 fails. Otherwise ID is taken from the generator and the
                // row is inserted with D and S set to 0. The BEFORE INSERT trigger then skips the
                // supplied ID but still sets VERZIO. ID stays 0 in the error results.
                String sql = String.Format(@"CREATE PROCEDURE SP_I_MERO_MODUL (
    PAR_ESZKOZ_ID BIGINT,
    PAR_GYARI_SZAM BIGINT,
    PAR_MEGJEGYZES VARCHAR(1000),
    PAR_TIPUS INTEGER,    
    PAR_XML BLOB SUB_TYPE 1 SEGMENT SIZE 512,
    PAR_DATUM_IDO TIMESTAMP,
    PAR_MAX_MERO_MODUL_SZAM INTEGER)
RETURNS (
    ERROR INTEGER,
    ID BIGINT)
AS
DECLARE VARIABLE VAR_MERO_MODUL_ID BIGINT;
DECLARE VARIABLE VAR_MERO_MODUL_SZAM INTEGER;
begin
     ID = 0;
     ERROR = 0;
     VAR_MERO_MODUL_SZAM = 0;
     select first 1 t1.id from mero_modul t1
     where (t1.d = 0 and t1.gyari_szam = :par_gyari_szam and t1.tipus = :par_tipus) into :VAR_MERO_MODUL_ID;
     if (:VAR_MERO_MODUL_ID is not null) then
     begin
        error = 1;
        suspend;
        exit;
     end
     select count(t1.id) from mero_modul t1
     where (t1.d = 0 and t1.eszkoz_id = :par_eszkoz_id) into :VAR_MERO_MODUL_SZAM;
     if (:VAR_MERO_MODUL_SZAM >= :PAR_MAX_MERO_MODUL_SZAM) then
     begin
        error = 2;
        suspend;
        exit;
     end

  ID =  gen_id(gen_mero_modul_id,1);
  insert into mero_modul (id, eszkoz_id, gyari_szam, megjegyzes, tipus, xml, datum_ido, d, s)
  values (:ID, :par_eszkoz_id, :par_gyari_szam, :par_megjegyzes, :par_tipus, :par_xml, :par_datum_ido, 0, 0);
  suspend;
END");
                // The procedure must exist before the grant on the next command can refer to it.
                _DBPort.ExecuteCommand(sql, false, 10);

                sql = String.Format("GRANT EXECUTE ON PROCEDURE SP_I_MERO_MODUL TO BABILON");
                _DBPort.ExecuteCommand(sql, false, 10);

                // Registered only after both the CREATE and the GRANT succeeded, inside the same
                // transaction.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_MERO_MODUL_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_MERO_MODUL létrehozás sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_I_MERO_MODUL_LETREHOZAS", "Hiba az SP_I_MERO_MODUL tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }


        // 15
        public void SP_U_MERO_MODUL_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_U_MERO_MODUL tárolt eljárás létrehozása");
                _beginTransaction(true);

                // This procedure has the same checks as SP_I_MERO_MODUL, except that the duplicate
                // search skips the row being edited (t1.id <> par_id), so saving a row with its
                // own serial number and type does not return ERROR 1. The count check counts every
                // active row on the target device, and the row being edited is included if it
                // already belongs to that device. The update does not touch VERZIO, so the BEFORE
                // UPDATE trigger gives the row a new version. If PAR_ID matches no row, nothing
                // changes and ERROR 0 is returned.
                String sql = String.Format(@"CREATE PROCEDURE SP_U_MERO_MODUL (
    PAR_ID         BIGINT,
    PAR_ESZKOZ_ID  BIGINT,
    PAR_GYARI_SZAM BIGINT,
    PAR_MEGJEGYZES VARCHAR(1000),
    PAR_TIPUS      INTEGER,    
    PAR_MAX_MERO_MODUL_SZAM INTEGER)
    RETURNS (
        ERROR INTEGER)
    AS
    DECLARE VARIABLE VAR_MERO_MODUL_ID BIGINT;
    DECLARE VARIABLE VAR_MERO_MODUL_SZAM INTEGER;
    begin
         ERROR = 0;
         VAR_MERO_MODUL_SZAM = 0;
         select first 1 t1.id from mero_modul t1
         where (t1.d = 0 and t1.gyari_szam = :par_gyari_szam and t1.tipus = :par_tipus and (t1.id <> :par_id)) into :VAR_MERO_MODUL_ID;
         if (:VAR_MERO_MODUL_ID is not null) then
         begin
            ERROR = 1;
            suspend;
            exit;
         end
        select count(t1.id) from mero_modul t1
        where (t1.d = 0 and t1.eszkoz_id = :par_eszkoz_id) into :VAR_MERO_MODUL_SZAM;
        if (:VAR_MERO_MODUL_SZAM >= :PAR_MAX_MERO_MODUL_SZAM) then
        begin
            ERROR = 2;
            suspend;
            exit;
        end
 
         update mero_modul t1 set t1.eszkoz_id = :par_eszkoz_id, t1.gyari_szam = :par_gyari_szam, t1.megjegyzes = :par_megjegyzes, t1.tipus = :par_tipus
         where t1.id = :par_id;      
         suspend;
    END");
                // Created and granted as two separate commands in the same transaction, as for the
                // insert procedure.
                _DBPort.ExecuteCommand(sql, false, 10);

                sql = String.Format("GRANT EXECUTE ON PROCEDURE SP_U_MERO_MODUL TO BABILON");
                _DBPort.ExecuteCommand(sql, false, 10);

                // Registered after SP_I_MERO_MODUL's step; both procedures depend on the
                // MERO_MODUL table step.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_MERO_MODUL_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_MERO_MODUL létrehozás sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_U_MERO_MODUL_LETREHOZAS", "Hiba az SP_U_MERO_MODUL tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        # endregion

        # region NAPLO_REKORD_PARK_FIGY

        // 16
        public void NAPLO_REKORD_PARK_FIGY_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_PARK_FIGY tábla létrehozása");
                _beginTransaction(true);

                // This table and its generator, trigger and indexes match NAPLO_REKORD_ZONA_VEZ
                // except for their names.
                List<string> lista = new List<string>();
                lista.Add("CREATE GENERATOR GEN_NAPLO_REKORD_PARK_FIGY_ID");
                lista.Add("SET GENERATOR GEN_NAPLO_REKORD_PARK_FIGY_ID TO 0");

                lista.Add(@"CREATE TABLE NAPLO_REKORD_PARK_FIGY (
                ID                      UINT32 NOT NULL,
                ESZKOZ_ID               UINT32 NOT NULL,   
                SORSZAM                 UINT32 NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                LOG_TIPUS               INT32 NOT NULL,
                SECOFFSET               INT32 NOT NULL,
                READ_INDEX              INT32 NOT NULL,
                NAPLO_FILE_ID           UINT32,
                ADAT_STRING             STRING_8192
                );");

                lista.Add("ALTER TABLE NAPLO_REKORD_PARK_FIGY ADD CONSTRAINT PK_NAPLO_REKORD_PARK_FIGY PRIMARY KEY (ID)");
                lista.Add("ALTER TABLE NAPLO_REKORD_PARK_FIGY ADD CONSTRAINT FK_NAPLO_REKORD_PARK_FIGY FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // A NULL ID is taken from this table's own generator, so IDs are numbered
                // independently of the other log tables.
                lista.Add(@"CREATE TRIGGER NAPLO_REKORD_PARK_FIGY_BI FOR NAPLO_REKORD_PARK_FIGY
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_NAPLO_REKORD_PARK_FIGY_ID,1);               
                END");

                lista.Add(String.Format("CREATE ASCENDING INDEX NAPLO_REKORD_PARK_FIGY_IDX1 ON NAPLO_REKORD_PARK_FIGY (DATUM_IDO);"));
                lista.Add(String.Format("CREATE ASCENDING INDEX NAPLO_REKORD_PARK_FIGY_IDX2 ON NAPLO_REKORD_PARK_FIGY (LOG_TIPUS);"));
                lista.Add(String.Format("CREATE ASCENDING INDEX NAPLO_REKORD_PARK_FIGY_IDX3 ON NAPLO_REKORD_PARK_FIGY (SORSZAM);"));
                // The descending unique index on ID serves the same purpose here as in the other
                // log tables.
                lista.Add(String.Format("CREATE UNIQUE DESCENDING INDEX NAPLO_REKORD_PARK_FIGY_IDX4 ON NAPLO_REKORD_PARK_FIGY (ID);"));

                lista.Add("GRANT ALL ON NAPLO_REKORD_PARK_FIGY TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(lista.GetEnumerator());

                // This is a separate version step, so this table is created only when step 16 is
                // applied.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_PARK_FIGY_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_PARK_FIGY_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NAPLO_REKORD_PARK_FIGY_TABLA_LETREHOZAS", "Hiba az NAPLO_REKORD_PARK_FIGY tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        # endregion

        # region NAPLO_REKORD_TOTEM

        // 17
        public void NAPLO_REKORD_TOTEM_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_TOTEM tábla létrehozása");
                _beginTransaction(true);

                // This is the third log table with the same column layout, constraints and indexes
                // as the two before it.
                List<string> lista = new List<string>();
                lista.Add("CREATE GENERATOR GEN_NAPLO_REKORD_TOTEM_ID");
                lista.Add("SET GENERATOR GEN_NAPLO_REKORD_TOTEM_ID TO 0");

                lista.Add(@"CREATE TABLE NAPLO_REKORD_TOTEM (
                ID                      UINT32 NOT NULL,
                ESZKOZ_ID               UINT32 NOT NULL,   
                SORSZAM                 UINT32 NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                LOG_TIPUS               INT32 NOT NULL,
                SECOFFSET               INT32 NOT NULL,
                READ_INDEX              INT32 NOT NULL,
                NAPLO_FILE_ID           UINT32,
                ADAT_STRING             STRING_8192
                );");

                lista.Add("ALTER TABLE NAPLO_REKORD_TOTEM ADD CONSTRAINT PK_NAPLO_REKORD_TOTEM PRIMARY KEY (ID)");
                lista.Add("ALTER TABLE NAPLO_REKORD_TOTEM ADD CONSTRAINT FK_NAPLO_REKORD_TOTEM FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // Same rule as the other log tables: only a missing ID is generated.
                lista.Add(@"CREATE TRIGGER NAPLO_REKORD_TOTEM_BI FOR NAPLO_REKORD_TOTEM
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_NAPLO_REKORD_TOTEM_ID,1);               
                END");

                lista.Add(String.Format("CREATE ASCENDING INDEX NAPLO_REKORD_TOTEM_IDX1 ON NAPLO_REKORD_TOTEM (DATUM_IDO);"));
                lista.Add(String.Format("CREATE ASCENDING INDEX NAPLO_REKORD_TOTEM_IDX2 ON NAPLO_REKORD_TOTEM (LOG_TIPUS);"));
                lista.Add(String.Format("CREATE ASCENDING INDEX NAPLO_REKORD_TOTEM_IDX3 ON NAPLO_REKORD_TOTEM (SORSZAM);"));
                lista.Add(String.Format("CREATE UNIQUE DESCENDING INDEX NAPLO_REKORD_TOTEM_IDX4 ON NAPLO_REKORD_TOTEM (ID);"));

                lista.Add("GRANT ALL ON NAPLO_REKORD_TOTEM TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(lista.GetEnumerator());

                // Registered before commit so that the table and its version record stay in step.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_TOTEM_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_TOTEM_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NAPLO_REKORD_TOTEM_TABLA_LETREHOZAS", "Hiba az NAPLO_REKORD_TOTEM tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        # endregion

        # region BEALLITAS_PC

        // 18
        public void BEALLITAS_PC_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "BEALLITAS_PC tábla létrehozása");
                _beginTransaction(true);

                List<string> lista = new List<string>();
                lista.Add("CREATE GENERATOR GEN_BEALLITAS_PC_ID");
                lista.Add("SET GENERATOR GEN_BEALLITAS_PC_ID TO 0");

                // The version generator works like GEN_MERO_MODUL_VERZIO and is independent of it.
                lista.Add("CREATE GENERATOR GEN_BEALLITAS_PC_VERZIO");
                lista.Add("SET GENERATOR GEN_BEALLITAS_PC_VERZIO TO 0");

                // ID here uses the INT32 domain, unlike the UINT32 IDs of the other tables in this
                // file. Apart from the primary key, no index or unique constraint covers ESZKOZ_ID
                // or NEV.
                lista.Add(@"CREATE TABLE BEALLITAS_PC (
                ID                      INT32 NOT NULL,
                ESZKOZ_ID               UINT32 NOT NULL,   
                NEV                     STRING_1000 NOT NULL,                
                ERTEK                   STRING_1000 NOT NULL,
                PARAMETER_INDEX         STRING_32 NOT NULL,
                VERZIO                  UINT32 NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                D                       SMALLINT NOT NULL,
                S                       SMALLINT NOT NULL               
                );");

                lista.Add("ALTER TABLE BEALLITAS_PC ADD CONSTRAINT PK_BEALLITAS_PC PRIMARY KEY (ID)");
                lista.Add("ALTER TABLE BEALLITAS_PC ADD CONSTRAINT FK_BEALLITAS_PC FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                // As with MERO_MODUL, the IF covers only the ID line, so every insert takes a new
                // VERZIO from the generator.
                lista.Add(@"CREATE TRIGGER BEALLITAS_PC_BI FOR BEALLITAS_PC
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_BEALLITAS_PC_ID,1);   
                NEW.VERZIO = GEN_ID(GEN_BEALLITAS_PC_VERZIO,1);            
                END");

                // Any update that does not change VERZIO, such as the ERTEK-only update in
                // SP_BEALLITAS_PC_SET, assigns the next version number.
                lista.Add(@"CREATE TRIGGER BEALLITAS_PC_BU FOR BEALLITAS_PC
                ACTIVE BEFORE UPDATE POSITION 0
                AS
                BEGIN
                IF (OLD.VERZIO = NEW.VERZIO) THEN
                    NEW.VERZIO = GEN_ID(GEN_BEALLITAS_PC_VERZIO,1);  
                END");

                lista.Add("GRANT ALL ON BEALLITAS_PC TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(lista.GetEnumerator());

                // This step must be applied before SP_BEALLITAS_PC_SET, which reads and writes
                // this table.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.BEALLITAS_PC_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> BEALLITAS_PC_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "BEALLITAS_PC_TABLA_LETREHOZAS", "Hiba az BEALLITAS_PC tábla létrehozásakor");
                throw new DBException(ex);
            }
        }



        // 19
        public void SP_BEALLITAS_PC_SET_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_BEALLITAS_PC_SET tárolt eljárás létrehozása");
                _beginTransaction(true);

                // This is an upsert keyed on ESZKOZ_ID and NEV. It has no RETURNS and no SUSPEND,
                // so it is run with EXECUTE PROCEDURE. The select is a singleton, so it expects at
                // most one matching row. The ID variable starts as NULL and stays NULL when
                // nothing matches, which leads to the insert branch. An existing row gets only its
                // ERTEK replaced; PARAMETER_INDEX and DATUM_IDO keep their first values. A new row
                // gets the current timestamp and D and S set to 0, and the BEFORE INSERT trigger
                // fills ID and VERZIO.
                String sql = String.Format(@"CREATE PROCEDURE SP_BEALLITAS_PC_SET (
    PAR_ESZKOZ_ID BIGINT,
    PAR_NEV VARCHAR(1000),
    PAR_ERTEK VARCHAR(1000),
    PAR_PARAMETER_INDEX VARCHAR(32))
AS
DECLARE VARIABLE ID INTEGER;
DECLARE VARIABLE VAR_NOW TIMESTAMP;
begin

 select current_timestamp from rdb$database into :var_now;

    select t1.id from beallitas_pc t1 where (t1.eszkoz_id = :par_eszkoz_id) and (t1.nev = :par_nev)
    into :id;
    if (:id is not null) then
        begin
            update beallitas_pc set ertek = :par_ertek where id = :id;
        end
    else
        begin
            insert into beallitas_pc (eszkoz_id, nev, ertek, parameter_index, datum_ido, d, s)
            values (:par_eszkoz_id, :par_nev, :par_ertek, :par_parameter_index, :var_now, 0, 0);          
        end
END");

                // The grant on the following command needs the procedure to exist first.
                _DBPort.ExecuteCommand(sql, false, 10);

                sql = String.Format("GRANT EXECUTE ON PROCEDURE SP_BEALLITAS_PC_SET TO BABILON");
                _DBPort.ExecuteCommand(sql, false, 10);

                // Registering this step marks the set procedure as present for later version
                // checks.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_BEALLITAS_PC_SET_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_BEALLITAS_PC_SET létrehozás sikeres");
            }
            catch (Exception ex)
            {
                // Undoes the procedure creation if the grant or the registration failed.
                _rollback();
                LogException(ex, "SP_BEALLITAS_PC_SET_LETREHOZAS", "Hiba az SP_BEALLITAS_PC_SET tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        # endregion


    }
}
