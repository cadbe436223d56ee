/*
 * Loads, for one guest group, the rows that link it to device groups, each with its device group's
 * name, keyed by link id. The read joins a transaction that is already open, or else opens and
 * commits its own. On failure it rolls back only a transaction it opened itself, then rethrows
 * through the base class's exception handler.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class VWJogEszkozCsoportVendegCsoportRepository : ARepository
    {
        public VWJogEszkozCsoportVendegCsoportRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        public ObservableDictionary<int, VWJogEszkozCsoportVendegCsoport> VWJogEszkozCsoportVendegCsoportLekerdezesVendegCsoporthoz(int vendegCsoportId)
        {
            string st = "VWJogEszkozCsoportVendegCsoportLekerdezesVendegCsoporthoz";
            bool lTranOpenValue = false;
            try
            {
                _log.Debug("{0}: Id: {1}", st, vendegCsoportId);

                var retval = new ObservableDictionary<int, VWJogEszkozCsoportVendegCsoport>();

                // Remembers whether the caller already had a transaction open, so that only a
                // transaction begun here is committed or rolled back.
                lTranOpenValue = _dataProvider.IsTransactionOpen;
                if (!lTranOpenValue) _dataProvider.BeginTransaction(true);

                // Only device groups whose d is 0 are joined in. Rows come back ordered by link
                // id, so links 7 and 3 arrive as 3, then 7.
                string lQr = string.Format("SELECT t1.id, t1.eszkoz_csoport_id, t1.vendeg_csoport_id, t1.jog, t2.nev as eszkoz_csoport_nev "
                                       + " FROM jog_eszkoz_cs_vendeg_cs t1 "
                                       + " inner join eszkoz_cs t2 on (t1.eszkoz_csoport_id = t2.id) "
                                       + " WHERE (t2.d = 0 AND t1.vendeg_csoport_id = {0}) order by t1.id ", vendegCsoportId);

                var lDT = _dataProvider.ReadDataTable(lQr);
                foreach (DataRow row in lDT.Rows)
                {
                    var lJogEszkozCsoportVendegCsoport = new VWJogEszkozCsoportVendegCsoport(row);
                    retval.Add(lJogEszkozCsoportVendegCsoport.Id, lJogEszkozCsoportVendegCsoport);
                }

                if (!lTranOpenValue) _dataProvider.Commit();

                _log.Debug("{0} sikeres! Darab: {1}", st, retval.Count);

                return retval;
            }
            catch (Exception ex)
            {
                if (!lTranOpenValue) _dataProvider.Rollback();
                throw _exceptionHandling(ex, st, "", null);
            }
        }
    }
}
