/*
 * Applies database schema upgrade steps through _DBPort: each public method makes one change (a
 * table, an index, a column or a stored procedure). All but the two version-table methods also
 * record an AdatbazisAzonosito value, so the step can be recognised as done.
 * AdatbazisVerzioTablaLetrehozas builds ADATBAZIS_VERZIO, the table holding those records, and
 * AdatbazisVerzioLekerdezes reads back the stored AZONOSITO values, which a caller can compare
 * with the step ids. Every numbered step runs in the same order: debug log,
 * _beginTransaction(true), the SQL, AdatbazisVerzioRegisztacio, _commit, then an information log.
 * On any exception the method calls LogException, rolls back where it opened a transaction, and
 * rethrows the error wrapped in a DBException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TalsaTix.Database;
using TalsaTix.Log;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Az adatbázis kezelését megvalósító osztály
    /// </summary>    
    public partial class DM : ILog2, IDataProvider
    {
        #region 001. frissitéshez kellő tábla létrehozása

        /// <summary>
        /// A rendszer indulásakor ez a metódus fut le legelőször, létrehozza azt az adatbázis táblát, amelyben 
        /// minden adatbázis verzió frissítés tárolva lesz
        /// </summary>
        public void AdatbazisVerzioTablaLetrehozas()
        {
            // Unlike the numbered steps below, this method opens no transaction, calls no
            // _rollback on failure and registers no version id for the table itself.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ADATBAZIS_VERZIO tábla létrehozása");

                // The commands run in list order, so the generator must come before the trigger
                // that calls GEN_ID on it, and the table before its primary key, trigger and
                // grant.
                List<string> commands = new List<string>();
                commands.Add(@"CREATE GENERATOR GEN_ADATBAZIS_VERZIO_ID");
                // Starting the generator at 0 means the trigger's GEN_ID(...,1) gives 1 to the
                // first inserted row, 2 to the second, and so on.
                commands.Add(@"SET GENERATOR GEN_ADATBAZIS_VERZIO_ID TO 0");
                commands.Add(@"CREATE TABLE ADATBAZIS_VERZIO (
                ID           INT32 NOT NULL,
                AZONOSITO    INT32 NOT NULL,   
                DATUM_IDO    DATETIME NOT NULL    
                );");
                commands.Add(@"ALTER TABLE ADATBAZIS_VERZIO ADD CONSTRAINT PK_ADATBAZIS_VERZIO PRIMARY KEY (ID)");
                // The trigger fills ID only when the insert leaves it null, so an insert that
                // supplies its own ID keeps that value and does not advance the generator.
                commands.Add(@"CREATE TRIGGER ADATBAZIS_VERZIO_BI FOR ADATBAZIS_VERZIO
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ADATBAZIS_VERZIO_ID,1);
                END");
                // Gives the BABILON database user full rights on the new table, including the
                // right to pass them on to others.
                commands.Add(@"GRANT ALL ON ADATBAZIS_VERZIO TO BABILON WITH GRANT OPTION");

                // _DBPort receives the list's enumerator rather than the list, so it walks the
                // commands once, in the order they were added.
                _DBPort.ExecuteCommandList(commands.GetEnumerator());
            }
            catch (Exception ee)
            {
                // The original exception is logged under the method name before it is wrapped, so
                // its details reach the log even if the caller only looks at the DBException.
                LogException(ee, "AdatbazisVerzioTablaLetrehozas", "Hiba az adatbazis verzió tábla létrehozásakor");
                throw new DBException(ee);
            }
        }


        /// <summary>
        /// A beolvasott adatbázis azonosítókat tartalmzó táblából visszadja azon adatbázis azonosítókat,
        /// amelyek már verrehajtódtak az adatbázison
        /// </summary>
        /// <returns></returns>
        public List<int> AdatbazisVerzioLekerdezes()
        {
            // Read-only query: no transaction is opened here and nothing is rolled back on
            // failure.
            try
            {
                // Starts empty, so an ADATBAZIS_VERZIO table with no rows yields an empty list
                // rather than null.
                List<int> ret = new List<int>();
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ADATBAZIS_VERZIO tábla azonosítóinak lekérdezése");

                // string.Format has no arguments here, so the query text is used unchanged; only
                // AZONOSITO is read, and with no ORDER BY the row order is whatever the database
                // returns.
                string command = string.Format("select t1.azonosito from adatbazis_verzio t1");
                DataTable dt = _DBPort.ReadDataTable(command);
                foreach (DataRow dr in dt.Rows)
                {
                    // Each value is converted with ToString and int.Parse; a value that cannot be
                    // parsed throws and is reported through the catch block as a DBException.
                    // Duplicate identifiers are kept in the list as they come.
                    ret.Add(int.Parse(dr["azonosito"].ToString()));
                }

                return ret;
            }
            catch (Exception ee)
            {
                LogException(ee, "AdatbazisVerzioLekerdezes", "Hiba az adatbazis verzió tábla azonosítóinak lekérdezésekor");
                throw new DBException(ee);
            }   
        }
        #endregion

        #region 001. sorszámú indítási metódusok

        /// <summary>
        /// Ezzel a metódussal az SP_S_TRANZAKCIO tárolt eljárást javítom, történetesen ha BELÉPÉS_ESEMÉNY + ANTI_PASS_BACK_ESEMÉNY 
        /// volt egymás után, akkor csak egy belépést számoltunk és már a VEGE_DATUM_IDO értékét állítottuk
        /// </summary>
        public void SP_S_TRANZAKCIO_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_S_TRANZAKCIO tárolt eljárás frissítése");

                // The procedure change, its grant and the version registration all run between
                // _beginTransaction and _commit, so a failure in any of them reaches the catch
                // block, which calls _rollback before rethrowing.
                _beginTransaction(true);

                // ALTER PROCEDURE replaces the body of an existing SP_S_TRANZAKCIO. It reads one
                // card's TRANZAKCIO_ESEMENY rows between the two timestamps in ascending DATUM_IDO
                // order, keeping the open transaction's id in BELEPESI_AZONOSITO, where 0 means
                // none is open. Each suspend emits one row, after which the output fields are
                // cleared but VAR_UTOLSO_DATUM_IDO is kept. After the loop, a transaction still
                // open is emitted with VEG_DATUM_IDO at that last time. A type 4 event that
                // matches none of the earlier checks emits any open row, then a row of its own
                // with KEZDO, KILEPES and VEG at the event time.
                string command = string.Format(@"ALTER PROCEDURE SP_S_TRANZAKCIO (
    PAR_KARTYA_ID INTEGER,
    PAR_DATUM_IDO_KEZD TIMESTAMP,
    PAR_DATUM_IDO_VEG TIMESTAMP)
RETURNS (
    KARTYA_ID INTEGER,
    BELEPESI_AZONOSITO BIGINT,
    BELEPES_DATUM_IDO TIMESTAMP,
    KILEPES_DATUM_IDO TIMESTAMP,
    KEZDO_DATUM_IDO TIMESTAMP,
    VEG_DATUM_IDO TIMESTAMP,
    IDOTARTAM BIGINT)
AS
DECLARE VARIABLE VAR_ZONA_ID INTEGER;
DECLARE VARIABLE VAR_ID INTEGER;
DECLARE VARIABLE VAR_BELEPESI_AZONOSITO BIGINT;
DECLARE VARIABLE VAR_TIPUS INTEGER;
DECLARE VARIABLE VAR_DATUM_IDO TIMESTAMP;
DECLARE VARIABLE VAR_UTOLSO_DATUM_IDO TIMESTAMP;
DECLARE VARIABLE VAR_KEZI_ESEMENY INTEGER;
DECLARE VARIABLE VAR_ANTI_PASS_BACK_ESEMENY INTEGER;
begin
   KARTYA_ID = :PAR_KARTYA_ID;
   BELEPESI_AZONOSITO = 0;
   BELEPES_DATUM_IDO = null;
   KILEPES_DATUM_IDO = null;
   IDOTARTAM = null;
   VAR_KEZI_ESEMENY = 1;
   VAR_ANTI_PASS_BACK_ESEMENY = 2;

   for select t1.id, t1.belepesi_azonosito, t1.tipus,  t1.datum_ido from tranzakcio_esemeny t1
   where ((t1.datum_ido >= :par_datum_ido_kezd) and (t1.datum_ido <= :par_datum_ido_veg) and (t1.kartya_id = :par_kartya_id))
   order by t1.datum_ido asc
   into :VAR_ID, :VAR_BELEPESI_AZONOSITO, :VAR_TIPUS, :VAR_DATUM_IDO
   do begin
      if (:VAR_TIPUS = 1) then
      begin
        if (:BELEPESI_AZONOSITO <> 0) then                     /* Belépés esemény és van már nyitott tranzakció */
        begin
            VEG_DATUM_IDO = :VAR_UTOLSO_DATUM_IDO;
            suspend;
            BELEPESI_AZONOSITO = 0;
            BELEPES_DATUM_IDO = null;
            KILEPES_DATUM_IDO = null;
            KEZDO_DATUM_IDO = null;
            VEG_DATUM_IDO = null;
            IDOTARTAM = null;
        end                                                    /* Új tranzakció létrehozása*/
        BELEPESI_AZONOSITO = :VAR_BELEPESI_AZONOSITO;
        BELEPES_DATUM_IDO = :VAR_DATUM_IDO;
        KEZDO_DATUM_IDO = :VAR_DATUM_IDO;
        VAR_UTOLSO_DATUM_IDO = :VAR_DATUM_IDO;
      end
      else if (:VAR_TIPUS = 4) then
      begin
           if (:BELEPESI_AZONOSITO = :VAR_KEZI_ESEMENY) then
              begin
                KILEPES_DATUM_IDO = :VAR_DATUM_IDO;
                if (:KEZDO_DATUM_IDO is null) then
                    KEZDO_DATUM_IDO = :VAR_DATUM_IDO;
                VEG_DATUM_IDO = :VAR_DATUM_IDO;
                IDOTARTAM = datediff(second, :belepes_datum_ido, :kilepes_datum_ido);
                suspend;
                BELEPESI_AZONOSITO = 0;
                BELEPES_DATUM_IDO = null;
                KILEPES_DATUM_IDO = null;
                KEZDO_DATUM_IDO = null;
                VEG_DATUM_IDO = null;
                IDOTARTAM = null;
             end
           else
              begin
                if (:VAR_BELEPESI_AZONOSITO = :VAR_KEZI_ESEMENY) then
                begin
                    KILEPES_DATUM_IDO = :VAR_DATUM_IDO;
                    if (:KEZDO_DATUM_IDO is null) then
                       KEZDO_DATUM_IDO = :VAR_DATUM_IDO;
                    VEG_DATUM_IDO = :VAR_DATUM_IDO;
                    IDOTARTAM = datediff(second, :belepes_datum_ido, :kilepes_datum_ido);
                    suspend;
                    BELEPESI_AZONOSITO = 0;
                    BELEPES_DATUM_IDO = null;
                    KILEPES_DATUM_IDO = null;
                    KEZDO_DATUM_IDO = null;
                    VEG_DATUM_IDO = null;
                    IDOTARTAM = null;
                end
                else if (:BELEPESI_AZONOSITO = :VAR_ANTI_PASS_BACK_ESEMENY) then
                begin
                    VEG_DATUM_IDO = :VAR_UTOLSO_DATUM_IDO;
                    suspend;
                    BELEPESI_AZONOSITO = 0;
                    BELEPES_DATUM_IDO = null;
                    KILEPES_DATUM_IDO = null;
                    KEZDO_DATUM_IDO = null;
                    VEG_DATUM_IDO = null;
                    IDOTARTAM = null;

                    belepesi_azonosito = :var_belepesi_azonosito;
                    KILEPES_DATUM_IDO = :VAR_DATUM_IDO;
                    KEZDO_DATUM_IDO = :VAR_DATUM_IDO;
                    VAR_UTOLSO_DATUM_IDO = :VAR_DATUM_IDO;
                end
                else if (:var_belepesi_azonosito = :BELEPESI_AZONOSITO) then
                begin
                    KILEPES_DATUM_IDO = :VAR_DATUM_IDO;
                    VEG_DATUM_IDO = :VAR_DATUM_IDO;
                    IDOTARTAM = datediff(second, :belepes_datum_ido, :kilepes_datum_ido);
                    suspend;
                    BELEPESI_AZONOSITO = 0;
                    BELEPES_DATUM_IDO = null;
                    KILEPES_DATUM_IDO = null;
                    KEZDO_DATUM_IDO = null;
                    VEG_DATUM_IDO = null;
                    IDOTARTAM = null;
                end
                else
                begin
                    if (:BELEPESI_AZONOSITO <> 0) then
                    begin
                        VEG_DATUM_IDO = :VAR_UTOLSO_DATUM_IDO;
                        suspend;
                        BELEPESI_AZONOSITO = 0;
                        BELEPES_DATUM_IDO = null;
                        KILEPES_DATUM_IDO = null;
                        KEZDO_DATUM_IDO = null;
                        VEG_DATUM_IDO = null;
                        IDOTARTAM = null; 
                    end
                    belepesi_azonosito = :var_belepesi_azonosito;
                    KILEPES_DATUM_IDO = :VAR_DATUM_IDO;
                    KEZDO_DATUM_IDO = :VAR_DATUM_IDO;
                    VEG_DATUM_IDO = :VAR_DATUM_IDO;
                    suspend;
                    BELEPESI_AZONOSITO = 0;
                    BELEPES_DATUM_IDO = null;
                    KILEPES_DATUM_IDO = null;
                    KEZDO_DATUM_IDO = null;
                    VEG_DATUM_IDO = null;
                    IDOTARTAM = null;
                end
              end
      end
      else
      begin
           if (:BELEPESI_AZONOSITO = :VAR_KEZI_ESEMENY) then
              begin
                 VAR_UTOLSO_DATUM_IDO = :VAR_DATUM_IDO;
             end
           else
              begin
                if (:BELEPESI_AZONOSITO = :VAR_ANTI_PASS_BACK_ESEMENY) then
                begin
                    VEG_DATUM_IDO = :VAR_UTOLSO_DATUM_IDO;
                    suspend;
                    BELEPESI_AZONOSITO = 0;
                    BELEPES_DATUM_IDO = null;
                    KILEPES_DATUM_IDO = null;
                    KEZDO_DATUM_IDO = null;
                    VEG_DATUM_IDO = null;
                    IDOTARTAM = null;

                    belepesi_azonosito = :var_belepesi_azonosito;
                    KEZDO_DATUM_IDO = :VAR_DATUM_IDO;
                    VAR_UTOLSO_DATUM_IDO = :VAR_DATUM_IDO;
                end
                else if (:var_belepesi_azonosito = :BELEPESI_AZONOSITO) then
                begin
                    VAR_UTOLSO_DATUM_IDO = :VAR_DATUM_IDO;
                end
                else
                begin
                    if (:BELEPESI_AZONOSITO <> 0) then
                    begin
                        VEG_DATUM_IDO = :VAR_UTOLSO_DATUM_IDO;
                        suspend;
                        BELEPESI_AZONOSITO = 0;
                        BELEPES_DATUM_IDO = null;
                        KILEPES_DATUM_IDO = null;
                        KEZDO_DATUM_IDO = null;
                        VEG_DATUM_IDO = null;
                        IDOTARTAM = null;
                    end
                    belepesi_azonosito = :var_belepesi_azonosito;
                    KEZDO_DATUM_IDO = :VAR_DATUM_IDO;
                    VAR_UTOLSO_DATUM_IDO = :VAR_DATUM_IDO;
                end
              end
      end
   end

   if (:BELEPESI_AZONOSITO <> 0) then                     /* Belépés esemény és van már nyitott tranzakció */
      begin
         VEG_DATUM_IDO = :VAR_UTOLSO_DATUM_IDO;
         suspend;
      end
