/*
 * Base for providers that share one set of static hooks: the host assigns GET_DATA_MANAGER, the
 * progress-bar and logging delegates and Context, and every provider reaches them through
 * protected wrappers. Each constructor registers its instance in LIST_PROVIDERS, so INIT can reset
 * all registered providers at once.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
    public abstract class DBProviderBase : EntityBase
    {
        /// <summary>
        /// Filled by constructors; a singleton subclass is registered only when its static
        /// constructor has run, so INIT reaches only providers whose class has already been used.
        /// </summary>
        private static List<DBProviderBase> LIST_PROVIDERS = new List<DBProviderBase>();
        public static DMDelegate GET_DATA_MANAGER;
        public static ShowProgressBarDelegate SHOW_PROGRESS_BAR;
        public static CloseProgressBarDelegate CLOSE_PROGRESS_BAR;
        public static LogExceptionDelegate LOG_EXCEPTION;
        public static LogExceptionDelegateWindow LOG_EXCEPTION_AND_MESSAGEBOX;
        public static SetProgressBarValueDelegate SET_PROGRESS_BAR_VALUE;

        #region attributes
        /// <summary>
        /// Shared by all subclasses and read through _context; it must be assigned before any
        /// callback calls Send.
        /// </summary>
        public static System.Threading.SynchronizationContext Context;
        private DM _dm;
        private Boolean _isOsszesLekerdezve;
        protected Boolean _isFolyamatban;
        #endregion

        #region constructors
        public abstract void Init();

        private object _lockIsOsszesLekerdezve = new object();
        protected object _lockIsFolyamatban = new object();

        protected DBProviderBase()
            : base()
        {
            _addProvider(this);
        }

        public static void INIT()
        {
            foreach (DBProviderBase p in LIST_PROVIDERS)
            {
                p.Init();
            }
        }
        #endregion

        protected System.Threading.SynchronizationContext _context
        {
            get { return Context; }
        }

        /// <summary>
        /// Fetched from GET_DATA_MANAGER on first use and cached for the provider's lifetime.
        /// </summary>
        protected DM dm
        {
            get {
                if (_dm == null)
                    _dm = GET_DATA_MANAGER();

                return _dm; 
            }
        }
        
        #region public
        /// <summary>
        /// Locked because subclasses set it from worker threads as well as from the context thread.
        /// </summary>
        public Boolean IsOsszesLekerdezve
        {
            get { lock (_lockIsOsszesLekerdezve) { return _isOsszesLekerdezve; } }
            set { lock (_lockIsOsszesLekerdezve) { _isOsszesLekerdezve = value; } }
        }
        #endregion

        #region protected
        /// <summary>
        /// Reads the static delegate at each call, so a later reassignment reaches all providers.
        /// </summary>
        protected ShowProgressBarDelegate ShowProgressBar
        {
            get { return SHOW_PROGRESS_BAR; }
        }

        protected CloseProgressBarDelegate CloseProgressBar
        {
            get { return CLOSE_PROGRESS_BAR; }
        }

        protected SetProgressBarValueDelegate SetProgressBarValue
        {
            get { return SET_PROGRESS_BAR_VALUE; }
        }

        protected void _addProvider(DBProviderBase p)
        {
            LIST_PROVIDERS.Add(p);
        }

        protected void LogException(Exception ex, string function, string message)
        {
            LOG_EXCEPTION(ex, function, message);
        }

        protected void LogExceptionAndMessageBox(Exception ex, string function, string message)
        {
            LOG_EXCEPTION_AND_MESSAGEBOX(ex, function, message, null);
        }
        #endregion
    }
}
