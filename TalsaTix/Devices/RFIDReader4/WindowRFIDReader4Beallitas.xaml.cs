/*
 * Settings dialog for one RFIDReader4 device. On Loaded it queries the device parameters, the
 * PC-side parameters and the current user's notification settings on a worker thread. The results
 * are assigned back on the UI thread through the captured SynchronizationContext, then the user's
 * notifications are merged into the originals, editable copies are made and the controls are
 * filled from them. OK writes the control values into the copies, saves notification changes,
 * device parameters and the camera IP through the two repositories, then closes; Cancel just
 * closes.
 */
namespace TalsaTix.Devices.RFIDReader4
{
    using TalsaTix.DatabaseManager;
    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.Database;
    using TalsaTix.Communications;
    using TalsaTix.Classes;
    using TalsaTix.WPF;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Threading;
    using TalsaTix.WPF.Controls;

    /// <summary>
    /// Interaction logic for WindowRFIDReader4Beallitas.xaml
    /// </summary>
    public partial class WindowRFIDReader4Beallitas : MyScaleWindow
    {
        /// <summary>
        /// Used in the progress bar text and in logged error messages.
        /// </summary>
        private const string WINDOW_NAME = "beállítások";

        private WindowRFIDReader4Beallitas()
            : base()
        {
            this.DesiredWidth = 760;
            this.DesiredHeight = 430;
            this.InitSize();

            // Must run before the tviAltalanos subscription below, because the named controls are
            // created here.
            this.InitializeComponent();
            _odMozgasJogcim = new ObservableDictionary<short, DBMozgasJogcim>();
            // Captured here so the worker thread can Send back to the thread that built the
            // window; on a thread without a context this is null, and the later Send calls would
            // throw.
            this._context = SynchronizationContext.Current;
            this.Loaded += new RoutedEventHandler(WindowEszkozKimutatas_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(WindowRFIDReader4Beallitas_Closing);
            tviAltalanos.Selected += new RoutedEventHandler(tviAltalanos_Selected);
            // Both repositories are built from the shared data source's repository info and serve
            // the worker-thread queries and the OK saves.
            _repoBeallitasok = new BeallitasokRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC = new BeallitasokPCRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
        }

        protected SynchronizationContext _context;
        private DeviceInformation _deviceInformation;

        /// <summary>
        /// Keyed by notification type; assigned by the query and used to refresh the originals on
        /// load.
        /// </summary>
        private ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites;
        /// <summary>
        /// Movement reasons keyed by id, filled on load with the no-reason entry first.
        /// </summary>
        private ObservableDictionary<short, DBMozgasJogcim> _odMozgasJogcim;

        private BeallitasokRepository _repoBeallitasok;
        private BeallitasokPCRepository _repoBeallitasokPC;

        /// <summary>
        /// The only public constructor; the device information supplies the DBDevice used for every
        /// query and save.
        /// </summary>
        public WindowRFIDReader4Beallitas(DeviceInformation di)
            : this()
        {
            this._deviceInformation = di;
            this.Title = "Eszköz beállítás";
        }

        /// <summary>
        /// Set only in _lekerdezes's UI-thread callback, and copied into Parameters in the Loaded
        /// handler.
        /// </summary>
        public RFIDReader4Parameters OriginalParameters
        {
            get;
            private set;
        }

        /// <summary>
        /// The editable copy: filled into the controls on load and written back from them on OK.
        /// </summary>
        public RFIDReader4Parameters Parameters
        {
            get;
            private set;
        }

        public ParametersPC OriginalParametersPC
        {
            get;
            private set;
        }

        public ParametersPC ParametersPC
        {
            get;
            private set;
        }

        private void WindowEszkozKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribed so the load runs once even if Loaded fires again.
                this.Loaded -= new RoutedEventHandler(WindowEszkozKimutatas_Loaded);
                // Everything below reads OriginalParameters, OriginalParametersPC and
                // _odErtesites, which only the query's UI-thread callback assigns, so they must be
                // set by the time LekerdezesAsync returns; otherwise the first access throws and
                // the catch closes the window.
                LekerdezesAsync();

                // The no-reason entry goes first as a copy; the ContainsKey check below skips it
                // if the provider also returns its id, so no key is added twice.
                this._odMozgasJogcim.Insert(0, DBMozgasJogcim.NINCS_JOGCIM.Id, DBMozgasJogcim.NINCS_JOGCIM.Copy());
                foreach (var o in DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim().Values)
                    if (!_odMozgasJogcim.ContainsKey(o.Id))
                        this._odMozgasJogcim.Add(o.Id, o);
                
                // The user's per-device notification flags are applied to the originals before the
                // copies are made, so OK's comparison of copy against original sees only what the
                // user changes in this window.
                foreach (var pe in this.OriginalParametersPC.GetParameterGroup(ParameterGroups.ErtesitesParameter).Values)
                {
                    foreach (var er in ((ParameterErtesites)pe).DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (this._odErtesites.ContainsKey(er.ErtesitesTipus))
                        {
                            er.Refresh(this._odErtesites[er.ErtesitesTipus]);
                            ((ParameterErtesites)pe).SMSChanged();
                            ((ParameterErtesites)pe).EmailChanged();
                        }
                    }
                }

                // The controls are filled from these copies, leaving the originals as the
                // comparison baseline.
                Parameters = this.OriginalParameters.Copy() as RFIDReader4Parameters;
                ParametersPC = this.OriginalParametersPC.Copy() as ParametersPC;

                // Numeric boxes take their value and allowed range from the ParameterNumber;
                // int.Parse throws FormatException on a non-numeric value, and a
                // non-ParameterNumber throws InvalidCastException, both ending in the catch below.
                nbReleMeghuzas.Value = int.Parse(Parameters[RFIDReader4ParameterName.ReleIdo].Value);
                nbReleMeghuzas.Min = ((ParameterNumber)Parameters[RFIDReader4ParameterName.ReleIdo]).MinValue;
                nbReleMeghuzas.Max = ((ParameterNumber)Parameters[RFIDReader4ParameterName.ReleIdo]).MaxValue;

                nbHangjelzesIdotartmaElfogadas.Value = int.Parse(Parameters[RFIDReader4ParameterName.ZummerIdejeOk].Value);
                nbHangjelzesIdotartmaElfogadas.Min = ((ParameterNumber)Parameters[RFIDReader4ParameterName.ZummerIdejeOk]).MinValue;
                nbHangjelzesIdotartmaElfogadas.Max = ((ParameterNumber)Parameters[RFIDReader4ParameterName.ZummerIdejeOk]).MaxValue;

                nbHangjelzesIdotartmaElutasitas.Value = int.Parse(Parameters[RFIDReader4ParameterName.ZummerIdejeHiba].Value);
                nbHangjelzesIdotartmaElutasitas.Min = ((ParameterNumber)Parameters[RFIDReader4ParameterName.ZummerIdejeHiba]).MinValue;
                nbHangjelzesIdotartmaElutasitas.Max = ((ParameterNumber)Parameters[RFIDReader4ParameterName.ZummerIdejeHiba]).MaxValue;

                cbSorosPortiSebesseg.ItemsSource = ((ParameterNumber)Parameters[RFIDReader4ParameterName.SorosPortSebesseg]).ComboBoxItems;
                // The stored value is the index into ComboBoxItems; e.g. a stored "2" selects the
                // third item, and OK writes SelectedIndex back as text.
                cbSorosPortiSebesseg.SelectedIndex = int.Parse(Parameters[RFIDReader4ParameterName.SorosPortSebesseg].Value);

                cbUzemmod.ItemsSource = ((ParameterNumber)Parameters[RFIDReader4ParameterName.Uzemmod]).ComboBoxItems;
                cbUzemmod.SelectedIndex = int.Parse(Parameters[RFIDReader4ParameterName.Uzemmod].Value);

                cbSzinkronizalas.ItemsSource = ((ParameterNumber)Parameters[RFIDReader4ParameterName.Szinkronizalas]).ComboBoxItems;
                cbSzinkronizalas.SelectedIndex = int.Parse(Parameters[RFIDReader4ParameterName.Szinkronizalas].Value);

                cbReleInvertalas.ItemsSource = ((ParameterNumber)Parameters[RFIDReader4ParameterName.ReleInvertalas]).ComboBoxItems;
                cbReleInvertalas.SelectedIndex = int.Parse(Parameters[RFIDReader4ParameterName.ReleInvertalas].Value);

                tbKameraIP.Text = this.ParametersPC[ParameterNamePC.KAMERA_IP].Value;

                nbPinVarakozasiIdo.Value = int.Parse(Parameters[RFIDReader4ParameterName.PinVarakozasiIdo].Value);
                nbPinVarakozasiIdo.Min = ((ParameterNumber)Parameters[RFIDReader4ParameterName.PinVarakozasiIdo]).MinValue;
                nbPinVarakozasiIdo.Max = ((ParameterNumber)Parameters[RFIDReader4ParameterName.PinVarakozasiIdo]).MaxValue;

                cbNyitasErzekeles.ItemsSource = ((ParameterNumber)Parameters[RFIDReader4ParameterName.NyitasErzekeles]).ComboBoxItems;
                cbNyitasErzekeles.SelectedIndex = int.Parse(Parameters[RFIDReader4ParameterName.NyitasErzekeles].Value);

                nbNyitasErzekelesTuresIdo.Value = int.Parse(Parameters[RFIDReader4ParameterName.NyitasErzekelesTuresiIdo].Value);
                nbNyitasErzekelesTuresIdo.Min = ((ParameterNumber)Parameters[RFIDReader4ParameterName.NyitasErzekelesTuresiIdo]).MinValue;
                nbNyitasErzekelesTuresIdo.Max = ((ParameterNumber)Parameters[RFIDReader4ParameterName.NyitasErzekelesTuresiIdo]).MaxValue;

                nbKulcsAtadasTuresiIdo.Value = int.Parse(Parameters[RFIDReader4ParameterName.KulcsAtadasTuresiIdo].Value);
                nbKulcsAtadasTuresiIdo.Min = ((ParameterNumber)Parameters[RFIDReader4ParameterName.KulcsAtadasTuresiIdo]).MinValue;
                nbKulcsAtadasTuresiIdo.Max = ((ParameterNumber)Parameters[RFIDReader4ParameterName.KulcsAtadasTuresiIdo]).MaxValue;
            }
            catch (Exception err)
            {
                // Any failure while filling the window is logged and shown, and the window closes
                // rather than showing partial values.
                Babilon.Display.Program.LogExceptionAndMessageBox(err, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!");
                this.Close();
            }
        }

