/*
 * Holds a single DBProgramBeallitas object for the program settings and refreshes it in place,
 * either in the background through Refresh or, when the table version has moved past the highest
 * parameter version seen, through RefreshVerzioAlapjan. Both paths end in _refreshVerzio on the
 * shared context, which copies the new values into Entity and raises _maxVerzio.
 */
using System;
using System.Threading;
using TalsaTix.Classes;
using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// DBProgramBeallitasokProvider, Singleton
    /// </summary>
    public class DBProgramBeallitasProvider : DBProviderBase
    {
        private static DBProgramBeallitasProvider _instance;
        /// <summary>
        /// Created in the constructor and never replaced, so the reference returned by Refresh and
        /// Entity stays valid and is updated in place.
        /// </summary>
        private DBProgramBeallitas _entity;
        /// <summary>
        /// Highest AParameter.Verzio applied so far; it only grows, and Init does not reset it.
        /// </summary>
        private long _maxVerzio;

        public delegate DBProgramBeallitas AsyncLekerdezesDelegate();

        static DBProgramBeallitasProvider()
        {
            _instance = new DBProgramBeallitasProvider();
        }

        private DBProgramBeallitasProvider()
            : base()
        {
            _entity = new DBProgramBeallitas();
        }

        public static DBProgramBeallitasProvider Instance
        {
            get
            {
                return _instance;
            }
        }

         public DBProgramBeallitas Entity
         {
             get { return _entity; }
         }
 
        #region public

        /// <summary>
        /// Returns Entity at once, before the background query has filled it.
        /// </summary>
        public DBProgramBeallitas Refresh()
        {
            try
            {
                _refreshAsync();
                IsOsszesLekerdezve = true;
            }
            catch (Exception ex)
            {
                LogExceptionAndMessageBox(ex, "Refresh", "Hiba a program beállítások lekérdezésekor");
            }
            return Entity;
        }

        public override void Init()
        {
            IsOsszesLekerdezve = false;
        }

        /// <summary>
        /// Does nothing until a full load has run and relies on
        /// DBTablaVerzioProvider.Instance.Entity having been set. Example: parameters with versions
        /// 3, 7 and 5 give _maxVerzio 7; a table version of 8 triggers a reload, 7 does not. The
        /// query runs synchronously on the calling thread, only the update is sent to the context,
        /// and query errors reach the caller.
        /// </summary>
        public void RefreshVerzioAlapjan()
        {
            if (IsOsszesLekerdezve)
            {
                if ((long)DBTablaVerzioProvider.Instance.Entity.ProgramBeallitasVerzio > _maxVerzio)
                {
                    DBProgramBeallitas entity = new ProgramBeallitasokRepository(new RepositoryInfo(dm)).ProgramBeallitasokLekerdezes();
                    SendOrPostCallback callback = (o) =>
                        {
                            _refreshVerzio(entity);
                        };
                    _context.Send(callback, null);
                }
            }
        }
        #endregion

        #region private


        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(_lekerdezesVerzioAlapjanAsync);
            d.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), d);
            ShowProgressBar(string.Format("Program beállítások lekérdezése..."), 100, false, "Kérem várjon");
        }

        private void RefreshCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                    DBProgramBeallitas res = del.EndInvoke(result);

                    _refreshVerzio(res);
                }
                catch (Exception ex)
                {
                    LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a program beállítások lekérdezésekor");
                }
                finally
                {
                    CloseProgressBar();
                }
            };

            _context.Send(callback, ar);
        }

        /// <summary>
        /// Runs on the worker thread and takes a fresh data manager from GET_DATA_MANAGER on each
        /// call instead of the cached dm; the flag is set here too, through the locked property.
        /// </summary>
        private DBProgramBeallitas _lekerdezesVerzioAlapjanAsync()
        {
            DM dm = GET_DATA_MANAGER();
            ProgramBeallitasokRepository repo = new ProgramBeallitasokRepository(new RepositoryInfo(dm));

            DBProgramBeallitas entity = repo.ProgramBeallitasokLekerdezes();

            IsOsszesLekerdezve = true;

            return entity;
        }

        /// <summary>
        /// Runs on the context thread in both refresh paths.
        /// </summary>
        private void _refreshVerzio(DBProgramBeallitas res)
        {
            Entity.Refresh(res);
            foreach (AParameter para in res.DictParameters.Values)
            {
                if (para.Verzio > _maxVerzio)
                    _maxVerzio = para.Verzio;
            }
        }

        #endregion
    }
}
