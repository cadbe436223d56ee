/*
 * Shows a settings window for one device: it loads the device's parameters, its PC-side parameters
 * and the current user's notification choices on a worker thread, lets the user edit them and
 * writes the edits back when OK is pressed. Loading starts in the Loaded handler, which calls
 * LekerdezesAsync. _lekerdezes queries the repositories on a thread-pool thread and hands the
 * results to the UI thread through the SynchronizationContext captured in the constructor;
 * LekerdezesCallbackMethod then ends the call and closes the progress bar. The Loaded handler
 * merges the user's notification settings into the originals, takes working copies and fills the
 * controls from them. bOK_Click compares the copies with the originals and writes up to three
 * batches of settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using Babilon.Display;


namespace TalsaTix.Devices.Kullancs3
{
    public partial class WindowKullancs3BeallitasNyomkoveto : TalsaTix.WPF.Controls.MyScaleWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Used in the progress bar text and in the error messages of the loading code.
        /// </summary>
        private const string WINDOW_NAME = "beállítások";

        /// <summary>
        /// Captured in the constructor from the constructing thread. _lekerdezes and
        /// LekerdezesCallbackMethod run on a worker thread and call Send on it to run their
        /// delegates on that thread, waiting until they finish.
        /// </summary>
        protected System.Threading.SynchronizationContext _context;

        /// <summary>
        /// Supplied by the public constructor; its DBDevice is the key for every query and save.
        /// </summary>
        private DeviceInformation _deviceInformation;

        /// <summary>
        /// The current user's notification settings for this device, keyed by ErtesitesTipus.
        /// _lekerdezes fills it, and the Loaded handler reads it once to refresh the matching
        /// entries of group 2.
        /// </summary>
        private ObservableDictionary<int, TalsaTix.DatabaseManager.Entities.DBEszkozFelhasznaloErtesites> _odErtesites;

        /// <summary>
        /// Device settings and PC-side settings are read and written through separate repositories,
        /// both created in the constructor.
        /// </summary>
        private BeallitasokRepository _repoBeallitasok;
        private BeallitasokPCRepository _repoBeallitasokPC;

        /// <summary>
        /// Private, so every window is built through the public constructor, which supplies the
        /// device. It wires the load, close and tree view handlers, and _context becomes whatever
        /// context is current on the thread running it.
        /// </summary>
        private WindowKullancs3BeallitasNyomkoveto()
        {
            DesiredWidth = 760;
            DesiredHeight = 420;
            InitSize();
            
            InitializeComponent();

            this._context = System.Threading.SynchronizationContext.Current;

            Loaded += new RoutedEventHandler(WindowKullancs3BeallitasNyomkoveto_Loaded);
            Closing += new CancelEventHandler(WindowKullancs3BeallitasNyomkoveto_Closing);

            // Selecting a tree view item selects the matching tab item, so the tree acts as the
            // tab navigation.
            tviAltalanos.Selected += new RoutedEventHandler(tviAltalanos_Selected);
            tviTeruletFigyeles.Selected += new RoutedEventHandler(tviTeruletFigyeles_Selected);
            tviErtesitesek.Selected += new RoutedEventHandler(tviErtesitesek_Selected);

            this._repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            this._repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Only stores the device; nothing is queried until the window raises Loaded.
        /// </summary>
        public WindowKullancs3BeallitasNyomkoveto(DeviceInformation di)
            : this()
        {
            this._deviceInformation = di;

            Title = "Eszköz beállítás";
        }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the event to a local, so a handler removed on another thread between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        /// <summary>
        /// Set only by the UI delegate in _lekerdezes. It is kept unchanged after load so that
        /// bOK_Click can compare the working copies against it.
        /// </summary>
        public Kullancs3Parameters OriginalParameters { get; private set; }

        /// <summary>
        /// Working copy made from OriginalParameters in the Loaded handler; the controls and the
        /// notification grid edit this one.
        /// </summary>
        public Kullancs3Parameters Parameters { get; private set; }

        public ParametersPC OriginalParametersPC { get; private set; }

        public ParametersPC ParametersPC { get; private set; }

        private void WindowKullancs3BeallitasNyomkoveto_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribed first, so the load runs once for this window even if Loaded is
                // raised again.
                Loaded -= WindowKullancs3BeallitasNyomkoveto_Loaded;

                // Starts the query on a worker thread. The loops below read OriginalParameters,
                // OriginalParametersPC and _odErtesites, which only the UI delegate of _lekerdezes
                // assigns.
                LekerdezesAsync();

                // Every value of group 2 is cast to ParameterErtesites, so any other type there
                // throws and ends in the catch. Each notification entry whose type has a stored
                // user setting is refreshed from that setting, and SMSChanged and EmailChanged are
                // called on its parameter.
                foreach(var apg in OriginalParameters.GetParameterGroup(2).Values)
                {
                    foreach(var oe in ((ParameterErtesites)apg).DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (this._odErtesites.ContainsKey(oe.ErtesitesTipus))
                        {
                            oe.Refresh(this._odErtesites[oe.ErtesitesTipus]);
                            ((ParameterErtesites)apg).SMSChanged();
                            ((ParameterErtesites)apg).EmailChanged();
                        }
                    }
                }
                // The same merge for the PC-side parameters, against the same user settings.
                foreach (var apg in OriginalParametersPC.GetParameterGroup(2).Values)
                {
                    foreach (var oe in ((ParameterErtesites)apg).DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (this._odErtesites.ContainsKey(oe.ErtesitesTipus))
                        {
                            oe.Refresh(this._odErtesites[oe.ErtesitesTipus]);
                            ((ParameterErtesites)apg).SMSChanged();
                            ((ParameterErtesites)apg).EmailChanged();
                        }
                    }
                }


                // The copies are taken after the merge, so originals and working copies start
                // equal and bOK_Click treats any later difference as a user change. "as" gives
                // null if Copy returns another type.
                this.Parameters = this.OriginalParameters.Copy() as Kullancs3Parameters;
                this.ParametersPC = this.OriginalParametersPC.Copy() as ParametersPC;
                
                // Értesítések: one row for each visible notification of group 2, the device's
                // first, then the PC's.
                TalsaTix.WPF.Controls.MyErtesitesParameterRegistrationGrid.AddErtesitesGroup(this.gErtesites, this.Parameters);
                TalsaTix.WPF.Controls.MyErtesitesParameterRegistrationGrid.AddErtesitesGroup(this.gErtesites, this.ParametersPC);

                tbAdminTel.Text = this.Parameters[Kullancs3ParameterName.MNG_TEL.ToString()].Value;

                // A stored value above zero checks the box: "1" gives checked, "0" unchecked. A
                // non-numeric value makes int.Parse throw, which the catch handles.
                cbOff.IsChecked = int.Parse(this.Parameters[Kullancs3ParameterName.MNG_OFF_MODE.ToString()].Value) > 0;
                cbOn.IsChecked = int.Parse(this.Parameters[Kullancs3ParameterName.MNG_ONLINE_MOD_ON.ToString()].Value) > 0;

                // The delay is parsed as a long; an empty or non-numeric value throws and closes
                // the window through the catch.
                nbRFIDKesleltetes.Value = long.Parse(this.Parameters[Kullancs3ParameterName.RFID_KIKAPCSOLAS_KESLETETES.ToString()].Value);




                // The four coordinate strings go to the control as corner 1, then corner 2.
                // bOK_Click reads them back from GPSSz1, GPSH1, GPSSz2 and GPSH2.
                ucTeruletfigyeles.Init(this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value,
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value,
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value,
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value);

                // These properties hold the AParameter objects stored in ParametersPC, not copies,
                // so an edit made through them changes ParametersPC. Each assignment raises
                // PropertyChanged.
                IsTeruletFigyeles = this.ParametersPC[ParameterNamePC.IS_TERULETFIGYELES];
                IsMozgasRiasztas = this.ParametersPC[ParameterNamePC.IS_MOZGAS_RIASZTAS];
                IsFenyerzekeloRiasztas = this.ParametersPC[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS];
                IsSzabotazsRiasztas = this.ParametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS];
                IsFelborultRiasztas = this.ParametersPC[ParameterNamePC.IS_FELBORULT_RIASZTAS];



            }
            catch (Exception ex)
            {
                // Any failure during loading, including absent data or a parse error, is logged
                // with a message box, and the window closes without saving.
                Program.LogExceptionAndMessageBox(ex, "WindowKullancs3BeallitasNyomkoveto_Loaded", "Hiba a beállítások ablak megnyitásakor!", null);
                this.Close();
            }
        }

        /// <summary>
        /// Returns focus to the owner window, if there is one, as this window closes.
        /// </summary>
        private void WindowKullancs3BeallitasNyomkoveto_Closing(object sender, CancelEventArgs e)
        {
            Closing -= WindowKullancs3BeallitasNyomkoveto_Closing;

            if (null != this.Owner)
                this.Owner.Focus();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collects the notification entries whose SMS or email flag differs from the
                // original with the same DBName. PC-side entries come first, and only when
                // ParametersPC exists.
                List<AParameter> lu1 = new List<AParameter>();
                if(this.ParametersPC != null)
                {
                    foreach (var aprm in this.ParametersPC.DictParameters.Values)
                    {
                        if (aprm.ParameterGroup == ParameterGroups.Ertesites)
                        {
                            if (((ParameterErtesites)aprm).IsSMS != ((ParameterErtesites)this.OriginalParametersPC[aprm.DBName]).IsSMS ||
                                ((ParameterErtesites)aprm).IsEmail != ((ParameterErtesites)this.OriginalParametersPC[aprm.DBName]).IsEmail)
                                lu1.Add(aprm);
                        }
                    }
                }


                foreach (var aparameter in this.Parameters.DictParameters.Values)
                {
                    if (aparameter.ParameterGroup == ParameterGroups.Ertesites)
                    {
                        if (((ParameterErtesites)aparameter).IsSMS != ((ParameterErtesites)this.OriginalParameters[aparameter.DBName]).IsSMS ||
                            ((ParameterErtesites)aparameter).IsEmail != ((ParameterErtesites)this.OriginalParameters[aparameter.DBName]).IsEmail)
                            lu1.Add(aparameter);
                    }
                }


                // Notification changes are stored per device and per current user; the other two
                // batches take only the device id.
                if (lu1.Count > 0)
                {
                    this._repoBeallitasokPC.ErtesitesBeallitasokSet(this._deviceInformation.DBDevice.Id, DBFelhasznaloProvider.Instance.Felhasznalo.Id,
                        lu1);
                }


                // The four general settings are copied from the controls and always sent, changed
                // or not. Check boxes become "1" or "0", matching the > 0 test used on load.
                List<AParameter> lu = new List<AParameter>();
                this.Parameters[Kullancs3ParameterName.MNG_TEL].Value = this.tbAdminTel.Text;
                this.Parameters[Kullancs3ParameterName.MNG_OFF_MODE].Value = (this.cbOff.IsChecked == true) ? "1" : "0";
                this.Parameters[Kullancs3ParameterName.MNG_ONLINE_MOD_ON].Value = (this.cbOn.IsChecked == true) ? "1" : "0";
                this.Parameters[Kullancs3ParameterName.RFID_KIKAPCSOLAS_KESLETETES].Value = nbRFIDKesleltetes.Value.ToString();

                lu.Add(this.Parameters[Kullancs3ParameterName.MNG_TEL]);
                lu.Add(this.Parameters[Kullancs3ParameterName.MNG_OFF_MODE]);
                lu.Add(this.Parameters[Kullancs3ParameterName.MNG_ONLINE_MOD_ON]);
                lu.Add(this.Parameters[Kullancs3ParameterName.RFID_KIKAPCSOLAS_KESLETETES]);

                if (lu.Count > 0)
                {
                    this._repoBeallitasok.BeallitasokSet(this._deviceInformation.DBDevice.Id, lu);
                }


                // The coordinates are taken from the control. The five alarm flags are not
                // assigned here; they are saved in whatever state their entries in ParametersPC
                // hold. Every other entry the user changed (the Értesítések tab's alarms) follows.
                List<AParameter> lu3 = new List<AParameter>();

                this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = 
                    this.ucTeruletfigyeles.GPSSz1;
                this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = 
                    this.ucTeruletfigyeles.GPSH1;
                this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = 
                    this.ucTeruletfigyeles.GPSSz2;
                this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = 
                    this.ucTeruletfigyeles.GPSH2;

                lu3.Add(this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG]);
                lu3.Add(this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG]);
                lu3.Add(this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG]);
                lu3.Add(this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG]);
                lu3.Add(this.ParametersPC[ParameterNamePC.IS_TERULETFIGYELES]);
                lu3.Add(this.ParametersPC[ParameterNamePC.IS_MOZGAS_RIASZTAS]);
                lu3.Add(this.ParametersPC[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS]);
                lu3.Add(this.ParametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS]);
                lu3.Add(this.ParametersPC[ParameterNamePC.IS_FELBORULT_RIASZTAS]);
                foreach (AParameter ap in this.ParametersPC.DictParameters.Values)
                {
                    // Adds any other PC-side entry whose Value differs from its original; the
                    // Contains check keeps the nine entries above from being added twice.
                    if (ap.Value != this.OriginalParametersPC[ap.DBName].Value && !lu3.Contains(ap))
                        lu3.Add(ap);
                }

                if (lu3.Count > 0)
                {
                    this._repoBeallitasokPC.BeallitasokPCSet(this._deviceInformation.DBDevice.Id, lu3);
                }
            }
            catch (Exception ex)
            {
                // A failing save is logged and shown, and the saves after it in this method are
                // skipped.
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!", null);
            }
            finally
            {
                // The window closes after OK whether the saves succeeded or not.
                this.Close();
            }
        }

        /// <summary>
        /// Closes without saving; the working copies are dropped with the window.
        /// </summary>
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            tiDefault.IsSelected = true;
        }

        private void tviTeruletFigyeles_Selected(object sender, RoutedEventArgs e)
        {
            tiTeruletfigyeles.IsSelected = true;
        }

        private void tviErtesitesek_Selected(object sender, RoutedEventArgs e)
        {
            tiErtesites.IsSelected = true;
        }





        /// <summary>
        /// The five alarm flags, exposed with change notification; each is set once, in the Loaded
        /// handler.
        /// </summary>
        public AParameter IsTeruletFigyeles { get { return this._isTeruletFigyeles; } private set { this._isTeruletFigyeles = value; OnPropertyChanged("IsTeruletFigyeles"); } }
        public AParameter IsMozgasRiasztas { get { return this._isMozgasRiasztas; } private set { this._isMozgasRiasztas = value; OnPropertyChanged("IsMozgasRiasztas"); } }
        public AParameter IsFenyerzekeloRiasztas { get { return this._isFenyerzekeloRiasztas; } private set { this._isFenyerzekeloRiasztas = value; OnPropertyChanged("IsFenyerzekeloRiasztas"); } }
        public AParameter IsSzabotazsRiasztas { get { return this._isSzabotazsRiasztas; } private set { this._isSzabotazsRiasztas = value; OnPropertyChanged("IsSzabotazsRiasztas"); } }
        public AParameter IsFelborultRiasztas { get { return this._isFelborultRiasztas; } private set { this._isFelborultRiasztas = value; OnPropertyChanged("IsFelborultRiasztas"); } }
        AParameter _isTeruletFigyeles;
        AParameter _isMozgasRiasztas;
        AParameter _isFenyerzekeloRiasztas;
        AParameter _isSzabotazsRiasztas;
        AParameter _isFelborultRiasztas;

        /// <summary>
        /// Matches _lekerdezes, so it can be started through BeginInvoke and finished through
        /// EndInvoke.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();

        /// <summary>
        /// BeginInvoke runs _lekerdezes on a thread-pool thread and passes the delegate itself as
        /// state, so the callback can call EndInvoke on it. The progress bar is shown after the
        /// call starts, and LekerdezesCallbackMethod closes it.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate ald = new AsyncLekerdezesDelegate(this._lekerdezes);
            ald.BeginInvoke(LekerdezesCallbackMethod, ald);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread when _lekerdezes ends; its work is sent to the UI thread and
        /// waited for.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback ret;

            ret = new System.Threading.SendOrPostCallback(
                delegate(object o)
                {
                    try
                    {
                        IAsyncResult iar = (IAsyncResult)o;
                        AsyncLekerdezesDelegate ald = (AsyncLekerdezesDelegate)iar.AsyncState;
                        // EndInvoke rethrows any exception thrown inside _lekerdezes, such as a
                        // failed query, so it is logged with a message box here.
                        ald.EndInvoke(iar);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME), null);
                    }
                    finally
                    {
                        // Closed on success and on failure.
                        Program.CloseProgressBar();
                    }
                });

            this._context.Send(ret, ar);
        }

        /// <summary>
        /// Runs on the worker thread: the three queries go through the repositories there, and only
        /// the assignment of their results is done on the UI thread.
        /// </summary>
        private void _lekerdezes()
        {
            AParameters ret = this._repoBeallitasok.BeallitasokLekerdezes(this._deviceInformation.DBDevice);
            ParametersPC retPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this._deviceInformation.DBDevice);

            ObservableDictionary<int, TalsaTix.DatabaseManager.Entities.DBEszkozFelhasznaloErtesites> odErtesites =
                this._repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(this._deviceInformation.DBDevice, DBFelhasznaloProvider.Instance.Felhasznalo);


            System.Threading.SendOrPostCallback UIDelegate = new System.Threading.SendOrPostCallback(
                delegate(object o)
                {
                    try
                    {
                        // "as" leaves OriginalParameters null when the returned set is not a
                        // Kullancs3Parameters.
                        this.OriginalParameters = ret as Kullancs3Parameters;
                        this.OriginalParametersPC = retPC;

                        this._odErtesites = odErtesites;
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                    }
                });

            // Send blocks this worker thread until the UI thread has run the assignment, so the
            // results are in place before the callback runs.
            this._context.Send(UIDelegate, null);
        }
    }
}
