/*
 * Applies a series of schema changes to a Firebird database, one per public method: a stored
 * procedure, a view, triggers, a unique constraint, a domain, new columns, new tables and calendar
 * seed rows. Every method follows the same sequence: log the step, open a transaction, send its
 * SQL through _DBPort, record its AdatbazisAzonosito value with AdatbazisVerzioRegisztacio, commit
 * and log success. On any exception it rolls back, logs and rethrows a DBException. Some steps
 * depend on others: D_FLOAT must exist before either METEOROLOGIA table, and KALENDAR must exist
 * before it is seeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Data Manager
    /// </summary>
    public partial class DM : IDataProvider, ILog2
    {
        #region KARTYA_2 -- TÁBLA MÓDOSÍTÁS

        /// <summary>
        /// Adatbázis felépítésének módosítása.
        /// </summary>
        public void SP_U_JOG_ESZKOZ_KARTYA_VCS_LETREHOZAS()
        {
            // This text labels the debug, success and exception log entries of this step, so all
            // three can be matched up in the log; the other methods use their own name in the same
            // way.
            string _szamitogep = "SP_U_JOG_ESZKOZ_KARTYA_VCS_LETREHOZAS";

            try
            {
                LogDebug(_szamitogep);

                // All commands and the version registration run between this call and _commit, so
                // AdatbazisVerzioRegisztacio is reached only when every command returned without
                // throwing, and a failed step is never recorded as applied.
                _beginTransaction(true);

                List<string> _parancs_lista = new List<string>();

                // The procedure runs three nested loops: over each rule in jog_eszkoz_cs_vendeg_cs
                // for the guest group, over each eszkoz in that rule's device group, and over each
                // kartya of the guest. For each device and card pair it sets jog on the existing
                // jog_eszkoz_kartya row. Example: one rule with jog 1, a group holding devices 10
                // and 11, and a guest with cards 7 and 8 gives four UPDATEs, pairs (10,7), (10,8),
                // (11,7) and (11,8). A pair with no row is left as is, because UPDATE matches
                // nothing.
                _parancs_lista.Add("CREATE PROCEDURE SP_U_JOG_ESZKOZ_KARTYA_VCS(\r\n" +
                                    "    PAR_VENDEG_ID INTEGER,\r\n" +
                                    "    PAR_VENDEG_CSOPORT_ID INTEGER)\r\n" +
                                    "AS\r\n" +
                                    "DECLARE VARIABLE VAR_JOG SMALLINT;\r\n" +
                                    "DECLARE VARIABLE VAR_ESZKOZ_ID INTEGER;\r\n" +
                                    "DECLARE VARIABLE VAR_ESZKOZ_CSOPORT_ID INTEGER;\r\n" +
                                    "DECLARE VARIABLE VAR_KARTYA_ID INTEGER;\r\n" +
                                    "BEGIN\r\n" +
                                    "   FOR SELECT t1.jog, t1.eszkoz_csoport_id FROM jog_eszkoz_cs_vendeg_cs t1\r\n" +
                                    "   WHERE t1.vendeg_csoport_id = :PAR_VENDEG_CSOPORT_ID INTO :VAR_JOG, :VAR_ESZKOZ_CSOPORT_ID DO\r\n" +
                                    "   BEGIN\r\n" +
                                    "          FOR SELECT t2.id FROM eszkoz t2 WHERE t2.eszkoz_csoport_id = :VAR_ESZKOZ_CSOPORT_ID INTO :VAR_ESZKOZ_ID DO\r\n" +
                                    "          BEGIN\r\n" +
                                    "              FOR SELECT t3.id FROM kartya t3 WHERE t3.vendeg_id = :PAR_VENDEG_ID INTO :VAR_KARTYA_ID DO\r\n" +
                                    "              BEGIN\r\n" +
                                    "                 UPDATE JOG_ESZKOZ_KARTYA t4 SET t4.jog = :VAR_JOG WHERE t4.eszkoz_id = :VAR_ESZKOZ_ID AND t4.kartya_id = :VAR_KARTYA_ID;\r\n" +
                                    "              END\r\n" +
                                    "          END\r\n" +
                                    "   END\r\n" +
                                    "END");

                // The grant is queued after CREATE PROCEDURE because the list runs in insertion
                // order and a procedure can only be granted once it exists. String.Format with no
                // arguments returns the text unchanged, so any literal brace added to such a
                // string would have to be doubled.
                _parancs_lista.Add(String.Format("GRANT EXECUTE ON PROCEDURE SP_U_JOG_ESZKOZ_KARTYA_VCS TO BABILON"));

                // Both statements go through one enumerator. If CREATE PROCEDURE throws, for
                // example because the procedure already exists, the grant is not reached and the
                // catch block takes over.
                _DBPort.ExecuteCommandList(_parancs_lista.GetEnumerator());

                // The enum value is cast to int because the registration takes a number. This line
                // runs only after every queued statement has run without throwing.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_JOG_ESZKOZ_KARTYA_VCS_LETREHOZAS);

                // Commit comes after the registration, so the recorded version and the schema
                // change are finished by the same _commit call.
                _commit();

                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                // Rollback runs before logging and rethrowing, so the transaction opened by
                // _beginTransaction is ended before the exception leaves the method.
                _rollback();

                LogException(_exception, _szamitogep, "");

                // Callers get a DBException built from the caught exception, not the original
                // exception type, so code running these steps has to catch DBException.
                throw new DBException(_exception);
            }
        }

        /// <summary>
        /// VW_KARTYA_2 nézet frissítése.
        /// </summary>
        public void VW_KARTYA_2_FRISSITES()
        {
            string _szamitogep = "VW_KARTYA_2_FRISSITES";

            try
            {
                LogDebug(_szamitogep);

                _beginTransaction(true);

                // ALTER VIEW replaces the query of the existing VW_KARTYA_2, and the nine names in
                // the column list map to the nine SELECT expressions by position, for example JOG
                // to t2.jog and ESZKOZ_ID to t2.eszkoz_id. Because both joins are inner, a card
                // appears once per jog_eszkoz_kartya row. A card with no such row, or whose
                // kartya_csoport_id matches no kartya_csoport row, is left out. No column is read
                // from t3, so that join only filters rows.
                String _parancs = String.Format("ALTER VIEW VW_KARTYA_2(\r\n" +
                                            "    ID,\r\n" +
                                            "    VERZIO_ESZKOZ,\r\n" +
                                            "    SZAM,\r\n" +
                                            "    SZABVANY,\r\n" +
                                            "    KARTYA_CSOPORT_ID,\r\n" +
                                            "    JOG,\r\n"+
                                            "    ESZKOZ_ID,\r\n" +
                                            "    D,\r\n" +
                                            "    VENDEG_ID)\r\n" +
                                            "AS\r\n" +
                                            "SELECT t1.id, t1.verzio_eszkoz, t1.szam, t1.szabvany, t1.kartya_csoport_id, t2.jog, t2.eszkoz_id, t1.d, t1.vendeg_id FROM kartya t1\r\n" +
                                            "INNER JOIN jog_eszkoz_kartya t2 ON ( t2.kartya_id = t1.id )\r\n" +
                                            "INNER JOIN kartya_csoport t3 ON (t3.id = t1.kartya_csoport_id);");

                // UTASÍTÁS VÉGREHAJTÁSA
                _DBPort.ExecuteCommand(_parancs, false, 10);

                // The grant is sent as its own command after the ALTER VIEW has run. Like the
                // other format strings here, it has no placeholders and is passed on unchanged.
                String _parancs_2 = String.Format("GRANT ALL ON VW_KARTYA_2 TO BABILON WITH GRANT OPTION"); 
                
                // UTASÍTÁS VÉGREHAJTÁSA
                _DBPort.ExecuteCommand(_parancs_2, false, 10);

                // ADATBÁZIS VERZIÓ REGISZTRÁCIÓ
                this.AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VW_KARTYA_2_FRISSITES);

                _commit();

                this.LogInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }

        #endregion

        #region KARTYA_BU -- TRIGGER MÓDOSÍTÁS

        /// <summary>
        /// KARTYA_BU trigger frissítése.
        /// </summary>
        public void KARTYA_BU_TRIGGER_FRISSITES_3()
        {
            string _szamitogep = "KARTYA_BU_TRIGGER_FRISSITES_3";

            try
            {
                LogDebug(_szamitogep);

                _beginTransaction(true);
                
                // The trigger has three independent checks. When d changes from 0 to a positive
                // value, the bentlevo rows of this card get osszeg 4294967295. When the UPDATE
                // leaves verzio unchanged, verzio takes the next gen_kartya_verzio value, so every
                // update that does not set verzio itself gets a new one. When the group or d
                // changes, verzio_eszkoz also advances. Example: moving a card from group 5 to 6
                // gives new values for both verzio and verzio_eszkoz. If either group value is
                // NULL, the <> comparison is not true, so that change alone does not advance
                // verzio_eszkoz.
                String _parancs = String.Format("ALTER TRIGGER KARTYA_BU \r\n" +
                                                "ACTIVE BEFORE UPDATE POSITION 0\r\n" +
                                                "AS\r\n" +
                                                "BEGIN\r\n" +
                                                "   if (old.d = 0 and new.d > 0) then\r\n" +
                                                "        begin            \r\n" +
                                                "            update bentlevo t2 set t2.osszeg = 4294967295 where t2.kartya_id = new.id;\r\n" + 
                                                "        end    \r\n" +
                                                "\r\n"+
                                                "   if (old.verzio = new.verzio) then\r\n" +
                                                "        new.verzio = gen_id(gen_kartya_verzio,1);\r\n" +
                                                "\r\n" +
                                                "   if ((old.kartya_csoport_id <> new.kartya_csoport_id) or (old.d <> new.d)) then\r\n" +
                                                "        begin\r\n" +
                                                "            new.verzio_eszkoz = gen_id(gen_kartya_verzio_eszkoz,1);\r\n" +
                                                "        end\r\n" +
                                                "END");

                // UTASÍTÁS VÉGREHAJTÁSA
                _DBPort.ExecuteCommand(_parancs, false, 10);

                // ADATBÁZIS VERZIÓ REGISZTRÁCIÓ
                this.AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_BU_TRIGGER_FRISSITES_3);

                _commit();

                this.LogInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }

        #endregion

        #region KARTYA_AI_TRIGGER

        /// <summary>
        /// KARTYA_AI trigger létrehozása.
        /// </summary>
        public void KARTYA_AI_TRIGGER_LETREHOZAS()
        {
            string _szamitogep = "KARTYA_AI_TRIGGER_LETREHOZAS";

            try
            {
                LogDebug(_szamitogep);

                _beginTransaction(true);

                // After each card insert, the trigger adds one jog_eszkoz_kartya row for every
                // eszkoz row, with jog 0 and d 0. Example: with 50 devices, one new card yields 50
                // rows. There is no filter on eszkoz.d, so soft-deleted devices get rows too.
                // These rows are what SP_U_JOG_ESZKOZ_KARTYA_VCS later updates, and they also give
                // each card its entries in VW_KARTYA_2.
                String _parancs = String.Format("CREATE TRIGGER KARTYA_AI FOR KARTYA\r\n" +
                                                "ACTIVE AFTER INSERT POSITION 0\r\n" +
                                                "AS\r\n" +
                                                "DECLARE VARIABLE VAR_ESZKOZ_ID BIGINT;\r\n" +
                                                "BEGIN\r\n" +
                                                "    FOR SELECT t1.id FROM eszkoz t1 INTO :VAR_ESZKOZ_ID\r\n" +
                                                "    DO BEGIN\r\n" +
                                                "        INSERT INTO jog_eszkoz_kartya (eszkoz_id, kartya_id, jog, datum_ido, d)\r\n" +
                                                "        VALUES (:VAR_ESZKOZ_ID, new.id, 0, current_timestamp, 0);\r\n" +
                                                "    END\r\n" +
                                                "END");

                // UTASÍTÁS VÉGREHAJTÁSA
                _DBPort.ExecuteCommand(_parancs, false, 10);

                // ADATBÁZIS VERZIÓ REGISZTRÁCIÓ
                this.AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_AI_TRIGGER_LETREHOZAS);

                _commit();

                this.LogInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }

        #endregion

        #region U_KARTYA

        /// <summary>
        /// U_KARTYA egyediségi megszorítás létrehozása.
        /// </summary>
        public void U_KARTYA_LETREHOZAS()
        {
            string _szamitogep = "U_KARTYA_LETREHOZAS";

            try
            {
                LogDebug(_szamitogep);

                _beginTransaction(true);

                // The constraint covers every KARTYA row, soft-deleted ones included. If two
                // existing rows already share SZABVANY and SZAM, the ALTER fails, the catch rolls
                // back, and the step is not registered.
                String _parancs = String.Format("ALTER TABLE KARTYA ADD CONSTRAINT U_KARTYA UNIQUE (SZABVANY, SZAM);");

                // UTASÍTÁS VÉGREHAJTÁSA
                _DBPort.ExecuteCommand(_parancs, false, 10);

                // ADATBÁZIS VERZIÓ REGISZTRÁCIÓ
                this.AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.U_KARTYA_LETREHOZAS);

                _commit();

                this.LogInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }


        #endregion

        #region ESZKOZ_AU_TRIGGER_FRISSITES

        /// <summary>
        /// ESZKOZ_AU trigger frissítése.
        /// </summary>
        public void ESZKOZ_AU_TRIGGER_FRISSITES()
        {
            string _szamitogep = "ESZKOZ_AU_TRIGGER_FRISSITES";

            try
            {
                LogDebug(_szamitogep);

                _beginTransaction(true);

                // When a device goes from d = 0 to d > 0, its parancs rows whose allapot is not 2
                // and its user and group relations are marked d = 1. Its direct children get the
                // deleted device's own apa_id and csatorna_id, which moves them up one level. When
                // d goes back to 0, only the two relation tables are restored: the parancs rows
                // and the moved children stay as they are. Updating a child fires this trigger
                // again for that child, but its d is unchanged, so neither branch runs.
                String _parancs = String.Format("ALTER TRIGGER ESZKOZ_AU \r\n" +
                                                "ACTIVE AFTER UPDATE POSITION 0\r\n" +
                                                "AS\r\n" +
                                                "DECLARE VARIABLE VAR_ESZKOZ_ID BIGINT;\r\n" +
                                                "begin\r\n" +
                                                "    if (old.d = 0 and new.d > 0) then\r\n" +
                                                "    begin        \r\n" +
                                                "        update parancs t1 set t1.d = 1 where t1.eszkoz_id = new.id and t1.allapot <> 2;       \r\n" +
                                                "        update rel_eszkoz_felhasznalo t1 set t1.d = 1 where t1.eszkoz_id = new.id;\r\n" +
                                                "        update rel_eszkoz_eszkoz_csoport t1 set t1.d = 1 where t1.eszkoz_id = new.id;\r\n" +
                                                "        for select t1.id from eszkoz t1 where t1.apa_id = new.id into :var_eszkoz_id do\r\n" +
                                                "        begin\r\n" +
                                                "             update eszkoz t2 set t2.apa_id = new.apa_id, t2.csatorna_id = new.csatorna_id where t2.id = :var_eszkoz_id;\r\n" +
                                                "        end\r\n" +
                                                "    end\r\n" +
                                                "    else if (old.d > 0 and new.d = 0) then\r\n" +
                                                "    begin                      \r\n" +
                                                "        update rel_eszkoz_felhasznalo t1 set t1.d = 0 where t1.eszkoz_id = new.id;\r\n" +
                                                "        update rel_eszkoz_eszkoz_csoport t1 set t1.d = 0 where t1.eszkoz_id = new.id;\r\n" +
                                                "    end\r\n" +
                                                "END");

                // UTASÍTÁS VÉGREHAJTÁSA
                _DBPort.ExecuteCommand(_parancs, false, 10);

                // ADATBÁZIS VERZIÓ REGISZTRÁCIÓ
                this.AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_AU_TRIGGER_FRISSITES);

                _commit();

                this.LogInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }

        #endregion

        #region D_FLOAT_DOMAIN_LETREHOZAS

        /// <summary>
        /// D_FLOAT domain létrehozása.
        /// </summary>
        public void D_FLOAT_DOMAIN_LETREHOZAS()
        {
            string _szamitogep = "D_FLOAT_DOMAIN_LETREHOZAS";

            try
            {
                _logDebug(_szamitogep);

                _beginTransaction(true);

                List<String> _parancs_lista = new List<String>();

                // The METEOROLOGIA_ORAI and METEOROLOGIA_NAPI columns are declared with D_FLOAT,
                // so this step has to be committed before either of those tables is created.
                // CREATE DOMAIN fails if the domain already exists.
                _parancs_lista.Add("CREATE DOMAIN D_FLOAT AS FLOAT");

                // The list holds a single statement, but it goes through the same
                // ExecuteCommandList path as the multi-statement steps.
                _DBPort.ExecuteCommandList(_parancs_lista.GetEnumerator());

                // ADATBÁZIS VERZIÓ REGISZTRÁCIÓ
                this.AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.D_FLOAT_DOMAIN_LETREHOZAS);

                _commit();

                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }

        #endregion

        #region MOZGAS_JOGCIM_TABLA_KEZDET_OSZLOP_VEG_OSZLOP_NAPI_MUNKAIDO_OSSZES_OSZLOP_LETREHOZAS

        /// <summary>
        /// MOZGAS_JOGCIM_TABLA_KEZDET_OSZLOP_VEG_OSZLOP_NAPI_MUNKAIDO_OSSZES_OSZLOP_LETREHOZAS
        /// </summary>
        public void MOZGAS_JOGCIM_TABLA_KEZDET_OSZLOP_VEG_OSZLOP_NAPI_MUNKAIDO_OSSZES_OSZLOP_LETREHOZAS()
        {
            string _szamitogep = "MOZGAS_JOGCIM_TABLA_KEZDET_OSZLOP_VEG_OSZLOP_NAPI_MUNKAIDO_OSSZES_OSZLOP_LETREHOZAS";

            try
            {                
                LogDebug(_szamitogep);

                _beginTransaction(true);

                List<string> _parancs_lista = new List<string>();

                // Each new column is NOT NULL with a DEFAULT, which lets it be added to a table
                // that may already hold rows; those rows take the default value.
                _parancs_lista.Add("ALTER TABLE MOZGAS_JOGCIM ADD NAPI_MUNKAIDO_OSSZES TIME DEFAULT '23:59:59' NOT NULL");
                // KEZDET and VEG both default to midnight, while NAPI_MUNKAIDO_OSSZES defaults to
                // 23:59:59, so a row that sets none of the three has a start equal to its end.
                _parancs_lista.Add("ALTER TABLE MOZGAS_JOGCIM ADD KEZDET TIME DEFAULT '00:00:00' NOT NULL");
                _parancs_lista.Add("ALTER TABLE MOZGAS_JOGCIM ADD VEG TIME DEFAULT '00:00:00' NOT NULL");                

                // The three ALTERs run in the order they were added. If one fails, for example
                // because the column already exists, the catch rolls back and the step is not
                // registered.
                _DBPort.ExecuteCommandList(_parancs_lista.GetEnumerator());
                                
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MOZGAS_JOGCIM_TABLA_KEZDET_OSZLOP_VEG_OSZLOP_NAPI_MUNKAIDO_OSSZES_OSZLOP_LETREHOZAS);                

                _commit();

                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }

        #endregion

        #region KALENDAR_TABLA_LETREHOZAS

        /// <summary>
        /// KALENDAR tábla létrehozása
        /// </summary>
        public void KALENDAR_TABLA_LETREHOZAS()
        {
            string _szamitogep = "KALENDAR_TABLA_LETREHOZAS";

            try
            {                
                LogDebug(_szamitogep);

                _beginTransaction(true);

                List<String> _parancs_lista = new List<String>();

                // GEN_ID(...,1) increments the generator before returning it, so after SET ... TO
                // 100 the first trigger-assigned KALENDAR ID is 101.
                _parancs_lista.Add("CREATE GENERATOR GEN_KALENDAR_ID");
                _parancs_lista.Add("SET GENERATOR GEN_KALENDAR_ID TO 100");

                _parancs_lista.Add("CREATE GENERATOR GEN_KALENDAR_VERZIO_ID");
                // With the version generator at 0, the first inserted row gets verzio 1.
                _parancs_lista.Add("SET GENERATOR GEN_KALENDAR_VERZIO_ID TO 0");

                // INT32, DATETIME, STRING_250 and UINT32 are domains that must already be
                // present in the schema.
                _parancs_lista.Add("CREATE TABLE KALENDAR (\r\n" +
                                   "                   ID          INT32 NOT NULL,                         \r\n" +
                                   "                   DATUM       DATETIME NOT NULL,\r\n" +                                  
                                   "                   MUNKANAP    SMALLINT NOT NULL,\r\n" +
                                   "                   MEGJEGYZES  STRING_250 NOT NULL,\r\n" +
                                   "                   VERZIO      UINT32 NOT NULL,\r\n" +
                                   "                   DATUM_IDO   DATETIME NOT NULL                                           \r\n" +
                                   "                );");

                // Constraints and the index are added after CREATE TABLE because each one refers
                // to the table and its columns.
                _parancs_lista.Add("ALTER TABLE KALENDAR ADD CONSTRAINT PK_KALENDAR PRIMARY KEY (ID)");                

                // This allows only one row per DATUM value. KALENDAR_TABLA_INICIALIZALAS inserts
                // one row per day, so running it a second time fails on the first date it inserts
                // again.
                _parancs_lista.Add("ALTER TABLE KALENDAR ADD CONSTRAINT U_KALENDAR UNIQUE (DATUM)");

                // The VERZIO index lets rows be looked up by their version value, which both
                // triggers below keep increasing.
                _parancs_lista.Add("CREATE INDEX KALENDAR_IDX1 ON KALENDAR (VERZIO);");
                
                // The insert trigger fills ID from the generator only when the caller passes NULL,
                // but always overwrites verzio, so a verzio given in an INSERT is ignored.
                _parancs_lista.Add("CREATE TRIGGER KALENDAR_BI FOR KALENDAR\r\n" +
                                   "                   ACTIVE BEFORE INSERT POSITION 0\r\n" +
                                   "                   AS\r\n" +
                                   "                   BEGIN\r\n" +
                                   "                        IF (NEW.ID IS NULL) THEN\r\n" +
                                   "                            NEW.ID = GEN_ID(GEN_KALENDAR_ID,1);          \r\n" +
                                   "                        new.verzio = gen_id(GEN_KALENDAR_VERZIO_ID,1);           \r\n" +
                                   "                   END");

                // The update trigger gives a new verzio only when the UPDATE leaves verzio
                // unchanged. An UPDATE that sets verzio explicitly keeps its own value.
                _parancs_lista.Add("CREATE TRIGGER KALENDAR_BU FOR KALENDAR\r\n" +
                                   "                    ACTIVE BEFORE UPDATE POSITION 0\r\n" +
                                   "                    AS\r\n" +
                                   "                    begin\r\n" +
                                   "                        if (old.verzio = new.verzio) then\r\n" +
                                   "                            new.verzio = gen_id(GEN_KALENDAR_VERZIO_ID,1);\r\n" +
                                   "                    END");
                
                // The grant is queued last so that it runs after the table exists.
                _parancs_lista.Add("GRANT ALL ON KALENDAR TO BABILON WITH GRANT OPTION");

                // Generators, table, constraints, index, triggers and grant go through one
                // enumerator in the order added; a failure part way through leads to the rollback
                // in the catch block.
                _DBPort.ExecuteCommandList(_parancs_lista.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KALENDAR_TABLA_LETREHOZAS);

                _commit();

                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }

        #endregion

        #region  KALENDAR_TABLA_INICIALIZALAS

        /// <summary>
        /// Kalendár tábla inicializálása. 
        /// </summary>
        public void KALENDAR_TABLA_INICIALIZALAS()
        {
            string _szamitogep = "KALENDAR_TABLA_INICIALIZALAS";

            try
            {                
                LogDebug(_szamitogep);

                _beginTransaction(true);

                List<String> _parancs_lista = new List<String>();

                // Both bounds are included by the <= test, so the loop covers 20 years with five
                // leap days plus the final day, 20 × 365 + 5 + 1 = 7306 INSERT statements.
                DateTime _ev_elso = new DateTime(2010, 1, 1);
                DateTime _ev_utolso = new DateTime(2030, 1, 1);

                // The timestamp is read once, so every seeded row gets the same datum_ido value.
                DateTime _datum_ido = DateTime.Now;

                for (DateTime _ev = _ev_elso; _ev <= _ev_utolso; _ev = _ev.AddDays(1))
                {
                    // A day counts as a working day unless it falls on a weekend; no other day is
                    // marked 0 here.
                    int _napi_munka_e = 1;

                    // Example: a Saturday or Sunday gives munkanap 0, and any Monday to Friday
                    // gives 1.
                    if (_ev.DayOfWeek == DayOfWeek.Saturday || _ev.DayOfWeek == DayOfWeek.Sunday)
                        _napi_munka_e = 0;

                    // ID and verzio are left out of the column list because the KALENDAR_BI
                    // trigger fills them. The empty megjegyzes value satisfies that column's NOT
                    // NULL rule.
                    string _parancs = string.Format("INSERT INTO kalendar(datum, munkanap, megjegyzes, datum_ido) values ('{0}', {1}, '', '{2}')",
                                                    _ev.Date.ToString("yyyy.MM.dd"), _napi_munka_e, _datum_ido.ToString("yyyy.MM.dd. HH:mm:ss"));

                    // Rows are only collected here; nothing reaches the database until the whole
                    // range has been built.
                    _parancs_lista.Add(_parancs);
                }

                // All 7306 inserts go through one enumerator. A duplicate date from an earlier run
                // makes the list throw, and the catch rolls back and skips registration.
                _DBPort.ExecuteCommandList(_parancs_lista.GetEnumerator());

                // ADATBÁZIS VERZIÓ REGISZTRÁCIÓ
                this.AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KALENDAR_TABLA_INICIALIZALAS);

                _commit();

                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }
        
        #endregion

        #region METEOROLOGIA_ORAI_TABLA_LETREHOZAS

        /// <summary>
        /// METEOROLOGIA_ORAI tábla létrehozása
        /// </summary>
        public void METEOROLOGIA_ORAI_TABLA_LETREHOZAS()
        {
            string _szamitogep = "METEOROLOGIA_ORAI_TABLA_LETREHOZAS";

            try
            {
                LogDebug(_szamitogep);

                _beginTransaction(true);

                List<String> _parancs_lista = new List<String>();

                // This uses the same generator pattern as KALENDAR: the first trigger-assigned ID
                // is 101 and the first verzio is 1.
                _parancs_lista.Add("CREATE GENERATOR GEN_METEOROLOGIA_ORAI_ID");
                _parancs_lista.Add("SET GENERATOR GEN_METEOROLOGIA_ORAI_ID TO 100");

                _parancs_lista.Add("CREATE GENERATOR GEN_METEOROLOGIA_ORAI_VERZIO");
                _parancs_lista.Add("SET GENERATOR GEN_METEOROLOGIA_ORAI_VERZIO TO 0");

                // Every measurement column is a nullable D_FLOAT, so a row can hold only the
                // values that are known. The two time bounds, ALLAPOT, ALLAPOT_DATUM_IDO, VERZIO
                // and DATUM_IDO are required. This step depends on D_FLOAT and the other domains
                // already being in the schema.
                _parancs_lista.Add("CREATE TABLE METEOROLOGIA_ORAI (\r\n" +
                                   "                   ID                              INT32 NOT NULL,                         \r\n" +
                                   "                   ESZKOZ_ID                       UINT32 NOT NULL,\r\n" +
                                   "                   HOMERSEKLET_ATLAG               D_FLOAT,\r\n" +
                                   "                   HOMERSEKLET_MAXIMUM             D_FLOAT,\r\n" +
                                   "                   HOMERSEKLET_MINIMUM             D_FLOAT,\r\n" +
                                   "                   CSAPADEK_SUM                    D_FLOAT,\r\n" +
                                   "                   SZELIRANY_ATLAG                 D_FLOAT,\r\n" +
                                   "                   SZELLOKES_MAXIMUM               D_FLOAT,\r\n" +
                                   "                   SZELLOKES_MAXIMUM_10            D_FLOAT,\r\n" +
                                   "                   SZELLOKES_MAXIMUM_20            D_FLOAT,\r\n" +
                                   "                   SZELLOKES_MAXIMUM_30            D_FLOAT,\r\n" +
                                   "                   SZELLOKES_MAXIMUM_40            D_FLOAT,\r\n" +
                                   "                   SZELLOKES_MAXIMUM_50            D_FLOAT,\r\n" +
                                   "                   SZELLOKES_MAXIMUM_60            D_FLOAT,\r\n" +
                                   "                   SZELSEBESSEG_ATLAG              D_FLOAT,\r\n" +
                                   "                   SZELSEBESSEG_ATLAG_10           D_FLOAT,\r\n" +
                                   "                   SZELSEBESSEG_ATLAG_20           D_FLOAT,\r\n" +
                                   "                   SZELSEBESSEG_ATLAG_30           D_FLOAT,\r\n" +
                                   "                   SZELSEBESSEG_ATLAG_40           D_FLOAT,\r\n" +
                                   "                   SZELSEBESSEG_ATLAG_50           D_FLOAT,\r\n" +
                                   "                   SZELSEBESSEG_ATLAG_60           D_FLOAT,\r\n" +
                                   "                   PARATARTALOM_ATLAG              D_FLOAT,\r\n" +
                                   "                   BESUGARZAS_ATLAG                D_FLOAT,\r\n" +
                                   "                   TALAJHOMERSEKLET_ATLAG          D_FLOAT,\r\n" +
                                   "                   TALAJHOMERSEKLET_MAXIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJHOMERSEKLET_MINIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_1_ATLAG          D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_1_MAXIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_1_MINIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_2_ATLAG          D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_2_MAXIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_2_MINIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_3_ATLAG          D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_3_MAXIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_3_MINIMUM        D_FLOAT,\r\n" +
                                   "                   KEZDO_DATUM_IDO                 DATETIME NOT NULL,    \r\n" +
                                   "                   VEG_DATUM_IDO                   DATETIME NOT NULL,  \r\n" +
                                   "                   ALLAPOT                         BYTE NOT NULL,\r\n" +
                                   "                   ALLAPOT_DATUM_IDO               DATETIME NOT NULL,\r\n" +
                                   "                   VERZIO                          UINT32 NOT NULL,\r\n" +
                                   "                   DATUM_IDO                       DATETIME NOT NULL                                           \r\n" +
                                   "                );");

                _parancs_lista.Add("ALTER TABLE METEOROLOGIA_ORAI ADD CONSTRAINT PK_METEOROLOGIA_ORAI PRIMARY KEY (ID)");

                // A device may have only one row per start time. Example: a second row for
                // ESZKOZ_ID 12 with the same KEZDO_DATUM_IDO is rejected with a constraint error.
                _parancs_lista.Add("ALTER TABLE METEOROLOGIA_ORAI ADD CONSTRAINT U_METEOROLOGIA_ORAI UNIQUE (ESZKOZ_ID, KEZDO_DATUM_IDO)");

                // IDX1 serves lookups by version, and IDX2 serves lookups by device and ALLAPOT
                // together.
                _parancs_lista.Add("CREATE INDEX METEOROLOGIA_ORAI_IDX1 ON METEOROLOGIA_ORAI (VERZIO);");

                _parancs_lista.Add("CREATE INDEX METEOROLOGIA_ORAI_IDX2 ON METEOROLOGIA_ORAI (ESZKOZ_ID, ALLAPOT);");

                // The index on the start time is descending, which suits reading the newest
                // periods first.
                _parancs_lista.Add("CREATE DESCENDING INDEX METEOROLOGIA_ORAI_IDX3 ON METEOROLOGIA_ORAI (KEZDO_DATUM_IDO);");

                // The insert trigger fills ID from GEN_METEOROLOGIA_ORAI_ID only when it is NULL,
                // and always sets a fresh verzio.
                _parancs_lista.Add("CREATE TRIGGER METEOROLOGIA_ORAI_BI FOR METEOROLOGIA_ORAI\r\n" +
                                   "                   ACTIVE BEFORE INSERT POSITION 0\r\n" +
                                   "                   AS\r\n" +
                                   "                   BEGIN\r\n" +
                                   "                        IF (NEW.ID IS NULL) THEN\r\n" +
                                   "                            NEW.ID = GEN_ID(GEN_METEOROLOGIA_ORAI_ID,1);          \r\n" +
                                   "                        new.verzio = gen_id(GEN_METEOROLOGIA_ORAI_VERZIO,1);           \r\n" +
                                   "                   END");

                // As with KALENDAR_BU, a new verzio is taken only when the UPDATE leaves verzio
                // unchanged.
                _parancs_lista.Add("CREATE TRIGGER METEOROLOGIA_ORAI_BU FOR METEOROLOGIA_ORAI\r\n" +
                                   "                    ACTIVE BEFORE UPDATE POSITION 0\r\n" +
                                   "                    AS\r\n" +
                                   "                    begin\r\n" +
                                   "                        if (old.verzio = new.verzio) then\r\n" +
                                   "                            new.verzio = gen_id(GEN_METEOROLOGIA_ORAI_VERZIO,1);\r\n" +
                                   "                    END");

                // The grant is queued after the table and its triggers so that the table already
                // exists when it runs.
                _parancs_lista.Add("GRANT ALL ON METEOROLOGIA_ORAI TO BABILON WITH GRANT OPTION");

                // The full list runs in insertion order, and the version is registered only if
                // none of the statements throws.
                _DBPort.ExecuteCommandList(_parancs_lista.GetEnumerator());

                // ADATBÁZIS VERZIÓ REGISZTRÁCIÓ
                this.AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_ORAI_TABLA_LETREHOZAS);

                _commit();

                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }

        #endregion

        #region METEOROLOGIA_NAPI_TABLA_LETREHOZAS

        /// <summary>
        /// METEOROLOGIA_NAPI tábla létrehozása
        /// </summary>
        public void METEOROLOGIA_NAPI_TABLA_LETREHOZAS()
        {
            string _szamitogep = "METEOROLOGIA_NAPI_TABLA_LETREHOZAS";

            try
            {
                LogDebug(_szamitogep);

                _beginTransaction(true);

                List<String> _parancs_lista = new List<String>();

                // This has the same generator setup as METEOROLOGIA_ORAI, with its own ID and
                // version sequences, so IDs of the two tables are numbered independently.
                _parancs_lista.Add("CREATE GENERATOR GEN_METEOROLOGIA_NAPI_ID");
                _parancs_lista.Add("SET GENERATOR GEN_METEOROLOGIA_NAPI_ID TO 100");

                _parancs_lista.Add("CREATE GENERATOR GEN_METEOROLOGIA_NAPI_VERZIO");
                _parancs_lista.Add("SET GENERATOR GEN_METEOROLOGIA_NAPI_VERZIO TO 0");

                // The layout matches METEOROLOGIA_ORAI except for the wind columns: there is a
                // single SZELLOKES_MAXIMUM and a single SZELSEBESSEG_ATLAG, with none of the
                // suffixed variants.
                _parancs_lista.Add("CREATE TABLE METEOROLOGIA_NAPI (\r\n" +
                                   "                   ID                              INT32 NOT NULL,                         \r\n" +
                                   "                   ESZKOZ_ID                       UINT32 NOT NULL,\r\n" +
                                   "                   HOMERSEKLET_ATLAG               D_FLOAT,\r\n" +
                                   "                   HOMERSEKLET_MAXIMUM             D_FLOAT,\r\n" +
                                   "                   HOMERSEKLET_MINIMUM             D_FLOAT,\r\n" +
                                   "                   CSAPADEK_SUM                    D_FLOAT,\r\n" +
                                   "                   SZELIRANY_ATLAG                 D_FLOAT,\r\n" +
                                   "                   SZELLOKES_MAXIMUM               D_FLOAT,                  \r\n" +                                   
                                   "                   SZELSEBESSEG_ATLAG              D_FLOAT,                   \r\n" +                                   
                                   "                   PARATARTALOM_ATLAG              D_FLOAT,\r\n" +
                                   "                   BESUGARZAS_ATLAG                D_FLOAT,\r\n" +
                                   "                   TALAJHOMERSEKLET_ATLAG          D_FLOAT,\r\n" +
                                   "                   TALAJHOMERSEKLET_MAXIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJHOMERSEKLET_MINIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_1_ATLAG          D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_1_MAXIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_1_MINIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_2_ATLAG          D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_2_MAXIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_2_MINIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_3_ATLAG          D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_3_MAXIMUM        D_FLOAT,\r\n" +
                                   "                   TALAJNEDVESSEG_3_MINIMUM        D_FLOAT,\r\n" +
                                   "                   KEZDO_DATUM_IDO                 DATETIME NOT NULL,    \r\n" +
                                   "                   VEG_DATUM_IDO                   DATETIME NOT NULL,  \r\n" +
                                   "                   ALLAPOT                         BYTE NOT NULL,\r\n" +
                                   "                   ALLAPOT_DATUM_IDO               DATETIME NOT NULL,\r\n" +
                                   "                   VERZIO                          UINT32 NOT NULL,\r\n" +
                                   "                   DATUM_IDO                       DATETIME NOT NULL                                           \r\n" +
                                   "                );");

                _parancs_lista.Add("ALTER TABLE METEOROLOGIA_NAPI ADD CONSTRAINT PK_METEOROLOGIA_NAPI PRIMARY KEY (ID)");

                // As in the hourly table, the unique key allows only one row per device and start
                // time.
                _parancs_lista.Add("ALTER TABLE METEOROLOGIA_NAPI ADD CONSTRAINT U_METEOROLOGIA_NAPI UNIQUE (ESZKOZ_ID, KEZDO_DATUM_IDO)");

                _parancs_lista.Add("CREATE INDEX METEOROLOGIA_NAPI_IDX1 ON METEOROLOGIA_NAPI (VERZIO);");

                _parancs_lista.Add("CREATE INDEX METEOROLOGIA_NAPI_IDX2 ON METEOROLOGIA_NAPI (ESZKOZ_ID, ALLAPOT);");

                // These are the same three indexes as METEOROLOGIA_ORAI, under this table's own
                // names.
                _parancs_lista.Add("CREATE DESCENDING INDEX METEOROLOGIA_NAPI_IDX3 ON METEOROLOGIA_NAPI (KEZDO_DATUM_IDO);");

                // The insert and update triggers work as in the hourly table, but they draw on the
                // GEN_METEOROLOGIA_NAPI generators.
                _parancs_lista.Add("CREATE TRIGGER METEOROLOGIA_NAPI_BI FOR METEOROLOGIA_NAPI\r\n" +
                                   "                   ACTIVE BEFORE INSERT POSITION 0\r\n" +
                                   "                   AS\r\n" +
                                   "                   BEGIN\r\n" +
                                   "                        IF (NEW.ID IS NULL) THEN\r\n" +
                                   "                            NEW.ID = GEN_ID(GEN_METEOROLOGIA_NAPI_ID,1);          \r\n" +
                                   "                        new.verzio = gen_id(GEN_METEOROLOGIA_NAPI_VERZIO,1);           \r\n" +
                                   "                   END");

                _parancs_lista.Add("CREATE TRIGGER METEOROLOGIA_NAPI_BU FOR METEOROLOGIA_NAPI\r\n" +
                                   "                    ACTIVE BEFORE UPDATE POSITION 0\r\n" +
                                   "                    AS\r\n" +
                                   "                    begin\r\n" +
                                   "                        if (old.verzio = new.verzio) then\r\n" +
                                   "                            new.verzio = gen_id(GEN_METEOROLOGIA_NAPI_VERZIO,1);\r\n" +
                                   "                    END");

                // The grant is queued last so that it runs once the table exists.
                _parancs_lista.Add("GRANT ALL ON METEOROLOGIA_NAPI TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(_parancs_lista.GetEnumerator());

                // ADATBÁZIS VERZIÓ REGISZTRÁCIÓ
                this.AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.METEOROLOGIA_NAPI_TABLA_LETREHOZAS);

                _commit();

                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", _szamitogep));
            }
            catch (Exception _exception)
            {
                _rollback();

                LogException(_exception, _szamitogep, "");

                throw new DBException(_exception);
            }
        }

        #endregion
    }
}
