/*
 * Keeps in-memory, id-keyed caches of route nodes loaded from the database, and fills them on a
 * background thread so the caller's thread is not blocked. GetOsszesUtvonalCsomopont and
 * RefreshOsszesUtvonalCsomopont start the full query through _refreshAsync. RefreshCallbackMethod
 * then marshals the result onto the captured SynchronizationContext and merges it into the one
 * long-lived dictionary that callers already hold. NemStartLekerdezesAsync and
 * SzabadLekerdezesAsync work the same way but fill their own dictionaries by clearing and
 * reloading them. ShowProgressBar and CloseProgressBar must be assigned before any query starts.
 */
namespace TalsaTix.DatabaseManager.Entities {
    using System.Collections.Generic;
    using System;
    using Babilon.Display;
    using TalsaTix.Classes;
    using TalsaTix.Interfaces;
    using System.Threading;

    /// <summary>
    /// Provider of DBEszkozUtvonalCsomopont entities
    /// </summary>
    public class DBEszkozUtvonalCsomopontProvider : EntityBase {

        /// <summary>
        /// Takes no arguments and returns a new id-keyed dictionary. BeginInvoke and EndInvoke use
        /// it to run a repository query on another thread and bring the result back.
        /// </summary>
        public delegate ObservableDictionary<int, DBEszkozUtvonalCsomopont> AsyncLekerdezesDelegate();

        private static DBEszkozUtvonalCsomopontProvider _instance;

        /// <summary>
        /// Creates the single instance the first time the class is touched, so the private
        /// constructor captures the context of whichever thread that is.
        /// </summary>
        static DBEszkozUtvonalCsomopontProvider() {
            _instance = new DBEszkozUtvonalCsomopontProvider();
        }

        /// <summary>
        /// Each callback passes its update through Send on this context, so the dictionaries are
        /// changed only on that thread.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// This same instance is handed to callers and kept for the provider's whole life, which is
        /// why Init and the merge change its contents rather than replace it.
        /// </summary>
        private ObservableDictionary<int, DBEszkozUtvonalCsomopont> _odUtvonalCsomopont;
        /// <summary>
        /// Holds the non-start query result. It is cleared and refilled by its own callback and is
        /// never merged with the main cache.
        /// </summary>
        private    ObservableDictionary<int, DBEszkozUtvonalCsomopont> _odUtvonalCsomopontNemStart = new ObservableDictionary<int, DBEszkozUtvonalCsomopont>();
        private ObservableDictionary<int, DBEszkozUtvonalCsomopont> _odUtvonalCsomopontSzabad = new ObservableDictionary<int, DBEszkozUtvonalCsomopont>();


        /// <summary>
        /// This flag is set as soon as a full query has been started, not when it finishes. It
        /// controls whether GetOsszesUtvonalCsomopont queries again and whether RefreshEntity acts
        /// at all.
        /// </summary>
        private bool _isOsszesLekerdezve = false;


