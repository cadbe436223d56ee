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
    /// A DBZona tábla tárolója
    /// </summary>
    public class DBZonaProvider : EntityBase
    {
        /// <summary>
        /// Statikus változó az Instance singleton implementációjához
        /// </summary>
        private static DBZonaProvider _instance;

        /// <summary>
        /// Aktuális szál kontextusa
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Betöltött DBZona tábla sorainak tárolója
        /// </summary>
        private ObservableDictionary<int, DBZona> _odZona;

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
        static DBZonaProvider()
        {
            // The instance is built on whichever thread first touches the class, and that thread's
            // context is used for every merge.
            _instance = new DBZonaProvider();
        }

        /// <summary>
        /// Privát konstruktor, csak a statikus konstruktor hozza létre az osztályt
        /// </summary>
        private DBZonaProvider()
        {
            // Null if the class is first touched off the UI thread, and then the callback's Send
            // fails.
            _context = SynchronizationContext.Current;

            _odZona = new ObservableDictionary<int, DBZona>();
        }

        /// <summary>
        /// A singleton implementáció egyetlen statikus objektuma
        /// </summary>
        public static DBZonaProvider Instance { get { return _instance; } }

        /// <summary>
        /// Betöltött Zona táblasorok tárolója ObservableCollection típusban
        /// </summary>
        public ObservableDictionary<int, DBZona> ODZona { get { return _odZona; } }

        /// <summary>
        /// Alapállapotba hozza az osztályt, mintha most lenne példányosítva
        /// A bejelentkezés kiiktatása miatt alkalmazuk
        /// </summary>
        public void Init()
        {
            // Clears in place so bound views keep the same dictionary; the next GetOsszesZona
            // reloads it.
            _odZona.Clear();
            _isOsszesLekerdezve = false;
        }

        /// <summary>
        /// Összes Zona táblasor lekérdezése
        /// </summary>
        /// <returns></returns>
        public ObservableDictionary<int, DBZona> GetOsszesZona()
        {
            try
            {
                // Set when the load is started, so a call during the load returns the partly
                // filled dictionary.
                if (_isOsszesLekerdezve) return ODZona;

                // ShowProgressBar and CloseProgressBar must be assigned before this.
                _refreshAsync();
                _isOsszesLekerdezve = true;
                return ODZona;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesZona", "Hiba a zónák lekérdezésekor");
                return ODZona;
            }
        }

        /// <summary>
        /// Összes DBZona lekérdezése
        /// </summary>
        public void RefreshOsszesZona()
        {
            try
            {
                // Always reloads and merges into the existing dictionary.
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex) { Program.LogExceptionAndMessageBox(ex, "RefreshOsszesZona", "Hiba a zónák lekérdezésekor"); }
        }

        /// <summary>
        /// Zona Id alapján történő lekérdezése
        /// Ha nincs ilyen Id-jű Zona, akkor Null-t ad vissza
        /// </summary>
        /// <param name="id">Lekérdezés szempontja, azonosító</param>
        /// <returns></returns>
        public DBZona GetZona(int id)
        {
            // Looks only in the cache; null before the load has finished or for an unknown id.
            if (_odZona.ContainsKey(id)) return _odZona[id];
            return null;
        }

        /// <summary>
        /// EGY táblasor frissítése
        /// </summary>
        /// <param name="entity"></param>
        public void RefreshEntity(DBZona entity)
        {
            // Single-row changes are ignored until a full load has been requested, so the initial
            // fill cannot hit duplicate keys.
            if (_isOsszesLekerdezve)
            {
                if (_odZona.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted) _odZona.Remove(entity.Id);
                    else
                    {
                        // Refreshed in place to keep existing references valid.
                        _odZona[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    // A deleted row that was never cached is ignored.
                    if (!entity.IsDeleted) _odZona.Add(entity.Id, entity);
                }
            }
        }

        /// <summary>
        /// Delegate whose BeginInvoke runs the query on a thread pool thread.
        /// </summary>
        public delegate ObservableDictionary<int, DBZona> AsyncLekerdezesDelegate();
        /// <summary>
        /// Aszinkron lekérdezés indítása
        /// </summary>
        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate del = _lekerdezes;
            // The delegate is passed as state for the EndInvoke in the callback.
            del.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), del);
            ShowProgressBar("Zónák lekérdezése...", 0, true, "Kérem várjon");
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
                    ObservableDictionary<int, DBZona> list = _del.EndInvoke(__ar);
                    List<DBZona> sortedList = new List<DBZona>(list.Values);
                    INevComparer nevComparer = new INevComparer();
                    sortedList.Sort(nevComparer);
                    // An empty cache is filled in name order by Add; otherwise a merge keeps the
                    // existing objects.
                    if (ODZona.Count == 0)
                    {
                        foreach (DBZona ent in sortedList)
                        {
                            ODZona.Add(ent.Id, ent);
                        }
                    }
                    else
                    {
                        foreach (DBZona ent in sortedList)
                        {
                            if (ODZona.ContainsKey(ent.Id)) ODZona[ent.Id].Refresh(ent);
                            else ODZona.AddSorted(ent.Id, ent, nevComparer);
                        }
                        // Keys are collected first because the dictionary cannot be changed while
                        // enumerating it.
                        List<int> removeKeys = new List<int>();
                        foreach (DBZona ent in ODZona.Values)
                        {
                            // Removes zones the database no longer returns, e.g. cache {1,2} and
                            // result {2} removes 1.
                            if (!list.ContainsKey(ent.Id)) removeKeys.Add(ent.Id);
                        }
                        foreach (int id in removeKeys)
                        {
                            ODZona.Remove(id);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _isOsszesLekerdezve = false;
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a zónák lekérdezésekor");
                }
                finally
                {
                    // Always closes the progress bar opened by _refreshAsync.
                    CloseProgressBar();
                }
            };
            // Blocks the pool thread until the UI thread has merged the result.
            _context.Send(sendOrPostCallBack_delegate, ar);
        }

        /// <summary>
        /// Adatok lekérdezése a Zona táblából
        /// </summary>
        /// <returns></returns>
        private ObservableDictionary<int, DBZona> _lekerdezes()
        {
            ObservableDictionary<int, DBZona> list = new ObservableDictionary<int, DBZona>();
            // t is never read.
            int t = Environment.TickCount;
            ZonaRepository repository = new ZonaRepository(DataSources.Instance.CreateRepositoryInfo());
            list = repository.ZonaOsszesLekerdezes();
            return list;
        }
    }
}