        private void WindowRFIDReader4Beallitas_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Closing -= new System.ComponentModel.CancelEventHandler(WindowRFIDReader4Beallitas_Closing);
            // Returns focus to the owner window, if there is one.
            if (this.Owner != null)
                this.Owner.Focus();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only notification parameters whose SMS or email flag differs from the loaded
                // value, matched by DBName, are saved, for this device and the current user.
                List<AParameter> modifiedParametersErtesitesek = new List<AParameter>();
                if (this.ParametersPC != null)
                {
                    foreach (var p in this.ParametersPC.DictParameters.Values)
                    {
                        if (p.ParameterGroup == ParameterGroups.ErtesitesParameter)
                        {
                            if (((ParameterErtesites)p).IsSMS != ((ParameterErtesites)this.OriginalParametersPC[p.DBName]).IsSMS
                                || ((ParameterErtesites)p).IsEmail != ((ParameterErtesites)this.OriginalParametersPC[p.DBName]).IsEmail)
                            {
                                modifiedParametersErtesitesek.Add(p);
                            }
                        }
                    }
                }

                if (modifiedParametersErtesitesek.Count > 0)
                {
                    this._repoBeallitasokPC.ErtesitesBeallitasokSet(this._deviceInformation.DBDevice.Id, DBFelhasznaloProvider.Instance.Felhasznalo.Id, modifiedParametersErtesitesek);
                }