end");
                // Example: a type 1 event at 08:00 with azonosito 5 opens a transaction with
                // BELEPES and KEZDO at 08:00. A type 4 event at 08:30 with the same azonosito 5 is
                // neither 1 nor 2 but equals the open id, so it sets KILEPES and VEG to 08:30 and
                // IDOTARTAM to 1800 seconds, then emits the row. Had a second type 1 event come at
                // 09:00 instead, the open row would be emitted with VEG at 08:00, no KILEPES and a
                // null IDOTARTAM, and a new one opened at 09:00.
                _DBPort.ExecuteCommand(command, false, 10);

                // In the procedure just sent, an event of a type other than 1 or 4 emits nothing
                // of its own. If the open id is 1, or is not 2 and equals the event's id, it only
                // moves VAR_UTOLSO_DATUM_IDO forward. Otherwise it emits the open row, if there is
                // one, ending at the last time, and opens a new one with KEZDO_DATUM_IDO and
                // VAR_UTOLSO_DATUM_IDO at the event time. The grant that follows lets BABILON
                // execute the procedure.
                command = string.Format("GRANT EXECUTE ON PROCEDURE SP_S_TRANZAKCIO TO BABILON");
                _DBPort.ExecuteCommand(command, false, 10);

                // Registration is the last step before _commit; an exception from it, like one
                // from the SQL above, leads to _rollback and a DBException.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_S_TRANZAKCIO_FRISSITES);
                   
                _commit();

                // The success entry goes through DatabaseLogger at Information level, while the
                // entry at the start went through _DatabaseLogger at Debug level with NAME.
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_S_TRANZAKCIO_FRISSITES sikeres");
            }
            catch (Exception ee)
            {
                // _rollback runs before logging, so the transaction opened above is undone before
                // the error is recorded and rethrown as a DBException wrapping the original.
                _rollback();
                LogException(ee, "SP_S_TRANZAKCIO_FRISSITES", "Hiba az SP_S_TRANZAKCIO tárolt eljárás frissítésekor");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// A NAPLO_FILE táblára hozza létre az ID mező szerint az indexet
        /// </summary>
        public void NAPLO_FILE_IDX1_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_FILE_IDX1 létrehozás");

                _beginTransaction(true);

                // A unique descending index on ID; creating it fails if NAPLO_FILE already holds
                // duplicate IDs or an index of that name exists, and the failure then goes through
                // _rollback and is rethrown.
                string command = string.Format("CREATE UNIQUE DESCENDING INDEX NAPLO_FILE_IDX1 ON NAPLO_FILE (ID)");
                _DBPort.ExecuteCommand(command, false, 10);

                // This identifier is what AdatbazisVerzioLekerdezes later returns for the step, so
                // it must stay the one belonging to this index.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_FILE_IDX1_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_FILE_IDX1_LETREHOZAS sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "NAPLO_FILE_IDX1_LETREHOZAS", "Hiba az NAPLO_FILE_IDX1_LETREHOZAS futtatásakor");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// A NAPLO_REKORD_RFIDREADER táblára hozza létre az ID mező szerint az indexet
        /// </summary>
        public void NAPLO_REKORD_RFIDREADER_IDX1_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_RFIDREADER_IDX1_LETREHOZAS");

                _beginTransaction(true);

                // Same sequence as NAPLO_FILE_IDX1_LETREHOZAS, here building a unique descending
                // index on the ID of NAPLO_REKORD_RFIDREADER.
                string command = string.Format("CREATE UNIQUE DESCENDING INDEX NAPLO_REKORD_RFIDREADER_IDX1 ON NAPLO_REKORD_RFIDREADER (ID)");
                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_RFIDREADER_IDX1_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_RFIDREADER_IDX1_LETREHOZAS sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "NAPLO_REKORD_RFIDREADER_IDX1_LETREHOZAS", "Hiba az NAPLO_REKORD_RFIDREADER_IDX1_LETREHOZAS futtatásakor");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// A NAPLO_REKORD_KULLANCS-ra hozza létre az ID mező szerint az indexet
        /// </summary>
        public void NAPLO_REKORD_KULLANCS_IDX4_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_KULLANCS_IDX4_LETREHOZAS");

                _beginTransaction(true);

                // Same sequence again, this time for the ID column of NAPLO_REKORD_KULLANCS;
                // duplicate IDs in the table would make the unique index fail.
                string command = string.Format("CREATE UNIQUE DESCENDING INDEX NAPLO_REKORD_KULLANCS_IDX4 ON NAPLO_REKORD_KULLANCS (ID);");
                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_KULLANCS_IDX4_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_KULLANCS_IDX4_LETREHOZAS sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "NAPLO_REKORD_KULLANCS_IDX4_LETREHOZAS", "Hiba az NAPLO_REKORD_KULLANCS_IDX4_LETREHOZAS futtatásakor");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// A NAPLO_REKORD_KULLANCS2-ra hozza létre az ID mező szerint az indexet
        /// </summary>
        public void NAPLO_REKORD_KULLANCS2_IDX4_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_KULLANCS2_IDX4_LETREHOZAS");

                _beginTransaction(true);

                // Same as the step above, but for NAPLO_REKORD_KULLANCS2 and its own version
                // identifier.
                string command = string.Format("CREATE UNIQUE DESCENDING INDEX NAPLO_REKORD_KULLANCS2_IDX4 ON NAPLO_REKORD_KULLANCS2 (ID);");
                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_KULLANCS2_IDX4_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_KULLANCS2_IDX4_LETREHOZAS sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "NAPLO_REKORD_KULLANCS2_IDX4_LETREHOZAS", "Hiba az NAPLO_REKORD_KULLANCS2_IDX4_LETREHOZAS futtatásakor");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// Letrehozza a naplo_file_lyuk tablat
        /// </summary>
        public void NAPLO_FILE_LYUK_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_FILE_LYUK tábla létrehozása");

                _beginTransaction(true);

                // Built as a command list like the version table, but inside a transaction and
                // followed by registration; the list order again puts the generator ahead of the
                // trigger that uses it.
                List<string> commands = new List<string>();
                commands.Add(@"CREATE GENERATOR GEN_NAPLO_FILE_LYUK_ID");
                commands.Add(@"SET GENERATOR GEN_NAPLO_FILE_LYUK_ID TO 0");
                // Holds pairs of device id and file sequence number; only ID is a key, so the same
                // pair can be stored more than once. SP_I_NAPLO_FILE_LYUK, created further down,
                // inserts into this table.
                commands.Add(@"CREATE TABLE NAPLO_FILE_LYUK (
                ID           BIGINT NOT NULL,
                ESZKOZ_ID    BIGINT NOT NULL,   
                FILE_SORSZAM BIGINT NOT NULL
                );");
                commands.Add(@"ALTER TABLE NAPLO_FILE_LYUK ADD CONSTRAINT PK_NAPLO_FILE_LYUK PRIMARY KEY (ID)");
                // As with the version table, the trigger assigns an ID from GEN_NAPLO_FILE_LYUK_ID
                // only when the insert leaves ID null.
                commands.Add(@"CREATE TRIGGER NAPLO_FILE_LYUK_BI FOR NAPLO_FILE_LYUK
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_NAPLO_FILE_LYUK_ID,1);               
                END");
                commands.Add(@"GRANT ALL ON NAPLO_FILE_LYUK TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_FILE_LYUK_TABLA_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_FILE_LYUK_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "NAPLO_FILE_LYUK_TABLA_LETREHOZAS", "Hiba a NAPLO_FILE_LYUK tábla létrehozásakor");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// Letrehozza az eszköz naplo állapotát tároló segédtáblát
        /// </summary>
        public void ESZKOZ_SEGED_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_UTOLSO_NAPLO tábla létrehozása");

                _beginTransaction(true);

                List<string> commands = new List<string>();
                commands.Add(@"CREATE GENERATOR GEN_ESZKOZ_SEGED_ID");
                commands.Add(@"SET GENERATOR GEN_ESZKOZ_SEGED_ID TO 0");
                // Each row pairs an ESZKOZ_ID with the IDs of a last log file and a last log
                // record; all three are NOT NULL, and since only ID is a key nothing here limits a
                // device to one row.
                commands.Add(@"CREATE TABLE ESZKOZ_SEGED (
                ID                      BIGINT NOT NULL,
                ESZKOZ_ID               BIGINT NOT NULL,   
                UTOLSO_NAPLO_FILE_ID    BIGINT NOT NULL,
                UTOLSO_NAPLO_REKORD_ID  BIGINT NOT NULL
                );");
                commands.Add(@"ALTER TABLE ESZKOZ_SEGED ADD CONSTRAINT PK_ESZKOZ_SEGED PRIMARY KEY (ID)");
                // Same pattern as the other tables: ID comes from GEN_ESZKOZ_SEGED_ID when an
                // insert does not supply one.
                commands.Add(@"CREATE TRIGGER ESZKOZ_SEGED_BI FOR ESZKOZ_SEGED
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ESZKOZ_SEGED_ID,1);               
                END");
                commands.Add(@"GRANT ALL ON ESZKOZ_SEGED TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(commands.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_SEGED_TABLA_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_SEGED_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "ESZKOZ_SEGED_TABLA_LETREHOZAS", "Hiba az ESZKOZ_SEGED tábla létrehozásakor");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// Letrehozza a meg nem erkezett naplo file-ok szamaianak bejegyzeset
        /// </summary>
        public void SP_I_NAPLO_FILE_LYUK_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_NAPLO_FILE_LYUK tárolt eljárás létrehozása");

                _beginTransaction(true);

                // The loop inserts one NAPLO_FILE_LYUK row per sequence number from
                // PAR_FILE_SORSZAM_KEZD up to but not including PAR_FILE_SORSZAM_VEG, each row
                // taking its ID from the table's trigger. For example, KEZD 10 and VEG 13 give
                // rows 10, 11 and 12, while KEZD equal to or above VEG inserts nothing. The
                // procedure returns no values and expects NAPLO_FILE_LYUK to exist already.
                string command = string.Format(@"CREATE PROCEDURE SP_I_NAPLO_FILE_LYUK (
    PAR_ESZKOZ_ID BIGINT,
    PAR_FILE_SORSZAM_KEZD BIGINT,
    PAR_FILE_SORSZAM_VEG BIGINT)
AS
begin
  while (:PAR_FILE_SORSZAM_KEZD < :PAR_FILE_SORSZAM_VEG) do
    begin
        insert into naplo_file_lyuk(eszkoz_id, file_sorszam) values (:PAR_ESZKOZ_ID, :PAR_FILE_SORSZAM_KEZD);
        PAR_FILE_SORSZAM_KEZD = :PAR_FILE_SORSZAM_KEZD + 1;
    end
end");
                _DBPort.ExecuteCommand(command, false, 10);

                command = string.Format("GRANT EXECUTE ON PROCEDURE SP_I_NAPLO_FILE_LYUK TO BABILON");
                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_NAPLO_FILE_LYUK_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_NAPLO_FILE_LYUK_LETREHOZAS sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "SP_I_NAPLO_FILE_LYUK_LETREHOZAS", "Hiba az SP_I_NAPLO_FILE_LYUK_LETREHOZAS tárolt eljárás létrehozásakor");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// Letrehozza az NAPLO_FILE_TABLA_FOGADAS_DATUM_IDO oszlopot
        /// </summary>
        public void NAPLO_FILE_TABLA_FOGADAS_DATUM_IDO_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_FILE tábla frissítése FOGADAS_DATUM_IDO oszloppal");

                _beginTransaction(true);

                // Adds a timestamp column without NOT NULL, so rows already in NAPLO_FILE hold
                // null in it; SP_I_NAPLO_FILE_2 below writes this column, so this step must run
                // before that one.
                string command = string.Format(@"alter table NAPLO_FILE
  add FOGADAS_DATUM_IDO timestamp");
                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_FILE_TABLA_FOGADAS_DATUM_IDO_OSZLOP_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_FILE_TABLA_FOGADAS_DATUM_IDO_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "NAPLO_FILE_TABLA_FOGADAS_DATUM_IDO_OSZLOP_LETREHOZAS", "Hiba az NAPLO_FILE_TABLA_FOGADAS_DATUM_IDO_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// Letrehozza az SP_I_NAPLO_FILE_2 tarolt eljarast
        /// </summary>
        public void SP_I_NAPLO_FILE_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_NAPLO_FILE_2 tárolt eljárás létrehozása");

                _beginTransaction(true);

                // The procedure takes the next GEN_NAPLO_FILE_ID value itself and inserts it as
                // ID, then returns that same ID through suspend, so callers read the new key as a
                // one-row result. PAR_ADAT_STRING is limited to 8192 characters by its declared
                // type.
                string command = string.Format(@"CREATE PROCEDURE SP_I_NAPLO_FILE_2 (
    PAR_ESZKOZ_ID BIGINT,
    PAR_SORSZAM BIGINT,
    PAR_FOGADAS_DATUM_IDO TIMESTAMP,
    PAR_DATUM_IDO TIMESTAMP,
    PAR_BEJEGYZESEK_SZAMA SMALLINT,
    PAR_ADAT_STRING VARCHAR(8192),
    PAR_READ_INDEX INTEGER,
    PAR_SERULT SMALLINT)
RETURNS (
    ID BIGINT)
AS
begin
     ID =  gen_id(gen_naplo_file_id,1);

     insert into naplo_file (id, eszkoz_id, sorszam, fogadas_datum_ido, datum_ido, bejegyzesek_szama, adat_string, read_index, serult)
     values (:ID, :par_eszkoz_id, :par_sorszam, :par_fogadas_datum_ido, :par_datum_ido, :par_bejegyzesek_szama,
     :par_adat_string, :par_read_index, :PAR_SERULT);
  suspend;
END");
                _DBPort.ExecuteCommand(command, false, 10);

                command = string.Format("GRANT EXECUTE ON PROCEDURE SP_I_NAPLO_FILE_2 TO BABILON");
                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_NAPLO_FILE_2_LETREHOZAS);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_NAPLO_FILE_2_LETREHOZAS sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "SP_I_NAPLO_FILE_2_LETREHOZAS", "Hiba az SP_I_NAPLO_FILE_2 tárolt eljárás létrehozásakor");
                throw new DBException(ee);
            }
        }

        /// <summary>
        /// Frissiti az SP_I_ESZKOZ tarolt eljarast
        /// </summary>
        public void SP_I_ESZKOZ_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_ESZKOZ tárolt eljárás frissítése");

                _beginTransaction(true);

                // Before inserting, the new body looks for a row with D = 0 and the same
                // GYARI_SZAM and HARDVER; if one exists it returns ERROR 1 with ID 0 and exits
                // without inserting. Otherwise it takes the next GEN_ESZKOZ_ID value and inserts
                // the device with SZOFTVER, BUILD, the three counters, D and S at 0 and a fixed
                // literal for GYARTASI_IDO, returning ERROR 0 and the new ID.
                string command =
                    string.Format(
                        @"ALTER PROCEDURE SP_I_ESZKOZ (
    PAR_GYARI_SZAM BIGINT,
    PAR_HARDVER VARCHAR(250),
    PAR_ESZKOZ_TIPUS_ID INTEGER,
    PAR_NEV VARCHAR(250),
    PAR_MEGJEGYZES VARCHAR(1000),
    PAR_ZONA_ID INTEGER,
    PAR_CSATORNA_ID INTEGER,
    PAR_APA_ID BIGINT,
    PAR_DATUM_IDO TIMESTAMP)
