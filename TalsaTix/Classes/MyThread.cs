/*
 * Base class for a named background worker. The subclass supplies ThreadProcess, and Start runs it
 * on a new thread. The loop is expected to poll IsActive, which Stop only clears, so a caller that
 * must wait for the work to end calls Join afterwards.
 */
using System.Globalization;
using System.Threading;
using TalsaTix.Log;

namespace TalsaTix.Classes
{
    public abstract class MyThread : Logger
    {
        /// <summary>
        /// Context of the thread that constructed the object, kept for subclasses; it is null when
        /// that thread has none.
        /// </summary>
        protected SynchronizationContext _context;
        #region #### CONSTRUCTORS ##############################################
        public MyThread(string name, ILogger iLogger)
            : base(name, iLogger)
        {
            _context = SynchronizationContext.Current;
            _IsActiveLock = new object();
        }
        #endregion ################################################# CONSTRUCTORS #
        #region #### MAIN THREAD ##############################################
        private Thread _Thread;
        protected abstract void ThreadProcess();
        #endregion ################################################ MAIN THREAD #
        #region #### PROPERTIES ###################################################
        private object _IsActiveLock;
        private bool _IsActive;
        protected bool IsActive
        {
            get
            {
                lock (_IsActiveLock)
                {
                    return _IsActive;
                }
            }
            set
            {
                lock (_IsActiveLock)
                {
                    _IsActive = value;
                }
            }
        }
        #endregion ################################################# PROPERTIES #
        #region #### SPECIAL #####################################################
        public void Start()
        {
            // Each call creates a new thread and replaces the reference, so Join waits only for
            // the latest thread.
            _Thread = new Thread(ThreadProcess);
            _Thread.CurrentCulture = CultureInfo.GetCultureInfo("hu-HU");
            _Thread.IsBackground = true;
            _Thread.Name = Name;
            // Set before the thread starts, so ThreadProcess sees true on its first check.
            IsActive = true;
            _Thread.Start();
        }

        public void Stop()
        {
            IsActive = false;
        }

        public void Join()
        {
            LogDebug("JOIN-START");
            // Before Start there is no thread, and only the two log lines are written.
            if (_Thread != null)
                _Thread.Join();
            LogDebug("JOIN-END");
        }
        #endregion ################################################## SPECIAL #
    }
}
