/*
 * Keeps one shared dictionary of DBMunkaidoSablon entities keyed by Id and fills it from
 * MunkaidoSablonRepository on a background thread. GetOsszesMunkaidoSablon or
 * RefreshOsszesMunkaidoSablon start the query through a delegate's BeginInvoke and return at once.
 * RefreshCallbackMethod then moves to the captured SynchronizationContext and merges the result
 * into the same dictionary instance, so callers holding it see the change. RefreshEntity applies
 * single-entity changes once a full load has been requested, and Init empties the cache so the
 * next Get queries again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Devices;
using Babilon.Display;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBMunkaidoSablonProvider : EntityBase
    {

        public delegate ObservableDictionary<int, DBMunkaidoSablon> AsyncLekerdezesDelegate();

        /// <summary>
        /// Created once by the static constructor; every caller shares this instance and its
        /// dictionary.
        /// </summary>
        private static DBMunkaidoSablonProvider _instance;
        /// <summary>
        /// Captured when the static constructor runs, so the class must first be touched on the UI
        /// thread for the merge callbacks to run there.
        /// </summary>
        private System.Threading.SynchronizationContext _context;
        private ObservableDictionary<int, DBMunkaidoSablon> _odMunkaidoSablon;
        /// <summary>
        /// Set to true as soon as a full query has been started, not when it finishes; it gates
        /// both the cache shortcut in GetOsszesMunkaidoSablon and RefreshEntity.
        /// </summary>
        private Boolean _isOsszesLekerdezve;

        /// <summary>
        /// Public fields assigned from outside; _refreshAsync and the callback call them, so both
        /// must be set before the first query.
        /// </summary>
        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBMunkaidoSablonProvider()
        {
            _instance = new DBMunkaidoSablonProvider();
        }

        private DBMunkaidoSablonProvider()
            : base()
        {
            _context = System.Threading.SynchronizationContext.Current;
            _odMunkaidoSablon = new ObservableDictionary<int, DBMunkaidoSablon>();
        }

        public static DBMunkaidoSablonProvider Instance
        {
            get
            {
                return _instance;
            }
        }

        #region public
        public ObservableDictionary<int, DBMunkaidoSablon> ODMunkaidoSablon
        {
            get { return _odMunkaidoSablon; }
        }

        /// <summary>
        /// Returns the cached dictionary without waiting: on the first call it is usually still
        /// empty and is filled in place later by the callback. Because the flag is raised right
        /// after the query starts, calls made in the meantime start no second query.
        /// </summary>
        public ObservableDictionary<int, DBMunkaidoSablon> GetOsszesMunkaidoSablon()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return ODMunkaidoSablon;
                _refreshAsync();
                _isOsszesLekerdezve = true;
                return ODMunkaidoSablon;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesMunkaidoSablon", "Hiba a munkaidő sablonok  lekérdezésekor", null);
                return ODMunkaidoSablon;
            }
        }

        /// <summary>
        /// Starts a new query regardless of the flag; the current contents stay visible until the
        /// callback merges the new result.
        /// </summary>
        public void RefreshOsszesMunkaidoSablon()
        {
            try
            {
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesMunkaidoSablon", "Hiba a munkaidő sablonok lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Clears the cache and the flag, so the next GetOsszesMunkaidoSablon queries again.
        /// </summary>
        public void Init()
        {
            _odMunkaidoSablon.Clear();
            _isOsszesLekerdezve = false;
        }

        /// <summary>
        /// Ignored until a full load has been requested, because that load will bring the entity
        /// anyway. Existing entries are refreshed in place so objects already handed out stay
        /// current; a deleted entity is removed, and a new, not deleted one is added with Add
        /// rather than AddSorted.
        /// </summary>
        public void RefreshEntity(DBMunkaidoSablon entity)
        {
            if (_isOsszesLekerdezve)
            {
                if (_odMunkaidoSablon.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odMunkaidoSablon.Remove(entity.Id);
                    else
                    {
                        _odMunkaidoSablon[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                        _odMunkaidoSablon.Add(entity.Id, entity);
                }
            }
        }
        #endregion

        #region private

        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(_lekerdezes);
            d.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), d);
            ShowProgressBar(string.Format("Munkaidő sablonok lekérdezése..."), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                    ObservableDictionary<int, DBMunkaidoSablon> od = del.EndInvoke(result);

                    _odMunkaidoSablon.Clear();

                    foreach (DBMunkaidoSablon c in od.Values)
                    {
                        _odMunkaidoSablon.Add(c.Id, c);
                    }
                }
                finally
                {
                    CloseProgressBar();
                }
            };

            _context.Send(callback, ar);
        }

        /// <summary>
        /// Runs on the worker thread started by BeginInvoke and returns the repository's full
        /// result; the empty dictionary created first is replaced by it.
        /// </summary>
        private ObservableDictionary<int, DBMunkaidoSablon> _lekerdezes()
        {
            ObservableDictionary<int, DBMunkaidoSablon> od = new ObservableDictionary<int, DBMunkaidoSablon>();

            int start = System.Environment.TickCount;

            MunkaidoSablonRepository repo = new MunkaidoSablonRepository(DataSources.Instance.CreateRepositoryInfo());
            od = repo.MunkaidoSablonOsszesLekerdezes();

            return od;
        }


        /// <summary>
        /// Starts _lekerdezes through BeginInvoke and passes the delegate itself as AsyncState, so
        /// the callback can call EndInvoke on it; the progress bar is shown after the query has
        /// been started.
        /// </summary>
        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(_lekerdezes);
            d.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), d);
            ShowProgressBar(string.Format("Munkaidő sablonok lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread when the query ends and hands the merge to _context with Send,
        /// which waits until it has run there. EndInvoke rethrows any query exception inside the
        /// try, so it is logged and the flag is reset, letting the next GetOsszesMunkaidoSablon
        /// retry; the progress bar is closed in every case.
        /// </summary>
        private void RefreshCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                    ObservableDictionary<int, DBMunkaidoSablon> od = del.EndInvoke(result);

                    List<DBMunkaidoSablon> list = new List<DBMunkaidoSablon>(od.Values);
                    INevComparer comparer = new INevComparer();
                    // Sorting first means the empty-cache branch adds entries in INevComparer
                    // order.
                    list.Sort(comparer);

                    if (ODMunkaidoSablon.Count == 0)
                    {
                        foreach (DBMunkaidoSablon c in list)
                        {
                            ODMunkaidoSablon.Add(c.Id, c);
                        }
                    }
                    else
                    {
                        // Merge that keeps the dictionary instance: for cached ids {1,2,3} and
                        // fetched ids {2,3,4}, entries 2 and 3 are refreshed in place, 4 is
                        // inserted at its sorted position, and 1 is removed below.
                        foreach (DBMunkaidoSablon c in list)
                        {
                            if (_odMunkaidoSablon.ContainsKey(c.Id))
                                ODMunkaidoSablon[c.Id].Refresh(c);
                            else
                                _odMunkaidoSablon.AddSorted(c.Id, c, comparer);
                        }

                        // Keys to drop are collected first so the dictionary is not changed while
                        // its Values are being enumerated.
                        List<int> removeKeys = new List<int>();
                        foreach (DBMunkaidoSablon u in ODMunkaidoSablon.Values)
                        {
                            if (!od.ContainsKey(u.Id))
                                removeKeys.Add(u.Id);
                        }

                        foreach (int key in removeKeys)
                        {
                            ODMunkaidoSablon.Remove(key);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _isOsszesLekerdezve = false;
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a munkaidő sablonok lekérdezésekor", null);
                }
                finally
                {
                    CloseProgressBar();
                }

            };

            _context.Send(callback, ar);
        }
        #endregion
    }
}
