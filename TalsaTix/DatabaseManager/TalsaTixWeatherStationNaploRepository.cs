/*
 * Reads a weather station device's log records from per-device tables whose names end in the
 * device id. The column list of each SELECT comes from the column descriptors registered for the
 * TALSATIX_WEATHER_STATION device type. The developer-log query reads the standard table, the
 * special table and, when it exists, the measurement table, applying the same date-time and
 * log-type filters to each. It turns every row into the record type that matches its table and
 * sorts the merged list. The measurement query reads only the measurement table between two
 * parameterized bounds, and both methods throw whatever the inherited exception handler returns
 * for a failure.
 */
namespace TalsaTix.DatabaseManager
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Text;
    using System.Diagnostics;
    using TalsaTix.Interfaces;
    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.Devices.TalsaTixWeatherStation;

    /// <summary>
    /// Napló adatok visszaolvasása.
    /// </summary>
    public class TalsaTixWeatherStationNaploRepository : ARepository
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ri">Repository információ</param>
        public TalsaTixWeatherStationNaploRepository(IRepositoryInfo ri) : base(ri) { }

        /// <summary>
        /// TalsaTixWeatherStation fejlesztői napló lekérdezése
        /// </summary>
        /// <param name="eszkozId">Eszköz id</param>
        /// <param name="filter">Dátum-idő szűrő</param>
        /// <param name="listLogTipus">Log típusok listája</param>
        /// <returns>Napló rekordok listája</returns>
        public List<ANaploRekord> EszkozKimutatasTalsaTixWeatherStationFejlesztoiNaplo(uint eszkozId , FilterDateTime filter , List<int> listLogTipus)
        {
            string funcName = "EszkozKimutatasTalsaTixWeatherStationFejlesztoiNaplo";
            try
            {
                // TickCount counts milliseconds, so the difference taken at the end is the elapsed
                // query time written to both the Info and Debug logs.
                int startTick = Environment.TickCount;

                List<ANaploRekord> listResult = new List<ANaploRekord>();

                this._log.Debug("{0}. eszközId:{1}", funcName, eszkozId);

                // When the data provider rejects the id, an empty list is returned without running
                // any query, so callers get an empty list rather than null.
                if (!this._dataProvider._checkEszkozId(eszkozId))
                {
                    return listResult;
                }

                // When listLogTipus is empty, no log-type condition is added and every type
                // passes. The same fragment is reused in all three queries, and a null list would
                // throw here and be wrapped by the catch.
                string str_log_tipus = "";
                //Esemény típus
                if (listLogTipus.Count > 0) str_log_tipus = string.Format(" and {0}", this._createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                //Standard   
                StringBuilder strSQL = new StringBuilder();
                // Each of the three queries is capped by SELECT_MAX_COUNT on its own, so the
                // merged list can hold up to three times that many records.
                strSQL.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat addat in DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdat.Values)
                {
                    // Descriptor column names follow the fixed id, datum_ido and log_tipus
                    // columns, in the dictionary's enumeration order.
                    strSQL.Append(string.Format(" , {0} ", addat.OszlopNev));
                }
                // The table name is built from the device id, so device 42 reads ESZKOZ_NAPLO_42.
                // The date-time condition comes from the inherited helper applied to filter.
                strSQL.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_{0}", eszkozId), this._createDTWhereClause(filter, "datum_ido", "t1"), str_log_tipus));

                DataTable dataTable = this._dataProvider.ReadDataTable(strSQL.ToString());
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // Rows from the standard table become TalsaTixWeatherStationDBNaploRekord, so
                    // this record class has to match the column list selected above.
                    TalsaTixWeatherStationDBNaploRekord naploRekord = new TalsaTixWeatherStationDBNaploRekord(dataRow);
                    listResult.Add(naploRekord);
                }

                //Speciális
                strSQL = new StringBuilder();
                strSQL.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                foreach (DBEszkozNaploAdat addat in DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdatSpec.Values)
                {
                    strSQL.Append(string.Format(" , {0} ", addat.OszlopNev));
                }
                // Special records come from ESZKOZ_NAPLO_SPEC_<id> and use the ListNaploAdatSpec
                // columns. This table and the standard one are queried without an existence check.
                strSQL.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), this._createDTWhereClause(filter, "datum_ido", "t1"), str_log_tipus));

                dataTable = this._dataProvider.ReadDataTable(strSQL.ToString());
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    TalsaTixWeatherStationDBNaploRekordSpec naploRekord = new TalsaTixWeatherStationDBNaploRekordSpec(dataRow);
                    listResult.Add(naploRekord);
                }

                //Mérés
                if (this._dataProvider._isTableExists(string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId)))
                {
                    // Measurement records are added only when the data provider reports that this
                    // device's measurement table exists; otherwise the result holds just standard
                    // and special records.
                    strSQL = new StringBuilder();
                    strSQL.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus ", SELECT_MAX_COUNT));
                    foreach (DBEszkozNaploAdat addat in DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdatMeres.Values)
                    {
                        strSQL.Append(string.Format(" , {0} ", addat.OszlopNev));
                    }
                    // Here id is a second sort key, so when the cap cuts off rows, measurements
                    // that share a timestamp are taken in id order.
                    strSQL.Append(string.Format(" FROM {0} t1 WHERE {1} {2} ORDER BY t1.datum_ido, t1.id", string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), this._createDTWhereClause(filter, "datum_ido", "t1"), str_log_tipus));

                    dataTable = this._dataProvider.ReadDataTable(strSQL.ToString());
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        TalsaTixWeatherStationDBNaploMeresRekord naploRekord = new TalsaTixWeatherStationDBNaploMeresRekord(dataRow);
                        listResult.Add(naploRekord);
                    }
                }

                // The three result sets are appended one after another, so this sort with
                // IDBLogComparer is what puts them into a single order.
                listResult.Sort(new IDBLogComparer());

                this._log.Info("TÁBLA LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - startTick);
                this._log.Debug("Ido: {0}", Environment.TickCount - startTick);

                return listResult;
            }
            catch (Exception ex)
            {
                // Every failure, including a database error, is passed to the inherited handler,
                // and the exception it returns is thrown to the caller.
                throw _exceptionHandling(ex, "EszkozKimutatasTalsaTixWeatherStationFejlesztoiNaplo", "", null);
            }
        }

        /// <summary>
        /// TalsaTixWeatherStation naplóból Mérés lekérdezése
        /// </summary>
        /// <param name="eszkozId">eszköz id</param>
        /// <param name="kezdoDatumIdo">Kezdő dátum-idő</param>
        /// <param name="vegDatumIdo">Vég dátum-idő</param>
        /// <returns>Rekord lista</returns>
        public List<TalsaTixWeatherStationDBNaploMeresRekord> TalsaTixWeatherStationMeresLekerdezes(uint eszkozId, DateTime kezdoDatumIdo, DateTime vegDatumIdo)
        {
            string funcName = "TalsaTixWeatherStationMeresLekerdezes";
            List<IDbDataParameter> cmdParameters = new List<IDbDataParameter>();
            try
            {
                int startTick = Environment.TickCount;
                List<TalsaTixWeatherStationDBNaploMeresRekord> listResult = new List<TalsaTixWeatherStationDBNaploMeresRekord>();

                this._log.Debug("{0} eszközId: {1}", funcName, eszkozId);

                // The bounds go in as command parameters rather than being formatted into the SQL
                // text.
                cmdParameters.Add(this._dataProvider.CreateDataParameter("@par_kezdo_datum_ido", kezdoDatumIdo));
                cmdParameters.Add(this._dataProvider.CreateDataParameter("@par_veg_datum_ido", vegDatumIdo));

                StringBuilder strSQL = new StringBuilder();
                // This query has no FIRST cap, so every row in the interval is returned. The
                // measurement table is queried without the existence check used in the
                // developer-log method.
                strSQL.Append(
                    string.Format(@"SELECT t1.id, t1.datum_ido, t1.log_tipus "));
                foreach (DBEszkozNaploAdat addat in DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdatMeres.Values)
                {
                    strSQL.Append(string.Format(" , {0} ", addat.OszlopNev));
                }
                // The interval is half-open: with a start of 10:00 and an end of 11:00, a row at
                // 10:00 is included and one at 11:00 is not, so consecutive intervals never return
                // the same row twice.
                strSQL.Append(string.Format(@" FROM {0} t1 WHERE t1.datum_ido >= @par_kezdo_datum_ido AND t1.datum_ido < @par_veg_datum_ido ORDER BY t1.datum_ido",
                    string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId)));

                // Rows keep the datum_ido order of the query and are not sorted again afterwards.
                DataTable dataTable = this._dataProvider.ReadDataTable(strSQL.ToString(), cmdParameters);
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    TalsaTixWeatherStationDBNaploMeresRekord naploRekord = new TalsaTixWeatherStationDBNaploMeresRekord(dataRow);
                    listResult.Add(naploRekord);
                }

                return listResult;
            }
            catch (Exception ex)
            {
                // Failures are wrapped the same way as in the developer-log query.
                throw _exceptionHandling(ex, "TalsaTixWeatherStationMeresLekerdezes", "", null);
            }
        }
    }
}
