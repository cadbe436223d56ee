/*
 * Reads the hibalista table, joined with its eszkoz and felhasznalo names, through the base
 * class's data provider, and turns each row into a DBHiba in one returned list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using TalsaTix.DatabaseManager.Entities;


namespace TalsaTix.DatabaseManager
{
    public class HibalistaRepository : ARepository
    {
        public HibalistaRepository(IRepositoryInfo ri) : base(ri)
        { }

        public List<DBHiba> OsszesHibalistaLekerdezesVerzio()
        {
            try
            {
                List<DBHiba> hl = new List<DBHiba>();
                // The inner joins keep only rows whose eszkoz_id and felhasznalo_id both match an
                // existing row, and ordering by t1.id sets the list order.
                string query = string.Format("select t1.id, t1.eszkoz_id, t1.felhasznalo_id, t2.nev as eszkoz_nev, t2.eszkoz_tipus_id, t3.nev as felhasznalo_nev,  t1.tipus, t1.uzenet, t1.datum_ido, t1.email_allapot, t1.email_datum_ido, t1.sms_allapot, t1.sms_datum_ido, t1.olvasva_datum_ido, t1.d from hibalista t1  inner join eszkoz t2 on (t1.eszkoz_id = t2.id)  inner join felhasznalo t3 on (t1.felhasznalo_id = t3.id) order by t1.id");
                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBHiba hiba = new DBHiba(dr);
                    hl.Add(hiba);
                }
                return hl;
            }
            catch (Exception ex)
            {
                // Any failure in reading or row conversion returns no partial list; the exception
                // built by _exceptionHandling is thrown instead.
                throw _exceptionHandling(ex, "OsszesHibalistaLekerdezesVerzio", "Hiba a HIBÁK lekérdezésekor", null);
            }
        }

    }
}
