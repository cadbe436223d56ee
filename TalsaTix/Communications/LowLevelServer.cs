/*
 * Base for servers that own a background thread, a list of connected devices and a file logger,
 * and that report device connect, disconnect, packet, stop and error events. Start creates a
 * background thread that runs ThreadBody, which writes a start banner and calls the subclass's
 * ThreadProcess. Subclasses loop while IsActive is true, adding, watching and removing devices in
 * DeviceCollection. Stop only clears IsActive, so the thread ends when ThreadProcess next checks
 * the flag and returns. When the thread ends, ThreadBody raises ServerStopped and then stops and
 * joins the file logger threads.
 */
namespace TalsaTix.Communications
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    using TalsaTix.Collections;
    using TalsaTix.Log;

    /// <summary>
    /// eszközök felett ellátó szervert megvalósító osztály
    /// </summary>
    public abstract class LowLevelServer : ILowLevelServer, IDisposable
    {
        /// <summary>
        /// lista lock
        /// </summary>
        private SynchronizedList<ILowLevelDevice> _deviceCollection;

        /// <summary>
        /// A szál feldogozásának védelme
        /// </summary>
        private object _lockThread;

        /// <summary>
        /// A thread
        /// </summary>
        private Thread _thread;

        /// <summary>
        /// Figyelésnek lock-ja
        /// </summary>
        private object _lockIsActive;

        /// <summary>
        /// A figyelés biztosítása
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Port név lock-ja
        /// </summary>
        private object _lockPortName;

        /// <summary>
        /// A port neve
        /// </summary>
        private string _portName;

        /// <summary>
        /// A szerver logger-e
        /// </summary>
        private ILogger _serverLogger;

        /// <summary>
        /// Objektum összekapcsolása
        /// </summary>
        private object _tag;

        /// <summary>
        /// Értelmező implementáció példány
        /// </summary>
        private ILowLevelInterpreterImplementation _interpreterImplementation;

        /// <summary>
        /// Eszköz implementáció példány
        /// </summary>
        private ILowLevelDeviceImplementation _deviceImplementation;

        /// <summary>
        /// Initializes a new instance of the <see cref="LowLevelServer" /> class.
        /// </summary>
        /// <param name="name">
        /// A szerver neve.
        /// </param>
        /// <param name="path">
        /// A szerver logfájljának mappája
        /// </param>
        protected LowLevelServer(string name, string path, int filesize=10485760, int filecount=50)
        {
            // Each lock object guards one field. IsActive, the thread reference and PortName are
            // read from other threads while the server thread runs.
            _lockIsActive = new object();
            _lockThread = new object();
            _lockPortName = new object();
            _deviceCollection = new SynchronizedList<ILowLevelDevice>();

            // Name is assigned before the log file path is built from it, so the file is named
            // from the name argument. Subclasses that overwrite Name later do not rename the file.
            // For name "Main" the file is "MainLog.txt" inside path.
            MultiLogger logger = new MultiLogger();
            Name = name;
            logger.Add(new FileLoggerThread(Path.Combine(path, string.Format("{0}Log.txt", Name)), filesize, filecount));
            logger.LevelHighLimit = new SynchronizedList<LogLevel>
                                        {
                                            LogLevel.Error, 
                                            LogLevel.Communication, 
                                            LogLevel.Sql, 
                                            LogLevel.Information, 
                                            LogLevel.Warning, 
                                            LogLevel.Debug 
                                        };
            // The server logger is this MultiLogger. ThreadBody stops its file logger threads when
            // the server thread ends.
            _serverLogger = logger;
        }

        /// <summary>
        /// A szerver név lekérdezése
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Eszközök gyűjteménye
        /// </summary>
        public SynchronizedList<ILowLevelDevice> DeviceCollection
        {
            // The same list instance is returned for the server's lifetime. Subclasses add and
            // remove devices on the server thread, while callers may read it from other threads.
            get
            {
                return _deviceCollection;
            }
        }

        /// <summary>
        /// A feldolgozó szál lekérdezése
        /// </summary>
        public Thread Thread
        {
            get
            {
                // The field is read under the same lock that Start holds while assigning it, so a
                // reader gets the field either before or after the assignment.
                lock (_lockThread)
                {
                    return _thread;
                }
            }
        }

        /// <summary>
        /// Figyelés
        /// </summary>
        public bool IsActive
        {
            get
            {
                // IsActive is the loop condition that the subclasses' ThreadProcess methods poll.
                // Start sets it to true and Stop sets it to false, both under this lock.
                lock (_lockIsActive)
                {
                    return _isActive;
                }
            }

            protected set
            {
                lock (_lockIsActive)
                {
                    _isActive = value;
                }
            }
        }

        /// <summary>
        /// A port neve
        /// </summary>
        public string PortName
        {
            get
            {
                // Subclass constructors set this to the serial port name or to the port number as
                // text. Start puts it into the serial server's thread name.
                lock (_lockPortName)
                {
                    return _portName;
                }
            }

            protected set
            {
                lock (_lockPortName)
                {
                    _portName = value;
                }
            }
        }
               
        /// <summary>
        /// A szerver logger-e
        /// </summary>
        public ILogger ServerLogger
        {
            get
            {
                return _serverLogger;
            }

            // Replacing the logger changes where ThreadBody and the subclasses write. Only a
            // MultiLogger gets its FileLoggerThread members stopped when the thread ends.
            set
            {
                _serverLogger = value;
            }
        }

        /// <summary>
        /// objektum összekapcsolása
        /// </summary>
        public object Tag
        {
            get
            {
                return _tag;
            }

            set
            {
                _tag = value;
            }
        }

        /// <summary>
        /// Értelmező implementáció példány
        /// </summary>
        protected internal ILowLevelInterpreterImplementation InterpreterImplementation
        {
            get
            {
                return _interpreterImplementation;
            }

            set
            {
                _interpreterImplementation = value;
            }
        }

        /// <summary>
        /// Eszköz implementáció
        /// </summary>
        protected internal ILowLevelDeviceImplementation DeviceImplementation
        {
            get
            {
                return _deviceImplementation;
            }

            // Each subclass constructor sets this. ThreadProcess calls its CreateDevice for every
            // new device, so it must be set before Start.
            protected set
            {
                _deviceImplementation = value;
            }
        }

        /// <summary>
        /// eszközök felett ellátó szerver magvalósító osztály
        /// </summary>
        public event LowLevelDevicePacketEventHandler PacketReceived;

        /// <summary>
        /// OnProcessCompleted envet.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        public void OnDataReceived(LowLevelDevicePacketEventArgs e)
        {
            // Public, so code outside the server can raise PacketReceived with this server as
            // sender. Nothing happens when no handler is attached.
            if (PacketReceived != null)
                PacketReceived(this, e);
        }

        /// <summary>
        /// Eszközök megvalósításáért felelős osztály
        /// </summary>
        public event LowLevelDeviceEventHandler DeviceConnected;

        /// <summary>
        /// InnerItemConnected envet.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected void OnItemConnected(LowLevelDeviceEventArgs e)
        {
            // Subclasses raise this on the server thread after a device has been added to
            // DeviceCollection and initialised, and before the device is started.
            if (DeviceConnected != null)
                DeviceConnected(this, e);
        }

        /// <summary>
        /// Eszköz megvalósításáért felelős osztály
        /// </summary>
        public event LowLevelDeviceEventHandler DeviceDisconnected;

        /// <summary>
        /// InnerItemDisconnected eventje.
        /// </summary>
        /// <param name="e">
        /// Az esemény.
        /// </param>
        protected void OnItemDisconnected(LowLevelDeviceEventArgs e)
        {
            // Subclasses raise this after the device's thread has been joined and before the
            // device is removed from DeviceCollection. The shutdown code in their finally blocks
            // removes devices without raising it.
            if (DeviceDisconnected != null)
                DeviceDisconnected(this, e);
        }

        /// <summary>
        /// LowLevelServer eszközök feletti bejövő csomag vezérlését ellátó osztály.
        /// </summary>
        public event LowLevelServerStoppedEventHandler ServerStopped;

        /// <summary>
        /// ServerStopped envet.
        /// </summary>
        protected void OnServerStopped()
        {
            // Called from ThreadBody's finally block, so it fires whether ThreadProcess returned
            // normally or threw.
            if (ServerStopped != null)
                ServerStopped(this);
        }

        /// <summary>
        /// LowLevelServer Exception-je.
        /// </summary>
        public event ThreadExceptionEventHandler ThreadException;

        /// <summary>
        /// ThreadException envet.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected void OnThreadException(ThreadExceptionEventArgs e)
        {
            // Raised only when an exception other than ThreadAbortException escapes ThreadProcess.
            // The exception is logged first.
            if (ThreadException != null)
                ThreadException(this, e);
        }

        /// <summary>
        /// szerver indítása.
        /// </summary>
        public void Start()
        {
            // A call while the previous thread is still alive is ignored. A call after that thread
            // has ended creates a fresh thread.
            if (Thread != null && Thread.IsAlive)
                return;

            lock (_lockThread)
            {
                // The flag is set before the thread starts, so the loop in ThreadProcess sees true
                // on its first check.
                IsActive = true;
                _thread = new Thread(ThreadBody);
                // The thread runs with the hu-HU culture, so culture-sensitive formatting on it
                // follows that culture whatever the caller's culture is.
                _thread.CurrentCulture = CultureInfo.GetCultureInfo("hu-HU");
                // A background thread does not keep the process alive after the foreground threads
                // end.
                _thread.IsBackground = true;
                // Only the serial server puts the port name into the thread name. That name then
                // appears in every THREAD: log line that ThreadBody writes.
                if(this is SerialLowLevelServer)
                    _thread.Name = string.Format("LowLevelServer Thread Port: {0}", PortName);
                else
                    _thread.Name = "LowLevelServer Thread";                

                _thread.Start();
            }
        }

        /// <summary>
        /// szerver leállítása.
        /// </summary>
        public void Stop()
        {
            // Only clears the flag. It neither waits for the thread nor disconnects devices; each
            // ThreadProcess does that in its finally block once it sees the flag.
            IsActive = false;
        }

        /// <summary>
        /// szerver Dispose
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed because the devices have already been handled by
            // Dispose(true).
            Dispose(true);
            GC.SuppressFinalize(this);               
        }

        /// <summary>
        /// szerver Dispose
        /// </summary>
        /// <param name="disposing">
        /// Disposing.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {            
            if (disposing)
            {
                // Each device is told to disconnect from the calling thread, and then the flag is
                // cleared. Joining the device threads and removing them from the list is left to
                // the server thread.
                for (int i = 0; i < _deviceCollection.Count; i++)
                {
                    _deviceCollection[i].Disconnect();
                }

                Stop();
            }
        }

        /// <summary>
        /// The finalizer passes false, which does nothing here, so no device is touched from the
        /// finalizer thread.
        /// </summary>
        ~LowLevelServer()
        {
            Dispose(false);
        }

        /// <summary>
        /// メインスレッド
        /// </summary>
        private void ThreadBody()
        {
            // The outer try/finally makes the stop banner, ServerStopped and the logger shutdown
            // run after every outcome of ThreadProcess, including a caught exception.
            try
            {
                try
                {
                    _serverLogger.AddLog(string.Format("THREAD: {0}", Thread.CurrentThread.Name), LogLevel.Information, string.Format("--------------------------------------"));
                    _serverLogger.AddLog(string.Format("THREAD: {0}", Thread.CurrentThread.Name), LogLevel.Information, string.Format("----------- SZERVER ELINDULT ---------"));
                    _serverLogger.AddLog(string.Format("THREAD: {0}", Thread.CurrentThread.Name), LogLevel.Information, string.Format("--------------------------------------"));
                    ThreadProcess();
                }
                catch (ThreadAbortException abEx)
                {
                    // An abort is logged but is not reported through ThreadException.
                    _serverLogger.AddLog(string.Format("THREAD: {0}", Thread.CurrentThread.Name), LogLevel.Error, string.Format("THREADABORTEXCEPTION: {0}; ", abEx.ToString()));
                }
                catch (Exception ex)
                {
                    _serverLogger.AddLog(string.Format("THREAD: {0}", Thread.CurrentThread.Name), LogLevel.Error, string.Format("SERVEREXCEPTION: {0}; ", ex.ToString()));
                    OnThreadException(new ThreadExceptionEventArgs(ex));
                }
            }
            finally
            {
                _serverLogger.AddLog(string.Format("THREAD: {0}", Thread.CurrentThread.Name), LogLevel.Information, string.Format("--------------------------------------", Thread.CurrentThread.Name));
                _serverLogger.AddLog(string.Format("THREAD: {0}", Thread.CurrentThread.Name), LogLevel.Information, string.Format("----------- SZERVER LEALLT -----------", Thread.CurrentThread.Name));
                _serverLogger.AddLog(string.Format("THREAD: {0}", Thread.CurrentThread.Name), LogLevel.Information, string.Format("--------------------------------------", Thread.CurrentThread.Name));

                OnServerStopped();

                
                // The file loggers inside a MultiLogger are stopped and joined last. The stop
                // banner above and any logging by ServerStopped handlers therefore happen before
                // the file logger threads end. Join blocks this thread until each logger thread
                // has finished.
                if(_serverLogger is MultiLogger)
                {
                    foreach (ILogger logger in (MultiLogger)_serverLogger)
                    {
                        if (logger is FileLoggerThread)
                        {
                            ((FileLoggerThread)logger).Stop();
                            ((FileLoggerThread)logger).Join();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Szerver szála
        /// </summary>
        protected abstract void ThreadProcess();
    }
}
