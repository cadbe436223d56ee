/*
 * Keeps an in-memory, id-keyed cache of users plus the current user. The current user is exposed
 * through Felhasznalo, whose setter raises FelhasznaloChangedEvent and a property-change
 * notification. The full list is loaded on a background thread started by GetOsszesFelhasznalo or
 * RefreshOsszesFelhasznalo, and RefreshCallbackMethod merges it on the SynchronizationContext
 * captured at creation. A failed merge resets the loaded flag so the next request queries again.
 */
namespace TalsaTix.DatabaseManager.Entities {
    using System.Collections.Generic;
    using System;
    using Babilon.Display;
    using TalsaTix.Classes;
    using TalsaTix.Interfaces;
    using System.Threading;

    /// <summary>
    /// Provider of DBFelhasznalo entities
    /// </summary>
    public class DBFelhasznaloProvider : EntityBase {

        public delegate ObservableDictionary<int, DBFelhasznalo> AsyncLekerdezesDelegate();

        /// <summary>
        /// Built by the static constructor on first use, which fixes the thread whose context is
        /// captured.
        /// </summary>
        private static DBFelhasznaloProvider _instance;

        static DBFelhasznaloProvider() {
            _instance = new DBFelhasznaloProvider();
        }

        private SynchronizationContext _context;

        /// <summary>
        /// Starts as a new DBFelhasznalo rather than null, so Felhasznalo has an object until a
        /// value is assigned.
        /// </summary>
        private DBFelhasznalo _felhasznalo;
        private ObservableDictionary<int, DBFelhasznalo> _odFelhasznalo;


        /// <summary>
        /// Set as soon as a load starts. The callback's catch clears it so a failed load is
        /// retried.
        /// </summary>
        private bool _isOsszesLekerdezve = false;


        /// <summary>
        /// Both delegates are invoked with no null check, so they must be assigned before any load.
        /// </summary>
        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;
        
      
                   
        /// <summary>
        /// Receives the previous and new current user, in that order.
        /// </summary>
        public delegate void FelhasznaloChangedEventHandler(DBFelhasznalo o, DBFelhasznalo n);

        /// <summary>
        /// Empty constructor (Use Instance)
        /// </summary>
        private DBFelhasznaloProvider() {
            _context = SynchronizationContext.Current;
            _felhasznalo = new DBFelhasznalo();
            _odFelhasznalo = new ObservableDictionary<int, DBFelhasznalo>();
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static DBFelhasznaloProvider Instance {
            get {
                return _instance;
            }
        }

        /// <summary>
        /// Aktuális felhasználó
        /// </summary>
        public DBFelhasznalo Felhasznalo {
            get {
                return _felhasznalo;
            }
            // Assigning a value equal under != does nothing. Otherwise the field is updated first,
            // so handlers of both the event and the property-change notification already see the
            // new value.
            set {
                if (value != _felhasznalo) {
                    DBFelhasznalo oldValue = _felhasznalo;
                    _felhasznalo = value;
                    RaiseFelhasznaloChangedEvent(oldValue, _felhasznalo);
                    OnPropertyChanged("Felhasznalo");
                }
            }
        }

        public ObservableDictionary<int, DBFelhasznalo> ODFelhasznalo {
            get { return _odFelhasznalo; }
        }

        public event FelhasznaloChangedEventHandler FelhasznaloChangedEvent;

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        private void RaiseFelhasznaloChangedEvent(DBFelhasznalo o, DBFelhasznalo n) {
            if (FelhasznaloChangedEvent != null)
                FelhasznaloChangedEvent(o, n);
        }

        /// <summary>
        /// Clears the user list in place and resets the flag. The current user is not touched.
        /// </summary>
        public void Init() {
            _odFelhasznalo.Clear();
            _isOsszesLekerdezve = false;
           
        }



        /// <summary>
        /// The first call starts the background load and returns the live dictionary at once,
        /// before it is filled. Later calls return the cache.
        /// </summary>
        public ObservableDictionary<int, DBFelhasznalo> GetOsszesFelhasznalo() {
            try {
              
                if (_isOsszesLekerdezve) return _odFelhasznalo;
                _refreshAsync();
                // Not reached if starting the load throws, so the flag stays false.
                _isOsszesLekerdezve = true;
                return _odFelhasznalo;
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesFelhasznalo", "Hiba a Felhasználók lekérdezésekor", null);
                return _odFelhasznalo;
            }
        }



        /// <summary>
        /// Always requeries and merges into the existing dictionary.
        /// </summary>
        public void RefreshOsszesFelhasznalo() {
            try {
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesFelhasznalo", "Hiba a felhasználók lekérdezésekor", null);
            }
        }



        /// <summary>
        /// Compares Id across all values rather than using the key. It returns null if no cached
        /// user matches.
        /// </summary>
        public DBFelhasznalo GetFelhasznalo(int id) {
            foreach (DBFelhasznalo felhasznalo in _odFelhasznalo.Values) {
                if (felhasznalo.Id == id)
                    return felhasznalo;
            }
            return null;

        }

        
        /// <summary>
        /// Ignored until a full load was requested. After that it removes deleted users, refreshes
        /// cached live ones in place, and adds new live ones with Add.
        /// </summary>
        public void RefreshEntity(DBFelhasznalo entity) {
            if (_isOsszesLekerdezve) {
                if (_odFelhasznalo.ContainsKey(entity.Id)) {
                    if (entity.IsDeleted)
                        _odFelhasznalo.Remove(entity.Id);
                    else {
                        _odFelhasznalo[entity.Id].Refresh(entity);

                    }
                } else {
                    if (!entity.IsDeleted)
                        _odFelhasznalo.Add(entity.Id, entity);
                }
            }

        }




        private ObservableDictionary<int, DBFelhasznalo> _lekerdezes() {
            ObservableDictionary<int, DBFelhasznalo> entities = new ObservableDictionary<int, DBFelhasznalo>();



            // A new repository is used for each background query.
            FelhasznaloRepository repository = new FelhasznaloRepository(DataSources.Instance.CreateRepositoryInfo());

            entities = repository.FelhasznaloOsszesLekerdezes();

            return entities;


        }



        private void _refreshAsync() {
            
            AsyncLekerdezesDelegate caller = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is passed as async state so the callback can finish it with EndInvoke.
            caller.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), caller);
            ShowProgressBar(string.Format("Felhasználók lekérdezése..."), 0, true, "Kérem várjon");
        }

