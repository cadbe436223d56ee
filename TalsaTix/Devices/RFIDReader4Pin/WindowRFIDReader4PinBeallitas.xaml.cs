/*
 * A settings window for one RFID reader device. On load it fetches the device parameters, the
 * PC-side parameters and the current user's notification settings on a worker thread, then fills
 * numeric boxes, combo boxes and a camera-IP text box from copies of them. The fetched sets stay
 * in the Original properties while editing goes through the copies, so OK can compare notification
 * flags against the originals. Results reach the UI thread through the SynchronizationContext
 * captured in the constructor. OK writes the values through two repositories and closes the window
 * whether saving succeeds or fails.
 */
using System.Windows.Controls;
using Babilon.Display;
using TalsaTix.Devices.RFIDReader4Pin;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Threading;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    /// <summary>
    /// Interaction logic for WindowRFIDReader4PinBeallitas.xaml
    /// </summary>
    public partial class WindowRFIDReader4PinBeallitas : MyScaleWindow
    {
        /// <summary>
        /// Matches _lekerdezes so that it can be started with BeginInvoke and finished with
        /// EndInvoke.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();
        private const string WINDOW_NAME = "beállítások";

        /// <summary>
        /// Context of the thread that built the window. Both Send calls marshal onto it, so the
        /// window must be constructed on the UI thread.
        /// </summary>
        protected SynchronizationContext _context;
        private DeviceInformation _deviceInformation = null;
        /// <summary>
        /// The current user's notification settings, keyed by notification type. _lekerdezes fills
        /// it, and Loaded uses it to overwrite the entries in parameter group 2.
        /// </summary>
        private ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites = null;
        /// <summary>
        /// Movement titles keyed by Id, with the no-title entry kept at the front.
        /// </summary>
        private ObservableDictionary<short, DBMozgasJogcim> _odMozgasJogcim = null;

        private BeallitasokRepository _repoBeallitasok;
        private BeallitasokPCRepository _repoBeallitasokPC;

        /// <summary>
        /// Az ablak eredeti paraméterei.
        /// </summary>
        public RFIDReader4PinParameters OriginalParameters { get; private set; }
        /// <summary>
        /// A felhasználói class-ban lévő paraméterek módosítható példánya.
        /// </summary>
        public RFIDReader4PinParameters Parameters { get; private set; }
        /// <summary>
        /// Az ablak eredeti paraméterei.
        /// </summary>
        public ParametersPC OriginalParametersPC { get; private set; }
        /// <summary>
        /// A felhasználói class-ban lévő PC paraméterek módosítható példánya.
        /// </summary>
        public ParametersPC ParametersPC { get; private set; }

        /// <summary>
        /// Shared setup for the public constructor: window size, XAML components, event hooks, and
        /// two repositories, each with its own repository info.
        /// </summary>
        private WindowRFIDReader4PinBeallitas()
        {
            // Aktuális ablakméret.
            DesiredWidth = 760.0;
            DesiredHeight = 430.0;
            InitSize();

            InitializeComponent();

            _odMozgasJogcim = new ObservableDictionary<short, DBMozgasJogcim>();

            // Captured during construction so that it refers to the UI thread's context.
            _context = SynchronizationContext.Current;
            
            this.Loaded += new RoutedEventHandler(WindowEszkozKimutatas_Loaded);
            this.Closing += new CancelEventHandler(WindowRFIDReader4PinBeallitas_Closing);

            tviAltalanos.Selected += new RoutedEventHandler(tviAltalanos_Selected);

            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// The device whose settings are queried and saved. Its DBDevice.Id is the key for every
        /// repository write.
        /// </summary>
        public WindowRFIDReader4PinBeallitas(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            this.Title = "Eszköz beállítás";
        }

        private void WindowEszkozKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribing first makes the handler run only once, even if Loaded fires again.
                this.Loaded -= WindowEszkozKimutatas_Loaded;

                // Starts the query on a worker and returns at once. The code below reads
                // OriginalParameters, OriginalParametersPC and _odErtesites, which are assigned
                // only by the query's UI-thread callback.
                LekerdezesAsync();

                // The no-title entry is inserted at index 0 before the full list. The ContainsKey
                // test below then skips any provider entry with the same Id, so the inserted copy
                // stays first.
                _odMozgasJogcim.Insert(0, DBMozgasJogcim.NINCS_JOGCIM.Id, DBMozgasJogcim.NINCS_JOGCIM.Copy());
                foreach (DBMozgasJogcim mj in DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim().Values)
                {
                    if (!_odMozgasJogcim.ContainsKey(mj.Id)) _odMozgasJogcim.Add(mj.Id, mj);
                }

                // For each notification parameter in group 2, every user entry whose type the
                // query returned is refreshed from it, and SMSChanged and EmailChanged are then
                // called on the parameter. This runs before the copies are made, so the originals
                // and the copies start from the same user state.
                foreach (ParameterErtesites pe in OriginalParametersPC.GetParameterGroup(2).Values)
                {
                    foreach (DBEszkozFelhasznaloErtesites deFelhErtesites in pe.DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (_odErtesites.ContainsKey(deFelhErtesites.ErtesitesTipus))
                        {
                            deFelhErtesites.Refresh(_odErtesites[deFelhErtesites.ErtesitesTipus]);
                            pe.SMSChanged();
                            pe.EmailChanged();
                        }
                    }
                }

                // The controls work on copies, and the originals stay untouched for the comparison
                // in bOK_Click. The as-cast yields null if Copy returns another type.
                this.Parameters = OriginalParameters.Copy() as RFIDReader4PinParameters;
                this.ParametersPC = OriginalParametersPC.Copy() as ParametersPC;

                // Each numeric box takes its value from the stored string and its bounds from the
                // ParameterNumber. A non-numeric stored value makes int.Parse throw, and the catch
                // below logs it and closes the window.
                nbReleMeghuzas.Value = int.Parse(Parameters[RFIDReader4PinParameterName.ReleIdo].Value);
                nbReleMeghuzas.Min = (Parameters[RFIDReader4PinParameterName.ReleIdo] as ParameterNumber).MinValue;
                nbReleMeghuzas.Max = (Parameters[RFIDReader4PinParameterName.ReleIdo] as ParameterNumber).MaxValue;

                nbHangjelzesIdotartmaElfogadas.Value = int.Parse(Parameters[RFIDReader4PinParameterName.ZummerIdejeOk].Value);
                nbHangjelzesIdotartmaElfogadas.Min = (Parameters[RFIDReader4PinParameterName.ZummerIdejeOk] as ParameterNumber).MinValue;
                nbHangjelzesIdotartmaElfogadas.Max = (Parameters[RFIDReader4PinParameterName.ZummerIdejeOk] as ParameterNumber).MaxValue;

                nbHangjelzesIdotartmaElutasitas.Value = int.Parse(Parameters[RFIDReader4PinParameterName.ZummerIdejeHiba].Value);
                nbHangjelzesIdotartmaElutasitas.Min = (Parameters[RFIDReader4PinParameterName.ZummerIdejeHiba] as ParameterNumber).MinValue;
                nbHangjelzesIdotartmaElutasitas.Max = (Parameters[RFIDReader4PinParameterName.ZummerIdejeHiba] as ParameterNumber).MaxValue;

                cbSorosPortiSebesseg.ItemsSource = (Parameters[RFIDReader4PinParameterName.SorosPortSebesseg] as ParameterNumber).ComboBoxItems;
                // Combo box parameters store the selected index as text. For example, a stored "2"
                // selects the third entry of ComboBoxItems, and bOK_Click writes SelectedIndex
                // back the same way.
                cbSorosPortiSebesseg.SelectedIndex = int.Parse(Parameters[RFIDReader4PinParameterName.SorosPortSebesseg].Value);

                cbUzemmod.ItemsSource = (Parameters[RFIDReader4PinParameterName.Uzemmod] as ParameterNumber).ComboBoxItems;
                cbUzemmod.SelectedIndex = int.Parse(Parameters[RFIDReader4PinParameterName.Uzemmod].Value);

                cbSzinkronizalas.ItemsSource = (Parameters[RFIDReader4PinParameterName.Szinkronizalas] as ParameterNumber).ComboBoxItems;
                cbSzinkronizalas.SelectedIndex = int.Parse(Parameters[RFIDReader4PinParameterName.Szinkronizalas].Value);

                cbReleInvertalas.ItemsSource = (Parameters[RFIDReader4PinParameterName.ReleInvertalas] as ParameterNumber).ComboBoxItems;
                cbReleInvertalas.SelectedIndex = int.Parse(Parameters[RFIDReader4PinParameterName.ReleInvertalas].Value);

                tbKameraIP.Text = ParametersPC[ParameterNamePC.KAMERA_IP].Value;

                nbPinVarakozasiIdo.Value = int.Parse(Parameters[RFIDReader4PinParameterName.PinVarakozasiIdo].Value);
                nbPinVarakozasiIdo.Min = (Parameters[RFIDReader4PinParameterName.PinVarakozasiIdo] as ParameterNumber).MinValue;
                nbPinVarakozasiIdo.Max = (Parameters[RFIDReader4PinParameterName.PinVarakozasiIdo] as ParameterNumber).MaxValue;

                cbNyitasErzekeles.ItemsSource = (Parameters[RFIDReader4PinParameterName.NyitasErzekeles] as ParameterNumber).ComboBoxItems;
                cbNyitasErzekeles.SelectedIndex = int.Parse(Parameters[RFIDReader4PinParameterName.NyitasErzekeles].Value);

                nbNyitasErzekelesTuresIdo.Value = int.Parse(Parameters[RFIDReader4PinParameterName.NyitasErzekelesTuresiIdo].Value);
                nbNyitasErzekelesTuresIdo.Min = (Parameters[RFIDReader4PinParameterName.NyitasErzekelesTuresiIdo] as ParameterNumber).MinValue;
                nbNyitasErzekelesTuresIdo.Max = (Parameters[RFIDReader4PinParameterName.NyitasErzekelesTuresiIdo] as ParameterNumber).MaxValue;

                nbKulcsAtadasTuresiIdo.Value = int.Parse(Parameters[RFIDReader4PinParameterName.KulcsAtadasTuresiIdo].Value);
                nbKulcsAtadasTuresiIdo.Min = (Parameters[RFIDReader4PinParameterName.KulcsAtadasTuresiIdo] as ParameterNumber).MinValue;
                nbKulcsAtadasTuresiIdo.Max = (Parameters[RFIDReader4PinParameterName.KulcsAtadasTuresiIdo] as ParameterNumber).MaxValue;
            }
            catch (Exception ex)
            {
                // Any failure while loading is logged, shown in a message box, and the window is
                // closed.
                Program.LogExceptionAndMessageBox(ex, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!");
                Close();
            }
        }

        private void WindowRFIDReader4PinBeallitas_Closing(object sender, CancelEventArgs e)
        {
            this.Closing -= WindowRFIDReader4PinBeallitas_Closing;

            // Hands focus back to the owner window, if there is one.
            if (this.Owner != null) this.Owner.Focus();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A notification parameter is collected only when its IsSMS or IsEmail differs
                // from the original with the same DBName. PC parameters of other groups are not
                // considered here.
                List<AParameter> lstParameterPCMod = new List<AParameter>();
                if (ParametersPC != null)
                {
                    foreach (AParameter p in ParametersPC.DictParameters.Values)
                    {
                        if (p.ParameterGroup == ParameterGroups.Ertesites)
                        {
                            if (((ParameterErtesites)p).IsSMS != ((ParameterErtesites)OriginalParametersPC[p.DBName]).IsSMS ||
                                ((ParameterErtesites)p).IsEmail != ((ParameterErtesites)OriginalParametersPC[p.DBName]).IsEmail) lstParameterPCMod.Add(p);
                        }
                    }
                }

                if (lstParameterPCMod.Count > 0)
                {
                    // Notification settings are saved per device and per logged-in user.
                    _repoBeallitasokPC.ErtesitesBeallitasokSet(_deviceInformation.DBDevice.Id, DBFelhasznaloProvider.Instance.Felhasznalo.Id, lstParameterPCMod);
                }

                List<AParameter> lstParameterMod = new List<AParameter>();

                // Control values are written back into the copies as strings: numeric boxes by
                // their value, combo boxes by SelectedIndex.
                Parameters[RFIDReader4PinParameterName.ReleIdo].Value = nbReleMeghuzas.Value.ToString();
                Parameters[RFIDReader4PinParameterName.ZummerIdejeOk].Value = nbHangjelzesIdotartmaElfogadas.Value.ToString();
                Parameters[RFIDReader4PinParameterName.ZummerIdejeHiba].Value = nbHangjelzesIdotartmaElutasitas.Value.ToString();
                Parameters[RFIDReader4PinParameterName.SorosPortSebesseg].Value = cbSorosPortiSebesseg.SelectedIndex.ToString();
                Parameters[RFIDReader4PinParameterName.Uzemmod].Value = cbUzemmod.SelectedIndex.ToString();
                Parameters[RFIDReader4PinParameterName.Szinkronizalas].Value = cbSzinkronizalas.SelectedIndex.ToString();
                Parameters[RFIDReader4PinParameterName.ReleInvertalas].Value = cbReleInvertalas.SelectedIndex.ToString();
                ParametersPC[ParameterNamePC.KAMERA_IP].Value = tbKameraIP.Text;
                Parameters[RFIDReader4PinParameterName.PinVarakozasiIdo].Value = nbPinVarakozasiIdo.Value.ToString();
                Parameters[RFIDReader4PinParameterName.NyitasErzekeles].Value = cbNyitasErzekeles.SelectedIndex.ToString();
                Parameters[RFIDReader4PinParameterName.NyitasErzekelesTuresiIdo].Value = nbNyitasErzekelesTuresIdo.Value.ToString();
                Parameters[RFIDReader4PinParameterName.KulcsAtadasTuresiIdo].Value = nbKulcsAtadasTuresiIdo.Value.ToString();

                // All eleven device parameters are added whether or not they changed, so the Count
                // check below is always true.
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.ReleIdo]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.ZummerIdejeOk]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.ZummerIdejeHiba]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.SorosPortSebesseg]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.Uzemmod]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.Szinkronizalas]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.ReleInvertalas]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.PinVarakozasiIdo]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.NyitasErzekeles]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.NyitasErzekelesTuresiIdo]);
                lstParameterMod.Add(Parameters[RFIDReader4PinParameterName.KulcsAtadasTuresiIdo]);

                if (lstParameterMod.Count > 0)
                {
                    _repoBeallitasok.BeallitasokSet(_deviceInformation.DBDevice.Id, lstParameterMod);
                }

                List<AParameter> lstParameterPCMod2 = new List<AParameter>();

                // The camera IP is likewise always saved, keyed by device only, without a user.
                lstParameterPCMod2.Add(ParametersPC[ParameterNamePC.KAMERA_IP]);

                if (lstParameterPCMod2.Count > 0)
                {
                    _repoBeallitasokPC.BeallitasokPCSet(_deviceInformation.DBDevice.Id, lstParameterPCMod2);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!");
            }
            finally
            {
                // The window closes after OK even when saving threw, once the error message has
                // been shown.
                Close();
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            // Selecting the General tree item switches the tab control to its default tab.
            tiDefault.IsSelected = true;
        }

        /// <summary>
        /// Lekérdezés végrehajtása aszinkron módon.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate dgLekerdezesAsync = new AsyncLekerdezesDelegate(_lekerdezes);
            // BeginInvoke runs _lekerdezes on a thread-pool thread. It passes the delegate itself
            // as AsyncState so the callback can call EndInvoke on it.
            dgLekerdezesAsync.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), dgLekerdezesAsync);
            // The progress bar is shown after the query starts; LekerdezesCallbackMethod closes
            // it.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Aszinkron végrehajtás befejezésekor meghívásra kerülő eljárás.
        /// </summary>
        /// <param name="ar"></param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // This callback runs on the worker thread, so the closing work is wrapped and handed
            // to the UI thread.
            SendOrPostCallback sendOrPostCallback = new SendOrPostCallback((o) =>
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate dgLekerdezesAsync = (AsyncLekerdezesDelegate)iar.AsyncState;
                    // EndInvoke rethrows any exception from _lekerdezes here, on the UI thread,
                    // where it is logged without a message box.
                    dgLekerdezesAsync.EndInvoke(iar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    // Closing the bar in finally removes it after both success and failure.
                    Program.CloseProgressBar();
                }
            });
            // Send blocks the worker until the UI thread has run the wrapped code.
            _context.Send(sendOrPostCallback, ar);
        }

        /// <summary>
        /// Adatok lekérdezése.
        /// </summary>
        private void _lekerdezes()
        {
            // All three queries run on the worker thread; only the assignment of their results is
            // marshalled to the UI thread.
            AParameters lekOriginalParameters = _repoBeallitasok.BeallitasokLekerdezes(_deviceInformation.DBDevice);
            ParametersPC lekOriginalParametersPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(_deviceInformation.DBDevice);
            ObservableDictionary<int, DBEszkozFelhasznaloErtesites> lekOdErtesites = _repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(_deviceInformation.DBDevice, DBFelhasznaloProvider.Instance.Felhasznalo);

            SendOrPostCallback sendOrPostCallback = new SendOrPostCallback((o) =>
            {
                try
                {
                    // The as-cast yields null if the repository returns a parameter set of another
                    // type.
                    OriginalParameters = lekOriginalParameters as RFIDReader4PinParameters;
                    OriginalParametersPC = lekOriginalParametersPC;
                    _odErtesites = lekOdErtesites;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            });
            // Because Send is synchronous, the fields are set before _lekerdezes returns, and so
            // before the completion callback runs.
            _context.Send(sendOrPostCallback, null);
        }
    }
}
