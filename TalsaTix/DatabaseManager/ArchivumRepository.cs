/*
 * Archive queries that read bizonylat rows of one document type within the filter's date range,
 * limited to the companies returned by CegRepository.CegOsszesLekerdezes. Two of the methods also
 * limit egyed_id_1 to a given id list. Each method first joins the company ids with commas, using
 * -1 when there are none. It then formats one SELECT of id and xml ordered by datum_ido, runs it
 * through the data provider and turns each row into an entity through SetIdFromRow and
 * SetXMLFromRow. Elapsed milliseconds are logged at debug level, and any exception is logged and
 * rethrown as a DBException.
 */
using System;
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;
using System.Text;
using System.Data;

namespace TalsaTix.DatabaseManager
{
    public class ArchivumRepository : ARepository
    {
        public ArchivumRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Returns DBMenetlevel entities whose egyed_id_1 is in listEszkozId, in ascending
        /// datum_ido order.
        /// </summary>
        public List<DBMenetlevel> ArchivumEszkozEgyszerusitettUtvonal(List<uint> listEszkozId, FilterDateTime filter)
        {
            try
            {
                // TickCount counts milliseconds, and the difference is logged at the end as the
                // time the method took.
                int timeStart = System.Environment.TickCount;

                List<DBMenetlevel> list = new List<DBMenetlevel>();

                _log.Debug("ArchivumEszkozEgyszerusitettUtvonal");

                // The new CegRepository is built on the same IRepositoryInfo, so it shares this
                // repository's data provider, log and user.
                var listCeg = new CegRepository(_ri).CegOsszesLekerdezes();

                //céglista makeálása
                var cegLs = new StringBuilder();

                // With no companies, the IN list gets -1 instead of being left empty, so the query
                // can only match rows whose ceg_id is -1.
                if (listCeg.Count == 0)
                    cegLs.Append("-1");
                else
                {
                    // first suppresses the comma before the first id, so ids 2, 5 and 9 give
                    // "2,5,9".
                    var first = true;
                    foreach (var item in listCeg.OC)
                    {
                        if (!first)
                            cegLs.Append(",");
                        else
                            first = false;

                        cegLs.Append(string.Format("{0}", item.Id));
                    }
                }

                var eszközÉrtékek = new StringBuilder();

                // Joins the ids with commas, padding each with spaces. For example, [10, 20] gives
                // " 10 , 20 ".
                for (int i = 0; i < listEszkozId.Count; i++)
                {
                    eszközÉrtékek.Append(string.Format(" {0} ", listEszkozId[i]));

                    if (i != listEszkozId.Count - 1)
                        eszközÉrtékek.Append(",");
                }

                string query = "";

                var sbWhere = new StringBuilder();
                sbWhere.Append(string.Format("SELECT t1.id, t1.xml "));
                // The type is the entity's BT cast to int, and the dates go in as quoted literals.
                // Both bounds are inclusive, and ORDER BY returns the documents oldest first.
                sbWhere.Append(string.Format(" FROM bizonylat t1 WHERE (t1.ceg_id in ({0}) AND t1.tipus = {1} AND t1.datum_ido >= '{2}' AND t1.datum_ido <= '{3}' AND t1.egyed_id_1 in ({4}) ) ORDER BY t1.datum_ido",
                    cegLs.ToString(), (int)TalsaTix.DatabaseManager.Entities.DBMenetlevel.BT, filter.MettolDatumIdo, filter.MeddigDatumIdo, eszközÉrtékek.ToString()));

                query = sbWhere.ToString();

                DataTable dt = _dataProvider.ReadDataTable(query);

                // Each row gives one entity, and only the id and xml columns are read, matching
                // the SELECT list.
                foreach (DataRow item in dt.Rows)
                {

                    DBMenetlevel entity = new DBMenetlevel();
                    entity.SetIdFromRow(item);
                    entity.SetXMLFromRow(item);

                    list.Add(entity);
                }


                _log.Debug("Ido: {0}", System.Environment.TickCount - timeStart);

                return list;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ArchivumEszkozEgyszerusitettUtvonal", "Hiba az archívum lekérdezésekor");
            }
        }

