/*
 * Keeps an in-memory, id-keyed cache of user groups loaded from the database. Starting a full load
 * runs the repository query on a background thread, and RefreshCallbackMethod merges the result on
 * the SynchronizationContext captured at creation, updating the long-lived dictionary in place. If
 * that merge fails, the loaded flag is reset so the next GetOsszesFelhasznaloCsoport tries again.
 * RefreshEntity applies single-entity changes once a full load has been requested.
 */
namespace TalsaTix.DatabaseManager.Entities {
    using System.Collections.Generic;
    using System;
    using Babilon.Display;
    using TalsaTix.Classes;
    using TalsaTix.Interfaces;
    using System.Threading;

    /// <summary>
    /// Provider of DBFelhasznaloCsoport entities
    /// </summary>
    public class DBFelhasznaloCsoportProvider : EntityBase {

        public delegate ObservableDictionary<int, DBFelhasznaloCsoport> AsyncLekerdezesDelegate();

        /// <summary>
        /// Built by the static constructor on first use of the class, which fixes the thread whose
        /// context is captured.
        /// </summary>
        private static DBFelhasznaloCsoportProvider _instance;

        static DBFelhasznaloCsoportProvider() {
            _instance = new DBFelhasznaloCsoportProvider();
        }

        private SynchronizationContext _context;

        private ObservableDictionary<int, DBFelhasznaloCsoport> _odFelhasznaloCsoport;


        /// <summary>
        /// Set as soon as a load is started. The callback's catch resets it, so a failed load is
        /// retried on the next GetOsszesFelhasznaloCsoport.
        /// </summary>
        private bool _isOsszesLekerdezve = false;


        /// <summary>
        /// Invoked with no null check at the start and end of each load, so both must be assigned
        /// first.
        /// </summary>
        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;
        
      
                   
       
        /// <summary>
        /// Empty constructor (Use Instance)
        /// </summary>
        private DBFelhasznaloCsoportProvider() {
            _context = SynchronizationContext.Current;
            _odFelhasznaloCsoport = new ObservableDictionary<int, DBFelhasznaloCsoport>();
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static DBFelhasznaloCsoportProvider Instance {
            get {
                return _instance;
            }
        }


        public ObservableDictionary<int, DBFelhasznaloCsoport> ODFelhasznaloCsoport {
            get { return _odFelhasznaloCsoport; }
        }


        /// <summary>
        /// Empties the cache in place and clears the flag, so the next full request queries again.
        /// </summary>
        public void Init() {
            _odFelhasznaloCsoport.Clear();
            _isOsszesLekerdezve = false;
           
        }



        /// <summary>
        /// Returns immediately. On the first call the dictionary is filled later by the callback,
        /// so callers may see it empty at first.
        /// </summary>
        public ObservableDictionary<int, DBFelhasznaloCsoport> GetOsszesFelhasznaloCsoport() {
            try {
              
                if (_isOsszesLekerdezve) return _odFelhasznaloCsoport;
                _refreshAsync();
                // Not reached if starting the query throws, leaving the flag false.
                _isOsszesLekerdezve = true;
                return _odFelhasznaloCsoport;
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesFelhasznaloCsoport", "Hiba a Felhasználó csoportok lekérdezésekor", null);
                return _odFelhasznaloCsoport;
            }
        }



        /// <summary>
        /// Always starts a new query whose result is merged into the current dictionary.
        /// </summary>
        public void RefreshOsszesFelhasznaloCsoport() {
            try {
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesFelhasznaloCsoport", "Hiba a felhasználó csoportok lekérdezésekor", null);
            }
        }



        /// <summary>
        /// Scans all values and compares Id rather than using the key. It returns the first match,
        /// or null when none is cached yet.
        /// </summary>
        public DBFelhasznaloCsoport GetFelhasznaloCsoport(int id) {
            foreach (DBFelhasznaloCsoport felhasznaloCsoport in _odFelhasznaloCsoport.Values) {
                if (felhasznaloCsoport.Id == id)
                    return felhasznaloCsoport;
            }
            return null;

        }

        
        /// <summary>
        /// Acts only after a full load was requested. It removes deleted entities, refreshes cached
        /// live ones in place, adds new live ones with Add, and ignores deleted ones that are not
        /// cached.
        /// </summary>
        public void RefreshEntity(DBFelhasznaloCsoport entity) {
            if (_isOsszesLekerdezve) {
                if (_odFelhasznaloCsoport.ContainsKey(entity.Id)) {
                    if (entity.IsDeleted)
                        _odFelhasznaloCsoport.Remove(entity.Id);
                    else {
                        _odFelhasznaloCsoport[entity.Id].Refresh(entity);

                    }
                } else {
                    if (!entity.IsDeleted)
                        _odFelhasznaloCsoport.Add(entity.Id, entity);
                }
            }

        }




        private ObservableDictionary<int, DBFelhasznaloCsoport> _lekerdezes() {
            ObservableDictionary<int, DBFelhasznaloCsoport> entities = new ObservableDictionary<int, DBFelhasznaloCsoport>();



            // A fresh repository is created for every background query.
            FelhasznaloCsoportRepository repository = new FelhasznaloCsoportRepository(DataSources.Instance.CreateRepositoryInfo());

            entities = repository.FelhasznaloCsoportOsszesLekerdezes();

            return entities;


        }



        private void _refreshAsync() {
            
            AsyncLekerdezesDelegate caller = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate goes in as async state so the callback can call EndInvoke on it.
            caller.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), caller);
            ShowProgressBar(string.Format("Felhasználó csoportok lekérdezése..."), 0, true, "Kérem várjon");
        }

