/*
 * Stores log files from an RFID reader 4 device and reads back its developer log. The insert
 * method passes header fields, two CRC values, the damaged flag, the server receive time and the
 * raw bytes to a stored procedure, then puts the returned id into the log file object. The query
 * method runs two capped, filtered selects on the per-device general and spec tables, with columns
 * from the RFID_READER4 descriptor. It merges the results and sorts them with IDBLogComparer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using Newtonsoft.Json.Linq;
using TalsaTix.Devices.RFIDReader4;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager
{

    /// <summary>
    /// Statements run through the inherited _dataProvider, and errors are converted by
    /// _exceptionHandling.
    /// </summary>
    public class RFIDReader4NaploRepository : ARepository
    {
        public RFIDReader4NaploRepository(IRepositoryInfo ri) : base(ri) { }

        /// <summary>
        /// The parameter type is fully qualified so the LogFileWithFileId from the RFIDReader4
        /// device namespace is used. The method sets logFile.RekordId to the procedure's returned
        /// id, and logFile.CRC must hold at least two items.
        /// </summary>
        public void RFIDReader4InsertNaploFileWithFileId(uint eszkozId, TalsaTix.Devices.RFIDReader4.LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                // CRC item 0 is sent as the add checksum and item 1 as the xor checksum. The
                // receive time is the server clock now, not the header time, and Adat is bound as
                // DbType.Binary.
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
                // Reads ID from the first row of the procedure result and parses it as uint. An
                // empty result or an unparsable value throws, and RekordId keeps its old value.
                logFile.RekordId = uint.Parse(tabla.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                // Rethrows the exception that _exceptionHandling builds from the caught one.
                throw _exceptionHandling(ex, "RFIDReader4InsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
            }
        }

        /// <summary>
        /// Returns the developer log of one device from its general and spec tables in one list. An
        /// empty listLogTipus disables type filtering, and a null list throws inside the try.
        /// </summary>
        public List<RFIDReader4DBNaploRekord> EszkozKimutatasRFIDReader4FejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                // Column names for both queries come from the RFID_READER4 descriptor, and
                // RFIDReader4DBNaploRekord has to be able to read them from the rows.
                DBEszkozTipus et = DBEszkozTipus.RFID_READER4;
                int ido = Environment.TickCount;
                List<RFIDReader4DBNaploRekord> ret_naplo = new List<RFIDReader4DBNaploRekord>();

                _log.Debug("Eszköz RFID olvasó 4 fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // An id that fails the check gets an empty list, and nothing is queried.
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return ret_naplo;

                string sLogTipusClause = "";
                // The alias t1 passed here must stay equal to the alias in both FROM clauses.
                if (listLogTipus.Count > 0)
                    sLogTipusClause = string.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                StringBuilder sbSql = new StringBuilder();
                // The row limit is applied after ORDER BY t1.datum_ido, so only the earliest
                // SELECT_MAX_COUNT matches per table are returned, and at most twice that in
                // total.
                sbSql.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat enad in et.ListNaploAdat.Values)
                {
                    sbSql.Append(string.Format(" , {0} ", enad.OszlopNev));
                }
                // The per-device table name is built from the id, so device 15 reads
                // ESZKOZ_NAPLO_15.
                sbSql.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                                           string.Format("ESZKOZ_NAPLO_{0}", eszkozId),
                                           _createDTWhereClause(filter, "datum_ido", "t1"),
                                           sLogTipusClause));

                DataTable dt = _dataProvider.ReadDataTable(sbSql.ToString());

                foreach (DataRow row in dt.Rows)
                {
                    // General rows use the row constructor, while spec rows below use
                    // SetEszkozNaploSpecFromRow, in line with their separate column lists.
                    RFIDReader4DBNaploRekord log = new RFIDReader4DBNaploRekord(row);
                    ret_naplo.Add(log);
                }

                // The spec table ESZKOZ_NAPLO_SPEC_{id} is queried with the spec columns and the
                // same filters. The shared log type clause requires a log_tipus column there as
                // well.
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
                    RFIDReader4DBNaploRekord log = new RFIDReader4DBNaploRekord();
                    log.SetEszkozNaploSpecFromRow(row);
                    ret_naplo.Add(log);
                }

                // The two result sets are each in date order, and sorting the whole list with
                // IDBLogComparer merges them.
                ret_naplo.Sort(new IDBLogComparer());

                // Logs the elapsed milliseconds for the two queries and the sort.
                _log.Debug("Ido: {0}", (Environment.TickCount - ido));

                return ret_naplo;
            }
            catch (Exception ex)
            {
                // Only the method name is passed to _exceptionHandling here, with no message text.
                throw _exceptionHandling(ex, "EszkozKimutatasRFIDReader4FejlesztoiNaplo");
            }
        }
    }
}
