/*
 * Shows and saves the settings of one Patrol device in a WPF window. When the window loads, three
 * things are queried on a background thread: the device parameters, the PC-side parameters, and
 * the current user's notifications for the device. The results are handed back to the UI thread
 * through the captured SynchronizationContext, copied into editable sets and pushed into the
 * controls. OK writes the control values back into the editable sets and saves them in three
 * separate repository calls: changed notification flags, the seven device parameters, and the
 * area-watch coordinates with two flags. Cancel closes without saving.
 */
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Interaction logic for WindowPatrolBeallitas.xaml
    /// </summary>
    public partial class WindowPatrolBeallitas : MyScaleWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// A lekérdezett eszköz információi.
        /// </summary>
        private DeviceInformation _deviceInformation;

        /// <summary>
        /// Ablak azonosítója a log kimenetéhez.
        /// </summary>
        private const string WINDOW_NAME = "beállítások";

        /// <summary>
        /// Az eredeti paraméterek ablak létrehozáskor.
        /// </summary>
        public PatrolParameters OriginalParameters { get; private set; }

        /// <summary>
        /// A felhasználó által módosítható paraméterek ablak létrehozáskor.
        /// </summary>
        public PatrolParameters Parameters { get; private set; }

        /// <summary>
        /// Az eredeti PC-s paraméterek ablak létrehozáskor.
        /// </summary>
        public ParametersPC OriginalParametersPC { get; private set; }

        /// <summary>
        /// A módosítható PC-s paraméterek ablak létrehozáskor.
        /// </summary>
        public ParametersPC ParametersPC { get; private set; }

        /// <summary>
        /// Has the signature of _lekerdezes, so that method can be started with BeginInvoke and
        /// finished with EndInvoke on this delegate type.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();

        /// <summary>
        /// Az ablakot létrehozó szál SynchronizationContext-je, ezen keresztül érjük el a felhasználói felületet.
        /// </summary>
        protected System.Threading.SynchronizationContext _context;

        /// <summary>
        /// Lekérdezésre létrejövő eszközértesítések dictionary-je.
        /// </summary>
        private ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites;

        /// <summary>
        /// Mozgásjogcímek Dictionary-ye.
        /// </summary>
        private ObservableDictionary<short, DBMozgasJogcim> _odMozgasJogcim;

        /// <summary>
        /// Raised by OnPropertyChanged from the setters of IsTeruletFigyeles and
        /// IsWatchdogRiasztas.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when there is a subscriber, so setting a property with no
        /// listeners does nothing beyond storing the value.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Backing field holding the same AParameter object as the IS_TERULETFIGYELES entry of
        /// ParametersPC, not a copy of its value.
        /// </summary>
        private AParameter _isTeruletFigyeles;
        /// <summary>
        /// Only the Loaded handler sets this, after ParametersPC has been copied, so the exposed
        /// object belongs to the editable set rather than the original.
        /// </summary>
        public AParameter IsTeruletFigyeles
        {
            get
            {
                return _isTeruletFigyeles;
            }
            private set
            {
                _isTeruletFigyeles = value;
                OnPropertyChanged("IsTeruletFigyeles");
            }
        }

        /// <summary>
        /// Backing field holding the same AParameter object as the IS_WATCHDOG_RIASZTAS entry of
        /// ParametersPC.
        /// </summary>
        private AParameter _isWatchdogRiasztas;
        public AParameter IsWatchdogRiasztas
        {
            get
            {
                return _isWatchdogRiasztas;
            }
            private set
            {
                _isWatchdogRiasztas = value;
                OnPropertyChanged("IsWatchdogRiasztas");
            }
        }

        /// <summary>
        /// Queries and saves the device-side parameters; it is created in the private constructor
        /// with its own repository info.
        /// </summary>
        private BeallitasokRepository _repoBeallitasok;

        /// <summary>
        /// Queries and saves the PC-side parameters and the user's notification flags; it also
        /// supplies the query result stored in _odErtesites.
        /// </summary>
        private BeallitasokPCRepository _repoBeallitasokPC;

        /// <summary>
        /// Sets the desired size before InitSize so that call sees it. The tree item events are
        /// hooked only after InitializeComponent, because the named elements exist only after that
        /// call.
        /// </summary>
        private WindowPatrolBeallitas()
        {
            this.DesiredWidth = 760;
            this.DesiredHeight = 430;
            this.InitSize();
            this.InitializeComponent();
            this._odMozgasJogcim = new ObservableDictionary<short, DBMozgasJogcim>();
            // arra kell használni a SynchronizationContext-et hogy ha a formot nem a main threadben hoztuk létre akkor elérjük az UI-t.
            this._context = System.Threading.SynchronizationContext.Current;
            // Loaded and Closing each unhook themselves in their handlers, so each runs at most
            // once per window.
            this.Loaded += new RoutedEventHandler(WindowEszkozKimutatas_Loaded);
            this.Closing += new CancelEventHandler(WindowPatrolBeallitas_Closing);
            this.tviAltalanos.Selected += tviAltalanos_Selected;
            this.tviTeruletFigyeles.Selected += tviTeruletFigyeles_Selected;
            this.tviErtesitesek.Selected += tviErtesitesek_Selected;
            this._repoBeallitasok = new BeallitasokRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
            this._repoBeallitasokPC = new BeallitasokPCRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// The only public way to create the window. It chains to the private constructor and
        /// stores the device, whose DBDevice is used by every query and save.
        /// </summary>
        public WindowPatrolBeallitas(DeviceInformation di) : this()
        {
            this._deviceInformation = di;
            this.Title = "Eszköz beállítás";
        }

        /// <summary>
        /// Ablak betöltődésekor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowEszkozKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The query starts here. The lines after it read OriginalParametersPC and
                // _odErtesites, which only _lekerdezes assigns, so they rely on that assignment
                // being done by the time LekerdezesAsync returns.
                this.Loaded -= new RoutedEventHandler(WindowEszkozKimutatas_Loaded);
                this.LekerdezesAsync();
                // The copy of the no-reason entry goes in at index 0 so it comes first. The loop
                // then skips any id already present, so an entry with the same id from the
                // provider is not added twice.
                this._odMozgasJogcim.Insert(0, DBMozgasJogcim.NINCS_JOGCIM.Id, DBMozgasJogcim.NINCS_JOGCIM.Copy());
                foreach (DBMozgasJogcim dbMov in DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim().Values)
                {
                    if (!this._odMozgasJogcim.ContainsKey(dbMov.Id))
                        this._odMozgasJogcim.Add(dbMov.Id, dbMov);
                }
                // Goes through the notification parameters of group 2. Each user-device entry
                // whose notification type appears in the queried dictionary is refreshed from it,
                // and SMSChanged and EmailChanged are called. Entries with no match keep their
                // values.
                foreach (ParameterErtesites paramErtesites in this.OriginalParametersPC.GetParameterGroup(2).Values)
                {
                    foreach(DBEszkozFelhasznaloErtesites eszErtesites in paramErtesites.DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (this._odErtesites.ContainsKey(eszErtesites.ErtesitesTipus))
                        {
                            eszErtesites.Refresh(this._odErtesites[eszErtesites.ErtesitesTipus]);
                            paramErtesites.SMSChanged();
                            paramErtesites.EmailChanged();
                        }
                    }
                }

                // The copies are taken only after the refresh, so the editable sets start from the
                // same refreshed flags as the originals. The OK handler then sees only user edits
                // as differences.
                this.Parameters = this.OriginalParameters.Copy() as PatrolParameters;
                this.ParametersPC = this.OriginalParametersPC.Copy() as ParametersPC;

                // Értesítések: one row for each visible notification of group 2.
                MyErtesitesParameterRegistrationGrid.AddErtesitesGroup(this.gErtesites, this.ParametersPC);

                // Alapértelmezett beállítások
                cbOff.IsChecked = int.Parse(this.Parameters[PatrolParameterName.MNG_OFF_MODE.ToString()].Value) > 0 ? true : false;
                // int.Parse throws if a stored value is not numeric, and the as casts give null if
                // the entry is not a ParameterNumber. Either failure lands in the catch, which
                // closes the window. The device value read just above turns the checkbox on when
                // it is greater than zero, so "0" or a negative value leaves it off.
                this.nbHangjelzesIdeje.Value = int.Parse(this.Parameters[PatrolParameterName.ZUMMER_IDEJE_OK.ToString()].Value);
                this.nbHangjelzesIdeje.Min = (this.Parameters[PatrolParameterName.ZUMMER_IDEJE_OK.ToString()] as ParameterNumber).MinValue;
                this.nbHangjelzesIdeje.Max = (this.Parameters[PatrolParameterName.ZUMMER_IDEJE_OK.ToString()] as ParameterNumber).MaxValue;
                // Ébersédi beállítások
                cbEbersegBekapcsolasa.IsChecked = int.Parse(this.Parameters[PatrolParameterName.WATCHDOG_BEKAPCSOLASA.ToString()].Value) > 0 ? true : false;
                this.nbEbersegKezdo.Value = int.Parse(this.Parameters[PatrolParameterName.WATCHDOG_KEZDESI_ORA.ToString()].Value);
                this.nbEbersegKezdo.Min = (this.Parameters[PatrolParameterName.WATCHDOG_KEZDESI_ORA.ToString()] as ParameterNumber).MinValue;
                this.nbEbersegKezdo.Max = (this.Parameters[PatrolParameterName.WATCHDOG_KEZDESI_ORA.ToString()] as ParameterNumber).MaxValue;
                this.nbEbersegVeg.Value = int.Parse(this.Parameters[PatrolParameterName.WATCHDOG_VEG_ORA.ToString()].Value);
                this.nbEbersegVeg.Min = (this.Parameters[PatrolParameterName.WATCHDOG_VEG_ORA.ToString()] as ParameterNumber).MinValue;
                this.nbEbersegVeg.Max = (this.Parameters[PatrolParameterName.WATCHDOG_VEG_ORA.ToString()] as ParameterNumber).MaxValue;
                this.nbEbersegPeriodusIdo.Value = int.Parse(this.Parameters[PatrolParameterName.WATCHDOG_PERIOD_TIME.ToString()].Value);
                this.nbEbersegPeriodusIdo.Min = (this.Parameters[PatrolParameterName.WATCHDOG_PERIOD_TIME.ToString()] as ParameterNumber).MinValue;
                this.nbEbersegPeriodusIdo.Max = (this.Parameters[PatrolParameterName.WATCHDOG_PERIOD_TIME.ToString()] as ParameterNumber).MaxValue;
                this.nbEbersegJelzesiIdo.Value = int.Parse(this.Parameters[PatrolParameterName.WATCHDOG_ALERT_TIME.ToString()].Value);
                this.nbEbersegJelzesiIdo.Min = (this.Parameters[PatrolParameterName.WATCHDOG_ALERT_TIME.ToString()] as ParameterNumber).MinValue;
                this.nbEbersegJelzesiIdo.Max = (this.Parameters[PatrolParameterName.WATCHDOG_ALERT_TIME.ToString()] as ParameterNumber).MaxValue;

                // Területfigyelés beállítások
                this.ucTeruletfigyeles.Init(
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value,
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value,
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value,
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value
                    );
                // These get the very objects held in ParametersPC. The OK handler saves these two
                // entries without setting their values, so whatever state these objects hold at
                // that point is what gets written.
                this.IsTeruletFigyeles = this.ParametersPC[ParameterNamePC.IS_TERULETFIGYELES];
                this.IsWatchdogRiasztas = this.ParametersPC[ParameterNamePC.IS_WATCHDOG_RIASZTAS];
            }
            catch (Exception ex)
            {
                // Any failure while filling the window is logged, shown to the user, and the
                // window is closed.
                Program.LogExceptionAndMessageBox(ex, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!");
                this.Close();
            }
        }

        /// <summary>
        /// Ablak zárásának kezdetekor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowPatrolBeallitas_Closing(object sender, CancelEventArgs e)
        {
            // Moves focus back to the owner window, if there is one, when this window starts
            // closing.
            this.Closing -= new CancelEventHandler(WindowPatrolBeallitas_Closing);
            // Ha van "Owner", akkor arra tesszük a fókuszt.
            if (this.Owner != null)
                this.Owner.Focus();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A PC-s paraméterek közül amit a felhasználó módosított azt lementjük abba a táblába ahová szükséges...
                // __Értesítések__
                List<AParameter> paramsPCToUpdate = new List<AParameter>();
                // Only notification-group parameters whose IsSMS or IsEmail differs from the
                // original entry with the same DBName are collected. For example, if SMS was on
                // and email off, switching email on adds the entry. Switching it on and off again
                // leaves it equal to the original, so it is skipped.
                if (this.ParametersPC != null)
                {
                    foreach (AParameter par in this.ParametersPC.DictParameters.Values)
                    {
                        if (par.ParameterGroup == ParameterGroups.Ertesites)
                        {
                            if ( ((ParameterErtesites)par).IsSMS != ((ParameterErtesites)this.OriginalParametersPC[par.DBName]).IsSMS ||
                                ((ParameterErtesites)par).IsEmail != ((ParameterErtesites)this.OriginalParametersPC[par.DBName]).IsEmail)
                                paramsPCToUpdate.Add(par);
                        }
                    }
                }
                // Notification flags are saved for this device and the logged-in user. The call is
                // skipped when nothing changed.
                if (paramsPCToUpdate.Count > 0)
                {
                    this._repoBeallitasokPC.ErtesitesBeallitasokSet(
                        this._deviceInformation.DBDevice.Id,
                        DBFelhasznaloProvider.Instance.Felhasznalo.Id,
                        paramsPCToUpdate
                        );
                }

                List<AParameter> paramsToUpdate = new List<AParameter>();
                // An unchecked or indeterminate checkbox gives "0", because only IsChecked == true
                // counts as on. All seven device values are written and sent whether or not the
                // user changed them, so the count check below is always true.
                this.Parameters[PatrolParameterName.MNG_OFF_MODE].Value = this.cbOff.IsChecked == true ? "1" : "0";
                this.Parameters[PatrolParameterName.ZUMMER_IDEJE_OK].Value = this.nbHangjelzesIdeje.Value.ToString();
                this.Parameters[PatrolParameterName.WATCHDOG_BEKAPCSOLASA].Value = this.cbEbersegBekapcsolasa.IsChecked == true ? "1" : "0";
                this.Parameters[PatrolParameterName.WATCHDOG_KEZDESI_ORA].Value = this.nbEbersegKezdo.Value.ToString();
                this.Parameters[PatrolParameterName.WATCHDOG_VEG_ORA].Value = this.nbEbersegVeg.Value.ToString();
                this.Parameters[PatrolParameterName.WATCHDOG_PERIOD_TIME].Value = this.nbEbersegPeriodusIdo.Value.ToString();
                this.Parameters[PatrolParameterName.WATCHDOG_ALERT_TIME].Value = this.nbEbersegJelzesiIdo.Value.ToString();
                paramsToUpdate.Add(this.Parameters[PatrolParameterName.MNG_OFF_MODE]);
                paramsToUpdate.Add(this.Parameters[PatrolParameterName.ZUMMER_IDEJE_OK]);
                paramsToUpdate.Add(this.Parameters[PatrolParameterName.WATCHDOG_BEKAPCSOLASA]);
                paramsToUpdate.Add(this.Parameters[PatrolParameterName.WATCHDOG_KEZDESI_ORA]);
                paramsToUpdate.Add(this.Parameters[PatrolParameterName.WATCHDOG_VEG_ORA]);
                paramsToUpdate.Add(this.Parameters[PatrolParameterName.WATCHDOG_PERIOD_TIME]);
                paramsToUpdate.Add(this.Parameters[PatrolParameterName.WATCHDOG_ALERT_TIME]);
                if (paramsToUpdate.Count > 0)
                {
                    this._repoBeallitasok.BeallitasokSet(this._deviceInformation.DBDevice.Id, paramsToUpdate);
                }

                // __Területfigyelés beállítások. (Csak 1 szelvény van) __ //
                List<AParameter> paramsPCToUpdate2 = new List<AParameter>();
                {
                    // Copies the four coordinates from the area-watch control and adds the two
                    // flag entries unchanged. All six are saved in one call, after the device
                    // parameters.
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = this.ucTeruletfigyeles.GPSSz1;
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = this.ucTeruletfigyeles.GPSH1;
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = this.ucTeruletfigyeles.GPSSz2;
                    this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = this.ucTeruletfigyeles.GPSH2;
                    paramsPCToUpdate2.Add(this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG]);
                    paramsPCToUpdate2.Add(this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG]);
                    paramsPCToUpdate2.Add(this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG]);
                    paramsPCToUpdate2.Add(this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG]);
                    paramsPCToUpdate2.Add(this.ParametersPC[ParameterNamePC.IS_TERULETFIGYELES]);
                    paramsPCToUpdate2.Add(this.ParametersPC[ParameterNamePC.IS_WATCHDOG_RIASZTAS]);
                }
                if (paramsPCToUpdate2.Count > 0)
                {
                    this._repoBeallitasokPC.BeallitasokPCSet(this._deviceInformation.DBDevice.Id, paramsPCToUpdate2);
                }
            }
            catch (Exception exc)
            {
                // The three saves are separate calls, so a failure here can come after earlier
                // saves have already been written. The error is logged and shown to the user.
                Program.LogExceptionAndMessageBox(exc, "bOK_Click", "Hiba az eszköz beállítások mentésekor!");
            }
            finally
            {
                // The window closes whether saving succeeded or failed.
                this.Close();
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving. The editable copies are discarded with the window.
            this.Close();
        }

        /// <summary>
        /// Each tree item selects its matching tab, so the tree works as the navigation for the tab
        /// control.
        /// </summary>
        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            this.tiDefault.IsSelected = true;
        }

        private void tviTeruletFigyeles_Selected(object sender, RoutedEventArgs e)
        {
            this.tiTeruletfigyeles.IsSelected = true;
        }

        private void tviErtesitesek_Selected(object sender, RoutedEventArgs e)
        {
            this.tiErtesites.IsSelected = true;
        }

        /// <summary>
        /// Lekérdezés indítása háttérszálon.
        /// </summary>
        private void LekerdezesAsync()
        {
            // BeginInvoke runs _lekerdezes on a thread-pool thread. The delegate itself is passed
            // as the state, so the callback can call EndInvoke on it.
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(this._lekerdezes);
            del.BeginInvoke(LekerdezesCallbackMethod, del);
            // The progress bar is shown after the query has been started. The completion callback
            // closes it.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WindowPatrolBeallitas.WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Lekérdezés után meghívódó metódus.
        /// </summary>
        /// <param name="ar"></param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on the UI thread through _context. EndInvoke rethrows any exception thrown by
            // _lekerdezes, which is only logged here, with no message box.
            SendOrPostCallback d = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    del.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WindowPatrolBeallitas.WINDOW_NAME));
                }
                finally
                {
                    // Closes the progress bar whether the query failed or not.
                    Program.CloseProgressBar();
                }
            };
            // The callback itself runs on the worker thread. Send marshals the work to the UI
            // thread and waits for it to finish.
            this._context.Send(d, ar);
        }

        /// <summary>
        /// Az eszköz beállításainak és értesítéseinek lekérdezése.
        /// </summary>
        private void _lekerdezes()
        {
            // All three queries run on the background thread and use the same device. The
            // notifications are filtered by the logged-in user.
            AParameters parameters = this._repoBeallitasok.BeallitasokLekerdezes(this._deviceInformation.DBDevice);
            ParametersPC parametersPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this._deviceInformation.DBDevice);
            ObservableDictionary<int, DBEszkozFelhasznaloErtesites> odErtesites = this._repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(
                this._deviceInformation.DBDevice,
                DBFelhasznaloProvider.Instance.Felhasznalo);

            // The results are stored through the UI thread's context, so the fields and properties
            // are only written on that thread. If the device query result is not a
            // PatrolParameters, the as cast leaves OriginalParameters null.
            SendOrPostCallback d = o =>
            {
                try
                {
                    this.OriginalParameters = parameters as PatrolParameters;
                    this.OriginalParametersPC = parametersPC;
                    this._odErtesites = odErtesites;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WindowPatrolBeallitas.WINDOW_NAME));
                }
            };
            // Send blocks the worker thread until the fields are stored, so they are set before
            // the completion callback runs.
            this._context.Send(d, null);
        }
    }
}
