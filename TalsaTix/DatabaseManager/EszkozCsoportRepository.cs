/*
 * Creates, renames, marks deleted and lists device groups in the eszkoz_cs table. The three write
 * methods share one transaction rule: each opens a transaction only when _dataProvider has none
 * open, and commits or rolls back only one it opened itself. A caller's own transaction is left to
 * the caller. Each returns an EntityDBOperationResponse carrying the group id, but the delete
 * reports Error = 1 with a message instead when EszkozRepository still finds devices in the group.
 * The listing returns groups with s = 0 and d = 0, keyed by id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;


namespace TalsaTix.DatabaseManager
{
    public class EszkozCsoportRepository : ARepository
    {
        public EszkozCsoportRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }
        /// <summary>
        /// CsoportRegisztracio
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public EntityDBOperationResponse EszkozCsoportRegisztracio(DBEszkozCsoport entity)
        {
            const string methodName = "EszkozCsoportRegisztracio";
            List<IDbDataParameter> listIDPs = new List<IDbDataParameter>();
            // After the next assignment this is true when the caller already had a transaction
            // open, and in that case this method neither commits nor rolls back.
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (transactionOpened == false)
                    _dataProvider.BeginTransaction(true);

                _log.Info("{0}: {1}", methodName, entity.ToStringAll());

                //  Eszközcsoport felvétele
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                // The two flags are stored as the integers 1 and 0.
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_d", entity.IsDeleted ? 1 : 0));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_s", entity.IsSystem ? 1 : 0));
                // The id from returning id is read back from this parameter by its position Count
                // - 1, so it must stay the last parameter added.
                listIDPs.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                string query = string.Format(
                  "INSERT INTO eszkoz_cs (nev, megjegyzes, datum_ido, d, s) "
                + " VALUES (@par_nev, @par_megjegyzes, @par_datum_ido, @par_d, @par_s) returning id");
                _dataProvider.ExecuteCommand(query, listIDPs);
                // The returned value is parsed through its string form into an int, then copied to
                // both the entity and the response.
                entity.Id = Int32.Parse(listIDPs[listIDPs.Count - 1].Value.ToString());
                response.Id = entity.Id;

                if (transactionOpened == false)
                    _dataProvider.Commit();
                return response;
            }
            catch (Exception exc)
            {
                if (transactionOpened == false)
                    _dataProvider.Rollback();
                throw _exceptionHandling(exc, methodName, "", listIDPs);
            }
        }

        /// <summary>
        /// Updates only nev and megjegyzes of the group matched by entity.Id; response.Id is set
        /// before any database work.
        /// </summary>
        public EntityDBOperationResponse EszkozCsoportFrissites(DBEszkozCsoport originalEntity, DBEszkozCsoport entity)
        {
            const string methodName = "EszkozCsoportFrissites";
            List<IDbDataParameter> listIDPs = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (transactionOpened == false)
                    _dataProvider.BeginTransaction(true);

                _log.Info("{0}: {1}", methodName, entity.ToStringAll());
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes));
                string query = string.Format(
                  "UPDATE eszkoz_cs t1 SET t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes WHERE t1.id = @par_id");
                _dataProvider.ExecuteCommand(query, listIDPs);
                
                if (transactionOpened == false)
                    _dataProvider.Commit();

                return response;
            }
            catch (Exception exc)
            {
                if (transactionOpened == false)
                    _dataProvider.Rollback();
                throw _exceptionHandling(exc, methodName, "", listIDPs);
            }
        }

        public EntityDBOperationResponse EszkozCsoportTorles(DBEszkozCsoport entity)
        {
            const string methodName = "EszkozCsoportTorles";
            List<IDbDataParameter> listIDPs = new List<IDbDataParameter>();
            bool transactionOpened = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;
                transactionOpened = _dataProvider.IsTransactionOpen;
                if (transactionOpened == false)
                    _dataProvider.BeginTransaction(true);

                _log.Info("{0}: {1}", methodName, entity.ToStringAll());

                // Deletion is refused while any device is in the group. In that case the response
                // gets Error = 1 and the message, nothing is written, and a transaction opened
                // here is still committed.
                ObservableDictionary<uint, DBDevice> dictE = new EszkozRepository(_ri).EszkozLekerdezesEszkozCsoporthoz(entity.Id);
                if (dictE.Count > 0)
                {
                    response.Error = 1;
                    response.Message = "Törlés sikertelen! Létezik olyan eszköz, ami ebbe a csoportba tartozik!";
                }
                else
                {
                    listIDPs.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                    listIDPs.Add(_dataProvider.CreateDataParameter("@par_d", 1));
                    listIDPs.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes));

                    string query = string.Format(
                      "UPDATE eszkoz_cs t1 SET t1.d = @par_d WHERE t1.id = @par_id");
                    _dataProvider.ExecuteCommand(query, listIDPs);
                }
                if (transactionOpened == false)
                    _dataProvider.Commit();

                return response;
            }
            catch (Exception exc)
            { 
                if (transactionOpened == false)
                    _dataProvider.Rollback();
                throw _exceptionHandling(exc, methodName, "", listIDPs);
            }
        }

        public ObservableDictionary<int, DBEszkozCsoport> EszkozCsoportOsszesLekerdezes()
        {
            const string methodName = "EszkozCsoportOsszesLekerdezes";
            try
            {
                ObservableDictionary<int, DBEszkozCsoport> dict = new ObservableDictionary<int, DBEszkozCsoport>();

                _log.Info(methodName);

                // The s value 0 is formatted in, so groups saved with IsSystem set (s = 1) are
                // left out, along with those whose d is not 0.
                string query = string.Format(
                    "SELECT t1.id, t1.nev, t1.megjegyzes "
                    + " FROM eszkoz_cs t1 WHERE t1.s = {0} AND t1.d = 0",
                    0);

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBEszkozCsoport de = new DBEszkozCsoport(dr);
                    dict.Add(de.Id, de);
                }
                return dict;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "EszkozCsoportOsszesLekerdezes", "", null);
            }
        }


    }
}
