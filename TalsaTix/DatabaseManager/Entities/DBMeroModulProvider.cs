/*
 * Caches DBMeroModul entities keyed by uint in one shared observable dictionary. The entities are
 * loaded on a thread-pool thread through BeginInvoke and merged back on the SynchronizationContext
 * captured when the singleton was built. GetOsszesMeroModul starts the load on its first call and
 * returns the live dictionary at once, while RefreshOsszesMeroModul always reloads. RefreshEntity
 * keeps the cache in step with single saved entities once a load has started, GetMeroModul looks
 * up cached ones, and Init resets the cache and its flag.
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

	public class DBMeroModulProvider : EntityBase
	{
        private static DBMeroModulProvider _instance;
        /// <summary>
        /// The merge callback runs its updates through this context, so the class should first be
        /// accessed on the thread that may change the observable dictionary.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Keys are uint, so ids are handled as UInt32 throughout, including in the removal list.
        /// </summary>
        private ObservableDictionary<uint, DBMeroModul> _odMeroModul;

        /// <summary>
        /// Set when a load starts and cleared only by Init; a failed load leaves it set.
        /// </summary>
        private bool _isOsszesLekerdezve;

        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBMeroModulProvider()
        {
            _instance = new DBMeroModulProvider();
        }

        private DBMeroModulProvider()
        {
            _context = SynchronizationContext.Current;

            _odMeroModul = new ObservableDictionary<uint, DBMeroModul>();
        }

        /// <summary>
        /// A DBMeroModul osztály példánya.
        /// </summary>
        public static DBMeroModulProvider Instance
        {
            get { return _instance; }
        }

        public ObservableDictionary<uint, DBMeroModul> ODMeroModul
        {
            get { return _odMeroModul; }
        }

        public void Init()
        {
            _odMeroModul.Clear();
            _isOsszesLekerdezve = false;
        }

        /// <summary>
        /// Returns the dictionary at once. The first call only starts the load, so callers see it
        /// empty until the callback fills it.
        /// </summary>
        public ObservableDictionary<uint, DBMeroModul> GetOsszesMeroModul()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return _odMeroModul;

                _refreshAsync();

                _isOsszesLekerdezve = true;

                return _odMeroModul;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesMeroModul",
                                                  "Hiba a mérő modulok lekérdezésekor");
                return _odMeroModul;
            }
        }

        /// <summary>
        /// Reloads whatever the flag says, and the callback merges the results into the existing
        /// dictionary.
        /// </summary>
        public void RefreshOsszesMeroModul()
        {
            try
            {
                _refreshAsync();

                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesMeroModul",
                                                  "Hiba a mérő modulok lekérdezésekor");
            }
        }

        /// <summary>
        /// Returns null for an id that is not cached, including any id asked for before the
        /// background load has finished.
        /// </summary>
        public DBMeroModul GetMeroModul(UInt32 id)
        {
            if (_odMeroModul.ContainsKey(id))
                return _odMeroModul[id];
            else
                return null;
        }

        /// <summary>
        /// Applies one saved entity only after a full load was started. It removes a deleted one,
        /// updates a cached one in place, and adds a new one with Add rather than AddSorted.
        /// </summary>
        public void RefreshEntity(DBMeroModul entity)
        {
            if (_isOsszesLekerdezve)
            {
                if (_odMeroModul.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odMeroModul.Remove(entity.Id);
                    else
                    {
                        _odMeroModul[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                        _odMeroModul.Add(entity.Id, entity);
                }

            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. A fresh MeroModulRepository built from DataSources returns
        /// the full dictionary.
        /// </summary>
        private ObservableDictionary<uint, DBMeroModul> _lekerdezes()
        {
            ObservableDictionary<uint, DBMeroModul> res = new ObservableDictionary<uint, DBMeroModul>();
            Int32 tickCount = System.Environment.TickCount;
            MeroModulRepository _MeroModulRepository = new MeroModulRepository(DataSources.Instance.CreateRepositoryInfo());
            res = _MeroModulRepository.MeroModulOsszesLekerdezes();
            return res;
        }

        public delegate ObservableDictionary<uint, DBMeroModul> AsyncLekerdezesDelegate();


        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);

            // BeginInvoke returns at once, and RefreshCallbackMethod runs when the query ends.
            del.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), del);
            // Closed by the callback's finally block, whether or not the load succeeded.
            ShowProgressBar.Invoke(string.Format("Mérő modulok lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the pool thread. EndInvoke and the merge both run on the captured context
        /// through Send, which blocks until they return.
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
                                                  ObservableDictionary<uint, DBMeroModul> res = del.EndInvoke(car);

                                                  // Sorting with INevComparer sets the order of a
                                                  // first fill, and AddSorted keeps later additions in
                                                  // that same order.
                                                  List<DBMeroModul> lista = new List<DBMeroModul>(res.Values);
                                                  INevComparer comp = new INevComparer();
                                                  lista.Sort(comp);

                                                  // An empty cache is filled in sorted order.
                                                  // Otherwise ids in both are refreshed in place, new
                                                  // ids are inserted sorted, and cached ids absent
                                                  // from the result are removed. For example, cached
                                                  // {10,20} and result {20,30} refresh 20, add 30 and
                                                  // remove 10.
                                                  if (ODMeroModul.Count == 0)
                                                  {
                                                      foreach (DBMeroModul icons in lista)
                                                      {
                                                          ODMeroModul.Add(icons.Id, icons);
                                                      }
                                                  }
                                                  else
                                                  {
                                                      foreach (DBMeroModul icons in lista)
                                                      {
                                                          if (ODMeroModul.ContainsKey(icons.Id))
                                                              ODMeroModul[icons.Id].Refresh(icons);
                                                          else
                                                              ODMeroModul.AddSorted(icons.Id, icons, comp);
                                                      }

                                                      // Ids are collected before removal, so the
                                                      // dictionary is not changed while its Values are
                                                      // enumerated.
                                                      List<UInt32> discList = new List<UInt32>();
                                                      foreach (DBMeroModul icons in ODMeroModul.Values)
                                                      {
                                                          if (!res.ContainsKey(icons.Id))
                                                              discList.Add(icons.Id);
                                                      }
                                                      foreach (UInt32 id in discList)
                                                      {
                                                          ODMeroModul.Remove(id);
                                                      }
                                                  }


                                              }
                                              catch (Exception ex)
                                              {
                                                  // A failed load is logged, and the cache and flag
                                                  // stay as they were.
                                                  Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod",
                                                                                    "Hiba a mérő modulok lekérdezésekor");
                                              }
                                              finally
                                              {
                                                  CloseProgressBar.Invoke();
                                              }
                                          };
            _context.Send(done, ar);
        }

	}

	#endregion
}