        /// <summary>
        /// Both delegates are invoked with no null check, once for every query started and
        /// finished.
        /// </summary>
        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;
        
      
                   
       
        /// <summary>
        /// Empty constructor (Use Instance)
        /// </summary>
        private DBEszkozUtvonalCsomopontProvider() {
            _context = SynchronizationContext.Current;
            _odUtvonalCsomopont = new ObservableDictionary<int, DBEszkozUtvonalCsomopont>();
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static DBEszkozUtvonalCsomopontProvider Instance {
            get {
                return _instance;
            }
        }


        public ObservableDictionary<int, DBEszkozUtvonalCsomopont> ODUtvonalCsomopont {
            get { return _odUtvonalCsomopont; }
        }


        /// <summary>
        /// Empties only the main cache and clears the flag, so the next GetOsszesUtvonalCsomopont
        /// runs a new query. The non-start and free dictionaries are left as they are.
        /// </summary>
        public void Init() {
            _odUtvonalCsomopont.Clear();
            _isOsszesLekerdezve = false;
           
        }



        /// <summary>
        /// Returns at once. On the first call it starts the background query and hands back the
        /// live dictionary, which may still be empty and is filled later when the callback runs.
        /// </summary>
        public ObservableDictionary<int, DBEszkozUtvonalCsomopont> GetOsszesUtvonalCsomopont() {
            try {
              
                if (_isOsszesLekerdezve) return _odUtvonalCsomopont;
                _refreshAsync();
                // This line is reached only if starting the query and showing the progress bar did
                // not throw. Otherwise the flag stays false and the next call tries again.
                _isOsszesLekerdezve = true;
                return _odUtvonalCsomopont;
            }
            catch (Exception ex) {
                // This catch sees only failures that happen while the query is being started.
                // Failures inside the query itself come out of EndInvoke in RefreshCallbackMethod.
                Program.LogExceptionAndMessageBox(ex, "GetOsszesUtvonalCsomopont", "Hiba az útvonal csomópontok lekérdezésekor", null);
                return _odUtvonalCsomopont;
            }
        }



        /// <summary>
        /// Starts a new query whatever the flag says. The result is merged into the existing
        /// dictionary, so references that callers hold stay valid.
        /// </summary>
        public void RefreshOsszesUtvonalCsomopont() {
            try {
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesUtvonalCsomopont", "Hiba az útvonal csomópontok lekérdezésekor", null);
            }
        }



        /// <summary>
        /// Looks the id up in the main cache only. It returns null when the id is absent, which
        /// includes the time before the first query's results have been merged.
        /// </summary>
        public DBEszkozUtvonalCsomopont GetUtvonalCsomopont(int id) {

            if (_odUtvonalCsomopont.ContainsKey(id))
                return _odUtvonalCsomopont[id];

            return null;

        }

        
        /// <summary>
        /// Does nothing until a full query has been requested. After that, a deleted entity is
        /// removed if cached and ignored if not. A live cached one is updated through Refresh on
        /// the cached object. A new live one is added with Add rather than AddSorted.
        /// </summary>
        public void RefreshEntity(DBEszkozUtvonalCsomopont entity) {
            if (_isOsszesLekerdezve) {
                if (_odUtvonalCsomopont.ContainsKey(entity.Id)) {
                    if (entity.IsDeleted)
                        _odUtvonalCsomopont.Remove(entity.Id);
                    else {
                        _odUtvonalCsomopont[entity.Id].Refresh(entity);

                    }
                } else {
                    if (!entity.IsDeleted)
                        _odUtvonalCsomopont.Add(entity.Id, entity);
                }
            }

        }




        /// <summary>
        /// Runs on the background thread with a new repository for each call. The empty dictionary
        /// created first is replaced by the repository's result.
        /// </summary>
        private ObservableDictionary<int, DBEszkozUtvonalCsomopont> _lekerdezes() {
            ObservableDictionary<int, DBEszkozUtvonalCsomopont> entities = new ObservableDictionary<int, DBEszkozUtvonalCsomopont>();



            EszkozUtvonalCsomopontRepository repository = new EszkozUtvonalCsomopontRepository(DataSources.Instance.CreateRepositoryInfo());

            entities = repository.EszkozUtvonalCsomopontOsszesLekerdezes();

            return entities;


        }



        private void _refreshAsync() {
            
            AsyncLekerdezesDelegate caller = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is passed as the async state so the callback can call EndInvoke on the
            // same instance.
            caller.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), caller);
            ShowProgressBar(string.Format("Útvonal ellenőrzőpontok lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the background thread when the query ends. The actual work is wrapped in d and
        /// run on the captured context.
        /// </summary>
        private void RefreshCallbackMethod(IAsyncResult ar) {
            SendOrPostCallback d = delegate(object o) {
                try {
                    IAsyncResult result = (IAsyncResult)o;

                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)result.AsyncState;
                    // EndInvoke rethrows any exception raised in _lekerdezes, so a failed query
                    // lands in the catch below.
                    ObservableDictionary<int, DBEszkozUtvonalCsomopont> entities = caller.EndInvoke(result);

                    List<DBEszkozUtvonalCsomopont> rows = new List<DBEszkozUtvonalCsomopont>(entities.Values);

                    INevComparer sorter = new INevComparer();


                    // Sorting here means that when the cache starts empty, the plain Add loop
                    // inserts entries in comparer order.
                    rows.Sort(sorter);


                   

                    if (ODUtvonalCsomopont.Count == 0) {
                        foreach (DBEszkozUtvonalCsomopont utvonalCsomopont in rows) {
                           
                            ODUtvonalCsomopont.Add(utvonalCsomopont.Id, utvonalCsomopont);
                        }
                    } else {
                        // Merges the result. For example, if the cache holds ids 1, 2, 3 and the
                        // query returns 2, 3, 4, then 2 and 3 are refreshed in place, 4 is added
                        // with AddSorted, and 1 is removed further down.
                        foreach (DBEszkozUtvonalCsomopont utvonalCsomopont in rows) {
                           

                            if (ODUtvonalCsomopont.ContainsKey(utvonalCsomopont.Id))
                                ODUtvonalCsomopont[utvonalCsomopont.Id].Refresh(utvonalCsomopont);
                            else
                                ODUtvonalCsomopont.AddSorted(utvonalCsomopont.Id, utvonalCsomopont,sorter);
                        }

                        // Stale keys are collected first and removed afterwards because removing
                        // entries while enumerating Values would break the enumeration.
                        List<int> keys = new List<int>();

                        foreach (DBEszkozUtvonalCsomopont utvonalCsomopont in ODUtvonalCsomopont.Values) {
                            if (!entities.ContainsKey(utvonalCsomopont.Id))
                                keys.Add(utvonalCsomopont.Id);
                        }

                        foreach (int key in keys) {
                            ODUtvonalCsomopont.Remove(key);
                        }
                    }
                } catch (Exception ex) {
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba az útvonal csomópontok lekérdezésekor", null);
                } finally {
                    // Closes the progress bar whether the merge succeeded or failed.
                    CloseProgressBar();
                }
            };

            // Send blocks the background thread until d has finished on the context thread.
            _context.Send(d, ar);
        }


       
//-------------------------------------------------------------------------------------------------


        /// <summary>
        /// Nem kezdő útvonal ellenőrzőpont lekérdezés
        /// </summary>
        public ObservableDictionary<int, DBEszkozUtvonalCsomopont> NemStartLekerdezesAsync() {
            // Returns the same dictionary on every call, still holding its old contents, before
            // the new query completes.
            AsyncLekerdezesDelegate caller = new AsyncLekerdezesDelegate(_lekerdezesNemStart);
            caller.BeginInvoke(new AsyncCallback(NemStartLekerdezeesCallbackMethod), caller);
            ShowProgressBar(string.Format("Nem kezdő útvonal ellenőrzőpontok lekérdezése..."), 100, true, "Kérem várjon");
            return _odUtvonalCsomopontNemStart;

        }


        private void NemStartLekerdezeesCallbackMethod(IAsyncResult ar) {
            SendOrPostCallback d = delegate(object o) {
                try {
                    IAsyncResult result = (IAsyncResult)o;

                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)result.AsyncState;
                    ObservableDictionary<int, DBEszkozUtvonalCsomopont> entities = caller.EndInvoke(result);

                    List<DBEszkozUtvonalCsomopont> rows = new List<DBEszkozUtvonalCsomopont>(entities.Values);

                    INevComparer sorter = new INevComparer();


                    rows.Sort(sorter);

                    
                    // The dictionary is cleared and refilled rather than merged, so objects are
                    // replaced, not refreshed. If EndInvoke throws, this line is never reached and
                    // the previous contents remain.
                    _odUtvonalCsomopontNemStart.Clear();
                    foreach (DBEszkozUtvonalCsomopont utvonalCsomopont in rows) {

                        _odUtvonalCsomopontNemStart.Add(utvonalCsomopont.Id, utvonalCsomopont);
                    }

                } catch (Exception ex) {
                    Program.LogExceptionAndMessageBox(ex, "NemStartLekerdezeesCallbackMethod", "Hiba a nem kezdő útvonal csomópontok lekérdezésekor", null);
                } finally {
                    CloseProgressBar();
                }
            };

            _context.Send(d, ar);
        }

