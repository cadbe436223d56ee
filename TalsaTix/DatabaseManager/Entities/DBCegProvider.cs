/*
 * Keeps a process-wide cache of DBCeg entities keyed by Id, filled by a background query through
 * CegRepository and merged on the captured synchronization context. GetOsszesCeg starts that query
 * only on its first call and returns the cache at once, so callers get a collection that fills in
 * later. RefreshOsszesCeg forces a new query, and RefreshEntity applies single saved or deleted
 * entities to an already requested cache. Init empties the cache and clears the loaded flag, so
 * the next GetOsszesCeg queries again.
 */
using System;
using System.Text;
using System.Threading;
using TalsaTix.Classes;
using System.Collections.Generic;
using TalsaTix.Interfaces;
using Babilon.Display;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBCegProvider : EntityBase
    {
        private static DBCegProvider _instance;
        private SynchronizationContext _context;
        private ObservableDictionary<short, DBCeg> _odCeg;

        /// <summary>
        /// Set as soon as a query is started, not when it completes, so later GetOsszesCeg calls do
        /// not start another query; it stays set even if that query fails.
        /// </summary>
        private bool _isOsszesLekerdezve;

        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBCegProvider()
        {
            _instance = new DBCegProvider();
        }

        private DBCegProvider()
        {
            // Callbacks are sent to this captured context, so the thread that first touches this
            // type decides where the cache is filled.
            _context = SynchronizationContext.Current;
            _odCeg = new ObservableDictionary<short, DBCeg>();
        }

        public static DBCegProvider Instance { get { return _instance; } }
        public ObservableDictionary<short, DBCeg> ODCeg { get { return _odCeg; } }

        public ObservableDictionary<short, DBCeg> GetOsszesCeg()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return _odCeg;
                _refreshAsync();
                _isOsszesLekerdezve = true;
                return _odCeg;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesCeg", "Hiba a cégek lekérdezésekor");
                return _odCeg;
            }
        }

        public void RefreshOsszesCeg()
        {
            try
            {
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesCeg", "Hiba a cégek lekérdezésekor");
            }
        }

        public void Init()
        {
            _odCeg.Clear();
            _isOsszesLekerdezve = false;
        }

        public void RefreshEntity(DBCeg entity)
        {
            // Nothing happens until the full list has been requested. An existing entry is updated
            // in place with Refresh, so the cached object is kept. A new non-deleted entity is
            // appended with Add rather than placed by name, and a deleted entity that is not
            // cached is ignored.
            if(_isOsszesLekerdezve)
            {
                if(_odCeg.ContainsKey(entity.Id))
                {
                    if(entity.IsDeleted)
                        _odCeg.Remove(entity.Id);
                    else
                    {
                        _odCeg[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if(!entity.IsDeleted)
                        _odCeg.Add(entity.Id, entity);
                }
            }
        }

        public String GetCegIdList()
        {
            // May start the first load, but the result is built from whatever is cached now.
            // Cached Ids 3 and 7 give "3,7", and an empty cache gives "-1". On the captured
            // context's thread, the first call still sees an empty cache, because the merge cannot
            // run until this call returns.
            GetOsszesCeg();
            StringBuilder retVal = new StringBuilder();
            if (ODCeg.Count == 0)
                retVal.Append("-1");
            else
            {
                bool elso = true;
                foreach (DBCeg row in ODCeg.OC)
                {
                    if (!elso) retVal.Append(",");
                    else elso = false;
                    retVal.Append(String.Format("{0}", row.Id));
                }
            }
            return retVal.ToString();
        }

        #region AsyncLekerdezes
        public delegate ObservableDictionary<short, DBCeg> AsyncLekerdezesDelegate();

        private ObservableDictionary<short, DBCeg> _lekerdezes()
        {
            ObservableDictionary<short, DBCeg> retVal = new ObservableDictionary<short, DBCeg>();
            int t1 = Environment.TickCount;
            CegRepository rep = new CegRepository(DataSources.Instance.CreateRepositoryInfo());
            retVal = rep.CegOsszesLekerdezes();
            return retVal;
        }

        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate bgLekerdezes = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate travels as the async state so RefreshCallbackMethod can call EndInvoke
            // on it. ShowProgressBar must be assigned before the query is started.
            bgLekerdezes.BeginInvoke(RefreshCallbackMethod, bgLekerdezes);
            ShowProgressBar(String.Format("Cégek lekérdezése..."), 0, true, "Kérem várjon");
        }

        void RefreshCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callBackSend = delegate(Object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate asyncLekerdezes = (AsyncLekerdezesDelegate)result.AsyncState;
                    // A failed query's exception is rethrown here into the catch, and the cache
                    // stays as it was.
                    var res = asyncLekerdezes.EndInvoke(result);
                    //Elemek rendezése név szerint
                    List<DBCeg> newList = new List<DBCeg>(res.Values);
                    INevComparer comparerNev = new INevComparer();
                    newList.Sort(comparerNev);

                    // An empty cache takes the sorted list as is; otherwise the result is merged
                    // so cached objects stay in place. For example, with cache {1,2,3} and result
                    // {2,3,4}, 2 and 3 are refreshed, 4 is inserted with AddSorted, and 1 is
                    // removed.
                    if (ODCeg.Count == 0)
                    {
                        foreach (DBCeg newItem in newList)
                        {
                            ODCeg.Add(newItem.Id, newItem);
                        }
                    }
                    else
                    {
                        foreach (DBCeg newItem in newList)
                        {
                            if (ODCeg.ContainsKey(newItem.Id))
                                ODCeg[newItem.Id].Refresh(newItem);
                            else
                                ODCeg.AddSorted(newItem.Id, newItem, comparerNev);
                        }
                        // Ids to remove are collected first and removed afterwards, so the Values
                        // enumeration is not changed while it runs.
                        List<short> toDelete = new List<short>();
                        foreach (DBCeg oldItem in ODCeg.Values)
                        {
                            if (!res.ContainsKey(oldItem.Id))
                                toDelete.Add(oldItem.Id);
                        }
                        foreach (var item in toDelete)
                        {
                            ODCeg.Remove(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a cégek lekérdezésekor");
                }
                finally
                {
                    CloseProgressBar();
                }
            };
            // Send blocks this pool thread until the merge has run on the captured context.
            this._context.Send(callBackSend, ar);
        }
        #endregion
    }
}
