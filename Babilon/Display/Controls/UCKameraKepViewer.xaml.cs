/*
 * Shows the camera image that belongs to a transaction event or to a device and moment, and lets
 * the user step through the images one second at a time. Each image search runs on a thread-pool
 * thread through a delegate's BeginInvoke. Its callback goes back to the SynchronizationContext
 * captured in the constructor, loads the found file into the bound KameraKep property and closes
 * the progress bar. The lock-guarded IsLekerdezesFolyamatban flag allows one search at a time: it
 * is set before a search starts and cleared in the callback's finally block.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.ComponentModel;
using System.Threading;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Interaction logic for UCKameraKepViewer.xaml
    /// </summary>
    public partial class UCKameraKepViewer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to the application's main window; the Owner property replaces it and passes it
        /// on to the child control.
        /// </summary>
        private Window _owner = null;
        /// <summary>
        /// Captured on the thread that creates the control, so callbacks sent through it run on the
        /// UI thread where the bound properties may be changed.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Event whose image is searched in the final-image folder; _eszkozId selects the device
        /// folder for both kinds of search.
        /// </summary>
        private DBTranzakcioEsemeny _tranzakcioEsemeny = null;
        private uint _eszkozId = 0;

        private BitmapImage _kameraKep = null;
        /// <summary>
        /// DateTime.MinValue means no moment is set: the string form is then empty and stepping
        /// back is blocked.
        /// </summary>
        private DateTime _kameraKepDatumIdo = DateTime.MinValue;

        /// <summary>
        /// Guards only the in-progress flag, which the UI thread and the worker callbacks both read
        /// and write.
        /// </summary>
        private object _lockLekerdezesFolyamatban = new object();
        private bool _isLekerdezesFolyamatban = false;
        private bool _isLapozas = false;

        /// <summary>
        /// Result of the last time-based search; it is cleared when a new search starts and set in
        /// its callback.
        /// </summary>
        private string _kameraPath = "";

        public UCKameraKepViewer()
        {
            InitializeComponent();

            // Must run on the UI thread, because Current there is the dispatcher's context.
            _context = SynchronizationContext.Current;
            _owner = Application.Current.MainWindow;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region Properties

        public Window Owner
        {
            set
            {
                _owner = value;
                ucIIKamera.Owner = _owner;
            }
            get
            {
                return _owner;
            }
        }

        public BitmapImage KameraKep
        {
            get
            {
                return _kameraKep;
            }
            set
            {
                if (this._kameraKep != value)
                {
                    this._kameraKep = value;
                    // Raised only on a real change, so re-assigning the same bitmap does not
                    // refresh the bindings.
                    this.OnPropertyChanged("KameraKep");
                }
            }
        }

        public DateTime KameraKepDatumIdo
        {
            get
            {
                return _kameraKepDatumIdo;
            }
            set
            {
                if (_kameraKepDatumIdo != value)
                {
                    _kameraKepDatumIdo = value;
                    OnPropertyChanged("KameraKepDatumIdo");
                    // The string form is computed from this value, so bindings to it are told to
                    // refresh as well.
                    OnPropertyChanged("KameraKepDatumIdoString");
                }
            }
        }

        public string KameraKepDatumIdoString
        {
            get
            {
                if (KameraKepDatumIdo == DateTime.MinValue)
                    return "";

                // 24-hour format, year first; MinValue was mapped to an empty string above.
                return KameraKepDatumIdo.ToString("yyyy.MM.dd. HH:mm:ss");
            }
        }

        public bool IsLekerdezesFolyamatban
        {
            get
            {
                lock (_lockLekerdezesFolyamatban)
                {
                    return _isLekerdezesFolyamatban;
                }
            }
            set
            {
                lock (_lockLekerdezesFolyamatban)
                {
                    // Raises no PropertyChanged, so the busy state cannot be bound to the view.
                    if (_isLekerdezesFolyamatban != value)
                    {
                        _isLekerdezesFolyamatban = value;
                    }
                }
            }
        }

        public bool IsLapozas
        {
            get
            {
                return _isLapozas;
            }
            set
            {
                if (_isLapozas != value)
                {
                    _isLapozas = value;
                    OnPropertyChanged("IsLapozas");
                }
            }
        }
        #endregion
        #region Utils

        public void SetTranzakcioEsemeny(DBTranzakcioEsemeny esemeny)
        {
            // While a search is running the new event is dropped, not queued, and the shown image
            // stays as it was.
            if (!IsLekerdezesFolyamatban)
            {
                _tranzakcioEsemeny = esemeny;
                // A null event or an event without a device throws NullReferenceException here.
                _eszkozId = esemeny.Eszkoz.Id;
                KameraKepDatumIdo = esemeny.DatumIdo;

                LekerdezesKepekAsync(_tranzakcioEsemeny);
            }
        }

        /// <summary>
        /// Sets the same state as SetTranzakcioEsemeny but starts no search, so the image stays
        /// unchanged until a search is triggered.
        /// </summary>
        public void Init(DBTranzakcioEsemeny esemeny)
        {
            _tranzakcioEsemeny = esemeny;
            _eszkozId = esemeny.Eszkoz.Id;
            KameraKepDatumIdo = esemeny.DatumIdo;
        }

        public void Keres(DBDevice eszkoz, DateTime dt)
        {
            _eszkozId = eszkoz.Id;
            KameraKepDatumIdo = dt;

            // Returns at once. If a search started, _kameraPath was just cleared, so the lines
            // below set KameraKep to null; the found image arrives later through the callback,
            // which cannot run before this UI-thread handler returns because it is sent to the
            // same context.
            LekerdezesKameraKepAsync();
            string path = _kameraPath;
            if (!string.IsNullOrEmpty(path))
            {
                KameraKep = new BitmapImage(new Uri(path));
            }
            else
                KameraKep = null;
        }

        /// <summary>
        /// Runs on the worker thread and returns an empty string for a null event, for no match and
        /// for any exception, which it logs without a message box.
        /// </summary>
        private string _kameraKepKereses(DBTranzakcioEsemeny esemeny)
        {
            try
            {
                if (esemeny == null)
                    return "";

                // Searches by the event itself in the device's subfolder of the final-image folder
                // taken from the program settings.
                string path4 = KameraKepKereses.KeresTranzakcioEsemenyAlapjan(esemeny, KameraKepKereses.GetEszkozMappa(DBProgramBeallitasProvider.Instance.Entity.KameraVegelgesMappa, esemeny.Eszkoz.Id));

                if (!string.IsNullOrEmpty(path4))
                {
                    return path4;
                }

                return "";
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_kameraKepKereses", "Hiba!");
                return "";
            }
        }

        private void bPreviousKameraKep_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Guards against the unset moment and against AddSeconds throwing below
                // DateTime.MinValue.
                if (KameraKepDatumIdo == DateTime.MinValue)
                    return;

                // Each click moves exactly one second; the time-based search then looks for an
                // image at the new moment.
                KameraKepDatumIdo = KameraKepDatumIdo.AddSeconds(-1);

                LekerdezesKameraKepAsync();
                string path = _kameraPath;
                if (!string.IsNullOrEmpty(path))
                {
                    KameraKep = new BitmapImage(new Uri(path));
                }
                else
                    KameraKep = null;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bPreviousKameraKep_Click", "Hiba!");
            }
        }

        private void bNextKameraKep_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirror of the previous-image guard: AddSeconds past DateTime.MaxValue would
                // throw.
                if (KameraKepDatumIdo == DateTime.MaxValue)
                    return;

                KameraKepDatumIdo = KameraKepDatumIdo.AddSeconds(1);

                LekerdezesKameraKepAsync();
                string path = _kameraPath;
                if (!string.IsNullOrEmpty(path))
                {
                    KameraKep = new BitmapImage(new Uri(path));
                }
                else
                    KameraKep = null;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bNextKameraKep_Click", "Hiba!");
            }
        }
        #endregion

        #region Async Kamera Kép Lekérdezés A

        public delegate List<string> AsyncLekerdezesKepekDelegate(DBTranzakcioEsemeny entity);
        private void LekerdezesKepekAsync(DBTranzakcioEsemeny entity)
        {
            // Set unconditionally: only SetTranzakcioEsemeny calls this method, and it has already
            // checked the flag.
            IsLekerdezesFolyamatban = true;

            AsyncLekerdezesKepekDelegate d = new AsyncLekerdezesKepekDelegate(_kepekLekerdezes);
            // The delegate itself is passed as the async state so the callback can call EndInvoke
            // on it.
            d.BeginInvoke(entity, new AsyncCallback(LekerdezesKepekCallbackMethod), d);

            // Opened after the search starts; the callback's finally block closes it.
            Program.ShowProgressBar(string.Format("Kép lekérdezése..."), 100, false, "Kérem várjon");
        }

        private void LekerdezesKepekCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callBack = new SendOrPostCallback(delegate(Object o)
            {
                try
                {
                    IAsyncResult asyncAR = (IAsyncResult)o;
                    AsyncLekerdezesKepekDelegate del = (AsyncLekerdezesKepekDelegate)asyncAR.AsyncState;
                    // EndInvoke rethrows any exception from the worker, and the catch below
                    // reports it.
                    List<string> paths = del.EndInvoke((IAsyncResult)o);

                    int ticks = Environment.TickCount;

                    // Safe to index: _kepekLekerdezes always returns a list with exactly one
                    // entry, which may be empty.
                    if (!string.IsNullOrEmpty(paths[0]))
                    {
                        KameraKep = new BitmapImage(new Uri(paths[0]));
                    }
                    else
                        KameraKep = null;

                    // Environment.TickCount is in milliseconds, so this logs how long creating the
                    // bitmap took.
                    Program.LogDebug(string.Format("Kamera kép betöltésének ideje: {0}", Environment.TickCount - ticks));
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesKepekCallbackMethod", string.Format("Hiba a kép lekérdezésekor!"));
                }
                finally
                {
                    // Runs on every outcome, so a failed search still closes the progress bar and
                    // frees the busy flag for the next search.
                    Program.CloseProgressBar();
                    IsLekerdezesFolyamatban = false;
                }
            });

            // Send blocks the worker thread until the UI thread has run the callback.
            _context.Send(callBack, ar);
        }

        private List<string> _kepekLekerdezes(DBTranzakcioEsemeny entity)
        {
            List<string> ret = new List<string>();

            ret.Add(_kameraKepKereses(entity));

            return ret;
        }
        #endregion

        #region Async Kamera Kép Lekérdezés C

        public delegate string AsyncLekerdezesKameraKepDelegate();
        private void LekerdezesKameraKepAsync()
        {
            // Unlike the event search, this method checks the flag itself, so extra clicks during
            // a search are ignored.
            if (!IsLekerdezesFolyamatban)
            {
                IsLekerdezesFolyamatban = true;
                _kameraPath = "";

                AsyncLekerdezesKameraKepDelegate d = new AsyncLekerdezesKameraKepDelegate(_kameraKepLekerdezes);
                d.BeginInvoke(new AsyncCallback(LekerdezesKameraKepCallbackMethod), d);

                Program.ShowProgressBar(string.Format("Kép lekérdezése..."), 100, false, "Kérem várjon");
            }
        }

        private void LekerdezesKameraKepCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callBack = new SendOrPostCallback(delegate(Object o)
            {
                try
                {
                    IAsyncResult asyncAR = (IAsyncResult)o;
                    AsyncLekerdezesKameraKepDelegate del = (AsyncLekerdezesKameraKepDelegate)asyncAR.AsyncState;
                    string path = del.EndInvoke((IAsyncResult)o);
                    // Stored so the next call's synchronous read can see the last found path when
                    // no new search was started.
                    _kameraPath = path;

                    if (!string.IsNullOrEmpty(path))
                        KameraKep = new BitmapImage(new Uri(path));
                    else
                        KameraKep = null;
                }
                catch (Exception ex)
                {
                    // Unlike the event query, failures here are only logged, with no message box.
                    Program.LogException(ex, "LekerdezesKameraKepCallbackMethod", string.Format("Hiba a kép lekérdezésekor!"));
                }
                finally
                {
                    Program.CloseProgressBar();
                    IsLekerdezesFolyamatban = false;
                }
            });

            _context.Send(callBack, ar);
        }

        private string _kameraKepLekerdezes()
        {
            // Reads _eszkozId and KameraKepDatumIdo at the moment the worker runs and searches the
            // device's subfolder of the temporary camera folder for an image at that time.
            return KameraKepKereses.KeresIdoAlapjan(KameraKepKereses.GetEszkozMappa(DBProgramBeallitasProvider.Instance.Entity.KameraTempMappa, _eszkozId), KameraKepDatumIdo);
        }
        #endregion
    }
}
