/*
 * Stores card terminal log files and lists one terminal's developer log entries. The insert sends
 * the raw file bytes and header fields to a stored procedure and writes the returned id back into
 * the log file object. The listing builds two SELECT statements, one on the device's normal log
 * table and one on its special log table. Both use the same date filter and optional log type
 * filter, and their columns come from the RFID_TERMINAL device type's column lists. The rows are
 * turned into record objects and the merged list is sorted. Both methods rethrow failures through
 * the base class exception handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.RFIDTerminal;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Repository for card terminal logs. Entries are kept in per-device tables named by the device
    /// id.
    /// </summary>
    public class RFIDTerminalNaploRepository : ARepository
    {
        public RFIDTerminalNaploRepository(IRepositoryInfo ri) : base(ri)
        {
        }
        /// <summary>
        /// Stores the whole raw file as binary together with its header fields and the two CRC
        /// bytes. It writes the new row id into logFile.RekordId.
        /// </summary>
        public void RFIDTerminalInsertNaploFileWithFileId(uint eszkozId, LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                // The header's FileIndex is stored as the sequence number and its ReadFileIndex as
                // olvasasi_index. CRC bytes 0 and 1 are stored as the add and xor values, so
                // logFile.CRC must hold at least two bytes, or building the array throws and the
                // catch rethrows it. The receive time comes from the server clock, not from the
                // file.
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
                // The procedure must return at least one row with an ID column. An empty table
                // fails on Rows[0], and the catch below rethrows it through _exceptionHandling.
                logFile.RekordId = Convert.ToUInt32(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "RFIDTerminalInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor");
            }

        }
        /// <summary>
        /// Merges rows from ESZKOZ_NAPLO_&lt;id&gt; and ESZKOZ_NAPLO_SPEC_&lt;id&gt; into one list.
        /// Each query is capped at SELECT_MAX_COUNT, so the result can hold up to twice that many
        /// rows.
        /// </summary>
        public List<RFIDTerminalDBNaploRekord> EszkozKimutatasRFIDTerminalFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                DBEszkozTipus deviceEszkoz = DBEszkozTipus.RFID_TERMINAL;

                int startTick = System.Environment.TickCount;
                List<RFIDTerminalDBNaploRekord> ret = new List<RFIDTerminalDBNaploRekord>();
                _log.Debug("Eszköz RFID Terminál fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

                // An id that fails the check returns the empty list before any table name is built
                // from eszkozId.
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return ret;

                string sqlLogTipusWhere = "";
                // The type filter string is built once and reused in both queries, so the normal
                // and special tables are filtered the same way. An empty list adds no condition.
                if (listLogTipus.Count > 0)
                    sqlLogTipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));


                StringBuilder sb = new StringBuilder();
                // SELECT_MAX_COUNT limits this query alone. Rows past the cap are dropped before
                // the merge.
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                
                // The selected columns follow the device type's column list. That list must match
                // the columns of the per-device table, or the query fails.
                foreach (DBEszkozNaploAdat eszkozNaploAdat in deviceEszkoz.ListNaploAdat.Values)
                {                                   
                    sb.Append(String.Format(" , {0} ", eszkozNaploAdat.OszlopNev));
                }
                // The table name is built from the device id. For example, eszkozId 42 reads
                // ESZKOZ_NAPLO_42, and the second query reads ESZKOZ_NAPLO_SPEC_42.
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), sqlLogTipusWhere));
                DataTable dt = _dataProvider.ReadDataTable(sb.ToString());

                foreach (DataRow row in dt.Rows)
                {
                    RFIDTerminalDBNaploRekord IDB = new RFIDTerminalDBNaploRekord(row);
                    ret.Add(IDB);
                }

                // A fresh builder is needed so the special query does not carry the normal query's
                // text. Its columns come from ListNaploAdatSpec, not ListNaploAdat.
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat eszkozNaploAdat in deviceEszkoz.ListNaploAdatSpec.Values)
                {
                    sb.Append(String.Format(" , {0} ", eszkozNaploAdat.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", String.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), sqlLogTipusWhere));
                dt = _dataProvider.ReadDataTable(sb.ToString());
                foreach (DataRow row in dt.Rows)
                {
                    // Special rows are built with the parameterless constructor and then filled by
                    // SetEszkozNaploSpecFromRow. Normal rows go through the row constructor,
                    // because the two tables have different column sets.
                    RFIDTerminalDBNaploRekord IDB = new RFIDTerminalDBNaploRekord();
                    IDB.SetEszkozNaploSpecFromRow(row);
                    ret.Add(IDB);
                }

                // Each query comes back sorted on its own, so the combined list is sorted again
                // with IDBLogComparer to interleave normal and special entries.
                ret.Sort(new Interfaces.IDBLogComparer());

                // The logged value is the elapsed time in milliseconds from Environment.TickCount,
                // covering both queries and the sort.
                _log.Debug("Ido: {0}", System.Environment.TickCount - startTick);
                return ret;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozKimutatasRFIDTerminalFejlesztoiNaplo", "Hiba az EszkozKimutatasRTKSentinelRemoteCanNaplo eljárásban");
            }

        }
    }
}
