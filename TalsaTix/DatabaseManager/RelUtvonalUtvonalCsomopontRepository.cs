/*
 * Keeps the links between an utvonal and its utvonal csomopont entries in rel_utvonal_ucs_2, each
 * link carrying a sorszam besides the two ids. Registration inserts a row with a start time, and
 * deletion sets veg_datum_ido on the open row rather than deleting it. The three queries return
 * only rows whose veg_datum_ido is null: all of them, those of one utvonal, or those pointing to
 * one csomopont. Every method reuses a transaction the caller already opened, otherwise opens and
 * ends its own, and rethrows errors through _exceptionHandling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Uses the same transaction handling and end-date pattern as the other link repository above,
    /// working through the inherited _dataProvider and _log.
    /// </summary>
    public class RelUtvonalUtvonalCsomopontRepository : ARepository
    {
        public RelUtvonalUtvonalCsomopontRepository(IRepositoryInfo ri) : base(ri)
        {
        }

        /// <summary>
        /// Inserts an open link including entity.Sorszam, and stores the generated id in entity.Id
        /// and in the returned response.
        /// </summary>
        public EntityDBOperationResponse RelUtvonalUtvonalUtvonalCsomopontRegisztracio(DBRelUtvonalUtvonalCsomopont entity)
        {
            var par = new List<IDbDataParameter>();
            bool isTransactionOpen = false;
            EntityDBOperationResponse responseEntity = new EntityDBOperationResponse();
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                // BeginTransaction runs only when no transaction is open, so the matching Commit
                // and Rollback below run only in that same case.
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Útvonal útvonal csomópont reláció Regisztracio;  utvonal_id: {0}; utvonal_csomopont_id: {1}",
                    entity.UtvonalId,
                    entity.UtvonalCsomopontId
                    );

                par.Add(_dataProvider.CreateDataParameter("@par_utvonal_id", entity.UtvonalId));
                par.Add(_dataProvider.CreateDataParameter("@par_utvonal_csomopont_id", entity.UtvonalCsomopontId));
                par.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", DateTimeServer.Instance.DTNow));
                // sorszam is written as given. Nothing here checks it against other links of the
                // same utvonal, so two nodes can receive the same value.
                par.Add(_dataProvider.CreateDataParameter("@par_sorszam", entity.Sorszam));
                // Kept as the last parameter, because the new id is read from par[par.Count - 1]
                // once ExecuteCommand returns.
                par.Add(_dataProvider.CreateDataParameter("@id", 0, System.Data.DbType.Int32, ParameterDirection.ReturnValue));
                var sql = string.Format("INSERT INTO rel_utvonal_ucs_2(utvonal_id, utvonal_csomopont_id, kezdo_datum_ido, sorszam) ");
                sql += string.Format(" values (@par_utvonal_id, @par_utvonal_csomopont_id, @par_kezdo_datum_ido, @par_sorszam)");
                sql += string.Format(" returning id");

                _dataProvider.ExecuteCommand(sql, par);

                // For example, a returned value of 42 becomes entity.Id = 42 and responseEntity.Id
                // = 42. A value that fails int.Parse falls to the catch block.
                entity.Id = int.Parse(par[par.Count - 1].Value.ToString());
                responseEntity.Id = entity.Id;

                if (!isTransactionOpen)
                    _dataProvider.Commit();
                return responseEntity;
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "RelUtvonalUtvonalUtvonalCsomopontRegisztracio", "Hiba az útvonal útvonal csomópont reláció regisztrációjakor", par);
            }
        }

        /// <summary>
        /// Closes the open link for the UtvonalId and UtvonalCsomopontId pair by stamping
        /// veg_datum_ido. entity.Id and Sorszam play no part in the match, and Id is only copied
        /// into the response.
        /// </summary>
        public EntityDBOperationResponse RelUtvonalUtvonalCsomopontTorles(DBRelUtvonalUtvonalCsomopont entity)
        {
            var par = new List<IDbDataParameter>();
            bool isTransactionOpen = false;

            try
            {
                EntityDBOperationResponse responseEntity = new EntityDBOperationResponse();
                responseEntity.Id = entity.Id;

                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);
                _log.Info("RelUtvonalUtvonalCsomopontRiportTorles; utvonal_id: {0}; utvonal_csomopont_id: {1}",
                    entity.UtvonalId,
                    entity.UtvonalCsomopontId
                );

                par.Add(_dataProvider.CreateDataParameter("@par_utvonal_id", entity.UtvonalId));
                par.Add(_dataProvider.CreateDataParameter("@par_utvonal_csomopont_id", entity.UtvonalCsomopontId));
                par.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", DateTimeServer.Instance.DTNow));

                var sql = string.Format("UPDATE rel_utvonal_ucs_2 t1 SET t1.veg_datum_ido = @par_veg_datum_ido");
                sql += string.Format(" where ((t1.utvonal_id = @par_utvonal_id)");
                sql += string.Format(" and (t1.utvonal_csomopont_id = @par_utvonal_csomopont_id)");
                // Restricting the update to open rows keeps earlier end times unchanged. A pair
                // with no open row updates zero rows without an error.
                sql += string.Format(" and (t1.veg_datum_ido is null))");

                _dataProvider.ExecuteCommand(sql, par);

                if (!isTransactionOpen)
                    _dataProvider.Commit();
                return responseEntity;
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "RelUtvonalUtvonalCsomopontRiportTorles", "Hiba az útvonal útvonal csomópont reláció törlésekor", par);
            }
        }
        /// <summary>
        /// Returns all open links keyed by link id, including sorszam. Rows are read in ascending
        /// id order, not by sorszam.
        /// </summary>
        public ObservableDictionary<int, DBRelUtvonalUtvonalCsomopont> RelUtvonalUtvonalCsomopontOsszesLekerdezes()
        {
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                ObservableDictionary<int, DBRelUtvonalUtvonalCsomopont> list = new ObservableDictionary<int, DBRelUtvonalUtvonalCsomopont>();
                _log.Info("RelUtvonalUtvonalCsomopontOsszesLekerdezes");

                string sql = string.Format("SELECT t1.id, t1.utvonal_id, t1.utvonal_csomopont_id, t1.sorszam ");
                sql += string.Format(" FROM rel_utvonal_ucs_2 t1 ");
                sql += string.Format(" WHERE ((t1.veg_datum_ido is null))");
                sql += string.Format(" order by t1.id asc");
                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBRelUtvonalUtvonalCsomopont entity = new DBRelUtvonalUtvonalCsomopont(dr);
                    list.Add(entity.Id, entity);
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
                return list;
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "RelUtvonalUtvonalCsomopontOsszesLekerdezes", "Hiba az útvonal útvonal csomópont relációk lekérdezésekor");
            }
        }
        /// <summary>
        /// Lists the open links of one utvonal. Rows come back by ascending id, so no ordering by
        /// Sorszam is applied here.
        /// </summary>
        public ObservableDictionary<int, DBRelUtvonalUtvonalCsomopont> RelUtvonalUtvonalCsomopontLekerdezes(int utvonalId)
        {
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                ObservableDictionary<int, DBRelUtvonalUtvonalCsomopont> list = new ObservableDictionary<int, DBRelUtvonalUtvonalCsomopont>();
                _log.Info("RelUtvonalUtvonalCsomopontLekerdezes utvonalId: {0}", utvonalId);

                string sql = string.Format("SELECT t1.id, t1.utvonal_id, t1.utvonal_csomopont_id, t1.sorszam ");
                sql += string.Format(" FROM rel_utvonal_ucs_2 t1 ");
                // utvonalId is formatted into the SQL as an int, so 3 yields utvonal_id = 3.
                sql += string.Format(" WHERE ((t1.veg_datum_ido is null) and (t1.utvonal_id = {0}))", utvonalId);
                sql += string.Format(" order by t1.id asc");
                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBRelUtvonalUtvonalCsomopont entity = new DBRelUtvonalUtvonalCsomopont(dr);
                    list.Add(entity.Id, entity);
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
                return list;
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "RelUtvonalUtvonalCsomopontLekerdezes", "Hiba a útvonal útvonal csomópont relációk lekérdezésekor");
            }
        }

        /// <summary>
        /// Looks up the other direction: every open link that points at the given csomopont, which
        /// shows each utvonal using that node.
        /// </summary>
        public ObservableDictionary<int, DBRelUtvonalUtvonalCsomopont> RelUtvonalCsomopontUtvonalLekerdezes(int utvonalCsomopont)
        {
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                ObservableDictionary<int, DBRelUtvonalUtvonalCsomopont> list = new ObservableDictionary<int, DBRelUtvonalUtvonalCsomopont>();
                _log.Info("RelUtvonalUtvonalCsomopontLekerdezes utvonalCsomopont: {0}", utvonalCsomopont);

                string sql = string.Format("SELECT t1.id, t1.utvonal_id, t1.utvonal_csomopont_id, t1.sorszam ");
                sql += string.Format(" FROM rel_utvonal_ucs_2 t1 ");
                // Same shape as the per-utvonal query, but filtering on utvonal_csomopont_id
                // instead. A node used by no open link gives an empty dictionary.
                sql += string.Format(" WHERE ((t1.veg_datum_ido is null) and (t1.utvonal_csomopont_id = {0}))", utvonalCsomopont);
                sql += string.Format(" order by t1.id asc");
                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBRelUtvonalUtvonalCsomopont entity = new DBRelUtvonalUtvonalCsomopont(dr);
                    list.Add(entity.Id, entity);
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
                return list;
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "RelUtvonalUtvonalCsomopontLekerdezes", "Hiba az útvonal útvonal csomópont relációk lekérdezésekor");
            }
        }
    }
}
