/*
 * Schema-upgrade steps for a Firebird database. Each public method does one step: it alters the
 * SP_GET_VERZIOK stored procedure, creates a table, procedure, trigger, column or index, or fills
 * new columns with data. Then it records the step through AdatbazisVerzioRegisztacio. Every method
 * has the same shape: a debug log, _beginTransaction(true), one or more SQL commands through
 * _DBPort, registration, _commit and an information log. On any exception it calls _rollback, logs
 * through LogException and throws a DBException built from the caught exception. Some steps need
 * earlier ones: the two initialization methods need what their creation partners made, and
 * SP_GET_FELHASZNALO_CSATOLO selects from SP_GET_CSATOLO_GYEREK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using TalsaTix.Log;
using TalsaTix.Database;
using TalsaTix.Devices;


namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        #region Eljárások
        /// <summary>
        /// == ez az eljárás a SP_GET_VERZIOK tárolt eljárását a legújabb verzióra igazítja
        /// </summary>
        public void SP_GET_VERZIOK_FRISSITES_5()
        {
            // Replaces the body of SP_GET_VERZIOK with one that returns one row per name: a
            // running ID, the name in NEV and, in ERTEK, the current value of that name's version
            // generator. The REL_ triggers created further down advance gen_eszkoz_verzio,
            // gen_jarmu_verzio and gen_vendeg_verzio, and this procedure reports those same
            // generators.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_GET_VERZIOK tárolt eljárás frissítése ötödször");

                // Opens the transaction that the _commit below or the _rollback in the catch
                // closes. The ALTER, the GRANT and the version registration are all called between
                // these two points.
                _beginTransaction(true);

                #region SP_GET_VERZIOK tárolt eljárás
                // Each block sets NEV and ERTEK, emits the row with suspend, then increments ID,
                // so rows come out numbered from 0 in the order written. CSATORNA is 0, KARTYA is
                // 8, and JARMU is the 28th and last row, with ID 27. ID is only the position, so a
                // block inserted in the middle renumbers every later row. gen_id(g, 0) reads a
                // generator without advancing it. String.Format gets no arguments here, so the
                // text passes through unchanged as long as it has no braces.
                string spsql = String.Format("ALTER PROCEDURE SP_GET_VERZIOK \r\n" + 
                                            "RETURNS (\r\n" +
                                            "    ID INTEGER,\r\n" +
                                            "    NEV VARCHAR(32),\r\n" +
                                            "    ERTEK BIGINT)\r\n" +
                                            "AS\r\n" +
                                            "begin\r\n" +
                                            "     ID = 0;\r\n" +
                                            "     NEV = 'CSATORNA';\r\n" +
                                            "     ERTEK =  gen_id(gen_csatorna_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'ESZKOZ';\r\n" +
                                            "     ERTEK =  gen_id(gen_eszkoz_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'BEALLITAS';\r\n" +
                                            "     ERTEK =  gen_id(gen_beallitas_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'FELHASZNALO_CSOPORT';\r\n" +
                                            "     ERTEK =  gen_id(gen_felhasznalo_csoport_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'FELHASZNALO';\r\n" +
                                            "     ERTEK =  gen_id(gen_felhasznalo_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'PROGRAM_BEALLITAS';\r\n" +
                                            "     ERTEK =  gen_id(gen_program_beallitas_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'KARTYA_CSOPORT';\r\n" +
                                            "     ERTEK =  gen_id(gen_kartya_csoport_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'KARTYA_CSOPORT_ESZKOZ';\r\n" +
                                            "     ERTEK =  gen_id(gen_kartya_csoport_verzio_e,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'KARTYA';\r\n" +
                                            "     ERTEK =  gen_id(gen_kartya_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'KARTYA_ESZKOZ';\r\n" +
                                            "     ERTEK =  gen_id(gen_kartya_verzio_eszkoz,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'KARTYA_INDEX_ESZKOZ';\r\n" +
                                            "     ERTEK =  gen_id(gen_kartya_index_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'BENTLEVO';\r\n" +
                                            "     ERTEK =  gen_id(gen_bentlevo_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'BENTLEVO_ESZKOZ';\r\n" +
                                            "     ERTEK =  gen_id(gen_bentlevo_verzio_eszkoz,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'TULAJDONSAG';\r\n" +
                                            "     ERTEK =  gen_id(gen_tulajdonsag_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'VENDEG_CSOPORT';\r\n" +
                                            "     ERTEK =  gen_id(gen_vendeg_csoport_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'VENDEG';\r\n" +
                                            "     ERTEK =  gen_id(gen_vendeg_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID +1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'ZONA';\r\n" +
                                            "     ERTEK =  gen_id(gen_zona_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'PARANCS';\r\n" +
                                            "     ERTEK =  gen_id(gen_parancs_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'STRUKTURA';\r\n" +
                                            "     ERTEK =  gen_id(gen_struktura_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "     \r\n" +
                                            "     NEV = 'HIBALISTA';\r\n" +
                                            "     ERTEK =  gen_id(gen_hibalista_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'MERO_MODUL';\r\n" +
                                            "     ERTEK =  gen_id(gen_mero_modul_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'BEALLITAS_PC';\r\n" +
                                            "     ERTEK =  gen_id(gen_beallitas_pc_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'TERULET';\r\n" +
                                            "     ERTEK =  gen_id(gen_terulet_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'ERTESITES';\r\n" +
                                            "     ERTEK =  gen_id(gen_ertesites_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'FELHASZNALO_ERTESITES';\r\n" +
                                            "     ERTEK =  gen_id(gen_felhasznalo_ertesites_ver,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'UTVONAL_CSOMOPONT';\r\n" +
                                            "     ERTEK =  gen_id(gen_utvonal_csomopont_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'UTVONAL';\r\n" +
                                            "     ERTEK =  gen_id(gen_utvonal_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "\r\n" +
                                            "     NEV = 'JARMU';\r\n" +
                                            "     ERTEK =  gen_id(gen_jarmu_verzio,0);\r\n" +
                                            "     suspend;\r\n" +
                                            "     ID = ID + 1;\r\n" +
                                            "END"
                                            );


                // ALTER PROCEDURE needs SP_GET_VERZIOK to exist already, and it needs every
                // generator named in the body. If one is missing, the command throws and the catch
                // rolls back.
                _DBPort.ExecuteCommand(spsql);

                #endregion
                #region SP_GET_VERZIOK tárolt eljárás jogosultság beállítás
                // The execute right is sent as a command of its own, since each ExecuteCommand
                // call here carries one statement.
                string spsql2 = String.Format("GRANT EXECUTE ON PROCEDURE SP_GET_VERZIOK TO BABILON");

                _DBPort.ExecuteCommand(spsql2);

                #endregion

                // Registration is called before _commit, so an exception thrown while registering
                // still reaches the catch and its _rollback.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_GET_VERZIOK_FRISSITES_5);

                _commit();

                // This is logged only after _commit has returned, so the message appears only for
                // a committed step.
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_GET_VERZIOK_FRISSITES_5 sikeres");
            }
            catch (Exception ex)
            {
                // The rollback comes first, so the transaction opened above is closed before
                // logging and throwing.
                _rollback();

                LogException(ex, "SP_GET_VERZIOK_FRISSITES_5", "Hiba az SP_GET_VERZIOK tárolt eljárás frissítésekor");
                // Callers of every step in this file see a DBException constructed from the caught
                // exception, not the raw database exception.
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// Létrehozza a REL_ESZKOZ_JARMU táblát 
        /// </summary>
        public void REL_ESZKOZ_JARMU_TABLA_LETREHOZAS()
        {
            // Creates the REL_ESZKOZ_JARMU link table between ESZKOZ and JARMU, together with its
            // ID generator, keys, two version-bumping triggers and the BABILON grant. All of these
            // go through one ordered command list. Each row pairs one ESZKOZ_ID with one JARMU_ID
            // from KEZDO_DATUM_IDO to an optional VEG_DATUM_IDO.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "REL_ESZKOZ_JARMU tábla létrehozása");

                _beginTransaction(true);

                List<string> sqlList = new List<string>();

                // The generator has to exist before the trigger that calls GEN_ID on it is
                // created. Setting it to 0 makes the first generated ID 1.
                sqlList.Add("CREATE GENERATOR GEN_REL_ESZKOZ_JARMU_ID");
                sqlList.Add("SET GENERATOR GEN_REL_ESZKOZ_JARMU_ID TO 0");

                // VEG_DATUM_IDO is the only nullable column. A NULL there is what the AFTER UPDATE
                // trigger treats as a link that is still open.
                sqlList.Add("CREATE TABLE REL_ESZKOZ_JARMU (\r\n" +
                   "                   ID                      INT32    NOT NULL,\r\n" +
                   "                   ESZKOZ_ID               UINT32   NOT NULL,\r\n" +
                   "                   JARMU_ID                INT32    NOT NULL,\r\n" +
                   "                   KEZDO_DATUM_IDO         DATETIME NOT NULL,\r\n" +
                   "                   VEG_DATUM_IDO           DATETIME\r\n" +
                   "                   );");

                // Constraints are added after CREATE TABLE, and both foreign keys need the ESZKOZ
                // and JARMU tables to exist.
                sqlList.Add("ALTER TABLE REL_ESZKOZ_JARMU ADD CONSTRAINT PK_REL_ESZKOZ_JARMU PRIMARY KEY (ID)");
                // ON UPDATE CASCADE copies a changed parent ID into this table. ON DELETE SET
                // DEFAULT replaces the reference with the column default when the parent row is
                // deleted.
                sqlList.Add("ALTER TABLE REL_ESZKOZ_JARMU ADD CONSTRAINT FK_REL_ESZKOZ_JARMU_1 FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                sqlList.Add("ALTER TABLE REL_ESZKOZ_JARMU ADD CONSTRAINT FK_REL_ESZKOZ_JARMU_2 FOREIGN KEY (JARMU_ID) REFERENCES JARMU (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");


                //ESZKÖZ jármű triggerek
                sqlList.Add("CREATE TRIGGER REL_ESZKOZ_JARMU_BI FOR REL_ESZKOZ_JARMU\r\n" +
                   "                   ACTIVE BEFORE INSERT POSITION 0\r\n" +
                   "                   AS\r\n" +
                   "                   BEGIN\r\n" +
                   "                   IF (NEW.ID IS NULL) THEN\r\n" +
                   "                       NEW.ID = GEN_ID(GEN_REL_ESZKOZ_JARMU_ID,1);                      \r\n" +
                   "                   UPDATE ESZKOZ t1 set t1.verzio = gen_id(gen_eszkoz_verzio,1) where t1.id = new.eszkoz_id;                 \r\n" +
                   "                   UPDATE JARMU t1 set t1.verzio = gen_id(gen_jarmu_verzio,1) where t1.id = new.jarmu_id;                             \r\n" +
                   "                   END"
                   );

                // In the BEFORE INSERT trigger above, the IF covers only the ID assignment, so its
                // two UPDATEs run on every insert and stamp the linked ESZKOZ and JARMU rows with
                // fresh versions. This AFTER UPDATE trigger bumps the same two versions only when
                // VEG_DATUM_IDO changes from NULL to a value. Any other update, including changing
                // an end time that is already set, bumps nothing.
                sqlList.Add("CREATE TRIGGER REL_ESZKOZ_JARMU_AU FOR REL_ESZKOZ_JARMU\r\n" +
                   "                   ACTIVE AFTER UPDATE POSITION 0\r\n" +
                   "                   AS\r\n" +
                   "                   BEGIN\r\n" +
                   "                   IF (OLD.VEG_DATUM_IDO is null and NEW.VEG_DATUM_IDO is not null) THEN\r\n" +
                   "                   BEGIN\r\n" +
                   "                        UPDATE ESZKOZ t1 set t1.verzio = gen_id(gen_eszkoz_verzio,1) where t1.id = new.eszkoz_id;\r\n" +
                   "                        UPDATE JARMU t1 set t1.verzio = gen_id(gen_jarmu_verzio,1) where t1.id = new.jarmu_id;\r\n" +
                   "                   END\r\n" +
                   "                   END");
                //jogosultság beállítása

                sqlList.Add("GRANT ALL ON REL_ESZKOZ_JARMU TO BABILON WITH GRANT OPTION");

                // The enumerator yields the statements in the order they were added: generator,
                // table, keys, triggers, then the grant.
                _DBPort.ExecuteCommandList(sqlList.GetEnumerator());

                // The step's identifier is registered only after every command in the list has
                // gone through without an exception.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_ESZKOZ_JARMU_TABLA_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_ESZKOZ_JARMU_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "REL_ESZKOZ_JARMU_TABLA_LETREHOZAS", "Hiba a REL_ESZKOZ_JARMU tábla létrehozásakor");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// Létrehozza a REL_VENDEG_JARMU táblát 
        /// </summary>
        public void REL_VENDEG_JARMU_TABLA_LETREHOZAS()
        {
            // Same layout as REL_ESZKOZ_JARMU_TABLA_LETREHOZAS, but it links VENDEG to JARMU.
            // VENDEG_ID is INT32 here, and the triggers advance gen_VENDEG_verzio and
            // gen_jarmu_verzio.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "REL_VENDEG_JARMU tábla létrehozása");

                _beginTransaction(true);

                List<string> sqlList = new List<string>();

                // Running this step a second time fails at this first command, because the
                // generator name already exists, and control goes to the catch.
                sqlList.Add("CREATE GENERATOR GEN_REL_VENDEG_JARMU_ID");
                sqlList.Add("SET GENERATOR GEN_REL_VENDEG_JARMU_ID TO 0");

                sqlList.Add("CREATE TABLE REL_VENDEG_JARMU (\r\n" +
                   "                   ID                      INT32    NOT NULL,\r\n" +
                   "                   VENDEG_ID               INT32   NOT NULL,\r\n" +
                   "                   JARMU_ID                INT32    NOT NULL,\r\n" +
                   "                   KEZDO_DATUM_IDO         DATETIME NOT NULL,\r\n" +
                   "                   VEG_DATUM_IDO           DATETIME\r\n" +
                   "                   );");

                // The primary key is on the generated ID only, so the same VENDEG_ID and JARMU_ID
                // pair may appear in several rows, for example for separate periods.
                sqlList.Add("ALTER TABLE REL_VENDEG_JARMU ADD CONSTRAINT PK_REL_VENDEG_JARMU PRIMARY KEY (ID)");
                // Both foreign keys need the VENDEG and JARMU tables, and they use the same delete
                // and update rules as REL_ESZKOZ_JARMU.
                sqlList.Add("ALTER TABLE REL_VENDEG_JARMU ADD CONSTRAINT FK_REL_VENDEG_JARMU_1 FOREIGN KEY (VENDEG_ID) REFERENCES VENDEG (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                sqlList.Add("ALTER TABLE REL_VENDEG_JARMU ADD CONSTRAINT FK_REL_VENDEG_JARMU_2 FOREIGN KEY (JARMU_ID) REFERENCES JARMU (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");

                //VENDEG jármű triggerek
                sqlList.Add("CREATE TRIGGER REL_VENDEG_JARMU_BI FOR REL_VENDEG_JARMU\r\n" +
                   "                   ACTIVE BEFORE INSERT POSITION 0\r\n" +
                   "                   AS\r\n" +
                   "                   BEGIN\r\n" +
                   "                   IF (NEW.ID IS NULL) THEN\r\n" +
                   "                       NEW.ID = GEN_ID(GEN_REL_VENDEG_JARMU_ID,1);                      \r\n" +

                   "                   UPDATE VENDEG t1 set t1.verzio = gen_id(gen_VENDEG_verzio,1) where t1.id = new.VENDEG_id;                 \r\n" +
                   "                   UPDATE JARMU t1 set t1.verzio = gen_id(gen_jarmu_verzio,1) where t1.id = new.jarmu_id;                             \r\n" +
                   "                   END"
                   );

                // Closing a link by setting VEG_DATUM_IDO from NULL to a timestamp advances both
                // versions once. A later update that keeps VEG_DATUM_IDO set does not.
                // gen_VENDEG_verzio is the same generator SP_GET_VERZIOK reads as
                // gen_vendeg_verzio, because unquoted Firebird names ignore case.
                sqlList.Add("CREATE TRIGGER REL_VENDEG_JARMU_AU FOR REL_VENDEG_JARMU\r\n" +
                   "                   ACTIVE AFTER UPDATE POSITION 0\r\n" +
                   "                   AS\r\n" +
                   "                   BEGIN\r\n" +
                   "                   IF (OLD.VEG_DATUM_IDO is null and NEW.VEG_DATUM_IDO is not null) THEN\r\n" +
                   "                   BEGIN\r\n" +
                   "                        UPDATE VENDEG t1 set t1.verzio = gen_id(gen_VENDEG_verzio,1) where t1.id = new.VENDEG_id;\r\n" +
                   "                        UPDATE JARMU t1 set t1.verzio = gen_id(gen_jarmu_verzio,1) where t1.id = new.jarmu_id;\r\n" +
                   "                   END\r\n" +
                   "                   END");
                //jogosultság beállítása

                sqlList.Add("GRANT ALL ON REL_VENDEG_JARMU TO BABILON WITH GRANT OPTION");

                // The VENDEG triggers can only be created once the table exists, which the list
                // order guarantees.
                _DBPort.ExecuteCommandList(sqlList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.REL_VENDEG_JARMU_TABLA_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> REL_VENDEG_JARMU_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "REL_VENDEG_JARMU_TABLA_LETREHOZAS", "Hiba a REL_VENDEG_JARMU tábla létrehozásakor");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// == Létrehozza az SP_GET_CSATOLO_GYEREK tárolt eljárást
        /// </summary>
        public void SP_GET_CSATOLO_GYEREK_LETREHOZAS()
        {
            // Creates a recursive selectable procedure that lists every descendant of one CSATOLO
            // row. It walks APA_ID links depth-first and emits each child before that child's own
            // descendants.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_GET_CSATOLO_GYEREK tárolt eljárás létrehozása");

                _beginTransaction(true);

                #region SP_GET_CSATOLO_GYEREK tárolt eljárás
                // Children are rows whose APA_ID equals the parameter and whose d column is 0. The
                // t1.id <> t1.apa_id test leaves out a row that is its own parent, which would
                // otherwise call the procedure again with the same id without end. The nested call
                // passes :id, which has just been set to the child's id. Example: if 1 has
                // children 2 and 3, and 2 has child 4, calling with 1 yields 2, 4, 3. The starting
                // id itself is never returned.
                string spsql = String.Format("\r\n" +
                                            "CREATE PROCEDURE SP_GET_CSATOLO_GYEREK (\r\n" +
                                            "    PAR_CSATOLO_ID INTEGER)\r\n" +
                                            "RETURNS (\r\n" +
                                            "    ID SMALLINT)\r\n" +
                                            "AS\r\n" +
                                            "DECLARE VARIABLE VAR_CSATOLO_ID SMALLINT;\r\n" +
                                            "DECLARE VARIABLE VAR_CSATOLO_ID_2 SMALLINT;\r\n" +
                                            "begin\r\n" +
                                            "  for select t1.id from csatolo t1 where (t1.apa_id = :PAR_CSATOLO_ID) and (t1.d = 0) and (t1.id <> t1.apa_id) into :VAR_CSATOLO_ID do\r\n" +
                                            "  begin\r\n" +
                                            "      ID = :VAR_CSATOLO_ID;\r\n" +
                                            "      suspend;\r\n" +
                                            "      for select t2.id from SP_GET_CSATOLO_GYEREK(:id) t2 into :VAR_CSATOLO_ID_2 do\r\n" +
                                            "      begin\r\n" +
                                            "         ID = :VAR_CSATOLO_ID_2;\r\n" +
                                            "         suspend;\r\n" +
                                            "      end\r\n" +
                                            "  end\r\n" +
                                            "END\r\n" +
                                            "");


                // CREATE PROCEDURE throws if a procedure with this name already exists, and the
                // step then rolls back.
                _DBPort.ExecuteCommand(spsql);

                #endregion
                #region SP_GET_CSATOLO_GYEREK tárolt eljárás jogosultság beállítás
                // Without this grant the BABILON user could not call the new procedure. That
                // includes calls made through SP_GET_FELHASZNALO_CSATOLO.
                string spsql2 = String.Format("GRANT EXECUTE ON PROCEDURE SP_GET_CSATOLO_GYEREK TO BABILON");

                _DBPort.ExecuteCommand(spsql2);

                #endregion

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_GET_CSATOLO_GYEREK_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_GET_CSATOLO_GYEREK_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "SP_GET_CSATOLO_GYEREK_LETREHOZAS", "Hiba az SP_GET_CSATOLO_GYEREK tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// == Létrehozza az SP_GET_FELHASZNALO_CSATOLO tárolt eljárást
        /// </summary>
        public void SP_GET_FELHASZNALO_CSATOLO_LETREHOZAS()
        {
            // Creates a procedure that returns the CSATOLO ids reachable from one FELHASZNALO.
            // These are each id linked to it in REL_FELHASZNALO_CSATOLO, each followed by all
            // descendants of that id from SP_GET_CSATOLO_GYEREK.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_GET_FELHASZNALO_CSATOLO tárolt eljárás létrehozása");

                _beginTransaction(true);

                #region SP_GET_FELHASZNALO_CSATOLO tárolt eljárás
                // SP_GET_CSATOLO_GYEREK must already exist, since this body selects from it. Ids
                // are not de-duplicated. If the user is linked to both 10 and its child 11, then
                // 11 comes out once as a direct link and again as a descendant of 10. A user with
                // no links returns no rows.
                string spsql = String.Format("\r\n" +
                                            "CREATE PROCEDURE SP_GET_FELHASZNALO_CSATOLO (\r\n" +
                                            "    PAR_FELHASZNALO_ID INTEGER)\r\n" +
                                            "RETURNS (\r\n" +
                                            "    ID SMALLINT)\r\n" +
                                            "AS\r\n" +
                                            "DECLARE VARIABLE VAR_CSATOLO_ID SMALLINT;\r\n" +
                                            "DECLARE VARIABLE VAR_CSATOLO_ID_2 SMALLINT;\r\n" +
                                            "begin\r\n" +
                                            "  for select t1.csatolo_id from rel_felhasznalo_csatolo t1 where (t1.felhasznalo_id = :par_felhasznalo_id) into :VAR_CSATOLO_ID do\r\n" +
                                            "  begin\r\n" +
                                            "      ID = :VAR_CSATOLO_ID;\r\n" +
                                            "      suspend;\r\n" +
                                            "      for select t2.id from SP_GET_CSATOLO_GYEREK(:VAR_CSATOLO_ID) t2 into :VAR_CSATOLO_ID_2 do\r\n" +
                                            "      begin\r\n" +
                                            "         ID = :VAR_CSATOLO_ID_2;\r\n" +
                                            "         suspend;\r\n" +
                                            "      end\r\n" +
                                            "  end\r\n" +
                                            "END\r\n" +
                                            "");


                _DBPort.ExecuteCommand(spsql);

                #endregion
                #region SP_GET_FELHASZNALO_CSATOLO tárolt eljárás jogosultság beállítás
                string spsql2 = String.Format("GRANT EXECUTE ON PROCEDURE SP_GET_FELHASZNALO_CSATOLO TO BABILON");

                _DBPort.ExecuteCommand(spsql2);

                #endregion

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_GET_FELHASZNALO_CSATOLO_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_GET_FELHASZNALO_CSATOLO_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "SP_GET_FELHASZNALO_CSATOLO_LETREHOZAS", "Hiba az SP_GET_FELHASZNALO_CSATOLO tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// == Létrehozza az ESZKOZ_SEGED tábla OLVASASI_INDEX, FILE_SORSZAM és REKORD_SORSZAM oszlopait
        /// </summary>
        public void ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_LETREHOZAS()
        {
            // Adds three BIGINT columns to ESZKOZ_SEGED, each NOT NULL with a default of -1, in
            // one command list. ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_INICIALIZALAS later fills
            // them from the naplo tables.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_SEGED tábla frissítése OLVASASI_INDEX oszloppal");

                _beginTransaction(true);

                List<string> sqlList = new List<string>();
                // The default -1 is what existing rows hold until the initialization step writes
                // over them. Rows it skips keep -1.
                sqlList.Add(String.Format("alter table ESZKOZ_SEGED add OLVASASI_INDEX BIGINT DEFAULT -1 NOT NULL"));
                sqlList.Add(String.Format("alter table ESZKOZ_SEGED add FILE_SORSZAM BIGINT DEFAULT -1 NOT NULL"));
                sqlList.Add(String.Format("alter table ESZKOZ_SEGED add REKORD_SORSZAM BIGINT DEFAULT -1 NOT NULL"));

                _DBPort.ExecuteCommandList(sqlList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_LETREHOZAS", "Hiba az ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// == Beállítja az ESZKOZ_SEGED tábla OLVASASI_INDEX, FILE_SORSZAM és REKORD_SORSZAM oszlopait
        /// </summary>
        public void ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_INICIALIZALAS()
        {
            // Fills OLVASASI_INDEX, FILE_SORSZAM and REKORD_SORSZAM for ESZKOZ_SEGED rows that
            // have utolso_naplo_file_id > 0. The values are read from naplo tables chosen by the
            // row's eszkoz_tipus_id. All reads run first. The updates are collected in sqlList and
            // run together after the loop, inside the same transaction bracket.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_INICIALIZALAS");

                _beginTransaction(true);

                List<string> sqlList = new List<string>();
                // The inner join drops ESZKOZ_SEGED rows that have no matching ESZKOZ. Rows with
                // utolso_naplo_file_id of 0 or less are never visited and keep -1 in all three
                // columns.
                string sql = String.Format("select t1.id, t1.eszkoz_id, t1.utolso_naplo_file_id, t1.utolso_naplo_rekord_id, t2.eszkoz_tipus_id from eszkoz_seged t1 inner join eszkoz t2 on (t1.eszkoz_id = t2.id) where t1.utolso_naplo_file_id > 0 ORDER BY t1.id");
                DataTable dataTable = DBPort.ReadDataTable(sql);

                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // uint.Parse, int.Parse and long.Parse throw on an empty or non-numeric value.
                    // That aborts the whole step through the catch, so no update from any row is
                    // run.
                    uint id = uint.Parse(dataRow["ID"].ToString());
                    uint eszkozId = uint.Parse(dataRow["ESZKOZ_ID"].ToString());

                    int eszkozTipusId = int.Parse(dataRow["eszkoz_tipus_id"].ToString());
                    long eszkozNaploFileId = long.Parse(dataRow["utolso_naplo_file_id"].ToString());
                    long eszkozNaploRekordId = long.Parse(dataRow["utolso_naplo_rekord_id"].ToString());

                    // Types 13 and 17 read only SORSZAM, from naplo_file_2. Every other type reads
                    // SORSZAM and READ_INDEX from naplo_file.
                    switch (eszkozTipusId)
                    {
                        case 13:
                        case 17:
                            {
                                // Example: ESZKOZ_SEGED row 5 of type 13, with
                                // utolso_naplo_file_id 42 whose naplo_file_2 row has sorszam 7,
                                // queues "update ... file_sorszam = 7 where t1.id = 5".
                                // OLVASASI_INDEX keeps -1 for these two types.
                                string sqlRead = String.Format("select t1.sorszam from naplo_file_2 t1 where t1.id ={0}", eszkozNaploFileId);
                                string sorszamString = DBPort.ReadOneData(sqlRead);

                                // If the value read is not a number, for example because the file
                                // row is missing, nothing is queued and FILE_SORSZAM keeps -1.
                                long sorszam;
                                if (long.TryParse(sorszamString, out sorszam))
                                {
                                    sqlList.Add(String.Format("update eszkoz_seged t1 set t1.file_sorszam = {0} where t1.id = {1}", sorszam, id));
                                }

                                break;
                            }

                        default:
                            {
                                // If no naplo_file row has this id, nothing is queued and both
                                // columns keep -1.
                                string sqlRead = String.Format("select t1.sorszam, t1.read_index from naplo_file t1 where t1.id = {0}", eszkozNaploFileId);

                                DataTable dataTableStatusz = DBPort.ReadDataTable(sqlRead);
                                if (dataTableStatusz.Rows.Count > 0)
                                {
                                    long sorszam = -1;
                                    // long.TryParse sets its out value to 0 when parsing fails, so
                                    // the -1 given here does not survive. A NULL SORSZAM or
                                    // READ_INDEX, whose ToString is empty, is stored as 0.
                                    long.TryParse(dataTableStatusz.Rows[0]["sorszam"].ToString(), out sorszam);

                                    long readIndex = -1;
                                    long.TryParse(dataTableStatusz.Rows[0]["read_index"].ToString(), out readIndex);

                                    // A single update sets both columns. For example, sorszam 7
                                    // and read_index 120 for row 5 give "olvasasi_index = 120,
                                    // file_sorszam = 7 where t1.id = 5".
                                    sqlList.Add(String.Format("update eszkoz_seged t1 set t1.olvasasi_index = {0}, t1.file_sorszam = {1} where t1.id = {2}", readIndex, sorszam, id));

                                }
                                break;
                            }
                    }

                    //Ha van rekord ID akkor berakjuk rekord sorszámot is
                    switch (eszkozTipusId)
                    {
                        // Only these eight types get REKORD_SORSZAM, so types such as 13 or 17
                        // keep -1 there. A row of type 2 can therefore queue two updates, one from
                        // each switch.
                        case 1:
                        case 2:
                        case 4:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 11:
                            {
                                // The record table's name comes from Parser.GetNaploTablaNev for
                                // the type and is placed into the SQL text. The id looked up is
                                // utolso_naplo_rekord_id. Unlike the naplo_file branch, a failed
                                // parse here queues nothing, so REKORD_SORSZAM keeps -1.
                                string sqlRead = String.Format("select t1.sorszam from {0} t1 where t1.id = {1}", Parser.GetNaploTablaNev(eszkozTipusId), eszkozNaploRekordId);
                                DataTable dataTableStatusz = DBPort.ReadDataTable(sqlRead);
                                if (dataTableStatusz.Rows.Count > 0)
                                {
                                    long sorszam = 0;
                                    if (long.TryParse(dataTableStatusz.Rows[0]["sorszam"].ToString(), out sorszam))
                                    {
                                        sqlList.Add(String.Format("update eszkoz_seged t1 set t1.rekord_sorszam = {0} where t1.id = {1}", sorszam, id));
                                    }
                                }
                                break;
                            }

                    }
                }

                // The queued updates run only after every read has finished. If no row qualified,
                // an empty list is passed.
                _DBPort.ExecuteCommandList(sqlList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_INICIALIZALAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_INICIALIZALAS", "Hiba az ESZKOZ_SEGED_TABLA_OLVASASI_INDEX_OSZLOP_INICIALIZALAS eljárásban");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// == Beállítja a kártya szabvány oszlopát, hogy ne legyen null
        /// </summary>
        public void KARTYA_SZABVANY_OSZLOP_NOT_NULL_LETREHOZAS()
        {
            // Makes KARTYA.SZABVANY NOT NULL with a single ALTER COLUMN and registers the step.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "KARTYA_SZABVANY_OSZLOP_NOT_NULL_LETREHOZAS");

                _beginTransaction(true);

                // Sets KARTYA.SZABVANY NOT NULL. Firebird 3 refuses updates of the system table, so
                // this is its own ALTER, which fails while a row still holds NULL in SZABVANY.
                string sql = String.Format(
                    "ALTER TABLE KARTYA ALTER COLUMN SZABVANY SET NOT NULL"
                    );

                _DBPort.ExecuteCommand(sql);

                // This is reached only if the ALTER returned without an exception. A failed ALTER
                // jumps straight to the catch, and the step is not registered.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_SZABVANY_OSZLOP_NOT_NULL_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> KARTYA_SZABVANY_OSZLOP_NOT_NULL_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "KARTYA_SZABVANY_OSZLOP_NOT_NULL_LETREHOZAS", "Hiba az KARTYA_SZABVANY_OSZLOP_NOT_NULL_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// == Létrehozza a kártya szám és szabvány indexet
        /// </summary>
        public void KARTYA_SZAM_SZABVANY_INDEX_LETREHOZAS()
        {
            // Creates a non-unique ascending index on KARTYA(SZAM, SZABVANY). Duplicate pairs are
            // still allowed. Filters on SZAM alone can use the index too, because SZAM is its
            // leading column.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "KARTYA_SZAM_SZABVANY_INDEX_LETREHOZAS");

                _beginTransaction(true);

                string sql = String.Format(
                    "CREATE ASCENDING INDEX KARTYA_SZAM_SZABVANY_IDX ON KARTYA (SZAM,SZABVANY);"
                    );

                // This throws if an index named KARTYA_SZAM_SZABVANY_IDX already exists, and the
                // catch then rolls back.
                _DBPort.ExecuteCommand(sql);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_SZAM_SZABVANY_INDEX_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> KARTYA_SZAM_SZABVANY_INDEX_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "KARTYA_SZAM_SZABVANY_INDEX_LETREHOZAS", "Hiba az KARTYA_SZAM_SZABVANY_INDEX_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// Létrehozza a CSATOLO_AI triggert
        /// </summary>
        public void CSATOLO_AI_TRIGGER_LETREHOZAS()
        {
            // Adds an AFTER INSERT trigger on CSATOLO. It copies every REL_FELHASZNALO_CSATOLO
            // link held on the new row's parent over to the new row.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CSATOLO_AI_TRIGGER létrehozása");

                _beginTransaction(true);

                List<string> sqlList = new List<string>();

                // Example: if FELHASZNALO 3 and 8 are linked to CSATOLO 10, inserting CSATOLO 15
                // with APA_ID 10 inserts (3, 15) and (8, 15). Only links to the direct parent are
                // read, so a parent with no links inserts nothing. Only felhasznalo_id and
                // csatolo_id are supplied, so any other column of rel_felhasznalo_csatolo gets its
                // default.
                sqlList.Add("CREATE TRIGGER CSATOLO_AI FOR CSATOLO\r\n"+
                            "ACTIVE AFTER INSERT POSITION 0\r\n"+
                            "AS\r\n"+
                            "DECLARE VARIABLE VAR_FELHASZNALO_ID INTEGER;\r\n"+
                            "BEGIN\r\n"+
                            "     for select t1.felhasznalo_id from rel_felhasznalo_csatolo t1\r\n"+
                            "     where (t1.csatolo_id = NEW.APA_ID) INTO :VAR_FELHASZNALO_ID do\r\n"+
                            "     begin\r\n"+
                            "        insert into rel_felhasznalo_csatolo(felhasznalo_id, csatolo_id)\r\n"+
                            "        values (:VAR_FELHASZNALO_ID, NEW.ID);\r\n"+
                            "     end\r\n"+
                            "END");

                // The single statement still goes through ExecuteCommandList, the same path the
                // multi-statement steps use.
                _DBPort.ExecuteCommandList(sqlList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CSATOLO_AI_TRIGGER_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CSATOLO_AI_TRIGGER_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "CSATOLO_AI_TRIGGER_LETREHOZAS", "Hiba a CSATOLO_AI_TRIGGER létrehozásakor");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// Létrehozza a CIM táblát 
        /// </summary>
        public void CIM_TABLA_LETREHOZAS()
        {
            // Creates the CIM table with generator GEN_CIM_ID, a primary key, a BEFORE INSERT
            // trigger that fills ID, and the BABILON grant, in that order.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CIM tábla létrehozása");

                _beginTransaction(true);

                List<string> sqlList = new List<string>();

                // Starting the generator at 0 makes the first generated ID 1. That keeps ID 0 free
                // for the row CIM_TABLA_INICIALIZALAS inserts.
                sqlList.Add("CREATE GENERATOR GEN_CIM_ID");
                sqlList.Add("SET GENERATOR GEN_CIM_ID TO 0");

                // All four columns are NOT NULL, so an empty address has to be stored with 0 and
                // empty strings rather than NULL, as the initialization row does.
                sqlList.Add("CREATE TABLE CIM (\r\n" +
                   "                   ID                      INT32 NOT NULL,                         \r\n" +
                   "                   IRANYITOSZAM            INT32 NOT NULL,                  \r\n" +
                   "                   VAROS                   STRING_250 NOT NULL,\r\n" +
                   "                   UTCA_HAZSZAM            STRING_250 NOT NULL                  \r\n" +
                   "                   );");

                sqlList.Add("ALTER TABLE CIM ADD CONSTRAINT PK_CIM PRIMARY KEY (ID)");

                sqlList.Add("CREATE TRIGGER CIM_BI FOR CIM\r\n" +
                   "                   ACTIVE BEFORE INSERT POSITION 0\r\n" +
                   "                   AS\r\n" +
                   "                   BEGIN\r\n" +
                   "                   IF (NEW.ID IS NULL) THEN\r\n" +
                   "                       NEW.ID = GEN_ID(GEN_CIM_ID,1);                    \r\n" +
                   "                   END"
                );

                //jogosultság beállítása

                sqlList.Add("GRANT ALL ON CIM TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(sqlList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CIM_TABLA_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CIM_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "CIM_TABLA_LETREHOZAS", "Hiba a CIM tábla létrehozásakor");
                throw new DBException(ex);
            }
        }
        /// <summary>
        /// Inicializálja a CIM táblát. A 0. rekordot belerakja.
        /// </summary>
        public void CIM_TABLA_INICIALIZALAS()
        {
            // Inserts the fixed CIM row with ID 0, IRANYITOSZAM 0 and empty VAROS and
            // UTCA_HAZSZAM. It needs the table made by CIM_TABLA_LETREHOZAS, and a second run
            // fails on the primary key.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CIM tábla inicializálása");

                _beginTransaction(true);

                List<string> sqlList = new List<string>();

                // The ID is given explicitly, so CIM_BI leaves it as it is and GEN_CIM_ID is not
                // advanced. Later inserts without an ID still start at 1.
                sqlList.Add("INSERT INTO CIM(ID, IRANYITOSZAM, VAROS, UTCA_HAZSZAM) VALUES (0, 0, '', '')");

                _DBPort.ExecuteCommandList(sqlList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CIM_TABLA_INICIALIZALAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CIM_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();

                LogException(ex, "CIM_TABLA_INICIALIZALAS", "Hiba a CIM tábla inicializálásakor");
                throw new DBException(ex);
            }
        }
       #endregion
    }
}
