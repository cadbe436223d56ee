/*
 * Sets the jog flag of one row in jog_eszkoz_cs_vendeg_cs, finding the row by the pair of device
 * group id and guest group id that the entity carries. The update runs in a transaction that this
 * method opens and commits only when none is open yet; otherwise the caller that opened it decides
 * on commit and rollback. The returned response only echoes entity.Id, because the row is found by
 * the id pair rather than by that id.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class JogEszkozCsoportVendegCsoportRepository : ARepository
    {
        public JogEszkozCsoportVendegCsoportRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        public EntityDBOperationResponse JogEszkozCsoportVendegCsoportFrissites(DBJogEszkozCsoportVendegCsoport entity)         
        {
            string functionName = "JogEszkozCsoportVendegCsoportFrissites";
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            bool isTrOwner = false;

            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;

                // isTrOwner is true when a transaction was already open before the call, and this
                // method begins, commits or rolls back only when it is false.
                isTrOwner = _dataProvider.IsTransactionOpen; if (!isTrOwner) _dataProvider.BeginTransaction(true);

                _log.Info("{0}: {1}", functionName, entity.ToStringAll());

                parameterList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_csoport_id", entity.EszkozCsoportId));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_vendeg_csoport_id", entity.VendegCsoportId));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_jog", entity.Jog ? 1 : 0));
                    
                string command = String.Format(@"UPDATE jog_eszkoz_cs_vendeg_cs t1 SET t1.jog = @par_jog 
 WHERE t1.eszkoz_csoport_id = @par_eszkoz_csoport_id AND t1.vendeg_csoport_id = @par_vendeg_csoport_id");
                _dataProvider.ExecuteCommand(command, parameterList);

                if (!isTrOwner) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!isTrOwner) _dataProvider.Rollback();
                throw _exceptionHandling(ex, functionName, functionName, parameterList);
            }

        }
    }
}
