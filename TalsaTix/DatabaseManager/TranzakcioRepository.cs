/*
 * Builds a guest's visit list for a date and time range from the raw card events in
 * tranzakcio_esemeny. Both public methods run the same pipeline. They combine the filter's date
 * and time parts into range bounds, read at most one event just before the range and all events
 * inside it in time order, drop near-duplicate repeats, then walk the list pairing entries with
 * later exits into DBTranzakcio items. The second method also carries movement reason data from
 * exit events onto the visits. Both join a transaction already open on _dataProvider or run inside
 * one of their own, and commit or roll back only their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaTix.DatabaseManager.Entities;
using System.Data;

namespace TalsaTix.DatabaseManager
{
    public class TranzakcioRepository : ARepository
    {
        /// <summary>
        /// Window in seconds for collapsing repeated events: if an event is followed by one of the
        /// same type no more than this many seconds later, the earlier one is dropped. Example:
        /// entries at 10:00:00 and 10:00:25 leave only the 10:00:25 one, while a second entry at
        /// 10:00:31 would stay.
        /// </summary>
        public const int TRANZAKCIO_ESEMENY_SZURO = 30;

        #region CONSTRUCTOR

        /// <summary>
        /// Passes the repository info on to the ARepository base constructor.
        /// </summary>
        public TranzakcioRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        #endregion

        /// <summary>
        /// Returns the guest's visits for the filter range, oldest first, built from entry, exit
        /// and other events. Zone names come from a left join, so events without a zone still
        /// appear, while the inner joins leave out events whose card or guest row is missing.
        /// </summary>
        public List<DBTranzakcio> TranzakcioLekerdezesVendeghez(FilterDateTime filter, int vendegId)
        {
            bool isTransactionExisted = false;

            try
            {
                // Records whether the caller already holds a transaction; only a transaction
                // opened here is committed or rolled back by this method.
                isTransactionExisted = _dataProvider.IsTransactionOpen;
                if (!isTransactionExisted) _dataProvider.BeginTransaction(true);

                List<DBTranzakcio> resultList = new List<DBTranzakcio>();

                // Takes the calendar day from MettolDatum and the time of day from MettolIdo,
                // dropping any milliseconds. Example: a date part plus 08:30:15 gives that day at
                // 08:30:15.
                DateTime kezdoDatumIdo = new DateTime(
                    filter.MettolDatum.Year, filter.MettolDatum.Month, filter.MettolDatum.Day,
                    filter.MettolIdo.Hours, filter.MettolIdo.Minutes, filter.MettolIdo.Seconds);

                // Built the same way; the in-range query treats this end as inclusive.
                DateTime vegDatumIdo = new DateTime(
                    filter.MeddigDatum.Year, filter.MeddigDatum.Month, filter.MeddigDatum.Day,
                    filter.MeddigIdo.Hours, filter.MeddigIdo.Minutes, filter.MeddigIdo.Seconds);

                List<DBTranzakcioEsemeny> tranzakcioEsemenyList = new List<DBTranzakcioEsemeny>();

                #region KEZDOES ELOTTI, EGY TRANZAKCIO LEKERDEZES

                // Fetches the single latest event before the range start. This lets a visit that
                // was entered before the range, and ends inside it, start from its real entry.
                // An exit there means the guest was outside at the range start, so it is left out.
                // With no earlier event the list starts with the first in-range event.
                string sqlCmd = string.Format(
                    @"select FIRST 1 t1.id, t1.kartya_id, t1.vendeg_id, t1.belepesi_azonosito, t1.tipus, t1.zona_id, 
                        t1.datum_ido,  t2.szam as kartya_szam, t3.nev as vendeg_nev, t4.nev as zona_nev 
                      from tranzakcio_esemeny t1 
                      inner join kartya t2 on (t1.kartya_id = t2.id) 
                      inner join vendeg t3 on (t1.vendeg_id = t3.id) 
                      left join zona t4 on (t1.zona_id = t4.id) 
                      where ((t1.datum_ido < '{0}') and (t1.vendeg_id = {1})) 
                      order by t1.datum_ido desc", kezdoDatumIdo, vendegId);

                // FIRST 1 with descending order yields at most one row, so the loop below runs
                // zero or one time.
                DataTable dt = _dataProvider.ReadDataTable(sqlCmd);

                foreach (DataRow rc in dt.Rows)
                {

                    DBTranzakcioEsemeny entity = new DBTranzakcioEsemeny(rc);
                    if (entity.Tipus != (int)TranzakcioEsemenyTipusEnum.Kilepes) tranzakcioEsemenyList.Add(entity);

                }
                #endregion

                #region KEZDES ES VEG KOZTI TRANZAKCIO_ESEMENYEK LEKERDEZESE

                // Both bounds are inclusive and rows come in ascending time, so appending them
                // after the optional earlier event keeps the whole list chronological, which the
                // duplicate filter and the pairing loop rely on.
                sqlCmd = string.Format(
                    @"select t1.id, t1.kartya_id, t1.vendeg_id, t1.belepesi_azonosito, t1.tipus, t1.zona_id, 
                        t1.datum_ido,  t2.szam as kartya_szam, t3.nev as vendeg_nev, t4.nev as zona_nev 
                      from tranzakcio_esemeny t1 
                      inner join kartya t2 on (t1.kartya_id = t2.id) 
                      inner join vendeg t3 on (t1.vendeg_id = t3.id) 
                      left join zona t4 on (t1.zona_id = t4.id) 
                      where ((t1.datum_ido >= '{0}') and (t1.datum_ido <= '{1}') and (t1.vendeg_id = {2})) 
                      order by t1.datum_ido 
                    ", kezdoDatumIdo, vegDatumIdo, vendegId);

                // Visit being built; null means no visit is open.
                DBTranzakcio tempEntity = null;

                dt = _dataProvider.ReadDataTable(sqlCmd);

                foreach (DataRow rc in dt.Rows)
                {

                    DBTranzakcioEsemeny entity = new DBTranzakcioEsemeny(rc);
                    tranzakcioEsemenyList.Add(entity);

                }

                // Marks the earlier event of each adjacent same-type pair within the window.
                // Marking first and removing afterwards keeps indices stable and compares the
                // original neighbours, so in a run of three entries at 0, 20 and 40 seconds the
                // first two are dropped and the last is kept. The bound Count - 1 makes an empty
                // or single-item list skip the loop. The pre-range event can also be dropped here
                // if an in-range event of the same type follows it closely.
                List<DBTranzakcioEsemeny> temp = new List<DBTranzakcioEsemeny>();
                for (int i = 0; i < tranzakcioEsemenyList.Count - 1; i++)
                {
                    if ((tranzakcioEsemenyList[i].Tipus == tranzakcioEsemenyList[i + 1].Tipus) &&
                        tranzakcioEsemenyList[i].DatumIdo.AddSeconds(TRANZAKCIO_ESEMENY_SZURO) >= tranzakcioEsemenyList[i + 1].DatumIdo)
                    {
                        temp.Add(tranzakcioEsemenyList[i]);
                    }
                }

                foreach (DBTranzakcioEsemeny del in temp) tranzakcioEsemenyList.Remove(del);

                // Pairs events into visits. An entry opens a visit, first closing any open one
                // without an exit. An exit closes the open visit, or forms a one-event visit if
                // none is open. Any other type either opens a visit with no entry time or moves
                // the open visit's end record and time.
                foreach (DBTranzakcioEsemeny item in tranzakcioEsemenyList)
                {
                    if (tempEntity == null)
                    {
                        // Opening event: start and end point at the same record and time until
                        // later events move the end.
                        tempEntity = new DBTranzakcio
                        {
                            KezdoRekordId = item.Id,
                            VegRekordId = item.Id,
                            Kartya = item.Kartya,
                            KezdoDatumIdo = item.DatumIdo,
                            VegDatumIdo = item.DatumIdo
                        };

                        if (item.Tipus == (int)TranzakcioEsemenyTipusEnum.Belepes)
                        {
                            tempEntity.BelepesDatumIdo = item.DatumIdo;
                            tempEntity.BelepesiZona = item.Zona;
                        }
                        else if (item.Tipus == (int)TranzakcioEsemenyTipusEnum.Kilepes)
                        {
                            // An exit with no open visit becomes a complete visit with no entry
                            // time; its end record id is already set by the initializer.
                            tempEntity.KilepesDatumIdo = item.DatumIdo;
                            tempEntity.VegDatumIdo = item.DatumIdo;
                            tempEntity.RefreshIdotartam();

                            resultList.Add(tempEntity);
                            tempEntity = null;
                        }
                    }
                    else
                    {
                        if (item.Tipus == (int)TranzakcioEsemenyTipusEnum.Belepes)
                        {
                            // A second entry with no exit between them ends the current visit at
                            // its last recorded event and starts a new one.
                            tempEntity.RefreshIdotartam();
                            resultList.Add(tempEntity);

                            tempEntity = new DBTranzakcio
                            {
                                Kartya = item.Kartya,
                                KezdoDatumIdo = item.DatumIdo,
                                VegDatumIdo = item.DatumIdo,
                                KezdoRekordId = item.Id,
                                VegRekordId = item.Id,
                                BelepesDatumIdo = item.DatumIdo,
                                BelepesiZona = item.Zona
                            };
                        }
                        else if (item.Tipus == (int)TranzakcioEsemenyTipusEnum.Kilepes)
                        {
                            tempEntity.KilepesDatumIdo = item.DatumIdo;
                            tempEntity.VegDatumIdo = item.DatumIdo;
                            tempEntity.VegRekordId = item.Id;

                            tempEntity.RefreshIdotartam();

                            resultList.Add(tempEntity);
                            tempEntity = null;
                        }
                        else
                        {
                            // Other event types only move the visit's end forward; they never
                            // close it.
                            tempEntity.VegRekordId = item.Id;
                            tempEntity.VegDatumIdo = item.DatumIdo;
                        }
                    }
                }
                // A visit still open when the events run out, such as a guest still inside at the
                // range end, is returned without an exit.
                if (tempEntity != null)
                {
                    tempEntity.RefreshIdotartam();
                    resultList.Add(tempEntity);
                }

                #endregion
                // Commits only a transaction opened here; a caller's transaction stays open.
                if (!isTransactionExisted) _dataProvider.Commit();

                return resultList;
            }
            catch (Exception ex)
            {
                // Rolls back only its own transaction, then throws what _exceptionHandling
                // returns, passing the method name and message.
                if (!isTransactionExisted) _dataProvider.Rollback();

                throw _exceptionHandling(ex, "TranzakcioLekerdezesVendeghez", "Hiba a tranzakciók lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Same visit building as TranzakcioLekerdezesVendeghez, but joins mozgas_jogcim instead of
        /// zona. Visits therefore carry no entry zone and instead record the reason id, name and
        /// colour of the exit that closes them.
        /// </summary>
        public List<DBTranzakcio> TranzakcioLekerdezesVendeghezMozgasJogcimmel(FilterDateTime filter, int vendegId)
        {
            bool isTransactionExisted = false;

            try
            {
                isTransactionExisted = _dataProvider.IsTransactionOpen;
                if (!isTransactionExisted) _dataProvider.BeginTransaction(true);

                List<DBTranzakcio> resultList = new List<DBTranzakcio>();
                
                DateTime kezdoDatumIdo = new DateTime(
                    filter.MettolDatum.Year, filter.MettolDatum.Month, filter.MettolDatum.Day,
                    filter.MettolIdo.Hours, filter.MettolIdo.Minutes, filter.MettolIdo.Seconds);

                DateTime vegDatumIdo = new DateTime(
                    filter.MeddigDatum.Year, filter.MeddigDatum.Month, filter.MeddigDatum.Day,
                    filter.MeddigIdo.Hours, filter.MeddigIdo.Minutes, filter.MeddigIdo.Seconds);

                List<DBTranzakcioEsemeny> tranzakcioEsemenyList = new List<DBTranzakcioEsemeny>();

                #region KEZDOES ELOTTI, EGY TRANZAKCIO LEKERDEZES

                string sqlCmd = string.Format(
                    @"select FIRST 1 t1.id, t1.kartya_id, t1.vendeg_id, t1.belepesi_azonosito, t1.tipus, t1.zona_id, 
                        t1.datum_ido,  t1.mozgas_jogcim_id, t4.nev as mozgas_jogcim_nev, t4.szin as mozgas_jogcim_szin, t2.szam as kartya_szam, t3.nev as vendeg_nev 
                      from tranzakcio_esemeny t1 
                      inner join kartya t2 on (t1.kartya_id = t2.id) 
                      inner join vendeg t3 on (t1.vendeg_id = t3.id) 
                      left join mozgas_jogcim t4 on (t1.mozgas_jogcim_id = t4.id) 
                      where ((t1.datum_ido < '{0}') and (t1.vendeg_id = {1})) 
                      order by t1.datum_ido desc", kezdoDatumIdo, vendegId);

                DataTable dt = _dataProvider.ReadDataTable(sqlCmd);

                foreach (DataRow rc in dt.Rows)
                {
                    DBTranzakcioEsemeny entity = new DBTranzakcioEsemeny(rc);

                    // The reason columns are read onto the event by separate calls after the
                    // constructor; the filter below and the exit fields of the visits need them.
                    entity.SetMozgasJogcimIdFromRow(rc);
                    entity.SetMozgasJogcimNevFromRow(rc);
                    entity.SetMozgasJogcimSzinFromRow(rc);

                    // An exit without a reason (or with the unused one) means the guest was outside
                    // at the range start, so it is left out. An exit with a reason stays, as
                    // DBTranzakcio.CreateTranzakcioListMozgasJogcimmel builds its reason period from
                    // it, which may run into the range.
                    if (entity.Tipus != (int)TranzakcioEsemenyTipusEnum.Kilepes
                        || (entity.MozgasJogcimId != DBMozgasJogcim.KILEPES.Id && entity.MozgasJogcimId != DBMozgasJogcim.NINCS_JOGCIM.Id))
                        tranzakcioEsemenyList.Add(entity);

                }
                #endregion

                #region KEZDES ES VEG KOZTI TRANZAKCIO_ESEMENYEK LEKERDEZESE

                sqlCmd = string.Format(
                    @"select t1.id, t1.kartya_id, t1.vendeg_id, t1.belepesi_azonosito, t1.tipus, t1.zona_id, 
                        t1.datum_ido,  t1.mozgas_jogcim_id, t4.nev as mozgas_jogcim_nev, t4.szin as mozgas_jogcim_szin, t2.szam as kartya_szam, t3.nev as vendeg_nev 
                      from tranzakcio_esemeny t1 
                      inner join kartya t2 on (t1.kartya_id = t2.id) 
                      inner join vendeg t3 on (t1.vendeg_id = t3.id) 
                      left join mozgas_jogcim t4 on (t1.mozgas_jogcim_id = t4.id) 
                      where ((t1.datum_ido >= '{0}') and (t1.datum_ido <= '{1}') and (t1.vendeg_id = {2})) 
                      order by t1.datum_ido 
                    ", kezdoDatumIdo, vegDatumIdo, vendegId);

                DBTranzakcio tempEntity = null;

                dt = _dataProvider.ReadDataTable(sqlCmd);

                foreach (DataRow rc in dt.Rows)
                {

                    DBTranzakcioEsemeny entity = new DBTranzakcioEsemeny(rc);

                    entity.SetMozgasJogcimIdFromRow(rc);
                    entity.SetMozgasJogcimNevFromRow(rc);
                    entity.SetMozgasJogcimSzinFromRow(rc);

                    tranzakcioEsemenyList.Add(entity);

                }
                // Only type and time are compared, so two exits with different reasons within the
                // window collapse to the later one and its reason.
                List<DBTranzakcioEsemeny> temp = new List<DBTranzakcioEsemeny>();
                for (int i = 0; i < tranzakcioEsemenyList.Count - 1; i++)
                {
                    if ((tranzakcioEsemenyList[i].Tipus == tranzakcioEsemenyList[i + 1].Tipus) 
                        && tranzakcioEsemenyList[i].DatumIdo.AddSeconds(TRANZAKCIO_ESEMENY_SZURO) >= tranzakcioEsemenyList[i + 1].DatumIdo)
                    {
                        temp.Add(tranzakcioEsemenyList[i]);
                    }
                }

                foreach (DBTranzakcioEsemeny del in temp) tranzakcioEsemenyList.Remove(del);

                foreach (DBTranzakcioEsemeny item in tranzakcioEsemenyList)
                {
                    if (tempEntity == null)
                    {
                        tempEntity = new DBTranzakcio
                        {
                            KezdoRekordId = item.Id,
                            VegRekordId = item.Id,
                            Kartya = item.Kartya,
                            KezdoDatumIdo = item.DatumIdo,
                            VegDatumIdo = item.DatumIdo
                        };

                        if (item.Tipus == (int)TranzakcioEsemenyTipusEnum.Belepes)
                        {
                            tempEntity.BelepesDatumIdo = item.DatumIdo;
                        }
                        else if (item.Tipus == (int)TranzakcioEsemenyTipusEnum.Kilepes)
                        {
                            tempEntity.KilepesDatumIdo = item.DatumIdo;
                            tempEntity.VegDatumIdo = item.DatumIdo;

                            // A one-event exit visit still carries its reason, so reason-based
                            // listings can show it.
                            tempEntity.KilepesMozgasJogcimId = item.MozgasJogcimId;
                            tempEntity.KilepesMozgasJogcimNev = item.MozgasJogcimNev;
                            tempEntity.KilepesMozgasJogcimSzin = item.MozgasJogcimSzin;

                            tempEntity.RefreshIdotartam();

                            resultList.Add(tempEntity);
                            tempEntity = null;
                        }
                    }
                    else
                    {
                        if (item.Tipus == (int)TranzakcioEsemenyTipusEnum.Belepes)
                        {
                            tempEntity.RefreshIdotartam();
                            resultList.Add(tempEntity);

                            tempEntity = new DBTranzakcio
                            {
                                Kartya = item.Kartya,
                                KezdoDatumIdo = item.DatumIdo,
                                VegDatumIdo = item.DatumIdo,
                                KezdoRekordId = item.Id,
                                VegRekordId = item.Id,
                                BelepesDatumIdo = item.DatumIdo
                            };
                        }
                        else if (item.Tipus == (int)TranzakcioEsemenyTipusEnum.Kilepes)
                        {
                            tempEntity.KilepesDatumIdo = item.DatumIdo;
                            tempEntity.VegDatumIdo = item.DatumIdo;
                            tempEntity.VegRekordId = item.Id;

                            // The closing exit's reason becomes the visit's reason; visits ended
                            // by a new entry or by running out of events keep none.
                            tempEntity.KilepesMozgasJogcimId = item.MozgasJogcimId;
                            tempEntity.KilepesMozgasJogcimNev = item.MozgasJogcimNev;
                            tempEntity.KilepesMozgasJogcimSzin = item.MozgasJogcimSzin;

                            tempEntity.RefreshIdotartam();

                            resultList.Add(tempEntity);
                            tempEntity = null;
                        }
                        else
                        {
                            tempEntity.VegRekordId = item.Id;
                            tempEntity.VegDatumIdo = item.DatumIdo;
                        }
                    }
                }
                // A visit left open is added the same way as in the first method.
                if (tempEntity != null)
                {
                    tempEntity.RefreshIdotartam();
                    resultList.Add(tempEntity);
                }

                #endregion

                if (!isTransactionExisted) _dataProvider.Commit();

                return resultList;
            }
            catch (Exception ex)
            {
                if (!isTransactionExisted) _dataProvider.Rollback();

                throw _exceptionHandling(ex, "TranzakcioLekerdezesVendeghezMozgasJogcimmel", "Hiba a tranzakciók lekérdezésekor", null);
            }
        }

    }
}
