/*
 * Loads and saves rows of the kalendar table, each holding a date, a munkanap flag and a remark.
 * The two queries take their column list from _kalendarLekerdezesBase, append their own FROM and
 * WHERE parts, and return the rows as an ObservableDictionary keyed by each row's Datum.
 * KalendarRegisztracio inserts single rows and KalendarFrissites updates them, and the list
 * overload sends each item to one of the two depending on whether its Id is zero. Every writing
 * method opens a transaction only when none is open, so the nested calls of the list overload run
 * inside its single transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Kalendar repository.
    /// </summary>
    public class KalendarRepository : ARepository
    {
        public KalendarRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Kalendar lekérdezés rész. Összefogja a lekérdezés közös részeit.
        /// </summary>
        private string _kalendarLekerdezesBase()
        {            
            // Returns only the SELECT column list, ending in a space, so callers must append the
            // FROM clause. The rows it yields go to the DBKalendar constructor, so changing a
            // column here changes what that constructor receives.
            string command = String.Format(@"SELECT t1.id, t1.datum, t1.munkanap, 
 t1.megjegyzes ");
            return command;
        }


        public ObservableDictionary<DateTime, DBKalendar> KalendarOsszesLekerdezes()
        {
            string functionName = "KalendarOsszesLekerdezes";
            try
            {
                ObservableDictionary<DateTime, DBKalendar> kalendarDictionary = new ObservableDictionary<DateTime, DBKalendar>();

                _log.Info(functionName);

                // Reads every row with no filter and adds the rows in id order, each under its
                // Datum as key.
                string command = String.Format(@"{0} FROM kalendar t1 ORDER BY t1.id ASC", _kalendarLekerdezesBase());

                DataTable dt = _dataProvider.ReadDataTable(command);

                foreach (DataRow row in dt.Rows)
                {
                    DBKalendar entityKalendar = new DBKalendar(row);
                    kalendarDictionary.Add(entityKalendar.Datum, entityKalendar);

                }

                _log.Info(String.Format("Kalendar lekérdezése kész. Count: {0}", kalendarDictionary.Count));                

                return kalendarDictionary;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, functionName, "Hiba az eszközök lekérdezésekor", null);
            }
        }

        public ObservableDictionary<DateTime, DBKalendar> KalendarLekerdezes(DateTime start, DateTime end)
        {
            string functionName = "KalendarOsszesLekerdezes";
            try
            {
                ObservableDictionary<DateTime, DBKalendar> kalendarDictionary = new ObservableDictionary<DateTime, DBKalendar>();

                _log.Info(functionName);

                // The dates are formatted into the SQL as invariant yyyy-MM-dd text; only the date
                // part of start and end is used, and both ends are inclusive.
                string command = String.Format(@"{0} FROM kalendar t1 WHERE t1.datum >= '{1}' AND t1.datum <='{2}' ORDER BY t1.id ASC",                     
                    _kalendarLekerdezesBase(), start.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), end.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

                // Rows are turned into the dictionary the same way as in the full query, limited
                // to the inclusive date range; a start later than end matches no row and returns
                // an empty dictionary.
                DataTable dt = _dataProvider.ReadDataTable(command);

                foreach (DataRow row in dt.Rows)
                {
                    DBKalendar entityKalendar = new DBKalendar(row);
                    kalendarDictionary.Add(entityKalendar.Datum, entityKalendar);

                }

                _log.Info(String.Format("Kalendar lekérdezése kész. Count: {0}", kalendarDictionary.Count));

                return kalendarDictionary;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, functionName, "Hiba az eszközök lekérdezésekor", null);
            }
        }

        public EntityDBOperationResponse KalendarRegisztracio(DBKalendar entity)
        {            
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            bool isTrOwner = false;

            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();

                //Tranzakció megnyitása, ha már nem lenne megnyitva
                isTrOwner = _dataProvider.IsTransactionOpen; if (!isTrOwner) _dataProvider.BeginTransaction(true);

                _log.Info("Kalendar regisztració: {0}", entity.ToStringAll());
                

                // Datum is typed as DbType.Date, and datum_ido records the server time of the
                // insert from DateTimeServer. The @id ReturnValue parameter must stay last,
                // because the new id is read from the final slot.
                parameterList.Add(_dataProvider.CreateDataParameter("@par_datum", entity.Datum, DbType.Date));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_munkanap", entity.IsMunkanap ? 1 : 0));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                parameterList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                string command = String.Format(@"insert into kalendar(datum, munkanap, megjegyzes, datum_ido) 
                    VALUES (@par_datum, @par_munkanap, @par_megjegyzes, @par_datum_ido) returning id");

                _dataProvider.ExecuteCommand(command, parameterList);                

                // The RETURNING id value is parsed into entity.Id, so the caller's object carries
                // its new id, and is then copied into the response.
                entity.Id = int.Parse(parameterList[parameterList.Count - 1].Value.ToString());
                response.Id = entity.Id;

                // Commit runs only when this call began the transaction; inside an outer
                // transaction the insert stays uncommitted until the owner commits.
                if (!isTrOwner) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!isTrOwner) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "KartyaFrissites", "Hiba a kártya frissítésekor", parameterList);
            }

        }

        public EntityDBOperationResponse KalendarFrissites(DBKalendar entity)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            bool isTrOwner = false;

            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                // The response echoes the given id, because an update produces no new one.
                response.Id = entity.Id;

                //Tranzakció megnyitása, ha már nem lenne megnyitva
                isTrOwner = _dataProvider.IsTransactionOpen; if (!isTrOwner) _dataProvider.BeginTransaction(true);

                _log.Info("Kalndar frissítés; id: {0}", entity.Id);

                parameterList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_munkanap", entity.IsMunkanap ? 1 : 0));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes));

                // Only munkanap and megjegyzes are rewritten; this method never changes the row's
                // datum and leaves datum_ido as it was.
                string command = String.Format(@"update kalendar t1 set t1.munkanap = @par_munkanap, t1.megjegyzes = @par_megjegyzes 
                WHERE t1.id = @par_id");

                _dataProvider.ExecuteCommand(command, parameterList);

                if (!isTrOwner) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!isTrOwner) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "KartyaFrissites", "Hiba a kártya frissítésekor", parameterList);
            }

        }

        /// <summary>
        /// Végigmegy a listán Ha Id = 0, regisztráció, ha nem, frissítés
        /// </summary>
        public void KalendarFrissites(List<DBKalendar> list)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            bool isTrOwner = false;

            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();

                //Tranzakció megnyitása, ha már nem lenne megnyitva
                isTrOwner = _dataProvider.IsTransactionOpen; if (!isTrOwner) _dataProvider.BeginTransaction(true);
               
                // Example: given items with Id 0 and Id 7, the loop inserts the first, filling in
                // its Id, and updates row 7. The transaction is open during the loop, so the
                // nested calls neither commit nor roll back. When this method owns the
                // transaction, a single failure rolls back every item.
                foreach(DBKalendar item in list)
                {
                    if (item.Id == 0)
                        KalendarRegisztracio(item);
                    else
                        KalendarFrissites(item);
                }
                
                if (!isTrOwner) _dataProvider.Commit();
                
            }
            catch (Exception ex)
            {
                // An exception from a nested call arrives here after already passing through
                // _exceptionHandling, and goes through it once more.
                if (!isTrOwner) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "KartyaFrissites", "Hiba a kártya frissítésekor", parameterList);
            }

        }




    }

}