        private void RefreshCallbackMethod(IAsyncResult ar) {
            SendOrPostCallback d = delegate(object o) {
                try {
                    IAsyncResult result = (IAsyncResult)o;

                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)result.AsyncState;
                    // A query failure is rethrown here and reaches the catch that resets the flag.
                    ObservableDictionary<int, DBFelhasznaloCsoport> entities = caller.EndInvoke(result);

                    List<DBFelhasznaloCsoport> rows = new List<DBFelhasznaloCsoport>(entities.Values);

                    INevComparer sorter = new INevComparer();


                    rows.Sort(sorter);


                   

                    // An empty cache is filled in sorted order. Otherwise the result is merged:
                    // for example, cached 1, 2 with fetched 2, 3 refreshes 2, adds 3 sorted and
                    // removes 1.
                    if (ODFelhasznaloCsoport.Count == 0) {
                        foreach (DBFelhasznaloCsoport felhasznaloCsoport in rows) {
                           
                            ODFelhasznaloCsoport.Add(felhasznaloCsoport.Id, felhasznaloCsoport);
                        }
                    } else {
                        foreach (DBFelhasznaloCsoport felhasznaloCsoport in rows) {
                           

                            if (ODFelhasznaloCsoport.ContainsKey(felhasznaloCsoport.Id))
                                ODFelhasznaloCsoport[felhasznaloCsoport.Id].Refresh(felhasznaloCsoport);
                            else
                                ODFelhasznaloCsoport.AddSorted(felhasznaloCsoport.Id, felhasznaloCsoport,sorter);
                        }

                        // Keys are collected first because removing during enumeration of Values
                        // would break the loop.
                        List<int> keys = new List<int>();

                        foreach (DBFelhasznaloCsoport felhasznaloCsoport in ODFelhasznaloCsoport.Values) {
                            if (!entities.ContainsKey(felhasznaloCsoport.Id))
                                keys.Add(felhasznaloCsoport.Id);
                        }

                        foreach (int key in keys) {
                            ODFelhasznaloCsoport.Remove(key);
                        }
                    }
                } catch (Exception ex) {
                    // Resetting the flag makes the next GetOsszesFelhasznaloCsoport start a new
                    // query instead of returning a partial or empty cache.
                    _isOsszesLekerdezve = false;
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a felhasználó csoportok lekérdezésekor", null);
                } finally {
                    CloseProgressBar();
                }
            };

            // Send blocks the background thread until the merge has run on the context thread.
            _context.Send(d, ar);
        }

      



    }
}
