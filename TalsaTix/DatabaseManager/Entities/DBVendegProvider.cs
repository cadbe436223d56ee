using System;
using System.Collections.Generic;
using System.Threading;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using Babilon.Display;
using FirebirdSql.Data;
using FirebirdSql.Data.FirebirdClient;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// A DBVendeg tábla tárolója
    /// </summary>
    public class DBVendegProvider : EntityBase
    {
        /// <summary>
        /// Statikus változó az Instance singleton implementációjához
        /// </summary>
        private static DBVendegProvider _instance;

        /// <summary>
        /// Aktuális szál kontextusa
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Betöltött DBVendeg tábla sorainak tárolója
        /// </summary>
        private ObservableDictionary<int, DBVendeg> _odVendeg;

        /// <summary>
        /// Le lettek-e kérdezve az összes adat
        /// </summary>
        private bool _isOsszesLekerdezve;

        /// <summary>
        /// Folyamatjelző megjelenítése
        /// </summary>
        public ShowProgressBarDelegate ShowProgressBar;

        /// <summary>
        /// Folyamatjelző bezárása
        /// </summary>
        public CloseProgressBarDelegate CloseProgressBar;

        /// <summary>
        /// Statikus konstruktor, beállítja az _instance-t
        /// </summary>
        static DBVendegProvider()
        {
            // The instance is built on whichever thread first touches the class; that thread's
            // SynchronizationContext is used for every later merge.
            _instance = new DBVendegProvider();
        }

        /// <summary>
        /// Privát konstruktor, csak a statikus konstruktor hozza létre az osztályt
        /// </summary>
        private DBVendegProvider()
        {
            // Null if the class is first touched off the UI thread, and then every _context.Send
            // in the callback fails.
            _context = SynchronizationContext.Current;

            _odVendeg = new ObservableDictionary<int, DBVendeg>();
        }

        /// <summary>
        /// A singleton implementáció egyetlen statikus objektuma
        /// </summary>
        public static DBVendegProvider Instance { get { return _instance; } }

        /// <summary>
        /// Betöltött Vendeg táblasorok tárolója ObservableCollection típusban
        /// </summary>
        public ObservableDictionary<int, DBVendeg> ODVendeg { get { return _odVendeg; } }

        /// <summary>
        /// Alapállapotba hozza az osztályt, mintha most lenne példányosítva
        /// A bejelentkezés kiiktatása miatt alkalmazuk
        /// </summary>
        public void Init()
        {
            // Clears in place so bound views keep the same dictionary; the next GetOsszesVendeg
            // reloads it.
            _odVendeg.Clear();
            _isOsszesLekerdezve = false;
        }

        /// <summary>
        /// Összes Vendeg táblasor lekérdezése
        /// </summary>
        /// <returns></returns>
        public ObservableDictionary<int, DBVendeg> GetOsszesVendeg()
        {
            try
            {
                // True as soon as the load is started, so calls during the load get the not yet
                // filled dictionary.
                if (_isOsszesLekerdezve) return _odVendeg;

                // ShowProgressBar and CloseProgressBar must be assigned before the first load.
                _refreshAsync();
                _isOsszesLekerdezve = true;
                return _odVendeg;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesVendeg", "Hiba a Személyek lekérdezésekor");
                return _odVendeg;
            }
        }

        /// <summary>
        /// Összes DBVendeg lekérdezése
        /// </summary>
        public void RefreshOsszesVendeg()
        {
            try
            {
                // Always reloads; the result is merged into the existing dictionary.
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex) { Program.LogExceptionAndMessageBox(ex, "RefreshOsszesVendeg", "Hiba a Személyek lekérdezésekor"); }
        }

        /// <summary>
        /// Vendeg Id alapján történő lekérdezése
        /// Ha nincs ilyen Id-jű Vendeg, akkor Null-t ad vissza
        /// </summary>
        /// <param name="id">Lekérdezés szempontja, azonosító</param>
        /// <returns></returns>
        public DBVendeg GetVendeg(int id)
        {
            // Looks only in the cache; returns null until the load has finished or if the id is
            // not cached.
            if (_odVendeg.ContainsKey(id)) return _odVendeg[id];
            return null;
        }

        /// <summary>
        /// EGY táblasor frissítése
        /// </summary>
        /// <param name="entity"></param>
        public void RefreshEntity(DBVendeg entity)
        {
            // Ignored before a full load, so the cache is never filled partially and the later
            // fill-by-Add path cannot hit duplicate keys.
            if (_isOsszesLekerdezve)
            {
                if (_odVendeg.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted) _odVendeg.Remove(entity.Id);
                    else
                    {
                        // Refreshed in place so existing references and bindings stay valid.
                        _odVendeg[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    // A deleted row that was never cached needs no action.
                    if (!entity.IsDeleted) _odVendeg.Add(entity.Id, entity);
                }
                // Passed on to DataSources only when a full load has been requested.
                DataSources.Instance.RefreshVendeg(entity);
            }
        }

        #region Frissítő-rutinok
        /// <summary>
        /// Private delegate used with BeginInvoke and EndInvoke for the background load.
        /// </summary>
        private delegate ObservableDictionary<int, DBVendeg> AsyncLekerdezesDelegate();
        /// <summary>
        /// Aszinkron lekérdezés indítása
        /// </summary>
        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate del = _lekerdezes;
            // The delegate goes into the async state so the callback can call EndInvoke on it.
            del.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), del);
            ShowProgressBar("Személyek lekérdezése...", 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Async callback metódus
        /// </summary>
        /// <param name="ar"></param>
        private void RefreshCallbackMethod(IAsyncResult ar)
        {
            // this is to execute on the GUI thread
            SendOrPostCallback sendOrPostCallBack_delegate = delegate(object o)
            {
                try
                {
                    IAsyncResult __ar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate _del = (AsyncLekerdezesDelegate)__ar.AsyncState;
                    // Throws again any exception from the query; the finally block still closes
                    // the progress bar.
                    ObservableDictionary<int, DBVendeg> list = _del.EndInvoke(__ar);
                    List<DBVendeg> sortedList = new List<DBVendeg>(list.Values);
                    INevComparer nevComparer = new INevComparer();
                    // Sorted by name so the initial fill is in name order.
                    sortedList.Sort(nevComparer);
                    // An empty cache is filled by Add; otherwise a merge keeps existing objects so
                    // bindings stay valid.
                    if (ODVendeg.Count == 0)
                    {
                        foreach (DBVendeg ent in sortedList)
                        {
                            ODVendeg.Add(ent.Id, ent);
                        }
                    }
                    else
                    {
                        foreach (DBVendeg ent in sortedList)
                        {
                            if (ODVendeg.ContainsKey(ent.Id)) ODVendeg[ent.Id].Refresh(ent);
                            else ODVendeg.AddSorted(ent.Id, ent, nevComparer);
                        }
                        // Keys are collected first because removing while enumerating Values
                        // throws.
                        List<int> removeKeys = new List<int>();
                        foreach (DBVendeg ent in ODVendeg.Values)
                        {
                            // Cached rows missing from the new result are dropped, e.g. cache
                            // {5,7} and result {7} removes 5.
                            if (!list.ContainsKey(ent.Id)) removeKeys.Add(ent.Id);
                        }
                        foreach (int id in removeKeys)
                        {
                            ODVendeg.Remove(id);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a Személyek lekérdezésekor");
                }
                finally
                {
                    // Matches the ShowProgressBar call in _refreshAsync even if the query failed.
                    CloseProgressBar();
                }
            };
            // Send blocks the pool thread until the UI thread has merged the result.
            _context.Send(sendOrPostCallBack_delegate, ar);
        }

        /// <summary>
        /// Adatok lekérdezése a Vendeg táblából
        /// </summary>
        /// <returns></returns>
        private ObservableDictionary<int, DBVendeg> _lekerdezes()
        {
            ObservableDictionary<int, DBVendeg> list = new ObservableDictionary<int, DBVendeg>();
            // t is never read.
            int t = Environment.TickCount;
            VendegRepository repository = new VendegRepository(DataSources.Instance.CreateRepositoryInfo());
            list = repository.VendegOsszesLekerdezes();
            return list;
        }
        #endregion
    }
}
