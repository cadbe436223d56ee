/*
 * Adds schema upgrade steps to DM: each public method creates one table, seeds one table, or
 * creates one stored procedure, for CSATOLO, the user-to-CSATOLO link table and the vehicle make,
 * type and vehicle tables. Every step follows the same path: open a transaction, build SQL
 * commands, run them through _DBPort, register the step's AdatbazisAzonosito value, then commit.
 * On any exception the step rolls back, logs and rethrows the exception wrapped in DBException.
 * Steps must run in dependency order. Foreign keys need their referenced tables. The link seeding
 * needs CSATOLO rows 0 and 1. JARMU's SET DEFAULT foreign keys rely on seeded rows CSATOLO 1, make
 * 0 and type 0.
 */
namespace TalsaTix.DatabaseManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TalsaTix.Database;
    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.Log;

    public partial class DM : IDataProvider, ILog2
    {
        #region CSATOLO tábla létrehozás

        /// <summary>
        /// Creates the CSATOLO table with its ID generator, insert trigger and grant, and records
        /// schema version 97 in the same transaction. The domain STRING_250 must
        /// already exist, or CREATE TABLE fails.
        /// </summary>
        public void CSATOLO_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "CSATOLO tábla létrehozása");
                _beginTransaction(true);

                List<string> _commands = new List<string>();

                // The generator starts at 1, so the first ID the trigger draws is 2. IDs 0 and 1
                // stay free for the two rows CSATOLO_TABLA_INICIALIZALAS inserts with explicit
                // IDs.
                _commands.Add("CREATE GENERATOR GEN_CSATOLO_ID");
                _commands.Add("SET GENERATOR GEN_CSATOLO_ID TO 1");
                // ID is SMALLINT, so IDs cannot exceed 32767. REL_FELHASZNALO_CSATOLO.CSATOLO_ID
                // and JARMU.CSATOLO_ID are declared SMALLINT to match it.
                _commands.Add(@"CREATE TABLE CSATOLO (
                   ID                      SMALLINT NOT NULL,           
                   APA_ID                  SMALLINT NOT NULL,                                           
                   NEV                     STRING_250 NOT NULL,
                   D                       SMALLINT NOT NULL                    
                   );");

                _commands.Add("ALTER TABLE CSATOLO ADD CONSTRAINT PK_CSATOLO PRIMARY KEY (ID)");
   
                // The trigger draws an ID only when the insert leaves ID null. Explicit IDs such
                // as 0 and 1 bypass the generator and do not advance it.
                _commands.Add(@"CREATE TRIGGER CSATOLO_BI FOR CSATOLO
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_CSATOLO_ID,1);                      
                   END");

                // Gives BABILON all rights on the table, including the right to grant them
                // further.
                _commands.Add("GRANT ALL ON CSATOLO TO BABILON WITH GRANT OPTION");

                // Commands run in list order. The generator, table and primary key must exist
                // before the trigger and grant that refer to them.
                this._DBPort.ExecuteCommandList(_commands.GetEnumerator());
                // Registration happens before _commit, so if it throws, the catch block still runs
                // _rollback.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CSATOLO_TABLA_LETREHOZAS);
               
                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CSATOLO_TABLA_LEREHOZAS sikeres");
            }
            catch (Exception e)
            {
                // Rolls back, logs under the step name, then passes the original exception to
                // DBException so callers receive one exception type.
                _rollback();
                LogException(e, "CSATOLO_TABLA_LEREHOZAS", "Hiba a CSATOLO tábla létrehozásakor");
                throw new DBException(e);
            }
        }
        #endregion

        #region CSATOLO tábla inicializálás
        /// <summary>
        /// Seeds CSATOLO with rows 0 and 1, both with APA_ID 0 and D 0. Must run after
        /// CSATOLO_TABLA_LETREHOZAS. A second run fails on the primary key and rolls back.
        /// </summary>
        public void CSATOLO_TABLA_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "CSATOLO tábla inicializálás");
                _beginTransaction(true);

                List<string> _commands = new List<string>();
                // Row 0 receives the extra link given to developer-group users in
                // REL_FELHASZNALO_CSATOLO_TABLA_INICIALIZALAS. Row 1 is the link every user gets
                // and is JARMU.CSATOLO_ID's default.
                _commands.Add("INSERT INTO CSATOLO(ID, APA_ID, NEV, D) VALUES (0, 0, 'FEJLESZTO', 0)");
                _commands.Add("INSERT INTO CSATOLO(ID, APA_ID, NEV, D) VALUES (1, 0, 'RENDSZER', 0)");
         
                this._DBPort.ExecuteCommandList(_commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CSATOLO_TABLA_INICIALIZALAS);
    
                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CSATOLO_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "CSATOLO_TABLA_INICIALIZALAS", "Hiba a CSATOLO tábla inicializálásakor");
                throw new DBException(e);
            }
        }
        #endregion

        #region REL_FELHASZNALO_CSATOLO TABLA LETREHOZAS

        /// <summary>
        /// Creates the user-to-CSATOLO link table. FELHASZNALO and CSATOLO must already exist,
        /// because both foreign keys reference them. ON DELETE CASCADE removes a user's or CSATOLO
        /// row's links with it, and ON UPDATE CASCADE carries ID changes into the links.
        /// </summary>
        public void REL_FELHASZNALO_CSATOLO_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "REL_FELHASZNALO_CSATOLO tábla létrehozása");
                _beginTransaction(true);

                List<string> _commands = new List<string>();

                _commands.Add("CREATE GENERATOR GEN_REL_FELHASZNALO_CSATOLO_ID");
                // Starting at 0, the first link ID the trigger draws is 1.
                _commands.Add("SET GENERATOR GEN_REL_FELHASZNALO_CSATOLO_ID TO 0");
                _commands.Add(@"CREATE TABLE REL_FELHASZNALO_CSATOLO (
                   ID                      INT32        NOT NULL,
                   FELHASZNALO_ID          INT32        NOT NULL,
                   CSATOLO_ID              SMALLINT     NOT NULL
                   );");
                
                _commands.Add("ALTER TABLE REL_FELHASZNALO_CSATOLO ADD CONSTRAINT PK_REL_FELHASZNALO_CSATOLO PRIMARY KEY (ID)");
                // Cascading here means deleting a FELHASZNALO row silently deletes its link rows
                // in the same statement.
                _commands.Add("ALTER TABLE REL_FELHASZNALO_CSATOLO ADD CONSTRAINT FK_REL_FELHASZNALO_CSATOLO_1 FOREIGN KEY (FELHASZNALO_ID) REFERENCES FELHASZNALO (ID) ON DELETE CASCADE ON UPDATE CASCADE");
                _commands.Add("ALTER TABLE REL_FELHASZNALO_CSATOLO ADD CONSTRAINT FK_REL_FELHASZNALO_CSATOLO_2 FOREIGN KEY (CSATOLO_ID) REFERENCES CSATOLO (ID) ON DELETE CASCADE ON UPDATE CASCADE");
     
                _commands.Add(@"CREATE TRIGGER REL_FELHASZNALO_CSATOLO_BI FOR REL_FELHASZNALO_CSATOLO
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_REL_FELHASZNALO_CSATOLO_ID,1);
                   END");
                
                _commands.Add("GRANT ALL ON REL_FELHASZNALO_CSATOLO TO BABILON WITH GRANT OPTION");
          
                this._DBPort.ExecuteCommandList(_commands.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_FELHASZNALO_CSATOLO_TABLA_LETREHOZAS);
   
                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_FELHASZNALO_CSATOLO_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "REL_FELHASZNALO_CSATOLO_TABLA_LETREHOZAS", "Hiba a REL_FELHASZNALO_CSATOLO tábla létrehozásakor");
                throw new DBException(e);
            }
        }

        #endregion

        #region REL_FELHASZNALO_CSATOLO tábla létrehát követő inicializálás
        /// <summary>
        /// Gives each active user a link to CSATOLO 1, plus a link to CSATOLO 0 for users in the
        /// developer group. Requires rows 0 and 1 from CSATOLO_TABLA_INICIALIZALAS, or the foreign
        /// key rejects the inserts.
        /// </summary>
        public void REL_FELHASZNALO_CSATOLO_TABLA_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "REL_FELHASZNALO_CSATOLO_TABLA_INICIALIZALAS");
                _beginTransaction(true);

                List<string> _commands = new List<string>();

                // User 0 and rows whose D is not 0 are left out.
                string query = string.Format(@"select t1.id, t1.felhasznalo_csoport_id FROM felhasznalo t1 WHERE t1.id > 0 and t1.d = 0");

                // All matching users are read into a DataTable first. The inserts are only queued
                // in the loop and run after it.
                System.Data.DataTable dt = DBPort.ReadDataTable(query);

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    // Values go through ToString and int.Parse. A NULL group ID yields an empty
                    // string, so int.Parse throws FormatException and the catch rolls back the
                    // whole step.
                    int felhasznaloId = int.Parse(row["id"].ToString());
                    int felhasznaloCsoportId = int.Parse(row["felhasznalo_csoport_id"].ToString());

                    // Example: user 7 in the developer group yields two inserts, (7, 0) and (7,
                    // 1), while user 8 in any other group yields only (8, 1). ID is omitted, so
                    // the trigger assigns it.
                    if (felhasznaloCsoportId == Entities.DBFelhasznaloCsoport.FEJLESZTO.Id)
                        _commands.Add(string.Format("insert into rel_felhasznalo_csatolo(felhasznalo_id, csatolo_id) values ({0}, 0)", felhasznaloId));

                    _commands.Add(string.Format("insert into rel_felhasznalo_csatolo(felhasznalo_id, csatolo_id) values ({0}, 1)", felhasznaloId));
                }

                this._DBPort.ExecuteCommandList(_commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_FELHASZNALO_CSATOLO_TABLA_INICIALIZALAS);

                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_FELHASZNALO_CSATOLO_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "REL_FELHASZNALO_CSATOLO_TABLA_INICIALIZALAS", "Hiba az REL_FELHASZNALO_CSATOLO_TABLA_INICIALIZALAS eljárásban");
                throw new DBException(e);
            }
        }
        #endregion

        #region JARMU_GYARTMANY tábla létrehozás
        /// <summary>
        /// Creates the vehicle make table. It must exist before JARMU_TIPUS and JARMU, whose
        /// foreign keys reference it.
        /// </summary>
        public void JARMU_GYARTMANY_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "JARMU_GYARTMANY tábla létrehozása");
                _beginTransaction(true);

                List<string> _commands = new List<string>();

                _commands.Add("CREATE GENERATOR GEN_JARMU_GYARTMANY_ID");
                // Starting at 0, the first named make gets ID 1, while ID 0 is inserted explicitly
                // as the empty make.
                _commands.Add("SET GENERATOR GEN_JARMU_GYARTMANY_ID TO 0");
                _commands.Add(@"CREATE TABLE JARMU_GYARTMANY (
                   ID                      INT32 NOT NULL,                                           
                   NEV               STRING_32 NOT NULL                   
                   );");

                _commands.Add("ALTER TABLE JARMU_GYARTMANY ADD CONSTRAINT PK_JARMU_GYARTMANY PRIMARY KEY (ID)");

                _commands.Add(@"CREATE TRIGGER JARMU_GYARTMANY_BI FOR JARMU_GYARTMANY
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_JARMU_GYARTMANY_ID,1);                      
                   END");

                _commands.Add("GRANT ALL ON JARMU_GYARTMANY TO BABILON WITH GRANT OPTION");

                this._DBPort.ExecuteCommandList(_commands.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.JARMU_GYARTMANY_TABLA_LETREHOZAS);
               
                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> JARMU_GYARTMANY_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "JARMU_GYARTMANY_TABLA_LETREHOZAS", "Hiba a JARMU_GYARTMANY tábla létrehozásakor");
                throw new DBException(e);
            }
        }
        #endregion

        #region JARMU_GYARTMANY tábla inicializálás
        /// <summary>
        /// Seeds row 0 with an empty name, which JARMU_TIPUS and JARMU use as their column default.
        /// It then inserts 49 make names in list order, with IDs from the trigger: 1 to 49 on a
        /// fresh generator. Must run before JARMU_TIPUS_TABLA_INICIALIZALAS.
        /// </summary>
        public void JARMU_GYARTMANY_TABLA_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "JARMU_GYARTMANY tábla inicializálása");
                _beginTransaction(true);

                List<string> _commands = new List<string>();
                // The explicit ID 0 does not advance the generator, so it cannot collide with the
                // generated IDs that follow.
                _commands.Add("INSERT INTO JARMU_GYARTMANY(ID, NEV) VALUES (0, '')");
                _commands.Add(_getJarmuGyartmanyInsert("ALFA ROMEO"));
                _commands.Add(_getJarmuGyartmanyInsert("ASTON MARTIN"));
                _commands.Add(_getJarmuGyartmanyInsert("BENTLEY"));
                _commands.Add(_getJarmuGyartmanyInsert("BMW"));
                _commands.Add(_getJarmuGyartmanyInsert("CADILLAC"));
                _commands.Add(_getJarmuGyartmanyInsert("CHEVROLET"));
                _commands.Add(_getJarmuGyartmanyInsert("CHRYSLER"));
                _commands.Add(_getJarmuGyartmanyInsert("CITROEN"));
                _commands.Add(_getJarmuGyartmanyInsert("DACIA"));
                _commands.Add(_getJarmuGyartmanyInsert("DAEWOO"));
                _commands.Add(_getJarmuGyartmanyInsert("DODGE"));
                _commands.Add(_getJarmuGyartmanyInsert("FERRARI"));
                _commands.Add(_getJarmuGyartmanyInsert("FIAT"));
                _commands.Add(_getJarmuGyartmanyInsert("FORD"));
                _commands.Add(_getJarmuGyartmanyInsert("HONDA"));
                _commands.Add(_getJarmuGyartmanyInsert("HYUNDAI"));
                _commands.Add(_getJarmuGyartmanyInsert("INFINITI"));
                _commands.Add(_getJarmuGyartmanyInsert("JAGUAR"));
                _commands.Add(_getJarmuGyartmanyInsert("JEEP"));
                _commands.Add(_getJarmuGyartmanyInsert("KIA"));
                _commands.Add(_getJarmuGyartmanyInsert("LADA"));
                _commands.Add(_getJarmuGyartmanyInsert("LAMBORGHINI"));
                _commands.Add(_getJarmuGyartmanyInsert("LANCIA"));
                _commands.Add(_getJarmuGyartmanyInsert("LAND ROVER"));
                _commands.Add(_getJarmuGyartmanyInsert("LEXUS"));
                _commands.Add(_getJarmuGyartmanyInsert("LOTUS"));
                _commands.Add(_getJarmuGyartmanyInsert("MARUTI"));
                _commands.Add(_getJarmuGyartmanyInsert("MASERATI"));
                _commands.Add(_getJarmuGyartmanyInsert("MAZDA"));
                _commands.Add(_getJarmuGyartmanyInsert("MERCEDES-BENZ"));
                _commands.Add(_getJarmuGyartmanyInsert("MINI"));
                _commands.Add(_getJarmuGyartmanyInsert("MITSHUBISHI"));
                _commands.Add(_getJarmuGyartmanyInsert("MOSZKVICS"));
                _commands.Add(_getJarmuGyartmanyInsert("NISSAN"));
                _commands.Add(_getJarmuGyartmanyInsert("OPEL"));
                _commands.Add(_getJarmuGyartmanyInsert("PEUGEOT"));
                _commands.Add(_getJarmuGyartmanyInsert("PORSCHE"));
                _commands.Add(_getJarmuGyartmanyInsert("RENAULT"));
                _commands.Add(_getJarmuGyartmanyInsert("ROVER"));
                _commands.Add(_getJarmuGyartmanyInsert("SAAB"));
                _commands.Add(_getJarmuGyartmanyInsert("SEAT"));
                _commands.Add(_getJarmuGyartmanyInsert("SKODA"));
                _commands.Add(_getJarmuGyartmanyInsert("SMART"));
                _commands.Add(_getJarmuGyartmanyInsert("SSANGYONG"));
                _commands.Add(_getJarmuGyartmanyInsert("SUBARU"));
                _commands.Add(_getJarmuGyartmanyInsert("SUZUKI"));
                _commands.Add(_getJarmuGyartmanyInsert("TOYOTA"));
                _commands.Add(_getJarmuGyartmanyInsert("VOLKSWAGEN"));
                _commands.Add(_getJarmuGyartmanyInsert("VOLVO"));
                this._DBPort.ExecuteCommandList(_commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.JARMU_GYARTMANY_TABLA_INICIALIZALAS);

                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> JARMU_GYARTMANY_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "JARMU_GYARTMANY_TABLA_INICIALIZALAS", "Hiba a JARMU_GYARTMANY tábla inicializálásakor");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// Builds an INSERT that leaves ID to the trigger. Null becomes an empty name, and each
        /// single quote is doubled so it stays inside the SQL literal: A'B becomes 'A''B'.
        /// </summary>
        private string _getJarmuGyartmanyInsert(string gyartmany)
        {
            return string.Format("INSERT INTO JARMU_GYARTMANY(NEV) VALUES ('{0}')", (gyartmany ?? string.Empty).Replace("'", "''"));
        }
        #endregion

        #region JARMU_TIPUS tábla létrehozás
        /// <summary>
        /// Creates the vehicle type table, linked to a make. With ON DELETE SET DEFAULT, deleting a
        /// make moves its types to make 0, so make row 0 must exist for such a delete to pass the
        /// foreign key check.
        /// </summary>
        public void JARMU_TIPUS_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "JARMU_TIPUS tábla létrehozása");
                _beginTransaction(true);

                List<string> _commands = new List<string>();

                _commands.Add("CREATE GENERATOR GEN_JARMU_TIPUS_ID");
                // Starting at 0, the first type the trigger numbers gets ID 1, leaving 0 for the
                // explicit empty type.
                _commands.Add("SET GENERATOR GEN_JARMU_TIPUS_ID TO 0");
                _commands.Add(@"CREATE TABLE JARMU_TIPUS (
                   ID                      INT32 NOT NULL,
                   JARMU_GYARTMANY_ID            INT32 DEFAULT 0 NOT NULL,                               
                   NEV                   STRING_32 NOT NULL                   
                   );");

                _commands.Add("ALTER TABLE JARMU_TIPUS ADD CONSTRAINT PK_JARMU_TIPUS PRIMARY KEY (ID)");
                _commands.Add("ALTER TABLE JARMU_TIPUS ADD CONSTRAINT FK_JARMU_TIPUS_1 FOREIGN KEY (JARMU_GYARTMANY_ID) REFERENCES JARMU_GYARTMANY (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                _commands.Add(@"CREATE TRIGGER JARMU_TIPUS_BI FOR JARMU_TIPUS
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_JARMU_TIPUS_ID,1);                      
                   END");

                _commands.Add("GRANT ALL ON JARMU_TIPUS TO BABILON WITH GRANT OPTION");

                this._DBPort.ExecuteCommandList(_commands.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.JARMU_TIPUS_TABLA_LETREHOZAS);
                
                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> JARMU_TIPUS_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "JARMU_TIPUS_TABLA_LETREHOZAS", "Hiba a JARMU_TIPUS tábla létrehozásakor");
                throw new DBException(e);
            }
        }
        #endregion

        #region JARMU_TIPUS tábla inicializálás
        /// <summary>
        /// Inserts type 0 with an empty name. JARMU_GYARTMANY_ID is omitted and takes its default
        /// 0, so JARMU_GYARTMANY_TABLA_INICIALIZALAS must have run first.
        /// </summary>
        public void JARMU_TIPUS_TABLA_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "JARMU_TIPUS tábla inicializálása");
                _beginTransaction(true);

                List<string> _commands = new List<string>();
                _commands.Add("INSERT INTO JARMU_TIPUS(ID, NEV) VALUES (0, '')");

                this._DBPort.ExecuteCommandList(_commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.JARMU_TIPUS_TABLA_INICIALIZALAS);
            
                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> JARMU_TIPUS_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "JARMU_TIPUS_TABLA_INICIALIZALAS", "Hiba a JARMU_TIPUS tábla inicializálásakor");
                throw new DBException(e);
            }
        }
        #endregion

        #region JARMU tábla létrehozás
        /// <summary>
        /// Creates the vehicle table with a change-version column. CSATOLO, JARMU_GYARTMANY and
        /// JARMU_TIPUS must exist. Their seeded rows must match the defaults 1, 0 and 0 that the
        /// SET DEFAULT foreign keys fall back to.
        /// </summary>
        public void JARMU_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "JARMU tábla létrehozása");
                _beginTransaction(true);

                List<string> _commands = new List<string>();

                _commands.Add("CREATE GENERATOR GEN_JARMU_ID");
                // Starts at 100, so the first generated vehicle ID is 101.
                _commands.Add("SET GENERATOR GEN_JARMU_ID TO 100");

                // A separate generator supplies VERZIO for both inserts and updates. Each change
                // in the table therefore gets a number above all earlier ones.
                _commands.Add("CREATE GENERATOR GEN_JARMU_VERZIO");
                _commands.Add("SET GENERATOR GEN_JARMU_VERZIO TO 0");
                _commands.Add(@"CREATE TABLE JARMU (
                   ID                      INT32 NOT NULL,                         
                   CSATOLO_ID              SMALLINT DEFAULT 1 NOT NULL, 
                   OSSZTOMEG               INT32 NOT NULL,
                   SAJAT_TOMEG             INT32 NOT NULL,
                   UZEMANYAG_NORMA         INT32 NOT NULL,
                   ROGZITETT_KILOMETERORA  INT32 NOT NULL,
                   ROGZITETT_KILOMETERORA_DT  DATETIME NOT NULL,
                   GYARTMANY_ID            INT32 DEFAULT 0 NOT NULL,
                   TIPUS_ID                INT32 DEFAULT 0 NOT NULL, 
                   RENDSZAM                STRING_32 NOT NULL,
                   MEGJEGYZES              STRING_250,                                 
                   CSATOLMANY              BLOB_32,
                   VERZIO                  UINT32 NOT NULL,               
                   DATUM_IDO               DATETIME NOT NULL,
                   D                       SMALLINT NOT NULL
                   );");

                _commands.Add("ALTER TABLE JARMU ADD CONSTRAINT PK_JARMU PRIMARY KEY (ID)");
                // Deleting a CSATOLO row moves its vehicles to CSATOLO 1; the make and type keys
                // below fall back to 0 in the same way.
                _commands.Add("ALTER TABLE JARMU ADD CONSTRAINT FK_JARMU_1 FOREIGN KEY (CSATOLO_ID) REFERENCES CSATOLO (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                _commands.Add("ALTER TABLE JARMU ADD CONSTRAINT FK_JARMU_2 FOREIGN KEY (GYARTMANY_ID) REFERENCES JARMU_GYARTMANY (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                _commands.Add("ALTER TABLE JARMU ADD CONSTRAINT FK_JARMU_3 FOREIGN KEY (TIPUS_ID) REFERENCES JARMU_TIPUS (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
     
                // Only the ID assignment sits under the IF; the VERZIO line runs on every insert.
                // Any VERZIO the insert supplies is replaced, and SP_I_JARMU relies on this to
                // satisfy NOT NULL.
                _commands.Add(@"CREATE TRIGGER JARMU_BI FOR JARMU
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_JARMU_ID,1);   
                   NEW.VERZIO = GEN_ID(GEN_JARMU_VERZIO,1);            
                   END");

                // When an update leaves VERZIO unchanged, a fresh value is drawn; an update that
                // sets a different VERZIO keeps that value. SP_U_JARMU never sets VERZIO, so each
                // of its updates bumps the version.
                _commands.Add(@"CREATE TRIGGER JARMU_BU FOR JARMU
                   ACTIVE BEFORE UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.VERZIO = NEW.VERZIO) THEN
                       NEW.VERZIO = GEN_ID(GEN_JARMU_VERZIO,1);  
                   END");

                _commands.Add("GRANT ALL ON JARMU TO BABILON WITH GRANT OPTION");

                this._DBPort.ExecuteCommandList(_commands.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.JARMU_TABLA_LETREHOZAS);
               
                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> JARMU_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "JARMU_TABLA_LETREHOZAS", "Hiba a JARMU tábla létrehozásakor");
                throw new DBException(e);
            }
        }
        #endregion

        #region Tárolt eljárások

        /// <summary>
        /// Creates SP_I_JARMU, which inserts one vehicle unless an active vehicle (D = 0) already
        /// has the same RENDSZAM, compared case-insensitively. It returns one row: ERROR 1 and ID 0
        /// on a duplicate, otherwise ERROR 0 and the new ID.
        /// </summary>
        public void SP_I_JARMU_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "SP_I_JARMU tárolt eljárás létrehozása");
                _beginTransaction(true);

                // The procedure draws ID with gen_id itself, so the insert trigger finds ID set
                // and skips its own draw. ROGZITETT_KILOMETERORA_DT is filled from PAR_DATUM_IDO,
                // the same value as DATUM_IDO, and D starts at 0.
                string query = string.Format(@"CREATE PROCEDURE SP_I_JARMU (
    PAR_CSATOLO_ID SMALLINT,
    PAR_RENDSZAM VARCHAR(32),
    PAR_MEGJEGYZES VARCHAR(250),
    PAR_OSSZTOMEG INTEGER,
    PAR_SAJAT_TOMEG INTEGER,
    PAR_UZEMANYAG_NORMA INTEGER,
    PAR_ROGZITETT_KILOMETERORA INTEGER,   
    PAR_GYARTMANY_ID INTEGER, 
    PAR_TIPUS_ID INTEGER, 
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
  insert into jarmu (id, csatolo_id, rendszam, megjegyzes, ossztomeg, sajat_tomeg, uzemanyag_norma, rogzitett_kilometerora, rogzitett_kilometerora_dt, gyartmany_id, tipus_id, csatolmany, datum_ido, d)
  values (:id, :PAR_CSATOLO_ID, :PAR_RENDSZAM, :PAR_MEGJEGYZES, :PAR_OSSZTOMEG, :PAR_SAJAT_TOMEG, :PAR_UZEMANYAG_NORMA, :PAR_ROGZITETT_KILOMETERORA, :PAR_DATUM_IDO, :PAR_GYARTMANY_ID, :PAR_TIPUS_ID, :PAR_CSATOLMANY,
   :PAR_DATUM_IDO, 0);
  suspend;
END");
                // The CREATE runs before the GRANT, which names the procedure and would fail
                // without it.
                this._DBPort.ExecuteCommand(query, false, 10);

                string query2 = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_I_JARMU TO BABILON");
                _DBPort.ExecuteCommand(query2, false, 10);
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_JARMU_LETREHOZAS);
                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_JARMU létrehozás sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "SP_I_JARMU_LETREHOZAS", "Hiba az SP_I_JARMU tárolt eljárás létrehozásakor");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// Creates SP_U_JARMU, which overwrites the editable columns of vehicle PAR_ID. The plate
        /// check skips the row itself, so keeping its own plate is no conflict. Another active
        /// vehicle with the plate in any letter case gives ERROR 1 and no update. An unknown PAR_ID
        /// updates nothing and still returns ERROR 0. DATUM_IDO, D and ID stay unchanged.
        /// </summary>
        public void SP_U_JARMU_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "SP_U_JARMU tárolt eljárás létrehozása");
                _beginTransaction(true);

                string query = string.Format(@"CREATE PROCEDURE SP_U_JARMU (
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
        t1.csatolmany = :par_csatolmany where t1.id = :par_id;
        suspend;
    END");

                // query2 is built first but executed after the CREATE, since the grant needs the
                // procedure to exist.
                string query2 = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_U_JARMU TO BABILON");
                this._DBPort.ExecuteCommand(query, false, 10);
                _DBPort.ExecuteCommand(query2, false, 10);
                // As in the other steps, registration comes after both commands, so a failed
                // CREATE or GRANT never records this step.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_JARMU_LETREHOZAS);
                _commit();
                this.DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_JARMU létrehozás sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "SP_U_JARMU_LETREHOZAS", "Hiba az SP_U_JARMU tárolt eljárás létrehozásakor");
                throw new DBException(e);
            }
        }

        #endregion
    }
}
