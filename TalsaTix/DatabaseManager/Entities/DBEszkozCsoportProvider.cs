/*
 * Caches DBEszkozCsoport entities by int Id, using the loaded flag, synchronization context,
 * progress-bar delegates and data manager inherited from DBProviderBase. A query runs on a pool
 * thread through EszkozCsoportRepository, and its result is sent back to the captured context and
 * merged by _refresh. Here a failed query clears the loaded flag, so the next
 * GetOsszesEszkozCsoport retries. Entities added one at a time by RefreshEntity are placed with
 * AddSorted, matching the order of a full refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalsaTix.Classes;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBEszkozCsoportProvider : DBProviderBase
    {
        private static DBEszkozCsoportProvider _instance;
        ObservableDictionary<Int32, DBEszkozCsoport> _odEszkozCsoport;

        static DBEszkozCsoportProvider()
        {
            _instance = new DBEszkozCsoportProvider();
        }

        private DBEszkozCsoportProvider()
        {
            _odEszkozCsoport = new ObservableDictionary<Int32, DBEszkozCsoport>();
        }

        public static DBEszkozCsoportProvider Instance { get { return _instance; } }
        public ObservableDictionary<Int32, DBEszkozCsoport> ODEszkozCsoport { get { return _odEszkozCsoport; } }

        public ObservableDictionary<Int32, DBEszkozCsoport> GetOsszesEszkozCsoport()
        {
            try
            {
                // On the first call this delegates to RefreshOsszesEszkozCsoport, which already
                // sets the flag. The cache returned is still being filled in the background.
                if(IsOsszesLekerdezve)
                    return ODEszkozCsoport;
                RefreshOsszesEszkozCsoport();
                IsOsszesLekerdezve = true;
                return ODEszkozCsoport;
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "GetOsszesEszkozCsoport", "Hiba az Eszköz csoportok lekérdezésekor");
                return ODEszkozCsoport;
            }
        }

        /// <summary>
        /// Returns the cache straight away, before the background query finishes. A caller that
        /// needs the data must wait for the merge on the captured context.
        /// </summary>
        public ObservableDictionary<Int32, DBEszkozCsoport> RefreshOsszesEszkozCsoport()
        {
            try
            {
                _refreshAsync();
                IsOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "RefreshOsszesEszkozCsoport", "Hiba az Eszköz csoportok lekérdezésekor");
            }
            return ODEszkozCsoport;
        }

        /// <summary>
        /// Empties the cache and clears the flag, so the next GetOsszesEszkozCsoport starts a new
        /// query.
        /// </summary>
        public override void Init()
        {
            _odEszkozCsoport.Clear();
            IsOsszesLekerdezve = false;
        }

        public void RefreshEntity(DBEszkozCsoport entity)
        {
            // Single changes apply only after a load has been requested. Deleted cached entries
            // are removed, and live cached entries are refreshed in place, keeping the cached
            // object.
            if(IsOsszesLekerdezve)
            {
                if (_odEszkozCsoport.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odEszkozCsoport.Remove(entity.Id);
                    else
                    {
                        _odEszkozCsoport[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                    {
                        // New entities are inserted with the same INevComparer the full refresh
                        // sorts with, so they keep the same position they would get after a
                        // reload.
                        INevComparer comparerNev = new INevComparer();
                        _odEszkozCsoport.AddSorted(entity.Id, entity, comparerNev);
                    }
                }
            }
        }

        #region AsyncLekerdezes

        public delegate ObservableDictionary<Int32, DBEszkozCsoport> AsyncLekerdezesDelegate();

        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate bgLekerdezes = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is its own async state so the callback can call EndInvoke.
            // ShowProgressBar from the base must be assigned before this runs.
            bgLekerdezes.BeginInvoke(RefreshCallbackMethod, bgLekerdezes);
            ShowProgressBar(String.Format("Eszköz csoportok lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Query errors rethrown by EndInvoke are logged and the cache is marked not loaded; the
        /// progress bar is closed regardless.
        /// </summary>
        void RefreshCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callBackSend = delegate(Object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate asyncLekerdezes = (AsyncLekerdezesDelegate)result.AsyncState;
                    ObservableDictionary<Int32, DBEszkozCsoport> res = asyncLekerdezes.EndInvoke(result);
                    _refresh(res);
                }
                catch (Exception ex)
                {
                    // Clearing the flag lets the next GetOsszesEszkozCsoport start a fresh query
                    // instead of returning an unfilled cache.
                    IsOsszesLekerdezve = false;
                    Babilon.Display.Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba az Eszköz csoportok lekérdezésekor");
                }
                finally
                {
                    CloseProgressBar();
                }
            };
            // Send runs the merge on the captured context and blocks this pool thread until it
            // completes.
            this._context.Send(callBackSend, ar);
        }

        private ObservableDictionary<Int32, DBEszkozCsoport> _lekerdezes()
        {
            ObservableDictionary<Int32, DBEszkozCsoport> retVal = new ObservableDictionary<Int32, DBEszkozCsoport>();
            // The repository and its RepositoryInfo are built on the pool thread for each query,
            // from the data manager the base supplies.
            DM dm = GET_DATA_MANAGER();
            EszkozCsoportRepository rep = new EszkozCsoportRepository(new RepositoryInfo(dm));
            retVal = rep.EszkozCsoportOsszesLekerdezes();
            return retVal;
        }

        /// <summary>
        /// Runs on the captured context with the freshly queried dictionary. An empty cache takes
        /// the sorted items in order; otherwise they are merged. For example, with cache {1,4} and
        /// result {4,9}, 4 is refreshed, 9 is placed by AddSorted, and 1 is removed.
        /// </summary>
        private void _refresh(ObservableDictionary<Int32, DBEszkozCsoport> res)
        {
            //Elemek rendezése név szerint
            List<DBEszkozCsoport> newList = new List<DBEszkozCsoport>(res.Values);
            INevComparer comparerNev = new INevComparer();
            newList.Sort(comparerNev);

            if (ODEszkozCsoport.Count == 0)
            {
                foreach (DBEszkozCsoport newItem in newList)
                {
                    ODEszkozCsoport.Add(newItem.Id, newItem);
                }
            }
            else
            {
                foreach (DBEszkozCsoport newItem in newList)
                {
                    if (ODEszkozCsoport.ContainsKey(newItem.Id))
                        ODEszkozCsoport[newItem.Id].Refresh(newItem);
                    else
                        ODEszkozCsoport.AddSorted(newItem.Id, newItem, comparerNev);
                }
                // Stale ids are gathered first and removed afterwards, so the Values loop is not
                // modified while it runs.
                List<Int32> toDelete = new List<Int32>();
                foreach (DBEszkozCsoport oldItem in ODEszkozCsoport.Values)
                {
                    if (!res.ContainsKey(oldItem.Id))
                        toDelete.Add(oldItem.Id);
                }
                foreach (var item in toDelete)
                {
                    ODEszkozCsoport.Remove(item);
                }
            }
        }
        #endregion
    }
}
