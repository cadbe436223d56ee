/*
 * Keeps an in-memory, id-keyed cache of routes loaded from the database. GetOsszesUtvonal or
 * RefreshOsszesUtvonal starts a delegate on a background thread, and RefreshCallbackMethod merges
 * the result on the SynchronizationContext captured when the singleton was created. The dictionary
 * handed to callers is one long-lived object whose contents are updated in place. RefreshEntity
 * keeps it in step with single-entity changes once a full load has been requested.
 */
namespace TalsaTix.DatabaseManager.Entities {
    using System.Collections.Generic;
    using System;
    using Babilon.Display;
    using TalsaTix.Classes;
    using TalsaTix.Interfaces;
    using System.Threading;

    /// <summary>
    /// Provider of DBEszkozUtvonal entities
    /// </summary>
    public class DBEszkozUtvonalProvider : EntityBase {

        public delegate ObservableDictionary<int, DBEszkozUtvonal> AsyncLekerdezesDelegate();

        /// <summary>
        /// Created once by the static constructor, so _context is whatever the first thread to
        /// touch the class had.
        /// </summary>
        private static DBEszkozUtvonalProvider _instance;

        static DBEszkozUtvonalProvider() {
            _instance = new DBEszkozUtvonalProvider();
        }

        private SynchronizationContext _context;

        private ObservableDictionary<int, DBEszkozUtvonal> _odUtvonal;


        /// <summary>
        /// Set when a full query is started, not when it completes. A failed query in the callback
        /// does not reset it here.
        /// </summary>
        private bool _isOsszesLekerdezve = false;


        /// <summary>
        /// Must be assigned before any query, because both delegates are invoked without a null
        /// check.
        /// </summary>
        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;
        
      
                   
       
        /// <summary>
        /// Empty constructor (Use Instance)
        /// </summary>
        private DBEszkozUtvonalProvider() {
            _context = SynchronizationContext.Current;
            _odUtvonal = new ObservableDictionary<int, DBEszkozUtvonal>();
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static DBEszkozUtvonalProvider Instance {
            get {
                return _instance;
            }
        }


        public ObservableDictionary<int, DBEszkozUtvonal> ODUtvonal {
            get { return _odUtvonal; }
        }


        /// <summary>
        /// Clears the cache in place so bound callers keep the same object, and lets the next
        /// GetOsszesUtvonal query again.
        /// </summary>
        public void Init() {
            _odUtvonal.Clear();
            _isOsszesLekerdezve = false;
           
        }



        /// <summary>
        /// On the first call this returns the live dictionary before the background query has
        /// filled it. Later calls return the cache without querying.
        /// </summary>
        public ObservableDictionary<int, DBEszkozUtvonal> GetOsszesUtvonal() {
            try {
              
                if (_isOsszesLekerdezve) return ODUtvonal;
                _refreshAsync();
                // Skipped if starting the query throws, so the next call retries.
                _isOsszesLekerdezve = true;
                return ODUtvonal;
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesUtvonal", "Hiba az útvonalak lekérdezésekor", null);
                return ODUtvonal;
            }
        }



        /// <summary>
        /// Always requeries and merges into the existing dictionary.
        /// </summary>
        public void RefreshOsszesUtvonal() {
            try {
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesUtvonal", "Hiba az útvonalak lekérdezésekor", null);
            }
        }



        /// <summary>
        /// Returns null for an unknown id, including before the first query's results arrive.
        /// </summary>
        public DBEszkozUtvonal GetUtvonal(int id) {

            if (_odUtvonal.ContainsKey(id))
                return _odUtvonal[id];

            return null;

        }

        
        /// <summary>
        /// Ignored until a full load is requested. Deleted entities are removed or skipped, cached
        /// live ones are refreshed in place, and new live ones are added with Add.
        /// </summary>
        public void RefreshEntity(DBEszkozUtvonal entity) {
            if (_isOsszesLekerdezve) {
                if (_odUtvonal.ContainsKey(entity.Id)) {
                    if (entity.IsDeleted)
                        _odUtvonal.Remove(entity.Id);
                    else {
                        _odUtvonal[entity.Id].Refresh(entity);

                    }
                } else {
                    if (!entity.IsDeleted)
                        _odUtvonal.Add(entity.Id, entity);
                }
            }

        }




        private ObservableDictionary<int, DBEszkozUtvonal> _lekerdezes() {
            ObservableDictionary<int, DBEszkozUtvonal> entities = new ObservableDictionary<int, DBEszkozUtvonal>();



            // A new repository is created for each query on the background thread.
            EszkozUtvonalRepository repository = new EszkozUtvonalRepository(DataSources.Instance.CreateRepositoryInfo());

            entities = repository.EszkozUtvonalOsszesLekerdezes();

            return entities;


        }



        private void _refreshAsync() {
            
            AsyncLekerdezesDelegate caller = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is passed as async state so EndInvoke can be called on the same
            // instance in the callback.
            caller.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), caller);
            ShowProgressBar(string.Format("Útvonalak lekérdezése..."), 0, true, "Kérem várjon");
        }

        private void RefreshCallbackMethod(IAsyncResult ar) {
            SendOrPostCallback d = delegate(object o) {
                try {
                    IAsyncResult result = (IAsyncResult)o;

                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)result.AsyncState;
                    // Any exception from _lekerdezes is rethrown here and handled by the catch.
                    ObservableDictionary<int, DBEszkozUtvonal> entities = caller.EndInvoke(result);

                    List<DBEszkozUtvonal> rows = new List<DBEszkozUtvonal>(entities.Values);

                    INevComparer sorter = new INevComparer();


                    rows.Sort(sorter);


                   

                    // When the cache is empty, sorted rows are added in order. Otherwise existing
                    // ids are refreshed, new ids are placed with AddSorted, and ids missing from
                    // the result are removed.
                    if (ODUtvonal.Count == 0) {
                        foreach (DBEszkozUtvonal utvonal in rows) {
                           
                            ODUtvonal.Add(utvonal.Id, utvonal);
                        }
                    } else {
                        foreach (DBEszkozUtvonal utvonal in rows) {
                           

                            if (ODUtvonal.ContainsKey(utvonal.Id))
                                ODUtvonal[utvonal.Id].Refresh(utvonal);
                            else
                                ODUtvonal.AddSorted(utvonal.Id, utvonal,sorter);
                        }

                        // Removal is deferred until enumeration of Values has finished.
                        List<int> keys = new List<int>();

                        foreach (DBEszkozUtvonal utvonal in ODUtvonal.Values) {
                            if (!entities.ContainsKey(utvonal.Id))
                                keys.Add(utvonal.Id);
                        }

                        foreach (int key in keys) {
                            ODUtvonal.Remove(key);
                        }
                    }
                } catch (Exception ex) {
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba az útvonalak lekérdezésekor", null);
                } finally {
                    CloseProgressBar();
                }
            };

            // Send runs d on the captured context and blocks this background thread until it
            // returns.
            _context.Send(d, ar);
        }

      



    }
}
