/*
 * Creates, fills and reads derived weather records for a device in four Firebird tables that hold
 * ten-minute, hourly, daily and monthly slots. A month is set up by inserting slot rows with
 * status 0, and the existing monthly row guards against doing it twice. The *Generalva methods
 * then overwrite a slot's measurement columns and status by id. The *FuggoLekerdezes methods find
 * the newest slot still at status 0 before a given time, and the list queries return slots in a
 * date range whose status is one of two enum values. Writes and single lookups join a transaction
 * already open on the shared data provider or run their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Repository over the four derived weather tables. Each public method is a self-contained
    /// database call built on the _dataProvider, _log and _exceptionHandling members inherited from
    /// ARepository, and no per-instance state of its own is kept between calls.
    /// </summary>
    public class MeteorologiaSzarmaztatottAdatRepository : ARepository
    {
        /// <summary>
        /// Hands the repository info straight to the base class. The data provider, logger and
        /// exception handler used by every method below come from there, so this constructor has
        /// nothing of its own to set up.
        /// </summary>
        public MeteorologiaSzarmaztatottAdatRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }
        /// <summary>
        /// A hónap származtatott meteorológiai rekordjainak létrehozása
        /// </summary>
        /// <param name="eszkozId">Az eszköz azonosítója</param>
        /// <param name="kezdoDatumIdo">A kezdő dátum</param>
        public void MeteorologiaSzarmaztatottAdatRegisztracio(uint eszkozId, DateTime kezdoDatumIdo)
        {
            // Builds the slot rows for one device from the given day to the end of that month:
            // ten-minute, hourly and daily rows, then one monthly row. Each entity gets only
            // device, start, end and status 0. The monthly row, keyed on day 1 of the month, is
            // checked first, so a month is only set up once. Example: called on day 1 of a 30-day
            // month it inserts 30 × 144 = 4320 ten-minute rows, 30 × 24 = 720 hourly rows, 30
            // daily rows and 1 monthly row.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatRegisztracio";
            // Holds only the two lookup parameters. This list is what _exceptionHandling receives
            // if anything below fails, including a failure that surfaces from one of the per-slot
            // insert calls.
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            // Declared before the try so the catch block can tell whether this method owns the
            // transaction and may roll it back.
            bool transactionOpened = false;
            try
            {
                // The per-slot insert methods called below check the same IsTransactionOpen flag.
                // Once it reports the transaction opened here, they leave commit and rollback to
                // this method, so the whole month is committed or rolled back as one unit.
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1} {2}", strMethodFullName, eszkozId, kezdoDatumIdo.ToString());
                // Ha van rekord ez a hónap, akkor nem csinálunk semmit
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                // The lookup key is set to day 1 of the month at midnight, the same value the
                // monthly row gets when it is inserted further down. A call with any day of the
                // month therefore finds the same marker. Example: a start on day 17 at 08:30 is
                // looked up as day 1, 00:00 of that month.
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", new DateTime(kezdoDatumIdo.Year, kezdoDatumIdo.Month, 1)));
                // FIRST 1 makes this an existence test. Only whether a row comes back matters, not
                // the id it carries.
                string strSQLCommandText = "select first 1 t1.id from METEOROLOGIA_HAVI t1 where t1.eszkoz_id = @par_eszkoz_id and t1.kezdo_datum_ido = @par_kezdo_datum_ido";
                DataTable dt = _dataProvider.ReadDataTable(strSQLCommandText, dbDataParameters);
                // When the monthly marker exists, nothing is inserted, not even missing
                // ten-minute, hourly or daily rows. The method still commits its own transaction
                // if it opened one. Ten-minute gaps can be filled with
                // MeteorologiaSzarmaztatottAdatRegisztracio10PercHonapra, which has no such guard.
                if (dt.Rows.Count > 0)
                {
                    _log.Info("Már létezik a hónap!");
                }
                else
                {
                    //10 perces
                    DateTime tmpKezdoDatumIdo = new DateTime(kezdoDatumIdo.Year, kezdoDatumIdo.Month, kezdoDatumIdo.Day, 0, 0, 0);
                    // Only the month number is compared. The start only moves forward by 10
                    // minutes, so it leaves the month exactly once, even from December into
                    // January. The first slot is the given day at midnight, not day 1, so earlier
                    // days of the month get no ten-minute slots. DateTime arithmetic ignores
                    // daylight-saving shifts, so each day yields 144 slots.
                    while (tmpKezdoDatumIdo.Month == kezdoDatumIdo.Month)
                    {
                        DBMeteorologiaSzarmaztatottAdat10Perc entity = new DBMeteorologiaSzarmaztatottAdat10Perc();
                        entity.EszkozId = eszkozId;
                        entity.KezdoDatumIdo = tmpKezdoDatumIdo;
                        // The end is the start plus 10 minutes, so consecutive slots touch without
                        // gaps. The slot starting at 23:50 on the last day ends at 00:00 of the
                        // next month, and once the start is advanced to that value the loop
                        // condition fails.
                        entity.VegDatumIdo = tmpKezdoDatumIdo.AddMinutes(10);
                        entity.Allapot = 0;
                        // The start is advanced before the insert call. DateTime is a value type,
                        // so the entity keeps the values assigned above and the row gets the
                        // intended slot.
                        tmpKezdoDatumIdo = tmpKezdoDatumIdo.AddMinutes(10);
                        // This insert skips a slot that already exists for the device and start
                        // time, so ten-minute rows left from an earlier run are not duplicated.
                        // Any exception it throws propagates to this method's catch, which rolls
                        // back the month if this method opened the transaction.
                        MeteorologiaSzarmaztatottAdat10PercRegisztracio(entity);
                    }
                    //óra
                    DateTime tmpKezdoDatumIdo2 = new DateTime(kezdoDatumIdo.Year, kezdoDatumIdo.Month, kezdoDatumIdo.Day, 0, 0, 0);
                    // Hourly slots follow the ten-minute pattern with a one-hour step, from the
                    // given day's midnight to 23:00 on the last day, 24 per day. Unlike the
                    // ten-minute insert, MeteorologiaSzarmaztatottAdatOraiRegisztracio does not
                    // look for an existing row first.
                    while (tmpKezdoDatumIdo2.Month == kezdoDatumIdo.Month)
                    {
                        DBMeteorologiaSzarmaztatottAdatOrai entity = new DBMeteorologiaSzarmaztatottAdatOrai();
                        entity.EszkozId = eszkozId;
                        entity.KezdoDatumIdo = tmpKezdoDatumIdo2;
                        entity.VegDatumIdo = tmpKezdoDatumIdo2.AddHours(1);
                        entity.Allapot = 0;
                        tmpKezdoDatumIdo2 = tmpKezdoDatumIdo2.AddHours(1);
                        MeteorologiaSzarmaztatottAdatOraiRegisztracio(entity);
                    }
                    //nap
                    DateTime tmpKezdoDatumIdo3 = new DateTime(kezdoDatumIdo.Year, kezdoDatumIdo.Month, kezdoDatumIdo.Day);
                    // Daily slots, one per remaining day of the month. Built from the date alone,
                    // each start is midnight, the same as the first hourly start. Example:
                    // starting on day 16 of a 31-day month gives 16 daily rows, days 16 to 31, and
                    // the last one ends at midnight of day 1 of the next month.
                    while (tmpKezdoDatumIdo3.Month == kezdoDatumIdo.Month)
                    {
                        DBMeteorologiaSzarmaztatottAdatNapi entity = new DBMeteorologiaSzarmaztatottAdatNapi();
                        entity.EszkozId = eszkozId;
                        entity.KezdoDatumIdo = tmpKezdoDatumIdo3;
                        entity.VegDatumIdo = tmpKezdoDatumIdo3.AddDays(1);
                        entity.Allapot = 0;
                        tmpKezdoDatumIdo3 = tmpKezdoDatumIdo3.AddDays(1);
                        MeteorologiaSzarmaztatottAdatNapiRegisztracio(entity);
                    }
                    //hó
                    DateTime tmpKezdoDatumIdo4 = new DateTime(kezdoDatumIdo.Year, kezdoDatumIdo.Month, 1);
                    DBMeteorologiaSzarmaztatottAdatHavi entityHavi = new DBMeteorologiaSzarmaztatottAdatHavi();
                    entityHavi.EszkozId = eszkozId;
                    entityHavi.KezdoDatumIdo = tmpKezdoDatumIdo4;
                    entityHavi.VegDatumIdo = tmpKezdoDatumIdo4.AddMonths(1);
                    entityHavi.Allapot = 0;
                    MeteorologiaSzarmaztatottAdatHaviRegisztracio(entityHavi);
                }
                // Commits only if this method began the transaction. When it joined the caller's,
                // the caller decides whether these rows persist.
                if (!transactionOpened) _dataProvider.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back only a transaction this method owns. In the joined case the caller's
                // transaction is left as it is, and the caller handles it when the exception
                // arrives.
                if (!transactionOpened) _dataProvider.Rollback();
                // The value returned by _exceptionHandling is what gets thrown. Callers receive
                // whatever exception that helper builds from the original, the method name and the
                // lookup parameters.
                throw _exceptionHandling(ex, strMethodFullName, "", dbDataParameters);
            }
        }

        public void MeteorologiaSzarmaztatottAdatRegisztracio10PercHonapra(uint eszkozId, DateTime kezdoDatumIdo)
        {
            // Inserts every ten-minute slot of the month containing kezdoDatumIdo for one device,
            // starting from day 1 at 00:00. There is no monthly guard, and no hourly, daily or
            // monthly rows are created. Each insert skips slots that already exist, so calling it
            // again only adds the missing ones. Example: a 28-day month gives 28 × 144 = 4032 slot
            // checks.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatRegisztracio10PercHonapra";
            // Nothing is added to this list. The exception handler receives it empty, because the
            // per-slot parameters live inside MeteorologiaSzarmaztatottAdat10PercRegisztracio.
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                transactionOpened = _dataProvider.IsTransactionOpen;
                // If no transaction is open, one is opened here. The slot inserts then join it, so
                // the whole month's slots are committed or rolled back together.
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1} {2}", strMethodFullName, eszkozId, kezdoDatumIdo.ToString());

                // The start is forced to day 1 at midnight, so the day and time in the input are
                // ignored; only its year and month matter.
                DateTime tmpKezdoDatumIdo = new DateTime(kezdoDatumIdo.Year, kezdoDatumIdo.Month, 1, 0, 0, 0);
                // The loop stops when adding 10 minutes crosses into the next month. The last slot
                // inserted starts at 23:50 on the month's last day.
                while (tmpKezdoDatumIdo.Month == kezdoDatumIdo.Month)
                {
                    DBMeteorologiaSzarmaztatottAdat10Perc entity = new DBMeteorologiaSzarmaztatottAdat10Perc();
                    entity.EszkozId = eszkozId;
                    entity.KezdoDatumIdo = tmpKezdoDatumIdo;
                    entity.VegDatumIdo = tmpKezdoDatumIdo.AddMinutes(10);
                    entity.Allapot = 0;
                    tmpKezdoDatumIdo = tmpKezdoDatumIdo.AddMinutes(10);
                    // For an existing slot the call returns a response without a new id, and the
                    // response is ignored here either way.
                    MeteorologiaSzarmaztatottAdat10PercRegisztracio(entity);
                }
                if (!transactionOpened) _dataProvider.Commit();
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatRegisztracio10PercHonapra", "", dbDataParameters);
            }
        }

        /// <summary>
        /// Egy 10 perces rekord létrehozása, ha még nem létezik
        /// </summary>
        /// <param name="entity">A létrehozandó rekord</param>
        /// <returns>A létrehozott rekord azonosítója</returns>
        public EntityDBOperationResponse MeteorologiaSzarmaztatottAdat10PercRegisztracio(DBMeteorologiaSzarmaztatottAdat10Perc entity)
        {
            // Inserts one ten-minute row unless a row already exists for the same device and start
            // time. On insert it fills entity.Id and the response Id from the value returned by
            // the INSERT. When the row exists, neither is set: the response keeps the Id it was
            // created with and entity.Id is left unchanged.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdat10PercRegisztracio";
            // Kept apart from checkParameters, so it holds only the insert's parameters. Those are
            // what the exception handler sees if the insert fails; if the existence check fails,
            // the list is still empty.
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1}", strMethodFullName, entity.ToStringAll());

                // Ha van már rekord erre az időpontra, akkor nem csinálunk semmit
                List<IDbDataParameter> checkParameters = new List<IDbDataParameter>();
                checkParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.EszkozId));
                // The check matches the exact start time. A slot counts as a duplicate only when
                // device and start are equal, so a start that differs by even one second would not
                // match.
                checkParameters.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", entity.KezdoDatumIdo));
                string strSQLCommandText = "select first 1 t1.id from METEOROLOGIA_10_PERC t1 where t1.eszkoz_id = @par_eszkoz_id and t1.kezdo_datum_ido = @par_kezdo_datum_ido";
                DataTable dt = _dataProvider.ReadDataTable(strSQLCommandText, checkParameters);
                // An existing slot leaves both the row and the entity untouched. The method then
                // only commits its own transaction, if it has one, and returns the response with
                // no id assigned here.
                if (dt.Rows.Count > 0)
                {
                    _log.Info("Már létezik a rekord!");
                }
                else
                {
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", entity.EszkozId));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_ATLAG", entity.HomersekletAtlag));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MAXIMUM", entity.HomersekletMaximum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MINIMUM", entity.HomersekletMinimum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_CSAPADEK_SUM", entity.CsapadekSum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELIRANY_ATLAG", entity.SzeliranyAtlag));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM", entity.SzellokesMaximum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG", entity.SzelsebessegAtlag));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_PARATARTALOM_ATLAG", entity.ParatartalomAtlag));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_BESUGARZAS_ATLAG", entity.BesugarzasAtlag));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_ATLAG", entity.TalajhomersekletAtlag));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MAXIMUM", entity.TalajhomersekletMaximum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MINIMUM", entity.TalajhomersekletMinimum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_ATLAG", entity.Talajnedvesseg1Atlag));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MAXIMUM", entity.Talajnedvesseg1Maximum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MINIMUM", entity.Talajnedvesseg1Minimum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_ATLAG", entity.Talajnedvesseg2Atlag));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MAXIMUM", entity.Talajnedvesseg2Maximum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MINIMUM", entity.Talajnedvesseg2Minimum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_ATLAG", entity.Talajnedvesseg3Atlag));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MAXIMUM", entity.Talajnedvesseg3Maximum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MINIMUM", entity.Talajnedvesseg3Minimum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_LEVELNEDVESSEG_SUM", entity.LevelnedvessegSum));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_KEZDO_DATUM_IDO", entity.KezdoDatumIdo));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_VEG_DATUM_IDO", entity.VegDatumIdo));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT", entity.Allapot));
                    // ALLAPOT_DATUM_IDO and DATUM_IDO both take DateTimeServer.Instance.DTNow, but
                    // through two separate reads, so the two stored values come from two calls.
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT_DATUM_IDO", DateTimeServer.Instance.DTNow));
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_DATUM_IDO", DateTimeServer.Instance.DTNow));
                    // HIBAPC is written only by the ten-minute insert and update; the hourly,
                    // daily and monthly tables have no such column here.
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HIBAPC", entity.HibaPC));
                    // The return-value parameter must stay the last one added. After the command
                    // runs, the new id is read from dbDataParameters[Count - 1], paired with the
                    // "returning id" clause of the INSERT. A parameter added after it would make
                    // the id come from the wrong entry.
                    dbDataParameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
                    // The column list and the VALUES list correspond one to one, so a new column
                    // needs an entry in both and a matching Add call above. String.Format gets no
                    // arguments, and the text has no braces, so it passes through as is.
                    string strSQLCommand = String.Format("INSERT INTO METEOROLOGIA_10_PERC" + 
                                                            " (ESZKOZ_ID, HOMERSEKLET_ATLAG, HOMERSEKLET_MAXIMUM, HOMERSEKLET_MINIMUM, CSAPADEK_SUM, SZELIRANY_ATLAG, " +
                                                            " SZELLOKES_MAXIMUM, SZELSEBESSEG_ATLAG, PARATARTALOM_ATLAG, BESUGARZAS_ATLAG, TALAJHOMERSEKLET_ATLAG, TALAJHOMERSEKLET_MAXIMUM, " +
                                                            " TALAJHOMERSEKLET_MINIMUM, TALAJNEDVESSEG_1_ATLAG, TALAJNEDVESSEG_1_MAXIMUM, TALAJNEDVESSEG_1_MINIMUM, TALAJNEDVESSEG_2_ATLAG, " +
                                                            " TALAJNEDVESSEG_2_MAXIMUM, TALAJNEDVESSEG_2_MINIMUM, TALAJNEDVESSEG_3_ATLAG, TALAJNEDVESSEG_3_MAXIMUM, TALAJNEDVESSEG_3_MINIMUM, " +
                                                            " LEVELNEDVESSEG_SUM, KEZDO_DATUM_IDO, VEG_DATUM_IDO,  ALLAPOT, ALLAPOT_DATUM_IDO, DATUM_IDO, HIBAPC) " +
                                                            " VALUES (@PAR_ESZKOZ_ID, @PAR_HOMERSEKLET_ATLAG, @PAR_HOMERSEKLET_MAXIMUM, @PAR_HOMERSEKLET_MINIMUM, @PAR_CSAPADEK_SUM, @PAR_SZELIRANY_ATLAG, " +
                                                            " @PAR_SZELLOKES_MAXIMUM, @PAR_SZELSEBESSEG_ATLAG, @PAR_PARATARTALOM_ATLAG, @PAR_BESUGARZAS_ATLAG, @PAR_TALAJHOMERSEKLET_ATLAG, @PAR_TALAJHOMERSEKLET_MAXIMUM, " +
                                                            " @PAR_TALAJHOMERSEKLET_MINIMUM, @PAR_TALAJNEDVESSEG_1_ATLAG, @PAR_TALAJNEDVESSEG_1_MAXIMUM, @PAR_TALAJNEDVESSEG_1_MINIMUM, @PAR_TALAJNEDVESSEG_2_ATLAG, " +
                                                            " @PAR_TALAJNEDVESSEG_2_MAXIMUM, @PAR_TALAJNEDVESSEG_2_MINIMUM, @PAR_TALAJNEDVESSEG_3_ATLAG, @PAR_TALAJNEDVESSEG_3_MAXIMUM, @PAR_TALAJNEDVESSEG_3_MINIMUM, " +
                                                            " @PAR_LEVELNEDVESSEG_SUM, @PAR_KEZDO_DATUM_IDO, @PAR_VEG_DATUM_IDO, @PAR_ALLAPOT, @PAR_ALLAPOT_DATUM_IDO, @PAR_DATUM_IDO, @PAR_HIBAPC) returning id");
                    _dataProvider.ExecuteCommand(strSQLCommand, dbDataParameters);
                    // The returned value is turned into text and parsed as int. If the provider
                    // leaves Value null, ToString throws and the method goes to the catch, where
                    // its own transaction is rolled back.
                    entity.Id = int.Parse(dbDataParameters[dbDataParameters.Count - 1].Value.ToString());
                    response.Id = entity.Id;
                }
                if (!transactionOpened) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                // _exceptionHandling receives the insert parameters, so the error context shows
                // the values that were being written.
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdat10PercRegisztracio", "", dbDataParameters);
            }
        }
        /// <summary>
        /// Egy órai meteorológiai rekord létrehozása
        /// </summary>
        /// <param name="entity">A létrehozandó rekord</param>
        /// <returns>A létrehozott rekord azonosítója</returns>
        public EntityDBOperationResponse MeteorologiaSzarmaztatottAdatOraiRegisztracio(DBMeteorologiaSzarmaztatottAdatOrai entity)
        {
            // Inserts one hourly row with no existence check. Nothing in this method stops a
            // second row for the same device and hour. Besides the columns shared with the other
            // tables, the hourly row carries SZELLOKES_MAXIMUM_10 to _60 and SZELSEBESSEG_ATLAG_10
            // to _60, and it has no HIBAPC.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatOraiRegisztracio";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                // The response is created before the transaction starts and gets its Id only after
                // a successful insert. If anything throws, the response is discarded along with
                // the rolled-back work.
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1}", strMethodFullName, entity.ToStringAll());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", entity.EszkozId));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_ATLAG", entity.HomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MAXIMUM", entity.HomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MINIMUM", entity.HomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_CSAPADEK_SUM", entity.CsapadekSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELIRANY_ATLAG", entity.SzeliranyAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM", entity.SzellokesMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_10", entity.SzellokesMaximum10));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_20", entity.SzellokesMaximum20));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_30", entity.SzellokesMaximum30));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_40", entity.SzellokesMaximum40));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_50", entity.SzellokesMaximum50));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_60", entity.SzellokesMaximum60));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG", entity.SzelsebessegAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_10", entity.SzelsebessegAtlag10));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_20", entity.SzelsebessegAtlag20));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_30", entity.SzelsebessegAtlag30));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_40", entity.SzelsebessegAtlag40));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_50", entity.SzelsebessegAtlag50));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_60", entity.SzelsebessegAtlag60));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_PARATARTALOM_ATLAG", entity.ParatartalomAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_BESUGARZAS_ATLAG", entity.BesugarzasAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_ATLAG", entity.TalajhomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MAXIMUM", entity.TalajhomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MINIMUM", entity.TalajhomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_ATLAG", entity.Talajnedvesseg1Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MAXIMUM", entity.Talajnedvesseg1Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MINIMUM", entity.Talajnedvesseg1Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_ATLAG", entity.Talajnedvesseg2Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MAXIMUM", entity.Talajnedvesseg2Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MINIMUM", entity.Talajnedvesseg2Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_ATLAG", entity.Talajnedvesseg3Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MAXIMUM", entity.Talajnedvesseg3Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MINIMUM", entity.Talajnedvesseg3Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_LEVELNEDVESSEG_SUM", entity.LevelnedvessegSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_KEZDO_DATUM_IDO", entity.KezdoDatumIdo));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_VEG_DATUM_IDO", entity.VegDatumIdo));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT", entity.Allapot));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT_DATUM_IDO", DateTimeServer.Instance.DTNow));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_DATUM_IDO", DateTimeServer.Instance.DTNow));
                // As in the ten-minute insert, the ReturnValue parameter goes last, because the
                // new id is read from the end of the list after ExecuteCommand.
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
                string strSQLCommand = String.Format("INSERT INTO METEOROLOGIA_ORAI" +
                                                        " (ESZKOZ_ID, HOMERSEKLET_ATLAG, HOMERSEKLET_MAXIMUM, HOMERSEKLET_MINIMUM, CSAPADEK_SUM, SZELIRANY_ATLAG, " +
                                                        " SZELLOKES_MAXIMUM, SZELLOKES_MAXIMUM_10, SZELLOKES_MAXIMUM_20, SZELLOKES_MAXIMUM_30, SZELLOKES_MAXIMUM_40, SZELLOKES_MAXIMUM_50, SZELLOKES_MAXIMUM_60, " +
                                                        " SZELSEBESSEG_ATLAG, SZELSEBESSEG_ATLAG_10, SZELSEBESSEG_ATLAG_20, SZELSEBESSEG_ATLAG_30, SZELSEBESSEG_ATLAG_40, SZELSEBESSEG_ATLAG_50, SZELSEBESSEG_ATLAG_60, PARATARTALOM_ATLAG, " +
                                                        " BESUGARZAS_ATLAG, TALAJHOMERSEKLET_ATLAG, TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " TALAJHOMERSEKLET_MINIMUM, TALAJNEDVESSEG_1_ATLAG, TALAJNEDVESSEG_1_MAXIMUM, TALAJNEDVESSEG_1_MINIMUM, TALAJNEDVESSEG_2_ATLAG, " +
                                                        " TALAJNEDVESSEG_2_MAXIMUM, TALAJNEDVESSEG_2_MINIMUM, TALAJNEDVESSEG_3_ATLAG, TALAJNEDVESSEG_3_MAXIMUM, TALAJNEDVESSEG_3_MINIMUM, LEVELNEDVESSEG_SUM, KEZDO_DATUM_IDO, VEG_DATUM_IDO, " +
                                                        " ALLAPOT, ALLAPOT_DATUM_IDO, DATUM_IDO) " +
                                                        " VALUES (@PAR_ESZKOZ_ID, @PAR_HOMERSEKLET_ATLAG, @PAR_HOMERSEKLET_MAXIMUM, @PAR_HOMERSEKLET_MINIMUM, @PAR_CSAPADEK_SUM, @PAR_SZELIRANY_ATLAG, " +
                                                        " @PAR_SZELLOKES_MAXIMUM, @PAR_SZELLOKES_MAXIMUM_10, @PAR_SZELLOKES_MAXIMUM_20, @PAR_SZELLOKES_MAXIMUM_30, @PAR_SZELLOKES_MAXIMUM_40, @PAR_SZELLOKES_MAXIMUM_50, " +
                                                        " @PAR_SZELLOKES_MAXIMUM_60, @PAR_SZELSEBESSEG_ATLAG, @PAR_SZELSEBESSEG_ATLAG_10, @PAR_SZELSEBESSEG_ATLAG_20, @PAR_SZELSEBESSEG_ATLAG_30, @PAR_SZELSEBESSEG_ATLAG_40, " +
                                                        " @PAR_SZELSEBESSEG_ATLAG_50, @PAR_SZELSEBESSEG_ATLAG_60, @PAR_PARATARTALOM_ATLAG, @PAR_BESUGARZAS_ATLAG, @PAR_TALAJHOMERSEKLET_ATLAG, @PAR_TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " @PAR_TALAJHOMERSEKLET_MINIMUM, @PAR_TALAJNEDVESSEG_1_ATLAG, @PAR_TALAJNEDVESSEG_1_MAXIMUM, @PAR_TALAJNEDVESSEG_1_MINIMUM, @PAR_TALAJNEDVESSEG_2_ATLAG, " +
                                                        " @PAR_TALAJNEDVESSEG_2_MAXIMUM, @PAR_TALAJNEDVESSEG_2_MINIMUM, @PAR_TALAJNEDVESSEG_3_ATLAG, @PAR_TALAJNEDVESSEG_3_MAXIMUM, @PAR_TALAJNEDVESSEG_3_MINIMUM, @PAR_LEVELNEDVESSEG_SUM, " +
                                                        " @PAR_KEZDO_DATUM_IDO, @PAR_VEG_DATUM_IDO, @PAR_ALLAPOT, @PAR_ALLAPOT_DATUM_IDO, @PAR_DATUM_IDO) returning id");
                _dataProvider.ExecuteCommand(strSQLCommand, dbDataParameters);
                // entity.Id is overwritten with the new id. The same object can then be passed to
                // MeteorologiaSzarmaztatottAdatOraiGeneralva, which updates by that id.
                entity.Id = int.Parse(dbDataParameters[dbDataParameters.Count - 1].Value.ToString());
                response.Id = entity.Id;
                // Commits only when the transaction was opened here. Called from
                // MeteorologiaSzarmaztatottAdatRegisztracio, it runs inside the month's
                // transaction and leaves that transaction open.
                if (!transactionOpened) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatOraiRegisztracio", "", dbDataParameters);
            }
        }
        /// <summary>
        /// Egy napi meteorológiai rekord létrehozása
        /// </summary>
        /// <param name="entity">A létrehozandó rekord</param>
        /// <returns>A létrehozott rekord azonosítója</returns>
        public EntityDBOperationResponse MeteorologiaSzarmaztatottAdatNapiRegisztracio(DBMeteorologiaSzarmaztatottAdatNapi entity)
        {
            // Inserts one daily row with no existence check. The columns are the same as in the
            // ten-minute table minus HIBAPC. The new id is written back into entity.Id and into
            // the response.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatNapiRegisztracio";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1}", strMethodFullName, entity.ToStringAll());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", entity.EszkozId));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_ATLAG", entity.HomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MAXIMUM", entity.HomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MINIMUM", entity.HomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_CSAPADEK_SUM", entity.CsapadekSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELIRANY_ATLAG", entity.SzeliranyAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM", entity.SzellokesMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG", entity.SzelsebessegAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_PARATARTALOM_ATLAG", entity.ParatartalomAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_BESUGARZAS_ATLAG", entity.BesugarzasAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_ATLAG", entity.TalajhomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MAXIMUM", entity.TalajhomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MINIMUM", entity.TalajhomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_ATLAG", entity.Talajnedvesseg1Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MAXIMUM", entity.Talajnedvesseg1Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MINIMUM", entity.Talajnedvesseg1Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_ATLAG", entity.Talajnedvesseg2Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MAXIMUM", entity.Talajnedvesseg2Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MINIMUM", entity.Talajnedvesseg2Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_ATLAG", entity.Talajnedvesseg3Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MAXIMUM", entity.Talajnedvesseg3Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MINIMUM", entity.Talajnedvesseg3Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_LEVELNEDVESSEG_SUM", entity.LevelnedvessegSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_KEZDO_DATUM_IDO", entity.KezdoDatumIdo));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_VEG_DATUM_IDO", entity.VegDatumIdo));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT", entity.Allapot));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT_DATUM_IDO", DateTimeServer.Instance.DTNow));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_DATUM_IDO", DateTimeServer.Instance.DTNow));
                // The ReturnValue parameter is kept last, since the id is read from index Count -
                // 1 after the command.
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
                string strSQLCommand = String.Format("INSERT INTO METEOROLOGIA_NAPI" +
                                                        " (ESZKOZ_ID, HOMERSEKLET_ATLAG, HOMERSEKLET_MAXIMUM, HOMERSEKLET_MINIMUM, CSAPADEK_SUM, SZELIRANY_ATLAG, " +
                                                        " SZELLOKES_MAXIMUM, SZELSEBESSEG_ATLAG, PARATARTALOM_ATLAG, BESUGARZAS_ATLAG, TALAJHOMERSEKLET_ATLAG, TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " TALAJHOMERSEKLET_MINIMUM, TALAJNEDVESSEG_1_ATLAG, TALAJNEDVESSEG_1_MAXIMUM, TALAJNEDVESSEG_1_MINIMUM, TALAJNEDVESSEG_2_ATLAG, " +
                                                        " TALAJNEDVESSEG_2_MAXIMUM, TALAJNEDVESSEG_2_MINIMUM, TALAJNEDVESSEG_3_ATLAG, TALAJNEDVESSEG_3_MAXIMUM, TALAJNEDVESSEG_3_MINIMUM, LEVELNEDVESSEG_SUM, " +
                                                        " KEZDO_DATUM_IDO, VEG_DATUM_IDO,  ALLAPOT, ALLAPOT_DATUM_IDO, DATUM_IDO) " +
                                                        " VALUES (@PAR_ESZKOZ_ID, @PAR_HOMERSEKLET_ATLAG, @PAR_HOMERSEKLET_MAXIMUM, @PAR_HOMERSEKLET_MINIMUM, @PAR_CSAPADEK_SUM, @PAR_SZELIRANY_ATLAG, " +
                                                        " @PAR_SZELLOKES_MAXIMUM, @PAR_SZELSEBESSEG_ATLAG, @PAR_PARATARTALOM_ATLAG, @PAR_BESUGARZAS_ATLAG, @PAR_TALAJHOMERSEKLET_ATLAG, @PAR_TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " @PAR_TALAJHOMERSEKLET_MINIMUM, @PAR_TALAJNEDVESSEG_1_ATLAG, @PAR_TALAJNEDVESSEG_1_MAXIMUM, @PAR_TALAJNEDVESSEG_1_MINIMUM, @PAR_TALAJNEDVESSEG_2_ATLAG, " +
                                                        " @PAR_TALAJNEDVESSEG_2_MAXIMUM, @PAR_TALAJNEDVESSEG_2_MINIMUM, @PAR_TALAJNEDVESSEG_3_ATLAG, @PAR_TALAJNEDVESSEG_3_MAXIMUM, @PAR_TALAJNEDVESSEG_3_MINIMUM, @PAR_LEVELNEDVESSEG_SUM, " +
                                                        " @PAR_KEZDO_DATUM_IDO, @PAR_VEG_DATUM_IDO, @PAR_ALLAPOT, @PAR_ALLAPOT_DATUM_IDO, @PAR_DATUM_IDO) returning id");
                _dataProvider.ExecuteCommand(strSQLCommand, dbDataParameters);
                // Parses the id returned by the INSERT and stores it on the entity, so later
                // updates by id can use the same object.
                entity.Id = int.Parse(dbDataParameters[dbDataParameters.Count - 1].Value.ToString());
                response.Id = entity.Id;
                if (!transactionOpened) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatNapiRegisztracio", "", dbDataParameters);
            }
        }
        /// <summary>
        /// Egy havi meteorológiai rekord létrehozása
        /// </summary>
        /// <param name="entity">A létrehozandó rekord</param>
        /// <returns>A létrehozott rekord azonosítója</returns>
        public EntityDBOperationResponse MeteorologiaSzarmaztatottAdatHaviRegisztracio(DBMeteorologiaSzarmaztatottAdatHavi entity)
        {
            // Inserts one monthly row with no existence check of its own.
            // MeteorologiaSzarmaztatottAdatRegisztracio does the check on device and
            // first-of-month start before calling this. A direct caller that skips that check can
            // add a second monthly row for the same month.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatHaviRegisztracio";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1}", strMethodFullName, entity.ToStringAll());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", entity.EszkozId));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_ATLAG", entity.HomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MAXIMUM", entity.HomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MINIMUM", entity.HomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_CSAPADEK_SUM", entity.CsapadekSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELIRANY_ATLAG", entity.SzeliranyAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM", entity.SzellokesMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG", entity.SzelsebessegAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_PARATARTALOM_ATLAG", entity.ParatartalomAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_BESUGARZAS_ATLAG", entity.BesugarzasAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_ATLAG", entity.TalajhomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MAXIMUM", entity.TalajhomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MINIMUM", entity.TalajhomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_ATLAG", entity.Talajnedvesseg1Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MAXIMUM", entity.Talajnedvesseg1Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MINIMUM", entity.Talajnedvesseg1Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_ATLAG", entity.Talajnedvesseg2Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MAXIMUM", entity.Talajnedvesseg2Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MINIMUM", entity.Talajnedvesseg2Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_ATLAG", entity.Talajnedvesseg3Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MAXIMUM", entity.Talajnedvesseg3Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MINIMUM", entity.Talajnedvesseg3Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_LEVELNEDVESSEG_SUM", entity.LevelnedvessegSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_KEZDO_DATUM_IDO", entity.KezdoDatumIdo));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_VEG_DATUM_IDO", entity.VegDatumIdo));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT", entity.Allapot));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT_DATUM_IDO", DateTimeServer.Instance.DTNow));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_DATUM_IDO", DateTimeServer.Instance.DTNow));
                // The ReturnValue parameter is the last entry because the id is read from the end
                // of the list once the INSERT has run.
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
                string strSQLCommand = String.Format("INSERT INTO METEOROLOGIA_HAVI" +
                                                        " (ESZKOZ_ID, HOMERSEKLET_ATLAG, HOMERSEKLET_MAXIMUM, HOMERSEKLET_MINIMUM, CSAPADEK_SUM, SZELIRANY_ATLAG, " +
                                                        " SZELLOKES_MAXIMUM, SZELSEBESSEG_ATLAG, PARATARTALOM_ATLAG, BESUGARZAS_ATLAG, TALAJHOMERSEKLET_ATLAG, TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " TALAJHOMERSEKLET_MINIMUM, TALAJNEDVESSEG_1_ATLAG, TALAJNEDVESSEG_1_MAXIMUM, TALAJNEDVESSEG_1_MINIMUM, TALAJNEDVESSEG_2_ATLAG, " +
                                                        " TALAJNEDVESSEG_2_MAXIMUM, TALAJNEDVESSEG_2_MINIMUM, TALAJNEDVESSEG_3_ATLAG, TALAJNEDVESSEG_3_MAXIMUM, TALAJNEDVESSEG_3_MINIMUM, LEVELNEDVESSEG_SUM, " +
                                                        " KEZDO_DATUM_IDO, VEG_DATUM_IDO, " +
                                                        " ALLAPOT, ALLAPOT_DATUM_IDO, DATUM_IDO) " +
                                                        " VALUES (@PAR_ESZKOZ_ID, @PAR_HOMERSEKLET_ATLAG, @PAR_HOMERSEKLET_MAXIMUM, @PAR_HOMERSEKLET_MINIMUM, @PAR_CSAPADEK_SUM, @PAR_SZELIRANY_ATLAG, " +
                                                        " @PAR_SZELLOKES_MAXIMUM, @PAR_SZELSEBESSEG_ATLAG, @PAR_PARATARTALOM_ATLAG, @PAR_BESUGARZAS_ATLAG, @PAR_TALAJHOMERSEKLET_ATLAG, @PAR_TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " @PAR_TALAJHOMERSEKLET_MINIMUM, @PAR_TALAJNEDVESSEG_1_ATLAG, @PAR_TALAJNEDVESSEG_1_MAXIMUM, @PAR_TALAJNEDVESSEG_1_MINIMUM, @PAR_TALAJNEDVESSEG_2_ATLAG, " +
                                                        " @PAR_TALAJNEDVESSEG_2_MAXIMUM, @PAR_TALAJNEDVESSEG_2_MINIMUM, @PAR_TALAJNEDVESSEG_3_ATLAG, @PAR_TALAJNEDVESSEG_3_MAXIMUM, @PAR_TALAJNEDVESSEG_3_MINIMUM, @PAR_LEVELNEDVESSEG_SUM, " +
                                                        " @PAR_KEZDO_DATUM_IDO, @PAR_VEG_DATUM_IDO, " +
                                                        " @PAR_ALLAPOT, @PAR_ALLAPOT_DATUM_IDO, @PAR_DATUM_IDO) returning id");
                _dataProvider.ExecuteCommand(strSQLCommand, dbDataParameters);
                // A null or non-integer returned value makes this parse throw, sending the method
                // into its catch.
                entity.Id = int.Parse(dbDataParameters[dbDataParameters.Count - 1].Value.ToString());
                response.Id = entity.Id;
                if (!transactionOpened) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatHaviRegisztracio", "", dbDataParameters);
            }
        }
        /// <summary>
        /// Az órai meteorológiai rekord frissítése a generált adatokkal
        /// </summary>
        /// <param name="entity">A frissítendő rekord</param>
        /// <returns>A frissített rekord azonosítója</returns>
        public EntityDBOperationResponse MeteorologiaSzarmaztatottAdatOraiGeneralva(DBMeteorologiaSzarmaztatottAdatOrai entity)
        {
            // Writes computed values into an existing hourly row identified by entity.Id: every
            // measurement column, the status and the status timestamp. Device, start, end and
            // DATUM_IDO are not in the SET list, so they keep their registration values. The
            // response Id is copied from the entity before any database work, so it is returned
            // even if no row has that id.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatOraiGeneralva";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1}", strMethodFullName, entity.ToStringAll());
                // @PAR_ID appears only in the WHERE clause. No parameter is read back after an
                // update, so the order of the Add calls carries no meaning here, unlike the
                // inserts.
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ID", entity.Id));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_ATLAG", entity.HomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MAXIMUM", entity.HomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MINIMUM", entity.HomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_CSAPADEK_SUM", entity.CsapadekSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELIRANY_ATLAG", entity.SzeliranyAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM", entity.SzellokesMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_10", entity.SzellokesMaximum10));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_20", entity.SzellokesMaximum20));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_30", entity.SzellokesMaximum30));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_40", entity.SzellokesMaximum40));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_50", entity.SzellokesMaximum50));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM_60", entity.SzellokesMaximum60));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG", entity.SzelsebessegAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_10", entity.SzelsebessegAtlag10));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_20", entity.SzelsebessegAtlag20));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_30", entity.SzelsebessegAtlag30));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_40", entity.SzelsebessegAtlag40));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_50", entity.SzelsebessegAtlag50));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG_60", entity.SzelsebessegAtlag60));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_PARATARTALOM_ATLAG", entity.ParatartalomAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_BESUGARZAS_ATLAG", entity.BesugarzasAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_ATLAG", entity.TalajhomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MAXIMUM", entity.TalajhomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MINIMUM", entity.TalajhomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_ATLAG", entity.Talajnedvesseg1Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MAXIMUM", entity.Talajnedvesseg1Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MINIMUM", entity.Talajnedvesseg1Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_ATLAG", entity.Talajnedvesseg2Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MAXIMUM", entity.Talajnedvesseg2Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MINIMUM", entity.Talajnedvesseg2Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_ATLAG", entity.Talajnedvesseg3Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MAXIMUM", entity.Talajnedvesseg3Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MINIMUM", entity.Talajnedvesseg3Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_LEVELNEDVESSEG_SUM", entity.LevelnedvessegSum));
                // The status comes from the entity as given. This method does not choose it, so
                // the caller decides which status value is stored, and the pending lookups stop
                // returning the row once it is no longer 0.
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT", entity.Allapot));
                // ALLAPOT_DATUM_IDO is refreshed on every update and records when the status was
                // last written.
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT_DATUM_IDO", DateTimeServer.Instance.DTNow));
                string strSQLCommand = string.Format("UPDATE METEOROLOGIA_ORAI t1 SET " +
                                                        "t1.HOMERSEKLET_ATLAG = @PAR_HOMERSEKLET_ATLAG, t1.HOMERSEKLET_MAXIMUM = @PAR_HOMERSEKLET_MAXIMUM, " +
                                                        " t1.HOMERSEKLET_MINIMUM = @PAR_HOMERSEKLET_MINIMUM, t1.CSAPADEK_SUM = @PAR_CSAPADEK_SUM, t1.SZELIRANY_ATLAG = @PAR_SZELIRANY_ATLAG, " +
                                                        " t1.SZELLOKES_MAXIMUM = @PAR_SZELLOKES_MAXIMUM, " +
                                                        " t1.SZELLOKES_MAXIMUM_10 = @PAR_SZELLOKES_MAXIMUM_10, t1.SZELLOKES_MAXIMUM_20 = @PAR_SZELLOKES_MAXIMUM_20, t1.SZELLOKES_MAXIMUM_30 = @PAR_SZELLOKES_MAXIMUM_30, " +
                                                        " t1.SZELLOKES_MAXIMUM_40 = @PAR_SZELLOKES_MAXIMUM_40, t1.SZELLOKES_MAXIMUM_50 = @PAR_SZELLOKES_MAXIMUM_50, t1.SZELLOKES_MAXIMUM_60 = @PAR_SZELLOKES_MAXIMUM_60, " +
                                                        " t1.SZELSEBESSEG_ATLAG = @PAR_SZELSEBESSEG_ATLAG, t1.SZELSEBESSEG_ATLAG_10 = @PAR_SZELSEBESSEG_ATLAG_10, t1.SZELSEBESSEG_ATLAG_20 = @PAR_SZELSEBESSEG_ATLAG_20, " +
                                                        " t1.SZELSEBESSEG_ATLAG_30 = @PAR_SZELSEBESSEG_ATLAG_30, t1.SZELSEBESSEG_ATLAG_40 = @PAR_SZELSEBESSEG_ATLAG_40, t1.SZELSEBESSEG_ATLAG_50 = @PAR_SZELSEBESSEG_ATLAG_50, " +
                                                        " t1.SZELSEBESSEG_ATLAG_60 = @PAR_SZELSEBESSEG_ATLAG_60, t1.PARATARTALOM_ATLAG = @PAR_PARATARTALOM_ATLAG, t1.BESUGARZAS_ATLAG = @PAR_BESUGARZAS_ATLAG, " +
                                                        " t1.TALAJHOMERSEKLET_ATLAG = @PAR_TALAJHOMERSEKLET_ATLAG, t1.TALAJHOMERSEKLET_MAXIMUM = @PAR_TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " t1.TALAJHOMERSEKLET_MINIMUM = @PAR_TALAJHOMERSEKLET_MINIMUM, t1.TALAJNEDVESSEG_1_ATLAG = @PAR_TALAJNEDVESSEG_1_ATLAG, " +
                                                        " t1.TALAJNEDVESSEG_1_MAXIMUM = @PAR_TALAJNEDVESSEG_1_MAXIMUM, t1.TALAJNEDVESSEG_1_MINIMUM = @PAR_TALAJNEDVESSEG_1_MINIMUM, " +
                                                        " t1.TALAJNEDVESSEG_2_ATLAG = @PAR_TALAJNEDVESSEG_2_ATLAG, t1.TALAJNEDVESSEG_2_MAXIMUM = @PAR_TALAJNEDVESSEG_2_MAXIMUM, " +
                                                        " t1.TALAJNEDVESSEG_2_MINIMUM = @PAR_TALAJNEDVESSEG_2_MINIMUM, t1.TALAJNEDVESSEG_3_ATLAG = @PAR_TALAJNEDVESSEG_3_ATLAG, " +
                                                        " t1.TALAJNEDVESSEG_3_MAXIMUM = @PAR_TALAJNEDVESSEG_3_MAXIMUM, t1.TALAJNEDVESSEG_3_MINIMUM = @PAR_TALAJNEDVESSEG_3_MINIMUM, " +
                                                        " t1.LEVELNEDVESSEG_SUM = @PAR_LEVELNEDVESSEG_SUM" +
                                                        " ,t1.ALLAPOT = @PAR_ALLAPOT, t1.ALLAPOT_DATUM_IDO = @PAR_ALLAPOT_DATUM_IDO " +
                                                        " WHERE t1.id = @PAR_ID");
                // The number of affected rows is not checked. An id that matches no row ends
                // without error and without any change.
                _dataProvider.ExecuteCommand(strSQLCommand, dbDataParameters);
                if (!transactionOpened) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatOraiGeneralva", "", dbDataParameters);
            }
        }
        public EntityDBOperationResponse MeteorologiaSzarmaztatottAdatNapiGeneralva(DBMeteorologiaSzarmaztatottAdatNapi entity)
        {
            // Updates a daily row by id in the same way as the hourly update. The daily table has
            // only the single wind-gust and wind-speed columns, so the SET list is shorter.
            // Device, start, end and DATUM_IDO stay as registered.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatNapiGeneralva";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1}", strMethodFullName, entity.ToStringAll());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ID", entity.Id));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_ATLAG", entity.HomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MAXIMUM", entity.HomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MINIMUM", entity.HomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_CSAPADEK_SUM", entity.CsapadekSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELIRANY_ATLAG", entity.SzeliranyAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM", entity.SzellokesMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG", entity.SzelsebessegAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_PARATARTALOM_ATLAG", entity.ParatartalomAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_BESUGARZAS_ATLAG", entity.BesugarzasAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_ATLAG", entity.TalajhomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MAXIMUM", entity.TalajhomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MINIMUM", entity.TalajhomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_ATLAG", entity.Talajnedvesseg1Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MAXIMUM", entity.Talajnedvesseg1Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MINIMUM", entity.Talajnedvesseg1Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_ATLAG", entity.Talajnedvesseg2Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MAXIMUM", entity.Talajnedvesseg2Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MINIMUM", entity.Talajnedvesseg2Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_ATLAG", entity.Talajnedvesseg3Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MAXIMUM", entity.Talajnedvesseg3Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MINIMUM", entity.Talajnedvesseg3Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_LEVELNEDVESSEG_SUM", entity.LevelnedvessegSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT", entity.Allapot));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT_DATUM_IDO", DateTimeServer.Instance.DTNow));
                string strSQLCommand = string.Format("UPDATE METEOROLOGIA_NAPI t1 SET " +
                                                        "t1.HOMERSEKLET_ATLAG = @PAR_HOMERSEKLET_ATLAG, t1.HOMERSEKLET_MAXIMUM = @PAR_HOMERSEKLET_MAXIMUM, " +
                                                        " t1.HOMERSEKLET_MINIMUM = @PAR_HOMERSEKLET_MINIMUM, t1.CSAPADEK_SUM = @PAR_CSAPADEK_SUM, t1.SZELIRANY_ATLAG = @PAR_SZELIRANY_ATLAG, " +
                                                        " t1.SZELLOKES_MAXIMUM = @PAR_SZELLOKES_MAXIMUM," +
                                                        " t1.SZELSEBESSEG_ATLAG = @PAR_SZELSEBESSEG_ATLAG, t1.PARATARTALOM_ATLAG = @PAR_PARATARTALOM_ATLAG, t1.BESUGARZAS_ATLAG = @PAR_BESUGARZAS_ATLAG, " +
                                                        " t1.TALAJHOMERSEKLET_ATLAG = @PAR_TALAJHOMERSEKLET_ATLAG, t1.TALAJHOMERSEKLET_MAXIMUM = @PAR_TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " t1.TALAJHOMERSEKLET_MINIMUM = @PAR_TALAJHOMERSEKLET_MINIMUM, t1.TALAJNEDVESSEG_1_ATLAG = @PAR_TALAJNEDVESSEG_1_ATLAG, " +
                                                        " t1.TALAJNEDVESSEG_1_MAXIMUM = @PAR_TALAJNEDVESSEG_1_MAXIMUM, t1.TALAJNEDVESSEG_1_MINIMUM = @PAR_TALAJNEDVESSEG_1_MINIMUM, " +
                                                        " t1.TALAJNEDVESSEG_2_ATLAG = @PAR_TALAJNEDVESSEG_2_ATLAG, t1.TALAJNEDVESSEG_2_MAXIMUM = @PAR_TALAJNEDVESSEG_2_MAXIMUM, " +
                                                        " t1.TALAJNEDVESSEG_2_MINIMUM = @PAR_TALAJNEDVESSEG_2_MINIMUM, t1.TALAJNEDVESSEG_3_ATLAG = @PAR_TALAJNEDVESSEG_3_ATLAG, " +
                                                        " t1.TALAJNEDVESSEG_3_MAXIMUM = @PAR_TALAJNEDVESSEG_3_MAXIMUM, t1.TALAJNEDVESSEG_3_MINIMUM = @PAR_TALAJNEDVESSEG_3_MINIMUM, " +
                                                        " t1.LEVELNEDVESSEG_SUM = @PAR_LEVELNEDVESSEG_SUM" +
                                                        " ,t1.ALLAPOT = @PAR_ALLAPOT, t1.ALLAPOT_DATUM_IDO = @PAR_ALLAPOT_DATUM_IDO " +
                                                        " WHERE t1.id = @PAR_ID");
                // As with the hourly update, the affected-row count is ignored, so a missing id is
                // silent.
                _dataProvider.ExecuteCommand(strSQLCommand, dbDataParameters);
                if (!transactionOpened) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatNapiGeneralva", "", dbDataParameters);
            }
        }
        /// <summary>
        /// A havi meteorológiai rekord frissítése a generált adatokkal
        /// </summary>
        /// <param name="entity">A frissítendő rekord</param>
        /// <returns>A frissített rekord azonosítója</returns>
        public EntityDBOperationResponse MeteorologiaSzarmaztatottAdatHaviGeneralva(DBMeteorologiaSzarmaztatottAdatHavi entity)
        {
            // Updates a monthly row by id with the computed measurements, status and a new status
            // timestamp. The column set matches the daily update. The response carries the
            // entity's Id whether or not a row was changed.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatHaviGeneralva";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1}", strMethodFullName, entity.ToStringAll());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ID", entity.Id));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_ATLAG", entity.HomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MAXIMUM", entity.HomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MINIMUM", entity.HomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_CSAPADEK_SUM", entity.CsapadekSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELIRANY_ATLAG", entity.SzeliranyAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM", entity.SzellokesMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG", entity.SzelsebessegAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_PARATARTALOM_ATLAG", entity.ParatartalomAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_BESUGARZAS_ATLAG", entity.BesugarzasAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_ATLAG", entity.TalajhomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MAXIMUM", entity.TalajhomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MINIMUM", entity.TalajhomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_ATLAG", entity.Talajnedvesseg1Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MAXIMUM", entity.Talajnedvesseg1Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MINIMUM", entity.Talajnedvesseg1Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_ATLAG", entity.Talajnedvesseg2Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MAXIMUM", entity.Talajnedvesseg2Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MINIMUM", entity.Talajnedvesseg2Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_ATLAG", entity.Talajnedvesseg3Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MAXIMUM", entity.Talajnedvesseg3Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MINIMUM", entity.Talajnedvesseg3Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_LEVELNEDVESSEG_SUM", entity.LevelnedvessegSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT", entity.Allapot));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT_DATUM_IDO", DateTimeServer.Instance.DTNow));
                string strSQLCommand = string.Format("UPDATE METEOROLOGIA_HAVI t1 SET " +
                                                        "t1.HOMERSEKLET_ATLAG = @PAR_HOMERSEKLET_ATLAG, t1.HOMERSEKLET_MAXIMUM = @PAR_HOMERSEKLET_MAXIMUM, " +
                                                        " t1.HOMERSEKLET_MINIMUM = @PAR_HOMERSEKLET_MINIMUM, t1.CSAPADEK_SUM = @PAR_CSAPADEK_SUM, t1.SZELIRANY_ATLAG = @PAR_SZELIRANY_ATLAG, " +
                                                        " t1.SZELLOKES_MAXIMUM = @PAR_SZELLOKES_MAXIMUM," +
                                                        " t1.SZELSEBESSEG_ATLAG = @PAR_SZELSEBESSEG_ATLAG, t1.PARATARTALOM_ATLAG = @PAR_PARATARTALOM_ATLAG, t1.BESUGARZAS_ATLAG = @PAR_BESUGARZAS_ATLAG, " +
                                                        " t1.TALAJHOMERSEKLET_ATLAG = @PAR_TALAJHOMERSEKLET_ATLAG, t1.TALAJHOMERSEKLET_MAXIMUM = @PAR_TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " t1.TALAJHOMERSEKLET_MINIMUM = @PAR_TALAJHOMERSEKLET_MINIMUM, t1.TALAJNEDVESSEG_1_ATLAG = @PAR_TALAJNEDVESSEG_1_ATLAG, " +
                                                        " t1.TALAJNEDVESSEG_1_MAXIMUM = @PAR_TALAJNEDVESSEG_1_MAXIMUM, t1.TALAJNEDVESSEG_1_MINIMUM = @PAR_TALAJNEDVESSEG_1_MINIMUM, " +
                                                        " t1.TALAJNEDVESSEG_2_ATLAG = @PAR_TALAJNEDVESSEG_2_ATLAG, t1.TALAJNEDVESSEG_2_MAXIMUM = @PAR_TALAJNEDVESSEG_2_MAXIMUM, " +
                                                        " t1.TALAJNEDVESSEG_2_MINIMUM = @PAR_TALAJNEDVESSEG_2_MINIMUM, t1.TALAJNEDVESSEG_3_ATLAG = @PAR_TALAJNEDVESSEG_3_ATLAG, " +
                                                        " t1.TALAJNEDVESSEG_3_MAXIMUM = @PAR_TALAJNEDVESSEG_3_MAXIMUM, t1.TALAJNEDVESSEG_3_MINIMUM = @PAR_TALAJNEDVESSEG_3_MINIMUM, " +
                                                        " t1.LEVELNEDVESSEG_SUM = @PAR_LEVELNEDVESSEG_SUM" +
                                                        " ,t1.ALLAPOT = @PAR_ALLAPOT, t1.ALLAPOT_DATUM_IDO = @PAR_ALLAPOT_DATUM_IDO " +
                                                        " WHERE t1.id = @PAR_ID");
                // Runs inside the caller's transaction when one is open; otherwise the commit
                // below makes the change permanent.
                _dataProvider.ExecuteCommand(strSQLCommand, dbDataParameters);
                if (!transactionOpened) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatHaviGeneralva", "r", dbDataParameters);
            }
        }
        /// <summary>
        /// A 10 perces meteorológiai rekord frissítése a generált adatokkal
        /// </summary>
        /// <param name="entity">A frissítendő rekord</param>
        /// <returns>A frissített rekord azonosítója</returns>
        public EntityDBOperationResponse MeteorologiaSzarmaztatottAdat10PercGeneralva(DBMeteorologiaSzarmaztatottAdat10Perc entity)
        {
            // Updates a ten-minute row by id. Besides the shared measurement columns, status and
            // status timestamp, it also writes HIBAPC, which only the ten-minute table carries.
            // Start, end, device and DATUM_IDO are left as inserted.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdat10PercGeneralva";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                _log.Info("{0}: {1}", strMethodFullName, entity.ToStringAll());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ID", entity.Id));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_ATLAG", entity.HomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MAXIMUM", entity.HomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HOMERSEKLET_MINIMUM", entity.HomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_CSAPADEK_SUM", entity.CsapadekSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELIRANY_ATLAG", entity.SzeliranyAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELLOKES_MAXIMUM", entity.SzellokesMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_SZELSEBESSEG_ATLAG", entity.SzelsebessegAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_PARATARTALOM_ATLAG", entity.ParatartalomAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_BESUGARZAS_ATLAG", entity.BesugarzasAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_ATLAG", entity.TalajhomersekletAtlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MAXIMUM", entity.TalajhomersekletMaximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJHOMERSEKLET_MINIMUM", entity.TalajhomersekletMinimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_ATLAG", entity.Talajnedvesseg1Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MAXIMUM", entity.Talajnedvesseg1Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_1_MINIMUM", entity.Talajnedvesseg1Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_ATLAG", entity.Talajnedvesseg2Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MAXIMUM", entity.Talajnedvesseg2Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_2_MINIMUM", entity.Talajnedvesseg2Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_ATLAG", entity.Talajnedvesseg3Atlag));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MAXIMUM", entity.Talajnedvesseg3Maximum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_TALAJNEDVESSEG_3_MINIMUM", entity.Talajnedvesseg3Minimum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_LEVELNEDVESSEG_SUM", entity.LevelnedvessegSum));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT", entity.Allapot));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_ALLAPOT_DATUM_IDO", DateTimeServer.Instance.DTNow));
                // HIBAPC is added last and also sits last in the SET list. Nothing is read back by
                // index in an update, so its position does not matter here.
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@PAR_HIBAPC", entity.HibaPC));
                string strSQLCommand = string.Format("UPDATE METEOROLOGIA_10_PERC t1 SET " +
                                                        "t1.HOMERSEKLET_ATLAG = @PAR_HOMERSEKLET_ATLAG, t1.HOMERSEKLET_MAXIMUM = @PAR_HOMERSEKLET_MAXIMUM, " +
                                                        " t1.HOMERSEKLET_MINIMUM = @PAR_HOMERSEKLET_MINIMUM, t1.CSAPADEK_SUM = @PAR_CSAPADEK_SUM, t1.SZELIRANY_ATLAG = @PAR_SZELIRANY_ATLAG, " +
                                                        " t1.SZELLOKES_MAXIMUM = @PAR_SZELLOKES_MAXIMUM," +
                                                        " t1.SZELSEBESSEG_ATLAG = @PAR_SZELSEBESSEG_ATLAG, t1.PARATARTALOM_ATLAG = @PAR_PARATARTALOM_ATLAG, t1.BESUGARZAS_ATLAG = @PAR_BESUGARZAS_ATLAG, " +
                                                        " t1.TALAJHOMERSEKLET_ATLAG = @PAR_TALAJHOMERSEKLET_ATLAG, t1.TALAJHOMERSEKLET_MAXIMUM = @PAR_TALAJHOMERSEKLET_MAXIMUM, " +
                                                        " t1.TALAJHOMERSEKLET_MINIMUM = @PAR_TALAJHOMERSEKLET_MINIMUM, t1.TALAJNEDVESSEG_1_ATLAG = @PAR_TALAJNEDVESSEG_1_ATLAG, " +
                                                        " t1.TALAJNEDVESSEG_1_MAXIMUM = @PAR_TALAJNEDVESSEG_1_MAXIMUM, t1.TALAJNEDVESSEG_1_MINIMUM = @PAR_TALAJNEDVESSEG_1_MINIMUM, " +
                                                        " t1.TALAJNEDVESSEG_2_ATLAG = @PAR_TALAJNEDVESSEG_2_ATLAG, t1.TALAJNEDVESSEG_2_MAXIMUM = @PAR_TALAJNEDVESSEG_2_MAXIMUM, " +
                                                        " t1.TALAJNEDVESSEG_2_MINIMUM = @PAR_TALAJNEDVESSEG_2_MINIMUM, t1.TALAJNEDVESSEG_3_ATLAG = @PAR_TALAJNEDVESSEG_3_ATLAG, " +
                                                        " t1.TALAJNEDVESSEG_3_MAXIMUM = @PAR_TALAJNEDVESSEG_3_MAXIMUM, t1.TALAJNEDVESSEG_3_MINIMUM = @PAR_TALAJNEDVESSEG_3_MINIMUM, " +
                                                        " t1.LEVELNEDVESSEG_SUM = @PAR_LEVELNEDVESSEG_SUM" +
                                                        " ,t1.ALLAPOT = @PAR_ALLAPOT, t1.ALLAPOT_DATUM_IDO = @PAR_ALLAPOT_DATUM_IDO, t1.HIBAPC = @PAR_HIBAPC" +
                                                        " WHERE t1.id = @PAR_ID");
                _dataProvider.ExecuteCommand(strSQLCommand, dbDataParameters);
                if (!transactionOpened) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdat10PercGeneralva", "", dbDataParameters);
            }
        }
        /// <summary>
        /// A legutolsó, még nem generált órai rekordot adja vissza
        /// </summary>
        /// <param name="eszkozId">Az eszköz azonosítója</param>
        /// <param name="maxDatumIdo">A kezdő dátum felső határa</param>
        /// <returns>A talált rekord, vagy null</returns>
        public DBMeteorologiaSzarmaztatottAdatOrai MeteorologiaSzarmaztatottAdatOraiFuggoLekerdezes(uint eszkozId, DateTime maxDatumIdo)
        {
            // Finds the newest hourly slot for the device that still has status 0 and starts
            // strictly before maxDatumIdo, or returns null if there is none. Example: with pending
            // slots at 10:00, 11:00 and 12:00 and maxDatumIdo 12:00, the strict comparison
            // excludes 12:00 and the 11:00 slot is returned.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatOraiFuggoLekerdezes";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                transactionOpened = _dataProvider.IsTransactionOpen;
                // A transaction is opened for this read too when none exists, and it goes through
                // the same commit-or-rollback pattern as the writes.
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                DBMeteorologiaSzarmaztatottAdatOrai entity = null;
                _log.Info("{0} eszkozId: {1}, maxDatumIdo: {2}", strMethodFullName, eszkozId, maxDatumIdo.ToString());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_max_datum_ido", maxDatumIdo));
                // Status 0 is the value every registration method here gives a new slot. A slot
                // stops matching once an update stores another status.
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_allapot", 0));
                // Only id, device, start and end are selected, so the measurement fields of the
                // returned entity are not loaded from the table. The id is enough for a later
                // update by id. Descending order with FIRST 1 yields the newest pending slot, not
                // the oldest.
                string strSQLCommandText = string.Format("SELECT FIRST 1 t1.id, t1.eszkoz_id, t1.kezdo_datum_ido, t1.veg_datum_ido " +
                                                        " FROM meteorologia_orai t1 " +
                                                        " WHERE (t1.eszkoz_id = @par_eszkoz_id AND t1.kezdo_datum_ido < @par_max_datum_ido AND t1.allapot = @par_allapot) " +
                                                        " ORDER BY t1.kezdo_datum_ido DESC");
                DataTable dt = _dataProvider.ReadDataTable(strSQLCommandText, dbDataParameters);
                if (dt.Rows.Count > 0)
                {
                    DataRow drRow = dt.Rows[0];
                    // Built from the first and only row; when no row qualifies, entity stays null
                    // and null is returned after the commit.
                    entity = new DBMeteorologiaSzarmaztatottAdatOrai(drRow);
                }
                if (!transactionOpened) _dataProvider.Commit();
                return entity;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                // null is passed instead of dbDataParameters, so the handler gets no parameter
                // values for this lookup.
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatOraiFuggoLekerdezes", "", null);
            }
        }

        public DBMeteorologiaSzarmaztatottAdatNapi MeteorologiaSzarmaztatottAdatNapiFuggoLekerdezes(uint eszkozId, DateTime maxDatumIdo)
        {
            // Same lookup on the daily table: the newest daily slot at status 0 that starts before
            // maxDatumIdo, or null. Example: with maxDatumIdo at midnight of day 10, day 10 is
            // excluded because it starts exactly at the limit, and day 9 is returned if it is
            // still pending.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatNapiFuggoLekerdezes";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                DBMeteorologiaSzarmaztatottAdatNapi entity = null;
                _log.Info("{0} eszkozId: {1}, maxDatumIdo: {2}", strMethodFullName, eszkozId, maxDatumIdo.ToString());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_max_datum_ido", maxDatumIdo));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_allapot", 0));
                string strSQLCommandText = string.Format("SELECT FIRST 1 t1.id, t1.eszkoz_id, t1.kezdo_datum_ido, t1.veg_datum_ido " +
                                                        " FROM meteorologia_napi t1 " +
                                                        " WHERE (t1.eszkoz_id = @par_eszkoz_id AND t1.kezdo_datum_ido < @par_max_datum_ido AND t1.allapot = @par_allapot) " +
                                                        " ORDER BY t1.kezdo_datum_ido DESC");
                DataTable dt = _dataProvider.ReadDataTable(strSQLCommandText, dbDataParameters);
                if (dt.Rows.Count > 0)
                {
                    DataRow drRow = dt.Rows[0];
                    entity = new DBMeteorologiaSzarmaztatottAdatNapi(drRow);
                }
                if (!transactionOpened) _dataProvider.Commit();
                return entity;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatNapiFuggoLekerdezes", "", null);
            }
        }

        public DBMeteorologiaSzarmaztatottAdatHavi MeteorologiaSzarmaztatottAdatHaviFuggoLekerdezes(uint eszkozId, DateTime maxDatumIdo)
        {
            // Same lookup on the monthly table. With maxDatumIdo on day 1 of a month at midnight,
            // that month's row is excluded, and the newest earlier month still at status 0 is
            // returned.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatHaviFuggoLekerdezes";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                DBMeteorologiaSzarmaztatottAdatHavi entity = null;
                _log.Info("{0} eszkozId: {1}, maxDatumIdo: {2}", strMethodFullName, eszkozId, maxDatumIdo.ToString());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_max_datum_ido", maxDatumIdo));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_allapot", 0));
                string strSQLCommandText = string.Format("SELECT FIRST 1 t1.id, t1.eszkoz_id, t1.kezdo_datum_ido, t1.veg_datum_ido " +
                                                        " FROM meteorologia_havi t1 " +
                                                        " WHERE (t1.eszkoz_id = @par_eszkoz_id AND t1.kezdo_datum_ido < @par_max_datum_ido AND t1.allapot = @par_allapot) " +
                                                        " ORDER BY t1.kezdo_datum_ido DESC");
                DataTable dt = _dataProvider.ReadDataTable(strSQLCommandText, dbDataParameters);
                if (dt.Rows.Count > 0)
                {
                    DataRow drRow = dt.Rows[0];
                    entity = new DBMeteorologiaSzarmaztatottAdatHavi(drRow);
                }
                if (!transactionOpened) _dataProvider.Commit();
                return entity;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdatHaviFuggoLekerdezes", "", null);
            }
        }

        public DBMeteorologiaSzarmaztatottAdat10Perc MeteorologiaSzarmaztatottAdat10PercFuggoLekerdezes(uint eszkozId, DateTime maxDatumIdo)
        {
            // Same lookup on the ten-minute table, and only the start time is compared. Example:
            // maxDatumIdo 14:35 with pending slots up to 14:30 returns the 14:30 slot, even though
            // it ends at 14:40, after the limit.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdat10PercFuggoLekerdezes";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                DBMeteorologiaSzarmaztatottAdat10Perc entity = null;
                _log.Info("{0} eszkozId: {1}, maxDatumIdo: {2}", strMethodFullName, eszkozId, maxDatumIdo.ToString());
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_max_datum_ido", maxDatumIdo));
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_allapot", 0));
                string strSQLCommandText = string.Format("SELECT FIRST 1 t1.id, t1.eszkoz_id, t1.kezdo_datum_ido, t1.veg_datum_ido " +
                                                        " FROM meteorologia_10_perc t1 " +
                                                        " WHERE (t1.eszkoz_id = @par_eszkoz_id AND t1.kezdo_datum_ido < @par_max_datum_ido AND t1.allapot = @par_allapot) " +
                                                        " ORDER BY t1.kezdo_datum_ido DESC");
                DataTable dt = _dataProvider.ReadDataTable(strSQLCommandText, dbDataParameters);
                if (dt.Rows.Count > 0)
                {
                    DataRow drRow = dt.Rows[0];
                    entity = new DBMeteorologiaSzarmaztatottAdat10Perc(drRow);
                }
                if (!transactionOpened) _dataProvider.Commit();
                return entity;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "MeteorologiaSzarmaztatottAdat10PercFuggoLekerdezes", "", null);
            }
        }

        public DateTime MeteorologiaSzarmaztatottAdatHaviUtolsoKezdoDatumLekerdezes(uint eszkozId)
        {
            // Returns the latest monthly start stored for the device. If ReadOneData yields null
            // or empty text, as it can when the device has no rows, DateTime.MinValue is returned.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatHaviUtolsoKezdoDatumLekerdezes";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                // DateTime.MinValue is the "nothing found" result, so callers must compare against
                // it rather than expect an exception.
                DateTime kezdoDatumIdo = DateTime.MinValue;
                _log.Info(strMethodFullName);
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                string strSQLCommandText = string.Format("SELECT max(t1.kezdo_datum_ido) " +
                                                        " FROM meteorologia_havi t1 " +
                                                        " WHERE (t1.eszkoz_id = @par_eszkoz_id) ");
                string kezdoDatumIdoStr = _dataProvider.ReadOneData(strSQLCommandText, dbDataParameters);
                if (!string.IsNullOrEmpty(kezdoDatumIdoStr))
                {
                    // The value arrives as text and is parsed with the current culture's rules. If
                    // parsing fails, TryParse sets kezdoDatumIdo to DateTime.MinValue, the same
                    // result as no row, and no error is raised.
                    DateTime.TryParse(kezdoDatumIdoStr, out kezdoDatumIdo);
                }
                if (!transactionOpened) _dataProvider.Commit();
                return kezdoDatumIdo;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, strMethodFullName, "Hiba a MeteorologiaSzarmaztatottAdatHaviUtolsoKezdoDatumLekerdezes eljárásban", null);
            }
        }

        public DateTime MeteorologiaSzarmaztatottAdat10PercElsoDatumLekerdezes(uint eszkozId)
        {
            // Returns the start time of one ten-minute row of the device, or DateTime.MinValue if
            // there is none or the text does not parse. The query has no ORDER BY, so the row
            // taken is the one the database returns first.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdat10PercElsoDatumLekerdezes";
            List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (!transactionOpened) _dataProvider.BeginTransaction(true);
                DateTime kezdoDatumIdo = DateTime.MinValue;
                _log.Info(strMethodFullName);
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                string strSQLCommandText = string.Format("SELECT first 1 t1.kezdo_datum_ido " +
                                                        " FROM meteorologia_10_perc t1 " +
                                                        " WHERE (t1.eszkoz_id = @par_eszkoz_id) ");
                string kezdoDatumIdoStr = _dataProvider.ReadOneData(strSQLCommandText, dbDataParameters);
                if (!string.IsNullOrEmpty(kezdoDatumIdoStr))
                {
                    DateTime.TryParse(kezdoDatumIdoStr, out kezdoDatumIdo);
                }
                if (!transactionOpened) _dataProvider.Commit();
                return kezdoDatumIdo;
            }
            catch (Exception ex)
            {
                if (!transactionOpened) _dataProvider.Rollback();
                throw _exceptionHandling(ex, strMethodFullName, "Hiba a MeteorologiaSzarmaztatottAdat10PercElsoDatumLekerdezes eljárásban", null);
            }
        }

        public List<DBMeteorologiaSzarmaztatottAdatOrai> MeteorologiaSzarmaztatottAdatOraiLekerdezes(uint eszkozId, FilterDateTime filter)
        {
            // Returns the device's hourly rows whose start satisfies the filter and whose status
            // is KESZ or GENERALVA, ordered by start ascending and capped at SELECT_MAX_COUNT.
            // Unlike the single-row lookups, this method neither opens nor commits a transaction.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatOraiLekerdezes";
            try
            {
                // dt is a millisecond tick count, not a DataTable, and the elapsed time logged at
                // the end is the difference. Environment.TickCount wraps around, but unchecked int
                // subtraction still gives the right difference for spans under about 24.8 days.
                int dt = Environment.TickCount;
                List<DBMeteorologiaSzarmaztatottAdatOrai> abraAdatOraiList = new List<DBMeteorologiaSzarmaztatottAdatOrai>();
                _log.Debug("{0}. eszközId:{1}", strMethodFullName, eszkozId);
                List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                // String.Format pastes three kinds of values into the SQL text: the row cap, the
                // date condition from _createDTWhereClause and the two status numbers. Only the
                // device id is bound as a parameter. With ascending order plus the cap, a range
                // holding more rows than SELECT_MAX_COUNT yields the earliest ones and drops the
                // rest. Rows still at a status other than these two values are left out.
                string strSQLCommandText = string.Format("SELECT FIRST {0} t1.ID, t1.ESZKOZ_ID, HOMERSEKLET_ATLAG, t1.HOMERSEKLET_MAXIMUM, t1.HOMERSEKLET_MINIMUM, t1.CSAPADEK_SUM, t1.SZELIRANY_ATLAG, " +
                                                                " t1.SZELLOKES_MAXIMUM, t1.SZELLOKES_MAXIMUM_10, t1.SZELLOKES_MAXIMUM_20, t1.SZELLOKES_MAXIMUM_30, t1.SZELLOKES_MAXIMUM_40, t1.SZELLOKES_MAXIMUM_50, " +
                                                                " t1.SZELLOKES_MAXIMUM_60, t1.SZELSEBESSEG_ATLAG, t1.SZELSEBESSEG_ATLAG_10, t1.SZELSEBESSEG_ATLAG_20, t1.SZELSEBESSEG_ATLAG_30, t1.SZELSEBESSEG_ATLAG_40, " +
                                                                " t1.SZELSEBESSEG_ATLAG_50, t1.SZELSEBESSEG_ATLAG_60, t1.PARATARTALOM_ATLAG, t1.BESUGARZAS_ATLAG, t1.TALAJHOMERSEKLET_ATLAG, t1.TALAJHOMERSEKLET_MAXIMUM, " +
                                                                " t1.TALAJHOMERSEKLET_MINIMUM, t1.TALAJNEDVESSEG_1_ATLAG, t1.TALAJNEDVESSEG_1_MAXIMUM, t1.TALAJNEDVESSEG_1_MINIMUM, t1.TALAJNEDVESSEG_2_ATLAG, " +
                                                                " t1.TALAJNEDVESSEG_2_MAXIMUM, t1.TALAJNEDVESSEG_2_MINIMUM, t1.TALAJNEDVESSEG_3_ATLAG, t1.TALAJNEDVESSEG_3_MAXIMUM, t1.TALAJNEDVESSEG_3_MINIMUM, " +
                                                                " t1.LEVELNEDVESSEG_SUM, t1.KEZDO_DATUM_IDO, t1.VEG_DATUM_IDO, t1.ALLAPOT, t1.ALLAPOT_DATUM_IDO" +
                                                                " FROM meteorologia_orai t1 " +
                                                                " WHERE t1.eszkoz_id = @par_eszkoz_id AND {1} AND t1.allapot IN ({2}, {3})" + 
                                                                " ORDER BY t1.kezdo_datum_ido",
                                                                SELECT_MAX_COUNT, _createDTWhereClause(filter, "kezdo_datum_ido", "t1"),
                    (int)DBMeteorologiaSzarmaztatottAdatOrai.ALLAPOT.KESZ, (int)DBMeteorologiaSzarmaztatottAdatOrai.ALLAPOT.GENERALVA);
                DataTable dataTable = _dataProvider.ReadDataTable(strSQLCommandText, dbDataParameters);
                foreach (DataRow drDataRow in dataTable.Rows)
                {
                    // Each row becomes an entity through its DataRow constructor, in the order
                    // returned by the query, so the list is sorted by start time.
                    DBMeteorologiaSzarmaztatottAdatOrai entityRow = new DBMeteorologiaSzarmaztatottAdatOrai(drDataRow);
                    abraAdatOraiList.Add(entityRow);
                }
                _log.Debug("Ido: {0}", Environment.TickCount - dt);
                return abraAdatOraiList;
            }
            catch (Exception ex)
            {
                // No transaction was opened here, so the catch only rethrows what
                // _exceptionHandling returns, with no parameter list attached.
                throw _exceptionHandling(ex, strMethodFullName, "", null);
            }
        }

        public List<DBMeteorologiaSzarmaztatottAdatNapi> MeteorologiaSzarmaztatottAdatNapiLekerdezes(uint eszkozId, FilterDateTime filter)
        {
            // Same query shape as the hourly list, run on the daily table without the _10 to _60
            // wind columns. Rows come back ascending by start, limited to KESZ and GENERALVA, and
            // capped at SELECT_MAX_COUNT.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatNapiLekerdezes";
            try
            {
                int dt = Environment.TickCount;
                List<DBMeteorologiaSzarmaztatottAdatNapi> abraAdatNapiList = new List<DBMeteorologiaSzarmaztatottAdatNapi>();
                _log.Debug("{0}. eszközId:{1}", strMethodFullName, eszkozId);
                List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                string strSQLCommandText = string.Format("SELECT FIRST {0} t1.ID, t1.ESZKOZ_ID, HOMERSEKLET_ATLAG, t1.HOMERSEKLET_MAXIMUM, t1.HOMERSEKLET_MINIMUM, t1.CSAPADEK_SUM, t1.SZELIRANY_ATLAG, " +
                                                                " t1.SZELLOKES_MAXIMUM, t1.SZELSEBESSEG_ATLAG, t1.PARATARTALOM_ATLAG, t1.BESUGARZAS_ATLAG, t1.TALAJHOMERSEKLET_ATLAG, t1.TALAJHOMERSEKLET_MAXIMUM, " +
                                                                " t1.TALAJHOMERSEKLET_MINIMUM, t1.TALAJNEDVESSEG_1_ATLAG, t1.TALAJNEDVESSEG_1_MAXIMUM, t1.TALAJNEDVESSEG_1_MINIMUM, t1.TALAJNEDVESSEG_2_ATLAG, " +
                                                                " t1.TALAJNEDVESSEG_2_MAXIMUM, t1.TALAJNEDVESSEG_2_MINIMUM, t1.TALAJNEDVESSEG_3_ATLAG, t1.TALAJNEDVESSEG_3_MAXIMUM, t1.TALAJNEDVESSEG_3_MINIMUM, " +
                                                                " t1.LEVELNEDVESSEG_SUM, t1.KEZDO_DATUM_IDO, t1.VEG_DATUM_IDO, t1.ALLAPOT, t1.ALLAPOT_DATUM_IDO" +
                                                                " FROM meteorologia_napi t1 " +
                                                                " WHERE t1.eszkoz_id = @par_eszkoz_id AND {1} AND t1.allapot IN ({2}, {3})" + 
                                                                " ORDER BY t1.kezdo_datum_ido",
                                                                SELECT_MAX_COUNT, _createDTWhereClause(filter, "kezdo_datum_ido", "t1"),
                    (int)DBMeteorologiaSzarmaztatottAdatNapi.ALLAPOT.KESZ, (int)DBMeteorologiaSzarmaztatottAdatNapi.ALLAPOT.GENERALVA);
                DataTable dataTable = _dataProvider.ReadDataTable(strSQLCommandText, dbDataParameters);
                foreach (DataRow drDataRow in dataTable.Rows)
                {
                    DBMeteorologiaSzarmaztatottAdatNapi entityRow = new DBMeteorologiaSzarmaztatottAdatNapi(drDataRow);
                    abraAdatNapiList.Add(entityRow);
                }
                _log.Debug("Ido: {0}", Environment.TickCount - dt);
                return abraAdatNapiList;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, strMethodFullName, "", null);
            }
        }

        public List<DBMeteorologiaSzarmaztatottAdatHavi> MeteorologiaSzarmaztatottAdatHaviLekerdezes(uint eszkozId, FilterDateTime filter)
        {
            // Monthly version of the range query. Example: if the filter covers more months than
            // SELECT_MAX_COUNT, only that many months from the earliest end of the range are
            // returned.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdatHaviLekerdezes";
            try
            {
                int dt = Environment.TickCount;
                List<DBMeteorologiaSzarmaztatottAdatHavi> abraAdatHaviList = new List<DBMeteorologiaSzarmaztatottAdatHavi>();
                _log.Debug("{0}. eszközId:{1}", strMethodFullName, eszkozId);
                List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                string strSQLCommandText = string.Format("SELECT FIRST {0} t1.ID, t1.ESZKOZ_ID, HOMERSEKLET_ATLAG, t1.HOMERSEKLET_MAXIMUM, t1.HOMERSEKLET_MINIMUM, t1.CSAPADEK_SUM, t1.SZELIRANY_ATLAG, " +
                                                                " t1.SZELLOKES_MAXIMUM, t1.SZELSEBESSEG_ATLAG, t1.PARATARTALOM_ATLAG, t1.BESUGARZAS_ATLAG, t1.TALAJHOMERSEKLET_ATLAG, t1.TALAJHOMERSEKLET_MAXIMUM, " +
                                                                " t1.TALAJHOMERSEKLET_MINIMUM, t1.TALAJNEDVESSEG_1_ATLAG, t1.TALAJNEDVESSEG_1_MAXIMUM, t1.TALAJNEDVESSEG_1_MINIMUM, t1.TALAJNEDVESSEG_2_ATLAG, " +
                                                                " t1.TALAJNEDVESSEG_2_MAXIMUM, t1.TALAJNEDVESSEG_2_MINIMUM, t1.TALAJNEDVESSEG_3_ATLAG, t1.TALAJNEDVESSEG_3_MAXIMUM, t1.TALAJNEDVESSEG_3_MINIMUM, " +
                                                                " t1.LEVELNEDVESSEG_SUM, t1.KEZDO_DATUM_IDO, t1.VEG_DATUM_IDO, t1.ALLAPOT, t1.ALLAPOT_DATUM_IDO" +
                                                                " FROM meteorologia_havi t1 " +
                                                                " WHERE t1.eszkoz_id = @par_eszkoz_id AND {1} AND t1.allapot IN ({2}, {3})" + 
                                                                " ORDER BY t1.kezdo_datum_ido",
                                                                SELECT_MAX_COUNT, _createDTWhereClause(filter, "kezdo_datum_ido", "t1"),
                    (int)DBMeteorologiaSzarmaztatottAdatHavi.ALLAPOT.KESZ, (int)DBMeteorologiaSzarmaztatottAdatHavi.ALLAPOT.GENERALVA);
                DataTable dataTable = _dataProvider.ReadDataTable(strSQLCommandText, dbDataParameters);
                foreach (DataRow drDataRow in dataTable.Rows)
                {
                    DBMeteorologiaSzarmaztatottAdatHavi entityRow = new DBMeteorologiaSzarmaztatottAdatHavi(drDataRow);
                    abraAdatHaviList.Add(entityRow);
                }
                _log.Debug("Ido: {0}", Environment.TickCount - dt);
                return abraAdatHaviList;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, strMethodFullName, "", null);
            }
        }

        public List<DBMeteorologiaSzarmaztatottAdat10Perc> MeteorologiaSzarmaztatottAdat10PercLekerdezes(uint eszkozId, FilterDateTime filter)
        {
            // The ten-minute list also selects HIBAPC. At 144 slots per day, a range of D days can
            // hold up to 144 × D rows, so SELECT_MAX_COUNT cuts off this table's results over far
            // shorter ranges than the hourly, daily or monthly ones.
            string strMethodFullName = "MeteorologiaSzarmaztatottAdat10PercLekerdezes";
            try
            {
                int dt = Environment.TickCount;
                List<DBMeteorologiaSzarmaztatottAdat10Perc> abraAdat10PercList = new List<DBMeteorologiaSzarmaztatottAdat10Perc>();
                _log.Debug("{0}. eszközId:{1}", strMethodFullName, eszkozId);
                List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>();
                dbDataParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                // The filter condition and both status numbers are formatted into the text just as
                // in the other lists. Only rows at KESZ or GENERALVA appear, so slots still at
                // status 0 after registration are not listed.
                string strSQLCommandText = string.Format("SELECT FIRST {0} t1.ID, t1.ESZKOZ_ID, HOMERSEKLET_ATLAG, t1.HOMERSEKLET_MAXIMUM, t1.HOMERSEKLET_MINIMUM, t1.CSAPADEK_SUM, t1.SZELIRANY_ATLAG, " +
                                                                " t1.SZELLOKES_MAXIMUM, t1.SZELSEBESSEG_ATLAG, t1.PARATARTALOM_ATLAG, t1.BESUGARZAS_ATLAG, t1.TALAJHOMERSEKLET_ATLAG, t1.TALAJHOMERSEKLET_MAXIMUM, " +
                                                                " t1.TALAJHOMERSEKLET_MINIMUM, t1.TALAJNEDVESSEG_1_ATLAG, t1.TALAJNEDVESSEG_1_MAXIMUM, t1.TALAJNEDVESSEG_1_MINIMUM, t1.TALAJNEDVESSEG_2_ATLAG, " +
                                                                " t1.TALAJNEDVESSEG_2_MAXIMUM, t1.TALAJNEDVESSEG_2_MINIMUM, t1.TALAJNEDVESSEG_3_ATLAG, t1.TALAJNEDVESSEG_3_MAXIMUM, t1.TALAJNEDVESSEG_3_MINIMUM, " +
                                                                " t1.LEVELNEDVESSEG_SUM, t1.KEZDO_DATUM_IDO, t1.VEG_DATUM_IDO, t1.ALLAPOT, t1.ALLAPOT_DATUM_IDO, t1.HIBAPC" +
                                                                " FROM meteorologia_10_perc t1 " +
                                                                " WHERE t1.eszkoz_id = @par_eszkoz_id AND {1} AND t1.allapot IN ({2}, {3})" + 
                                                                " ORDER BY t1.kezdo_datum_ido",
                                                                SELECT_MAX_COUNT, _createDTWhereClause(filter, "kezdo_datum_ido", "t1"),
                    (int)DBMeteorologiaSzarmaztatottAdat10Perc.ALLAPOT.KESZ, (int)DBMeteorologiaSzarmaztatottAdat10Perc.ALLAPOT.GENERALVA);
                DataTable dataTable = _dataProvider.ReadDataTable(strSQLCommandText, dbDataParameters);
                foreach (DataRow drDataRow in dataTable.Rows)
                {
                    DBMeteorologiaSzarmaztatottAdat10Perc entityRow = new DBMeteorologiaSzarmaztatottAdat10Perc(drDataRow);
                    abraAdat10PercList.Add(entityRow);
                }
                _log.Debug("Ido: {0}", Environment.TickCount - dt);
                return abraAdat10PercList;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, strMethodFullName, "", null);
            }
        }
    }
}
