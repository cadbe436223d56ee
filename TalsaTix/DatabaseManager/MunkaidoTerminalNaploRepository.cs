/*
 * Stores log files uploaded by a device and reads back the developer log of a device whose columns
 * follow the RFID_TERMINAL type descriptor. The insert method passes the log file header, two CRC
 * values, the damaged flag, the server receive time and the raw bytes to a stored procedure, then
 * writes the returned row id back into the passed object. The query method reads two per-device
 * tables, a general one and a spec one, with the same date and log type filters. It then merges
 * the rows into one sorted list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using Newtonsoft.Json.Linq;
using TalsaTix.Devices.MunkaidoTerminal;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager
{

    /// <summary>
    /// All database access goes through the inherited _dataProvider, and every failure is rethrown
    /// as the exception that _exceptionHandling returns.
    /// </summary>
    public class MunkaidoTerminalNaploRepository : ARepository
    {
        public MunkaidoTerminalNaploRepository(IRepositoryInfo ri) : base(ri) { }

        /// <summary>
        /// Saves one received log file and sets logFile.RekordId to the id the procedure returns,
        /// so the caller reads the new id from the object it passed in. logFile.CRC must have at
        /// least two items, because index 0 is sent as the add checksum and index 1 as the xor
        /// checksum.
        /// </summary>
        public void MunkaidoTerminalInsertNaploFileWithFileId(uint eszkozId, LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                // datum_ido is the time from the device header, while the receive time is the
                // server clock at insert time. Adat is bound with an explicit DbType.Binary so the
                // payload goes in as bytes.
                IDbDataParameter[] _param =
                {
                    _dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId),                      // eszkoz_id    
                    _dataProvider.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),           // sorszam 
                    _dataProvider.CreateDataParameter("@par_olvasasi_index", logFile.LogFileHeader.ReadFileIndex),       // olvasasi_index
                    _dataProvider.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),        // datum_ido    
                    _dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),      // bejegyzesek_szama    
                    _dataProvider.CreateDataParameter("@par_bejegyzesek_hossza", logFile.LogFileHeader.LogFileLength),     // bejegyzesek_hossza   
                    _dataProvider.CreateDataParameter("@par_szoftver_verzio", logFile.LogFileHeader.SzoftverVerzio),      // szoftver_verzio      
                    _dataProvider.CreateDataParameter("@par_crc_add", logFile.CRC[0]),               // crc_add      
                    _dataProvider.CreateDataParameter("@par_crc_xor", logFile.CRC[1]),                   // crc_xor      
                    _dataProvider.CreateDataParameter("@par_serult", logFile.Serult),              // serult       
                    _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),                    // fogadas_datum        
                    _dataProvider.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary),        // adat 
                };


                DataTable tabla = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2_1", _param, CommandType.StoredProcedure);
                // The procedure returns its id as a result table, and the ID of the first row is
                // parsed as uint. An empty result makes Rows[0] throw, and a negative or
                // non-numeric ID makes Parse throw; RekordId is then left unchanged and the catch
                // below handles the error.
                logFile.RekordId = uint.Parse(tabla.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                // Wraps failures from binding, executing and parsing, together with the method
                // name and a message.
                throw _exceptionHandling(ex, "MunkaidoTerminalInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
            }
        }
        /// <summary>
        /// Returns the developer log of one device, taken from its general and spec tables, as one
        /// list. An empty listLogTipus means no log type filter, and a null list throws inside the
        /// try. The filter is turned into a datum_ido range by _createDTWhereClause.
        /// </summary>
        public List<MunkaidoTerminalDBNaploRekord> EszkozKimutatasMunkaidoTerminalFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                // Both column lists come from this descriptor, so changing it changes the extra
                // columns selected and therefore what the record types read from each row.
                DBEszkozTipus et = DBEszkozTipus.RFID_TERMINAL;
                int ido = Environment.TickCount;
                List<MunkaidoTerminalDBNaploRekord> ret_naplo = new List<MunkaidoTerminalDBNaploRekord>();

                _log.Debug("Eszköz RFID Terminál fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // If the id is rejected, no query runs and an empty list comes back, which the
                // caller cannot tell apart from an empty log.
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return ret_naplo;

                string sLogTipusClause = "";
                // The alias t1 used here and in the date clause must match the alias in the FROM
                // clause below.
                if (listLogTipus.Count > 0)
                    sLogTipusClause = string.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                StringBuilder sbSql = new StringBuilder();
                // Each query is limited to SELECT_MAX_COUNT rows after ORDER BY t1.datum_ido, so
                // the earliest rows in the range are kept and later ones are dropped. The merged
                // list can hold up to twice that count.
                sbSql.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat enad in et.ListNaploAdat.Values)
                {
                    sbSql.Append(string.Format(" , {0} ", enad.OszlopNev));
                }
                // The table name includes the device id, so device 42 reads ESZKOZ_NAPLO_42.
                // Because the id is a uint, only digits are added to the name.
                sbSql.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                                           string.Format("ESZKOZ_NAPLO_{0}", eszkozId),
                                           _createDTWhereClause(filter, "datum_ido", "t1"),
                                           sLogTipusClause));

                DataTable dt = _dataProvider.ReadDataTable(sbSql.ToString());

                foreach (DataRow row in dt.Rows)
                {
                    // General rows go through the row constructor, while spec rows below use
                    // SetEszkozNaploSpecFromRow, matching the different column lists of the two
                    // queries.
                    MunkaidoTerminalDBNaploRekord log = new MunkaidoTerminalDBNaploRekord(row);
                    ret_naplo.Add(log);
                }

                // This second query has the same limit and filters but runs against
                // ESZKOZ_NAPLO_SPEC_{id} with the spec columns. It reuses the log type clause, so
                // that table needs a log_tipus column too.
                sbSql = new StringBuilder();
                sbSql.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat enad in et.ListNaploAdatSpec.Values)
                {
                    sbSql.Append(string.Format(" , {0} ", enad.OszlopNev));
                }
                sbSql.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                                           string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId),
                                           _createDTWhereClause(filter, "datum_ido", "t1"),
                                           sLogTipusClause));

                dt = _dataProvider.ReadDataTable(sbSql.ToString());

                foreach (DataRow row in dt.Rows)
                {
                    MunkaidoTerminalDBNaploRekord log = new MunkaidoTerminalDBNaploRekord();
                    log.SetEszkozNaploSpecFromRow(row);
                    ret_naplo.Add(log);
                }

                // Each query returned its rows in date order, and this sort merges the two sets
                // into the single order defined by IDBLogComparer.
                ret_naplo.Sort(new IDBLogComparer());

                // Logs the elapsed milliseconds for both queries and the sort.
                _log.Debug("Ido: {0}", (Environment.TickCount - ido));
                return ret_naplo;
            }
            catch (Exception ex)
            {
                // Wraps errors from building, running or mapping either query.
                throw _exceptionHandling(ex, "EszkozKimutatasMunkaidoTerminalFejlesztoiNaplo", "Hiba az EszkozKimutatasRTKSentinelRemoteCanNaplo eljárásban");
            }
        }
    }

}
