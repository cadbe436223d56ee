/*
 * Applies a series of database schema upgrade steps. Each step is a public method of the partial
 * DM class and follows the same pattern: open a transaction, build a list of SQL statements, run
 * them in list order through _DBPort.ExecuteCommandList, record the step with
 * AdatbazisVerzioRegisztacio, then commit. Any exception rolls the transaction back, is logged,
 * and is rethrown as a DBException, so the version record and the step's statements share one
 * commit or one rollback. Most steps create generators, tables, constraints and triggers; two
 * steps first read existing rows to decide which statements to build. Several steps reference
 * tables that other methods here create, so those must run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;

namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Gives every vendeg row that has no vendeg_tr_seged row one new row pointing at it.
        /// Guests that already have one are left alone, so the step only fills gaps.
        /// </summary>
        public void VENDEG_TR_SEGED_TABLA_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "VENDEG_TR_SEGED tábla inicializálása");
                // Every statement below and the version record share this one transaction, which
                // ends either in _commit or in the _rollback in the catch.
                _beginTransaction(true);

                //végigmegyünk az összes vendég rekordon
                //és létrehozzuk az ahhoz tartodző VENDEG_TR_SEGED rekordot
                List<String> list = new List<String>();

                // The LEFT JOIN with t2.id IS NULL keeps only guests that have no matching helper
                // row. Example: with guests 1, 2 and 3, where only 2 has a vendeg_tr_seged row,
                // the query returns ids 1 and 3, so two INSERTs are built.
                String sql_be = "SELECT t1.id FROM vendeg t1 LEFT JOIN vendeg_tr_seged t2 ON (t2.vendeg_id = t1.id) WHERE t2.id IS NULL";
                DataTable dt_be = DBPort.ReadDataTable(sql_be);
                foreach (DataRow dr in dt_be.Rows)
                {
                    // The id goes through ToString and Int32.Parse. A null or non-numeric value
                    // throws here and lands in the catch, which rolls back before any INSERT has
                    // run.
                    Int32 vendeg_id = System.Int32.Parse(dr["ID"].ToString());
                    // Only vendeg_id is supplied; every other column of the new row gets whatever
                    // the table gives it on insert.
                    list.Add(String.Format("INSERT INTO vendeg_tr_seged(vendeg_id) VALUES ({0})", vendeg_id));
                }
                // The INSERTs run in list order inside the transaction opened above. When no guest
                // lacks a row, the list passed here is empty.
                _DBPort.ExecuteCommandList(list.GetEnumerator());

                // Registered before _commit, so the version record and the inserted rows are
                // committed or rolled back together.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VENDEG_TR_SEGED_TABLA_INICIALIZALAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> VENDEG_TR_SEGED_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                // Rollback runs before the logging and the rethrow, so nothing from this step
                // stays pending in the transaction.
                _rollback();
                LogException(ex, "VENDEG_TR_SEGED_TABLA_INICIALIZALAS", "Hiba az VENDEG_TR_SEGED_TABLA_INICIALIZALAS eljárásban");
                // Callers always receive a DBException built from the caught exception, never the
                // raw exception itself.
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds four columns to the per-device log table ESZKOZ_NAPLO_&lt;id&gt; of every device
        /// whose type is ESZKOZTIPUS.PULT. Tables of devices of other types are not touched.
        /// </summary>
        public void INFOPULT_ESZKOZ_NAPLO_TABLA_MODOSITAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "INFOPULT_ESZKOZ_NAPLO tábla módosítás");
                _beginTransaction(true);

                //végigmegyünk az összes Pult eszközön


                List<String> list = new List<String>();

                // The enum is cast to int and formatted into the SQL, so the filter compares
                // eszkoz_tipus_id with the numeric value of PULT.
                String sql_be = String.Format("SELECT t1.id FROM eszkoz t1 WHERE t1.eszkoz_tipus_id = {0}", (int)ESZKOZTIPUS.PULT);
                DataTable dt_be = DBPort.ReadDataTable(sql_be);
                foreach (DataRow dr in dt_be.Rows)
                {
                    Int32 eszkoz_id = System.Int32.Parse(dr["ID"].ToString());

                    // The table name comes from the device id; each column name and type come from
                    // a DBEszkozNaploAdat descriptor. Example: PULT devices 5 and 9 give eight
                    // statements, four against ESZKOZ_NAPLO_5 followed by four against
                    // ESZKOZ_NAPLO_9.
                    list.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_{0} ADD {1} {2}", eszkoz_id, DBEszkozNaploAdat.M_ANALOG_MULTI_IN2.OszlopNev, DBEszkozNaploAdat.M_ANALOG_MULTI_IN2.OszlopTipus.Nev));
                    list.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_{0} ADD {1} {2}", eszkoz_id, DBEszkozNaploAdat.M_ANALOG_3_KONVERTALT.OszlopNev, DBEszkozNaploAdat.M_ANALOG_3_KONVERTALT.OszlopTipus.Nev));

                    list.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_{0} ADD {1} {2}", eszkoz_id, DBEszkozNaploAdat.M_FORDULATSZAM_1_ANALOG.OszlopNev, DBEszkozNaploAdat.M_FORDULATSZAM_1_ANALOG.OszlopTipus.Nev));
                    list.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_{0} ADD {1} {2}", eszkoz_id, DBEszkozNaploAdat.M_FORDULATSZAM_1_KONVERTALT.OszlopNev, DBEszkozNaploAdat.M_FORDULATSZAM_1_KONVERTALT.OszlopTipus.Nev));

                }
                // If any ALTER fails, for instance on a device whose ESZKOZ_NAPLO table does not
                // exist, the catch rolls back and the version stays unregistered.
                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.INFOPULT_ESZKOZ_NAPLO_TABLA_MODOSITAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> INFOPULT_ESZKOZ_NAPLO_TABLA_MODOSITAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "INFOPULT_ESZKOZ_NAPLO_TABLA_MODOSITAS", "Hiba az INFOPULT_ESZKOZ_NAPLO_TABLA_MODOSITAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates table UTVONAL_2 together with its id and version generators, primary key,
        /// CSATOLO foreign key, the two triggers that fill ID and VERZIO, and the grant. This step
        /// logs through LogDebug and _logInformation, using the ELJARAS_NEV name.
        /// </summary>
        public void UTVONAL_2_TABLA_LETREHOZAS()
        {
            String ELJARAS_NEV = "UTVONAL_2_TABLA_LETREHOZAS";
            try
            {
                this.LogDebug(ELJARAS_NEV);
                _beginTransaction(true);

                List<String> list = new List<string>();

                // Generators are created first because the triggers further down call GEN_ID on
                // them.
                list.Add("CREATE GENERATOR GEN_UTVONAL_2_ID");
                // Both generators start at 0, so the first GEN_ID(...,1) call on each returns 1.
                list.Add("SET GENERATOR GEN_UTVONAL_2_ID TO 0");

                list.Add("CREATE GENERATOR GEN_UTVONAL_2_VERZIO");
                list.Add("SET GENERATOR GEN_UTVONAL_2_VERZIO TO 0");

                // The triggers fill only ID and VERZIO, so every INSERT must supply DATUM_IDO and
                // D itself. CSATOLO_ID falls back to 1 when omitted.
                list.Add(@"CREATE TABLE UTVONAL_2 (
                   ID                      INT32 NOT NULL,                         
                   NEV                     STRING_250,
                   MEGJEGYZES              STRING_250,                 
                   CSATOLO_ID              SMALLINT DEFAULT 1 NOT NULL,
                   VERZIO                  UINT32 NOT NULL,               
                   DATUM_IDO               DATETIME NOT NULL,
                   D                       SMALLINT NOT NULL
                   );");

                list.Add("ALTER TABLE UTVONAL_2 ADD CONSTRAINT PK_UTVONAL_2 PRIMARY KEY (ID)");

                // ON DELETE SET DEFAULT resets CSATOLO_ID to its default of 1 when the referenced
                // CSATOLO row is deleted, instead of deleting the route.
                list.Add("ALTER TABLE UTVONAL_2 ADD CONSTRAINT FK_UTVONAL_1 FOREIGN KEY (CSATOLO_ID) REFERENCES CSATOLO (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                // ID is generated only when the INSERT leaves it null, while VERZIO is always
                // overwritten. Example: with the version generator at 41, a row inserted with
                // VERZIO 0 is stored with VERZIO 42.
                list.Add(@"CREATE TRIGGER UTVONAL_2_BI FOR UTVONAL_2
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_UTVONAL_2_ID,1);   
                   NEW.VERZIO = GEN_ID(GEN_UTVONAL_2_VERZIO,1);            
                   END");

                // Bumps VERZIO only when the UPDATE left it unchanged. An UPDATE that sets VERZIO
                // itself, such as the ones the REL_UTVONAL_UCS_2 triggers issue, keeps the value
                // it set.
                list.Add(@"CREATE TRIGGER UTVONAL_2_BU FOR UTVONAL_2
                   ACTIVE BEFORE UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.VERZIO = NEW.VERZIO) THEN
                       NEW.VERZIO = GEN_ID(GEN_UTVONAL_2_VERZIO,1);  
                   END");

                // Grants every privilege on the new table to BABILON, including the right to pass
                // them on.
                list.Add("GRANT ALL ON UTVONAL_2 TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.UTVONAL_2_TABLA_LETREHOZAS);

                _commit();
                this._logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", ELJARAS_NEV));
            }
            catch (Exception ex)
            {
                _rollback();
                // No message text is passed here; only ELJARAS_NEV identifies the failing step in
                // the log.
                LogException(ex, ELJARAS_NEV, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates UTVONAL_CSOMOPONT_2 with the same generator, key, CSATOLO link, trigger and
        /// grant layout as UTVONAL_2, plus the required SZAM and SZABVANY columns. NEV is mandatory
        /// here, while it is optional in UTVONAL_2.
        /// </summary>
        public void UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "UTVONAL_CSOMOPONT_2 tábla létrehozása");
                _beginTransaction(true);

                List<String> list = new List<string>();

                list.Add("CREATE GENERATOR GEN_UTVONAL_CSOMOPONT_2_ID");
                list.Add("SET GENERATOR GEN_UTVONAL_CSOMOPONT_2_ID TO 0");

                list.Add("CREATE GENERATOR GEN_UTVONAL_CSOMOPONT_2_VERZIO");
                list.Add("SET GENERATOR GEN_UTVONAL_CSOMOPONT_2_VERZIO TO 0");

                list.Add(@"CREATE TABLE UTVONAL_CSOMOPONT_2 (
                   ID                      INT32 NOT NULL,                        
                   NEV                     STRING_250 NOT NULL,
                   MEGJEGYZES              STRING_250,
                   CSATOLO_ID              SMALLINT DEFAULT 1 NOT NULL,
                   SZAM                    UINT32 NOT NULL,
                   SZABVANY                INT32 NOT NULL,
                   VERZIO                  UINT32 NOT NULL,               
                   DATUM_IDO               DATETIME NOT NULL,
                   D                       SMALLINT NOT NULL
                   );");

                list.Add("ALTER TABLE UTVONAL_CSOMOPONT_2 ADD CONSTRAINT PK_UTVONAL_CSOMOPONT_2 PRIMARY KEY (ID)");

                // Same SET DEFAULT rule as in UTVONAL_2: deleting a CSATOLO row moves its nodes to
                // CSATOLO_ID 1.
                list.Add("ALTER TABLE UTVONAL_CSOMOPONT_2 ADD CONSTRAINT FK_UTVONAL_CSOMOPONT_2_1 FOREIGN KEY (CSATOLO_ID) REFERENCES CSATOLO (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                // ID comes from GEN_UTVONAL_CSOMOPONT_2_ID only when it is null. VERZIO always
                // comes from this table's own version generator, which is separate from the route
                // generator.
                list.Add(@"CREATE TRIGGER UTVONAL_CSOMOPONT_2_BI FOR UTVONAL_CSOMOPONT_2
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_UTVONAL_CSOMOPONT_2_ID,1);   
                   NEW.VERZIO = GEN_ID(GEN_UTVONAL_CSOMOPONT_2_VERZIO,1);            
                   END");

                list.Add(@"CREATE TRIGGER UTVONAL_CSOMOPONT_2_BU FOR UTVONAL_CSOMOPONT_2
                   ACTIVE BEFORE UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.VERZIO = NEW.VERZIO) THEN
                       NEW.VERZIO = GEN_ID(GEN_UTVONAL_CSOMOPONT_2_VERZIO,1);  
                   END");

                list.Add("GRANT ALL ON UTVONAL_CSOMOPONT_2 TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS", "Hiba az UTVONAL_CSOMOPONT_2 tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates the link table REL_UTVONAL_UCS_2 between UTVONAL_2 and UTVONAL_CSOMOPONT_2; each
        /// link has a KEZDO_DATUM_IDO and an optional VEG_DATUM_IDO. Both target tables must
        /// already exist for the foreign keys, and the link's triggers give the parent route a new
        /// VERZIO.
        /// </summary>
        public void REL_UTVONAL_UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "REL_UTVONAL_UCS_2 tábla létrehozása");
                _beginTransaction(true);

                List<String> list = new List<string>();

                //PRIMARY KEY ID
                list.Add("CREATE GENERATOR GEN_REL_UTVONAL_UCS_2_ID");
                // Only an ID generator is made, because link rows carry no VERZIO column of their
                // own.
                list.Add("SET GENERATOR GEN_REL_UTVONAL_UCS_2_ID TO 0");

                // VEG_DATUM_IDO is the only nullable column; a link without an end time leaves it
                // null.
                list.Add(@"CREATE TABLE REL_UTVONAL_UCS_2 (
                   ID                      INT32 NOT NULL,                        
                   UTVONAL_ID              INT32 NOT NULL,
                   UTVONAL_CSOMOPONT_ID    INT32 NOT NULL,
                   KEZDO_DATUM_IDO         DATETIME NOT NULL,
                   VEG_DATUM_IDO           DATETIME                  
                   );");

                list.Add("ALTER TABLE REL_UTVONAL_UCS_2 ADD CONSTRAINT PK_REL_UTVONAL_UCS_2 PRIMARY KEY (ID)");

                // Both keys cascade: deleting a route or a node deletes its link rows, and
                // changing a referenced ID updates them.
                list.Add("ALTER TABLE REL_UTVONAL_UCS_2 ADD CONSTRAINT FK_REL_UTVONAL_UCS_2_1 FOREIGN KEY (UTVONAL_ID) REFERENCES UTVONAL_2 (ID) ON DELETE CASCADE ON UPDATE CASCADE");

                list.Add("ALTER TABLE REL_UTVONAL_UCS_2 ADD CONSTRAINT FK_REL_UTVONAL_UCS_2_2 FOREIGN KEY (UTVONAL_CSOMOPONT_ID) REFERENCES UTVONAL_CSOMOPONT_2 (ID) ON DELETE CASCADE ON UPDATE CASCADE");

                // The uniqueness rule includes the end time, so the same route and node pair can
                // be linked again as long as each row has a different VEG_DATUM_IDO.
                list.Add("ALTER TABLE REL_UTVONAL_UCS_2 ADD CONSTRAINT UNQ_REL_UTVONAL_UCS_2 UNIQUE (UTVONAL_ID, UTVONAL_CSOMOPONT_ID, VEG_DATUM_IDO);");

                // triggerek
                list.Add(@"CREATE TRIGGER REL_UTVONAL_UCS_2_BI FOR REL_UTVONAL_UCS_2
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_REL_UTVONAL_UCS_2_ID,1);                      
                   UPDATE UTVONAL_2 t1 set t1.verzio = gen_id(gen_utvonal_2_verzio,1) where t1.id = new.utvonal_id;                                                
                   END");

                // Together with the insert trigger above, every insert or update of a link gives
                // the route named in NEW.utvonal_id a new VERZIO from gen_utvonal_2_verzio.
                // Example: with route VERZIO 7 and the generator at 10, the UPDATE sets 11;
                // UTVONAL_2_BU then sees OLD 7 differ from NEW 11 and keeps 11 instead of taking
                // 12. If a link is moved to another route, only the new route is bumped.
                list.Add(@"CREATE TRIGGER REL_UTVONAL_UCS_2_AU FOR REL_UTVONAL_UCS_2
                   ACTIVE AFTER UPDATE POSITION 0
                   AS
                   BEGIN                 
                       UPDATE UTVONAL_2 t1 set t1.verzio = gen_id(gen_utvonal_2_verzio,1) where t1.id = new.utvonal_id;
                   END");

                list.Add("GRANT ALL ON REL_UTVONAL_UCS_2 TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_UTVONAL_UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_UTVONAL_UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "REL_UTVONAL_UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS", "Hiba a REL_UTVONAL_UTVONAL_CSOMOPONT_2 tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds to UTVONAL_2 a required start-node reference and a required HATARIDO time, ties the
        /// start node to UTVONAL_CSOMOPONT_2, and allows only one route per start node for each D
        /// value.
        /// </summary>
        public void UTVONAL_2_START_UTVONAL_CSOMOPONT_ID_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "UTVONAL_2 tábla frissítése START_UTVONAL_CSOMOPONT_ID oszloppal");
                _beginTransaction(true);

                List<String> list = new List<string>();
                
                list.Add(String.Format("ALTER TABLE UTVONAL_2 ADD START_UTVONAL_CSOMOPONT_ID INT32 NOT NULL"));
                list.Add(String.Format("ALTER TABLE UTVONAL_2 ADD HATARIDO TIME NOT NULL"));

                // Deleting a start node deletes every route that starts at it, and, through
                // FK_REL_UTVONAL_UCS_2_1, those routes' link rows as well.
                list.Add("ALTER TABLE UTVONAL_2 ADD CONSTRAINT FK_UTVONAL_2_2 FOREIGN KEY (START_UTVONAL_CSOMOPONT_ID) REFERENCES UTVONAL_CSOMOPONT_2 (ID) ON DELETE CASCADE ON UPDATE CASCADE");
                // Example: two routes with START_UTVONAL_CSOMOPONT_ID 4 can coexist only if their
                // D values differ.
                list.Add("ALTER TABLE UTVONAL_2 ADD CONSTRAINT U_UTVONAL_2 UNIQUE (START_UTVONAL_CSOMOPONT_ID, D)");
                
                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.UTVONAL_2_START_UTVONAL_CSOMOPONT_ID_OSZLOP_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> UTVONAL_2_START_UTVONAL_CSOMOPONT_ID_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "UTVONAL_2_START_UTVONAL_CSOMOPONT_ID_OSZLOP_LETREHOZAS", "Hiba az UTVONAL_2_START_UTVONAL_CSOMOPONT_ID_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Makes SZAM, SZABVANY and D jointly unique in UTVONAL_CSOMOPONT_2. If existing rows
        /// already repeat a combination, the ALTER fails and the catch rolls the step back.
        /// </summary>
        public void UTVONAL_CSOMOPONT_2_UNIQUE_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "UTVONAL_CSOMOPONT_2_UNIQUE_LETREHOZAS");
                _beginTransaction(true);

                List<String> list = new List<string>();
                list.Add("ALTER TABLE UTVONAL_CSOMOPONT_2 ADD CONSTRAINT U_UTVONAL_CSOMOPONT_2 UNIQUE (SZAM, SZABVANY, D)");

                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.UTVONAL_CSOMOPONT_2_UNIQUE_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> UTVONAL_CSOMOPONT_2_UNIQUE_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "UTVONAL_CSOMOPONT_2_UNIQUE_LETREHOZAS", "Hiba az UTVONAL_CSOMOPONT_2_UNIQUE_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds a nullable NAPI_MUNKAIDO time column to MOZGAS_JOGCIM; rows already present get no
        /// value in it.
        /// </summary>
        public void MOZGAS_JOGCIM_NAPI_MUNKAIDO_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "MOZGAS_JOGCIM_NAPI_MUNKAIDO_OSZLOP_LETREHOZAS");
                _beginTransaction(true);

                List<String> list = new List<string>();

                list.Add(String.Format("ALTER TABLE MOZGAS_JOGCIM ADD NAPI_MUNKAIDO TIME"));

                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MOZGAS_JOGCIM_NAPI_MUNKAIDO_OSZLOP_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> MOZGAS_JOGCIM_NAPI_MUNKAIDO_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "MOZGAS_JOGCIM_NAPI_MUNKAIDO_OSZLOP_LETREHOZAS", "Hiba az MOZGAS_JOGCIM_NAPI_MUNKAIDO_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }
        
        /// <summary>
        /// Creates MUNKAIDO_SABLON, a table of named KEZDET and VEG time pairs. It has the same
        /// generator, primary key, ID and VERZIO trigger and grant layout as UTVONAL_2, but no
        /// CSATOLO column.
        /// </summary>
        public void MUNKAIDO_SABLON_TABLA_LETREHOZAS()
        {

            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "MUNKAIDO_SABLON tábla létrehozása");
                _beginTransaction(true);

                List<String> list = new List<string>();

                list.Add("CREATE GENERATOR GEN_MUNKAIDO_SABLON_ID");
                list.Add("SET GENERATOR GEN_MUNKAIDO_SABLON_ID TO 0");

                list.Add("CREATE GENERATOR GEN_MUNKAIDO_SABLON_VERZIO");
                list.Add("SET GENERATOR GEN_MUNKAIDO_SABLON_VERZIO TO 0");

                list.Add(@"CREATE TABLE MUNKAIDO_SABLON (
                   ID                      INT32 NOT NULL,                        
                   NEV                     STRING_250 NOT NULL,
                   MEGJEGYZES              STRING_250,
                   KEZDET                  TIME NOT NULL,
                   VEG                     TIME NOT NULL,                
                   VERZIO                  UINT32 NOT NULL,               
                   DATUM_IDO               DATETIME NOT NULL,
                   D                       SMALLINT NOT NULL
                   );");

                list.Add("ALTER TABLE MUNKAIDO_SABLON ADD CONSTRAINT PK_MUNKAIDO_SABLON PRIMARY KEY (ID)");

                // As in the other versioned tables, VERZIO is overwritten on every insert and
                // bumped on any update that leaves it unchanged, taking values from
                // GEN_MUNKAIDO_SABLON_VERZIO.
                list.Add(@"CREATE TRIGGER MUNKAIDO_SABLON_BI FOR MUNKAIDO_SABLON
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_MUNKAIDO_SABLON_ID,1);   
                   NEW.VERZIO = GEN_ID(GEN_MUNKAIDO_SABLON_VERZIO,1);            
                   END");

                list.Add(@"CREATE TRIGGER MUNKAIDO_SABLON_BU FOR MUNKAIDO_SABLON
                   ACTIVE BEFORE UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.VERZIO = NEW.VERZIO) THEN
                       NEW.VERZIO = GEN_ID(GEN_MUNKAIDO_SABLON_VERZIO,1);  
                   END");

                list.Add("GRANT ALL ON MUNKAIDO_SABLON TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MUNKAIDO_SABLON_TABLA_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> MUNKAIDO_SABLON_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "MUNKAIDO_SABLON_TABLA_LETREHOZAS", "Hiba a MUNKAIDO_SABLON_TABLA_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates REL_MUNK_SAB_MOZG_JOG, which ties a MUNKAIDO_SABLON row to a MOZGAS_JOGCIM row
        /// for a KEZDO_DATUM_IDO to VEG_DATUM_IDO period. MUNKAIDO_SABLON must exist before this
        /// step runs.
        /// </summary>
        public void REL_MUNK_SAB_MOZG_JOG_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "REL_MUNK_SAB_MOZG_JOG_TABLA_LETREHOZAS");
                _beginTransaction(true);

                List<String> list = new List<string>();

                //PRIMARY KEY ID
                list.Add("CREATE GENERATOR GEN_REL_MUNK_SAB_MOZG_JOG_ID");
                list.Add("SET GENERATOR GEN_REL_MUNK_SAB_MOZG_JOG_ID TO 0");

                list.Add(@"CREATE TABLE REL_MUNK_SAB_MOZG_JOG (
                   ID                      INT32 NOT NULL,                        
                   MUNKAIDO_SABLON_ID      INT32 NOT NULL,
                   MOZGAS_JOGCIM_ID        SMALLINT NOT NULL,
                   KEZDO_DATUM_IDO         DATETIME NOT NULL,
                   VEG_DATUM_IDO           DATETIME                  
                   );");

                list.Add("ALTER TABLE REL_MUNK_SAB_MOZG_JOG ADD CONSTRAINT PK_REL_MUNK_SAB_MOZG_JOG PRIMARY KEY (ID)");

                // Deleting a template or a MOZGAS_JOGCIM row removes its link rows through the
                // cascading keys.
                list.Add("ALTER TABLE REL_MUNK_SAB_MOZG_JOG ADD CONSTRAINT FK_REL_MUNK_SAB_MOZG_JOG_1 FOREIGN KEY (MUNKAIDO_SABLON_ID) REFERENCES MUNKAIDO_SABLON (ID) ON DELETE CASCADE ON UPDATE CASCADE");

                list.Add("ALTER TABLE REL_MUNK_SAB_MOZG_JOG ADD CONSTRAINT FK_REL_MUNK_SAB_MOZG_JOG_2 FOREIGN KEY (MOZGAS_JOGCIM_ID) REFERENCES MOZGAS_JOGCIM (ID) ON DELETE CASCADE ON UPDATE CASCADE");

                // As with the route links, the end time is part of the key, so a
                // MUNKAIDO_SABLON_ID and MOZGAS_JOGCIM_ID pair may repeat with different
                // VEG_DATUM_IDO values.
                list.Add("ALTER TABLE REL_MUNK_SAB_MOZG_JOG ADD CONSTRAINT UNQ_REL_MUNK_SAB_MOZG_JOG UNIQUE (MUNKAIDO_SABLON_ID, MOZGAS_JOGCIM_ID, VEG_DATUM_IDO);");

                // This trigger fills only ID. Unlike REL_UTVONAL_UCS_2, inserting or changing a
                // link here does not touch the template's VERZIO.
                list.Add(@"CREATE TRIGGER REL_MUNK_SAB_MOZG_JOG_BI FOR REL_MUNK_SAB_MOZG_JOG
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_REL_MUNK_SAB_MOZG_JOG_ID,1);
                   END");

                list.Add("GRANT ALL ON REL_MUNK_SAB_MOZG_JOG TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_MUNK_SAB_MOZG_JOG_TABLA_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_MUNK_SAB_MOZG_JOG_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "REL_MUNK_SAB_MOZG_JOG_TABLA_LETREHOZAS", "Hiba a REL_MUNK_SAB_MOZG_JOG_TABLA_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates REL_VEND_CSOP_MUNK_SAB, which links VENDEG_CSOPORT rows to MUNKAIDO_SABLON rows
        /// over a KEZDO_DATUM_IDO to VEG_DATUM_IDO period. It has cascading keys to both tables and
        /// an insert trigger that fills only ID.
        /// </summary>
        public void REL_VEND_CSOP_MUNK_SAB_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "REL_VEND_CSOP_MUNK_SAB_TABLA_LETREHOZAS");
                _beginTransaction(true);

                List<String> list = new List<string>();

                //PRIMARY KEY ID
                list.Add("CREATE GENERATOR GEN_REL_VEND_CSOP_MUNK_SAB_ID");
                list.Add("SET GENERATOR GEN_REL_VEND_CSOP_MUNK_SAB_ID TO 0");

                list.Add(@"CREATE TABLE REL_VEND_CSOP_MUNK_SAB (
                   ID                      INT32 NOT NULL,                        
                   VENDEG_CSOPORT_ID       INT32 NOT NULL,                   
                   MUNKAIDO_SABLON_ID      INT32 NOT NULL,                   
                   KEZDO_DATUM_IDO         DATETIME NOT NULL,
                   VEG_DATUM_IDO           DATETIME                  
                   );");

                list.Add("ALTER TABLE REL_VEND_CSOP_MUNK_SAB ADD CONSTRAINT PK_REL_VEND_CSOP_MUNK_SAB PRIMARY KEY (ID)");

                list.Add("ALTER TABLE REL_VEND_CSOP_MUNK_SAB ADD CONSTRAINT FK_REL_VEND_CSOP_MUNK_SAB_1 FOREIGN KEY (VENDEG_CSOPORT_ID) REFERENCES VENDEG_CSOPORT (ID) ON DELETE CASCADE ON UPDATE CASCADE");

                // This key references MUNKAIDO_SABLON, so MUNKAIDO_SABLON_TABLA_LETREHOZAS must
                // have run first. Deleting a template removes its group links.
                list.Add("ALTER TABLE REL_VEND_CSOP_MUNK_SAB ADD CONSTRAINT FK_REL_VEND_CSOP_MUNK_SAB_2 FOREIGN KEY (MUNKAIDO_SABLON_ID) REFERENCES MUNKAIDO_SABLON (ID) ON DELETE CASCADE ON UPDATE CASCADE");

                // Same uniqueness rule as the other link tables: a group and template pair repeats
                // only with a different VEG_DATUM_IDO.
                list.Add("ALTER TABLE REL_VEND_CSOP_MUNK_SAB ADD CONSTRAINT UNQ_REL_VEND_CSOP_MUNK_SAB UNIQUE (VENDEG_CSOPORT_ID, MUNKAIDO_SABLON_ID, VEG_DATUM_IDO);");

                list.Add(@"CREATE TRIGGER REL_VEND_CSOP_MUNK_SAB_BI FOR REL_VEND_CSOP_MUNK_SAB
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_REL_VEND_CSOP_MUNK_SAB_ID,1);
                   END");

                list.Add("GRANT ALL ON REL_VEND_CSOP_MUNK_SAB TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_VEND_CSOP_MUNK_SAB_TABLA_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_VEND_CSOP_MUNK_SAB_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "REL_VEND_CSOP_MUNK_SAB_TABLA_LETREHOZAS", "Hiba a REL_VEND_CSOP_MUNK_SAB_TABLA_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds a required SORSZAM integer column to REL_UTVONAL_UCS_2, so
        /// REL_UTVONAL_UTVONAL_CSOMOPONT_2_TABLA_LETREHOZAS must have run before this step.
        /// </summary>
        public void REL_UTVONAL_UCS_2_SORSZAM_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "REL_UTVONAL_UCS_2 tábla frissítése SORSZAM oszloppal");
                _beginTransaction(true);

                List<String> list = new List<string>();

                list.Add(String.Format("ALTER TABLE REL_UTVONAL_UCS_2 ADD SORSZAM INT32 NOT NULL"));

                _DBPort.ExecuteCommandList(list.GetEnumerator());

                // Registration uses its own AdatbazisAzonosito value, separate from the step that
                // created the table.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_UTVONAL_UCS_2_SORSZAM_OSZLOP_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_UTVONAL_UCS_2_SORSZAM_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "REL_UTVONAL_UCS_2_SORSZAM_OSZLOP_LETREHOZAS", "Hiba az REL_UTVONAL_UCS_2_SORSZAM_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }
    }
}
