/*
 * Schema migration steps for the application's database, each a public method on the partial DM
 * class that applies one change and records one AdatbazisAzonosito value through
 * AdatbazisVerzioRegisztacio. The steps add indexes, switch two indexes to inactive, add columns
 * and a foreign key, create two stored procedures and a table with its generators and triggers,
 * and backfill or repair data. Each step follows the same frame: debug log, open a transaction,
 * run its SQL, register its version id, commit, then log success. Any exception rolls the
 * transaction back, is logged and is rethrown as DBException. Some steps rely on earlier ones: the
 * unique constraint on FELHASZNALO needs the duplicate-name repair first, and the card-number
 * backfill needs its new columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.RFIDReader;
using TalsaTix.Log;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Fejlesztési napló - Patch
    /// 
    /// Eljárás közös műveletek:
    /// 
    /// _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "--ELJÁRÁSNÉV-- tábla illetve oszlop törlése");
    ///
    /// _beginTransaction(true);
    /// SQL utasítás(ok)
    /// _DBPort.ExecuteCommandList(qList.GetEnumerator());
    /// AdatbazisVerzioRegisztacio(AKTUALIS_ADATBAZIS_VERZIO);
    /// _commit();
    /// DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> --ELJÁRÁSNÉV-- sikeres");
    /// </summary>
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Adds a composite index on NAPLO_REKORD_KULLANCS ordered by ESZKOZ_ID, then DATUM_IDO,
        /// then LOG_TIPUS, so lookups that filter on a device and a time range can use its leading
        /// columns.
        /// </summary>
        public void NAPLO_REKORD_KULLANCS_IDX5_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_KULLANCS_IDX5 létrehozása");
                // The version registration below runs inside this same transaction, so the index
                // and its version record are committed or rolled back together, and a failed step
                // leaves no version entry behind.
                _beginTransaction(true);

                string strQuery = string.Format(@"CREATE ASCENDING INDEX NAPLO_REKORD_KULLANCS_IDX5 ON NAPLO_REKORD_KULLANCS(ESZKOZ_ID,DATUM_IDO,LOG_TIPUS)");
                _DBPort.ExecuteCommand(strQuery, false, 10);

                // Registering before _commit ties the version record to this step's changes; both
                // become visible in the same commit.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_KULLANCS_IDX5_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_KULLANCS_IDX5_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                // Every step handles failure in this order: undo the open transaction first, then
                // log with the step name, then rethrow wrapped in DBException so the failure
                // reaches the caller instead of being swallowed.
                _rollback();
                LogException(ex, "NAPLO_REKORD_KULLANCS_IDX5_LETREHOZAS", "Hiba az NAPLO_REKORD_KULLANCS_IDX5_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Marks NR_MULTI_RFIDREADER_IDX2 inactive: the index definition stays in the database but
        /// is not maintained or used for queries until it is made active again, which rebuilds it;
        /// no table data is changed.
        /// </summary>
        public void NR_MULTI_RFIDREADER_IDX2_INACTIVE()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NR_MULTI_RFIDREADER_IDX2 inaktiválása");
                _beginTransaction(true);

                string strQuery = string.Format(@"alter index NR_MULTI_RFIDREADER_IDX2 inactive");
                _DBPort.ExecuteCommand(strQuery, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NR_MULTI_RFIDREADER_IDX2_INACTIVE);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NR_MULTI_RFIDREADER_IDX2_INACTIVE sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NR_MULTI_RFIDREADER_IDX2_INACTIVE", "Hiba az NR_MULTI_RFIDREADER_IDX2_INACTIVE eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Same as the IDX2 step, for NR_MULTI_RFIDREADER_IDX3; each index has its own step and
        /// version id, so one can succeed while the other fails.
        /// </summary>
        public void NR_MULTI_RFIDREADER_IDX3_INACTIVE()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NR_MULTI_RFIDREADER_IDX3 inaktiválása");
                _beginTransaction(true);

                string strQuery = string.Format(@"alter index NR_MULTI_RFIDREADER_IDX3 inactive");
                _DBPort.ExecuteCommand(strQuery, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NR_MULTI_RFIDREADER_IDX3_INACTIVE);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NR_MULTI_RFIDREADER_IDX3_INACTIVE sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NR_MULTI_RFIDREADER_IDX3_INACTIVE", "Hiba az NR_MULTI_RFIDREADER_IDX3_INACTIVE eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Puts on NR_MULTI_RFIDREADER the same three-column index (ESZKOZ_ID, DATUM_IDO,
        /// LOG_TIPUS) that the IDX5 step puts on NAPLO_REKORD_KULLANCS.
        /// </summary>
        public void NR_MULTI_RFIDREADER_IDX5_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NR_MULTI_RFIDREADER_IDX5 létrehozása");
                _beginTransaction(true);

                    string strQuery = string.Format(@"CREATE ASCENDING INDEX NR_MULTI_RFIDREADER_IDX5 ON NR_MULTI_RFIDREADER(ESZKOZ_ID,DATUM_IDO,LOG_TIPUS)");
                    _DBPort.ExecuteCommand(strQuery, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NR_MULTI_RFIDREADER_IDX5_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NR_MULTI_RFIDREADER_IDX5_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NR_MULTI_RFIDREADER_IDX5_LETREHOZAS", "Hiba az NR_MULTI_RFIDREADER_IDX5_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Single-column index on DATUM_IDO, usable by time-range queries on
        /// NAPLO_REKORD_RFIDREADER that do not filter by device first.
        /// </summary>
        public void NAPLO_REKORD_RFIDREADER_IDX2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, string.Format("NAPLO_REKORD_RFIDREADER_IDX2 létrehozása"));
                _beginTransaction(true);

                string strQuery = string.Format(@"CREATE ASCENDING INDEX NAPLO_REKORD_RFIDREADER_IDX2 ON NAPLO_REKORD_RFIDREADER(DATUM_IDO)");
                _DBPort.ExecuteCommand(strQuery, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_RFIDREADER_IDX2_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_RFIDREADER_IDX2_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NAPLO_REKORD_RFIDREADER_IDX2_LETREHOZAS", "Hiba az NAPLO_REKORD_RFIDREADER_IDX2_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds the device, time, log type index to NAPLO_REKORD_RFIDREADER; with IDX2 the table
        /// then has both a time-only and a device-first index.
        /// </summary>
        public void NAPLO_REKORD_RFIDREADER_IDX5_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, string.Format("NAPLO_REKORD_RFIDREADER_IDX5_LETREHOZAS létrehozása"));
                _beginTransaction(true);

                string strQuery = string.Format(@"CREATE ASCENDING INDEX NAPLO_REKORD_RFIDREADER_IDX5 ON NAPLO_REKORD_RFIDREADER(ESZKOZ_ID,DATUM_IDO,LOG_TIPUS)");
                _DBPort.ExecuteCommand(strQuery, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_RFIDREADER_IDX5_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_RFIDREADER_IDX5_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NAPLO_REKORD_RFIDREADER_IDX5_LETREHOZAS", "Hiba az NAPLO_REKORD_RFIDREADER_IDX5_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Links FELHASZNALO rows to VENDEG rows through a new VENDEG_ID column and a foreign key,
        /// both in one statement list.
        /// </summary>
        public void FELHASZNALO_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "FELHASZNALO tábla frissítése VENDEG_ID oszloppal");
                _beginTransaction(true);

                List<string> qList = new List<string>();

                // With DEFAULT 0 NOT NULL, rows that exist before the change read VENDEG_ID as 0,
                // so the foreign key added next requires a VENDEG row with ID 0.
                qList.Add(string.Format(@"ALTER TABLE FELHASZNALO ADD VENDEG_ID INT32 DEFAULT 0 NOT NULL"));
                // ON DELETE CASCADE removes the FELHASZNALO rows pointing to a VENDEG row when
                // that row is deleted, and ON UPDATE CASCADE carries a changed VENDEG.ID into
                // VENDEG_ID.
                qList.Add(@"ALTER TABLE FELHASZNALO ADD CONSTRAINT FK_FELHASZNALO_VENDEG FOREIGN KEY (VENDEG_ID) REFERENCES VENDEG (ID) ON DELETE CASCADE ON UPDATE CASCADE");

                // The statements run in list order inside the one transaction; the constraint has
                // to come after the column it names.
                _DBPort.ExecuteCommandList(qList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FELHASZNALO_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FELHASZNALO_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "FELHASZNALO_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS", "Hiba az FELHASZNALO_TABLA_VENDEG_ID_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Sets the name of the VENDEG row with ID 0, the value FELHASZNALO.VENDEG_ID defaults to;
        /// if no such row exists the UPDATE changes nothing and the version is still registered.
        /// </summary>
        public void RENDSZER_VENDEG_NEV_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "RENDSZER_VENDEG_NEV_FRISSITES");
                _beginTransaction(true);

                List<string> qList = new List<string>();

                qList.Add(string.Format(@"UPDATE VENDEG t1 set t1.nev = 'Nincs megadva' WHERE t1.id = 0"));

                _DBPort.ExecuteCommandList(qList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.RENDSZER_VENDEG_NEV_FRISSITES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> RENDSZER_VENDEG_NEV_FRISSITES sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "RENDSZER_VENDEG_NEV_FRISSITES", "Hiba az RENDSZER_VENDEG_NEV_FRISSITES eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Az UNIQUE(NEV, D) megkötés bevezetése miatt szükség van ezen eljárás lefuttatására.
        /// </summary>
        public void FELHASZNALO_TABLA_TOROLOT_FELHASZNALOK_ELLENORZESE()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "FELHASZNALO_TABLA_TOROLOT_FELHASZNALOK_ELLENORZESE");
                _beginTransaction(true);

                List<string> qList = new List<string>();

                // Only soft-deleted users (D > 0) are read; ordering by id decides which of
                // several same-named deleted users keeps its D value: the one with the lowest id.
                string strQuery = string.Format(@"SELECT t1.id, t1.nev FROM felhasznalo t1 WHERE t1.d > 0 ORDER BY t1.id");
                DataTable dtDelUsers = _DBPort.ReadDataTable(strQuery);

                // dictDelUserNames counts how many deleted users have been seen per name;
                // dictChangeUserDId maps a user id to the new D it must get.
                Dictionary<string, int> dictDelUserNames = new Dictionary<string, int>();
                Dictionary<int, int> dictChangeUserDId = new Dictionary<int, int>();

                foreach (DataRow dr in dtDelUsers.Rows)
                {
                    int userId = int.Parse(dr["id"].ToString());
                    string userName = dr["nev"].ToString();

                    // Example: deleted users 5, 9 and 12 share one name; id 5 is seen first and
                    // keeps its D, id 9 gets D = 2 and id 12 gets D = 3, so their (NEV, D) pairs
                    // differ before U_FELHASZNALO is added. Names match with the dictionary's
                    // default, case-sensitive comparison.
                    if (dictDelUserNames.ContainsKey(userName))
                    {
                        dictDelUserNames[userName]++;
                        dictChangeUserDId.Add(userId, dictDelUserNames[userName]);
                    }
                    else
                    {
                        dictDelUserNames.Add(userName, 1);
                    }
                }

                // One UPDATE per user whose D changes; when no deleted name repeats, the list
                // stays empty and only the version is registered.
                foreach (var item in dictChangeUserDId)
                {
                    qList.Add(string.Format(@"UPDATE felhasznalo t1 SET t1.d = {0} WHERE t1.id = {1}", item.Value, item.Key));
                }

                _DBPort.ExecuteCommandList(qList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FELHASZNALO_TABLA_TOROLOT_FELHASZNALOK_ELLENORZESE);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FELHASZNALO_TABLA_TOROLOT_FELHASZNALOK_ELLENORZESE sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "FELHASZNALO_TABLA_TOROLOT_FELHASZNALOK_ELLENORZESE", "Hiba az FELHASZNALO_TABLA_TOROLOT_FELHASZNALOK_ELLENORZESE eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds the UNIQUE (NEV, D) constraint; the ALTER fails and the step rolls back if any two
        /// FELHASZNALO rows still share both values, including two active users (D = 0) with one
        /// name, which the repair step does not read.
        /// </summary>
        public void FELHASZNALO_TABLA_U_FELHASZNALO_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "FELHASZNALO_TABLA_U_FELHASZNALO_LETREHOZAS");
                _beginTransaction(true);

                List<string> qList = new List<string>();

                qList.Add(string.Format(@"ALTER TABLE FELHASZNALO ADD CONSTRAINT U_FELHASZNALO UNIQUE (NEV, D)"));

                _DBPort.ExecuteCommandList(qList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FELHASZNALO_TABLA_U_FELHASZNALO_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FELHASZNALO_TABLA_U_FELHASZNALO_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "FELHASZNALO_TABLA_U_FELHASZNALO_LETREHOZAS", "Hiba az FELHASZNALO_TABLA_U_FELHASZNALO_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds a nullable KULSO_PORT column with default 0 to CSATORNA. The _3 stored procedures
        /// created next read and write this column, so their creation depends on it existing first.
        /// </summary>
        public void CSATORNA_TABLA_KULSO_PORT_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CSATORNA tábla frissítése KULSO_PORT oszloppal");
                _beginTransaction(true);

                List<string> qList = new List<string>();

                qList.Add(string.Format(@"ALTER TABLE CSATORNA ADD KULSO_PORT INT32 DEFAULT 0"));

                _DBPort.ExecuteCommandList(qList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CSATORNA_TABLA_KULSO_PORT_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CSATORNA_TABLA_KULSO_PORT_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "CSATORNA_TABLA_KULSO_PORT_OSZLOP_LETREHOZAS", "Hiba az CSATORNA_TABLA_KULSO_PORT_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates SP_I_CSATORNA_3, an insert procedure for CSATORNA that also takes
        /// PAR_KULSO_PORT, then grants execute on it to the database user named in the GRANT.
        /// </summary>
        public void SP_I_CSATORNA_3_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_CSATORNA_3 tárolt eljárás létrehozása");
                _beginTransaction(true);

                // The procedure returns one row (ERROR, ID). Among active rows (d = 0) a tipus 1
                // row with the same soros_port_nev gives ERROR 1, and a tipus 2 row with the same
                // ip_cim and ip_port gives ERROR 2; then ID stays 0 and nothing is inserted. Both
                // checks run whatever PAR_TIPUS is. Otherwise ID comes from gen_csatorna_id and
                // the row is inserted with d = 0 and s = 0.
                string strQuery = string.Format(
@"CREATE PROCEDURE SP_I_CSATORNA_3 (
    PAR_TIPUS INTEGER,
    PAR_SOROS_PORT_NEV VARCHAR(32),
    PAR_SOROS_PORT_SEBESSEG INTEGER,
    PAR_IP_CIM VARCHAR(32),
    PAR_IP_PORT INTEGER,
    PAR_ERTELMEZO_TIPUS INTEGER,
    PAR_DATUM_IDO TIMESTAMP,
    PAR_KOMMUNIKACIOS_HATARIDO INTEGER,
    PAR_KULSO_PORT INTEGER
)
RETURNS (
    ERROR INTEGER,
    ID INTEGER)
AS
DECLARE VARIABLE VAR_CSATORNA_ID INTEGER;
begin
     ID = 0;
     ERROR = 0;
     select first 1 t1.id from csatorna t1
     where ((t1.d = 0) and (t1.tipus = 1) and (t1.soros_port_nev = :par_soros_port_nev)) into :VAR_CSATORNA_ID;
     if (:VAR_CSATORNA_ID is not null) then
     begin
        error = 1;
        suspend;
        exit;
     end

     select first 1 t1.id from csatorna t1
     where ((t1.d = 0) and (t1.tipus = 2) and (t1.ip_cim = :par_ip_cim) and (t1.ip_port = :par_ip_port)) into :VAR_CSATORNA_ID;
     if (:VAR_CSATORNA_ID is not null) then
     begin
        error = 2;
        suspend;
        exit;
     end

  ID =  gen_id(gen_csatorna_id,1);
  insert into csatorna (id, tipus, soros_port_nev, soros_port_sebesseg, ip_cim, ip_port, ertelmezo_tipus, datum_ido, d, s, kommunikacios_hatarido, kulso_port)
  values (:ID, :par_tipus, :par_soros_port_nev, :par_soros_port_sebesseg, :par_ip_cim, :par_ip_port, :par_ertelmezo_tipus, :par_datum_ido, 0, 0, :PAR_KOMMUNIKACIOS_HATARIDO, :PAR_KULSO_PORT);
  suspend;
END");

                // The procedure is created and granted in the same transaction, so a failed GRANT
                // also rolls back the CREATE.
                _DBPort.ExecuteCommand(strQuery, false, 10);

                string grantStr = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_I_CSATORNA_3 TO BABILON");
                _DBPort.ExecuteCommand(grantStr, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_CSATORNA_3_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_CSATORNA_3_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_I_CSATORNA_3_LETREHOZAS", "Hiba az SP_I_CSATORNA_3 tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates SP_U_CSATORNA_3, the update counterpart of the insert procedure, which also
        /// writes kulso_port.
        /// </summary>
        public void SP_U_CSATORNA_3_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_U_CSATORNA_3 tárolt eljárás létrehozása");
                _beginTransaction(true);

                // The duplicate check runs only for the tipus passed in and skips the row being
                // updated (t1.id <> par_id), so saving a row with its own unchanged port reports
                // no conflict. The UPDATE never changes tipus. ERROR is 0 on success and also when
                // no row has id par_id, since the UPDATE then matches nothing.
                string strQuery = string.Format(
@"CREATE PROCEDURE SP_U_CSATORNA_3 (
    PAR_ID INTEGER,
    PAR_TIPUS INTEGER,
    PAR_SOROS_PORT_NEV VARCHAR(32),
    PAR_SOROS_PORT_SEBESSEG INTEGER,
    PAR_IP_CIM VARCHAR(32),
    PAR_IP_PORT INTEGER,
    PAR_ERTELMEZO_TIPUS INTEGER,
    PAR_DATUM_IDO TIMESTAMP,
    PAR_KOMMUNIKACIOS_HATARIDO INTEGER,
    PAR_KULSO_PORT INTEGER
)
RETURNS (
    ERROR INTEGER)
AS
DECLARE VARIABLE VAR_CSATORNA_ID INTEGER;
begin
     ERROR = 0;
     if (:par_tipus = 1) then
     begin
     select first 1 t1.id from csatorna t1
     where ((t1.d = 0) and (t1.tipus = :par_tipus) and (t1.soros_port_nev = :par_soros_port_nev) and (t1.id <> :par_id)) into :VAR_CSATORNA_ID;
     if (:VAR_CSATORNA_ID is not null) then
     begin
        error = 1;
        suspend;
        exit;
     end
     end

     if (:par_tipus = 2) then
     begin
     select first 1 t1.id from csatorna t1
     where ((t1.d = 0) and (t1.tipus = :par_tipus) and (t1.ip_cim = :par_ip_cim) and (t1.ip_port = :par_ip_port) and (t1.id <> :par_id)) into :VAR_CSATORNA_ID;
     if (:VAR_CSATORNA_ID is not null) then
     begin
        error = 2;
        suspend;
        exit;
     end
     end

  update csatorna t1 set t1.soros_port_nev = :par_soros_port_nev, t1.soros_port_sebesseg = :par_soros_port_sebesseg, t1.ip_cim = :par_ip_cim,
  t1.ip_port = :par_ip_port, t1.ertelmezo_tipus = :par_ertelmezo_tipus, t1.datum_ido = :par_datum_ido,
  t1.kommunikacios_hatarido = :PAR_KOMMUNIKACIOS_HATARIDO, t1.kulso_port = :PAR_KULSO_PORT where t1.id = :par_id;
  error = 0;
  suspend;
END");

                _DBPort.ExecuteCommand(strQuery, false, 10);

                string grantStr = string.Format(@"GRANT EXECUTE ON PROCEDURE SP_U_CSATORNA_3 TO BABILON");
                _DBPort.ExecuteCommand(grantStr, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_CSATORNA_3_LETREHOZAS);
                _commit();

                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_CSATORNA_3_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_U_CSATORNA_3_LETREHOZAS", "Hiba az SP_U_CSATORNA_3 tárolt eljárás létrehozásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds kartya_szam and kartya_szabvany to NAPLO_REKORD_RFIDREADER, both nullable, so
        /// existing rows hold NULL until the initialization step fills them.
        /// </summary>
        public void NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_RFIDREADER tábla frissítése KARTYA_SZAM és KARTYA_SZABVANY oszloppal");
                _beginTransaction(true);

                List<string> qList = new List<string>();

                qList.Add(string.Format(@"ALTER TABLE NAPLO_REKORD_RFIDREADER ADD kartya_szam UINT32"));
                qList.Add(string.Format(@"ALTER TABLE NAPLO_REKORD_RFIDREADER ADD kartya_szabvany BYTE"));

                _DBPort.ExecuteCommandList(qList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS", "Hiba az NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Backfills the two new columns from the stored hex packet of each log record whose
        /// log_tipus is Mifare or ExceptionCard, page by page, all inside one transaction.
        /// </summary>
        public void NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_RFIDREADER tábla kartya_szam és kartya_szabvany oszlop inicializálása");
                _beginTransaction(true);

                List<string> qList = new List<string>();

                string strQuery = "select max(t1.id) from naplo_rekord_rfidreader t1";
                Int32 maxId = 0;
                String maxIdStr = DBPort.ReadOneData(strQuery);

                if (!String.IsNullOrEmpty(maxIdStr))
                {
                    Int32.TryParse(maxIdStr, out maxId);
                }

                // Keyset paging: each query asks for the next rows = 100 ids above qStartId, the
                // last id of the previous page. Example: if the first page ends at id 418, the
                // next query uses t1.id > 418; the loop ends on the first empty page.
                Int32 qStartId = 0;
                Int32 rows = 100;

                while (true) // fetch
                {
                    qList.Clear();

                    // The enum values are cast to byte and written into the IN list as numbers;
                    // ordering by id is what makes the last row of a page a valid start for the
                    // next.
                    strQuery = string.Format(@"select first {0} t1.id, t1.adat_string from naplo_rekord_rfidreader t1 where ((t1.id > {1}) and t1.log_tipus IN ({2}, {3})) order by t1.id", rows, qStartId, (byte)LogTipus.Mifare, (byte)LogTipus.ExceptionCard);
                    DataTable dtKartyaSzam = DBPort.ReadDataTable(strQuery);
                    if (dtKartyaSzam.Rows.Count == 0)
                    {
                        break;
                    }
                    // After the foreach, rekordId holds the highest id of the page, which becomes
                    // qStartId below.
                    Int32 rekordId = 0;
                    foreach (DataRow drKartyaSzam in dtKartyaSzam.Rows)
                    {
                        rekordId = Int32.Parse(drKartyaSzam["id"].ToString());
                        String adatStr = drKartyaSzam["adat_string"].ToString();

                        PacketKartyaSzam packetKartyaSzam = new PacketKartyaSzam();
                        // adat_string is hex text; it is turned into bytes and parsed by
                        // PacketKartyaSzam. Any exception here leaves the loop and rolls back
                        // every page updated so far, since the commit comes only after the loop.
                        packetKartyaSzam.FromBytes(Communications.Packets.GetByteArrayFromHexText(adatStr));

                        Int64 kartyaSzam = packetKartyaSzam.KartyaSzam;
                        // Every backfilled row gets the OldPSTA standard; the packet contents are
                        // not consulted for it.
                        byte kartyaSzabvany = (byte)KartyaSzabvany.OldPSTA;

                        qList.Add(string.Format(@"update naplo_rekord_rfidreader t1 set t1.kartya_szam = {0}, t1.kartya_szabvany = {1} where t1.id = {2}", kartyaSzam, kartyaSzabvany, rekordId));
                    }

                    // Each page's updates are sent before the next page is read; the next SELECT
                    // filters only by id and log type, so the updated columns do not affect
                    // paging.
                    _DBPort.ExecuteCommandList(qList.GetEnumerator());
                    qStartId = rekordId;
                }

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS", "Hiba az NAPLO_REKORD_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Creates MOZGAS_JOGCIM with its two generators, primary key, insert and update triggers
        /// and a full grant, all in one statement list and transaction.
        /// </summary>
        public void MOZGAS_JOGCIM_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "MOZGAS_JOGCIM tábla létrehozása");
                _beginTransaction(true);

                List<string> qList = new List<string>();

                // GEN_ID adds 1 before returning, so the first generated ID is 101; rows inserted
                // with an explicit ID do not use the generator.
                qList.Add("CREATE GENERATOR GEN_MOZGAS_JOGCIM_ID");
                qList.Add("SET GENERATOR GEN_MOZGAS_JOGCIM_ID TO 100");

                // The version generator is shared by all rows, so VERZIO values grow across the
                // whole table, not per row.
                qList.Add("CREATE GENERATOR GEN_MOZGAS_JOGCIM_VERZIO");
                qList.Add("SET GENERATOR GEN_MOZGAS_JOGCIM_VERZIO TO 0");

                qList.Add(@"CREATE TABLE MOZGAS_JOGCIM (
                   ID                      SMALLINT NOT NULL,          
                   NEV                     STRING_32 NOT NULL,
                   SZIN                    INT32 NOT NULL,                  
                   VERZIO                  INT32 NOT NULL,               
                   DATUM_IDO               DATETIME NOT NULL,
                   D                       SMALLINT NOT NULL, 
                   S                       SMALLINT NOT NULL                 
                   );");

                qList.Add("ALTER TABLE MOZGAS_JOGCIM ADD CONSTRAINT PK_MOZGAS_JOGCIM PRIMARY KEY (ID)");

                // The insert trigger always overwrites VERZIO with the next version number, even
                // when the caller supplied one; ID is generated only when left NULL.
                qList.Add(@"CREATE TRIGGER MOZGAS_JOGCIM_BI FOR MOZGAS_JOGCIM
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_MOZGAS_JOGCIM_ID,1);       
                   NEW.VERZIO = GEN_ID(GEN_MOZGAS_JOGCIM_VERZIO,1);               
                   END");

                // The update trigger assigns a new VERZIO only when the UPDATE leaves it
                // unchanged. Example: a row at VERZIO 5 updated without touching VERZIO gets the
                // next generator value, say 12; an UPDATE that sets VERZIO = 7 keeps 7.
                qList.Add(@"CREATE TRIGGER MOZGAS_JOGCIM_BU FOR MOZGAS_JOGCIM
                   ACTIVE BEFORE UPDATE POSITION 0
                   AS
                   BEGIN
                   IF (OLD.VERZIO = NEW.VERZIO) THEN
                       NEW.VERZIO = GEN_ID(GEN_MOZGAS_JOGCIM_VERZIO,1);  
                   END");

                // WITH GRANT OPTION lets the grantee pass its rights on the table on to other
                // users.
                qList.Add(@"GRANT ALL ON MOZGAS_JOGCIM TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(qList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MOZGAS_JOGCIM_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> MOZGAS_JOGCIM_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "MOZGAS_JOGCIM_TABLA_LETREHOZAS", "Hiba a MOZGAS_JOGCIM tábla létrehozásakor");
                throw new DBException(ex);
            }
        }

        public void MOZGAS_JOGCIM_TABLA_INICIALIZALAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "MOZGAS_JOGCIM tábla inicializálás");
                _beginTransaction(true);

                // The repository is built over this DM instance and inserts the two system entries
                // KILEPES and NINCS_JOGCIM; the table from MOZGAS_JOGCIM_TABLA_LETREHOZAS must
                // exist before this runs.
                MozgasJogcimRepository mjr = new MozgasJogcimRepository(new RepositoryInfo(this));
                mjr.MozgasJogcimRegisztracioRendszer(DBMozgasJogcim.KILEPES);
                mjr.MozgasJogcimRegisztracioRendszer(DBMozgasJogcim.NINCS_JOGCIM);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.MOZGAS_JOGCIM_TABLA_INICIALIZALAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> MOZGAS_JOGCIM_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "MOZGAS_JOGCIM_TABLA_INICIALIZALAS", "Hiba a MOZGAS_JOGCIM_TABLA_INICIALIZALAS eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Adds a nullable SMALLINT MOZGAS_JOGCIM_ID to TRANZAKCIO_ESEMENY, the same type as
        /// MOZGAS_JOGCIM.ID; no foreign key is declared, so existing rows hold NULL and values are
        /// not checked against MOZGAS_JOGCIM.
        /// </summary>
        public void TRANZAKCIO_ESEMENY_MOZGAS_JOGCIM_ID_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "TRANZAKCIO_ESEMENY tábla frissítése MOZGAS_JOGCIM_ID oszloppal");
                _beginTransaction(true);

                List<string> qList = new List<string>();

                qList.Add(string.Format(@"ALTER TABLE TRANZAKCIO_ESEMENY ADD MOZGAS_JOGCIM_ID SMALLINT"));

                _DBPort.ExecuteCommandList(qList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.TRANZAKCIO_ESEMENY_MOZGAS_JOGCIM_ID_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> TRANZAKCIO_ESEMENY_MOZGAS_JOGCIM_ID_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "TRANZAKCIO_ESEMENY_MOZGAS_JOGCIM_ID_OSZLOP_LETREHOZAS", "Hiba az TRANZAKCIO_ESEMENY_MOZGAS_JOGCIM_ID_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(ex);
            }
        }
    }
}
