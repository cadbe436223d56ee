/*
 * Caches DBCsatorna entities by int Id for the whole process. The cache is filled asynchronously
 * from CsatornaRepository and merged on the synchronization context captured at construction.
 * GetOsszesCsatorna triggers one load and returns the cache at once, RefreshOsszesCsatorna reloads
 * on demand, and GetCsatorna reads the cache without querying. RefreshEntity applies individual
 * saves and deletes once a load has been requested, and Init clears everything so the next
 * GetOsszesCsatorna queries again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using Babilon.Display;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBCsatornaProvider : EntityBase
    {
        private static DBCsatornaProvider _instance;
        private SynchronizationContext _context;
        private ObservableDictionary<Int32, DBCsatorna> _odCsatorna;

        /// <summary>
        /// Marked true the moment a query starts, before any data arrives, and left true if that
        /// query fails; Init is the only place it is cleared.
        /// </summary>
        private bool _isOsszesLekerdezve;

        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBCsatornaProvider()
        {
            _instance = new DBCsatornaProvider();
        }

        private DBCsatornaProvider()
        {
            // Refresh callbacks are sent to the context of the thread that first touched this
            // type.
            _context = SynchronizationContext.Current;
            _odCsatorna = new ObservableDictionary<int, DBCsatorna>();
        }

        public static DBCsatornaProvider Instance { get { return _instance; } }
        public ObservableDictionary<int, DBCsatorna> ODCsatorna { get { return _odCsatorna; } }

        #region Common Functions

        /// <summary>
        /// Also re-enables the first-call load in GetOsszesCsatorna.
        /// </summary>
        public void Init()
        {
            _odCsatorna.Clear();
            _isOsszesLekerdezve = false;
        }

        public ObservableDictionary<int, DBCsatorna> GetOsszesCsatorna()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return _odCsatorna;
                _refreshAsync();
                _isOsszesLekerdezve = true;
                return _odCsatorna;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesCsatorna", "Hiba a kommunikáció tipusok lekérdezésekor");
                return _odCsatorna;
            }
        }

        public void RefreshOsszesCsatorna()
        {
            try
            {
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesCsatorna", "Hiba a kommunikáció tipusok lekérdezésekor");
            }
        }

        #endregion

        public DBCsatorna GetCsatorna(Int32 id)
        {
            // Reads only the cache and starts no query. It returns null for an unknown id, or for
            // any id while the background load has not yet merged.
            if (_odCsatorna.ContainsKey(id))
                return _odCsatorna[id];
            else return null;
        }

        public void RefreshEntity(DBCsatorna entity)
        {
            // Ignored until a full load has been requested. A deleted cached entry is removed, and
            // a live cached entry is refreshed in place. A new live entry is appended with Add
            // rather than sorted in by name.
            if (_isOsszesLekerdezve)
            {
                if (_odCsatorna.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odCsatorna.Remove(entity.Id);
                    else
                    {
                        _odCsatorna[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                        _odCsatorna.Add(entity.Id, entity);
                }
            }
        }

        #region AsyncLekerdezes
        public delegate ObservableDictionary<int, DBCsatorna> AsyncLekerdezesDelegate();

        private ObservableDictionary<int, DBCsatorna> _lekerdezes()
        {
            ObservableDictionary<int, DBCsatorna> retVal = new ObservableDictionary<int, DBCsatorna>();
            int t1 = Environment.TickCount;
            // The RepositoryInfo is built directly from DataSources.Instance.DataManager, unlike
            // the CreateRepositoryInfo call the other providers use. This runs on the pool thread.
            CsatornaRepository rep = new CsatornaRepository(new RepositoryInfo(DataSources.Instance.DataManager));
            retVal = rep.CsatornaOsszesLekerdezes();
            return retVal;
        }

        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate bgLekerdezes = new AsyncLekerdezesDelegate(_lekerdezes);
            // Passing the delegate as its own async state lets RefreshCallbackMethod end the call.
            // ShowProgressBar must be assigned first.
            bgLekerdezes.BeginInvoke(RefreshCallbackMethod, bgLekerdezes);
            ShowProgressBar(String.Format("Kommunikáció tipusok lekérdezése..."), 0, true, "Kérem várjon");
        }

        void RefreshCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callBackSend = delegate(Object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate asyncLekerdezes = (AsyncLekerdezesDelegate)result.AsyncState;
                    // Exceptions from the query reappear here, so a failed load only logs and
                    // keeps the old cache.
                    var res = asyncLekerdezes.EndInvoke(result);
                    //Elemek rendezése név szerint
                    List<DBCsatorna> newList = new List<DBCsatorna>(res.Values);
                    INevComparer comparerNev = new INevComparer();
                    newList.Sort(comparerNev);

                    // An empty cache receives the sorted items in order. Otherwise the result is
                    // merged: with cache {10,20} and result {20,30}, 20 is refreshed, 30 is placed
                    // by AddSorted, and 10 is dropped.
                    if (ODCsatorna.Count == 0)
                    {
                        foreach (DBCsatorna newItem in newList)
                        {
                            ODCsatorna.Add(newItem.Id, newItem);
                        }
                    }
                    else
                    {
                        foreach (DBCsatorna newItem in newList)
                        {
                            if (ODCsatorna.ContainsKey(newItem.Id))
                                ODCsatorna[newItem.Id].Refresh(newItem);
                            else
                                ODCsatorna.AddSorted(newItem.Id, newItem, comparerNev);
                        }
                        // Ids are gathered in a separate list so the Values loop is not modified
                        // while it runs.
                        List<Int32> toDelete = new List<Int32>();
                        foreach (DBCsatorna oldItem in ODCsatorna.Values)
                        {
                            if (!res.ContainsKey(oldItem.Id))
                                toDelete.Add(oldItem.Id);
                        }
                        foreach (var item in toDelete)
                        {
                            ODCsatorna.Remove(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a kommunikáció tipusok lekérdezésekor");
                }
                finally
                {
                    CloseProgressBar();
                }
            };
            // The pool thread waits here until the merge has finished on the captured context.
            this._context.Send(callBackSend, ar);
        }
        #endregion
    }
}