                #region eszkoz beallitasok mentese
                // Unlike notifications, all eleven device parameters below are sent on every OK,
                // whether they changed or not.
                List<AParameter> modifiedParameters = new List<AParameter>();

                Parameters[RFIDReader4ParameterName.ReleIdo].Value = nbReleMeghuzas.Value.ToString();
                Parameters[RFIDReader4ParameterName.ZummerIdejeOk].Value = nbHangjelzesIdotartmaElfogadas.Value.ToString();
                Parameters[RFIDReader4ParameterName.ZummerIdejeHiba].Value = nbHangjelzesIdotartmaElutasitas.Value.ToString();
                // Combo boxes store their SelectedIndex; with nothing selected this is -1 and is
                // saved as "-1".
                Parameters[RFIDReader4ParameterName.SorosPortSebesseg].Value = cbSorosPortiSebesseg.SelectedIndex.ToString();
                Parameters[RFIDReader4ParameterName.Uzemmod].Value = cbUzemmod.SelectedIndex.ToString();
                Parameters[RFIDReader4ParameterName.Szinkronizalas].Value = cbSzinkronizalas.SelectedIndex.ToString();
                Parameters[RFIDReader4ParameterName.ReleInvertalas].Value = cbReleInvertalas.SelectedIndex.ToString();
                ParametersPC[ParameterNamePC.KAMERA_IP].Value = tbKameraIP.Text;

