/*
 * Caches DBKartya entities in one shared observable dictionary keyed by int id. The entities are
 * loaded on a thread-pool thread through BeginInvoke and merged back on the SynchronizationContext
 * captured when the singleton was created. GetOsszesKartya starts the load on its first call and
 * hands back the dictionary right away, and RefreshOsszesKartya forces another load. RefreshEntity
 * applies a single saved card to the cache and forwards it to DataSources. GetKartya only looks up
 * cards already loaded, and Init empties the cache and its flag so the next Get reloads.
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

	public class DBKartyaProvider : EntityBase
	{
        private static DBKartyaProvider _instance;
        /// <summary>
        /// The callbacks send their cache updates to this context, so the class should first be
        /// touched on the thread that may change the observable dictionary.
        /// </summary>
        private SynchronizationContext _context;

        private ObservableDictionary<int, DBKartya> _odKartya;

        /// <summary>
        /// Set as soon as a load starts and cleared only by Init; the callbacks here do not clear
        /// it when a query fails.
        /// </summary>
        private bool _isOsszesLekerdezve;

        /// <summary>
        /// Invoked with no null check when each load starts and ends, so both must be assigned
        /// before any load.
        /// </summary>
        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBKartyaProvider()
        {
            _instance = new DBKartyaProvider();
        }

        private DBKartyaProvider()
        {
            _context = SynchronizationContext.Current;

            _odKartya = new ObservableDictionary<int, DBKartya>();
        }

        /// <summary>
        /// A DBKartya osztály példánya.
        /// </summary>
        public static DBKartyaProvider Instance
        {
            get { return _instance; }
        }

        public ObservableDictionary<int, DBKartya> ODKartya
        {
            get { return _odKartya; }
        }

        public void Init()
        {
            _odKartya.Clear();
            _isOsszesLekerdezve = false;
        }

        /// <summary>
        /// Returns the live dictionary at once. The first call only starts the background load, so
        /// the dictionary stays empty until RefreshCallbackMethod has filled it.
        /// </summary>
        public ObservableDictionary<int, DBKartya> GetOsszesKartya()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return _odKartya;

                _refreshAsync();

                _isOsszesLekerdezve = true;

                return _odKartya;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesKartya", "Hiba a Kártyák lekérdezésekor");
                return _odKartya;
            }
        }

        /// <summary>
        /// Starts a new full load whatever the flag says, and its callback merges the results into
        /// the existing dictionary.
        /// </summary>
        public void RefreshOsszesKartya()
        {
            try
            {
                _refreshAsync();

                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesKartya", "Hiba a kártyák lekérdezésekor");
            }
        }

        /// <summary>
        /// Returns null for an id that is not cached, which includes every id before the background
        /// load has finished.
        /// </summary>
        public DBKartya GetKartya(int id)
        {
            if (_odKartya.ContainsKey(id))
                return _odKartya[id];
            else
                return null;
        }

        /// <summary>
        /// Applies a saved card only after a full load was started. It removes a deleted card,
        /// updates a cached one in place, and adds a new one that is not deleted.
        /// DataSources.RefresKartya receives the entity in each of these cases, deletions included,
        /// but not when no load was ever started.
        /// </summary>
        public void RefreshEntity(DBKartya entity)
        {
            if (_isOsszesLekerdezve)
            {
                if (_odKartya.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odKartya.Remove(entity.Id);
                    else
                    {
                        // The cached object is kept and updated from the incoming one, so
                        // references held elsewhere stay valid.
                        _odKartya[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                        _odKartya.Add(entity.Id, entity);
                }

                DataSources.Instance.RefresKartya(entity);
            }
        }

        private void LekerdezesKartyaAsync()
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);

            del.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), del);
            ShowProgressBar.Invoke(string.Format("Kártyák lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Clears the cache and refills it in result order, without sorting or merging. It has no
        /// catch block, but finally still closes the progress bar.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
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
                                                  ObservableDictionary<int, DBKartya> od = del.EndInvoke(car);

                                                  _odKartya.Clear();
                                                  foreach (DBKartya entity in od.Values)
                                                  {
                                                      _odKartya.Add(entity.Id, entity);
                                                  }
                                              }
                                              finally
                                              {
                                                  CloseProgressBar.Invoke();
                                              }
                                          };
            _context.Send(done, ar);
        }

        /// <summary>
        /// Runs on a thread-pool thread. A fresh KartyaRepository built from DataSources supplies
        /// the result of KartyaOsszesSajatLekerdezes, which replaces the empty dictionary created
        /// first.
        /// </summary>
        private ObservableDictionary<int, DBKartya> _lekerdezes()
        {
            ObservableDictionary<int, DBKartya> res = new ObservableDictionary<int, DBKartya>();
            Int32 tickCount = System.Environment.TickCount;
            KartyaRepository _KartyaRepository = new KartyaRepository(DataSources.Instance.CreateRepositoryInfo());
            res = _KartyaRepository.KartyaOsszesSajatLekerdezes();
            return res;
        }

        /// <summary>
        /// The delegate instance is also passed as the async state, so the callback can cast it
        /// back and call EndInvoke.
        /// </summary>
        public delegate ObservableDictionary<int, DBKartya> AsyncLekerdezesDelegate();


        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);

            // BeginInvoke returns at once, and RefreshCallbackMethod runs on a pool thread when
            // the query ends.
            del.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), del);
            // This progress bar is closed in the callback's finally block.
            ShowProgressBar.Invoke(string.Format("Kártyák lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the pool thread. Everything, including EndInvoke and any exception it rethrows,
        /// is handled on the captured context, and Send blocks the pool thread until that work
        /// returns.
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
                                                  ObservableDictionary<int, DBKartya> res = del.EndInvoke(car);

                                                  // The result is sorted with INevComparer, so a first
                                                  // fill adds entries in comparer order, and later
                                                  // additions use AddSorted with the same comparer.
                                                  List<DBKartya> lista = new List<DBKartya>(res.Values);
                                                  INevComparer comp = new INevComparer();
                                                  lista.Sort(comp);

                                                  // An empty cache is filled in sorted order.
                                                  // Otherwise ids found in both are refreshed in
                                                  // place, new ids are inserted sorted, and cached ids
                                                  // absent from the result are removed. For example,
                                                  // cached {5,8} and result {8,9} refresh 8, add 9 and
                                                  // remove 5.
                                                  if (ODKartya.Count == 0)
                                                  {
                                                      foreach (DBKartya icons in lista)
                                                      {
                                                          ODKartya.Add(icons.Id, icons);
                                                      }
                                                  }
                                                  else
                                                  {
                                                      foreach (DBKartya icons in lista)
                                                      {
                                                          if (ODKartya.ContainsKey(icons.Id))
                                                              ODKartya[icons.Id].Refresh(icons);
                                                          else
                                                              ODKartya.AddSorted(icons.Id, icons, comp);
                                                      }

                                                      // Ids are collected first and removed in a second
                                                      // loop, so the dictionary is not changed while its
                                                      // Values are enumerated.
                                                      List<Int32> discList = new List<int>();
                                                      foreach (DBKartya icons in ODKartya.Values)
                                                      {
                                                          if (!res.ContainsKey(icons.Id))
                                                              discList.Add(icons.Id);
                                                      }
                                                      foreach (Int32 id in discList)
                                                      {
                                                          ODKartya.Remove(id);
                                                      }
                                                  }


                                              }
                                              catch (Exception ex)
                                              {
                                                  // A failed load is logged, the cache keeps its
                                                  // previous contents, and the flag stays set.
                                                  Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a kártyák lekérdezésekor");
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