        /// <summary>
        /// Uses the same query shape as ArchivumEszkozEgyszerusitettUtvonal, but takes int ids from
        /// listJarmuId and uses DBEgyszerusitettMenetlevel.BT as the type, producing
        /// DBEgyszerusitettMenetlevel entities.
        /// </summary>
        public List<DBEgyszerusitettMenetlevel> ArchivumJarmuEgyszerusitettMenetlevel(List<int> listJarmuId, FilterDateTime filter)
        {
            try
            {
                int timeStart = System.Environment.TickCount;

                List<DBEgyszerusitettMenetlevel> list = new List<DBEgyszerusitettMenetlevel>();

                _log.Debug("ArchivumJarmuEgyszerusitettMenetlevel");

                var listCeg = new CegRepository(_ri).CegOsszesLekerdezes();

                //céglista makeálása
                var cegLs = new StringBuilder();

                // As in the other methods, -1 takes the place of an empty company list.
                if (listCeg.Count == 0)
                    cegLs.Append("-1");
                else
                {
                    var first = true;
                    foreach (var item in listCeg.OC)
                    {
                        if (!first)
                            cegLs.Append(",");
                        else
                            first = false;

                        cegLs.Append(string.Format("{0}", item.Id));
                    }
                }

                var eszközÉrtékek = new StringBuilder();

                // Produces the same " 10 , 20 " style list as above, here from int ids.
                for (int i = 0; i < listJarmuId.Count; i++)
                {
                    eszközÉrtékek.Append(string.Format(" {0} ", listJarmuId[i]));

                    if (i != listJarmuId.Count - 1)
                        eszközÉrtékek.Append(",");
                }

                string query = "";

                var sbWhere = new StringBuilder();
                sbWhere.Append(string.Format("SELECT t1.id, t1.xml "));
                sbWhere.Append(string.Format(" FROM bizonylat t1 WHERE (t1.ceg_id in ({0}) AND t1.tipus = {1} AND t1.datum_ido >= '{2}' AND t1.datum_ido <= '{3}' AND t1.egyed_id_1 in ({4}) ) ORDER BY t1.datum_ido",
                    cegLs.ToString(), (int)TalsaTix.DatabaseManager.Entities.DBEgyszerusitettMenetlevel.BT, filter.MettolDatumIdo, filter.MeddigDatumIdo, eszközÉrtékek.ToString()));

                query = sbWhere.ToString();

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow item in dt.Rows)
                {

                    DBEgyszerusitettMenetlevel entity = new DBEgyszerusitettMenetlevel();
                    entity.SetIdFromRow(item);
                    entity.SetXMLFromRow(item);

                    list.Add(entity);
                }


                _log.Debug("Ido: {0}", System.Environment.TickCount - timeStart);

                return list;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ArchivumJarmuEgyszerusitettMenetlevel", "Hiba az archívum lekérdezésekor");
            }
        }

