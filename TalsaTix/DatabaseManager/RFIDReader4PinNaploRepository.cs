/*
 * Stores log files from an RFID reader 4 Pin device and reads its developer log back. The insert
 * method sends the header fields, two CRC values, the damaged flag, the server receive time and
 * the raw bytes to a stored procedure, then stores the returned id in the passed object. The query
 * method runs capped, date and log type filtered selects on the device's general and spec tables,
 * with columns from the RFID_READER4PIN_125KHZ descriptor. It merges both result sets into a
 * single sorted list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using Newtonsoft.Json.Linq;
using TalsaTix.Devices.RFIDReader4Pin;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager
{

    /// <summary>
    /// Relies on the inherited _dataProvider for every statement and on _exceptionHandling for
    /// every error.
    /// </summary>
    public class RFIDReader4PinNaploRepository : ARepository
    {
        public RFIDReader4PinNaploRepository(IRepositoryInfo ri) : base(ri) { }

        /// <summary>
        /// Inserts one log file and writes the procedure's returned id into logFile.RekordId, so
        /// the caller's object is changed. logFile.CRC must have at least two items.
        /// </summary>
        public void RFIDReader4PinInsertNaploFileWithFileId(uint eszkozId, LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                // Item 0 of CRC is the add checksum and item 1 is the xor checksum. The receive
                // time is taken from the server clock at insert, and Adat is bound as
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
                // The ID of the first result row is parsed as uint. If there is no row, or the
                // value is negative or not numeric, an exception is thrown and RekordId is not
                // set.
                logFile.RekordId = uint.Parse(tabla.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                // Any error above is wrapped by _exceptionHandling and rethrown.
                throw _exceptionHandling(ex, "RFIDReader4PinInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
            }
        }
        /// <summary>
        /// Returns the developer log of one device from two tables as one list. An empty
        /// listLogTipus means all log types, and a null list throws inside the try.
        /// </summary>
        public List<RFIDReader4PinDBNaploRekord> EszkozKimutatasRFIDReader4PinFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                // This descriptor's column lists decide the extra columns in both selects, which
                // RFIDReader4PinDBNaploRekord must then read.
                DBEszkozTipus et = DBEszkozTipus.RFID_READER4PIN_125KHZ;
                int ido = Environment.TickCount;
                List<RFIDReader4PinDBNaploRekord> ret_naplo = new List<RFIDReader4PinDBNaploRekord>();

                _log.Debug("Eszköz RFID olvasó 4 fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // A rejected id returns an empty list without any query.
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return ret_naplo;

                string sLogTipusClause = "";
                // Uses alias t1, which must match the FROM clauses below.
                if (listLogTipus.Count > 0)
                    sLogTipusClause = string.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                StringBuilder sbSql = new StringBuilder();
                // Ordering by datum_ido happens before the row cap, so each table contributes only
                // its earliest SELECT_MAX_COUNT matching rows, and the total is at most twice
                // that.
                sbSql.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat enad in et.ListNaploAdat.Values)
                {
                    sbSql.Append(string.Format(" , {0} ", enad.OszlopNev));
                }
                // Device 9, for example, reads from table ESZKOZ_NAPLO_9.
                sbSql.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                                           string.Format("ESZKOZ_NAPLO_{0}", eszkozId),
                                           _createDTWhereClause(filter, "datum_ido", "t1"),
                                           sLogTipusClause));

                DataTable dt = _dataProvider.ReadDataTable(sbSql.ToString());

                foreach (DataRow row in dt.Rows)
                {
                    // General rows use the row constructor, while spec rows below use
                    // SetEszkozNaploSpecFromRow, in line with the different column lists.
                    RFIDReader4PinDBNaploRekord log = new RFIDReader4PinDBNaploRekord(row);
                    ret_naplo.Add(log);
                }

                // The spec table ESZKOZ_NAPLO_SPEC_{id} is queried with the spec columns and the
                // same filters. The reused log type clause needs a log_tipus column there too.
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
                    RFIDReader4PinDBNaploRekord log = new RFIDReader4PinDBNaploRekord();
                    log.SetEszkozNaploSpecFromRow(row);
                    ret_naplo.Add(log);
                }

                // Each query's rows are date ordered on their own, and this sort merges them into
                // IDBLogComparer's order.
                ret_naplo.Sort(new IDBLogComparer());

                // Logs the elapsed milliseconds for both queries and the sort.
                _log.Debug("Ido: {0}", (Environment.TickCount - ido));
                return ret_naplo;
            }
            catch (Exception ex)
            {
                // Only the method name is passed to _exceptionHandling, with no message text.
                throw _exceptionHandling(ex, "EszkozKimutatasRFIDReader4PinFejlesztoiNaplo");
            }
        }

    }

}
