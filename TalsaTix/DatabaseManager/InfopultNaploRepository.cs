/*
 * Stores Infopult device log files and reads them back, using the data provider and helpers
 * inherited from ARepository. The insert method fills a parameter array from the log file header,
 * the CRC pair, the damaged flag and the raw bytes, then calls a stored procedure and writes the
 * new row ID back into the passed object. The query method builds two SELECT statements, one on
 * ESZKOZ_NAPLO_{id} and one on ESZKOZ_NAPLO_SPEC_{id}, with the same date and log-type filter. It
 * merges their rows into one list and sorts it. Errors in either method go through
 * _exceptionHandling, and the exception it returns is thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.Infopult;

namespace TalsaTix.DatabaseManager
{
    public class InfopultNaploRepository : ARepository
    {
        public InfopultNaploRepository(IRepositoryInfo ri)
            : base(ri)
        { }

        /// <summary>
        /// Saves one log file for the given device and sets logFile.RekordId to the ID the stored
        /// procedure returns, so callers can read RekordId only after a successful call.
        /// </summary>
        public void InfopultInsertNaploFileWithFileId(UInt32 eszkozId, LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}",
                    eszkozId, logFile.LogFileHeader.FileIndex);

                // CRC[0] goes to the add checksum and CRC[1] to the xor checksum, so CRC must hold
                // at least two elements or indexing throws, which the catch then wraps.
                IDbDataParameter[] fps = {
                  _dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId),
                  _dataProvider.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                  _dataProvider.CreateDataParameter("@par_olvasasi_index", logFile.LogFileHeader.ReadFileIndex),
                  _dataProvider.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                  _dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                  _dataProvider.CreateDataParameter("@par_bejegyzesek_hossza", logFile.LogFileHeader.LogFileLength),
                  _dataProvider.CreateDataParameter("@par_szoftver_verzio", logFile.LogFileHeader.SzoftverVerzio),
                  _dataProvider.CreateDataParameter("@par_crc_add", logFile.CRC[0]),
                  _dataProvider.CreateDataParameter("@par_crc_xor", logFile.CRC[1]),
                  _dataProvider.CreateDataParameter("@par_serult", logFile.Serult),
                  _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", TalsaTix.Classes.DateTimeServer.Instance.DTNow),
                  _dataProvider.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary)
                 };

                // The procedure is expected to return a result table whose first row has an ID
                // column.
                DataTable dt = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2_1", fps, CommandType.StoredProcedure);

                // The ID goes through ToString and UInt32.Parse, so an empty result, a missing
                // column or a negative or non-numeric value throws here and is wrapped by the
                // catch.
                logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "InfopultInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor", null);
            }
        }

        /// <summary>
        /// Returns rows of both log tables for one device, filtered by date range and optionally by
        /// log type, as one list ordered by IDBLogComparer.
        /// </summary>
        public List<InfopultDBNaploRekord> EszkozKimutatasInfopultFejlesztoiNaplo(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            var funcName = "EszkozKimutatasInfopultFejlesztoiNaplo";
            try
            {
                var start = Environment.TickCount;

                var lista = new List<InfopultDBNaploRekord>();
                _log.Debug("{0}. eszközId:{1}", funcName, eszkozId);
                // When the device ID fails _checkEszkozId, the empty list is returned and no query
                // runs.
                if (!_dataProvider._checkEszkozId(eszkozId)) { return lista; }

                string eventTypeSelect = "";
                // With an empty listLogTipus no type condition is added, so every log type within
                // the date range is returned.
                if (listLogTipus.Count > 0) eventTypeSelect = String.Format(" and {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                var sb = new StringBuilder();
                // Each of the two queries is capped at SELECT_MAX_COUNT rows, so the merged list
                // can hold up to twice that many.
                sb.Append(String.Format("SELECT FIRST {0} ", SELECT_MAX_COUNT));
                sb.Append("t1.id, t1.datum_ido, t1.log_tipus ");

                // Extra columns come from the OszlopNev of each ListNaploAdat entry, so the
                // selected columns follow that collection.
                foreach (var naplo in DBEszkozTipus.INFOPULT.ListNaploAdat)
                {
                    sb.Append(String.Format(" , {0} ", naplo.Value.OszlopNev));
                }
                // For eszkozId 7 the table is ESZKOZ_NAPLO_7; with ORDER BY and FIRST, the
                // earliest rows within the filter are kept when the cap is reached.
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                        "ESZKOZ_NAPLO_" + eszkozId,
                        _createDTWhereClause(filter, "datum_ido", "t1"),
                        eventTypeSelect));

                var dt = _dataProvider.ReadDataTable(sb.ToString());

                foreach (DataRow dr in dt.Rows)
                {
                    var naploRekord = new InfopultDBNaploRekord(dr);
                    lista.Add(naploRekord);
                }
                sb = new StringBuilder();
                sb.Append(String.Format("SELECT FIRST {0} ", SELECT_MAX_COUNT));
                sb.Append("t1.id, t1.datum_ido, t1.log_tipus ");

                foreach (var naplo in DBEszkozTipus.INFOPULT.ListNaploAdatSpec)
                {
                    sb.Append(String.Format(" , {0} ", naplo.Value.OszlopNev));
                }
                sb.Append(String.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido",
                        "ESZKOZ_NAPLO_SPEC_" + eszkozId,
                        _createDTWhereClause(filter, "datum_ido", "t1"),
                        eventTypeSelect));

                dt = _dataProvider.ReadDataTable(sb.ToString());

                // Special-table rows are filled by SetEszkozNaploSpecFromRow on an empty record,
                // not by the DataRow constructor used for the regular table.
                foreach (DataRow dr in dt.Rows)
                {
                    var naploRekord = new InfopultDBNaploRekord();

                    naploRekord.SetEszkozNaploSpecFromRow(dr);

                    lista.Add(naploRekord);
                }

                // Each query is ordered on its own, so this sort merges both result sets into one
                // order.
                lista.Sort(new TalsaTix.Interfaces.IDBLogComparer());

                // The elapsed time is the TickCount difference in milliseconds, logged at Info and
                // again at Debug.
                _log.Info("TÁBLA LEKÉRDEZÉS END - IDO: {0}", (Environment.TickCount - start));

                _log.Debug("Ido: {0}", (Environment.TickCount - start));
                return lista;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozKimutatasInfopultFejlesztoiNaplo", "", null);
            }
        }
    }
}
