/*
 * Links a vendeg csoport to a munkaido sablon through rel_vend_csop_munk_sab, where a link counts
 * as current while veg_datum_ido is null. A link is added with a start time, and all current links
 * of a group are ended together by stamping veg_datum_ido. The lookup returns the template id of
 * the group's single current link. Each method uses the caller's transaction when one is open and
 * manages its own otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;

namespace TalsaTix.DatabaseManager
{
    public class RelVendegCsoportMunkaidoSablonRepository : ARepository
    {
        public RelVendegCsoportMunkaidoSablonRepository(IRepositoryInfo ri) : base(ri)
        {
        }

        /// <summary>
        /// Inserts a current link and returns its generated id, also written into entity.Id. The id
        /// is read from the last parameter, so the ReturnValue parameter must stay last.
        /// </summary>
        public EntityDBOperationResponse RelVendegCsoportMunkaidoSablonRegisztracio(DBRelVendegCsoportMunkaidoSablon entity)
        {
            var par = new List<IDbDataParameter>();
            bool isTransactionOpen = false;
            EntityDBOperationResponse responseEntity = new EntityDBOperationResponse();
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("RelVendegCsoportMunkaidoSablonRegisztracio; vendeg_csoport_id: {0}; munkaido_sablon_id: {1}",
                    entity.VendegCsoportId,
                    entity.MunkaidoSablonId
                    );

                par.Add(_dataProvider.CreateDataParameter("@par_vendeg_csoport_id", entity.VendegCsoportId));
                par.Add(_dataProvider.CreateDataParameter("@par_munkaido_sablon_id", entity.MunkaidoSablonId));
                // The start time comes from DateTimeServer.Instance.DTNow, not from the entity.
                par.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", DateTimeServer.Instance.DTNow));
                par.Add(_dataProvider.CreateDataParameter("@id", 0, System.Data.DbType.Int32, ParameterDirection.ReturnValue));
                var sql = string.Format("INSERT INTO rel_vend_csop_munk_sab(vendeg_csoport_id, munkaido_sablon_id, kezdo_datum_ido) ");
                sql += string.Format(" values (@par_vendeg_csoport_id, @par_munkaido_sablon_id, @par_kezdo_datum_ido)");
                sql += string.Format(" returning id");

                _dataProvider.ExecuteCommand(sql, par);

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
                throw _exceptionHandling(e, "RelVendegCsoportMunkaidoSablonRegisztracio", "Hiba a RelVendegCsoportMunkaidoSablonRegisztracio eljárásban", par);
            }
        }

        /// <summary>
        /// Ends every current link of the group at once with one timestamp and returns nothing. A
        /// group with no current link updates no rows and raises no error.
        /// </summary>
        public void RelVendegCsoportMunkaidoSablonOsszesTorles(int vendegCsoportId)
        {
            var par = new List<IDbDataParameter>();
            bool isTransactionOpen = false;

            try
            {
                EntityDBOperationResponse responseEntity = new EntityDBOperationResponse();

                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);
                _log.Info("RelVendegCsoportMunkaidoSablonOsszesTorles; vendeg_csoport_id: {0}",
                    vendegCsoportId
                );

                par.Add(_dataProvider.CreateDataParameter("@par_vendeg_csoport_id", vendegCsoportId));
                par.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", DateTimeServer.Instance.DTNow));

                var sql = string.Format("UPDATE rel_vend_csop_munk_sab t1 SET t1.veg_datum_ido = @par_veg_datum_ido");
                sql += string.Format(" WHERE ((t1.vendeg_csoport_id = @par_vendeg_csoport_id)");
                // Without the veg_datum_ido is null condition, links ended earlier would have
                // their end time overwritten.
                sql += string.Format(" AND (t1.veg_datum_ido is null))");

                _dataProvider.ExecuteCommand(sql, par);

                if (!isTransactionOpen)
                    _dataProvider.Commit();
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "RelVendegCsoportMunkaidoSablonOsszesTorles", "Hiba a RelVendegCsoportMunkaidoSablonOsszesTorles eljárásban", par);
            }
        }

        /// <summary>
        /// Returns the munkaido_sablon_id of the group's current link, or 0 when no single current
        /// link is found.
        /// </summary>
        public int VendegCsoportMunkaidoSablonIdLekerdezes(int vcsId)
        {
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                int munkaidoSablonId=0;
                _log.Info("VendegCsoportMunkaidoSablonIdLekerdezes");

                string sql = string.Format("SELECT t1.munkaido_sablon_id ");
                sql += string.Format(" FROM rel_vend_csop_munk_sab t1 ");
                sql += string.Format(" WHERE ((t1.veg_datum_ido is null) AND t1.vendeg_csoport_id = {0})", vcsId);
                sql += string.Format(" order by t1.id asc");

                DataTable dt = _dataProvider.ReadDataTable(sql);
                // Only exactly one current row is accepted. With zero rows, or with two rows such
                // as templates 4 and 9 both open, the result stays 0.
                if (dt.Rows.Count == 1)
                {
                    // Reads the single selected column through its string form and parses it as an
                    // int.
                    munkaidoSablonId = int.Parse(dt.Rows[0][0].ToString());
                }

                // Commits only in a transaction this method opened, and the result is returned
                // after the commit.
                if (!isTransactionOpen)
                    _dataProvider.Commit();
                return munkaidoSablonId;
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "VendegCsoportMunkaidoSablonIdLekerdezes", "Hiba a VendegCsoportMunkaidoSablonIdLekerdezes eljárásban");
            }
        }

    }
}
