/*
 * Inserts received log files for one device type and reads its log back for reporting. The insert
 * sends header fields, checksums and the binary payload to a stored procedure and stores the
 * returned key on the log file. The report methods build SELECT text against tables whose names
 * end with the device id. They add one column per DBEszkozNaploAdat entry and a date filter from
 * _createDTWhereClause, and turn every returned row into a record object. Both report methods
 * return an empty list without querying when _checkEszkozId rejects the id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Interfaces;
using TalsaTix.Classes;
using TalsaTix.Devices.Kullancs3;
using TalsaTix.Devices;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class Kullancs3NaploRepository : ARepository
    {
        public Kullancs3NaploRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }


        /// <summary>
        /// Sends CRC[0] and CRC[1], so CRC needs at least two elements. The new key is parsed from
        /// the ID column of the first result row into logFile.RekordId, and any failure is passed
        /// to _exceptionHandling.
        /// </summary>
        public void Kullancs3InsertNaploFileWithFileId(uint eszkozId, TalsaTix.Devices.Kullancs3.LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                IDbDataParameter[] paramList = new IDbDataParameter[]
                {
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
                    _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                    _dataProvider.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary)
                };

                var result = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2_1", paramList, CommandType.StoredProcedure);
                logFile.RekordId = uint.Parse((string)result.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "Kullancs3InsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor", null);
            }
        }

        /// <summary>
        /// Merges up to three per-device tables into one list: the main log, the spec log and, when
        /// it exists, the measurement log. Each query is capped by SELECT_MAX_COUNT on its own, so
        /// the result can hold up to three times that many rows. listLogTipus must not be null; an
        /// empty list means no log-type filter.
        /// </summary>
        public List<Kullancs3DBNaploRekord> EszkozKimutatasKullancs3FejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus, List<DBEszkozNaploAdat> listNaploAdatSpec, List<DBEszkozNaploAdat> listNaploAdatMeres)
        {
            try
            {
                // Environment.TickCount counts milliseconds, so the difference logged at the end
                // is the elapsed time of all queries.
                int tI = Environment.TickCount;
                List<Kullancs3DBNaploRekord> listResult = new List<Kullancs3DBNaploRekord>();
                _log.Debug("Eszköz Kullancs3 fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return listResult;

                _log.Info("TÁBLA LEKÉRDEZÉS START");
                string logTipusWhere = "";
                // The log-type condition is built once and reused for the main and spec queries,
                // but not for the measurement query.
                if (listLogTipus.Count > 0)
                    logTipusWhere = string.Format(" and {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                StringBuilder query = new StringBuilder();
                query.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                // Columns for the main table come from the fixed KULLANCS3 column set, while the
                // spec and measurement queries use the lists passed in by the caller.
                foreach (DBEszkozNaploAdat osd in DBEszkozTipus.KULLANCS3.ListNaploAdat.Values)
                {
                    query.Append(string.Format(" , {0} ", osd.OszlopNev));
                }
                // For device id 17 this reads ESZKOZ_NAPLO_17. Ordering by datum_ido before FIRST
                // keeps the earliest matching rows when the cap is reached.
                query.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), logTipusWhere));

                var table = _dataProvider.ReadDataTable(query.ToString());
                foreach (DataRow row in table.Rows)
                {
                    Kullancs3DBNaploRekord rekord = new Kullancs3DBNaploRekord(row);
                    listResult.Add(rekord);
                }

                query = new StringBuilder();
                query.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat osd in listNaploAdatSpec)
                {
                    query.Append(string.Format(" , {0} ", osd.OszlopNev));
                }
                query.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), logTipusWhere));

                table = _dataProvider.ReadDataTable(query.ToString());
                foreach (DataRow row in table.Rows)
                {
                    // Spec and measurement rows use the parameterless constructor plus a setter,
                    // unlike main-table rows, which are built directly from the DataRow.
                    Kullancs3DBNaploRekord rekord = new Kullancs3DBNaploRekord();
                    rekord.SetEszkozNaploSpecFromRow(row);
                    listResult.Add(rekord);
                }


                // The measurement table is queried only if it exists for this device; the spec
                // table has no such check.
                if (_dataProvider._isTableExists(string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId)))
                {
                    //mérések
                    query = new StringBuilder();
                    query.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                    foreach (DBEszkozNaploAdat osd in listNaploAdatMeres)
                    {
                        query.Append(string.Format(" , {0} ", osd.OszlopNev));
                    }
                    query.Append(string.Format(" FROM {0} t1 WHERE {1} ORDER BY t1.datum_ido, t1.id", string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1")));
                    table = _dataProvider.ReadDataTable(query.ToString());
                    foreach (DataRow row in table.Rows)
                    {
                        Kullancs3DBNaploRekord rekord = new Kullancs3DBNaploRekord();
                        rekord.SetEszkozNaploMeresFromRow(row);
                        listResult.Add(rekord);
                    }
                }

                // The three sources were appended one after another, so this sort with
                // IDBLogComparer is what interleaves them into a single order.
                listResult.Sort(new IDBLogComparer());
                _log.Info("TÁBLA LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - tI);
                _log.Debug("Ido: {0}", Environment.TickCount - tI);
                return listResult;

            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasKullancs3FejlesztoiNaplo", "Hiba az EszkozKimutatasKullancs3FejlesztoiNaplo eljárásban", null);
            }
        }

        /// <summary>
        /// Reads only the measurement table of the device, with the columns named in listAdat; rows
        /// with equal datum_ido are ordered by id.
        /// </summary>
        public List<Kullancs3DBNaploMeresRekord> EszkozKimutatasKullancs3Meres(uint eszkozId, List<DBEszkozNaploAdat> listAdat, FilterDateTime filter)
        {

            try
            {
                int tI = Environment.TickCount;
                List<Kullancs3DBNaploMeresRekord> listResult = new List<Kullancs3DBNaploMeresRekord>();
                _log.Debug("Eszköz Kullancs3 mérés lekérdezése. eszközId:{0}", eszkozId);
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return listResult;

                string query = "";
                StringBuilder select = new StringBuilder();
                select.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat osd in listAdat)
                {
                    select.Append(string.Format(" , {0} ", osd.OszlopNev));
                }
                // Unlike the merged report, this method does not check that the measurement table
                // exists before querying it.
                select.Append(string.Format(" from {0} t1 where {1} order by t1.datum_ido, t1.id", string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1")));
                query = select.ToString();

                var table = _dataProvider.ReadDataTable(query);
                foreach (DataRow row in table.Rows)
                {
                    Kullancs3DBNaploMeresRekord rekord = new Kullancs3DBNaploMeresRekord(row);
                    listResult.Add(rekord);
                }
                _log.Debug("Ido: {0}", Environment.TickCount - tI);
                return listResult;

            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasKullancs3Meres", "Hiba az eszköz Kullancs3 mérés lekérdezésekor", null);
            }
        }




    }
}
