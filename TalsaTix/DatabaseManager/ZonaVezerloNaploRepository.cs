/*
 * Stores and reads ZonaVezerlo log files for one device. Both insert methods pass a log file's
 * header fields and data string to the SP_I_NAPLO_FILE_2 stored procedure, then write the ID from
 * the first returned row into the log file's RekordId. They differ in the reception time and read
 * index they send: the first sends the server's current time and the header's WriteIndex, the
 * second the header timestamp and a caller-supplied read index. The query method reads one
 * device's rows from the shared NAPLO_REKORD_ZONA_VEZ table, filtered by date and optionally by
 * log type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.Devices.ZonaVezerlo;
using TalsaTix.Devices;
using TalsaTix.Devices.WeatherStation;
using LogFileWithFileId = TalsaTix.Devices.ZonaVezerlo.LogFileWithFileId;

namespace TalsaTix.DatabaseManager
{
    public class ZonaVezerloNaploRepository : ARepository
    {
        #region ctor

        public ZonaVezerloNaploRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        #endregion

        public void ZonaVezerloInsertNaploFileWithFileId(uint eszkozId, LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                // Reception time comes from DateTimeServer's current time, while @par_read_index
                // takes the header's WriteIndex; ZonaVezerloInsertJeloloNaploFile sends different
                // values for both.
                IDbDataParameter[] pars = {
                                            _dataProvider.CreateDataParameter("@par_eszkoz_id",eszkozId),
                                            _dataProvider.CreateDataParameter("@par_sorszam",logFile.LogFileHeader.FileIndex),
                                            _dataProvider.CreateDataParameter("@par_fogadas_datum_ido",TalsaTix.Classes.DateTimeServer.Instance.DTNow),
                                            _dataProvider.CreateDataParameter("@par_datum_ido",logFile.LogFileHeader.DTDatumIdo),
                                            _dataProvider.CreateDataParameter("@par_bejegyzesek_szama",logFile.LogFileHeader.LogFileCount),
                                            _dataProvider.CreateDataParameter("@par_adat_string",logFile.GetAdatString()),
                                            _dataProvider.CreateDataParameter("@par_read_index",logFile.LogFileHeader.WriteIndex),
                                            _dataProvider.CreateDataParameter("@par_serult",logFile.Serult)
                                    };

                // A tárolt eljárásban a fájt és a ciklus + rekordok (napló rekordok) beszúrását is elvégezzük
                DataTable dt = _dataProvider.ReadDataTable(
                    String.Format("{0}",
                                        "SP_I_NAPLO_FILE_2"
                                   ),
                                    pars,
                                    CommandType.StoredProcedure);

                // The procedure must return at least one row with an ID column. An empty result
                // makes Rows[0] throw, and that surfaces through _exceptionHandling. The ID is
                // parsed as a uint.
                logFile.RekordId = uint.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "ZonaVezerloInsertNaploFileWithFileId",
                    "Hiba a napló logfile beszúrásakor");
            }
        }

        public void ZonaVezerloInsertJeloloNaploFile(uint eszkozId, LogFileWithFileId logfile, int readIndex)
        {
            // Declared outside the try block so the catch can still pass the parameters to
            // _exceptionHandling.
            List<IDbDataParameter> parList = new List<IDbDataParameter>();

            try
            {
                _log.Debug("InsertNaploRekord;  eszkoz_id: {0}, log_id: {1}", eszkozId, logfile.LogFileHeader.FileIndex);

                parList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                parList.Add(_dataProvider.CreateDataParameter("@par_sorszam", logfile.LogFileHeader.FileIndex));
                // Both reception time and log time come from the header's DTDatumIdo here, whereas
                // ZonaVezerloInsertNaploFileWithFileId takes reception time from the server clock.
                parList.Add(_dataProvider.CreateDataParameter("@par_fogadas_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                parList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                parList.Add(_dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logfile.LogFileHeader.LogFileCount));
                parList.Add(_dataProvider.CreateDataParameter("@par_adat_string", logfile.GetAdatString()));
                // The read index comes from the caller instead of the header's WriteIndex.
                parList.Add(_dataProvider.CreateDataParameter("@par_read_index", readIndex));
                parList.Add(_dataProvider.CreateDataParameter("@par_serult", logfile.Serult));

                // A tárolt eljárásban a fájt és a ciklus + rekordok (napló rekordok) beszúrását is elvégezzük
                DataTable dt = _dataProvider.ReadDataTable(
                    String.Format("{0}",
                                        "SP_I_NAPLO_FILE_2"
                                   ),
                                    parList,
                                    CommandType.StoredProcedure);

                // Same result rule as the other insert: the first returned row's ID is parsed as a
                // uint, and an empty result throws.
                logfile.RekordId = uint.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "ZonaVezerloInsertJeloloNaploFile", "Hiba a jelölő napló file beszúrásakor", parList);
            }
        }

        public List<ZonaVezerloDBNaploRekord> EszkozKimutatasZonaVezerloFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                int time = Environment.TickCount;

                List<ZonaVezerloDBNaploRekord> ret = new List<ZonaVezerloDBNaploRekord>();

                _log.Debug("Eszköz ZónaVezérlő fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);
                // An id rejected by _checkEszkozId returns an empty list before any query runs.
                if (!_dataProvider._checkEszkozId(eszkozId)) return ret;

                string tip = "";
                // Without log types no type filter is added; the clause uses alias t1 to match the
                // query below.
                if (listLogTipus.Count > 0) tip = string.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                //Normal
                StringBuilder sb = new StringBuilder();
                // FIRST applies after ORDER BY datum_ido, so when more rows match, the earliest
                // SELECT_MAX_COUNT rows in the range are the ones kept.
                sb.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus, t1.sorszam, t1.read_index, t1.naplo_file_id,  t1.adat_string ", SELECT_MAX_COUNT));
                // All devices share this table, so eszkoz_id narrows it; the id is a uint and
                // formats as plain digits.
                sb.Append(string.Format(" FROM NAPLO_REKORD_ZONA_VEZ t1 WHERE t1.eszkoz_id = {0} AND {1} {2} ORDER BY t1.datum_ido", eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), tip));
                DataTable dt = _dataProvider.ReadDataTable(sb.ToString());
                foreach (DataRow dr in dt.Rows)
                {
                    ZonaVezerloDBNaploRekord naplo = new ZonaVezerloDBNaploRekord(dr);
                    ret.Add(naplo);
                }
                // Rows come back in database order; unlike the weather station query, there is no
                // in-memory sort.
                _log.Debug("Ido: {0}", Environment.TickCount - time);
                return ret;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasZonaVezerloFejlesztoiNaplo", "Hiba az EszkozKimutatasZonaVezerloFejlesztoiNaplo eljárásban");
            }
        }
    }
}
