/*
 * Reads and writes per-device log data in a Firebird database through _DBPort. The listing queries
 * build SQL text on each call: a fixed id, datum_ido, log_tipus head, then columns named by
 * DBEszkozNaploAdat entries, then a FROM on a table whose name carries the device id
 * (ESZKOZ_NAPLO_{id} with _SPEC_ and _MERES_ variants, or a shared table filtered by eszkoz_id).
 * Where several tables are read, the rows are merged into one list and sorted with IDBLogComparer.
 * Log files go in through stored procedures and log records through INSERT … RETURNING, and the
 * new id is written back onto the entity passed in. Each method logs a failure and rethrows it
 * wrapped in DBException.
 */
using TalsaTix.Log;
using TalsaTix.Database;
using TalsaTix.Devices;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data;
using System.IO;
using TalsaTix.Classes;
using FirebirdSql.Data.FirebirdClient;
using System.Data.Common;
using TalsaTix.Devices.RTKSentinelRemoteCan;
using TalsaTix.Devices.ZonaVezerlo;
using TalsaTix.Devices.RFIDReader;
using TalsaTix.Devices.RFIDTerminal;
using TalsaTix.Devices.MultiRFIDReader;
using TalsaTix.Devices.Kullancs3;
using TalsaTix.Devices.GsmAtjelzo;
using TalsaTix.Devices.WeatherStation;
using TalsaTix.Devices.Patrol;
using TalsaTix.Devices.MunkaidoTerminal;
using TalsaTix.Devices.TalsaTixWeatherStationBazis;
using TalsaTix.Devices.TalsaTixWeatherStation;
using TalsaTix.Communications;
using TalsaTix.Interfaces;
using TalsaTix.Devices.TalsaTixBSSD;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// The DM members that only the 001_Babilon copy of DM (001_Babilon/src/TalsaTix/DatabaseManager/DM.cs,
    /// left out of the build) has, moved here as they are: device log queries and log inserts.
    /// </summary>
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Returns the main and spec log rows of one TalsaTix BSSD device for the date filter and
        /// the optional log types, with both kinds built as TalsaTixBSSDDBNaploRekord. Unlike most
        /// listings here, it has no _checkEszkozId guard, so the queries run for any id.
        /// </summary>
        public List<TalsaTixBSSDDBNaploRekord> EszkozKimutatasTalsaTixBSSDBSSDNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                // The type is used only for its Id, which is the key into DBEszkozTipus.DictTipus
                // that yields the main and spec column lists below.
                DBEszkozTipus devTipus = DBEszkozTipus.TALSATIX_BSSD;

                // Environment.TickCount counts milliseconds, so the difference logged before
                // returning is the time taken by both queries and the sort, in ms.
                int kezdoido = Environment.TickCount;
                List<TalsaTixBSSDDBNaploRekord> ret = new List<TalsaTixBSSDDBNaploRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz TalsaTixBSSD fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // Stays empty when no log types are given, so the queries then filter on date
                // only. Otherwise it becomes " AND " plus the clause _createEntityListWhereClause
                // builds over t1.log_tipus, and the same text is reused in the spec query.
                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sb = new StringBuilder();
                // FIRST is Firebird's row limit, so this query returns at most DM.SELECT_MAX_COUNT
                // rows. The spec query below has a cap of its own, so for a cap of N the merged
                // list can hold up to 2N rows.
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                // Each entry appends " , column " from its OszlopNev without the t1 prefix; for
                // columns a and b the select list ends in "t1.log_tipus  , a  , b". The record
                // constructor reads these columns, so this list and the record class have to
                // agree.
                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.DictTipus[devTipus.Id].ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                // For eszkozId 42 this reads table ESZKOZ_NAPLO_42. The date condition comes first
                // and tipusWhere is appended after it, which is why tipusWhere starts with AND.
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                // The text is run as built, with no parameter list; the filter values are already
                // formatted into the SQL.
                DataTable dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    TalsaTixBSSDDBNaploRekord naploRekord = new TalsaTixBSSDDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                //kell a spec napló
                sb = new StringBuilder();
                // Same head and cap as the main query, but the columns come from ListNaploAdatSpec
                // and the table is ESZKOZ_NAPLO_SPEC_{id}.
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.DictTipus[devTipus.Id].ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    // Spec rows go through the same record constructor as main rows, so that
                    // constructor reads whichever of the two column sets the row carries.
                    TalsaTixBSSDDBNaploRekord naploRekord = new TalsaTixBSSDDBNaploRekord(row);
                    // Spec rows are appended after all main rows. Each query is ordered only
                    // within its own table, so the list is not in one sequence until the comparer
                    // sort interleaves the two kinds.
                    ret.Add(naploRekord);
                }

                //rendezzük datum alapján
                ret.Sort(new IDBLogComparer());
                // Logged after the sort, so the figure covers both reads and the merge.
                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                // The original exception is logged first and then wrapped, so callers only ever
                // see DBException from this method.
                LogException(ex, "EszkozKimutatasTalsaTixBSSDFejlesztoiNaplo", "Hiba az EszkozKimutatasTalsaTixBSSDFejlesztoiNaplo eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Inserts one TalsaTix weather station base log record into the device's own
        /// ESZKOZ_NAPLO_{eszkozId} table. The id assigned by the database is written back onto the
        /// entity and into the response. The parameter list is declared outside the try so the
        /// catch can log the values that were bound.
        /// </summary>
        public EntityDBOperationResponse NaploRegisztracio(uint eszkozId, TalsaTixWeatherStationBazisDBNaploRekord entity)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                EntityDBOperationResponse ret = new EntityDBOperationResponse();

                // Writes only the method name at debug level; the bound values appear in the log
                // only on failure.
                LogDebug("NaploRegisztracio");

                // For eszkozId 7 the row goes to ESZKOZ_NAPLO_7, which must already exist with
                // these sixteen columns.
                string tablaNev = string.Format("ESZKOZ_NAPLO_{0}", eszkozId);

                // Each parameter name matches one placeholder in the INSERT below. The values are
                // bound as parameters, not formatted into the text.
                parameterList.Add(_DBPort.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_log_tipus", entity.LogTipus));
                // Allapot, Hiba and Riasztas go to statusz_bitek, hiba_byte and riasztas_bitek.
                // The property names and column names differ, and this mapping is the only place
                // that links them.
                parameterList.Add(_DBPort.CreateDataParameter("@par_statusz_bitek", entity.Allapot));
                parameterList.Add(_DBPort.CreateDataParameter("@par_hiba_byte", entity.Hiba));
                parameterList.Add(_DBPort.CreateDataParameter("@par_riasztas_bitek", entity.Riasztas));

                // GSM, GPS, LoRa and radio fields follow in the same order as their columns in the
                // INSERT column list.
                parameterList.Add(_DBPort.CreateDataParameter("@par_gsm_statusz", entity.GSMStatusz));
                parameterList.Add(_DBPort.CreateDataParameter("@par_gsm_terero", entity.GSMTerero));

                parameterList.Add(_DBPort.CreateDataParameter("@par_gps_sebesseg", entity.GPSSebesseg));
                parameterList.Add(_DBPort.CreateDataParameter("@par_gps_muholdak_szama", entity.GPSMuholdakSzama));
                parameterList.Add(_DBPort.CreateDataParameter("@par_gps_szelesseg", entity.GPSSzelesseg));
                parameterList.Add(_DBPort.CreateDataParameter("@par_gps_hosszusag", entity.GPSHosszusag));

                parameterList.Add(_DBPort.CreateDataParameter("@par_lora_pktrssi", entity.LoraPktRssi));
                parameterList.Add(_DBPort.CreateDataParameter("@par_lora_currentrssi", entity.LoraCurrentRssi));
                parameterList.Add(_DBPort.CreateDataParameter("@par_lora_snr", entity.LoraSnr));

                parameterList.Add(_DBPort.CreateDataParameter("@par_beaconlost", entity.BeaconLost));
                parameterList.Add(_DBPort.CreateDataParameter("@par_radio_on_time", entity.RadioOnTime));

                // The RETURNING target has to be the last parameter added. The sixteen value
                // parameters sit at indexes 0–15 and @id sits at 16, and the read after
                // ExecuteCommand takes index Count - 1. A parameter added after this one would
                // make that read pick a data value instead.
                parameterList.Add(_DBPort.CreateDataParameter("@id", 0, System.Data.DbType.Int64, System.Data.ParameterDirection.ReturnValue));

                // The column list and the VALUES list pair up by position. "returning id" is
                // Firebird syntax that hands the new key back through the ReturnValue parameter.
                string sql = string.Format("INSERT INTO {0} (datum_ido, log_tipus, statusz_bitek, hiba_byte, riasztas_bitek, gsm_statusz, gsm_terero, gps_sebesseg, " +
                                                            " gps_muholdak_szama, gps_szelesseg, gps_hosszusag, lora_pktrssi, lora_currentrssi, lora_snr, beaconlost, radio_on_time)" +
                                                            " VALUES (@par_datum_ido, @par_log_tipus, @par_statusz_bitek, @par_hiba_byte, @par_riasztas_bitek, @par_gsm_statusz, @par_gsm_terero, @par_gps_sebesseg, " +
                                                            " @par_gps_muholdak_szama, @par_gps_szelesseg, @par_gps_hosszusag, @par_lora_pktrssi, @par_lora_currentrssi, @par_lora_snr, @par_beaconlost, " +
                                                            " @par_radio_on_time) returning id"
                                            , tablaNev);

                _DBPort.ExecuteCommand(sql, parameterList);

                // Parses the text of the returned value. A null value, or a value outside the uint
                // range, throws here and ends in DBException.
                entity.Id = UInt32.Parse(parameterList[parameterList.Count - 1].Value.ToString());
                ret.Id = entity.Id;

                return ret;
            }
            catch (Exception ex)
            {
                // Passing parameterList logs the values that were bound when the failure happened.
                LogException(ex, "NaploRegisztracio", "Hiba a napló regisztrációjakor", parameterList);
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Returns up to first log-file rows of the device that are not yet marked as processed,
        /// lowest id first, each wrapped in DBNaploFile3; first defaults to 10. A caller processes
        /// them and reports back through EszkozNaploFileFeldolgozva, which can take them out of
        /// this result.
        /// </summary>
        public List<DBNaploFile3> EszkozNaploFileNincsFeldolgozvaLekerdezes(uint eszkozId, int first = 10)
        {
            String kokLogFile = "EszkozNaploFileNincsFeldolgozvaLekerdezes";
            try
            {
                List<DBNaploFile3> ret = new List<DBNaploFile3>();
                LogDebug(kokLogFile);

                // Start tick for the elapsed-milliseconds debug entry written before returning.
                int kezdoido = Environment.TickCount;

                // This is a per-device table: for device 42 the query reads eszkoz_naplo_file_42.
                string naploFileBlobTableNev = String.Format("eszkoz_naplo_file_{0}", eszkozId);

                // The IS NULL branch is needed because in SQL "NULL <> 1" is not true, so rows
                // never flagged would otherwise be skipped. With first = 10 and 25 pending rows,
                // the ten lowest ids come back, and the next call gets the following ten only once
                // these have been set to 1.
                string sql = String.Format("SELECT FIRST {0} t1.* FROM {1} t1 " +
                                            "  WHERE t1.FELDOLGOZVA is null OR t1.FELDOLGOZVA <> 1 ORDER BY t1.id ", first, naploFileBlobTableNev);
                DataTable dt = _DBPort.ReadDataTable(sql);
                foreach (DataRow row in dt.Rows)
                {
                    DBNaploFile3 naploFile = new DBNaploFile3(row);
                    ret.Add(naploFile);
                }

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                // Passes an empty message; the method name in kokLogFile identifies the failure in
                // the log.
                LogException(ex, kokLogFile, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Writes the Serult, Feldolgozva and FeldolgozasDatumIdo values of nf back to its row,
        /// found by nf.Id, in the device's eszkoz_naplo_file table. Setting Feldolgozva to 1
        /// removes the row from EszkozNaploFileNincsFeldolgozvaLekerdezes; any other value leaves
        /// it listed there.
        /// </summary>
        public void EszkozNaploFileFeldolgozva(uint eszkozId, DBNaploFile3 nf)
        {
            String kokLogFile = "EszkozNaploFileFeldolgozva";
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                LogDebug(kokLogFile);

                int kezdoido = Environment.TickCount;

                string naploFileBlobTableNev = String.Format("eszkoz_naplo_file_{0}", eszkozId);

                // @par_id only selects the row, and the other three parameters are the columns
                // that get overwritten. An Id that has no row in the table matches nothing.
                parameterList.Add(_DBPort.CreateDataParameter("@par_id", nf.Id));
                parameterList.Add(_DBPort.CreateDataParameter("@par_serult", nf.Serult));
                parameterList.Add(_DBPort.CreateDataParameter("@par_feldolgozva", nf.Feldolgozva));
                parameterList.Add(_DBPort.CreateDataParameter("@par_feldolgozas_datum_ido", nf.FeldolgozasDatumIdo));

                string sql = String.Format("UPDATE {0} t1 set t1.serult = @par_serult, t1.feldolgozva = @par_feldolgozva, t1.feldolgozas_datum_ido = @par_feldolgozas_datum_ido " +
                                            " WHERE t1.id = @par_id", naploFileBlobTableNev);

                _DBPort.ExecuteCommand(sql, parameterList);

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
            }
            catch (Exception ex)
            {
                LogException(ex, kokLogFile, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists the main and spec log rows of a TalsaTix weather station in one ANaploRekord list,
        /// plus its measurement rows when the measurement table exists. Each kind is built by its
        /// own record class. An id rejected by _checkEszkozId returns an empty list without any
        /// query.
        /// </summary>
        public List<ANaploRekord> EszkozKimutatasTalsaTixWeatherStationFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            string kokLogFile = "EszkozKimutatasTalsaTixWeatherStationFejlesztoiNaplo";
            try
            {
                int kezdoido = Environment.TickCount;
                List<ANaploRekord> ret = new List<ANaploRekord>();

                LogDebug(String.Format("{0}. eszközId:{1}", kokLogFile, eszkozId));
                // No query runs for an id that fails the check; the caller gets an empty list, not
                // an exception.
                if (!_checkEszkozId(eszkozId)) return ret;

                string tipusWhere = "";
                // This type filter is shared by all three queries below, the measurement query
                // included.
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" and {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sb = new StringBuilder();
                // Each of the up to three queries has its own FIRST cap, so for a cap of N the
                // merged list can reach 3N rows.
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                // The column lists come from the static DBEszkozTipus.TALSATIX_WEATHER_STATION
                // entry, not from a DictTipus lookup.
                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    // Main rows become TalsaTixWeatherStationDBNaploRekord and spec rows become
                    // TalsaTixWeatherStationDBNaploRekordSpec, so callers tell the kinds apart by
                    // runtime type.
                    TalsaTixWeatherStationDBNaploRekord naploRekord = new TalsaTixWeatherStationDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                //kell a spec napló
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    TalsaTixWeatherStationDBNaploRekordSpec naploRekordSpec = new TalsaTixWeatherStationDBNaploRekordSpec(row);
                    ret.Add(naploRekordSpec);
                }

                //kell a mérés napló
                if (_isTableExists(String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId)))
                {
                    // Reached only when ESZKOZ_NAPLO_MERES_{id} exists, so devices without a
                    // measurement table return main and spec rows only.
                    sb = new StringBuilder();
                    sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                    foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdatMeres.Values)
                    {
                        sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                    }
                    // Measurement rows are ordered by datum_ido and then id, so rows that share a
                    // timestamp come back in id order within this table.
                    sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido, t1.id", String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                    dt = _DBPort.ReadDataTable(sb.ToString());
                    foreach (DataRow row in dt.Rows)
                    {
                        TalsaTixWeatherStationDBNaploMeresRekord naploMeresRekord = new TalsaTixWeatherStationDBNaploMeresRekord(row);
                        ret.Add(naploMeresRekord);
                    }
                }

                //rendezzük datum alapján
                ret.Sort(new IDBLogComparer());

                // The elapsed milliseconds are logged twice: once at information level and again
                // through _addDebugLog.
                LogInformation(String.Format("TÁBLA LEKÉRDEZÉS END - IDO: {0}", (Environment.TickCount - kezdoido)));
                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, kokLogFile, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Returns every measurement row of a TalsaTix weather station with datum_ido in
        /// [kezdoDatumIdo, vegDatumIdo). There is no FIRST cap and no table-existence check, so for
        /// a device whose ESZKOZ_NAPLO_MERES_ table does not exist the query fails and surfaces as
        /// DBException.
        /// </summary>
        public List<TalsaTixWeatherStationDBNaploMeresRekord> TalsaTixWeatherStationMeresLekerdezes(uint eszkozId, DateTime kezdoDatumIdo, DateTime vegDatumIdo)
        {
            string kokLogFile = "TalsaTixWeatherStationMeresLekerdezes";
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                int kezdoido = Environment.TickCount;

                List<TalsaTixWeatherStationDBNaploMeresRekord> ret = new List<TalsaTixWeatherStationDBNaploMeresRekord>();

                LogDebug(String.Format("{0} eszközId: {1}", kokLogFile, eszkozId));
                // The bounds are bound as parameters here, unlike the listings, which format the
                // date filter into the SQL.
                parameterList.Add(_DBPort.CreateDataParameter("@par_kezdo_datum_ido", kezdoDatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_veg_datum_ido", vegDatumIdo));

                StringBuilder sb = new StringBuilder();
                // The select head has no FIRST, so the whole window is read regardless of
                // DM.SELECT_MAX_COUNT.
                sb.Append(String.Format("SELECT t1.id, t1.datum_ido, t1.log_tipus "));

                //kell a mérés napló
                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdatMeres.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                // The lower bound is inclusive and the upper bound exclusive. For a window from
                // 10:00 to 11:00, a row at 10:00 is returned and a row at 11:00 is not, so
                // consecutive windows never return the same row twice.
                sb.Append(String.Format(" FROM {0} t1 WHERE t1.datum_ido >= @par_kezdo_datum_ido AND t1.datum_ido < @par_veg_datum_ido ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), kezdoDatumIdo, vegDatumIdo));

                // Only this measurement query runs. No main-log rows are read, so nothing is
                // blanked as in WeatherStationMeresLekerdezes.
                DataTable dt = _DBPort.ReadDataTable(sb.ToString(), parameterList);
                        foreach (DataRow row in dt.Rows)
                        {
                            TalsaTixWeatherStationDBNaploMeresRekord naploMeresRekord = new TalsaTixWeatherStationDBNaploMeresRekord(row);
                            ret.Add(naploMeresRekord);
                        }

                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, kokLogFile, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores one received Kullancs3 log file through stored procedure SP_I_NAPLO_FILE_2_1. The
        /// procedure gets the header fields, both CRC bytes, the damaged flag, the server receive
        /// time and the raw bytes, and the new row's id is written to logFile.RekordId.
        /// </summary>
        public void Kullancs3InsertNaploFileWithFileId(uint eszkozId, Devices.Kullancs3.LogFileWithFileId logFile)
        {
            try
            {
                // The debug entry carries the file's FileIndex, which is also stored as sorszam.
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}",
                    eszkozId, logFile.LogFileHeader.FileIndex);

                // CRC[0] is stored as crc_add and CRC[1] as crc_xor, so a CRC array with fewer
                // than two items throws before the call. fogadas_datum_ido is the server's current
                // time from DateTimeServer, while datum_ido is the time taken from the file
                // header. The data goes in as binary, not as a hex string.
                IDbDataParameter[] parameterList = { _DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                                    _DBPort.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                                                    _DBPort.CreateDataParameter("@par_olvasasi_index", logFile.LogFileHeader.ReadFileIndex),
                                                    _DBPort.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_hossza", logFile.LogFileHeader.LogFileLength),
                                                    _DBPort.CreateDataParameter("@par_szoftver_verzio", logFile.LogFileHeader.SzoftverVerzio),
                                                    _DBPort.CreateDataParameter("@par_crc_add", logFile.CRC[0]),
                                                    _DBPort.CreateDataParameter("@par_crc_xor", logFile.CRC[1]),
                                                    _DBPort.CreateDataParameter("@par_serult", logFile.Serult),
                                                    _DBPort.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                                    _DBPort.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary),
                                            };
                // The procedure returns the new id in column ID of its first row. An empty result
                // makes Rows[0] throw, which ends in DBException.
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE_2_1", parameterList, CommandType.StoredProcedure);
                logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "Kullancs3NSInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists a Kullancs3 device's main, spec and, when present, measurement log rows, all as
        /// Kullancs3DBNaploRekord. Unlike the other listings, the spec and measurement column lists
        /// come from the caller. Spec and measurement rows are filled through
        /// SetEszkozNaploSpecFromRow and SetEszkozNaploMeresFromRow on a blank record.
        /// </summary>
        public List<Kullancs3DBNaploRekord> EszkozKimutatasKullancs3FejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus,
        List<DBEszkozNaploAdat> listNaploAdatSpec, List<DBEszkozNaploAdat> listNaploAdatMeres)
        {
            try
            {
                int kezdoido = Environment.TickCount;
                List<Kullancs3DBNaploRekord> ret = new List<Kullancs3DBNaploRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz Kullancs3 fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId)) return ret;
                // Logged at information level, paired with the END entry that carries the elapsed
                // milliseconds.
                DatabaseLogger.AddLog(LogLevel.Information, String.Format("TÁBLA LEKÉRDEZÉS START"));

                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" and {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                //Lekérdezés Napló rekordokra
                StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                // Only the main query takes its columns from DBEszkozTipus.KULLANCS3; the other
                // two use the caller's lists.
                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.KULLANCS3.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    Kullancs3DBNaploRekord naploRekord = new Kullancs3DBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                //kell a spec napló
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                // Columns come from listNaploAdatSpec in list order. An empty list leaves just id,
                // datum_ido and log_tipus, which the spec setter then has to work with.
                foreach (DBEszkozNaploAdat naploAdat in listNaploAdatSpec)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    // A blank record filled by SetEszkozNaploSpecFromRow, whereas main rows use
                    // the row constructor; every kind stays one class, so the list needs no common
                    // base type.
                    Kullancs3DBNaploRekord naploRekordSpec = new Kullancs3DBNaploRekord();
                    naploRekordSpec.SetEszkozNaploSpecFromRow(row);
                    ret.Add(naploRekordSpec);
                }

                //kell a mérés napló
                if (_isTableExists(String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId)))
                {
                    //Lekérdezés Mérés rekordokra
                    sb = new StringBuilder();
                    sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                    // The measurement columns come from the caller's listNaploAdatMeres, in list
                    // order.
                    foreach (DBEszkozNaploAdat naploAdat in listNaploAdatMeres)
                    {
                        sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                    }
                    // Only the date filter is applied here; tipusWhere is not added, so
                    // measurement rows come back whatever log types were requested.
                    sb.Append(String.Format(" FROM {0} t1 WHERE {1} ORDER BY t1.datum_ido, t1.id", String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1")));

                    dt = _DBPort.ReadDataTable(sb.ToString());
                    foreach (DataRow row in dt.Rows)
                    {
                        Kullancs3DBNaploRekord naploMeresRekord = new Kullancs3DBNaploRekord();
                        // Measurement rows use their own setter, so the same record class carries
                        // whichever column set its row came from.
                        naploMeresRekord.SetEszkozNaploMeresFromRow(row);
                        ret.Add(naploMeresRekord);
                    }
                }

                //rendezzük datum alapján
                ret.Sort(new IDBLogComparer());

                // The END entry reports the milliseconds since kezdoido, covering all queries and
                // the sort.
                DatabaseLogger.AddLog(LogLevel.Information, String.Format("TÁBLA LEKÉRDEZÉS END - IDO: {0}", (Environment.TickCount - kezdoido)));
                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "EszkozKimutatasKullancs3FejlesztoiNaplo", "Hiba az EszkozKimutatasKullancs3FejlesztoiNaplo eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Returns only the measurement rows of a Kullancs3 device, at most DM.SELECT_MAX_COUNT of
        /// them, with the caller's column list, as Kullancs3DBNaploMeresRekord. It does not check
        /// that the measurement table exists, so for a device without one the query fails and
        /// surfaces as DBException.
        /// </summary>
        public List<Kullancs3DBNaploMeresRekord> EszkozKimutatasKullancs3Meres(uint eszkozId, List<DBEszkozNaploAdat> listAdat, FilterDateTime filter)
        {
            try
            {
                int kezdoido = Environment.TickCount;
                List<Kullancs3DBNaploMeresRekord> ret = new List<Kullancs3DBNaploMeresRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz Kullancs3 mérés lekérdezése. eszközId:{0}", eszkozId);

                // A rejected id returns the empty list before any SQL is built.
                if (!_checkEszkozId(eszkozId)) return ret;

                string lekerdezesSql = "";

                //Lekérdezés Mérés rekordokra
                StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in listAdat)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                // The rows are ordered by datum_ido and then id; the lower-case keywords make no
                // difference to the database.
                sb.Append(String.Format(" from {0} t1 where {1} order by t1.datum_ido, t1.id", String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1")));
                lekerdezesSql = sb.ToString();

                DataTable dt = _DBPort.ReadDataTable(lekerdezesSql);
                foreach (DataRow row in dt.Rows)
                {
                    // Each row goes straight into the measurement record constructor. There is no
                    // merge step, so no comparer sort follows.
                    Kullancs3DBNaploMeresRekord naploMeresRekord = new Kullancs3DBNaploMeresRekord(row);
                    ret.Add(naploMeresRekord);
                }

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "EszkozKimutatasKullancs3Meres", "Hiba az eszköz Kullancs3 mérés lekérdezésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores a Multi RFID Reader log file through stored procedure SP_I_NAPLO_FILE_2, with its
        /// data as the string from GetAdatString, and copies the returned ID to logFile.RekordId.
        /// MultiRFIDReaderInsertNaploRekord sends that id as naplo_file_id, so the file has to be
        /// inserted before its records.
        /// </summary>
        public void MultiRFIDReaderInsertNaploFile(uint eszkozId, Devices.MultiRFIDReader.LogFileWithFileId logFile)
        {
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Logfile beszúrása;  eszkoz_id: {0}, logfile_id: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                // read_index gets the header's WriteIndex, sorszam gets its FileIndex, and the
                // receive time is the server's current time.
                IDbDataParameter[] parameterList = { _DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                                    _DBPort.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                                                    _DBPort.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                                    _DBPort.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                                    _DBPort.CreateDataParameter("@par_adat_string", logFile.GetAdatString()),
                                                    _DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex),
                                                    _DBPort.CreateDataParameter("@par_serult", logFile.Serult),
                                            };

                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE_2", parameterList, CommandType.StoredProcedure);
                // Rows[0] throws when the procedure returns no row; otherwise the ID column's text
                // is parsed as uint.
                logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "InsertNaploAdat", "Hiba a napló logfile beszúrásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Inserts one Multi RFID Reader log record into the table Parser.GetNaploTablaNev gives
        /// for this device type, linked to its file through logFile.RekordId. The new id is stored
        /// on baseLog and also returned. Call it only after the file's own insert has set RekordId.
        /// </summary>
        public UInt32 MultiRFIDReaderInsertNaploRekord(uint eszkozId, Devices.MultiRFIDReader.BaseLogPacket baseLog, Devices.MultiRFIDReader.LogFileWithFileId logFile)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                // These zero defaults are stored whenever the packet carries no status data.
                UInt32 belepesiAzonosito = 0;
                int kartyaId = 0;

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Naplo mentése;  eszkoz_id: {0}, log_id: {1}", eszkozId, baseLog.LogIndex);
                // Entry id and card id exist only on status packets; every other packet kind keeps
                // the zeros.
                if (baseLog.ILog is MultiRFIDReaderStatusBasePacket)
                {
                    MultiRFIDReaderStatusBasePacket pck = baseLog.ILog as MultiRFIDReaderStatusBasePacket;
                    belepesiAzonosito = pck.BelepesiAzonosito;
                    kartyaId = pck.KartyaId;
                }

                // When ILog is null, the record stores the hex string of an empty array.
                byte[] adat = new byte[0];
                if (baseLog.ILog != null) adat = baseLog.ILog.Adat;
                StringBuilder sql = new StringBuilder();
                // The VALUES list is left open here and closed by ") returning id" after the
                // parameters are added. Both lists must keep the same twelve columns in the same
                // order.
                sql.Append(String.Format("insert into {0} (eszkoz_id, sorszam, datum_ido, log_tipus, secoffset, adat_string, read_index, naplo_file_id, belepesi_azonosito, kartya_id, kartya_szam, kartya_szabvany) ", Parser.GetNaploTablaNev(DBEszkozTipus.MULTI_RFID_READER.Id, 0)));
                sql.Append(" values (@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_log_tipus, @par_secoffset, "
                                                + " @par_adat_string, @par_read_index, @PAR_NAPLO_FILE_ID, @par_belepesi_azonosito, @par_kartya_id, @par_kartya_szam, @par_kartya_szabvany ");

                //Paraméterek beállítása
                parameterList.Add(_DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId));
                parameterList.Add(_DBPort.CreateDataParameter("@par_sorszam", baseLog.LogIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
                parameterList.Add(_DBPort.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
                // The raw packet bytes are stored as a hex string, not as binary.
                parameterList.Add(_DBPort.CreateDataParameter("@par_adat_string", Packets.GetHexStringFromByteArray(adat)));
                parameterList.Add(_DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));
                parameterList.Add(_DBPort.CreateDataParameter("@par_belepesi_azonosito", belepesiAzonosito));
                parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_id", kartyaId));
                // Card number and card standard come from the packet when it is a
                // PacketKartyaSzam; otherwise both are bound as DBNull, so the columns get NULL.
                // Either branch adds exactly two parameters, which keeps @id at index 12 of the
                // 13.
                if (baseLog.ILog is Devices.MultiRFIDReader.PacketKartyaSzam)
                {
                    parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_szam", (baseLog.ILog as Devices.MultiRFIDReader.PacketKartyaSzam).GetKartyaSzam()));
                    parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_szabvany", (baseLog.ILog as Devices.MultiRFIDReader.PacketKartyaSzam).GetKartyaSzabvany()));
                }
                else
                {
                    parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_szam", DBNull.Value));
                    parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_szabvany", DBNull.Value));
                }
                // This is added last because the id is read back from index Count - 1 after the
                // command runs.
                parameterList.Add(_DBPort.CreateDataParameter("@id", "", System.Data.DbType.Int64, System.Data.ParameterDirection.ReturnValue));

                sql.Append(") returning id");

                _DBPort.ExecuteCommand(sql.ToString(), parameterList);
                // The value is parsed as uint and stored on baseLog before being returned; a null
                // return value throws and ends in DBException.
                baseLog.NaploLogFileRekordId = UInt32.Parse(parameterList[parameterList.Count - 1].Value.ToString());

                return baseLog.NaploLogFileRekordId;
            }
            catch (Exception ex)
            {
                LogException(ex, "InsertNaploStatus", "Hiba a napló státusz beszúrásakor", parameterList);
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores a Multi RFID Reader log file through the SP_I_NAPLO_FILE procedure. Unlike
        /// MultiRFIDReaderInsertNaploFile, it uses the caller's readIndex instead of the header's
        /// WriteIndex and sends no receive time. The returned ID goes to logfile.RekordId.
        /// </summary>
        public void MultiRFIDReaderInsertJeloloNaploFile(uint eszkozId, Devices.MultiRFIDReader.LogFileWithFileId logfile, int readIndex)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "InsertNaploRekord;  eszkoz_id: {0}, log_id: {1}", eszkozId, logfile.LogFileHeader.FileIndex);

                parameterList.Add(_DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId));
                parameterList.Add(_DBPort.CreateDataParameter("@par_sorszam", logfile.LogFileHeader.FileIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_bejegyzesek_szama", logfile.LogFileHeader.LogFileCount));
                parameterList.Add(_DBPort.CreateDataParameter("@par_adat_string", logfile.GetAdatString()));
                parameterList.Add(_DBPort.CreateDataParameter("@par_read_index", readIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_serult", logfile.Serult));
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE", parameterList, CommandType.StoredProcedure);
                logfile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "InsertJeloloNaploFile", "Hiba a jelölő napló file beszúrásakor", parameterList);
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Returns the last loaded log record of a Multi RFID Reader, as recorded in eszkoz_seged,
        /// or an empty MultiRFIDReaderDBNaploRekord when there is none. On first use it creates the
        /// device's eszkoz_seged row with zero ids. The read and the possible insert run in one
        /// transaction, which is rolled back on failure.
        /// </summary>
        public MultiRFIDReaderDBNaploRekord MultiRFIDReaderUtolsoNaploRekordLekerdezesSegedTablabol(uint eszkozId)
        {
            try
            {
                _beginTransaction(true);

                String sql = String.Format("select t1.utolso_naplo_rekord_id from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId);
                // A null or empty result means the device has no eszkoz_seged row yet.
                string utolsoId = _DBPort.ReadOneData(sql);
                MultiRFIDReaderDBNaploRekord ret = new MultiRFIDReaderDBNaploRekord();
                if (string.IsNullOrEmpty(utolsoId))
                {
                    // The new row starts with both last ids at 0. The next call therefore takes
                    // the else branch and looks up id 0.
                    sql = String.Format("insert into eszkoz_seged(eszkoz_id, utolso_naplo_file_id, utolso_naplo_rekord_id) values({0}, 0, 0)", eszkozId);
                    _DBPort.ExecuteCommand(sql);
                }
                else
                {
                    //Lekérdezzük a skt. legutolso betöltött naplórekord
                    uint id = UInt32.Parse(utolsoId);
                    // Looks up the stored id in the table that Parser.GetNaploTablaNev gives for
                    // this type. If no row has that id, including the 0 written on first use, the
                    // empty record from above is returned.
                    sql = String.Format("select t1.id, t1.eszkoz_id, t1.sorszam, t1.datum_ido, t1.log_tipus, t1.adat_string, t1.read_index, t1.naplo_file_id "
                                        + " from {0} t1 where (t1.id = {1})", Parser.GetNaploTablaNev(DBEszkozTipus.MULTI_RFID_READER.Id, 0), id);
                    DataTable dt = _DBPort.ReadDataTable(sql);
                    if (dt.Rows.Count > 0) ret = new MultiRFIDReaderDBNaploRekord(dt.Rows[0]);
                }

                // Commits the insert in the first-use case; in the read-only case it just closes
                // the transaction.
                _commit();

                return ret;
            }
            catch (Exception ex)
            {
                // Rolls back before logging so the helper-table insert is undone when the later
                // lookup fails.
                _rollback();
                LogException(ex, "RFIDReaderUtolsoNaploRekordLekerdezesSegedTablabol", "Hiba az eszköz utolsó napló rekordjának lekérdezésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists one Multi RFID Reader's log records from the shared NR_MULTI_RFIDREADER table,
        /// selected by eszkoz_id, with a fixed column list. There is no spec or measurement part,
        /// so the ORDER BY alone sets the order and no comparer sort is needed.
        /// </summary>
        public List<MultiRFIDReaderDBNaploRekord> EszkozKimutatasMultiRFIDReaderFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                int kezdoido = Environment.TickCount;
                List<MultiRFIDReaderDBNaploRekord> ret = new List<MultiRFIDReaderDBNaploRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz Multi RFID Reader fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId)) return ret;

                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sql = new StringBuilder();
                // The fixed columns include the card and entry-id fields written by
                // MultiRFIDReaderInsertNaploRekord.
                sql.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus, t1.sorszam, t1.read_index, t1.naplo_file_id, "
                                                + " t1.adat_string, t1.kartya_id, t1.kartya_szam, t1.kartya_szabvany, t1.belepesi_azonosito ", DM.SELECT_MAX_COUNT));
                // eszkoz_id narrows the shared table to this device, and the date condition and
                // the optional type condition follow with AND.
                sql.Append(String.Format(" FROM NR_MULTI_RFIDREADER t1 WHERE t1.eszkoz_id = {0} AND {1} {2} ORDER BY t1.datum_ido", eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sql.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    MultiRFIDReaderDBNaploRekord naploRekord = new MultiRFIDReaderDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "EszkozKimutatasMultiRFIDReaderFejlesztoiNaplo", "Hiba az EszkozKimutatasMultiRFIDReaderFejlesztoiNaplo eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores a Munkaido terminal log file with the same fields and the same
        /// SP_I_NAPLO_FILE_2_1 procedure as the Kullancs3 variant, and writes the returned ID to
        /// logFile.RekordId.
        /// </summary>
        public void MunkaidoTerminalInsertNaploFileWithFileId(uint eszkozId, Devices.MunkaidoTerminal.LogFileWithFileId logFile)
        {
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}",
                    eszkozId, logFile.LogFileHeader.FileIndex);

                IDbDataParameter[] parameterList = { _DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                                    _DBPort.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                                                    _DBPort.CreateDataParameter("@par_olvasasi_index", logFile.LogFileHeader.ReadFileIndex),
                                                    _DBPort.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_hossza", logFile.LogFileHeader.LogFileLength),
                                                    _DBPort.CreateDataParameter("@par_szoftver_verzio", logFile.LogFileHeader.SzoftverVerzio),
                                                    _DBPort.CreateDataParameter("@par_crc_add", logFile.CRC[0]),
                                                    _DBPort.CreateDataParameter("@par_crc_xor", logFile.CRC[1]),
                                                    _DBPort.CreateDataParameter("@par_serult", logFile.Serult),
                                                    _DBPort.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                                    _DBPort.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary),
                                            };
                // The new id comes back as column ID of the procedure's first row.
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE_2_1", parameterList, CommandType.StoredProcedure);
                logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "MunkaidoTerminalNSInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists a Munkaido terminal's main and spec log rows as MunkaidoTerminalDBNaploRekord and
        /// sorts them together. Main rows go through the row constructor and spec rows through
        /// SetEszkozNaploSpecFromRow.
        /// </summary>
        public List<MunkaidoTerminalDBNaploRekord> EszkozKimutatasMunkaidoTerminalFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                DBEszkozTipus devTipus = DBEszkozTipus.RFID_TERMINAL;

                int kezdoido = Environment.TickCount;
                List<MunkaidoTerminalDBNaploRekord> ret = new List<MunkaidoTerminalDBNaploRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz RFID Terminál fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // A rejected id returns an empty list before either query runs.
                if (!_checkEszkozId(eszkozId)) return ret;

                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in devTipus.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                // The main rows come from the device's own ESZKOZ_NAPLO_{id} table, with up to
                // DM.SELECT_MAX_COUNT rows.
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    MunkaidoTerminalDBNaploRekord naploRekord = new MunkaidoTerminalDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                //kell a spec napló
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in devTipus.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                // Spec rows use the same date and type filter, from ESZKOZ_NAPLO_SPEC_{id}.
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    // A blank record filled by the spec setter, since spec rows carry a different
                    // column set than the constructor reads.
                    MunkaidoTerminalDBNaploRekord naploRekordSpec = new MunkaidoTerminalDBNaploRekord();
                    naploRekordSpec.SetEszkozNaploSpecFromRow(row);
                    ret.Add(naploRekordSpec);
                }

                //rendezzük datum alapján
                ret.Sort(new IDBLogComparer());

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "EszkozKimutatasRTKSentinelRemoteCanNaplo", "Hiba az EszkozKimutatasRTKSentinelRemoteCanNaplo eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores a Patrol log file through SP_I_NAPLO_FILE_2_1 with header fields, CRC bytes, the
        /// damaged flag, the server receive time and binary data, and writes the returned ID to
        /// logFile.RekordId.
        /// </summary>
        public void PatrolInsertNaploFileWithFileId(uint eszkozId, Devices.Patrol.LogFileWithFileId logFile)
        {
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}",
                    eszkozId, logFile.LogFileHeader.FileIndex);

                IDbDataParameter[] parameterList = { _DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                                    _DBPort.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                                                    _DBPort.CreateDataParameter("@par_olvasasi_index", logFile.LogFileHeader.ReadFileIndex),
                                                    _DBPort.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_hossza", logFile.LogFileHeader.LogFileLength),
                                                    _DBPort.CreateDataParameter("@par_szoftver_verzio", logFile.LogFileHeader.SzoftverVerzio),
                                                    _DBPort.CreateDataParameter("@par_crc_add", logFile.CRC[0]),
                                                    _DBPort.CreateDataParameter("@par_crc_xor", logFile.CRC[1]),
                                                    _DBPort.CreateDataParameter("@par_serult", logFile.Serult),
                                                    _DBPort.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                                    _DBPort.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary),
                                            };
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE_2_1", parameterList, CommandType.StoredProcedure);
                logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "PatrolInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Same eszkoz_seged flow as the Multi RFID Reader variant, returning a
        /// PatrolDBNaploRekord. The stored last id is looked up in the table
        /// Parser.GetNaploTablaNev returns for the type Id passed to it.
        /// </summary>
        public Devices.Patrol.PatrolDBNaploRekord PatrolUtolsoNaploRekordLekerdezesSegedTablabol(uint eszkozId)
        {
            try
            {
                _beginTransaction(true);

                String sql = String.Format("select t1.utolso_naplo_rekord_id from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId);
                string utolsoId = _DBPort.ReadOneData(sql);
                Devices.Patrol.PatrolDBNaploRekord ret = new Devices.Patrol.PatrolDBNaploRekord();
                // With no helper row yet, one is created with zero ids and the empty record is
                // returned.
                if (string.IsNullOrEmpty(utolsoId))
                {
                    sql = String.Format("insert into eszkoz_seged(eszkoz_id, utolso_naplo_file_id, utolso_naplo_rekord_id) values({0}, 0, 0)", eszkozId);
                    _DBPort.ExecuteCommand(sql);
                }
                else
                {
                    //Lekérdezzük a skt. legutolso betöltött naplórekordot
                    uint id = UInt32.Parse(utolsoId);
                    sql = String.Format("select t1.id, t1.eszkoz_id, t1.sorszam, t1.datum_ido, t1.log_tipus, t1.adat_string, t1.read_index, t1.naplo_file_id "
                                        + " from {0} t1 where (t1.id = {1})", Parser.GetNaploTablaNev(DBEszkozTipus.ZONA_VEZERLO.Id, 0), id);
                    DataTable dt = _DBPort.ReadDataTable(sql);
                    // A stored id that matches no row leaves the empty record from above as the
                    // result.
                    if (dt.Rows.Count > 0) ret = new Devices.Patrol.PatrolDBNaploRekord(dt.Rows[0]);
                }

                _commit();

                return ret;
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "PatrolUtolsoNaploRekordLekerdezesSegedTablabol", "Hiba az eszköz utolsó napló rekordjának lekérdezésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists a Patrol device's main and spec log rows as PatrolDBNaploRekord, with columns from
        /// DBEszkozTipus.PATROL, and merges them with the comparer sort.
        /// </summary>
        public List<Devices.Patrol.PatrolDBNaploRekord> EszkozKimutatasPatrolFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                DBEszkozTipus devTipus = DBEszkozTipus.PATROL;

                int kezdoido = Environment.TickCount;
                List<Devices.Patrol.PatrolDBNaploRekord> ret = new List<Devices.Patrol.PatrolDBNaploRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz Patrol fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId)) return ret;

                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in devTipus.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                // For device 42 this reads ESZKOZ_NAPLO_42 with the date condition and then the
                // optional AND type condition.
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    Devices.Patrol.PatrolDBNaploRekord naploRekord = new Devices.Patrol.PatrolDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                //kell a spec napló
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in devTipus.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    // Spec rows are built blank and filled by SetEszkozNaploSpecFromRow.
                    Devices.Patrol.PatrolDBNaploRekord naploRekordSpec = new Devices.Patrol.PatrolDBNaploRekord();
                    naploRekordSpec.SetEszkozNaploSpecFromRow(row);
                    ret.Add(naploRekordSpec);
                }

                //rendezzük datum alapján
                ret.Sort(new IDBLogComparer());

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "EszkozKimutatasPatrolFejlesztoiNaplo", "Hiba az EszkozKimutatasPatrolFejlesztoiNaplo eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores an RFID Reader log file through SP_I_NAPLO_FILE_2. Unlike the Multi variant, the
        /// sequence number comes from logFile.Sorszam rather than from the header, and the returned
        /// ID goes to logFile.RekordId.
        /// </summary>
        public void RFIDReaderInsertNaploFile(uint eszkozId, Devices.RFIDReader.LogFile logFile)
        {
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Logfile beszúrása;  eszkoz_id: {0}, logfile_id: {1}", eszkozId, logFile.Sorszam);

                IDbDataParameter[] parameterList = { _DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                                    _DBPort.CreateDataParameter("@par_sorszam", logFile.Sorszam),
                                                    _DBPort.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                                    _DBPort.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                                    _DBPort.CreateDataParameter("@par_adat_string", logFile.GetAdatString()),
                                                    _DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex),
                                                    _DBPort.CreateDataParameter("@par_serult", logFile.Serult),
                                            };

                // The procedure returns the new id as column ID of its first row.
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE_2", parameterList, CommandType.StoredProcedure);
                logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "InsertNaploAdat", "Hiba a napló logfile beszúrásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Inserts one RFID Reader log record into the table Parser.GetNaploTablaNev gives for
        /// RFID_READER, linked to its file by logFile.RekordId. The new id is stored on baseLog and
        /// returned. The file insert has to run first so RekordId is set.
        /// </summary>
        public UInt32 RFIDReaderInsertNaploRekord(uint eszkozId, Devices.RFIDReader.BaseLogPacket baseLog, Devices.RFIDReader.LogFile logFile)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                UInt32 belepesiAzonosito = 0;
                int kartyaId = 0;

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Napló mentése;  eszkoz_id: {0}, log_id: {1}", eszkozId, baseLog.LogIndex);
                // Only status packets supply an entry id and a card id; other packets store zeros.
                if (baseLog.ILog is RFIDReaderStatusBasePacket)
                {
                    RFIDReaderStatusBasePacket pck = baseLog.ILog as RFIDReaderStatusBasePacket;
                    belepesiAzonosito = pck.BelepesiAzonosito;
                    kartyaId = pck.KartyaId;
                }

                byte[] adat = new byte[0];
                if (baseLog.ILog != null) adat = baseLog.ILog.Adat;
                StringBuilder sql = new StringBuilder();
                // The VALUES list stays open until ") returning id" is appended after the
                // parameters, and its twelve placeholders match the column list by position.
                sql.Append(String.Format("insert into {0} (eszkoz_id, sorszam, datum_ido, log_tipus, secoffset, adat_string, read_index, naplo_file_id, belepesi_azonosito, kartya_id, kartya_szam, kartya_szabvany) ", Parser.GetNaploTablaNev(DBEszkozTipus.RFID_READER.Id, 0)));
                sql.Append(" values (@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_log_tipus, @par_secoffset, "
                                                + " @par_adat_string, @par_read_index, @PAR_NAPLO_FILE_ID, @par_belepesi_azonosito, @par_kartya_id, @par_kartya_szam, @par_kartya_szabvany ");

                //Paraméterek beállítása
                parameterList.Add(_DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId));
                parameterList.Add(_DBPort.CreateDataParameter("@par_sorszam", baseLog.LogIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
                parameterList.Add(_DBPort.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
                parameterList.Add(_DBPort.CreateDataParameter("@par_adat_string", Packets.GetHexStringFromByteArray(adat)));
                parameterList.Add(_DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));
                parameterList.Add(_DBPort.CreateDataParameter("@par_belepesi_azonosito", belepesiAzonosito));
                parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_id", kartyaId));
                // Either branch adds exactly two parameters, which keeps @id as the last of 13.
                if (baseLog.ILog is Devices.RFIDReader.PacketKartyaSzam)
                {
                    parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_szam", (baseLog.ILog as Devices.RFIDReader.PacketKartyaSzam).KartyaSzam));
                    // The card standard is always 1 when a card number is present; the Multi
                    // variant reads it from the packet instead.
                    parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_szabvany", (byte)1));
                }
                else
                {
                    parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_szam", DBNull.Value));
                    parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_szabvany", DBNull.Value));
                }
                // The last parameter is where the RETURNING id lands; it is read back from index
                // Count - 1.
                parameterList.Add(_DBPort.CreateDataParameter("@id", "", System.Data.DbType.Int64, System.Data.ParameterDirection.ReturnValue));

                sql.Append(") returning id");

                _DBPort.ExecuteCommand(sql.ToString(), parameterList);
                baseLog.NaploLogFileRekordId = UInt32.Parse(parameterList[parameterList.Count - 1].Value.ToString());

                return baseLog.NaploLogFileRekordId;
            }
            catch (Exception ex)
            {
                LogException(ex, "RFIDReaderInsertNaploRekord", "Hiba a napló mentésekor", parameterList);
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores an RFID Reader log file through SP_I_NAPLO_FILE with the caller's readIndex and
        /// logfile.Sorszam, and copies the returned ID to logfile.RekordId.
        /// </summary>
        public void RFIDReaderInsertJeloloNaploFile(uint eszkozId, Devices.RFIDReader.LogFile logfile, int readIndex)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "InsertNaploRekord;  eszkoz_id: {0}, log_id: {1}", eszkozId, logfile.Sorszam);

                parameterList.Add(_DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId));
                parameterList.Add(_DBPort.CreateDataParameter("@par_sorszam", logfile.Sorszam));
                parameterList.Add(_DBPort.CreateDataParameter("@par_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_bejegyzesek_szama", logfile.LogFileHeader.LogFileCount));
                parameterList.Add(_DBPort.CreateDataParameter("@par_adat_string", logfile.GetAdatString()));
                parameterList.Add(_DBPort.CreateDataParameter("@par_read_index", readIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_serult", logfile.Serult));
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE", parameterList, CommandType.StoredProcedure);
                logfile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "InsertJeloloNaploFile", "Hiba a jelölő napló file beszúrásakor", parameterList);
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores a marker record through SP_I_NAPLO_REKORD_RFIDREADER with the caller's readIndex
        /// and the file's RekordId, then writes the procedure's returned ID to
        /// baseLog.NaploLogFileRekordId. No card number or card standard is sent.
        /// </summary>
        public void RFIDReaderInsertJeloloNaploRekord(uint eszkozId, Devices.RFIDReader.BaseLogPacket baseLog, Devices.RFIDReader.LogFile logFile, int readIndex)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                UInt32 belepesiAzonosito = 0;
                int kartyaId = 0;

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "NaploStátusz beszúrása;  eszkoz_id: {0}, log_id: {1}", eszkozId, baseLog.LogIndex);

                // Entry id and card id come only from status packets; otherwise they stay 0.
                if (baseLog.ILog is RFIDReaderStatusBasePacket)
                {
                    RFIDReaderStatusBasePacket pck = baseLog.ILog as RFIDReaderStatusBasePacket;
                    belepesiAzonosito = pck.BelepesiAzonosito;
                    kartyaId = pck.KartyaId;
                }

                // The data is always empty here, so adat_string gets the hex form of zero bytes
                // even when the packet has data.
                byte[] adat = new byte[0];

                parameterList.Add(_DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId));
                parameterList.Add(_DBPort.CreateDataParameter("@par_sorszam", baseLog.LogIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
                parameterList.Add(_DBPort.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
                parameterList.Add(_DBPort.CreateDataParameter("@par_adat_string", Packets.GetHexStringFromByteArray(adat)));
                parameterList.Add(_DBPort.CreateDataParameter("@par_read_index", readIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));
                parameterList.Add(_DBPort.CreateDataParameter("@par_belepesi_azonosito", belepesiAzonosito));
                parameterList.Add(_DBPort.CreateDataParameter("@par_kartya_id", kartyaId));
                // The new id is read from column ID of the procedure's first row, not from a
                // RETURNING parameter.
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_REKORD_RFIDREADER", parameterList, CommandType.StoredProcedure);
                baseLog.NaploLogFileRekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "InsertNaploStatus", "Hiba a napló státusz beszúrásakor", parameterList);
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Asks SP_S_UTOLSO_NR_RFIDREADER for the device's last record. Only a result of exactly
        /// one row yields a filled record; zero rows or several give an empty
        /// RFIDReaderDBNaploRekord.
        /// </summary>
        public RFIDReaderDBNaploRekord RFIDReaderUtolsoNaploRekordLekerdezes(uint eszkozId)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                parameterList.Add(_DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId));
                DataTable dt = _DBPort.ReadDataTable("SP_S_UTOLSO_NR_RFIDREADER", parameterList, CommandType.StoredProcedure);
                // Exactly one row is required, so a result with two rows is treated like no
                // result.
                if (dt.Rows.Count == 1)
                {
                    return new RFIDReaderDBNaploRekord(dt.Rows[0]);
                }
                return new RFIDReaderDBNaploRekord();
            }
            catch (Exception ex)
            {
                LogException(ex, "UtolsoNaploRekordLekerdezes", "Hiba az eszköz utolsó napló rekordjának lekérdezésekor", parameterList);
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Same eszkoz_seged flow as the Multi RFID Reader variant, reading from the table
        /// Parser.GetNaploTablaNev gives for RFID_READER. Returns an empty record on first use,
        /// when the helper row is created, or when the stored id has no row.
        /// </summary>
        public RFIDReaderDBNaploRekord RFIDReaderUtolsoNaploRekordLekerdezesSegedTablabol(uint eszkozId)
        {
            try
            {
                _beginTransaction(true);

                String sql = String.Format("select t1.utolso_naplo_rekord_id from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId);
                string utolsoId = _DBPort.ReadOneData(sql);
                RFIDReaderDBNaploRekord ret = new RFIDReaderDBNaploRekord();
                // A null or empty value means there is no helper row for the device, so one is
                // inserted with both last ids at 0.
                if (string.IsNullOrEmpty(utolsoId))
                {
                    sql = String.Format("insert into eszkoz_seged(eszkoz_id, utolso_naplo_file_id, utolso_naplo_rekord_id) values({0}, 0, 0)", eszkozId);
                    _DBPort.ExecuteCommand(sql);
                }
                else
                {
                    //Lekérdezzük a skt. legutolso betöltött naplórekordot
                    uint id = UInt32.Parse(utolsoId);
                    sql = String.Format("select t1.id, t1.eszkoz_id, t1.sorszam, t1.datum_ido, t1.log_tipus, t1.adat_string, t1.read_index, t1.naplo_file_id "
                                        + " from {0} t1 where (t1.id = {1})", Parser.GetNaploTablaNev(DBEszkozTipus.RFID_READER.Id, 0), id);
                    DataTable dt = _DBPort.ReadDataTable(sql);
                    // A stored id that matches no row keeps the empty record as the result.
                    if (dt.Rows.Count > 0) ret = new RFIDReaderDBNaploRekord(dt.Rows[0]);
                }

                _commit();

                return ret;
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "RFIDReaderUtolsoNaploRekordLekerdezesSegedTablabol", "Hiba az eszköz utolsó napló rekordjának lekérdezésekor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Makes sure the device has an eszkoz_seged row, inserting one with zero last ids when the
        /// select finds none. Calling it again leaves an existing row untouched.
        /// </summary>
        public void EszkozSegedLetrehozas(uint eszkozId)
        {
            try
            {
                _beginTransaction(true);

                // Only whether a row exists matters; the id that is read is not used further.
                String sql = String.Format("select t1.id from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId);
                string utolsoId = _DBPort.ReadOneData(sql);
                if (string.IsNullOrEmpty(utolsoId))
                {
                    sql = String.Format("insert into eszkoz_seged(eszkoz_id, utolso_naplo_file_id, utolso_naplo_rekord_id) values({0}, 0, 0)", eszkozId);
                    _DBPort.ExecuteCommand(sql);
                }

                _commit();
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "EszkozSegedLetrehozas", "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Returns the highest log-file sequence number stored in naplo_file for the device, or 0
        /// when there is none. max over no rows gives NULL, which TryParse rejects, leaving 0.
        /// </summary>
        public long RFIDReaderUtolsoFileSorszamLekerdezes(uint eszkozId)
        {
            try
            {
                // The single read runs inside its own transaction, which is committed before the
                // value is logged.
                _beginTransaction(true);

                String sql = String.Format("select max(t1.sorszam) from naplo_file t1 where t1.eszkoz_id ={0}", eszkozId);
                string val = DBPort.ReadOneData(sql);
                long ret = 0;
                long.TryParse(val, out ret);
                _commit();

                LogDebug(String.Format("RFIDReaderUtolsoFileSorszamLekerdezes:{0}", ret));

                return ret;
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "RFIDReaderUtolsoFileSorszamLekerdezes", "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Returns read_index of the device's naplo_file row with the highest id, that is, the
        /// newest insert rather than the one with the highest sequence number. Returns 0 when there
        /// is no row or the value is not a whole number.
        /// </summary>
        public long RFIDReaderUtolsoOlvasasiIndexLekerdezes(uint eszkozId)
        {
            try
            {
                _beginTransaction(true);

                // The subquery picks the row by max(id); a device with no files yields no row, and
                // the result is 0.
                String sql = String.Format("select t1.read_index from naplo_file t1 where  t1.id = (select max(t2.id) from naplo_file t2 where t2.eszkoz_id ={0})", eszkozId);
                string val = DBPort.ReadOneData(sql);
                long ret = 0;
                long.TryParse(val, out ret);
                _commit();

                LogDebug(String.Format("RFIDReaderUtolsoOlvasasiIndexLekerdezes:{0}", ret));

                return ret;
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "RFIDReaderUtolsoOlvasasiIndexLekerdezes", "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Returns the highest record sequence number in naplo_rekord_rfidreader for the device, or
        /// 0 when it has none or the value does not parse.
        /// </summary>
        public long RFIDReaderUtolsoRekordSorszamLekerdezes(uint eszkozId)
        {
            try
            {
                _beginTransaction(true);

                String sql = String.Format("select max(t1.sorszam) from naplo_rekord_rfidreader t1 where t1.eszkoz_id ={0}", eszkozId);
                string val = DBPort.ReadOneData(sql);
                long ret = 0;
                long.TryParse(val, out ret);
                _commit();

                LogDebug(String.Format("RFIDReaderUtolsoRekordSorszamLekerdezes:{0}", ret));

                return ret;
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "RFIDReaderUtolsoRekordSorszamLekerdezes", "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists one RFID Reader's log records from the shared NAPLO_REKORD_RFIDREADER table,
        /// selected by eszkoz_id, with a fixed column list including card data. No spec part
        /// exists, so the ORDER BY gives the final order.
        /// </summary>
        public List<RFIDReaderDBNaploRekord> EszkozKimutatasRFIDReaderFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                int kezdoido = Environment.TickCount;
                List<RFIDReaderDBNaploRekord> ret = new List<RFIDReaderDBNaploRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz RFID Reader fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId)) return ret;

                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sql = new StringBuilder();
                sql.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus, t1.sorszam, t1.read_index, t1.naplo_file_id, "
                                                + " t1.adat_string, t1.kartya_id, t1.kartya_szam, t1.kartya_szabvany, t1.belepesi_azonosito ", DM.SELECT_MAX_COUNT));
                // The device id is formatted into the WHERE clause, and the date condition and
                // optional type condition follow it.
                sql.Append(String.Format(" FROM NAPLO_REKORD_RFIDREADER t1 WHERE t1.eszkoz_id = {0} AND {1} {2} ORDER BY t1.datum_ido",eszkozId,_createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sql.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    RFIDReaderDBNaploRekord naploRekord = new RFIDReaderDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "EszkozKimutatasRFIDReaderFejlesztoiNaplo", "Hiba az EszkozKimutatasRFIDReaderFejlesztoiNaplo eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores an RFID terminal log file the same way as the other SP_I_NAPLO_FILE_2_1 inserts,
        /// and writes the returned ID to logFile.RekordId.
        /// </summary>
        public void RFIDTerminalInsertNaploFileWithFileId(uint eszkozId, Devices.RFIDTerminal.LogFileWithFileId logFile)
        {
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}",
                    eszkozId, logFile.LogFileHeader.FileIndex);

                IDbDataParameter[] parameterList = { _DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                                    _DBPort.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                                                    _DBPort.CreateDataParameter("@par_olvasasi_index", logFile.LogFileHeader.ReadFileIndex),
                                                    _DBPort.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_hossza", logFile.LogFileHeader.LogFileLength),
                                                    _DBPort.CreateDataParameter("@par_szoftver_verzio", logFile.LogFileHeader.SzoftverVerzio),
                                                    _DBPort.CreateDataParameter("@par_crc_add", logFile.CRC[0]),
                                                    _DBPort.CreateDataParameter("@par_crc_xor", logFile.CRC[1]),
                                                    _DBPort.CreateDataParameter("@par_serult", logFile.Serult),
                                                    _DBPort.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                                    _DBPort.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary),
                                            };
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE_2_1", parameterList, CommandType.StoredProcedure);
                logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "RFIDTerminalNSInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists an RFID terminal's main and spec log rows as RFIDTerminalDBNaploRekord, with
        /// columns from DBEszkozTipus.RFID_TERMINAL, and sorts them into one list.
        /// </summary>
        public List<RFIDTerminalDBNaploRekord> EszkozKimutatasRFIDTerminalFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                DBEszkozTipus devTipus = DBEszkozTipus.RFID_TERMINAL;

                int kezdoido = Environment.TickCount;
                List<RFIDTerminalDBNaploRekord> ret = new List<RFIDTerminalDBNaploRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz RFID Terminál fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // A rejected id returns an empty list before any query.
                if (!_checkEszkozId(eszkozId)) return ret;

                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in devTipus.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    RFIDTerminalDBNaploRekord naploRekord = new RFIDTerminalDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                //kell a spec napló
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in devTipus.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    // Spec rows use one class with main rows but are filled by
                    // SetEszkozNaploSpecFromRow instead of the row constructor.
                    RFIDTerminalDBNaploRekord naploRekordSpec = new RFIDTerminalDBNaploRekord();
                    naploRekordSpec.SetEszkozNaploSpecFromRow(row);
                    ret.Add(naploRekordSpec);
                }

                //rendezzük datum alapján
                ret.Sort(new IDBLogComparer());

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "EszkozKimutatasRTKSentinelRemoteCanNaplo", "Hiba az EszkozKimutatasRTKSentinelRemoteCanNaplo eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores an RTK Sentinel Remote Can log file through SP_I_NAPLO_FILE_2_1 with header
        /// fields, both CRC bytes, the damaged flag, the server receive time and binary data, and
        /// writes the returned ID to logFile.RekordId.
        /// </summary>
        public void RTKSentinelRemoteCanInsertNaploFileWithFileId(uint eszkozId, Devices.RTKSentinelRemoteCan.LogFileWithFileId logFile)
        {
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}",
                    eszkozId, logFile.LogFileHeader.FileIndex);

                IDbDataParameter[] parameterList = { _DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                                    _DBPort.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                                                    _DBPort.CreateDataParameter("@par_olvasasi_index", logFile.LogFileHeader.ReadFileIndex),
                                                    _DBPort.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_hossza", logFile.LogFileHeader.LogFileLength),
                                                    _DBPort.CreateDataParameter("@par_szoftver_verzio", logFile.LogFileHeader.SzoftverVerzio),
                                                    _DBPort.CreateDataParameter("@par_crc_add", logFile.CRC[0]),
                                                    _DBPort.CreateDataParameter("@par_crc_xor", logFile.CRC[1]),
                                                    _DBPort.CreateDataParameter("@par_serult", logFile.Serult),
                                                    _DBPort.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                                    _DBPort.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary),
                                            };
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE_2_1", parameterList, CommandType.StoredProcedure);
                logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "RTKSentinelRemoteCanNSInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists an RTK Sentinel Remote Can device's main and spec log rows. The return type is
        /// ANaploRekord so that main rows (RTKSentinelRemoteCanDBNaploRekord) and spec rows
        /// (RTKSentinelRemoteCanDBNaploRekordSpec) share one sorted list.
        /// </summary>
        public List<ANaploRekord> EszkozKimutatasRTKSentinelRemoteCanFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                // Supplies both the main and the spec column lists below.
                DBEszkozTipus devTipus = DBEszkozTipus.RTK_SENTINTEL_REMOTE_CAN;

                int kezdoido = Environment.TickCount;
                List<ANaploRekord> ret = new List<ANaploRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz RTK Sentinel Remote Can fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId)) return ret;

                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in devTipus.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    RTKSentinelRemoteCanDBNaploRekord naploRekord = new RTKSentinelRemoteCanDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                //kell a spec napló
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in devTipus.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    // Spec rows get their own class, so callers tell them apart from main rows by
                    // runtime type.
                    RTKSentinelRemoteCanDBNaploRekordSpec naploRekordSpec = new RTKSentinelRemoteCanDBNaploRekordSpec(row);
                    ret.Add(naploRekordSpec);
                }

                //rendezzük datum alapján
                ret.Sort(new IDBLogComparer());

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "EszkozKimutatasRTKSentinelRemoteCanNaplo", "Hiba az EszkozKimutatasRTKSentinelRemoteCanNaplo eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists a weather station's main, spec and, when the table exists, measurement log rows in
        /// one ANaploRekord list, each kind as its own WeatherStation record class, merged by the
        /// comparer sort. A rejected id returns an empty list.
        /// </summary>
        public List<ANaploRekord> EszkozKimutatasWeatherStationFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            string kokLogFile = "EszkozKimutatasWeatherStationFejlesztoiNaplo";
            try
            {
                int kezdoido = Environment.TickCount;
                List<ANaploRekord> ret = new List<ANaploRekord>();

                LogDebug(String.Format("{0}. eszközId:{1}", kokLogFile, eszkozId));

                if (!_checkEszkozId(eszkozId)) return ret;

                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    // The same type filter applies to all three queries, the measurement query
                    // included.
                    tipusWhere = String.Format(" and {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                // Columns come from DBEszkozTipus.WEATHER_STATION, whose ListNaploAdat,
                // ListNaploAdatSpec and ListNaploAdatMeres feed the three queries.
                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.WEATHER_STATION.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    WeatherStationDBNaploRekord naploRekord = new WeatherStationDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                //kell a spec napló
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.WEATHER_STATION.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                dt = _DBPort.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    WeatherStationDBNaploRekordSpec naploRekordSpec = new WeatherStationDBNaploRekordSpec(row);
                    ret.Add(naploRekordSpec);
                }

                //kell a mérés napló
                if (_isTableExists(String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId)))
                {
                    // Runs only when ESZKOZ_NAPLO_MERES_{id} exists; without that table the result
                    // holds main and spec rows only.
                    sb = new StringBuilder();
                    sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", DM.SELECT_MAX_COUNT));

                    foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.WEATHER_STATION.ListNaploAdatMeres.Values)
                    {
                        sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                    }
                    // Ordered by datum_ido and then id, and capped by its own FIRST, so for a cap
                    // of N the list can reach 3N rows.
                    sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido, t1.id", String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                    dt = _DBPort.ReadDataTable(sb.ToString());
                    foreach (DataRow row in dt.Rows)
                    {
                        WeatherStationDBNaploMeresRekord naploMeresRekord = new WeatherStationDBNaploMeresRekord(row);
                        ret.Add(naploMeresRekord);
                    }
                }

                //rendezzük datum alapján
                ret.Sort(new IDBLogComparer());

                // The elapsed milliseconds are logged at information level and again through
                // _addDebugLog.
                LogInformation(String.Format("TÁBLA LEKÉRDEZÉS END - IDO: {0}", (Environment.TickCount - kezdoido)));
                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, kokLogFile, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Returns the weather station measurements with datum_ido in [kezdoDatumIdo, vegDatumIdo).
        /// Measurements that follow a CR1000 error record in the main log, or that have a zero
        /// RTime, are blanked by ToNaN. Main-log rows are read only to set that flag and are not
        /// returned.
        /// </summary>
        public List<WeatherStationDBNaploMeresRekord> WeatherStationMeresLekerdezes(uint eszkozId, DateTime kezdoDatumIdo, DateTime vegDatumIdo)
        {
            string kokLogFile = "WeatherStationMeresLekerdezes";
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            bool bVanTransaction = false;
            try
            {
                int kezdoido = Environment.TickCount;

                List<WeatherStationDBNaploMeresRekord> ret = new List<WeatherStationDBNaploMeresRekord>();
                List<ANaploRekord> naploRekordList = new List<ANaploRekord>();

                LogDebug(String.Format("{0} eszközId: {1}", kokLogFile, eszkozId));

                // Joins an open transaction if the caller has one, leaving commit and rollback to
                // it. Otherwise it opens its own and closes it at the end or in the catch.
                bVanTransaction = _DBPort.IsTransactionOpen;
                if (!bVanTransaction) _beginTransaction(true);

                // The main log is read from 10 minutes before the window, so a CR1000 error record
                // just before kezdoDatumIdo still blanks the first measurements. For a window
                // starting at 12:00, main rows from 11:50 are read, while measurements start at
                // 12:00.
                parameterList.Add(_DBPort.CreateDataParameter("@par_kezdo_datum_ido", kezdoDatumIdo.AddMinutes(-10)));
                parameterList.Add(_DBPort.CreateDataParameter("@par_veg_datum_ido", vegDatumIdo));

                StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("SELECT t1.id, t1.datum_ido, t1.log_tipus "));

                //MIKROKONTROLLER reset naplórekord nélküli mérési rekordok lekérdezése
                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.WEATHER_STATION.ListNaploAdat.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE t1.datum_ido >= @par_kezdo_datum_ido AND t1.datum_ido < @par_veg_datum_ido ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId)));
                DataTable dt = _DBPort.ReadDataTable(sb.ToString(), parameterList);
                foreach (DataRow row in dt.Rows)
                {
                    WeatherStationDBNaploRekord naploRekord = new WeatherStationDBNaploRekord(row);
                    naploRekordList.Add(naploRekord);
                }

                // Cleared and rebuilt because the measurement query uses the unshifted start time.
                parameterList.Clear();
                parameterList.Add(_DBPort.CreateDataParameter("@par_kezdo_datum_ido", kezdoDatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_veg_datum_ido", vegDatumIdo));

                sb = new StringBuilder();
                sb.Append(String.Format("SELECT t1.id, t1.datum_ido, t1.log_tipus "));

                //melyik eszköz mérési attribútumai
                foreach (DBEszkozNaploAdat naploAdat in DBEszkozTipus.WEATHER_STATION.ListNaploAdatMeres.Values)
                {
                    sb.Append(String.Format(" , {0} ", naploAdat.OszlopNev));
                }
                // The measurement rows come from ESZKOZ_NAPLO_MERES_{id} with no FIRST cap, so the
                // whole window is read.
                sb.Append(String.Format(" FROM {0} t1 WHERE t1.datum_ido >= @par_kezdo_datum_ido AND t1.datum_ido < @par_veg_datum_ido ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId)));
                dt = _DBPort.ReadDataTable(sb.ToString(), parameterList);
                foreach (DataRow row in dt.Rows)
                {
                    WeatherStationDBNaploMeresRekord naploMeresRekord = new WeatherStationDBNaploMeresRekord(row);
                    naploRekordList.Add(naploMeresRekord);
                }
                // Main and measurement rows are merged and put in the comparer's order, and that
                // order decides which main record is the latest one before each measurement.
                naploRekordList.Sort(new IDBLogComparer());

                // Only main records set the flag: true after one with IsCR1000Hiba, false after
                // any other. It starts false, so measurements before the first main record are
                // blanked only for a zero RTime.
                bool bMikrokontorllerReset = false;
                foreach (ANaploRekord rekord in naploRekordList)
                {
                    if (rekord is WeatherStationDBNaploRekord)
                    {
                        if ((rekord as WeatherStationDBNaploRekord).IsCR1000Hiba)
                            bMikrokontorllerReset = true;
                        else
                            bMikrokontorllerReset = false;
                    }
                    else if (rekord is WeatherStationDBNaploMeresRekord)
                    {
                        WeatherStationDBNaploMeresRekord meresRekord = rekord as WeatherStationDBNaploMeresRekord;
                        // Example: an error record at 11:55, measurements at 12:00 and 12:10, a
                        // normal record at 12:15 and a measurement at 12:20 with nonzero times.
                        // The first two measurements are blanked and the third is kept.
                        if (bMikrokontorllerReset || meresRekord.RTime_1 == 0 || meresRekord.RTime_2 == 0 || meresRekord.RTime_3 == 0)
                            meresRekord.ToNaN();
                        // Blanked measurements are still returned, so the caller sees gaps as NaN
                        // values rather than missing timestamps.
                        ret.Add(meresRekord);
                    }
                }

                // Commits only a transaction this method opened itself.
                if (!bVanTransaction) _commit();

                return ret;
            }
            catch (Exception ex)
            {
                // Rolls back only its own transaction; a caller's open transaction is left for the
                // caller to handle.
                if (!bVanTransaction) _rollback();
                LogException(ex, kokLogFile, "");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores a Zona Vezerlo log file through SP_I_NAPLO_FILE_2 with the header's WriteIndex as
        /// read_index and the server's current time as receive time, and copies the returned ID to
        /// logFile.RekordId.
        /// </summary>
        public void ZonaVezerloInsertNaploFileWithFileId(uint eszkozId, Devices.ZonaVezerlo.LogFileWithFileId logFile)
        {
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}",
                    eszkozId, logFile.LogFileHeader.FileIndex);

                IDbDataParameter[] parameterList = { _DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                                    _DBPort.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                                                    _DBPort.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                                    _DBPort.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                                                    _DBPort.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                                    _DBPort.CreateDataParameter("@par_adat_string", logFile.GetAdatString()),
                                                    _DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex),
                                                    _DBPort.CreateDataParameter("@par_serult", logFile.Serult),
                                            };

                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE_2", parameterList, CommandType.StoredProcedure);
                logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "InsertNaploAdat", "Hiba a napló logfile beszúrásakor");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Stores a Zona Vezerlo log file through SP_I_NAPLO_FILE_2, like
        /// ZonaVezerloInsertNaploFileWithFileId, but with the caller's readIndex as read_index.
        /// </summary>
        public void ZonaVezerloInsertJeloloNaploFile(uint eszkozId, Devices.ZonaVezerlo.LogFileWithFileId logfile, int readIndex)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "InsertNaploRekord;  eszkoz_id: {0}, log_id: {1}", eszkozId, logfile.LogFileHeader.FileIndex);

                parameterList.Add(_DBPort.CreateDataParameter("@par_eszkoz_id", eszkozId));
                parameterList.Add(_DBPort.CreateDataParameter("@par_sorszam", logfile.LogFileHeader.FileIndex));
                // The receive time here is the header's DTDatumIdo, the same value as datum_ido,
                // not the server's current time.
                parameterList.Add(_DBPort.CreateDataParameter("@par_fogadas_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                parameterList.Add(_DBPort.CreateDataParameter("@par_bejegyzesek_szama", logfile.LogFileHeader.LogFileCount));
                parameterList.Add(_DBPort.CreateDataParameter("@par_adat_string", logfile.GetAdatString()));
                parameterList.Add(_DBPort.CreateDataParameter("@par_read_index", readIndex));
                parameterList.Add(_DBPort.CreateDataParameter("@par_serult", logfile.Serult));
                DataTable dt = _DBPort.ReadDataTable("SP_I_NAPLO_FILE_2", parameterList, CommandType.StoredProcedure);
                // The returned ID lands on logfile.RekordId exactly as in the other file inserts.
                logfile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                LogException(ex, "InsertJeloloNaploFile", "Hiba a jelölő napló file beszúrásakor", parameterList);
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Lists one Zona Vezerlo's log records from the shared NAPLO_REKORD_ZONA_VEZ table,
        /// selected by eszkoz_id and capped at DM.SELECT_MAX_COUNT. The columns carry only
        /// sequence, read index, file id and the hex data string, with no card fields.
        /// </summary>
        public List<ZonaVezerloDBNaploRekord> EszkozKimutatasZonaVezerloFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                int kezdoido = Environment.TickCount;
                List<ZonaVezerloDBNaploRekord> ret = new List<ZonaVezerloDBNaploRekord>();

                DatabaseLogger.AddLog(DM.NAME, LogLevel.Debug, "Eszköz ZónaVezérlő fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                if (!_checkEszkozId(eszkozId)) return ret;

                string tipusWhere = "";
                if (listLogTipus.Count > 0)
                {
                    tipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));
                }

                StringBuilder sql = new StringBuilder();
                sql.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus, t1.sorszam, t1.read_index, t1.naplo_file_id, "
                                                + " t1.adat_string ", DM.SELECT_MAX_COUNT));
                // eszkoz_id selects this device's rows in the shared table, and the date condition
                // and optional AND type condition follow it.
                sql.Append(String.Format(" FROM NAPLO_REKORD_ZONA_VEZ t1 WHERE t1.eszkoz_id = {0} AND {1} {2} ORDER BY t1.datum_ido", eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), tipusWhere));

                DataTable dt = _DBPort.ReadDataTable(sql.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    // Each row goes through the record constructor. There is no second query, so
                    // the ORDER BY on datum_ido is the final order.
                    ZonaVezerloDBNaploRekord naploRekord = new ZonaVezerloDBNaploRekord(row);
                    ret.Add(naploRekord);
                }

                _addDebugLog(String.Format("Ido: {0}", Environment.TickCount - kezdoido));
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "EszkozKimutatasZonaVezerloFejlesztoiNaplo", "Hiba az EszkozKimutatasZonaVezerloFejlesztoiNaplo eljárásban");
                throw new DBException(ex);
            }
        }
    }
}
