/*
 * Reads weather station logs of one device from per-device tables whose names end in the device
 * id, taking the column lists from DBEszkozTipus.WEATHER_STATION.
 * EszkozKimutatasWeatherStationFejlesztoiNaplo merges normal and special rows, plus measurement
 * rows when that table exists, into one ANaploRekord list sorted with IDBLogComparer.
 * WeatherStationMeresLekerdezes reads normal and measurement rows inside a transaction, which it
 * opens only if none is open yet. It walks those rows in merged order and applies ToNaN to
 * measurements that follow an IsCR1000Hiba row or have zero RTime values. Failures go to
 * _exceptionHandling, and the exception it returns is thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.Devices;
using TalsaTix.Devices.WeatherStation;
using TalsaTix.Interfaces;
using System.Diagnostics;

namespace TalsaTix.DatabaseManager
{
    public class WeatherStationNaploRepository : ARepository
    {
        #region ctor

        public WeatherStationNaploRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        #endregion

        public List<ANaploRekord> EszkozKimutatasWeatherStationFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            string methodName = "EszkozKimutatasWeatherStationFejlesztoiNaplo";

            try
            {
                // TickCount counts milliseconds; the difference logged at the end is the elapsed
                // time of all the queries.
                int time = Environment.TickCount;

                List<ANaploRekord> ret = new List<ANaploRekord>();

                _log.Debug("{0}. eszközId:{1}", methodName, eszkozId);
                // When _checkEszkozId rejects the id, an empty list is returned before any table
                // is queried.
                if (!_dataProvider._checkEszkozId(eszkozId)) return ret;

                string tip = "";
                // With no log types given, tip stays empty and no log_tipus filter is added;
                // otherwise the same AND clause is appended to all three queries.
                if (listLogTipus.Count > 0) tip = string.Format(" and {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                //Normal
                StringBuilder sb = new StringBuilder();
                // FIRST caps each query separately and applies after ORDER BY, so each table gives
                // its earliest SELECT_MAX_COUNT rows, and the merged list can hold up to three
                // times that many.
                sb.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));

                // Adds each configured column name after the three fixed columns; the record
                // constructor below reads them from the same row.
                foreach (DBEszkozNaploAdat adat in DBEszkozTipus.WEATHER_STATION.ListNaploAdat.Values)
                {
                    sb.Append(string.Format(" , {0} ", adat.OszlopNev));
                }
                // The table name is ESZKOZ_NAPLO_ followed by the device id, e.g. ESZKOZ_NAPLO_17
                // for id 17, and the date condition comes from _createDTWhereClause on
                // t1.datum_ido.
                sb.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tip));
                DataTable dt = _dataProvider.ReadDataTable(sb.ToString());
                foreach (DataRow dr in dt.Rows)
                {
                    WeatherStationDBNaploRekord wsNaplo = new WeatherStationDBNaploRekord(dr);
                    ret.Add(wsNaplo);
                }

                // Repeats the query for the special table, using the column set from
                // ListNaploAdatSpec and the same date and type filters.
                sb = new StringBuilder();
                sb.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat adat in DBEszkozTipus.WEATHER_STATION.ListNaploAdatSpec.Values)
                {
                    sb.Append(string.Format(" , {0} ", adat.OszlopNev));
                }
                sb.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tip));
                dt = _dataProvider.ReadDataTable(sb.ToString());
                foreach (DataRow dr in dt.Rows)
                {
                    WeatherStationDBNaploRekordSpec wsNaplo = new WeatherStationDBNaploRekordSpec(dr);
                    ret.Add(wsNaplo);
                }

                // The measurement table is optional: when it doesn't exist for this device, only
                // normal and special rows are returned.
                if (_dataProvider._isTableExists(string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId)))
                {
                    sb = new StringBuilder();
                    sb.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                    foreach (DBEszkozNaploAdat adat in DBEszkozTipus.WEATHER_STATION.ListNaploAdatMeres.Values)
                    {
                        sb.Append(string.Format(" , {0} ", adat.OszlopNev));
                    }
                    // Measurement rows are also ordered by id, so rows that share a timestamp come
                    // back in id order.
                    sb.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido, t1.id", string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), _createDTWhereClause(filter, "datum_ido", "t1"), tip));
                    dt = _dataProvider.ReadDataTable(sb.ToString());
                    foreach (DataRow dr in dt.Rows)
                    {
                        WeatherStationDBNaploMeresRekord wsNaplo = new WeatherStationDBNaploMeresRekord(dr);
                        ret.Add(wsNaplo);
                    }
                }

                // The database ordered each table's rows on its own; only this sort interleaves
                // the three groups into one sequence.
                ret.Sort(new IDBLogComparer());

                _log.Info("TÁBLA LEKÉRDEZÉS END - IDO: {0}",
                    Environment.TickCount - time);

                _log.Debug("Ido: {0}", Environment.TickCount - time);
                return ret;

            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasWeatherStationFejlesztoiNaplo");
            }
        }

        public List<WeatherStationDBNaploMeresRekord> WeatherStationMeresLekerdezes(uint eszkozId, DateTime kezdoDatumIdo, DateTime vegDatumIdo)
        {
            string methodName = "WeatherStationMeresLekerdezes";
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            // Records whether a transaction was already open, so this method commits or rolls back
            // only a transaction it started itself.
            bool _isTransactionOpenBefore = false;

            try
            {
                int time = Environment.TickCount;

                List<WeatherStationDBNaploMeresRekord> ret = new List<WeatherStationDBNaploMeresRekord>();
                List<ANaploRekord> listNaplo = new List<ANaploRekord>();

                _log.Debug("{0} eszközId: {1}", methodName, eszkozId);

                _isTransactionOpenBefore = _dataProvider.IsTransactionOpen;
                if (!_isTransactionOpenBefore)
                    _dataProvider.BeginTransaction(true);

                // Normal rows are read from 10 minutes before the requested start (a start of
                // 12:00 reads them from 11:50). A flag row just before the range can therefore
                // still set volteHiba for the first measurements.
                parList.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", kezdoDatumIdo.AddMinutes(-10)));
                parList.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", vegDatumIdo));

                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("SELECT t1.id, t1.datum_ido, t1.log_tipus "));

                foreach (DBEszkozNaploAdat adat in DBEszkozTipus.WEATHER_STATION.ListNaploAdat.Values)
                {
                    sb.Append(string.Format(" , {0} ", adat.OszlopNev));
                }
                // The range is half-open: rows stamped exactly at vegDatumIdo are excluded.
                sb.Append(string.Format(" FROM {0} t1 WHERE t1.datum_ido >= @par_kezdo_datum_ido AND t1.datum_ido < @par_veg_datum_ido ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_{0}", eszkozId)));

                DataTable dt =
                    _dataProvider.ReadDataTable(sb.ToString(), parList)
                        ;
                foreach (DataRow dr in dt.Rows)
                {
                    WeatherStationDBNaploRekord wsNaplo = new WeatherStationDBNaploRekord(dr);
                    listNaplo.Add(wsNaplo);
                }

                // The parameters are rebuilt because the measurement query uses the unshifted
                // start time.
                parList.Clear();
                parList.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", kezdoDatumIdo));
                parList.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", vegDatumIdo));

                sb = new StringBuilder();
                sb.Append(string.Format("SELECT t1.id, t1.datum_ido, t1.log_tipus "));

                foreach (DBEszkozNaploAdat adat in DBEszkozTipus.WEATHER_STATION.ListNaploAdatMeres.Values)
                {
                    sb.Append(string.Format(" , {0} ", adat.OszlopNev));
                }
                sb.Append(string.Format(" FROM {0} t1 WHERE t1.datum_ido >= @par_kezdo_datum_ido AND t1.datum_ido < @par_veg_datum_ido ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId)));

                dt = _dataProvider.ReadDataTable(sb.ToString(), parList);
                foreach (DataRow dr in dt.Rows)
                {
                    WeatherStationDBNaploMeresRekord wsNaplo = new WeatherStationDBNaploMeresRekord(dr);
                    listNaplo.Add(wsNaplo);
                }

                // Puts normal and measurement rows into one sequence; the flag walk below depends
                // on this merged order.
                listNaplo.Sort(new IDBLogComparer());

                // volteHiba holds the IsCR1000Hiba value of the most recent normal row seen;
                // normal rows serve only this purpose and are not returned.
                bool volteHiba = false;
                foreach (ANaploRekord rek in listNaplo)
                {
                    if (rek is WeatherStationDBNaploRekord)
                    {
                        if ((rek as WeatherStationDBNaploRekord).IsCR1000Hiba)
                            volteHiba = true;
                        else
                            volteHiba = false;
                    }
                    else if (rek is WeatherStationDBNaploMeresRekord)
                    {
                        WeatherStationDBNaploMeresRekord mereasRekord = rek as WeatherStationDBNaploMeresRekord;

                        // A measurement stays as read only if no flag is set and RTime_1, RTime_2
                        // and RTime_3 are all nonzero; otherwise ToNaN is applied. For example,
                        // RTime_1=5 and RTime_2=0 triggers ToNaN even without a flag.
                        if (!(!volteHiba && mereasRekord.RTime_1 != 0 && mereasRekord.RTime_2 != 0) || mereasRekord.RTime_3 == 0)
                        {
                            mereasRekord.ToNaN();
                        }

                        // Measurements passed through ToNaN are still returned, so the result
                        // keeps one entry per measurement row in the range.
                        ret.Add(mereasRekord);
                    }
                }

                // Commits only when this method opened the transaction; an outer caller's
                // transaction is left to the caller.
                if (!_isTransactionOpenBefore)
                    _dataProvider.Commit();

                return ret;

            }
            catch (Exception e)
            {
                // As with commit, a transaction opened by the caller is not rolled back here.
                if (!_isTransactionOpenBefore)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "WeatherStationMeresLekerdezes");
            }
        }
    }
}