        private ObservableDictionary<int, DBEszkozUtvonalCsomopont> _lekerdezesNemStart() {
            ObservableDictionary<int, DBEszkozUtvonalCsomopont> entities = new ObservableDictionary<int, DBEszkozUtvonalCsomopont>();

            EszkozUtvonalCsomopontRepository repository = new EszkozUtvonalCsomopontRepository(DataSources.Instance.CreateRepositoryInfo());

            entities = repository.EszkozUtvonalCsomopontOsszesNemStartLekerdezes();

            return entities;
        }


//  SZABAD
// ----------------------------------------------------------------------------------------------------------------------



             /// <summary>
        /// Nem használt útvonal ellenőrzőpont lekérdezés
        /// </summary>
        public ObservableDictionary<int, DBEszkozUtvonalCsomopont> SzabadLekerdezesAsync() {
            // Works like NemStartLekerdezesAsync but fills the free-node dictionary from its own
            // repository query.
            AsyncLekerdezesDelegate caller = new AsyncLekerdezesDelegate(_lekerdezesSzabad);
            caller.BeginInvoke(new AsyncCallback(SzabadLekerdezeesCallbackMethod), caller);
            ShowProgressBar(string.Format("Nem használt útvonal ellenőrzőpontok lekérdezése..."), 100, true, "Kérem várjon");
            return _odUtvonalCsomopontSzabad;

        }


