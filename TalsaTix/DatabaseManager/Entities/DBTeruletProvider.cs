/*
 * Caches all DBTerulet entities by Id in one dictionary that GetOsszesTerulet fills from
 * TeruletRepository on a worker thread and that RefreshCallbackMethod then merges, in INevComparer
 * order, on the captured SynchronizationContext. The dictionary instance is never replaced, so
 * callers keep the reference returned by GetOsszesTerulet and see it fill in later. GetTerulet and
 * RefreshEntity work on whatever has been merged so far, and Init clears everything so the next
 * call queries again.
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
    public class DBTeruletProvider : EntityBase
    {

        public delegate ObservableDictionary<int, DBTerulet> AsyncLekerdezesDelegate();

        private static DBTeruletProvider _instance;
        /// <summary>
        /// Captured by the static constructor from the thread that first touches the class; the
        /// callback's Send runs the merge on that context.
        /// </summary>
        private System.Threading.SynchronizationContext _context;
        private ObservableDictionary<int, DBTerulet> _odTerulet;
        /// <summary>
        /// Raised as soon as a query is started, so repeated GetOsszesTerulet calls while it runs
        /// do not start another.
        /// </summary>
        private Boolean _isOsszesLekerdezve;

        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBTeruletProvider()
        {
            _instance = new DBTeruletProvider();
        }

        private DBTeruletProvider()
            : base()
        {
            _context = System.Threading.SynchronizationContext.Current;
            _odTerulet = new ObservableDictionary<int, DBTerulet>();
        }

        public static DBTeruletProvider Instance
        {
            get
            {
                return _instance;
            }
        }

        #region public
        public ObservableDictionary<int, DBTerulet> ODTerulet
        {
            get { return _odTerulet; }
        }

        public void Init()
        {
            _odTerulet.Clear();
            _isOsszesLekerdezve = false;
        }

        /// <summary>
        /// Non-blocking: the first call typically returns an empty dictionary that the callback
        /// fills later.
        /// </summary>
        public ObservableDictionary<int, DBTerulet> GetOsszesTerulet()
        {
            try
            {
                if (_isOsszesLekerdezve)
                    return _odTerulet;
                _refreshAsync();
                _isOsszesLekerdezve = true;
                return _odTerulet;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesTerulet", "Hiba a területek lekérdezésekor", null);
                return _odTerulet;
            }
        }

        /// <summary>
        /// Always starts a query; current entries stay until the merge updates them.
        /// </summary>
        public void RefreshOsszesTerulet()
        {
            try
            {
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "RefreshOsszesTerulet", "Hiba a területek lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns null for any id not merged yet, including every id before the first load
        /// completes.
        /// </summary>
        public DBTerulet GetTerulet(int id)
        {
            if (_odTerulet.ContainsKey(id))
                return _odTerulet[id];
            else
                return null;
        }

        /// <summary>
        /// Ignored until a full load has been requested. Existing entries are updated in place,
        /// deleted ones are removed, and new, not deleted ones are added with Add rather than
        /// inserted in sorted order.
        /// </summary>
        public void RefreshEntity(DBTerulet entity)
        {
            if (_isOsszesLekerdezve)
            {
                if (_odTerulet.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odTerulet.Remove(entity.Id);
                    else
                    {
                        _odTerulet[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                        _odTerulet.Add(entity.Id, entity);
                }
            }
        }

        #endregion

        #region private

        private ObservableDictionary<int, DBTerulet> _lekerdezes()
        {
            ObservableDictionary<int, DBTerulet> od = new ObservableDictionary<int, DBTerulet>();

            int start = System.Environment.TickCount;

            TeruletRepository repo = new TeruletRepository(DataSources.Instance.CreateRepositoryInfo());
            od = repo.TeruletOsszesLekerdezes();

            return od;
        }


        /// <summary>
        /// The delegate itself is passed as AsyncState so RefreshCallbackMethod can call EndInvoke
        /// on it.
        /// </summary>
        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(_lekerdezes);
            d.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), d);
            ShowProgressBar(string.Format("Területek lekérdezése..."), 0, true, "Kérem várjon");
        }

        private void RefreshCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                    ObservableDictionary<int, DBTerulet> od = del.EndInvoke(result);

                    List<DBTerulet> list = new List<DBTerulet>(od.Values);
                    INevComparer comparer = new INevComparer();
                    list.Sort(comparer);

                    // On an empty cache the sorted list is added in order; otherwise the result is
                    // merged so the same objects stay in the dictionary.
                    if (ODTerulet.Count == 0)
                    {
                        foreach (DBTerulet c in list)
                        {
                            ODTerulet.Add(c.Id, c);
                        }
                    }
                    else
                    {
                        // Example: cached ids {1,2} and fetched ids {2,5}: entry 2 is refreshed, 5
                        // is inserted by AddSorted, and 1 is removed below.
                        foreach (DBTerulet c in list)
                        {
                            if (ODTerulet.ContainsKey(c.Id))
                                ODTerulet[c.Id].Refresh(c);
                            else
                                ODTerulet.AddSorted(c.Id, c, comparer);
                        }

                        // Removals are gathered first so ODTerulet is not modified while its
                        // Values are enumerated.
                        List<int> removeKeys = new List<int>();
                        foreach (DBTerulet u in ODTerulet.Values)
                        {
                            if (!od.ContainsKey(u.Id))
                                removeKeys.Add(u.Id);
                        }

                        foreach (int key in removeKeys)
                        {
                            ODTerulet.Remove(key);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The flag is reset only when nothing is cached, so a failed first load lets
                    // the next GetOsszesTerulet retry, while a failed refresh keeps the earlier
                    // data and the flag.
                    if (ODTerulet.Count == 0)
                        _isOsszesLekerdezve = false;
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a területek lekérdezésekor", null);
                }
                finally
                {
                    CloseProgressBar();
                }

            };

            // Send blocks the pool thread until the merge is done; an exception from EndInvoke is
            // logged on the UI thread and the progress bar is closed.
            _context.Send(callback, ar);
        }
        #endregion
    }
}
