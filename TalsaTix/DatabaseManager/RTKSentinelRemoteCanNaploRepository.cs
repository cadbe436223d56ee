/*
 * Stores and queries remote CAN unit logs. The insert passes a received log file's header fields,
 * two CRC bytes, damaged flag, server receive time and raw bytes to a stored procedure, then
 * writes the returned row ID back onto the file object. The query builds one SELECT over the
 * device's normal log table and one over its special table, taking each column list from the
 * device type's column dictionaries. It wraps each row in the matching record class and returns
 * one merged list sorted by the shared comparer. Both methods rethrow any failure through
 * _exceptionHandling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.RTKSentinelRemoteCan;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Repository for remote CAN unit logs. It uses the same file procedure and per-device table
    /// pair as the card terminal.
    /// </summary>
    public class RTKSentinelRemoteCanNaploRepository : ARepository
    {
        public RTKSentinelRemoteCanNaploRepository(IRepositoryInfo ri) : base(ri)
        {
        }

        /// <summary>
        /// Stores the raw file with its header and the two CRC bytes through SP_I_NAPLO_FILE_2_1,
        /// then sets logFile.RekordId from the returned ID.
        /// </summary>
        public void RTKSentinelRemoteCanInsertNaploFileWithFileId(uint eszkozId, LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                // logFile.CRC needs at least two elements: index 0 feeds the add checksum and
                // index 1 the xor checksum. The receive time comes from the server clock, not from
                // the file header, and the raw data is bound explicitly as binary.
                IDbDataParameter[] pars = { _dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                          _dataProvider.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                                          _dataProvider.CreateDataParameter("@par_olvasasi_index", logFile.LogFileHeader.ReadFileIndex),
                                          _dataProvider.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                                          _dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                          _dataProvider.CreateDataParameter("@par_bejegyzesek_hossza", logFile.LogFileHeader.LogFileLength),                                     
                                          _dataProvider.CreateDataParameter("@par_szoftver_verzio", logFile.LogFileHeader.SzoftverVerzio),
                                          _dataProvider.CreateDataParameter("@par_crc_add", logFile.CRC[0]),
                                          _dataProvider.CreateDataParameter("@par_crc_xor", logFile.CRC[1]),
                                          _dataProvider.CreateDataParameter("@par_serult", logFile.Serult),
                                          _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                           _dataProvider.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary),};

                DataTable dt = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2_1", pars, CommandType.StoredProcedure);
                // Only the first returned row's ID is read. The value goes through its string
                // form, so Convert.ToUInt32 throws on anything outside the uint range, and the
                // catch block wraps that.
                logFile.RekordId = Convert.ToUInt32(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "RTKSentinelRemoteCanInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
            }
        }        
        /// <summary>
        /// Returns normal and special entries as a shared base type. Special rows become their own
        /// record class, and the merged list is sorted again because each source query is ordered
        /// separately.
        /// </summary>
        public List<ANaploRekord> EszkozKimutatasRTKSentinelRemoteCanFejlesztoiNaplo(uint eszkozId, FilterDateTime filter,List<int> listLogTipus)
        {
            try
            {
                DBEszkozTipus deviceEszkoz = DBEszkozTipus.RTK_SENTINTEL_REMOTE_CAN;

                // Start tick for the elapsed-milliseconds debug line written just before
                // returning.
                int startTick = System.Environment.TickCount;
                List<ANaploRekord> ret = new List<ANaploRekord>();
                _log.Debug("Eszköz RTK Sentinel Remote Can fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // If the device id check fails, no query runs and the empty list is returned.
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return ret;

                // Stays empty when listLogTipus has no items, so no type condition is added. A
                // null list throws at the Count check, and the catch wraps that.
                string sqlLogTipusWhere = "";
                // The same type condition is applied to both tables, so both must have a log_tipus
                // column.
                if (listLogTipus.Count>0)
                   sqlLogTipusWhere = String.Format(" AND {0}",_createEntityListWhereClause(listLogTipus,"log_tipus","t1"));


                StringBuilder sb = new StringBuilder();
                // FIRST is applied after the ORDER BY, so the query keeps the earliest
                // SELECT_MAX_COUNT rows inside the date filter.
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                
                // Each configured column is appended unqualified. For example, columns a and b
                // give "SELECT FIRST n t1.id, t1.datum_ido, t1.log_tipus , a , b ".
                foreach (DBEszkozNaploAdat eszkozNaploAdat in deviceEszkoz.ListNaploAdat.Values)
                {                                   
                    sb.Append(String.Format(" , {0} ", eszkozNaploAdat.OszlopNev));
                }
                // The table name is formatted from the id, so eszkozId 42 reads ESZKOZ_NAPLO_42.
                // Table names can't be bound as parameters.
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), sqlLogTipusWhere));
                DataTable dt = _dataProvider.ReadDataTable(sb.ToString());

                foreach (DataRow row in dt.Rows)
                {
                    RTKSentinelRemoteCanDBNaploRekord IDB = new RTKSentinelRemoteCanDBNaploRekord(row);
                    ret.Add(IDB);
                }

                // A fresh builder, so none of the first query's text carries into the second.
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat eszkozNaploAdat in deviceEszkoz.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", eszkozNaploAdat.OszlopNev));
                }
                // The special table uses its own column list, ListNaploAdatSpec. Each query is
                // capped on its own, so up to twice SELECT_MAX_COUNT rows can be returned.
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), sqlLogTipusWhere));
                dt = _dataProvider.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    RTKSentinelRemoteCanDBNaploRekordSpec IDB = new RTKSentinelRemoteCanDBNaploRekordSpec(row);
                    ret.Add(IDB);
                }

                // Without this sort, every normal entry would come before every special entry,
                // whatever their timestamps.
                ret.Sort(new Interfaces.IDBLogComparer());

                _log.Debug("Ido: {0}", System.Environment.TickCount - startTick);
                return ret;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozKimutatasRTKSentinelRemoteCanFejlesztoiNaplo", "Hiba az EszkozKimutatasRTKSentinelRemoteCanNaplo eljárásban");
            }

        }
    }
}
