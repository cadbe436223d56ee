/*
 * Stores and reads links between a munkaido sablon and a mozgas jogcim in the
 * rel_munk_sab_mozg_jog table, where a link is current while its veg_datum_ido is null.
 * Registration inserts a row stamped with a start time. Deletion stamps an end time on the open
 * row instead of removing it, and every query filters on veg_datum_ido is null so ended links drop
 * out. Each method joins a caller's open transaction if there is one, and otherwise opens, commits
 * or rolls back its own, then rethrows failures through _exceptionHandling.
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
    /// All database access goes through the inherited _dataProvider, and all logging through the
    /// inherited _log.
    /// </summary>
    public class RelMunkaidoSablonMozgasJogcimRepository : ARepository
    {
        public RelMunkaidoSablonMozgasJogcimRepository(IRepositoryInfo ri) : base(ri)
        {
        }

        /// <summary>
        /// Inserts a new open link and writes the id generated for it back into both entity.Id and
        /// the returned response.
        /// </summary>
        public EntityDBOperationResponse RelMunkaidoSablonMozgasJogcimRegisztracio(DBRelMunkaidoSablonMozgasJogcim entity)
        {
            var par = new List<IDbDataParameter>();
            bool isTransactionOpen = false;
            EntityDBOperationResponse responseEntity = new EntityDBOperationResponse();
            try
            {
                // Remembers whether the caller already had a transaction. Only when it did not
                // does this method begin, commit or roll back, so an outer transaction stays under
                // the caller's control.
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Munkaidő sablon mozgás jogcím reláció Regisztracio;  munkaido_sablon_id: {0}; Mozgas_jogcím_id: {1}",
                    entity.MunkaidoSablonId,
                    entity.MozgasjJogcimId
                    );

                par.Add(_dataProvider.CreateDataParameter("@par_munkaido_sablon_id", entity.MunkaidoSablonId));
                par.Add(_dataProvider.CreateDataParameter("@par_mozgas_jogcim_id", entity.MozgasjJogcimId));
                // kezdo_datum_ido is set here from DateTimeServer.Instance.DTNow, not taken from
                // the entity.
                par.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", DateTimeServer.Instance.DTNow));
                // The return-value parameter must stay the last one added, because the new id is
                // read back from par[par.Count - 1] after the insert.
                par.Add(_dataProvider.CreateDataParameter("@id", 0, System.Data.DbType.Int32, ParameterDirection.ReturnValue));
                var sql = string.Format("INSERT INTO rel_munk_sab_mozg_jog(munkaido_sablon_id, mozgas_jogcim_id, kezdo_datum_ido) ");
                sql += string.Format(" values (@par_munkaido_sablon_id, @par_mozgas_jogcim_id, @par_kezdo_datum_ido)");
                // returning id makes the insert yield the new row's id, which the code then reads
                // from the return-value parameter.
                sql += string.Format(" returning id");

                _dataProvider.ExecuteCommand(sql, par);

                // Converts the returned value through its string form. If it does not parse as an
                // int, the exception lands in the catch block, and the insert is rolled back when
                // this method owns the transaction.
                entity.Id = int.Parse(par[par.Count - 1].Value.ToString());
                responseEntity.Id = entity.Id;

                if (!isTransactionOpen)
                    _dataProvider.Commit();
                    return responseEntity;
            }
            catch (Exception e)
            {
                // Rollback happens only for a transaction this method started. Inside a caller's
                // transaction the error is left for the caller to handle after the rethrow.
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "RelMunkaidoSablonMozgasJogcimRegisztracio", "Hiba a Munkaidő sablon mozgás jogcím reláció regisztrációjakor", par);
            }
        }

        /// <summary>
        /// Ends the open link for the entity's template and jogcim pair by setting its
        /// veg_datum_ido, and the row stays in the table. The entity's own Id is not used in the
        /// WHERE clause and is only echoed back in the response.
        /// </summary>
        public EntityDBOperationResponse RelMunkaidoSablonMozgasJogcimTorles(DBRelMunkaidoSablonMozgasJogcim entity)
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
                _log.Info("RelMunkaidoSablonMozgasJogcimTorles; munkaido_sablon_id: {0}; Mozgas_jogcím_id: {1}",
                    entity.MunkaidoSablonId,
                    entity.MozgasjJogcimId
                );

                par.Add(_dataProvider.CreateDataParameter("@par_munkaido_sablon_id", entity.MunkaidoSablonId));
                par.Add(_dataProvider.CreateDataParameter("@par_mozgas_jogcim_id", entity.MozgasjJogcimId));
                par.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", DateTimeServer.Instance.DTNow));

                var sql = string.Format("UPDATE rel_munk_sab_mozg_jog t1 SET t1.veg_datum_ido = @par_veg_datum_ido");
                sql += string.Format(" where ((t1.munkaido_sablon_id = @par_munkaido_sablon_id)");
                sql += string.Format(" and (t1.mozgas_jogcim_id = @par_mozgas_jogcim_id)");
                // Only rows still open are touched, so ending an already ended pair changes
                // nothing and raises no error. If several open rows share the pair, all of them
                // get the same end time.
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
                throw _exceptionHandling(e, "RelMunkaidoSablonMozgasJogcimTorles", "Hiba a Munkaidő sablon mozgás jogcím reláció törlésekor", par);
            }
        }
        /// <summary>
        /// Returns every open link keyed by its id, added in ascending id order. An empty result
        /// gives an empty dictionary.
        /// </summary>
        public ObservableDictionary<int, DBRelMunkaidoSablonMozgasJogcim> RelMunkaidoSablonMozgasJogcimOsszesLekerdezes()
        {
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                ObservableDictionary<int, DBRelMunkaidoSablonMozgasJogcim> list = new ObservableDictionary<int, DBRelMunkaidoSablonMozgasJogcim>();
                _log.Info("RelMunkaidoSablonMozgasJogcimOsszesLekerdezes");

                string sql = string.Format("SELECT t1.id, t1.munkaido_sablon_id, t1.mozgas_jogcim_id ");
                sql += string.Format(" FROM rel_munk_sab_mozg_jog t1 ");
                sql += string.Format(" WHERE ((t1.veg_datum_ido is null))");
                sql += string.Format(" order by t1.id asc");
                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    // The entity is built straight from the row, which holds only id,
                    // munkaido_sablon_id and mozgas_jogcim_id.
                    DBRelMunkaidoSablonMozgasJogcim entity = new DBRelMunkaidoSablonMozgasJogcim(dr);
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
                throw _exceptionHandling(e, "RelMunkaidoSablonMozgasJogcimOsszesLekerdezes", "Hiba a Munkaidő sablon mozgás jogcím relációk lekérdezésekor");
            }
        }
        /// <summary>
        /// adott munkaidősablonhoz tartozó mozgás jogcím lekérdezése
        /// </summary>
        /// <param name="munkaidoSablonId">munkaidősablon id</param>
        /// <returns>munkaidősablon id, mozgás jogcím id pároson felüli mezők nincsenek lekérdezve</returns>
        public ObservableDictionary<int, DBRelMunkaidoSablonMozgasJogcim> RelMunkaidoSablonMozgasJogcimLekerdezes(int munkaidoSablonId)
        {
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                ObservableDictionary<int, DBRelMunkaidoSablonMozgasJogcim> list = new ObservableDictionary<int, DBRelMunkaidoSablonMozgasJogcim>();
                _log.Info("RelMunkaidoSablonMozgasJogcimLekerdezes MunkaidoSablonId: {0}", munkaidoSablonId);

                string sql = string.Format("SELECT t1.id, t1.munkaido_sablon_id, t1.mozgas_jogcim_id ");
                sql += string.Format(" FROM rel_munk_sab_mozg_jog t1 ");
                // munkaidoSablonId is an int formatted into the SQL text, so 7 gives
                // munkaido_sablon_id = 7.
                sql += string.Format(" WHERE ((t1.veg_datum_ido is null) and (t1.munkaido_sablon_id = {0}))", munkaidoSablonId);
                sql += string.Format(" order by t1.id asc");
                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBRelMunkaidoSablonMozgasJogcim entity = new DBRelMunkaidoSablonMozgasJogcim(dr);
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
                throw _exceptionHandling(e, "RelMunkaidoSablonMozgasJogcimLekerdezes", "Hiba a Munkaidő sablon mozgás jogcím relációk lekérdezésekor");
            }
        }

        /// <summary>
        /// Returns the full mozgas_jogcim rows that have an open link to the given template. They
        /// are keyed by the jogcim's Int16 id rather than by the link id.
        /// </summary>
        public ObservableDictionary<Int16, DBMozgasJogcim> MozgasJogcimLekerdezes(int munkaidoSablonId)
        {
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                ObservableDictionary<Int16, DBMozgasJogcim> list = new ObservableDictionary<Int16, DBMozgasJogcim>();
                _log.Info("MozgasJogcimLekerdezes MunkaidoSablonId: {0}", munkaidoSablonId);

                string sql = string.Format("SELECT t1.id, t1.nev, t1.szin, t1.napi_munkaido, t1.napi_munkaido_osszes, t1.kezdet, t1.veg, t1.ma, t1.holnaptol ");
                sql += string.Format(" FROM mozgas_jogcim t1 ");
                // The IN subquery means a jogcim with two open links to the same template still
                // appears once, so the dictionary gets one entry per jogcim.
                sql += string.Format(" WHERE (t1.id IN (SELECT t2.mozgas_jogcim_id FROM rel_munk_sab_mozg_jog t2 WHERE t2.munkaido_sablon_id = {0} AND t2.veg_datum_ido IS NULL))", munkaidoSablonId);
                sql += string.Format(" order by t1.id asc");
                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBMozgasJogcim entity = new DBMozgasJogcim(dr);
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
                throw _exceptionHandling(e, "MozgasJogcimLekerdezes", "Hiba a Munkaidő sablonhoz tartozó mozgás jogcímek lekérdezésekor");
            }
        }
    }
}
