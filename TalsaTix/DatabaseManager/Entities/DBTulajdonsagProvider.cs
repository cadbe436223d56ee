/*
 * Caches all DBTulajdonsag entities by Id and loads them from TulajdonsagRepository on a worker
 * thread, passing in the guest groups from DBVendegCsoportProvider. RefreshCallbackMethod merges
 * the result on the captured SynchronizationContext into the same dictionary, sorted by
 * INevComparer, and then raises ChangedEvent. RefreshEntity applies single changes once a full
 * load has been requested, raises ChangedEvent too and passes the entity on to DataSources. Init
 * clears the cache so the next GetOsszesTulajdonsag queries again.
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
    public class DBTulajdonsagProvider : EntityBase
    {

        /// <summary>
        /// Takes the guest-group dictionary so that the query on the worker thread receives it as
        /// its argument.
        /// </summary>
        public delegate ObservableDictionary<int, DBTulajdonsag> AsyncLekerdezesDelegate(ObservableDictionary<int, DBVendegCsoport> odVCS);

        public delegate void ChangedEventHandler(object sender);

        private static DBTulajdonsagProvider _instance;
        /// <summary>
        /// Captured when the static constructor runs, so the merge and the ChangedEvent that
        /// follows it run on the context of the thread that first touched the class.
        /// </summary>
        private System.Threading.SynchronizationContext _context;
        private ObservableDictionary<int, DBTulajdonsag> _odTulajdonsag;
        /// <summary>
        /// Set as soon as a query is started; it gates the shortcut in GetOsszesTulajdonsag and
        /// RefreshEntity.
        /// </summary>
        private Boolean _isOsszesLekerdezve;

        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBTulajdonsagProvider()
        {
            _instance = new DBTulajdonsagProvider();
        }

        private DBTulajdonsagProvider()
            : base()
        {
            _context = System.Threading.SynchronizationContext.Current;
            _odTulajdonsag = new ObservableDictionary<int, DBTulajdonsag>();
        }

        public static DBTulajdonsagProvider Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Raised after each successful merge, on the context thread, and by every RefreshEntity
        /// call made while the flag is set, even when that call changed nothing in the dictionary.
        /// </summary>
        public event DBTulajdonsagProvider.ChangedEventHandler ChangedEvent;

        /// <summary>
        /// Checks for null because the event has no handlers until someone subscribes.
        /// </summary>
        private void RaiseChangedEvent(object sender)
        {
            if (ChangedEvent != null)
                ChangedEvent(sender);
        }

        #region public
        public ObservableDictionary<int, DBTulajdonsag> ODTulajdonsag
        {
            get { return _odTulajdonsag; }
        }

        public void Init()
        {
            _odTulajdonsag.Clear();
            _isOsszesLekerdezve = false;
        }

        /// <summary>
        /// Also triggers the guest-group load, which may itself still be pending, so the groups
        /// passed in can be empty. ChangedEvent is raised by the callback once the data has been
        /// merged.
        /// </summary>
        public ObservableDictionary<int, DBTulajdonsag> GetOsszesTulajdonsag()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return _odTulajdonsag;
                _refreshAsync(DBVendegCsoportProvider.Instance.GetOsszesVendegCsoport());
                _isOsszesLekerdezve = true;
                return _odTulajdonsag;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesTulajdonsag", "Hiba a tulajdonságok lekérdezésekor", null);
                return _odTulajdonsag;
            }
        }

        public void RefreshOsszesTulajdonsag()
        {
            try
            {
                // ChangedEvent is raised only by the callback, once the data has been merged.
                _refreshAsync(DBVendegCsoportProvider.Instance.GetOsszesVendegCsoport());
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesTulajdonsag", "Hiba a tulajdonságok lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns null for ids not yet merged.
        /// </summary>
        public DBTulajdonsag GetTulajdonsag(int id)
        {
            if (_odTulajdonsag.ContainsKey(id))
                return _odTulajdonsag[id];
            else
                return null;
        }

        /// <summary>
        /// Existing entries are refreshed in place so references already handed out stay current;
        /// deleted ones are removed and new, not deleted ones are added with Add rather than
        /// AddSorted. A deleted id that is not cached still raises ChangedEvent and is passed on to
        /// DataSources.
        /// </summary>
        public void RefreshEntity(DBTulajdonsag entity)
        {
            if (_isOsszesLekerdezve)
            {
                if (_odTulajdonsag.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odTulajdonsag.Remove(entity.Id);
                    else
                    {
                        _odTulajdonsag[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                        _odTulajdonsag.Add(entity.Id, entity);
                }

                RaiseChangedEvent(this);

                DataSources.Instance.RefreshTulajdonsag(entity);
            }
        }
        #endregion

        #region private

        /// <summary>
        /// Runs on the worker thread and returns the repository's result for the given guest
        /// groups; the empty dictionary created first is replaced by it.
        /// </summary>
        private ObservableDictionary<int, DBTulajdonsag> _lekerdezes(ObservableDictionary<int, DBVendegCsoport> odVCS)
        {
            ObservableDictionary<int, DBTulajdonsag> od = new ObservableDictionary<int, DBTulajdonsag>();

            int start = System.Environment.TickCount;

            TulajdonsagRepository repo = new TulajdonsagRepository(DataSources.Instance.CreateRepositoryInfo());
            od = repo.TulajdonsagOsszesLekerdezes(odVCS);

            return od;
        }


        /// <summary>
        /// Passes odVCS as the BeginInvoke argument and the delegate as AsyncState, which the
        /// callback needs for EndInvoke.
        /// </summary>
        private void _refreshAsync(ObservableDictionary<int, DBVendegCsoport> odVCS)
        {
            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(_lekerdezes);
            d.BeginInvoke(odVCS, new AsyncCallback(RefreshCallbackMethod), d);
            ShowProgressBar(string.Format("Tulajdonságok lekérdezése..."), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread and uses Send, which waits until the merge has run on
        /// _context. An exception from EndInvoke or from the merge is caught there: the flag is
        /// reset so the next GetOsszesTulajdonsag retries, ChangedEvent is not raised, and the
        /// progress bar is closed in every case.
        /// </summary>
        private void RefreshCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                    ObservableDictionary<int, DBTulajdonsag> od = del.EndInvoke(result);

                    List<DBTulajdonsag> list = new List<DBTulajdonsag>(od.Values);
                    INevComparer comparer = new INevComparer();
                    list.Sort(comparer);

                    // On the first load the sorted list is added in order.
                    if (ODTulajdonsag.Count == 0)
                    {
                        foreach (DBTulajdonsag c in list)
                        {
                            ODTulajdonsag.Add(c.Id, c);
                        }
                    }
                    else
                    {
                        // Example: cached ids {1,2,3} and fetched ids {3,4}: 3 is refreshed, 4 is
                        // inserted by AddSorted, and 1 and 2 are removed below; the dictionary
                        // instance stays the same.
                        foreach (DBTulajdonsag c in list)
                        {
                            if (ODTulajdonsag.ContainsKey(c.Id))
                                ODTulajdonsag[c.Id].Refresh(c);
                            else
                                ODTulajdonsag.AddSorted(c.Id, c, comparer);
                        }

                        // Gathered first so the dictionary is not changed while its Values are
                        // enumerated.
                        List<int> removeKeys = new List<int>();
                        foreach (DBTulajdonsag u in ODTulajdonsag.Values)
                        {
                            if (!od.ContainsKey(u.Id))
                                removeKeys.Add(u.Id);
                        }

                        foreach (int key in removeKeys)
                        {
                            ODTulajdonsag.Remove(key);
                        }
                    }

                    RaiseChangedEvent(this);
                }
                catch (Exception ex)
                {
                    _isOsszesLekerdezve = false;
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a tulajdonságok lekérdezésekor", null);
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
