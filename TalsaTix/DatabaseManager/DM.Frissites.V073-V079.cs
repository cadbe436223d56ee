/*
 * Applies schema upgrade steps to the database, each as one public method of the partial DM class
 * that sends DDL text through _DBPort after _beginTransaction(true). Every step runs in the same
 * order: debug log, open the transaction, execute the statements, record the step's
 * AdatbazisAzonosito value with AdatbazisVerzioRegisztacio, commit, then log success. Any
 * exception goes to _rollback, is logged with LogException and is rethrown as a DBException. The
 * steps depend on each other: the CIM column must exist before SP_I_PARANCS inserts into it,
 * ERTESITES must exist before FELHASZNALO_ERTESITES references it, and SP_I_ERTESITES writes to
 * both tables through their generators. SP_I_HIBALISTA_2 and SP_I_ERTESITES share one per-user
 * rule that sets e-mail and SMS states and counts SMS against a per-device limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaTix.Log;

namespace TalsaTix.DatabaseManager
{
    public partial class DM : TalsaTix.DatabaseManager.IDataProvider, TalsaTix.DatabaseManager.ILog2
    {
        #region PARANCS t n
        /// <summary>
        /// Adds the CIM column to PARANCS with default 0. SP_I_PARANCS_FRISSITES alters
        /// SP_I_PARANCS to insert into CIM, so this step has to be applied before that one.
        /// </summary>
        public void PARANCS_TABLA_CIM_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "PARANCS tábla frissítése CIM oszloppal");
                // Everything from here to _commit runs inside the try, so an exception from any
                // statement, from the registration or from the commit itself goes to the catch,
                // which calls _rollback.
                _beginTransaction(true);
                {
                    // string.Format gets no arguments here, so the text passes through unchanged
                    // only while it contains no braces; a literal brace added to any of these SQL
                    // texts would be read as a format item and throw FormatException.
                    string _SQLCommandText = string.Format("alter table PARANCS add CIM BYTE DEFAULT 0");
                    _DBPort.ExecuteCommand(_SQLCommandText, false, 10);
                }
                // The step is registered before _commit and inside the try, so a failure while
                // recording it also takes the rollback path.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.PARANCS_TABLA_CIM_OSZLOP_LETREHOZAS);
                _commit();
                // This Information entry goes through DatabaseLogger, not _DatabaseLogger, and is
                // written only after _commit has returned.
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> PARANCS_TABLA_CIM_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception exception)
            {
                // Order in the catch is rollback first, then logging, then the rethrow.
                _rollback();
                LogException(exception, "PARANCS_TABLA_CIM_OSZLOP_LETREHOZAS", "Hiba az PARANCS_TABLA_CIM_OSZLOP_LETREHOZAS eljárásban");
                // The caught exception is not swallowed; the caller receives a DBException built
                // from it.
                throw new DBException(exception);
            }
        }

        /// <summary>
        /// Replaces SP_I_PARANCS so that it accepts PAR_CIM and stores it in the CIM column added
        /// by PARANCS_TABLA_CIM_OSZLOP_LETREHOZAS. The procedure draws the new row's ID from
        /// gen_parancs_id and returns it through SUSPEND. It fills fixed starting values: empty
        /// VALASZ, ALLAPOT 0, ALLAPOT_DATUM_IDO equal to PAR_DATUM_IDO, and D 0.
        /// </summary>
        public void SP_I_PARANCS_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "SP_I_PARANCS tárolt eljárás frissítése");
                _beginTransaction(true);
                {
                    // The parameter list now has six inputs ending with PAR_CIM, so every caller
                    // of SP_I_PARANCS must supply the values in this order. PAR_CIM is SMALLINT
                    // while the column was created with the BYTE type.
                    string _SQLCommandText = string.Format("ALTER PROCEDURE SP_I_PARANCS (\r\n" +
                        "    PAR_ESZKOZ_ID BIGINT,\r\n" +
                        "    PAR_KOD INTEGER,\r\n" +
                        "    PAR_PARAMETEREK VARCHAR(8192),\r\n" +
                        "    PAR_DATUM_IDO TIMESTAMP,\r\n" +
                        "    PAR_FELHASZNALO_ID INTEGER,\r\n" +
                        "    PAR_CIM SMALLINT)\r\n" +
                        "RETURNS (\r\n" +
                        "    ID BIGINT)\r\n" +
                        "AS\r\n" +
                        "begin\r\n" +
                        "   ID = gen_id(gen_parancs_id,1);\r\n" +
                        "   insert into PARANCS (id, eszkoz_id, kod, parameterek, valasz, datum_ido, allapot, allapot_datum_ido, felhasznalo_id, d, cim)\r\n" +
                        "   values (:id, :par_eszkoz_id, :par_kod, :par_parameterek, '', :par_datum_ido, 0, :par_datum_ido, :PAR_FELHASZNALO_ID, 0, :par_cim);\r\n" +
                        "   suspend;\r\n" +
                        "END");
                    _DBPort.ExecuteCommand(_SQLCommandText, false, 10);
                }
                {
                    // Execute rights on the altered procedure are granted to BABILON in the same
                    // transaction as the ALTER, so both are committed or rolled back together with
                    // the version registration.
                    string _SQLCommandText = string.Format("GRANT EXECUTE ON PROCEDURE SP_I_PARANCS TO BABILON");
                    _DBPort.ExecuteCommand(_SQLCommandText, false, 10);
                }
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_PARANCS_FRISSITES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_PARANCS_FRISSITES sikeres");
            }
            catch (Exception exception)
            {
                _rollback();
                LogException(exception, "SP_I_PARANCS_FRISSITES", "Hiba az SP_I_PARANCS_FRISSITES eljárásban");
                throw new DBException(exception);
            }
        }

        #endregion
        #region HIBALISTA frissítése
        /// <summary>
        /// Replaces SP_I_HIBALISTA_2 so that it inserts one HIBALISTA row per user linked to the
        /// device. Each row carries its own e-mail and SMS state, decided per user, and an SMS
        /// counter kept in BEALLITAS_PC limits how many SMS states are set to send.
        /// </summary>
        public void SP_I_HIBALISTA_2_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "SP_I_HIBALISTA_2 tárolt eljárás frissítése");
                _beginTransaction(true);
                {
                    // The loop covers REL_ESZKOZ_FELHASZNALO links of PAR_ESZKOZ_ID with D = 0
                    // whose FELHASZNALO also has D = 0. For each link both states start at
                    // PAR_ERT_ALL_NINCS_KULDVE. E-mail becomes PAR_ERT_ALL_KULDENI_KELL when the
                    // user's EMAIL_ERTESITES is above 0 and the link's ESZKOZ_FELH_ERT row for
                    // PAR_TIPUS has EMAIL = 'T'. SMS needs SMS_ERTESITES above 0, SMS = 'T', and
                    // the counter setting named PAR_KULDOTT_SMS_DARAB_NEV below the limit setting
                    // named PAR_KULDOTT_SMS_HATAR_NEV; both are text cast to INTEGER. The counter
                    // is then raised by 1 and written back as text.
                    string _SQLCommandText = string.Format("ALTER PROCEDURE SP_I_HIBALISTA_2 (\r\n" +
                        "    PAR_ESZKOZ_ID BIGINT,\r\n" +
                        "    PAR_TIPUS INTEGER,\r\n" +
                        "    PAR_UZENET VARCHAR(1000),\r\n" +
                        "    PAR_SMS_UZENET VARCHAR(1000),\r\n" +
                        "    PAR_DATUM_IDO TIMESTAMP,\r\n" +
                        "    PAR_ERT_ALL_NINCS_KULDVE SMALLINT,\r\n" +
                        "    PAR_ERT_ALL_KULDENI_KELL SMALLINT,\r\n" +
                        "    PAR_KULDOTT_SMS_DARAB_NEV VARCHAR(1000),\r\n" +
                        "    PAR_KULDOTT_SMS_HATAR_NEV VARCHAR(1000))\r\n" +
                        "AS\r\n" +
                        "DECLARE VARIABLE VAR_FELHASZNALO_ID INTEGER;\r\n" +
                        "DECLARE VARIABLE VAR_FELHASZNALO_EMAIL_ERTESITES SMALLINT;\r\n" +
                        "DECLARE VARIABLE VAR_FELHASZNALO_SMS_ERTESITES SMALLINT;\r\n" +
                        "DECLARE VARIABLE VAR_REL_ID INTEGER;\r\n" +
                        "DECLARE VARIABLE VAR_EMAIL CHAR(1);\r\n" +
                        "DECLARE VARIABLE VAR_SMS CHAR(1);\r\n" +
                        "DECLARE VARIABLE VAR_EMAIL_ERTESITES_ALLAPOT SMALLINT;\r\n" +
                        "DECLARE VARIABLE VAR_SMS_ERTESITES_ALLAPOT SMALLINT;\r\n" +
                        "DECLARE VARIABLE VAR_KULDOTT_SMS_DARAB_ERTEK VARCHAR(1000);\r\n" +
                        "DECLARE VARIABLE VAR_KULDOTT_SMS_HATAR_ERTEK VARCHAR(1000);\r\n" +
                        "begin\r\n" +
                        "    for select t1.id, t1.felhasznalo_id, t2.email_ertesites, t2.sms_ertesites from rel_eszkoz_felhasznalo t1\r\n" +
                        "    inner join felhasznalo t2 on (t1.felhasznalo_id = t2.id)\r\n" +
                        "    where ((t1.eszkoz_id = :par_eszkoz_id) and (t1.d = 0) and (t2.d = 0))\r\n" +
                        "    into :var_rel_id, :var_felhasznalo_id, :var_felhasznalo_email_ertesites, :var_felhasznalo_sms_ertesites\r\n" +
                        "    do begin\r\n" +
                        "        VAR_EMAIL_ERTESITES_ALLAPOT = :PAR_ERT_ALL_NINCS_KULDVE;\r\n" +
                        "        VAR_SMS_ERTESITES_ALLAPOT = :PAR_ERT_ALL_NINCS_KULDVE;\r\n" +
                        "        select t1.email, t1.sms from eszkoz_felh_ert t1\r\n" +
                        "        where ((t1.rel_eszkoz_felhasznalo_id = :var_rel_id) and (t1.ertesites_tipus = :par_tipus)) into :VAR_EMAIL, :VAR_SMS;\r\n" +
                        "        if ((:var_felhasznalo_email_ertesites > 0) and (:VAR_EMAIL = 'T')) THEN\r\n" +
                        "            VAR_EMAIL_ERTESITES_ALLAPOT = :PAR_ERT_ALL_KULDENI_KELL;\r\n" +
                        "        \r\n" +
                        "        if ((:VAR_FELHASZNALO_SMS_ERTESITES > 0) and (:VAR_SMS = 'T')) THEN\r\n" +
                        "             BEGIN\r\n" +
                        "                select t1.ertek from beallitas_pc t1 where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_DARAB_NEV) into :VAR_KULDOTT_SMS_DARAB_ERTEK;\r\n" +
                        "                select t1.ertek from beallitas_pc t1 where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_HATAR_NEV) into :VAR_KULDOTT_SMS_HATAR_ERTEK;\r\n" +
                        "                if (CAST(:VAR_KULDOTT_SMS_DARAB_ERTEK as INTEGER) < CAST(:VAR_KULDOTT_SMS_HATAR_ERTEK as INTEGER)) THEN\r\n" +
                        "                    BEGIN\r\n" +
                        "                        VAR_SMS_ERTESITES_ALLAPOT = :PAR_ERT_ALL_KULDENI_KELL;\r\n" +
                        "                        update beallitas_pc t1 set t1.ertek = CAST((CAST(:VAR_KULDOTT_SMS_DARAB_ERTEK as INTEGER) + 1) as VARCHAR(1000))\r\n" +
                        "                        where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_DARAB_NEV);\r\n" +
                        "                    END\r\n" +
                        "             END\r\n" +
                        "        \r\n" +
                        "        insert into HIBALISTA (eszkoz_id, felhasznalo_id, tipus, uzenet, sms_uzenet, datum_ido, email_allapot, sms_allapot, d)\r\n" +
                        "        values (:par_eszkoz_id, :var_felhasznalo_id, :par_tipus, :par_uzenet, :par_sms_uzenet, :par_datum_ido, :VAR_EMAIL_ERTESITES_ALLAPOT, :VAR_SMS_ERTESITES_ALLAPOT, 0);\r\n" +
                        "    end\r\n" +
                        "    suspend;\r\n" +
                        "END");
                    // The counter is read again for each user after the previous user's update.
                    // With counter '3', limit '5' and three users who qualify for SMS, the first
                    // two get KULDENI_KELL and move the counter to '4' and then '5'. The third
                    // user fails 5 < 5, so its SMS state stays NINCS_KULDVE, while its e-mail
                    // state is decided independently.
                    _DBPort.ExecuteCommand(_SQLCommandText, false, 10);
                }
                {
                    // The grant is repeated after the ALTER in the same transaction.
                    string _SQLCommandText = string.Format("GRANT EXECUTE ON PROCEDURE SP_I_HIBALISTA_2 TO BABILON");
                    _DBPort.ExecuteCommand(_SQLCommandText, false, 10);
                }
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_HIBALISTA_2_FRISSITES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_HIBALISTA_2_FRISSITES sikeres");
            }
            catch (Exception exception)
            {
                _rollback();
                LogException(exception, "SP_I_HIBALISTA_2_FRISSITES", "Hiba az SP_I_HIBALISTA_2_FRISSITES eljárásban");
                throw new DBException(exception);
            }
        }
        #endregion
        #region NAPLO_FILE_LYUK
        /// <summary>
        /// Adds a foreign key from NAPLO_FILE_LYUK.ESZKOZ_ID to ESZKOZ.ID. ON UPDATE CASCADE
        /// carries a changed ESZKOZ.ID into the referencing rows. ON DELETE SET DEFAULT sets their
        /// ESZKOZ_ID to the column default, and that value must itself satisfy the key, or the
        /// delete fails.
        /// </summary>
        public void NAPLO_FILE_LYUK_TABLA_ESZKOZ_KULSO_KULCS_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "NAPLO_FILE_LYUK_TABLA_ESZKOZ külső kulcs létrehozása");
                _beginTransaction(true);
                {
                    
                    // The list form lets further statements be appended to this step.
                    List<string> _SQLCommandTextList = new List<string>();

                    _SQLCommandTextList.Add("ALTER TABLE NAPLO_FILE_LYUK ADD CONSTRAINT FK_NAPLO_FILE_LYUK FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                    // The enumerator yields the statements in the order they were added, which is
                    // the order they reach the database.
                    _DBPort.ExecuteCommandList(_SQLCommandTextList.GetEnumerator());
                }
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_FILE_LYUK_TABLA_ESZKOZ_KULSO_KULCS_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_FILE_LYUK_TABLA_ESZKOZ_KULSO_KULCS_LETREHOZAS sikeres");
            }
            catch (Exception exception)
            {
                _rollback();
                LogException(exception, "NAPLO_FILE_LYUK_TABLA_ESZKOZ_KULSO_KULCS_LETREHOZAS", "Hiba a NAPLO_FILE_LYUK_TABLA_ESZKOZ_KULSO_KULCS_LETREHOZAS tábla létrehozásakor");
                throw new DBException(exception);
            }
        }
        #endregion
        #region ERTESITES
        /// <summary>
        /// Creates the ERTESITES table together with its two generators, primary and foreign keys,
        /// indexes, triggers and grant. All of these statements are sent in one ordered list inside
        /// one transaction.
        /// </summary>
        public void ERTESITES_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "ERTESITES tábla létrehozása");
                _beginTransaction(true);
                {
                    List<string> _SQLCommandTextList = new List<string>();

                    // Each generator is created and then set to 0, so the first GEN_ID(...,1) on
                    // it returns 1.
                    _SQLCommandTextList.Add("CREATE GENERATOR GEN_ERTESITES_ID");
                    _SQLCommandTextList.Add("SET GENERATOR GEN_ERTESITES_ID TO 0");
                    // GEN_ERTESITES_VERZIO is separate from the ID generator. The triggers draw
                    // from it on every insert and on every update that leaves VERZIO unchanged, so
                    // VERZIO values grow across the whole table, not per row.
                    _SQLCommandTextList.Add("CREATE GENERATOR GEN_ERTESITES_VERZIO");
                    _SQLCommandTextList.Add("SET GENERATOR GEN_ERTESITES_VERZIO TO 0");

                    // INT32, UINT32, STRING_1000 and DATETIME are column type names that must
                    // already be defined in the database when this statement runs. VERZIO is NOT
                    // NULL but is filled by the ERTESITES_BI trigger, so inserts may leave it out.
                    _SQLCommandTextList.Add("CREATE TABLE ERTESITES (\r\n" +
                                            "                ID                      INT32 NOT NULL,\r\n" +
                                            "                ESZKOZ_ID               UINT32 NOT NULL,\r\n" +
                                            "                TIPUS                   INT32 NOT NULL,          \r\n" +
                                            "                UZENET                  STRING_1000,\r\n" +
                                            "                SMS_UZENET              STRING_1000,\r\n" +
                                            "                MEGJEGYZES              STRING_1000,           \r\n" +
                                            "                VERZIO                  UINT32 NOT NULL,\r\n" +
                                            "                ERTESITES_DATUM_IDO     DATETIME NOT NULL,\r\n" +
                                            "                DATUM_IDO               DATETIME NOT NULL,\r\n" +
                                            "                D                       SMALLINT NOT NULL\r\n" +
                                            "                );");

                    _SQLCommandTextList.Add("ALTER TABLE ERTESITES ADD CONSTRAINT PK_ERTESITES PRIMARY KEY (ID)");
                    // This constraint needs ESZKOZ with ID as its key. Deleting an ESZKOZ row sets
                    // ESZKOZ_ID to its default, and updating ESZKOZ.ID cascades here.
                    _SQLCommandTextList.Add("ALTER TABLE ERTESITES ADD CONSTRAINT FK_ERTESITES FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                    // The descending indexes on DATUM_IDO and VERZIO suit descending ORDER BY and
                    // MAX lookups on these two columns.
                    _SQLCommandTextList.Add(string.Format("CREATE DESCENDING INDEX ERTESITES_IDX1 ON ERTESITES (DATUM_IDO);"));
                    _SQLCommandTextList.Add(string.Format("CREATE DESCENDING INDEX ERTESITES_IDX2 ON ERTESITES (VERZIO);"));

                    // ID is taken from GEN_ERTESITES_ID only when the insert leaves it NULL, so
                    // SP_I_ERTESITES, which passes its own ID, does not draw a second value.
                    // VERZIO is overwritten on every insert whatever the caller passed. Example:
                    // with both generators at 0, an insert without an ID gets ID 1 and VERZIO 1.
                    _SQLCommandTextList.Add("CREATE TRIGGER ERTESITES_BI FOR ERTESITES\r\n" +
                                            "                ACTIVE BEFORE INSERT POSITION 0\r\n" +
                                            "                AS\r\n" +
                                            "                BEGIN\r\n" +
                                            "                IF (NEW.ID IS NULL) THEN\r\n" +
                                            "                    NEW.ID = GEN_ID(GEN_ERTESITES_ID,1);   \r\n" +
                                            "                NEW.VERZIO = GEN_ID(GEN_ERTESITES_VERZIO,1);            \r\n" +
                                            "                END");

                    // An update that leaves VERZIO as it was gets the next GEN_ERTESITES_VERZIO
                    // value. An update that sets VERZIO to a different value keeps that value.
                    // Example: a row at VERZIO 3 whose only change is D gets 12 if the generator
                    // stood at 11.
                    _SQLCommandTextList.Add("CREATE TRIGGER ERTESITES_BU FOR ERTESITES\r\n" +
                                            "                ACTIVE BEFORE UPDATE POSITION 0\r\n" +
                                            "                AS\r\n" +
                                            "                BEGIN\r\n" +
                                            "                IF (OLD.VERZIO = NEW.VERZIO) THEN\r\n" +
                                            "                    NEW.VERZIO = GEN_ID(GEN_ERTESITES_VERZIO,1);  \r\n" +
                                            "                END");

                    // WITH GRANT OPTION lets BABILON pass these rights on to other users.
                    _SQLCommandTextList.Add("GRANT ALL ON ERTESITES TO BABILON WITH GRANT OPTION");

                    // A failure in any statement of the list ends the step in the catch, and no
                    // later statement of the list is reached from this call.
                    _DBPort.ExecuteCommandList(_SQLCommandTextList.GetEnumerator());
                }
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ERTESITES_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ERTESITES_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception exception)
            {
                _rollback();
                LogException(exception, "ERTESITES_TABLA_LETREHOZAS", "Hiba az ERTESITES tábla létrehozásakor");
                throw new DBException(exception);
            }
        }

        /// <summary>
        /// Creates FELHASZNALO_ERTESITES, which SP_I_ERTESITES fills with one row per qualifying
        /// user for each ERTESITES row. It uses the same generator and trigger pattern as
        /// ERTESITES. The foreign key on ERTESITES_ID requires ERTESITES_TABLA_LETREHOZAS to have
        /// run first.
        /// </summary>
        public void FELHASZNALO_ERTESITES_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "FELHASZNALO_ERTESITES tábla létrehozása");
                _beginTransaction(true);
                {
                    List<string> _SQLCommandTextList = new List<string>();

                    _SQLCommandTextList.Add("CREATE GENERATOR GEN_FELHASZNALO_ERTESITES_ID");
                    _SQLCommandTextList.Add("SET GENERATOR GEN_FELHASZNALO_ERTESITES_ID TO 0");
                    // The version generator is named with _VER, not _VERZIO, and the triggers
                    // below must use exactly this name.
                    _SQLCommandTextList.Add("CREATE GENERATOR GEN_FELHASZNALO_ERTESITES_VER");
                    _SQLCommandTextList.Add("SET GENERATOR GEN_FELHASZNALO_ERTESITES_VER TO 0");

                    // EMAIL_DATUM_IDO, SMS_DATUM_IDO and OLVASVA_DATUM_IDO are nullable, and
                    // SP_I_ERTESITES leaves them unset. EMAIL_ALLAPOT and SMS_ALLAPOT are NOT NULL
                    // and receive that procedure's SMALLINT state values.
                    _SQLCommandTextList.Add("CREATE TABLE FELHASZNALO_ERTESITES (\r\n" +
                                            "                ID                      INT32 NOT NULL,\r\n" +
                                            "                ERTESITES_ID            INT32 NOT NULL,\r\n" +
                                            "                FELHASZNALO_ID          INT32 NOT NULL,\r\n" +
                                            "                EMAIL_ALLAPOT           BYTE NOT NULL,\r\n" +
                                            "                EMAIL_DATUM_IDO         DATETIME,\r\n" +
                                            "                SMS_ALLAPOT             BYTE NOT NULL,\r\n" +
                                            "                SMS_DATUM_IDO           DATETIME,\r\n" +
                                            "                OLVASVA_DATUM_IDO       DATETIME,\r\n" +
                                            "                VERZIO                  UINT32 NOT NULL,\r\n" +
                                            "                D                       SMALLINT NOT NULL\r\n" +
                                            "                );");

                    _SQLCommandTextList.Add("ALTER TABLE FELHASZNALO_ERTESITES ADD CONSTRAINT PK_FELHASZNALO_ERTESITES PRIMARY KEY (ID)");
                    // Both foreign keys use SET DEFAULT on delete, so removing an ERTESITES or
                    // FELHASZNALO row requires the default of the referencing column to match an
                    // existing key.
                    _SQLCommandTextList.Add("ALTER TABLE FELHASZNALO_ERTESITES ADD CONSTRAINT FK_FELHASZNALO_ERTESITES_1 FOREIGN KEY (ERTESITES_ID) REFERENCES ERTESITES (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                    _SQLCommandTextList.Add("ALTER TABLE FELHASZNALO_ERTESITES ADD CONSTRAINT FK_FELHASZNALO_ERTESITES_2 FOREIGN KEY (FELHASZNALO_ID) REFERENCES FELHASZNALO (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                    _SQLCommandTextList.Add(string.Format("CREATE DESCENDING INDEX FELHASZNALO_ERTESITES_IDX1 ON FELHASZNALO_ERTESITES (VERZIO);"));

                    // Same rule as ERTESITES_BI: ID comes from GEN_FELHASZNALO_ERTESITES_ID only
                    // when it is NULL, and VERZIO always comes from GEN_FELHASZNALO_ERTESITES_VER.
                    _SQLCommandTextList.Add("CREATE TRIGGER FELHASZNALO_ERTESITES_BI FOR FELHASZNALO_ERTESITES\r\n" +
                                            "                ACTIVE BEFORE INSERT POSITION 0\r\n" +
                                            "                AS\r\n" +
                                            "                BEGIN\r\n" +
                                            "                IF (NEW.ID IS NULL) THEN\r\n" +
                                            "                    NEW.ID = GEN_ID(GEN_FELHASZNALO_ERTESITES_ID,1);   \r\n" +
                                            "                NEW.VERZIO = GEN_ID(GEN_FELHASZNALO_ERTESITES_VER,1);            \r\n" +
                                            "                END");

                    // As with ERTESITES_BU, an update that leaves VERZIO unchanged is given the
                    // next version value.
                    _SQLCommandTextList.Add("CREATE TRIGGER FELHASZNALO_ERTESITES_BU FOR FELHASZNALO_ERTESITES\r\n" +
                                            "                ACTIVE BEFORE UPDATE POSITION 0\r\n" +
                                            "                AS\r\n" +
                                            "                BEGIN\r\n" +
                                            "                IF (OLD.VERZIO = NEW.VERZIO) THEN\r\n" +
                                            "                    NEW.VERZIO = GEN_ID(GEN_FELHASZNALO_ERTESITES_VER,1);  \r\n" +
                                            "                END");

                    _SQLCommandTextList.Add("GRANT ALL ON FELHASZNALO_ERTESITES TO BABILON WITH GRANT OPTION");

                    _DBPort.ExecuteCommandList(_SQLCommandTextList.GetEnumerator());
                }
                // The step is registered in the same try as the DDL, so a failure while recording
                // it rolls back as well.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FELHASZNALO_ERTESITES_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FELHASZNALO_ERTESITES_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception exception)
            {
                _rollback();
                LogException(exception, "FELHASZNALO_ERTESITES_TABLA_LETREHOZAS", "Hiba a FELHASZNALO_ERTESITES tábla létrehozásakor");
                throw new DBException(exception);
            }
        }

        #endregion

        /// <summary>
        /// Creates SP_I_ERTESITES. It writes one ERTESITES row for an event on a device and one
        /// FELHASZNALO_ERTESITES row for each user linked to that device, then returns the new
        /// ERTESITES ID through SUSPEND. It needs both tables and the GEN_ERTESITES_ID and
        /// GEN_FELHASZNALO_ERTESITES_ID generators created by the two table steps.
        /// </summary>
        public void SP_I_ERTESITES_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "SP_I_ERTESITES tárolt eljárás létrehozása");
                _beginTransaction(true);
                {
                    // current_timestamp is read once from RDB$DATABASE into VAR_NOW and stored as
                    // DATUM_IDO, while ERTESITES_DATUM_IDO comes from the caller. The ID drawn
                    // from gen_ertesites_id becomes ERTESITES_ID in every user row. Neither insert
                    // lists VERZIO, so the BI triggers supply it. The per-user e-mail and SMS
                    // decision and the counter update work as in SP_I_HIBALISTA_2, but the results
                    // go into FELHASZNALO_ERTESITES instead of HIBALISTA.
                    string _SQLCommandText = string.Format("CREATE PROCEDURE SP_I_ERTESITES (\r\n" +
                                                            "    PAR_ESZKOZ_ID INTEGER,\r\n" +
                                                            "    PAR_TIPUS INTEGER,   \r\n" +
                                                            "    PAR_UZENET VARCHAR(1000),   \r\n" +
                                                            "    PAR_SMS_UZENET VARCHAR(1000),   \r\n" +
                                                            "    PAR_ERTESITES_DATUM_IDO TIMESTAMP,\r\n" +
                                                            "    PAR_ERT_ALL_NINCS_KULDVE SMALLINT,\r\n" +
                                                            "    PAR_ERT_ALL_KULDENI_KELL SMALLINT,\r\n" +
                                                            "    PAR_KULDOTT_SMS_DARAB_NEV VARCHAR(1000),\r\n" +
                                                            "    PAR_KULDOTT_SMS_HATAR_NEV VARCHAR(1000))\r\n" +
                                                            "RETURNS (\r\n" +
                                                            "    ID INTEGER)\r\n" +
                                                            "AS\r\n" +
                                                            "DECLARE VARIABLE VAR_FELHASZNALO_ID INTEGER;\r\n" +
                                                            "DECLARE VARIABLE VAR_FELHASZNALO_EMAIL_ERTESITES SMALLINT;\r\n" +
                                                            "DECLARE VARIABLE VAR_FELHASZNALO_SMS_ERTESITES SMALLINT;\r\n" +
                                                            "DECLARE VARIABLE VAR_REL_ID INTEGER;\r\n" +
                                                            "DECLARE VARIABLE VAR_EMAIL CHAR(1);\r\n" +
                                                            "DECLARE VARIABLE VAR_SMS CHAR(1);\r\n" +
                                                            "DECLARE VARIABLE VAR_EMAIL_ERTESITES_ALLAPOT SMALLINT;\r\n" +
                                                            "DECLARE VARIABLE VAR_SMS_ERTESITES_ALLAPOT SMALLINT;\r\n" +
                                                            "DECLARE VARIABLE VAR_KULDOTT_SMS_DARAB_ERTEK VARCHAR(1000);\r\n" +
                                                            "DECLARE VARIABLE VAR_KULDOTT_SMS_HATAR_ERTEK VARCHAR(1000);\r\n" +
                                                            "DECLARE VARIABLE VAR_FELHASZNALO_ERTESITES_ID INTEGER;\r\n" +
                                                            "DECLARE VARIABLE VAR_NOW TIMESTAMP;\r\n" +
                                                            "begin\r\n" +
                                                            "    select current_timestamp from rdb$database into :var_now;\r\n" +
                                                            "    ID = gen_id(gen_ertesites_id,1);\r\n" +
                                                            "    insert into ERTESITES (id, eszkoz_id, tipus, uzenet, sms_uzenet, ertesites_datum_ido, datum_ido, d)\r\n" +
                                                            "    values (:ID, :par_eszkoz_id, :par_tipus, :par_uzenet, :par_sms_uzenet, :par_ertesites_datum_ido, :var_now, 0);\r\n" +
                                                            "\r\n" +
                                                            "    for select t1.id, t1.felhasznalo_id, t2.email_ertesites, t2.sms_ertesites from rel_eszkoz_felhasznalo t1\r\n" +
                                                            "    inner join felhasznalo t2 on (t1.felhasznalo_id = t2.id)\r\n" +
                                                            "    where ((t1.eszkoz_id = :par_eszkoz_id) and (t1.d = 0) and (t2.d = 0))\r\n" +
                                                            "    into :var_rel_id, :var_felhasznalo_id, :var_felhasznalo_email_ertesites, :var_felhasznalo_sms_ertesites\r\n" +
                                                            "    do begin\r\n" +
                                                            "        VAR_EMAIL_ERTESITES_ALLAPOT = :PAR_ERT_ALL_NINCS_KULDVE;\r\n" +
                                                            "        VAR_SMS_ERTESITES_ALLAPOT = :PAR_ERT_ALL_NINCS_KULDVE;\r\n" +
                                                            "        select t1.email, t1.sms from eszkoz_felh_ert t1\r\n" +
                                                            "        where ((t1.rel_eszkoz_felhasznalo_id = :var_rel_id) and (t1.ertesites_tipus = :par_tipus)) into :VAR_EMAIL, :VAR_SMS;\r\n" +
                                                            "        if ((:var_felhasznalo_email_ertesites > 0) and (:VAR_EMAIL = 'T')) THEN\r\n" +
                                                            "            VAR_EMAIL_ERTESITES_ALLAPOT = :PAR_ERT_ALL_KULDENI_KELL;\r\n" +
                                                            "        \r\n" +
                                                            "        if ((:VAR_FELHASZNALO_SMS_ERTESITES > 0) and (:VAR_SMS = 'T')) THEN\r\n" +
                                                            "             BEGIN\r\n" +
                                                            "                select t1.ertek from beallitas_pc t1 where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_DARAB_NEV) into :VAR_KULDOTT_SMS_DARAB_ERTEK;\r\n" +
                                                            "                select t1.ertek from beallitas_pc t1 where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_HATAR_NEV) into :VAR_KULDOTT_SMS_HATAR_ERTEK;\r\n" +
                                                            "                if (CAST(:VAR_KULDOTT_SMS_DARAB_ERTEK as INTEGER) < CAST(:VAR_KULDOTT_SMS_HATAR_ERTEK as INTEGER)) THEN\r\n" +
                                                            "                    BEGIN\r\n" +
                                                            "                        VAR_SMS_ERTESITES_ALLAPOT = :PAR_ERT_ALL_KULDENI_KELL;\r\n" +
                                                            "                        update beallitas_pc t1 set t1.ertek = CAST((CAST(:VAR_KULDOTT_SMS_DARAB_ERTEK as INTEGER) + 1) as VARCHAR(1000))\r\n" +
                                                            "                        where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_DARAB_NEV);\r\n" +
                                                            "                    END\r\n" +
                                                            "             END\r\n" +
                                                            "        \r\n" +
                                                            "        VAR_FELHASZNALO_ERTESITES_ID = gen_id(gen_felhasznalo_ertesites_id,1);\r\n" +
                                                            "        insert into FELHASZNALO_ERTESITES (id, ertesites_id, felhasznalo_id, email_allapot, sms_allapot, d)\r\n" +
                                                            "        values (:VAR_FELHASZNALO_ERTESITES_ID, :ID, :var_felhasznalo_id, :VAR_EMAIL_ERTESITES_ALLAPOT, :VAR_SMS_ERTESITES_ALLAPOT, 0);\r\n" +
                                                            "    end\r\n" +
                                                            "    suspend;\r\n" +
                                                            "END");
                    // Example: a linked user with EMAIL_ERTESITES 1 and SMS_ERTESITES 0, whose
                    // ESZKOZ_FELH_ERT row for PAR_TIPUS has EMAIL 'T' and SMS 'T', gets
                    // EMAIL_ALLAPOT = PAR_ERT_ALL_KULDENI_KELL and SMS_ALLAPOT =
                    // PAR_ERT_ALL_NINCS_KULDVE. The SMS counter in BEALLITAS_PC is neither read
                    // nor changed for that user.
                    _DBPort.ExecuteCommand(_SQLCommandText, false, 10);
                }
                {
                    // Execute rights are granted in the same transaction that creates the
                    // procedure.
                    string _SQLCommandText = string.Format("GRANT EXECUTE ON PROCEDURE SP_I_ERTESITES TO BABILON");
                    _DBPort.ExecuteCommand(_SQLCommandText, false, 10);
                }
                // Registering this step marks SP_I_ERTESITES as created, so the step is tied to
                // its AdatbazisAzonosito value like the table steps before it.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_ERTESITES_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_ERTESITES_LETREHOZAS sikeres");
            }
            catch (Exception exception)
            {
                // The rollback covers both the CREATE PROCEDURE and the grant, because both ran
                // after the same _beginTransaction call.
                _rollback();
                LogException(exception, "SP_I_ERTESITES_LETREHOZAS", "Hiba az SP_I_ERTESITES_LETREHOZAS eljárásban");
                throw new DBException(exception);
            }
        }
    }
}