RETURNS (
    ERROR INTEGER,
    ID BIGINT)
AS
DECLARE VARIABLE VAR_ESZKOZ_ID INTEGER;
begin
     ID = 0;
     ERROR = 0;
     select first 1 t1.id from eszkoz t1
     where (t1.d = 0 and t1.gyari_szam = :par_gyari_szam and t1.hardver = :par_hardver) into :VAR_ESZKOZ_ID;
     if (:VAR_ESZKOZ_ID is not null) then
     begin
        error = 1;
        suspend;
        exit;
     end

  ID =  gen_id(gen_eszkoz_id,1);
  insert into eszkoz (id, gyari_szam, hardver, szoftver, build, gyartasi_ido, eszkoz_tipus_id, nev, megjegyzes, zona_id,
  csatorna_id, apa_id, ujraindulasok_szama, kuldott_csomagok, fogadott_csomagok, datum_ido, d, s)
  values (:ID, :par_gyari_szam, :par_hardver, 0, 0, '2000.01.01. 01:01', :par_eszkoz_tipus_id, :par_nev, :par_megjegyzes,
   :par_zona_id, :par_csatorna_id, :par_apa_id, 0, 0, 0, :par_datum_ido, 0, 0);
  suspend;
END");
                // Rows whose D is not 0 are ignored by the duplicate check, so a device with the
                // same GYARI_SZAM and HARDVER can be inserted again once its earlier row has a
                // nonzero D.
                _DBPort.ExecuteCommand(command, false, 10);

                command = string.Format("GRANT EXECUTE ON PROCEDURE SP_I_ESZKOZ TO BABILON");
                _DBPort.ExecuteCommand(command, false, 10);

                // As with the other steps, the identifier is recorded before _commit, so an
                // exception anywhere above it skips both registration and commit and goes to
                // _rollback.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_ESZKOZ_FRISSITES);

                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_ESZKOZ frissítése sikeres");
            }
            catch (Exception ee)
            {
                _rollback();
                LogException(ee, "SP_I_ESZKOZ_FRISSITES", "Hiba az SP_I_ESZKOZ tárolt eljárás frissítésekor");
                throw new DBException(ee);
            }
        }

        #endregion
    }

    
}
