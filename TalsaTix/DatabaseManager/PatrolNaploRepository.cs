/*
 * Stores log files uploaded by a Patrol device and reads its developer log back. The insert method
 * sends the header fields, both CRC values, the damaged flag, the server receive time and the raw
 * bytes to a stored procedure, then stores the returned id in the log file object. The query
 * method selects from the per-device general and spec tables, using column lists from the PATROL
 * type descriptor and the same filters for both. It then merges both result sets into one sorted
 * list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using Newtonsoft.Json.Linq;
using TalsaTix.Devices.Patrol;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager
{

    /// <summary>
    /// Uses the inherited _dataProvider for every statement and _exceptionHandling for every error.
    /// </summary>
    public class PatrolNaploRepository : ARepository
    {
        public PatrolNaploRepository(IRepositoryInfo ri) : base(ri) { }

        

        /// <summary>
        /// Inserts one log file and assigns logFile.RekordId from the procedure result, so the
        /// object passed in is changed. logFile.CRC needs at least two items: item 0 is the add
        /// checksum and item 1 is the xor checksum.
        /// </summary>
        public void PatrolInsertNaploFileWithFileId(uint eszkozId, LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                // The receive time is read from the server clock at this point, while datum_ido
                // comes from the device header. The payload is bound as DbType.Binary.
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
                // The new id is the ID of the first returned row, parsed as uint. No rows, a
                // negative value or a non-numeric value throws before RekordId is set.
                logFile.RekordId = uint.Parse(tabla.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                // Any failure above is passed to _exceptionHandling and the exception it returns
                // is thrown.
                throw _exceptionHandling(ex, "PatrolInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
            }
        }


        /// <summary>
        /// Reads the Patrol developer log of one device from two tables into a single list. An
        /// empty listLogTipus adds no log type condition, while a null list throws and ends in the
        /// catch.
        /// </summary>
        public List<PatrolDBNaploRekord> EszkozKimutatasPatrolFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                // The PATROL descriptor supplies the extra column names for both queries, and
                // those must be columns that PatrolDBNaploRekord can read.
                DBEszkozTipus et = DBEszkozTipus.PATROL;
                int ido = Environment.TickCount;
                List<PatrolDBNaploRekord> ret_naplo = new List<PatrolDBNaploRekord>();

                _log.Debug("Eszköz Patrol fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // For an id that fails this check, no SQL runs and an empty list is returned.
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return ret_naplo;

                string sLogTipusClause = "";
                // The clause is built with alias t1, which must match the FROM alias used by both
                // queries.
                if (listLogTipus.Count > 0)
                    sLogTipusClause = string.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                StringBuilder sbSql = new StringBuilder();
                // The row cap applies after ordering by datum_ido, so with more matches than
                // SELECT_MAX_COUNT only the earliest ones are returned. Two capped queries can
                // yield up to twice that many records.
                sbSql.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));

                foreach (DBEszkozNaploAdat enad in et.ListNaploAdat.Values)
                {
                    sbSql.Append(string.Format(" , {0} ", enad.OszlopNev));
                }
                // The table is chosen per device: eszkozId 7 selects from ESZKOZ_NAPLO_7.
                sbSql.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                                           string.Format("ESZKOZ_NAPLO_{0}", eszkozId),
                                           _createDTWhereClause(filter, "datum_ido", "t1"),
                                           sLogTipusClause));

                DataTable dt = _dataProvider.ReadDataTable(sbSql.ToString());

                foreach (DataRow row in dt.Rows)
                {
                    // General rows use the row constructor, while spec rows below use
                    // SetEszkozNaploSpecFromRow on an empty record, because the two column sets
                    // differ.
                    PatrolDBNaploRekord log = new PatrolDBNaploRekord(row);
                    ret_naplo.Add(log);
                }

                // The same limit and filters are applied to ESZKOZ_NAPLO_SPEC_{id} with the spec
                // column list. Because the log type clause is reused, that table must also have
                // log_tipus.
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
                    PatrolDBNaploRekord log = new PatrolDBNaploRekord();
                    log.SetEszkozNaploSpecFromRow(row);
                    ret_naplo.Add(log);
                }

                // Sorting the combined list with IDBLogComparer interleaves the two separately
                // ordered sets.
                ret_naplo.Sort(new IDBLogComparer());

                // Logs the milliseconds spent on both queries and the sort.
                _log.Debug("Ido: {0}", (Environment.TickCount - ido));
                return ret_naplo;
            }
            catch (Exception ex)
            {
                // Covers errors from building, running and mapping both queries.
                throw _exceptionHandling(ex, "EszkozKimutatasPatrolFejlesztoiNaplo", "Hiba az EszkozKimutatasPatrolFejlesztoiNaplo eljárásban");
            }
        }
    }

}
