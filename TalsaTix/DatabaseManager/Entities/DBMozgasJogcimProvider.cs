/*
 * Caches DBMozgasJogcim entities keyed by Int16 in one shared observable dictionary, loaded on a
 * thread-pool thread and applied on the SynchronizationContext captured when the singleton was
 * built. Both completion callbacks pass the result to _refresh. _refresh copies the name of the
 * entry whose id matches DBMozgasJogcim.KILEPES onto that static object, then fills or merges the
 * cache in INevComparer order. GetOsszesMozgasJogcim loads only on its first call,
 * RefreshOsszesMozgasJogcim always reloads, RefreshEntity applies single saved entities once a
 * load has started, and Init resets the cache and its flag.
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

	public class DBMozgasJogcimProvider : EntityBase
	{
        private static DBMozgasJogcimProvider _instance;
        /// <summary>
        /// Every callback sends its cache changes through this context, so the class should first
        /// be touched on the thread that may change the observable dictionary.
        /// </summary>
        private SynchronizationContext _context;

        private ObservableDictionary<Int16, DBMozgasJogcim> _odMozgasJogcim;

        /// <summary>
        /// Set as soon as a load starts, reset by Init, and cleared again by RefreshCallbackMethod
        /// when the query fails, so the next Get retries.
        /// </summary>
        private Boolean _isOsszesLekerdezve;
        private DateTime _dtUtolsoLekerdezes;

        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBMozgasJogcimProvider()
        {
            _instance = new DBMozgasJogcimProvider();
        }

        private DBMozgasJogcimProvider()
        {
            _context = SynchronizationContext.Current;

            _odMozgasJogcim = new ObservableDictionary<Int16, DBMozgasJogcim>();
        }

        public static DBMozgasJogcimProvider Instance
        {
            get { return _instance; }
        }

        public ObservableDictionary<Int16, DBMozgasJogcim> ODMozgasJogcim
        {
            get { return _odMozgasJogcim; }
        }

        /// <summary>
        /// Returns the live dictionary at once. Only the first call starts the background load, so
        /// the dictionary is empty until RefreshCallbackMethod has run _refresh on the captured
        /// context.
        /// </summary>
        public ObservableDictionary<Int16, DBMozgasJogcim> GetOsszesMozgasJogcim()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return ODMozgasJogcim;

                _refreshAsync();

                _isOsszesLekerdezve = true;

                return ODMozgasJogcim;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesZona", "Hiba a mozgás jogcímek lekérdezésekor");
                return ODMozgasJogcim;
            }
        }

        

        /// <summary>
        /// Starts a new load whatever the flag says. The callback merges through _refresh, so
        /// cached objects for ids that remain are updated, not replaced.
        /// </summary>
        public void RefreshOsszesMozgasJogcim()
        {
            try
            {
                _refreshAsync();

                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesMozgasJogcim", "Hiba a mozgás jogcímek lekérdezésekor");
            }
        }

        /// <summary>
        /// Empties the cache in place, keeping the dictionary object callers may hold, and clears
        /// the flag so the next Get queries again.
        /// </summary>
        public void Init()
        {
            _odMozgasJogcim.Clear();
            _isOsszesLekerdezve = false;
        }

        /// <summary>
        /// Applies one saved entity only after a full load was started. It removes a deleted one,
        /// updates a cached one in place through Refresh, and adds a new, non-deleted one with Add
        /// rather than AddSorted.
        /// </summary>
        public void RefreshEntity(DBMozgasJogcim entity)
        {
            if (_isOsszesLekerdezve)
            {
                if (_odMozgasJogcim.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odMozgasJogcim.Remove(entity.Id);
                    else
                    {
                        _odMozgasJogcim[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                        _odMozgasJogcim.Add(entity.Id, entity);
                }

            }
        }

        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);

            del.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), del);
            ShowProgressBar.Invoke(string.Format("Mozgás jogcímek lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Clears the cache before calling _refresh, so _refresh always takes its empty-cache
        /// branch and refills in sorted order. Its finally block closes the progress bar even
        /// though there is no catch block.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // We cannot touch the UI directly from this callback.  We could have any
            // arbitrary context here, as we are running on the ThreadPool thread.
            // Create a delegate that will run within the UI thread, then call the UI thread
            // synchronously with the Send API.

            SendOrPostCallback done = delegate(object o)
                                          {
                                              IAsyncResult car = (IAsyncResult) o;
                                              AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate) car.AsyncState;

                                              try
                                              {
                                                  ObservableDictionary<Int16, DBMozgasJogcim> od = del.EndInvoke(car);

                                                  _odMozgasJogcim.Clear();
                                                  _refresh(od);
                                              }
                                              finally
                                              {
                                                  CloseProgressBar.Invoke();
                                              }
                                          };
            _context.Send(done, ar);
        }

        /// <summary>
        /// Runs on a thread-pool thread. A fresh MozgasJogcimRepository built from DataSources
        /// returns the full dictionary.
        /// </summary>
        private ObservableDictionary<Int16, DBMozgasJogcim> _lekerdezes()
        {
            ObservableDictionary<Int16, DBMozgasJogcim> res = new ObservableDictionary<Int16, DBMozgasJogcim>();
            Int32 tickCount = System.Environment.TickCount;
            MozgasJogcimRepository _MozgasJogcimRepository = new MozgasJogcimRepository(DataSources.Instance.CreateRepositoryInfo());
            res = _MozgasJogcimRepository.MozgasJogcimOsszesLekerdezes();
            return res;
        }

        public delegate ObservableDictionary<Int16, DBMozgasJogcim> AsyncLekerdezesDelegate();


        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);

            // BeginInvoke returns at once, and RefreshCallbackMethod runs on a pool thread when
            // the query ends.
            del.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), del);
            ShowProgressBar.Invoke(string.Format("Mozgás jogcímek lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the pool thread and sends EndInvoke and _refresh to the captured context, with
        /// Send blocking until they return.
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
                                                  ObservableDictionary<Int16, DBMozgasJogcim> res = del.EndInvoke(car);

                                                  _refresh(res);
                                              }
                                              catch (Exception ex)
                                              {
                                                  _isOsszesLekerdezve = false;
                                                  Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a mozgás jogcímek lekérdezésekor");
                                              }
                                              finally
                                              {
                                                  CloseProgressBar.Invoke();
                                              }
                                          };
            _context.Send(done, ar);
        }

        /// <summary>
        /// Runs on the captured context. It works on a copy of the result values, so sorting does
        /// not reorder the result dictionary, whose keys are later used for the removal check.
        /// </summary>
        private void _refresh(ObservableDictionary<Int16,DBMozgasJogcim> res)
        {
            List<DBMozgasJogcim> lista = new List<DBMozgasJogcim>(res.Values);
        
            //Kilépésnél a nevet kell kicserélni
            foreach (DBMozgasJogcim entity in lista)
            {
                // Only Nev is copied onto the static KILEPES object; that object is not added to
                // the cache and does not replace the cached entity. The copy runs before the
                // empty-or-merge choice, so it happens on every load.
                if (entity.Id == DBMozgasJogcim.KILEPES.Id)
                {
                    DBMozgasJogcim.KILEPES.Nev = entity.Nev;
                }
            }

            INevComparer comp = new INevComparer();
            lista.Sort(comp);

            // An empty cache is filled in sorted order. Otherwise ids in both are refreshed in
            // place, new ids are inserted with AddSorted, and cached ids missing from the result
            // are removed. For example, cached {1,2} and result {2,3} refresh 2, add 3 and remove
            // 1.
            if (ODMozgasJogcim.Count == 0)
            {
                foreach (DBMozgasJogcim entity in lista)
                {
                    ODMozgasJogcim.Add(entity.Id, entity);
                }
            }
            else
            {
                foreach (DBMozgasJogcim jarat in lista)
                {
                    if (_odMozgasJogcim.ContainsKey(jarat.Id))
                        ODMozgasJogcim[jarat.Id].Refresh(jarat);
                    else
                        _odMozgasJogcim.AddSorted(jarat.Id, jarat, comp);
                }

                // Ids are gathered first and removed in a separate loop, so the dictionary is not
                // modified while its Values are being enumerated.
                List<Int16> discList = new List<Int16>();
                foreach (DBMozgasJogcim jarat in ODMozgasJogcim.Values)
                {
                    if (!res.ContainsKey(jarat.Id))
                        discList.Add(jarat.Id);
                }
                foreach (Int16 id in discList)
                {
                    ODMozgasJogcim.Remove(id);
                }
            }
        }
	}

	#endregion
}
