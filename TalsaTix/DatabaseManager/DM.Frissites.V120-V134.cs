/*
 * Schema and data upgrade steps for the database, each a public method on the DM partial class
 * that runs one self-contained change inside its own transaction. Every step follows the same
 * path: log, begin a transaction, send DDL or DML through _DBPort, record the step's
 * AdatbazisAzonosito value with AdatbazisVerzioRegisztacio, commit, and log success. Any exception
 * rolls back, is logged with LogException and is rethrown wrapped in DBException. The steps depend
 * on each other's results: the CEG table and its generators must exist before the row 0 seed, the
 * JARMU.CEG_ID foreign key and the SP_GET_VERZIOK entry that reads GEN_CEG_VERZIO, and the
 * ESZKOZ_SEGED.ALLAPOT column must exist before it is filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Database;
using TalsaTix.Log;
using System.Linq;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        #region Adatbázis objektum létrehozások

        /// <summary>
        /// Creates the CEG table together with its two generators, primary and foreign keys, insert
        /// and update triggers, and grant, all as one transaction.
        /// </summary>
        public void CEG_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CEG tábla létrehozása");
                // The transaction opened here is closed by _commit or by _rollback in the catch;
                // the version registration runs before _commit, so a failure anywhere,
                // registration included, ends in the rollback path.
                _beginTransaction(true);
                List<string> i_s = new List<string>();

                // generátorok létrehozása
                i_s.Add("CREATE GENERATOR GEN_CEG_ID");
                // GEN_ID returns the value after incrementing, so the first ID assigned by CEG_BI
                // is 101; IDs from 0 to 100 are left for rows inserted with an explicit ID, such
                // as the row 0 seed.
                i_s.Add("SET GENERATOR GEN_CEG_ID TO 100");
                i_s.Add("CREATE GENERATOR GEN_CEG_VERZIO");
                // VERZIO starts from 0, so the first row inserted gets VERZIO 1, and each later
                // insert or update draws a higher number from the same table-wide counter.
                i_s.Add("SET GENERATOR GEN_CEG_VERZIO TO 0");

                // tábla létrehozása
                i_s.Add(@"CREATE TABLE CEG (
                   ID                      SMALLINT NOT NULL,                         
                   CSATOLO_ID              SMALLINT DEFAULT 1 NOT NULL,                    
                   NEV                     STRING_250 NOT NULL,
                   TELJES_NEV              STRING_250 NOT NULL,     
                   MEGJEGYZES              STRING_250 NOT NULL,
                   CIM_ID                  INT32 DEFAULT 0 NOT NULL,                                 
                   CEGJEGYZEKSZAM          STRING_32 NOT NULL,
                   ADOSZAM                 STRING_32 NOT NULL,
                   VERZIO                  UINT32 NOT NULL,               
                   DATUM_IDO               DATETIME NOT NULL,
                   D                       SMALLINT NOT NULL
                   );");

                // kulcsok létrehozása
                i_s.Add("ALTER TABLE CEG ADD CONSTRAINT PK_CEG PRIMARY KEY (ID)");
                // With ON DELETE SET DEFAULT, deleting a CSATOLO row moves its CEG rows to
                // CSATOLO_ID 1, which must then exist in CSATOLO for the constraint to accept the
                // change; ON UPDATE CASCADE carries CSATOLO ID changes into CEG.
                i_s.Add("ALTER TABLE CEG ADD CONSTRAINT FK_CEG_1 FOREIGN KEY (CSATOLO_ID) REFERENCES CSATOLO (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // CIM_ID falls back to 0 when its CIM row is deleted, and CASCADE carries
                // renumbered CIM IDs, like those from CIM_ID_MODOSITAS, into CEG.CIM_ID.
                i_s.Add("ALTER TABLE CEG ADD CONSTRAINT FK_CEG_2 FOREIGN KEY (CIM_ID) REFERENCES CIM (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                // triggerek létrehozása
                i_s.Add(@"CREATE TRIGGER CEG_BI FOR CEG
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_CEG_ID,1);   
                   NEW.VERZIO = GEN_ID(GEN_CEG_VERZIO,1);            
                   END");

                // The update trigger only draws a new VERZIO when the statement leaves VERZIO
                // unchanged; an update that writes its own VERZIO value keeps it. Example: a row
                // at VERZIO 5 updated without touching VERZIO gets the next generator value, say
                // 9.
                i_s.Add(@"CREATE TRIGGER CEG_BU FOR CEG
                   ACTIVE BEFORE UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.VERZIO = NEW.VERZIO) THEN
                       NEW.VERZIO = GEN_ID(GEN_CEG_VERZIO,1);  
                   END");

                // jogosultság
                i_s.Add("GRANT ALL ON CEG TO BABILON WITH GRANT OPTION");

                // Commands run in list order: generators before the table, since the triggers call
                // them, and the table before its constraints and triggers.
                _DBPort.ExecuteCommandList(i_s.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CEG_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CEG_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                // Rollback comes before logging and rethrowing, so the caller sees a DBException
                // only after the partial DDL and the version record are undone.
                _rollback();
                LogException(ex, "CEG_TABLA_LETREHOZAS", "Hiba a CEG tábla létrehozásakor");
                throw new DBException(ex);
            }
        }
 
        /// <summary>
        /// Seeds CEG with the fixed row of ID 0 that other tables' CEG_ID defaults point to.
        /// </summary>
        public void CEG_TABLA_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CEG tábla inicializálása");
                _beginTransaction(true);
                List<string> i_s = new List<string>();

                // rendszer - 0 csak, hogy azonnal inicializáljuk a 0. cég elemet
                i_s.Add("INSERT INTO CEG(ID,CSATOLO_ID,NEV,TELJES_NEV,MEGJEGYZES,CIM_ID,CEGJEGYZEKSZAM,ADOSZAM,DATUM_IDO,D)  VALUES (0, 0, 'RENDSZER', '', '', 0, '', '','2015.01.17. 7:00',0)");

                // ID is given explicitly, so CEG_BI leaves GEN_CEG_ID at 100 and only fills
                // VERZIO. CSATOLO_ID 0 and CIM_ID 0 must already exist in CSATOLO and CIM, or the
                // foreign keys reject the insert.
                _DBPort.ExecuteCommandList(i_s.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CEG_TABLA_INICIALIZALAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CEG_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "CEG_TABLA_INICIALIZALAS", "Hiba a CEG tábla inicializálásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds the CEG_ID column to JARMU and links it to CEG.
        /// </summary>
        public void JARMU_TABLA_CEG_ID_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "JARMU tábla frissítése CEG_ID oszloppal");
                _beginTransaction(true);
                List<string> i_s = new List<string>();

                // létrehozása
                i_s.Add(String.Format("alter table JARMU add CEG_ID SMALLINT DEFAULT 0 NOT NULL"));
                // Adding the column fills every existing JARMU row with 0, and the constraint is
                // checked against those rows, so CEG row 0 from CEG_TABLA_INICIALIZALAS must
                // already exist.
                i_s.Add("ALTER TABLE JARMU ADD CONSTRAINT FK_JARMU_4 FOREIGN KEY (CEG_ID) REFERENCES CEG (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                _DBPort.ExecuteCommandList(i_s.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.JARMU_TABLA_CEG_ID_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> JARMU_TABLA_CEG_ID_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "JARMU_TABLA_CEG_ID_OSZLOP_LETREHOZAS", "Hiba az JARMU_TABLA_CEG_ID_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }
        #endregion Adatbázis objektum létrehozások

        #region Adatbázis objektum frissítések

        // Az SP_GET_VERZIOK tárolt eljárás frissítése
        public void SP_GET_VERZIOK_FRISSITES_6()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_GET_VERZIOK tárolt eljárás frissítése hatodszor");
                _beginTransaction(true);

                // Redefines SP_GET_VERZIOK to return one row per tracked table: ID is its
                // position, NEV its name, ERTEK the current value of its version generator. gen_id
                // with step 0 reads a generator without advancing it, so calling the procedure
                // changes no counter. IDs are positional: CSATORNA is 0 and CEG, appended last, is
                // 28; putting an entry in the middle would shift the ID of every later row. ALTER
                // PROCEDURE needs the procedure to exist, and the CEG row needs GEN_CEG_VERZIO
                // from CEG_TABLA_LETREHOZAS.
                String i_s = String.Format(@"ALTER PROCEDURE SP_GET_VERZIOK 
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

     NEV = 'JARMU';
     ERTEK =  gen_id(gen_jarmu_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'CEG';
     ERTEK =  gen_id(gen_ceg_verzio,0);
     suspend;
     ID = ID + 1;
END");

                // The redefinition runs before the GRANT that names the procedure, both inside the
                // transaction opened above, so neither is kept if the other fails.
                _DBPort.ExecuteCommand(i_s, false, 10);
                String j_s = String.Format(@"GRANT EXECUTE ON PROCEDURE SP_GET_VERZIOK TO BABILON");
                _DBPort.ExecuteCommand(j_s, false, 10);
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_GET_VERZIOK_FRISSITES_6);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_GET_VERZIOK_FRISSITES_6 sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_GET_VERZIOK_FRISSITES_6", "Hiba az SP_GET_VERZIOK tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        // Az SP_I_JARMU tárolt eljárás frissítése
        public void SP_I_JARMU_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_JARMU tárolt eljárás frissítése");
                _beginTransaction(true);

                // SP_I_JARMU gains PAR_CEG_ID and stores it in the new CEG_ID column. A plate is
                // rejected when a live row (d = 0) already has it under a case-insensitive match:
                // "abc123" blocks "ABC123", and the procedure returns ERROR 1 with ID 0 without
                // inserting. Otherwise ID comes from gen_jarmu_id and is returned with ERROR 0.
                // PAR_DATUM_IDO fills both datum_ido and rogzitett_kilometerora_dt.
                String i_s = String.Format(@"ALTER PROCEDURE SP_I_JARMU (
    PAR_CSATOLO_ID SMALLINT,
    PAR_RENDSZAM VARCHAR(32),
    PAR_MEGJEGYZES VARCHAR(250),
    PAR_OSSZTOMEG INTEGER,
    PAR_SAJAT_TOMEG INTEGER,
    PAR_UZEMANYAG_NORMA INTEGER,
    PAR_ROGZITETT_KILOMETERORA INTEGER,   
    PAR_GYARTMANY_ID INTEGER, 
    PAR_TIPUS_ID INTEGER, 
    PAR_CEG_ID SMALLINT, 
    PAR_CSATOLMANY BLOB SUB_TYPE 0 SEGMENT SIZE 32,    
    PAR_DATUM_IDO TIMESTAMP)
RETURNS (
    ERROR INTEGER,
    ID INTEGER)
AS
DECLARE VARIABLE VAR_JARMU_ID INTEGER;
begin
     ID = 0;
     ERROR = 0;
     select first 1 t1.id from jarmu t1 where (upper (t1.rendszam) = upper (:par_rendszam) and t1.d = 0) into :var_jarmu_id;
     if (:VAR_JARMU_ID is not null) then
     begin
        error = 1;
        suspend;
        exit;
     end     

  ID =  gen_id(gen_jarmu_id,1);      
  insert into jarmu (id, csatolo_id, rendszam, megjegyzes, ossztomeg, sajat_tomeg, uzemanyag_norma, rogzitett_kilometerora, rogzitett_kilometerora_dt, gyartmany_id, tipus_id, ceg_id, csatolmany, datum_ido, d)
  values (:id, :PAR_CSATOLO_ID, :PAR_RENDSZAM, :PAR_MEGJEGYZES, :PAR_OSSZTOMEG, :PAR_SAJAT_TOMEG, :PAR_UZEMANYAG_NORMA, :PAR_ROGZITETT_KILOMETERORA, :PAR_DATUM_IDO, :PAR_GYARTMANY_ID, :PAR_TIPUS_ID,
  :PAR_CEG_ID, :PAR_CSATOLMANY, :PAR_DATUM_IDO, 0);
  suspend;
END");

                // The new signature only takes effect for callers after _commit, and the grant is
                // issued again for the redefined procedure.
                _DBPort.ExecuteCommand(i_s, false, 10);
                String j_s = String.Format(@"GRANT EXECUTE ON PROCEDURE SP_I_JARMU TO BABILON");
                _DBPort.ExecuteCommand(j_s, false, 10);
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_JARMU_FRISSITES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_JARMU frissítés sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_I_JARMU_FRISSITES", "Hiba az SP_I_JARMU tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }

        // Az SP_U_JARMU tárolt eljárás frissítése
        public void SP_U_JARMU_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_U_JARMU tárolt eljárás frissítése");
                _beginTransaction(true);

                // SP_U_JARMU gains PAR_CEG_ID. The duplicate-plate check skips the row being
                // updated (t1.id <> :par_id), so saving a vehicle with its own plate passes, while
                // taking another live vehicle's plate returns ERROR 1 and changes nothing. A
                // PAR_ID that matches no row still returns ERROR 0, since the update then touches
                // zero rows.
                String i_s = String.Format(@"ALTER PROCEDURE SP_U_JARMU (
    PAR_ID INTEGER,
    PAR_CSATOLO_ID SMALLINT,
    PAR_RENDSZAM VARCHAR(32),
    PAR_MEGJEGYZES VARCHAR(250),
    PAR_OSSZTOMEG INTEGER,
    PAR_SAJAT_TOMEG INTEGER,
    PAR_UZEMANYAG_NORMA INTEGER,
    PAR_ROGZITETT_KILOMETERORA INTEGER,
    PAR_ROGZITETT_KILOMETERORA_DT TIMESTAMP,   
    PAR_GYARTMANY_ID INTEGER, 
    PAR_TIPUS_ID INTEGER, 
    PAR_CEG_ID SMALLINT, 
    PAR_CSATOLMANY BLOB SUB_TYPE 0 SEGMENT SIZE 32
)
    RETURNS (
        ERROR INTEGER)
    AS
    DECLARE VARIABLE VAR_JARMU_ID BIGINT;
    begin
         ERROR = 0;
         select first 1 t1.id from jarmu t1
         where (upper (t1.rendszam) = upper (:par_rendszam) and t1.d = 0 and t1.id <> :par_id) into :var_jarmu_id;
         if (:var_jarmu_id is not null) then
         begin
            error = 1;
            suspend;
            exit;
        end
        
        update jarmu t1 set t1.csatolo_id = :PAR_CSATOLO_ID, t1.rendszam = :PAR_RENDSZAM, t1.megjegyzes = :par_megjegyzes, t1.ossztomeg = :PAR_OSSZTOMEG,
        t1.sajat_tomeg = :par_sajat_tomeg, t1.uzemanyag_norma = :par_uzemanyag_norma, t1.rogzitett_kilometerora = :PAR_ROGZITETT_KILOMETERORA,
        t1.rogzitett_kilometerora_dt = :PAR_ROGZITETT_KILOMETERORA_DT,  t1.gyartmany_id = :par_gyartmany_id, t1.tipus_id = :par_tipus_id,
        t1.ceg_id = :par_ceg_id, t1.csatolmany = :par_csatolmany where t1.id = :par_id;
        suspend;
    END");
                // Same order as the other procedure steps: the ALTER runs first, then the GRANT,
                // then the version record, all committed together.
                _DBPort.ExecuteCommand(i_s, false, 10);
                String j_s = String.Format(@"GRANT EXECUTE ON PROCEDURE SP_U_JARMU TO BABILON");
                _DBPort.ExecuteCommand(j_s, false, 10);
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_JARMU_FRISSITES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_JARMU frissítés sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_U_JARMU_FRISSITES", "Hiba az SP_U_JARMU tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }
        #endregion Adatbázis objektum frissítések

        #region Adat frissítések
        /// <summary>
        /// Adds the ALLAPOT column to ESZKOZ_SEGED; it starts empty and is filled by
        /// ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_INICIALIZALAS, which must run after this step.
        /// </summary>
        public void ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_SEGED tábla frissítése ALLAPOT oszloppal");
                _beginTransaction(true);
                List<string> i_s = new List<string>();

                // létrehozása
                i_s.Add(String.Format("alter table ESZKOZ_SEGED add ALLAPOT BLOB_32"));

                _DBPort.ExecuteCommandList(i_s.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_LETREHOZAS", "Hiba az ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Copies each device's ALLAPOT from ESZKOZ, stored there as hex text, into
        /// ESZKOZ_SEGED.ALLAPOT as raw bytes, matched on ESZKOZ_SEGED.ESZKOZ_ID.
        /// </summary>
        public void ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_INICIALIZALAS");
                _beginTransaction(true);

                // kiolvasom a régieket
                String i_s = String.Format("select t1.id, t1.allapot from eszkoz t1 ORDER BY t1.id");
                // All ESZKOZ rows are read into memory at once before any update runs.
                DataTable dt = DBPort.ReadDataTable(i_s);
                foreach (DataRow dr in dt.Rows)
                {
                    List<IDbDataParameter> pars = new List<IDbDataParameter>();
                    // A null ALLAPOT comes back as DBNull, whose ToString is an empty string, so
                    // such rows fall under the empty-text check below.
                    String strAllapot = dr["allapot"].ToString();
                    // The ID is parsed from text as UInt32; a value that does not parse throws,
                    // and the whole step rolls back.
                    pars.Add(_DBPort.CreateDataParameter("@par_eszkoz_id", UInt32.Parse(dr["ID"].ToString())));
                    pars.Add(_DBPort.CreateDataParameter("@par_allapot", Packets.GetByteArrayFromHexText(strAllapot)));
                    // Rows with empty text send no update; an ESZKOZ row with no ESZKOZ_SEGED
                    // counterpart updates zero rows without raising an error.
                    if (!String.IsNullOrEmpty(strAllapot))
                        _DBPort.ExecuteCommand("update eszkoz_seged t1 set t1.allapot = @par_allapot where t1.eszkoz_id = @par_eszkoz_id", pars, false, 10);
                }

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_INICIALIZALAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_INICIALIZALAS", "Hiba az ESZKOZ_SEGED_TABLA_ALLAPOT_OSZLOP_INICIALIZALAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds CSATOLO_ID to VENDEG_CSOPORT and links it to CSATOLO.
        /// </summary>
        public void VENDEG_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "VENDEG CSOPORT tábla frissítése CSATOLO_ID oszloppal");
                _beginTransaction(true);
                List<string> i_s = new List<string>();

                // létrehozása
                i_s.Add(String.Format("ALTER TABLE vendeg_csoport ADD csatolo_id SMALLINT DEFAULT 1 NOT NULL"));
                // Existing rows receive the default 1 when the column is added, and the constraint
                // is checked against them, so CSATOLO row 1 must exist.
                i_s.Add("ALTER TABLE vendeg_csoport ADD CONSTRAINT FK_VENDEG_CSOPORT_CSATOLO FOREIGN KEY (CSATOLO_ID) REFERENCES CSATOLO (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                _DBPort.ExecuteCommandList(i_s.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VENDEG_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> VENDEG_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "VENDEG_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS", "Hiba az VENDEG_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds CSATOLO_ID to FELHASZNALO_CSOPORT; existing rows receive the default 1, which is
        /// checked against CSATOLO when the constraint is created.
        /// </summary>
        public void FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "FELHASZNALO_CSOPORT tábla frissítése CSATOLO_ID oszloppal");
                _beginTransaction(true);
                List<string> i_s = new List<string>();

                // létrehozása
                i_s.Add(String.Format("ALTER TABLE felhasznalo_csoport ADD csatolo_id SMALLINT DEFAULT 1 NOT NULL"));
                i_s.Add("ALTER TABLE felhasznalo_csoport ADD CONSTRAINT FK_FELHASZNALO_CSOPORT_CSATOLO FOREIGN KEY (CSATOLO_ID) REFERENCES CSATOLO (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                _DBPort.ExecuteCommandList(i_s.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS", "Hiba az FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Runs after the column is added: rows with S greater than 0 are moved to CSATOLO_ID 0,
        /// and all other rows keep 1. CSATOLO row 0 must exist for the foreign key.
        /// </summary>
        public void FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "FELHASZNALO_CSOPORT tábla CSATOLO_ID oszlop inicializálása");
                _beginTransaction(true);
                List<string> i_s = new List<string>();

                i_s.Add(String.Format("UPDATE felhasznalo_csoport t1 SET t1.csatolo_id = 0 WHERE t1.s > 0"));

                _DBPort.ExecuteCommandList(i_s.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_INICIALIZALAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_INICIALIZALAS", "Hiba az FELHASZNALO_CSOPORT_TABLA_CSATOLO_ID_OSZLOP_INICIALIZALAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Drops the TULAJDONSAG_AI0 trigger. DROP TRIGGER fails if the trigger does not exist,
        /// which rolls back and leaves this version unrecorded.
        /// </summary>
        public void TULAJDONSAG_AI0_TRIGGER_TORLES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "TULAJDONSAG_AI0 trigger törlése");
                _beginTransaction(true);
                List<string> i_s = new List<string>();
                i_s.Add(String.Format("DROP TRIGGER TULAJDONSAG_AI0"));

                _DBPort.ExecuteCommandList(i_s.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.TULAJDONSAG_AI0_TRIGGER_TORLES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> TULAJDONSAG_AI0_TRIGGER_TORLES sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "TULAJDONSAG_AI0_TRIGGER_TORLES", "Hiba az TULAJDONSAG_AI0_TRIGGER_TORLES eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Drops the VENDEG_CSOPORT_AI0 trigger; as with the TULAJDONSAG step, a missing trigger
        /// makes the step fail and roll back.
        /// </summary>
        public void VENDEG_CSOPORT_AI0_TRIGGER_TORLES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "VENDEG_CSOPORT_AI0 trigger törlése");
                _beginTransaction(true);
                List<string> i_s = new List<string>();
                i_s.Add(String.Format("DROP TRIGGER VENDEG_CSOPORT_AI0"));

                _DBPort.ExecuteCommandList(i_s.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VENDEG_CSOPORT_AI0_TRIGGER_TORLES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> VENDEG_CSOPORT_AI0_TRIGGER_TORLES sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "VENDEG_CSOPORT_AI0_TRIGGER_TORLES", "Hiba az VENDEG_CSOPORT_AI0_TRIGGER_TORLES eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Shifts every CIM ID above 0 up by 100, sets GEN_CIM_ID past the new highest ID and
        /// inserts an empty address with ID 1. Row 0 is left as it is.
        /// </summary>
        public void CIM_ID_MODOSITAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CEG tábla inicializálása");
                _beginTransaction(true);

                // Descending order avoids collisions when ID is unique. With IDs 5 and 105, moving
                // 105 to 205 first frees 105 for row 5; ascending order would try to move 5 onto
                // the existing 105.
                String i_s = String.Format("select t1.id from cim t1 where t1.id > 0 order by t1.id desc");
                DataTable dt = DBPort.ReadDataTable(i_s);

                // Starts at 100 so the generator is never set below the reserved range; with no
                // rows above 0 it stays 100.
                int cimIDLastValue = 100;
                foreach (DataRow dr in dt.Rows)
                {
                    int id = int.Parse(dr["id"].ToString());
                    String s = String.Format("update cim t1 set t1.id = t1.id + 100 where t1.id = {0}", id);
                    // Because the rows come in descending order, the first row already sets the
                    // maximum. Example: IDs 1, 2, 37 become 101, 102, 137, and the generator is
                    // set to 137.
                    if (id + 100 > cimIDLastValue)
                        cimIDLastValue = id + 100;
                    DBPort.ExecuteCommand(s, false, 10);
                }

                // The generator must be moved past the shifted IDs, or a later insert that draws
                // from GEN_CIM_ID could reuse one of them.
                SetGeneratorValue("GEN_CIM_ID", cimIDLastValue);

                List<string> i_s1 = new List<string>();
                // ID 1 is free at this point because the old row 1 has moved to 101; the new row
                // has an empty address and postal code 0.
                i_s1.Add("INSERT INTO CIM(ID, IRANYITOSZAM, VAROS, UTCA_HAZSZAM) VALUES (1, 0, '', '')");

                _DBPort.ExecuteCommandList(i_s1.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CIM_ID_MODOSITAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CIM_ID_MODOSITAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "CIM_ID_MODOSITAS", "Hiba a CIM_ID_MODOSITAS eljárásban");
                throw new DBException(ex);
            }
        }
        #endregion Adat frissítések
    }
}