                Parameters[RFIDReader4ParameterName.PinVarakozasiIdo].Value = nbPinVarakozasiIdo.Value.ToString();
                Parameters[RFIDReader4ParameterName.NyitasErzekeles].Value = cbNyitasErzekeles.SelectedIndex.ToString();
                Parameters[RFIDReader4ParameterName.NyitasErzekelesTuresiIdo].Value = nbNyitasErzekelesTuresIdo.Value.ToString();
                Parameters[RFIDReader4ParameterName.KulcsAtadasTuresiIdo].Value = nbKulcsAtadasTuresiIdo.Value.ToString();
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.ReleIdo]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.ZummerIdejeOk]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.ZummerIdejeHiba]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.SorosPortSebesseg]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.Uzemmod]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.Szinkronizalas]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.ReleInvertalas]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.PinVarakozasiIdo]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.NyitasErzekeles]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.NyitasErzekelesTuresiIdo]);
                modifiedParameters.Add(Parameters[RFIDReader4ParameterName.KulcsAtadasTuresiIdo]);

                if (modifiedParameters.Count > 0)
                {
                    this._repoBeallitasok.BeallitasokSet(this._deviceInformation.DBDevice.Id, modifiedParameters);
                }

                #endregion eszkoz beallitasok mentese

                #region belepteto beallitasok mentese
                List<AParameter> modifiedParametersBelepteto = new List<AParameter>();
                // The camera IP is saved through the PC-side repository, separately from the
                // device parameters.
                modifiedParametersBelepteto.Add(ParametersPC[ParameterNamePC.KAMERA_IP]);

                if (modifiedParametersBelepteto.Count > 0)
                {
                    this._repoBeallitasokPC.BeallitasokPCSet(this._deviceInformation.DBDevice.Id, modifiedParametersBelepteto);
                }

                #endregion belepteto beallitasok mentese
            }
            catch (Exception err)
            {
                // The three saves run in order, so a failure skips the saves after it.
                Babilon.Display.Program.LogExceptionAndMessageBox(err, "bOK_Click", "Hiba az eszköz beállítások mentésekor!");
            }
            finally
            {
                // Closes even after a failed save, so the edited values are discarded.
                this.Close();
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Ertesitesek
        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            // Selecting the general tree item switches to the default tab.
            this.tiDefault.IsSelected = true;
        }
        #endregion

        #region Lekerdezes

        public delegate void AsyncLekerdezesDelegate();

        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is passed as the async state so the callback can call EndInvoke on it;
            // _lekerdezes runs on a thread-pool thread while the progress bar is shown.
            del.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), del);
            Babilon.Display.Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread. It uses Send to marshal EndInvoke to the UI thread, so any
        /// exception from the query surfaces there. It is logged, and the progress bar is closed in
        /// every case.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    // AsyncState is the delegate handed to BeginInvoke in LekerdezesAsync.
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    del.EndInvoke(result);
                }
                catch (Exception err)
                {
                    Babilon.Display.Program.LogException(err, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    Babilon.Display.Program.CloseProgressBar();
                }
            };
            // Send blocks this pool thread until the UI thread has run the callback.
            this._context.Send(callback, ar);
        }

        private void _lekerdezes()
        {
            // The three queries run on the worker thread, so they must not touch the window's
            // controls.
            AParameters parameters = this._repoBeallitasok.BeallitasokLekerdezes(this._deviceInformation.DBDevice);
            ParametersPC parametersPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this._deviceInformation.DBDevice);
            ObservableDictionary<int, DBEszkozFelhasznaloErtesites> odErtesites = this._repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(this._deviceInformation.DBDevice, DBFelhasznaloProvider.Instance.Felhasznalo);

            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    // 'as' yields null if the repository returns a different AParameters type,
                    // which makes the Copy call in the Loaded handler throw.
                    this.OriginalParameters = parameters as RFIDReader4Parameters;
                    this.OriginalParametersPC = parametersPC;
                    this._odErtesites = odErtesites;
                }
                catch (Exception err)
                {
                    Babilon.Display.Program.LogException(err, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };
            // Send waits until the UI thread has stored the results, so they are in place before
            // this delegate completes and before the completion callback closes the progress bar.
            this._context.Send(callback, null);
        }

        #endregion
    }
}