        /// <summary>
        /// No id list narrows this query. It returns every DBKimutatasJarmuKullancs3NSHavi.BT
        /// document of the listed companies inside the date range.
        /// </summary>
        public List<DBKimutatasJarmuKullancs3NSHavi> ArchivumJarmuUzemelesiStatisztika(FilterDateTime filter)
        {
            try
            {
                int timeStart = System.Environment.TickCount;

                List<DBKimutatasJarmuKullancs3NSHavi> list = new List<DBKimutatasJarmuKullancs3NSHavi>();

                _log.Debug("ArchivumJarmuUzemelesiStatisztika");

                var listCeg = new CegRepository(_ri).CegOsszesLekerdezes();

                //céglista makeálása
                var cegLs = new StringBuilder();

                if (listCeg.Count == 0)
                    cegLs.Append("-1");
                else
                {
                    var first = true;
                    foreach (var item in listCeg.OC)
                    {
                        if (!first)
                            cegLs.Append(",");
                        else
                            first = false;

                        cegLs.Append(string.Format("{0}", item.Id));
                    }
                }

                string query = "";

                var sbWhere = new StringBuilder();
                sbWhere.Append(string.Format("SELECT t1.id, t1.xml "));
                // Same WHERE clause as the id-filtered methods, minus the egyed_id_1 condition.
                sbWhere.Append(string.Format(" FROM bizonylat t1 WHERE (t1.ceg_id in ({0}) AND t1.tipus = {1} AND t1.datum_ido >= '{2}' AND t1.datum_ido <= '{3}' ) ORDER BY t1.datum_ido",
                    cegLs.ToString(), (int)TalsaTix.DatabaseManager.Entities.DBKimutatasJarmuKullancs3NSHavi.BT, filter.MettolDatumIdo, filter.MeddigDatumIdo));

                query = sbWhere.ToString();

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow item in dt.Rows)
                {

                    DBKimutatasJarmuKullancs3NSHavi entity = new DBKimutatasJarmuKullancs3NSHavi();
                    entity.SetIdFromRow(item);
                    entity.SetXMLFromRow(item);

                    list.Add(entity);
                }


                _log.Debug("Ido: {0}", System.Environment.TickCount - timeStart);

                return list;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ArchivumJarmuUzemelesiStatisztika", "Hiba az archívum lekérdezésekor");
            }
        }

        /// <summary>
        /// Works like ArchivumJarmuUzemelesiStatisztika, but reads documents of type
        /// DBKimutatasVendegKullancs3NSHavi.BT into DBKimutatasVendegKullancs3NSHavi entities.
        /// </summary>
        public List<DBKimutatasVendegKullancs3NSHavi> ArchivumSzemelyJarmuHasznalatiStatisztika(FilterDateTime filter)
        {
            try
            {
                int timeStart = System.Environment.TickCount;

                List<DBKimutatasVendegKullancs3NSHavi> list = new List<DBKimutatasVendegKullancs3NSHavi>();

                _log.Debug("ArchivumSzemelyJarmuHasznalatiStatisztika");

                var listCeg = new CegRepository(_ri).CegOsszesLekerdezes();

                //céglista makeálása
                var cegLs = new StringBuilder();

                if (listCeg.Count == 0)
                    cegLs.Append("-1");
                else
                {
                    var first = true;
                    foreach (var item in listCeg.OC)
                    {
                        if (!first)
                            cegLs.Append(",");
                        else
                            first = false;

                        cegLs.Append(string.Format("{0}", item.Id));
                    }
                }

                string query = "";

                var sbWhere = new StringBuilder();
                sbWhere.Append(string.Format("SELECT t1.id, t1.xml "));
                sbWhere.Append(string.Format(" FROM bizonylat t1 WHERE (t1.ceg_id in ({0}) AND t1.tipus = {1} AND t1.datum_ido >= '{2}' AND t1.datum_ido <= '{3}' ) ORDER BY t1.datum_ido",
                    cegLs.ToString(), (int)TalsaTix.DatabaseManager.Entities.DBKimutatasVendegKullancs3NSHavi.BT, filter.MettolDatumIdo, filter.MeddigDatumIdo));

                query = sbWhere.ToString();

                DataTable dt = _dataProvider.ReadDataTable(query);

                // The rows are already in datum_ido order, so the list keeps that order.
                foreach (DataRow item in dt.Rows)
                {

                    DBKimutatasVendegKullancs3NSHavi entity = new DBKimutatasVendegKullancs3NSHavi();
                    entity.SetIdFromRow(item);
                    entity.SetXMLFromRow(item);

                    list.Add(entity);
                }

                _log.Debug("Ido: {0}", System.Environment.TickCount - timeStart);

                return list;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ArchivumSzemelyJarmuHasznalatiStatisztika", "Hiba az archívum lekérdezésekor");
            }
        }

    }
}
