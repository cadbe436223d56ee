/*
 * Applies a series of database schema upgrade steps as public methods of the DM partial class: it
 * creates meteorological summary tables and a settings-change table, and adds columns to existing
 * tables. Every method follows one shape: open a transaction, build a list of SQL statements, run
 * them through _DBPort.ExecuteCommandList, record the step's AdatbazisAzonosito value with
 * AdatbazisVerzioRegisztacio, commit, and log success. Two steps first read the database, either
 * the system catalog or the eszkoz table, to decide which per-device tables to alter. On any
 * exception a step rolls back, logs with the step name, and throws a DBException, so the version
 * record and the schema change succeed or fail together.
 */
using TalsaTix.Database;
using TalsaTix.Log;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;



namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Creates the METEOROLOGIA_HAVI table together with its ID and version generators, primary
        /// key, unique pair, three indexes, insert and update triggers, and grant, as one versioned
        /// step.
        /// </summary>
        public void METEOROLOGIA_HAVI_TABLA_LETREHOZAS()
        {
            // The step name is used three times: as the debug message, in the success log text,
            // and as the context passed to LogException.
            string msc = "METEOROLOGIA_HAVI_TABLA_LETREHOZAS";
            try
            {
                LogDebug(msc);
                // Everything up to _commit runs in this transaction, so a failure anywhere,
                // including in the version registration, is undone by _rollback in the catch
                // block.
                _beginTransaction(true);

                List<string> parancsLista = new List<string>();

                // The ID generator is set to 100, and GEN_ID(...,1) adds one before returning, so
                // the first row inserted without an ID gets 101.
                parancsLista.Add(@"CREATE GENERATOR GEN_METEOROLOGIA_HAVI_ID");
                parancsLista.Add(@"SET GENERATOR GEN_METEOROLOGIA_HAVI_ID TO 100");

                // This is a separate counter for the VERZIO column. Starting from 0, the first
                // inserted row gets version 1, the next write anywhere in the table gets 2, and so
                // on.
                parancsLista.Add(@"CREATE GENERATOR GEN_METEOROLOGIA_HAVI_VERZIO");
                parancsLista.Add(@"SET GENERATOR GEN_METEOROLOGIA_HAVI_VERZIO TO 0");

                // The measurement columns are nullable D_FLOAT, so a period can be stored with
                // some readings absent. The period bounds, state, state timestamp, version and
                // record timestamp are all required.
                parancsLista.Add(@"CREATE TABLE METEOROLOGIA_HAVI (
                   ID                              INT32 NOT NULL,                         
                   ESZKOZ_ID                       UINT32 NOT NULL,
                   HOMERSEKLET_ATLAG               D_FLOAT,
                   HOMERSEKLET_MAXIMUM             D_FLOAT,
                   HOMERSEKLET_MINIMUM             D_FLOAT,
                   CSAPADEK_SUM                    D_FLOAT,
                   SZELIRANY_ATLAG                 D_FLOAT,
                   SZELLOKES_MAXIMUM               D_FLOAT,                  
                   SZELSEBESSEG_ATLAG              D_FLOAT,                   
                   PARATARTALOM_ATLAG              D_FLOAT,
                   BESUGARZAS_ATLAG                D_FLOAT,
                   TALAJHOMERSEKLET_ATLAG          D_FLOAT,
                   TALAJHOMERSEKLET_MAXIMUM        D_FLOAT,
                   TALAJHOMERSEKLET_MINIMUM        D_FLOAT,
                   TALAJNEDVESSEG_1_ATLAG          D_FLOAT,
                   TALAJNEDVESSEG_1_MAXIMUM        D_FLOAT,
                   TALAJNEDVESSEG_1_MINIMUM        D_FLOAT,
                   TALAJNEDVESSEG_2_ATLAG          D_FLOAT,
                   TALAJNEDVESSEG_2_MAXIMUM        D_FLOAT,
                   TALAJNEDVESSEG_2_MINIMUM        D_FLOAT,
                   TALAJNEDVESSEG_3_ATLAG          D_FLOAT,
                   TALAJNEDVESSEG_3_MAXIMUM        D_FLOAT,
                   TALAJNEDVESSEG_3_MINIMUM        D_FLOAT,
                   KEZDO_DATUM_IDO                 DATETIME NOT NULL,    
                   VEG_DATUM_IDO                   DATETIME NOT NULL,  
                   ALLAPOT                         BYTE NOT NULL,
                   ALLAPOT_DATUM_IDO               DATETIME NOT NULL,
                   VERZIO                          UINT32 NOT NULL,
                   DATUM_IDO                       DATETIME NOT NULL                                           
                );");
                // Primary key on ID. The insert trigger fills ID only when it is null, so an
                // explicit ID that already exists is rejected here.
                parancsLista.Add(@"ALTER TABLE METEOROLOGIA_HAVI ADD CONSTRAINT PK_METEOROLOGIA_HAVI PRIMARY KEY (ID)");

                // Allows at most one row per device and period start: a second insert with the
                // same ESZKOZ_ID and KEZDO_DATUM_IDO violates this constraint.
                parancsLista.Add(@"ALTER TABLE METEOROLOGIA_HAVI ADD CONSTRAINT U_METEOROLOGIA_HAVI UNIQUE (ESZKOZ_ID, KEZDO_DATUM_IDO)");
                // The index on VERZIO supports lookups and range scans by version number.
                parancsLista.Add(@"CREATE INDEX METEOROLOGIA_HAVI_IDX1 ON METEOROLOGIA_HAVI (VERZIO);");
                // The (ESZKOZ_ID, ALLAPOT) index serves filtering a device's rows by state.
                parancsLista.Add(@"CREATE INDEX METEOROLOGIA_HAVI_IDX2 ON METEOROLOGIA_HAVI (ESZKOZ_ID, ALLAPOT);");
                // The descending index on the period start serves newest-first ordering and
                // searches for the latest period.
                parancsLista.Add(@"CREATE DESCENDING INDEX METEOROLOGIA_HAVI_IDX3 ON METEOROLOGIA_HAVI (KEZDO_DATUM_IDO);");

                // Insert trigger: it keeps a caller-supplied ID but always overwrites VERZIO with
                // the next counter value, so any version given in an INSERT is replaced.
                parancsLista.Add(@"CREATE TRIGGER METEOROLOGIA_HAVI_BI FOR METEOROLOGIA_HAVI
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                        IF (NEW.ID IS NULL) THEN
                            NEW.ID = GEN_ID(GEN_METEOROLOGIA_HAVI_ID,1);          
                        new.verzio = gen_id(GEN_METEOROLOGIA_HAVI_VERZIO,1);           
                   END");
                // Update trigger: if the statement leaves VERZIO unchanged, the row gets a fresh
                // version. For example, a row at version 5 updated without touching VERZIO becomes
                // version 6 if no other write happened in between. If the statement sets VERZIO to
                // a different value, that value is kept.
                parancsLista.Add(@"CREATE TRIGGER METEOROLOGIA_HAVI_BU FOR METEOROLOGIA_HAVI
                    ACTIVE BEFORE UPDATE POSITION 0
                    AS
                    begin
                        if (old.verzio = new.verzio) then
                            new.verzio = gen_id(GEN_METEOROLOGIA_HAVI_VERZIO,1);
                    END");

                // Grants every privilege on the new table, including the right to grant further,
                // to the user named here.
                parancsLista.Add(@"GRANT ALL ON METEOROLOGIA_HAVI TO BABILON WITH GRANT OPTION");

                // Statements run in list order. The generators must exist before the triggers that
                // call GEN_ID on them are created, and the table must exist before its
                // constraints, indexes and triggers.
                _DBPort.ExecuteCommandList(parancsLista.GetEnumerator());

                // Registering inside the open transaction ties the recorded version to the schema
                // change; the record is stored only when _commit succeeds.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_HAVI_TABLA_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", msc));
            }
            catch (System.Exception ex)
            {
                // The rollback undoes both the statements already executed and this step's version
                // registration.
                _rollback();
                LogException(ex, msc, "");
                // The caught exception is wrapped in a DBException and thrown on, so the code that
                // runs this step sees the failure after the rollback and logging.
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds two required byte columns, MA and HOLNAPTOL, to MOZGAS_JOGCIM as one versioned
        /// step.
        /// </summary>
        public void MOZGAS_JOGCIM_TABLA_MA_OSZLOP_HOLNAPTOL_OSZLOP_LETREHOZAS()
        {
            string msc = "MOZGAS_JOGCIM_TABLA_MA_OSZLOP_HOLNAPTOL_OSZLOP_LETREHOZAS";
            try
            {
                LogDebug(msc);
                _beginTransaction(true);

                List<string> parancsLista = new List<string>();

                // DEFAULT 1 supplies the value for rows that do not set the column, which lets the
                // column be NOT NULL on a table that may already contain rows.
                parancsLista.Add(@"ALTER TABLE MOZGAS_JOGCIM ADD MA BYTE DEFAULT 1 NOT NULL");
                parancsLista.Add(@"ALTER TABLE MOZGAS_JOGCIM ADD HOLNAPTOL BYTE DEFAULT 1 NOT NULL");

                // Both ALTERs go through in one call inside the same transaction. If the second
                // one fails, the rollback in the catch block also covers the first.
                _DBPort.ExecuteCommandList(parancsLista.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MOZGAS_JOGCIM_TABLA_MA_OSZLOP_HOLNAPTOL_OSZLOP_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", msc));
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, msc, "");
                throw new DBException(ex);
            }
        }



        /// <summary>
        /// Adds a nullable KAMERA_KEP byte column to TRANZAKCIO_ESEMENY. Because there is no
        /// default, existing rows read it as NULL.
        /// </summary>
        public void TRANZAKCIO_ESEMENY_KAMERA_KEP_OSZLOP_LETREHOZAS()
        {
            string msc = "TRANZAKCIO_ESEMENY_KAMERA_KEP_OSZLOP_LETREHOZAS";
            try
            {
                LogDebug(msc);
                _beginTransaction(true);

                List<string> parancsLista = new List<string>();

                parancsLista.Add(@"ALTER TABLE TRANZAKCIO_ESEMENY ADD KAMERA_KEP BYTE");

                _DBPort.ExecuteCommandList(parancsLista.GetEnumerator());

                // Each step registers its own AdatbazisAzonosito member, and that value is what
                // distinguishes one step's record from another's.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.TRANZAKCIO_ESEMENY_KAMERA_KEP_OSZLOP_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", msc));
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, msc, "");
                throw new DBException(ex);
            }
        }


        /// <summary>
        /// Creates METEOROLOGIA_10_PERC with the same columns, generators, constraints, indexes,
        /// triggers and grant as METEOROLOGIA_HAVI; only the object names differ.
        /// </summary>
        public void METEOROLOGIA_10_PERC_TABLA_LETREHOZAS()
        {
            string msc = "METEOROLOGIA_10_PERC_TABLA_LETREHOZAS";
            try
            {
                LogDebug(msc);
                _beginTransaction(true);

                List<string> parancsLista = new List<string>();

                // The generator names include the table name, so this step does not share counters
                // with METEOROLOGIA_HAVI. The first generated ID here is also 101.
                parancsLista.Add(@"CREATE GENERATOR GEN_METEOROLOGIA_10_PERC_ID");
                parancsLista.Add(@"SET GENERATOR GEN_METEOROLOGIA_10_PERC_ID TO 100");

                parancsLista.Add(@"CREATE GENERATOR GEN_METEOROLOGIA_10_PERC_VERZIO");
                parancsLista.Add(@"SET GENERATOR GEN_METEOROLOGIA_10_PERC_VERZIO TO 0");

                // The column list matches the monthly table column for column, so code that reads
                // one layout can read the other.
                parancsLista.Add(@"CREATE TABLE METEOROLOGIA_10_PERC (
                   ID                              INT32 NOT NULL,                         
                   ESZKOZ_ID                       UINT32 NOT NULL,
                   HOMERSEKLET_ATLAG               D_FLOAT,
                   HOMERSEKLET_MAXIMUM             D_FLOAT,
                   HOMERSEKLET_MINIMUM             D_FLOAT,
                   CSAPADEK_SUM                    D_FLOAT,
                   SZELIRANY_ATLAG                 D_FLOAT,
                   SZELLOKES_MAXIMUM               D_FLOAT,                  
                   SZELSEBESSEG_ATLAG              D_FLOAT,                   
                   PARATARTALOM_ATLAG              D_FLOAT,
                   BESUGARZAS_ATLAG                D_FLOAT,
                   TALAJHOMERSEKLET_ATLAG          D_FLOAT,
                   TALAJHOMERSEKLET_MAXIMUM        D_FLOAT,
                   TALAJHOMERSEKLET_MINIMUM        D_FLOAT,
                   TALAJNEDVESSEG_1_ATLAG          D_FLOAT,
                   TALAJNEDVESSEG_1_MAXIMUM        D_FLOAT,
                   TALAJNEDVESSEG_1_MINIMUM        D_FLOAT,
                   TALAJNEDVESSEG_2_ATLAG          D_FLOAT,
                   TALAJNEDVESSEG_2_MAXIMUM        D_FLOAT,
                   TALAJNEDVESSEG_2_MINIMUM        D_FLOAT,
                   TALAJNEDVESSEG_3_ATLAG          D_FLOAT,
                   TALAJNEDVESSEG_3_MAXIMUM        D_FLOAT,
                   TALAJNEDVESSEG_3_MINIMUM        D_FLOAT,
                   KEZDO_DATUM_IDO                 DATETIME NOT NULL,    
                   VEG_DATUM_IDO                   DATETIME NOT NULL,  
                   ALLAPOT                         BYTE NOT NULL,
                   ALLAPOT_DATUM_IDO               DATETIME NOT NULL,
                   VERZIO                          UINT32 NOT NULL,
                   DATUM_IDO                       DATETIME NOT NULL                                           
                );");
                parancsLista.Add(@"ALTER TABLE METEOROLOGIA_10_PERC ADD CONSTRAINT PK_METEOROLOGIA_10_PERC PRIMARY KEY (ID)");

                // Same uniqueness rule as the monthly table: one row per device per period start.
                parancsLista.Add(@"ALTER TABLE METEOROLOGIA_10_PERC ADD CONSTRAINT U_METEOROLOGIA_10_PERC UNIQUE (ESZKOZ_ID, KEZDO_DATUM_IDO)");
                parancsLista.Add(@"CREATE INDEX METEOROLOGIA_10_PERC_IDX1 ON METEOROLOGIA_10_PERC (VERZIO);");
                parancsLista.Add(@"CREATE INDEX METEOROLOGIA_10_PERC_IDX2 ON METEOROLOGIA_10_PERC (ESZKOZ_ID, ALLAPOT);");
                parancsLista.Add(@"CREATE DESCENDING INDEX METEOROLOGIA_10_PERC_IDX3 ON METEOROLOGIA_10_PERC (KEZDO_DATUM_IDO);");

                // Same trigger pair as the monthly table, but reading this table's own ID and
                // version generators.
                parancsLista.Add(@"CREATE TRIGGER METEOROLOGIA_10_PERC_BI FOR METEOROLOGIA_10_PERC
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                        IF (NEW.ID IS NULL) THEN
                            NEW.ID = GEN_ID(GEN_METEOROLOGIA_10_PERC_ID,1);          
                        new.verzio = gen_id(GEN_METEOROLOGIA_10_PERC_VERZIO,1);           
                   END");
                parancsLista.Add(@"CREATE TRIGGER METEOROLOGIA_10_PERC_BU FOR METEOROLOGIA_10_PERC
                    ACTIVE BEFORE UPDATE POSITION 0
                    AS
                    begin
                        if (old.verzio = new.verzio) then
                            new.verzio = gen_id(GEN_METEOROLOGIA_10_PERC_VERZIO,1);
                    END");

                parancsLista.Add(@"GRANT ALL ON METEOROLOGIA_10_PERC TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(parancsLista.GetEnumerator());

                // This step is registered under its own identifier, separate from the monthly
                // table's step, although the two bodies are alike.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_10_PERC_TABLA_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", msc));
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, msc, "");
                throw new DBException(ex);
            }
        }


        /// <summary>
        /// Adds an optional UINT32 column, HIBAPC, to METEOROLOGIA_10_PERC; existing rows get NULL.
        /// This step logs through _DatabaseLogger and DatabaseLogger instead of LogDebug and
        /// _logInformation, and passes its name and a message text to LogException.
        /// </summary>
        public void METEOROLOGIA_10_PERC_TABLA_HIBA_PC_OSZLOP_LETREHOZAS()
        {
            try
            {
                // This must run after METEOROLOGIA_10_PERC_TABLA_LETREHOZAS, because the ALTER
                // needs the table to exist.
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "METEOROLOGIA_10_PERC tábla módosítás");

                _beginTransaction(true);

                List<string> Parancsok = new List<string>();
                Parancsok.Add(string.Format("ALTER TABLE METEOROLOGIA_10_PERC ADD HIBAPC UINT32"));

                _DBPort.ExecuteCommandList(Parancsok.GetEnumerator());

                // Adatbázis verzió regisztrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_10_PERC_TABLA_HIBA_PC_OSZLOP_LETREHOZAS);

                _commit();
                // Logged only after _commit returns, so this message means the column and its
                // version record are both stored.
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> METEOROLOGIA_10_PERC_TABLA_HIBA_PC_OSZLOP_LETREHOZAS sikeres");
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, "METEOROLOGIA_10_PERC_TABLA_HIBA_PC_OSZLOP_LETREHOZAS", "Hiba az METEOROLOGIA_10_PERC_TABLA_HIBA_PC_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }



        /// <summary>
        /// The first of four steps that add the same nullable D_FLOAT column, LEVELNEDVESSEG_SUM;
        /// this one targets METEOROLOGIA_10_PERC, and the others target ORAI, NAPI and HAVI.
        /// </summary>
        public void METEOROLOGIA_10_PERC_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "METEOROLOGIA_10_PERC tábla módosítás");

                _beginTransaction(true);

                List<string> Parancsok = new List<string>();
                Parancsok.Add(string.Format("ALTER TABLE METEOROLOGIA_10_PERC ADD LEVELNEDVESSEG_SUM D_FLOAT"));

                _DBPort.ExecuteCommandList(Parancsok.GetEnumerator());

                // Adatbázis verzió regisztrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_10_PERC_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS);

                // Each of the four steps commits on its own, so if a later one fails, this one's
                // column and version record stay in place.
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> METEOROLOGIA_10_PERC_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS sikeres");
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, "METEOROLOGIA_10_PERC_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS", "Hiba az METEOROLOGIA_10_PERC_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }


        /// <summary>
        /// Adds the same LEVELNEDVESSEG_SUM column to METEOROLOGIA_ORAI, registered under its own
        /// identifier.
        /// </summary>
        public void METEOROLOGIA_ORAI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "METEOROLOGIA_ORAI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS tábla módosítás");

                _beginTransaction(true);

                List<string> Parancsok = new List<string>();
                Parancsok.Add(string.Format("ALTER TABLE METEOROLOGIA_ORAI ADD LEVELNEDVESSEG_SUM D_FLOAT"));

                _DBPort.ExecuteCommandList(Parancsok.GetEnumerator());

                // Adatbázis verzió regisztrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_ORAI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> METEOROLOGIA_ORAI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS sikeres");
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, "METEOROLOGIA_ORAI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS", "Hiba az METEOROLOGIA_ORAI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }


        /// <summary>
        /// Adds the same LEVELNEDVESSEG_SUM column to METEOROLOGIA_NAPI, with its own transaction
        /// and version record.
        /// </summary>
        public void METEOROLOGIA_NAPI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "METEOROLOGIA_NAPI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS tábla módosítás");

                _beginTransaction(true);

                List<string> Parancsok = new List<string>();
                Parancsok.Add(string.Format("ALTER TABLE METEOROLOGIA_NAPI ADD LEVELNEDVESSEG_SUM D_FLOAT"));

                _DBPort.ExecuteCommandList(Parancsok.GetEnumerator());

                // Adatbázis verzió regisztrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_NAPI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> METEOROLOGIA_NAPI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS sikeres");
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, "METEOROLOGIA_NAPI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS", "Hiba az METEOROLOGIA_NAPI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }


        /// <summary>
        /// Adds LEVELNEDVESSEG_SUM to METEOROLOGIA_HAVI, the table created by
        /// METEOROLOGIA_HAVI_TABLA_LETREHOZAS, so that step has to be applied before this one.
        /// </summary>
        public void METEOROLOGIA_HAVI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "METEOROLOGIA_HAVI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS tábla módosítás");

                _beginTransaction(true);

                List<string> Parancsok = new List<string>();
                Parancsok.Add(string.Format("ALTER TABLE METEOROLOGIA_HAVI ADD LEVELNEDVESSEG_SUM D_FLOAT"));

                _DBPort.ExecuteCommandList(Parancsok.GetEnumerator());

                // Adatbázis verzió regisztrálása
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_HAVI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> METEOROLOGIA_HAVI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS sikeres");
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, "METEOROLOGIA_HAVI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS", "Hiba az METEOROLOGIA_HAVI_TABLA_LEVELNEDVESSEG_SUM_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }



        /// <summary>
        /// Creates BEALLITAS_VALTOZAS, which stores per-device entries holding an event time, a
        /// BEALLITAS_VERZIO number and a text payload in the STRING_1000 domain. It uses the same
        /// generator and trigger scheme as the meteorological tables.
        /// </summary>
        public void BEALLITAS_VALTOZAS_TABLA_LETREHOZAS()
        {
            string msc = "BEALLITAS_VALTOZAS_TABLA_LETREHOZAS";
            try
            {
                LogDebug(msc);
                _beginTransaction(true);

                List<string> parancsLista = new List<string>();

                parancsLista.Add(@"CREATE GENERATOR GEN_BEALLITAS_VALTOZAS_ID");
                parancsLista.Add(@"SET GENERATOR GEN_BEALLITAS_VALTOZAS_ID TO 100");

                parancsLista.Add(@"CREATE GENERATOR GEN_BEALLITAS_VALTOZAS_VERZIO");
                parancsLista.Add(@"SET GENERATOR GEN_BEALLITAS_VALTOZAS_VERZIO TO 0");

                // Unlike the meteorological tables, this table has no unique constraint, so one
                // device may have several rows with the same event time.
                parancsLista.Add(@"CREATE TABLE BEALLITAS_VALTOZAS (
                   ID                              INT32 NOT NULL,                         
                   ESZKOZ_ID                       UINT32 NOT NULL,
                   ESEMENY_DATUM_IDO               DATETIME NOT NULL,
                   BEALLITAS_VERZIO                INT32 NOT NULL,
                   ADAT_STRING                     STRING_1000,                   
                   VERZIO                          UINT32 NOT NULL,
                   DATUM_IDO                       DATETIME NOT NULL                                           
                );");
                parancsLista.Add(@"ALTER TABLE BEALLITAS_VALTOZAS ADD CONSTRAINT PK_BEALLITAS_VALTOZAS PRIMARY KEY (ID)");
                // Rows are tied to ESZKOZ: deleting a device deletes its rows here, changing a
                // device's ID updates them, and inserting an ESZKOZ_ID with no matching device
                // fails.
                parancsLista.Add(@"ALTER TABLE BEALLITAS_VALTOZAS ADD CONSTRAINT FK_BEALLITAS_VALTOZAS_1 FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE CASCADE ON UPDATE CASCADE;");

                parancsLista.Add(@"CREATE INDEX BEALLITAS_VALTOZAS_IDX1 ON BEALLITAS_VALTOZAS (VERZIO);");
                // The index leads with the event time, so it serves time-range queries, optionally
                // narrowed by device.
                parancsLista.Add(@"CREATE INDEX BEALLITAS_VALTOZAS_IDX2 ON BEALLITAS_VALTOZAS (ESEMENY_DATUM_IDO, ESZKOZ_ID);");

                // Same ID and version trigger pair as the other created tables, using this table's
                // generators.
                parancsLista.Add(@"CREATE TRIGGER BEALLITAS_VALTOZAS_BI FOR BEALLITAS_VALTOZAS
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                        IF (NEW.ID IS NULL) THEN
                            NEW.ID = GEN_ID(GEN_BEALLITAS_VALTOZAS_ID,1);          
                        new.verzio = gen_id(GEN_BEALLITAS_VALTOZAS_VERZIO,1);           
                   END");
                parancsLista.Add(@"CREATE TRIGGER BEALLITAS_VALTOZAS_BU FOR BEALLITAS_VALTOZAS
                    ACTIVE BEFORE UPDATE POSITION 0
                    AS
                    begin
                        if (old.verzio = new.verzio) then
                            new.verzio = gen_id(GEN_BEALLITAS_VALTOZAS_VERZIO,1);
                    END");

                parancsLista.Add(@"GRANT ALL ON BEALLITAS_VALTOZAS TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(parancsLista.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.BEALLITAS_VALTOZAS_TABLA_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", msc));
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, msc, "");
                throw new DBException(ex);
            }
        }


        /// <summary>
        /// Adds FELDOLGOZVA and FELDOLGOZAS_DATUM_IDO to every existing table whose name begins
        /// with ESZKOZ_NAPLO_FILE_. The tables are found at run time from the system catalog rather
        /// than from a fixed list.
        /// </summary>
        public void ESZKOZ_NAPLO_FILE_TABLA_FELDOLGOZVA_FELDOLGOZAS_DATUM_IDO_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "ESZKOZ_NAPLO_FILE_TABLA_FELDOLGOZVA_FELDOLGOZAS_DATUM_IDO_OSZLOP_LETREHOZAS tábla módosítás");

                _beginTransaction(true);

                List<string> Parancsok = new List<string>();

                // The rdb$view_blr test excludes views, and the system-flag test keeps only user
                // tables.
                string sqlParancs = @"select rdb$relation_name from rdb$relations where rdb$view_blr is null and (rdb$system_flag is null or rdb$system_flag = 0);";
                DataTable tabla = _DBPort.ReadDataTable(sqlParancs);

                // Example: with user tables ESZKOZ_NAPLO_FILE_3, ESZKOZ_NAPLO_FILE_8 and ESZKOZ,
                // the loop adds four statements, two for each matching table, and skips ESZKOZ.
                foreach (DataRow row in tabla.Rows)
                {
                    // The name is lowered before the prefix test, so the match does not depend on
                    // the letter case stored in the catalog.
                    if (row[0].ToString().ToLower().StartsWith("eszkoz_naplo_file_"))
                    {
                        // Both columns are added as nullable, so existing rows in each matching
                        // table start with NULL in them.
                        Parancsok.Add(string.Format("ALTER TABLE {0} ADD FELDOLGOZVA BYTE", row[0]));
                        Parancsok.Add(string.Format("ALTER TABLE {0} ADD FELDOLGOZAS_DATUM_IDO DATETIME", row[0]));
                    }
                }

                // When no table matches, an empty list is passed on; nothing in this method skips
                // the version registration in that case.
                _DBPort.ExecuteCommandList(Parancsok.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_NAPLO_FILE_TABLA_FELDOLGOZVA_FELDOLGOZAS_DATUM_IDO_OSZLOP_LETREHOZAS);

                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_NAPLO_FILE_TABLA_FELDOLGOZVA_FELDOLGOZAS_DATUM_IDO_OSZLOP_LETREHOZAS sikeres");
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, "ESZKOZ_NAPLO_FILE_TABLA_FELDOLGOZVA_FELDOLGOZAS_DATUM_IDO_OSZLOP_LETREHOZAS", "Hiba az ESZKOZ_NAPLO_FILE_TABLA_FELDOLGOZVA_FELDOLGOZAS_DATUM_IDO_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }


        /// <summary>
        /// For every device of the four listed meteorological types, adds three columns to that
        /// device's ESZKOZ_NAPLO_MERES_&lt;id&gt; table. The column names and types come from the
        /// DBEszkozNaploAdat descriptors.
        /// </summary>
        public void METEOROLOGIA_ESZKOZOK_MERES_TABLA_AIRTC2_RH2_FROST_OSZLOPOK_LETREHOZAS()
        {
            string msc = "METEOROLOGIA_ESZKOZOK_MERES_TABLA_AIRTC2_RH2_FROST_OSZLOPOK_LETREHOZAS";
            try
            {
                LogDebug(msc);
                _beginTransaction(true);

                List<string> parancsLista = new List<string>();

                // The four type values are enum members cast to int, so the generated query
                // contains only numbers inside the IN list.
                string parancs = string.Format("SELECT t1.id FROM eszkoz t1 WHERE t1.eszkoz_tipus_id IN ({0}, {1}, {2}, {3})", 
                    (int)DBEszkozTipus.EszkozTipusEnum.METEOROLOGIAI_AZ_M_CR1000_EURO,
                    (int)DBEszkozTipus.EszkozTipusEnum.METEOROLOGIAI_AZ_M_CR1000_SRBIJA,
                    (int)DBEszkozTipus.EszkozTipusEnum.METEOROLOGIAI_AZ_M_CR1000_ROMANIA,
                    (int)DBEszkozTipus.EszkozTipusEnum.METEOROLOGIAI_AZ_M_CR1000_AUSTRIA);
                
                // Returns one row per matching device. If no device matches, the command list
                // stays empty.
                DataTable eszkozIDk = DBPort.ReadDataTable(parancs);

                foreach (DataRow row in eszkozIDk.Rows)
                {
                    // int.Parse throws on a non-numeric ID, which sends the step down the rollback
                    // path.
                    int eszkozID = int.Parse(row["ID"].ToString());

                    // Example: a device with ID 42 produces three statements of the form ALTER
                    // TABLE ESZKOZ_NAPLO_MERES_42 ADD <OszlopNev> <OszlopTipus.Nev>, one each for
                    // the AIRTC2, RH2 and FROST descriptors.
                    parancsLista.Add(@"ALTER TABLE ESZKOZ_NAPLO_MERES_" + eszkozID + 
                        " ADD " + TalsaTix.DatabaseManager.Entities.DBEszkozNaploAdat.M_CR1000_AIRTC2.OszlopNev + " " + TalsaTix.DatabaseManager.Entities.DBEszkozNaploAdat.M_CR1000_AIRTC2.OszlopTipus.Nev);

                    parancsLista.Add(@"ALTER TABLE ESZKOZ_NAPLO_MERES_" + eszkozID +
                        " ADD " + TalsaTix.DatabaseManager.Entities.DBEszkozNaploAdat.M_CR1000_RH2.OszlopNev + " " + TalsaTix.DatabaseManager.Entities.DBEszkozNaploAdat.M_CR1000_RH2.OszlopTipus.Nev);

                    parancsLista.Add(@"ALTER TABLE ESZKOZ_NAPLO_MERES_" + eszkozID +
                        " ADD " + TalsaTix.DatabaseManager.Entities.DBEszkozNaploAdat.M_CR1000_FROST.OszlopNev + " " + TalsaTix.DatabaseManager.Entities.DBEszkozNaploAdat.M_CR1000_FROST.OszlopTipus.Nev);
                }

                // If any ALTER raises an exception, for instance because a device's measurement
                // table is missing, the whole step is rolled back, including columns already added
                // for other devices.
                _DBPort.ExecuteCommandList(parancsLista.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_ESZKOZOK_MERES_TABLA_AIRTC2_RH2_FROST_OSZLOPOK_LETREHOZAS);

                _commit();

                _logInformation(string.Format("AdatbázisVerzió >> {0} sikeres", msc));
            }
            catch (System.Exception ex)
            {
                _rollback();
                LogException(ex, msc, "");
                throw new DBException(ex);
            }
        }


    }
}
