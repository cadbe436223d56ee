/*
 * Keeps shared in-memory caches of DBJarmu entities and of their DBJarmuGyartmany and DBJarmuTipus
 * entities, each in an observable dictionary keyed by int id. A delegate's BeginInvoke loads each
 * cache on a thread-pool thread. The Get methods start a load only on their first call and return
 * the live dictionary at once, so the caller sees it fill later. Completion callbacks send their
 * results to the SynchronizationContext captured when the singleton was built, then merge or
 * replace the cached entries there. RefreshEntity calls keep the caches in step with single saved
 * entities, but only for caches already marked as loaded, and Init empties all three so the next
 * Get reloads.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    #region Provider

    using System;
    using System.Threading;
    using TalsaTix.Classes;
    using System.Collections.Generic;
    using TalsaTix.Interfaces;
    using Babilon.Display;

	public class DBJarmuProvider : EntityBase
	{
        /// <summary>
        /// Created once by the static constructor; every caller shares this instance and its
        /// caches.
        /// </summary>
        private static DBJarmuProvider _instance;
        /// <summary>
        /// All completion callbacks run their cache updates through this context, so the thread
        /// that first touches the class should be the one allowed to change the observable
        /// dictionaries.
        /// </summary>
        private SynchronizationContext _context;

        private ObservableDictionary<int, DBJarmu> _odJarmu;
        private ObservableDictionary<int, DBJarmuGyartmany> _odJarmuGyartmanyok;
        private ObservableDictionary<int, DBJarmuTipus> _odJarmuTipusok;

        /// <summary>
        /// Each flag marks that a full load of the matching dictionary has been started. Get
        /// methods skip querying while it is true, RefreshEntity methods ignore updates while it is
        /// false, and each completion callback clears it again when its load fails so that a later
        /// Get retries.
        /// </summary>
        private bool _isOsszesLekerdezve;
        private bool _isOsszesGyartmanyLekerdezve;
        private bool _isOsszesTipusLekerdezve;

        /// <summary>
        /// Both delegates are invoked with no null check each time a load starts and ends, so they
        /// must be assigned before any method that loads data.
        /// </summary>
        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBJarmuProvider()
        {
            _instance = new DBJarmuProvider();
        }

        private DBJarmuProvider()
        {
            // Read here once, because the static constructor runs this on whichever thread first
            // accesses the class.
            _context = SynchronizationContext.Current;

            _odJarmu = new ObservableDictionary<int, DBJarmu>();
            _odJarmuGyartmanyok = new ObservableDictionary<int, DBJarmuGyartmany>();
            _odJarmuTipusok = new ObservableDictionary<int, DBJarmuTipus>();
        }

        /// <summary>
        /// A DBJarmu osztály példánya.
        /// </summary>
        public static DBJarmuProvider Instance
        {
            get { return _instance; }
        }

        public ObservableDictionary<int, DBJarmu> ODJarmu
        {
            get { return _odJarmu; }
        }

        /// <summary>
        /// Returns the cached dictionary at once. On the first call it only starts the background
        /// load, so the result is empty until RefreshCallbackMethod fills it on the captured
        /// context; later calls return the same object without querying.
        /// </summary>
        public ObservableDictionary<int, DBJarmu> GetOsszesJarmu()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return _odJarmu;

                _refreshAsync();

                // Set right after the query is started rather than when it finishes, so a second
                // call during the load does not start another one.
                _isOsszesLekerdezve = true;

                return _odJarmu;
            }
            catch (Exception ex)
            {
                // Only failures while starting the load arrive here; errors from the query itself
                // surface later in RefreshCallbackMethod.
                Program.LogExceptionAndMessageBox(ex, "GetOsszesJarmu",
                                                  "Hiba a járművek lekérdezésekor");
                return _odJarmu;
            }
        }

        /// <summary>
        /// Starts a new full load whatever the flag says. The callback merges the results into the
        /// existing dictionary, so views bound to it keep their objects for ids that still exist.
        /// </summary>
        public void RefreshOsszesJarmu()
        {
            try
            {
                _refreshAsync();

                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesJarmu",
                                                  "Hiba a járművek lekérdezésekor");
            }
        }

        public ObservableDictionary<int, DBJarmuGyartmany> GetOsszesJarmuGyartmany()
        {
            try
            {
                if (_isOsszesGyartmanyLekerdezve)
                    return _odJarmuGyartmanyok;

                LekerdezesJarmuGyartmanyAsync();

                _isOsszesGyartmanyLekerdezve = true;

                return _odJarmuGyartmanyok;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesJarmuGyartmany",
                                                  "Hiba a jármű gyártmányok lekérdezésekor");
                return _odJarmuGyartmanyok;
            }
        }

        public ObservableDictionary<int, DBJarmuTipus> GetOsszesJarmuTipus()
        {
            try
            {
                if (_isOsszesTipusLekerdezve)
                    return _odJarmuTipusok;

                LekerdezesJarmuTipusAsync();

                _isOsszesTipusLekerdezve = true;

                return _odJarmuTipusok;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesJarmuTipus",
                                                  "Hiba a jármű típusok lekérdezésekor");
                return _odJarmuTipusok;
            }
        }

        /// <summary>
        /// Empties all three caches in place, keeping the same dictionary objects that callers may
        /// hold, and clears the flags so each next Get queries again.
        /// </summary>
        public void Init()
        {
            _odJarmu.Clear();
            _isOsszesLekerdezve = false;

            _odJarmuGyartmanyok.Clear();
            _isOsszesGyartmanyLekerdezve = false;

            _odJarmuTipusok.Clear();
            _isOsszesTipusLekerdezve = false;
        }

        /// <summary>
        /// Applies one saved DBJarmu to the cache, but only after a full load was started. A
        /// deleted entity is removed, an existing one is updated in place, and a new one is added
        /// with Add rather than AddSorted. For example, entity Id 7 with IsDeleted true removes key
        /// 7 if it is cached and does nothing otherwise.
        /// </summary>
        public void RefreshEntity(DBJarmu entity)
        {
            if (_isOsszesLekerdezve)
            {
                if (_odJarmu.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odJarmu.Remove(entity.Id);
                    else
                    {
                        // The cached object is kept and updated from the incoming one, so
                        // references held elsewhere stay valid. Its Gyartmany and Tipus are then
                        // pushed to their caches, which ignore them unless those caches were
                        // loaded.
                        _odJarmu[entity.Id].Refresh(entity);
                        RefreshGyartmanyEntity(entity.Gyartmany);
                        RefreshTipusEntity(entity.Tipus);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                    {
                        // Here the incoming object itself becomes the cached one.
                        _odJarmu.Add(entity.Id, entity);
                        RefreshGyartmanyEntity(entity.Gyartmany);
                        RefreshTipusEntity(entity.Tipus);
                    }
                }
            }
        }

        /// <summary>
        /// Has no deletion case: an existing entry is updated in place and a new one is added. An
        /// entity with Id 0 is skipped, so that id never enters this cache.
        /// </summary>
        public void RefreshGyartmanyEntity(DBJarmuGyartmany entity)
        {
            if (_isOsszesGyartmanyLekerdezve)
            {
                if (entity.Id == 0)
                    return;

                if (_odJarmuGyartmanyok.ContainsKey(entity.Id))
                {
                    _odJarmuGyartmanyok[entity.Id].Refresh(entity);
                }
                else
                {
                    _odJarmuGyartmanyok.Add(entity.Id, entity);
                }
            }
        }

        /// <summary>
        /// Follows the same rules as RefreshGyartmanyEntity for the type cache, including skipping
        /// Id 0.
        /// </summary>
        public void RefreshTipusEntity(DBJarmuTipus entity)
        {
            if (_isOsszesTipusLekerdezve)
            {
                if (entity.Id == 0)
                    return;

                if (_odJarmuTipusok.ContainsKey(entity.Id))
                {
                    _odJarmuTipusok[entity.Id].Refresh(entity);
                }
                else
                {
                    _odJarmuTipusok.Add(entity.Id, entity);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread through BeginInvoke. Each call builds a fresh
        /// JarmuRepository from DataSources and returns the repository's dictionary, replacing the
        /// empty one created first.
        /// </summary>
        private ObservableDictionary<int, DBJarmu> _lekerdezes()
        {
            ObservableDictionary<int, DBJarmu> res = new ObservableDictionary<int, DBJarmu>();
            Int32 tickCount = System.Environment.TickCount;
            JarmuRepository _JarmuRepository = new JarmuRepository(DataSources.Instance.CreateRepositoryInfo());
            res = _JarmuRepository.JarmuOsszesLekerdezes();
            return res;
        }

        /// <summary>
        /// The delegate object itself is passed as the async state to BeginInvoke, so the callback
        /// can cast it back and call EndInvoke on it.
        /// </summary>
        public delegate ObservableDictionary<int, DBJarmu> AsyncLekerdezesDelegate();


        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);

            // BeginInvoke returns immediately, and RefreshCallbackMethod runs on a pool thread
            // when the query ends.
            del.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), del);
            // The progress bar opened here is closed by the finally block of the callback, whether
            // or not the load succeeded.
            ShowProgressBar.Invoke(string.Format("Járművek lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the pool thread. All work, including EndInvoke, goes to the captured context,
        /// and Send blocks the pool thread until that work returns.
        /// </summary>
        private void RefreshCallbackMethod(IAsyncResult ar)
        {
            // We cannot touch the UI directly from this callback.  We could have any
            // arbitrary context here, as we are running on the ThreadPool thread.
            // Create a delegate that will run within the UI thread, then call the UI thread
            // synchronously with the Send API.

            SendOrPostCallback done = delegate(object o)
                                          {
                                              IAsyncResult car = (IAsyncResult)o;
                                              AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)car.AsyncState;

                                              try
                                              {
                                                  // EndInvoke rethrows any exception from the query;
                                                  // finally still closes the progress bar, and the
                                                  // exception is logged by the catch below.
                                                  ObservableDictionary<int, DBJarmu> res = del.EndInvoke(car);

                                                  // The result is sorted with INevComparer, so a first
                                                  // fill adds entries in comparer order, and later
                                                  // additions use AddSorted with the same comparer.
                                                  List<DBJarmu> lista = new List<DBJarmu>(res.Values);
                                                  INevComparer comp = new INevComparer();
                                                  lista.Sort(comp);

                                                  // An empty cache is simply filled in sorted order.
                                                  // Otherwise the result is merged: ids found in both
                                                  // are refreshed in place, new ids are inserted
                                                  // sorted, and cached ids missing from the result are
                                                  // removed. For example, cached {1,2,3} and result
                                                  // {2,3,4} refresh 2 and 3, add 4 and remove 1.
                                                  if (ODJarmu.Count == 0)
                                                  {
                                                      foreach (DBJarmu jarmu in lista)
                                                      {
                                                          ODJarmu.Add(jarmu.Id, jarmu);
                                                      }
                                                  }
                                                  else
                                                  {
                                                      foreach (DBJarmu jarmu in lista)
                                                      {
                                                          if (ODJarmu.ContainsKey(jarmu.Id))
                                                              ODJarmu[jarmu.Id].Refresh(jarmu);
                                                          else
                                                              ODJarmu.AddSorted(jarmu.Id, jarmu, comp);
                                                      }

                                                      // Ids are collected first and removed afterwards, so
                                                      // the dictionary is not changed while its Values are
                                                      // being enumerated.
                                                      List<Int32> discList = new List<int>();
                                                      foreach (DBJarmu jarmu in ODJarmu.Values)
                                                      {
                                                          if (!res.ContainsKey(jarmu.Id))
                                                              discList.Add(jarmu.Id);
                                                      }
                                                      foreach (Int32 id in discList)
                                                      {
                                                          ODJarmu.Remove(id);
                                                      }
                                                  }

                                              }
                                              catch (Exception ex)
                                              {
                                                  // Clearing the flag lets the next GetOsszesJarmu
                                                  // start a fresh load.
                                                  _isOsszesLekerdezve = false;
                                                  Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod",
                                                                                    "Hiba a járművek lekérdezésekor");
                                              }
                                              finally
                                              {
                                                  CloseProgressBar.Invoke();
                                              }
                                          };
            _context.Send(done, ar);
        }

        /// <summary>
        /// Starts the DBJarmuGyartmany load in the same way as _refreshAsync, but with its own
        /// delegate type and callback.
        /// </summary>
        private void LekerdezesJarmuGyartmanyAsync()
        {
            AsyncLekerdezesJarmuGyartmanyDelegate del = new AsyncLekerdezesJarmuGyartmanyDelegate(_lekerdezesJarmuGyartmany);

            del.BeginInvoke(new AsyncCallback(LekerdezesJarmuGyartmanyCallbackMethod), del);
            ShowProgressBar.Invoke(string.Format("Jármű gyártmányok lekérdezése..."), 0, true, "Kérem várjon");
        }

        private void LekerdezesJarmuGyartmanyCallbackMethod(IAsyncResult ar)
        {
            // We cannot touch the UI directly from this callback.  We could have any
            // arbitrary context here, as we are running on the ThreadPool thread.
            // Create a delegate that will run within the UI thread, then call the UI thread
            // synchronously with the Send API.

            SendOrPostCallback done = delegate(object o)
            {
                IAsyncResult car = (IAsyncResult)o;
                AsyncLekerdezesJarmuGyartmanyDelegate del = (AsyncLekerdezesJarmuGyartmanyDelegate)car.AsyncState;

                try
                {
                    ObservableDictionary<int, DBJarmuGyartmany> od = del.EndInvoke(car);

                    // Unlike the DBJarmu merge, this cache is cleared and refilled in result order
                    // without sorting, so existing objects are replaced rather than refreshed.
                    _odJarmuGyartmanyok.Clear();
                    foreach (DBJarmuGyartmany entity in od.Values)
                    {
                        _odJarmuGyartmanyok.Add(entity.Id, entity);
                    }
                }
                catch (Exception ex)
                {
                    _isOsszesGyartmanyLekerdezve = false;
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesJarmuGyartmanyCallbackMethod",
                                                      "Hiba a jármű gyártmányok lekérdezésekor");
                }
                finally
                {
                    CloseProgressBar.Invoke();
                }
            };
            _context.Send(done, ar);
        }

        /// <summary>
        /// Runs on the pool thread and returns the repository's full DBJarmuGyartmany dictionary
        /// from a freshly built JarmuRepository.
        /// </summary>
        private ObservableDictionary<int, DBJarmuGyartmany> _lekerdezesJarmuGyartmany()
        {
            ObservableDictionary<int, DBJarmuGyartmany> res = new ObservableDictionary<int, DBJarmuGyartmany>();
            Int32 tickCount = System.Environment.TickCount;
            JarmuRepository _JarmuRepository = new JarmuRepository(DataSources.Instance.CreateRepositoryInfo());
            res = _JarmuRepository.JarmuGyartmanyokOsszesLekerdezes();
            return res;
        }

        public delegate ObservableDictionary<int, DBJarmuGyartmany> AsyncLekerdezesJarmuGyartmanyDelegate();

        /// <summary>
        /// Starts the DBJarmuTipus load. Its callback clears the cache and refills it in result
        /// order, as the DBJarmuGyartmany callback does.
        /// </summary>
        private void LekerdezesJarmuTipusAsync()
        {
            AsyncLekerdezesJarmuTipusDelegate del = new AsyncLekerdezesJarmuTipusDelegate(_lekerdezesJarmuTipus);

            del.BeginInvoke(new AsyncCallback(LekerdezesJarmuTipusCallbackMethod), del);
            ShowProgressBar.Invoke(string.Format("Jármű típusok lekérdezése..."), 0, true, "Kérem várjon");
        }

        private void LekerdezesJarmuTipusCallbackMethod(IAsyncResult ar)
        {
            // We cannot touch the UI directly from this callback.  We could have any
            // arbitrary context here, as we are running on the ThreadPool thread.
            // Create a delegate that will run within the UI thread, then call the UI thread
            // synchronously with the Send API.

            SendOrPostCallback done = delegate(object o)
            {
                IAsyncResult car = (IAsyncResult)o;
                AsyncLekerdezesJarmuTipusDelegate del = (AsyncLekerdezesJarmuTipusDelegate)car.AsyncState;

                try
                {
                    ObservableDictionary<int, DBJarmuTipus> od = del.EndInvoke(car);

                    _odJarmuTipusok.Clear();
                    foreach (DBJarmuTipus entity in od.Values)
                    {
                        _odJarmuTipusok.Add(entity.Id, entity);
                    }
                }
                catch (Exception ex)
                {
                    // Clearing the flag lets the next GetOsszesJarmuTipus start a fresh load.
                    _isOsszesTipusLekerdezve = false;
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesJarmuTipusCallbackMethod",
                                                      "Hiba a jármű típusok lekérdezésekor");
                }
                finally
                {
                    CloseProgressBar.Invoke();
                }
            };
            _context.Send(done, ar);
        }

        private ObservableDictionary<int, DBJarmuTipus> _lekerdezesJarmuTipus()
        {
            ObservableDictionary<int, DBJarmuTipus> res = new ObservableDictionary<int, DBJarmuTipus>();
            Int32 tickCount = System.Environment.TickCount;
            JarmuRepository _JarmuRepository = new JarmuRepository(DataSources.Instance.CreateRepositoryInfo());
            res = _JarmuRepository.JarmuTipusokOsszesLekerdezes();
            return res;
        }

        public delegate ObservableDictionary<int, DBJarmuTipus> AsyncLekerdezesJarmuTipusDelegate();

	}

	#endregion
}
