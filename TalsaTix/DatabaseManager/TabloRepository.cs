/*
 * Builds DBTablo objects from card rows joined to their guest. One method reads a single card by
 * id and also joins the guest group; the other reads all active cards. Both then set the guest's
 * attachment, attachment image and guest group from the same row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager
{
    public class TabloRepository : ARepository
    {
        public TabloRepository(IRepositoryInfo ri)
            : base(ri)
        {}

        /// <summary>
        /// Reads only the first row and filters on neither d nor s, so a card marked deleted is
        /// still returned. If no card matches, dt.Rows[0] throws and the caller gets the wrapped
        /// exception.
        /// </summary>
        public DBTablo TabloLekerdezes(int kartyaId)
        {            
            try
            {
                _log.Info("Tabló lekérdezése. Kártya_id: {0}", kartyaId);
                string sql = String.Format("SELECT t1.id, t2.id as vendeg_id," +
                    " t2.nev as vendeg_nev, t2.csatolmany, t2.vendeg_csoport_id, t3.nev as vendeg_csoport_nev from kartya t1 " +
                    " inner join vendeg t2 on (t1.vendeg_id = t2.id) inner join vendeg_csoport t3 on (t2.vendeg_csoport_id = t3.id) " +
                    " where (t1.id = {0})", kartyaId);
                DataTable dt = this._dataProvider.ReadDataTable(sql);
                DBTablo retval = new DBTablo(dt.Rows[0]);
                retval.Kartya.Vendeg.SetCsatolmanyFromRow(dt.Rows[0]);
                retval.Kartya.Vendeg.SetCsatolmanyKepFromCsatlomany();
                retval.Kartya.Vendeg.SetVendegCsoportFromRow(dt.Rows[0]);
                return retval;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "TabloLekerdezes", "Hiba a tabló lekérdezésekor");
            }
        }

        /// <summary>
        /// Returns all cards with d = 0 whose guest has d = 0 and s = 0, keyed by tablo Id. This
        /// query does not join vendeg_csoport, so the row has vendeg_csoport_id but no
        /// vendeg_csoport_nev column, unlike in TabloLekerdezes.
        /// </summary>
        public Dictionary<int, DBTablo> TabloOsszesLekerdezes()
        {
            try
            {
                Dictionary<int, DBTablo> retval = new Dictionary<int, DBTablo>();
                _log.Info("Tablók lekérdezése");
                string sql = String.Format(
                    "select t1.id, " +
                    " t2.id as vendeg_id, t2.nev as vendeg_nev, t2.csatolmany, t2.vendeg_csoport_id " +
                    " from kartya t1 " +
                    " inner join vendeg t2 on (t1.vendeg_id = t2.id) " +
                    " where (t1.d = 0) and (t2.d = 0) and (t2.s = 0)");
                DataTable dt = this._dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBTablo tablo = new DBTablo(dr);
                    tablo.Kartya.Vendeg.SetCsatolmanyFromRow(dr);
                    tablo.Kartya.Vendeg.SetCsatolmanyKepFromCsatlomany();
                    tablo.Kartya.Vendeg.SetVendegCsoportFromRow(dr);
                    // Dictionary.Add throws on a repeated key, and that exception would surface
                    // wrapped by _exceptionHandling.
                    retval.Add(tablo.Id, tablo);
                }
                return retval;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "TabloOsszesLekerdezes", "Hiba a tablók lekérdezésekor");
            }
        }
    }
}
