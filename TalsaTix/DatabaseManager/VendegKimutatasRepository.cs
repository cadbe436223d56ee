/*
 * Builds guest reports: the guests in a set of groups, worked hours and days per guest from their
 * transactions, a corrected working time based on a template and calendar, and guests' last known
 * zone. Each method reads through _dataProvider or TranzakcioRepository, shapes the rows into
 * report objects, and on any exception rethrows the result of _exceptionHandling. The working-time
 * methods take a guest from the first method's result, since they use its Id, Nev and
 * VendegCsoport.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
namespace TalsaTix.DatabaseManager
{
    public class VendegKimutatasRepository : ARepository
    {
        public VendegKimutatasRepository(IRepositoryInfo ri) : base(ri)
        { }


        /// <summary>
        /// Returns live guests, with name and group, whose live group is among the given groups.
        /// </summary>
        public List<DBVendeg> VendegIdLekerdezesVendegCsoportokhoz(List<DBVendegCsoport> list)
        {
            try
            {
                List<DBVendeg> listVendeg = new List<DBVendeg>();
                StringBuilder builder = new StringBuilder();
                // Builds the group filter with its trailing AND; for groups 4 and 7 the text is
                // "(t1.vendeg_csoport_id IN (4, 7)) AND". For an empty list the builder stays
                // empty, the query filters only on the guests' d and s, and guests of every live
                // group are returned.
                for (int i = 0; i < list.Count; i++)
                {
                    if (i == 0)
                        builder.Append("(t1.vendeg_csoport_id IN (");
                    builder.Append(string.Format("{0}", list[i].Id.ToString()));

                    if (i == list.Count - 1)
                        builder.Append(")) AND");
                    else
                        builder.Append(", ");

                }

                // Vendégek lekérdezése
                string com = string.Format("select t1.id, t1.nev, t1.vendeg_csoport_id, t3.nev as vendeg_csoport_nev  from vendeg t1  inner join vendeg_csoport t3 on (t1.vendeg_csoport_id = t3.id and t3.d = 0)  where {0} (t1.d = 0) and (t1.s = 0)", builder.ToString());
                DataTable dtTable = _dataProvider.ReadDataTable(com);

                foreach (DataRow row in dtTable.Rows)
                {
                    int id = int.Parse(row["ID"].ToString());
                    DBVendeg p = new DBVendeg();
                    p.Id = id;
                    p.SetNevFromRow(row);
                    p.SetVendegCsoportFromRow(row);
                    listVendeg.Add(p);
                }

                return listVendeg;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegIdLekerdezesVendegCsoportokhoz", "Hiba a VendegIdLekerdezesVendegCsoportokhoz eljárásban", null);
            }
        }

        /// <summary>
        /// Sums the hours of a guest's transactions in the filter period and counts the distinct
        /// calendar days they touch.
        /// </summary>
        public DBMunkaido MunkaidoLekerdezesVendegId(FilterDateTime filter, DBVendeg vendeg)
        {
            try
            {
                List<DBTranzakcio> listTranzakcio = new TranzakcioRepository(_ri).TranzakcioLekerdezesVendeghez(filter, vendeg.Id);

                DBMunkaido munkaido = new DBMunkaido();
                List<string> listNap = new List<string>();
                foreach (DBTranzakcio item in listTranzakcio)
                {
                    // Hours are added as fractions, so a 90-minute transaction adds 1.5.
                    munkaido.LedolgozottOrakSzama += item.Idotartam.TotalHours;

                    // Days are tracked as "year-month-day" text keys, and listNap keeps each key
                    // once.
                    string nap = string.Format("{0}-{1}-{2}", item.KezdoDatumIdo.Year, item.KezdoDatumIdo.Month, item.KezdoDatumIdo.Day);
                    if (listNap.Contains(nap) == false)
                        listNap.Add(nap);

                    // A transaction crossing midnight also counts every following day up to its
                    // end date. One starting on day 3 at 22:00 and ending on day 4 at 06:00 adds
                    // the keys for day 3 and day 4, so it counts as two days.
                    if (item.KezdoDatumIdo.DayOfYear != item.VegDatumIdo.DayOfYear)
                    {
                        for (DateTime a = item.KezdoDatumIdo.AddDays(1); a.Date <= item.VegDatumIdo.Date; a = a.AddDays(1))
                        {
                            string nap2 = string.Format("{0}-{1}-{2}", a.Year, a.Month, a.Day);
                            if (listNap.Contains(nap2) == false)
                                listNap.Add(nap2);
                        }
                    }

                }
                // The day count is the number of distinct keys, so several transactions on the
                // same day count once.
                munkaido.LedolgozottNapokSzama = listNap.Count;
                munkaido.Vendeg = vendeg;
                munkaido.ListTranzakcio = listTranzakcio;
                return munkaido;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MunkaidoLekerdezesVendegId", "Hiba a munkaidő lekérdezésekor", null);
            }
        }


        /// <summary>
        /// Same hour and day totals as MunkaidoLekerdezesVendegId, but computed from the
        /// transactions returned by the query that includes the movement title.
        /// </summary>
        public DBMunkaido MunkaidoLekerdezesVendegIdMozgasJogcimmel(FilterDateTime filter, DBVendeg vendeg)
        {
            try
            {
                List<DBTranzakcio> listTranzakcio = new TranzakcioRepository(_ri).TranzakcioLekerdezesVendeghezMozgasJogcimmel(filter, vendeg.Id);

                SavVendegTranzakciok savTran = SavVendegTranzakciok.CreateSavFromTranzakciok(vendeg, listTranzakcio);

                DBMunkaido munkaido = new DBMunkaido();
                List<string> listNap = new List<string>();
                foreach (DBTranzakcio item in listTranzakcio)
                {
                    munkaido.LedolgozottOrakSzama += item.Idotartam.TotalHours;

                    string nap = string.Format("{0}-{1}-{2}", item.KezdoDatumIdo.Year, item.KezdoDatumIdo.Month, item.KezdoDatumIdo.Day);
                    if (listNap.Contains(nap) == false)
                        listNap.Add(nap);

                    if (item.KezdoDatumIdo.DayOfYear != item.VegDatumIdo.DayOfYear)
                    {
                        for (DateTime a = item.KezdoDatumIdo.AddDays(1); a.Date <= item.VegDatumIdo.Date; a = a.AddDays(1))
                        {
                            string nap2 = string.Format("{0}-{1}-{2}", a.Year, a.Month, a.Day);
                            if (listNap.Contains(nap2) == false)
                                listNap.Add(nap2);
                        }
                    }

                }
                munkaido.LedolgozottNapokSzama = listNap.Count;
                munkaido.Vendeg = vendeg;
                munkaido.ListTranzakcio = listTranzakcio;
                return munkaido;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MunkaidoLekerdezesVendegIdMozgasJogcimmel", "Hiba a munkaidő lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Computes a guest's corrected working time: the raw transactions are first rebuilt by
        /// movement title up to the filter end, then grouped per guest and corrected against the
        /// working-time template and calendar.
        /// </summary>
        public DBKimutatasKorrigaltMunkaido KorrigaltMunkaidoLekerdezesVendegIdMozgasJogcimmel(FilterDateTime filter, DBVendeg vendeg, DBMunkaidoSablon ms, ObservableDictionary<DateTime, DBKalendar> odKalendar)
        {
            try
            {
                List<DBTranzakcio> listTranzakcio = new TranzakcioRepository(_ri).TranzakcioLekerdezesVendeghezMozgasJogcimmel(filter, vendeg.Id);
                // The filter's end time is passed so the rebuilt list is bounded by the report
                // period.
                List<DBTranzakcio> listTranzakcioKorrigaltAid = DBTranzakcio.CreateTranzakcioListMozgasJogcimmel(listTranzakcio, filter.MeddigDatumIdo);
                DBKimutatasKorrigaltMunkaido kkm = new DBKimutatasKorrigaltMunkaido();
                SavVendegTranzakciok savTran = SavVendegTranzakciok.CreateSavFromTranzakciok(vendeg, listTranzakcioKorrigaltAid);
                SavVendegTranzakciok korrTran = SavVendegTranzakciok.CreateKorrigaltTranzakcioListMozgasJogcimmel(savTran, ms, odKalendar);
                // The reported total comes from the corrected set, while ListTranzakcio keeps the
                // raw transactions for display.
                kkm.KorrigaltMunkaido = korrTran.GetSumIdotartam();
                kkm.ListTranzakcio = listTranzakcio;
                kkm.SavVendegTranzakciokKorrigalt = korrTran;
                kkm.VendegId = vendeg.Id;
                kkm.VendegNev = vendeg.Nev;
                kkm.VendegCsoportNev = vendeg.VendegCsoport.Nev;


                return kkm;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KorrigaltMunkaidoLekerdezesVendegIdMozgasJogcimmel", "Hiba a munkaidő lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns each guest's last known location, ordered by the time of the last transaction.
        /// An empty zone list returns every row; otherwise rows are filtered in memory by zone id.
        /// </summary>
        public List<DBVendegTartozkodasHely> VendegTartozkodasiHelyLekerdezes(List<int> listZona)
        {
            try
            {
                List<DBVendegTartozkodasHely> listTartozkodasHely = new List<DBVendegTartozkodasHely>();

                string com = string.Format("select t1.id as vendeg_id, t1.vendeg_nev, t1.utolso_tr_e_datum_ido as datum_ido, t1.zona_id, t1.zona_nev  FROM VW_VENDEG_TARTOZKODASI_HELY t1 order by t1.utolso_tr_e_datum_ido ");
                if (listZona.Count == 0)
                {
                    DataTable dtTable = _dataProvider.ReadDataTable(com);
                    
                    foreach (DataRow row in dtTable.Rows)
                    {
                        DBVendegTartozkodasHely vtzh = new DBVendegTartozkodasHely(row);
                        listTartozkodasHely.Add(vtzh);
                    }
                }
                else
                {
                    // When the KULTER zone is requested, zone id 0 is accepted too. The value is
                    // added to the caller's own list, which therefore holds 0 after the call.
                    if (listZona.Contains(DBZona.KULTER.Id))
                        listZona.Add(0);

                    DataTable dtTable = _dataProvider.ReadDataTable(com);
                    foreach (DataRow row in dtTable.Rows)
                    {
                        DBVendegTartozkodasHely vtzh = new DBVendegTartozkodasHely(row);
                        // Rows whose zone is not in the list are skipped after reading, since the
                        // query itself has no zone condition.
                        if (listZona.Contains(vtzh.ZonaId))
                            listTartozkodasHely.Add(vtzh);
                    }
                }

                return listTartozkodasHely;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegTartozkodasiHelyLekerdezes", "Hiba az VendegTartozkodasiHelyLekerdezes eljárásban", null);
            }
        }

    }
}
