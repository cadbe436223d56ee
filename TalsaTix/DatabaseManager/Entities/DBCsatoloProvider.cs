/*
 * Caches DBCsatolo entities by short Id for the whole process. Loading runs in the background
 * through CsatoloRepository, and the result is merged on the synchronization context captured at
 * construction. GetOsszesCsatolo triggers the query once and hands back the cache immediately,
 * while RefreshOsszesCsatolo always queries. RefreshEntity keeps an already requested cache in
 * step with single saved or deleted entities, and Init resets the cache and flag so the next
 * GetOsszesCsatolo loads again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using Babilon.Display;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBCsatoloProvider : EntityBase
    {
        private static DBCsatoloProvider _instance;
        private SynchronizationContext _context;
        private ObservableDictionary<short, DBCsatolo> _odCsatolo;

        /// <summary>
        /// Becomes true when a query is started, not when it finishes, and nothing here resets it
        /// on a failed query; only Init clears it.
        /// </summary>
        private bool _isOsszesLekerdezve;

        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBCsatoloProvider()
        {
            _instance = new DBCsatoloProvider();
        }

        private DBCsatoloProvider()
        {
            // The context of the thread that first touches this type; every refresh merge is sent
            // there.
            _context = SynchronizationContext.Current;
            _odCsatolo = new ObservableDictionary<short, DBCsatolo>();
        }

        public static DBCsatoloProvider Instance { get { return _instance; } }
        public ObservableDictionary<short, DBCsatolo> ODCsatolo { get { return _odCsatolo; } }

        public ObservableDictionary<short, DBCsatolo> GetOsszesCsatolo()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return _odCsatolo;
                _refreshAsync();
                _isOsszesLekerdezve = true;
                return _odCsatolo;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesCsatolo", "Hiba a logikai egységek lekérdezésekor");
                return _odCsatolo;
            }
        }

        public void RefreshOsszesCsatolo()
        {
            try
            {
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesCsatolo", "Hiba a logikai egységek lekérdezésekor");
            }
        }

        public void Init()
        {
            _odCsatolo.Clear();
            _isOsszesLekerdezve = false;
        }

        public void RefreshEntity(DBCsatolo entity)
        {
            // Single changes are applied only after the full list has been requested. A cached
            // entity that is now deleted is removed, and a live cached one is refreshed in place.
            // An unknown live entity is appended with Add, not inserted by name.
            if(_isOsszesLekerdezve)
            {
                if(_odCsatolo.ContainsKey(entity.Id))
                {
                    if(entity.IsDeleted)
                        _odCsatolo.Remove(entity.Id);
                    else
                    {
                        _odCsatolo[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if(!entity.IsDeleted)
                        _odCsatolo.Add(entity.Id, entity);
                }
            }
        }

        #region AsyncLekerdezes
        public delegate ObservableDictionary<short, DBCsatolo> AsyncLekerdezesDelegate();

        private ObservableDictionary<short, DBCsatolo> _lekerdezes()
        {
            ObservableDictionary<short, DBCsatolo> retVal = new ObservableDictionary<short, DBCsatolo>();
            int t1 = Environment.TickCount;
            CsatoloRepository rep = new CsatoloRepository(DataSources.Instance.CreateRepositoryInfo());
            retVal = rep.CsatoloLekerdezes();
            return retVal;
        }

        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate bgLekerdezes = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate itself is the async state, giving the callback what it needs for
            // EndInvoke. The progress-bar delegates must already be assigned.
            bgLekerdezes.BeginInvoke(RefreshCallbackMethod, bgLekerdezes);
            ShowProgressBar(String.Format("Logikai egységek lekérdezése..."), 0, true, "Kérem várjon");
        }

        void RefreshCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callBackSend = delegate(Object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate asyncLekerdezes = (AsyncLekerdezesDelegate)result.AsyncState;
                    // EndInvoke surfaces any exception from CsatoloRepository here, so a failed
                    // load is logged and leaves the cache untouched.
                    var res = asyncLekerdezes.EndInvoke(result);
                    //Elemek rendezése név szerint
                    List<DBCsatolo> newList = new List<DBCsatolo>(res.Values);
                    INevComparer comparerNev = new INevComparer();
                    newList.Sort(comparerNev);

                    // The first load adds the sorted items directly. Later loads merge into the
                    // existing objects: with cache {5,6} and result {6,8}, 6 is refreshed, 8 goes
                    // in by AddSorted, and 5 is removed.
                    if (ODCsatolo.Count == 0)
                    {
                        foreach (DBCsatolo newItem in newList)
                        {
                            ODCsatolo.Add(newItem.Id, newItem);
                        }
                    }
                    else
                    {
                        foreach (DBCsatolo newItem in newList)
                        {
                            if (ODCsatolo.ContainsKey(newItem.Id))
                                ODCsatolo[newItem.Id].Refresh(newItem);
                            else
                                ODCsatolo.AddSorted(newItem.Id, newItem, comparerNev);
                        }
                        // Removal is deferred until the Values loop has finished, so that
                        // enumeration is not modified mid-loop.
                        List<short> toDelete = new List<short>();
                        foreach (DBCsatolo oldItem in ODCsatolo.Values)
                        {
                            if (!res.ContainsKey(oldItem.Id))
                                toDelete.Add(oldItem.Id);
                        }
                        foreach (var item in toDelete)
                        {
                            ODCsatolo.Remove(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a logikai egységek lekérdezésekor");
                }
                finally
                {
                    CloseProgressBar();
                }
            };
            // Runs the merge synchronously on the captured context while this pool thread waits.
            this._context.Send(callBackSend, ar);
        }
        #endregion
    }
}