        private void RefreshCallbackMethod(IAsyncResult ar) {
            SendOrPostCallback d = delegate(object o) {
                try {
                    IAsyncResult result = (IAsyncResult)o;

                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)result.AsyncState;
                    // A failure in _lekerdezes is rethrown here and handled by the catch below.
                    ObservableDictionary<int, DBFelhasznalo> entities = caller.EndInvoke(result);

                    List<DBFelhasznalo> rows = new List<DBFelhasznalo>(entities.Values);

                    INevComparer sorter = new INevComparer();


                    rows.Sort(sorter);


                   

                    // An empty cache gets the sorted rows in order. Otherwise it refreshes
                    // existing ids, inserts new ones with AddSorted and removes ids the query no
                    // longer returned.
                    if (ODFelhasznalo.Count == 0) {
                        foreach (DBFelhasznalo felhasznalo in rows) {
                           
                            ODFelhasznalo.Add(felhasznalo.Id, felhasznalo);
                        }
                    } else {
                        foreach (DBFelhasznalo felhasznalo in rows) {
                           

                            if (ODFelhasznalo.ContainsKey(felhasznalo.Id))
                                ODFelhasznalo[felhasznalo.Id].Refresh(felhasznalo);
                            else
                                ODFelhasznalo.AddSorted(felhasznalo.Id, felhasznalo,sorter);
                        }

                        // Stale ids are removed only after the loop over Values has finished.
                        List<int> keys = new List<int>();

                        foreach (DBFelhasznalo felhasznalo in ODFelhasznalo.Values) {
                            if (!entities.ContainsKey(felhasznalo.Id))
                                keys.Add(felhasznalo.Id);
                        }

                        foreach (int key in keys) {
                            ODFelhasznalo.Remove(key);
                        }
                    }
                } catch (Exception ex) {
                    // Clearing the flag lets the next GetOsszesFelhasznalo start a fresh query.
                    _isOsszesLekerdezve = false;
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a felhasználók lekérdezésekor", null);
                } finally {
                    CloseProgressBar();
                }
            };

            // Send runs d on the captured context and waits for it to finish.
            _context.Send(d, ar);
        }

      



    }
}