        private void SzabadLekerdezeesCallbackMethod(IAsyncResult ar) {
            SendOrPostCallback d = delegate(object o) {
                try {
                    IAsyncResult result = (IAsyncResult)o;

                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)result.AsyncState;
                    ObservableDictionary<int, DBEszkozUtvonalCsomopont> entities = caller.EndInvoke(result);

                    List<DBEszkozUtvonalCsomopont> rows = new List<DBEszkozUtvonalCsomopont>(entities.Values);

                    INevComparer sorter = new INevComparer();


                    rows.Sort(sorter);


                    // Same clear-and-refill as the non-start callback. A failed query leaves the
                    // old entries in place.
                    _odUtvonalCsomopontSzabad.Clear();
                    foreach (DBEszkozUtvonalCsomopont utvonalCsomopont in rows) {

                        _odUtvonalCsomopontSzabad.Add(utvonalCsomopont.Id, utvonalCsomopont);
                    }

                } catch (Exception ex) {
                    Program.LogExceptionAndMessageBox(ex, "SzabadLekerdezeesCallbackMethod", "Hiba a nem használt útvonal csomópontok lekérdezésekor", null);
                } finally {
                    CloseProgressBar();
                }
            };

            _context.Send(d, ar);
        }

        private ObservableDictionary<int, DBEszkozUtvonalCsomopont> _lekerdezesSzabad() {
            ObservableDictionary<int, DBEszkozUtvonalCsomopont> entities = new ObservableDictionary<int, DBEszkozUtvonalCsomopont>();

            EszkozUtvonalCsomopontRepository repository = new EszkozUtvonalCsomopontRepository(DataSources.Instance.CreateRepositoryInfo());

            entities = repository.EszkozUtvonalCsomopontOsszesSzabadLekerdezes();

            return entities;
        }


//---------------------------------------------------------



    }
}
