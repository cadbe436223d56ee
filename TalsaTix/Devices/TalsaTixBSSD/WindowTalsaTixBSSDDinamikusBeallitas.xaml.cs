/*
 * Edits a device's dynamic alert configuration. That configuration is one TEE_Data_CS150_Visual
 * object, loaded from the repository row named "DATA" for the device, shown through grids built in
 * code, and saved back as JSON. On Loaded the window starts the load on a thread-pool delegate,
 * which assigns TEE_Data_CS150_Visual on the UI thread through the captured
 * SynchronizationContext, and then builds every page from that object. Text and number boxes edit
 * the alert objects through two-way bindings, while checkbox grids set and clear bits of each
 * alert's User and OutOn byte masks in event handlers. Primary and secondary variants of the
 * input, DS and humidity/temperature pages are built once and swapped by radio buttons. OK
 * range-checks some fields, serializes the whole object and closes; Cancel closes without saving.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Newtonsoft.Json;
using System.Threading;
using TalsaTix.DatabaseManager;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Babilon.Display;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public partial class WindowTalsaTixBSSDDinamikusBeallitas : MyScaleWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Inserted into the progress-bar caption and the load error messages as the subject being
        /// queried.
        /// </summary>
        private const string WINDOW_NAME = "dinamikus beállítások";

        /// <summary>
        /// Parameterless signature for _lekerdezes, so it can be started with BeginInvoke and
        /// finished with EndInvoke in LekerdezesCallbackMethod.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();

        /// <summary>
        /// UI-thread context captured in the constructor. Background work uses its Send to run the
        /// object assignment and the EndInvoke handling on the UI thread, where the bound controls
        /// and the progress bar live.
        /// </summary>
        protected SynchronizationContext _context;

        #region Props
        /// <summary>
        /// Identifies the device; its DBDevice.Id is the key for both the load in _lekerdezes and
        /// the save in bOK_Click.
        /// </summary>
        private DeviceInformation _deviceInformation;

        /// <summary>
        /// Whole settings tree being edited. Every builder method binds into or reads from this
        /// instance, so it must be assigned before the grids are created; it is also the object
        /// that bOK_Click serializes.
        /// </summary>
        private TEE_Data_CS150_Visual _TEE_Data_CS150_Visual;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged so bindings that use this window as DataContext pick up a
        /// replaced TEE_Data_CS150_Visual.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The setter notifies with the property name, which matters because _lekerdezes replaces
        /// the whole object rather than changing its members.
        /// </summary>
        public TEE_Data_CS150_Visual TEE_Data_CS150_Visual
        {
            get { return _TEE_Data_CS150_Visual; }
            set { _TEE_Data_CS150_Visual = value; OnPropertyChanged("TEE_Data_CS150_Visual"); }
        }
        #endregion Props

        /// <summary>
        /// Repository for the per-device name/value settings rows; the same instance serves the
        /// background read and the save on OK.
        /// </summary>
        private TalsaTix.DatabaseManager.BeallitasokDinamikusRepository _repoBeallitasokDinamikus;

        /// <summary>
        /// Cached page contents. Each primary/secondary pair is built once in Window_Loaded, and
        /// rb_Checked only swaps which one a ScrollViewer shows, so edits made on the hidden
        /// variant stay in place and no bindings are rebuilt.
        /// </summary>
        private Grid _elsodlegesInputRiasztasGrid;
        private Grid _masodlagosInputRiasztasGrid;
        private Grid _elsodlegesDSRiasztasGrid;
        private Grid _masodlagosDSRiasztasGrid;
        private Grid _elsodlegesHumTempRiasztasGrid;
        private Grid _masodlagosHumTempRiasztasGrid;

        #region Ctors
        /// <summary>
        /// Private, so the window can only be created through the DeviceInformation overload. The
        /// desired size fields are set and InitSize is called before InitializeComponent runs.
        /// </summary>
        private WindowTalsaTixBSSDDinamikusBeallitas()
        {
            DesiredWidth = 760;
            DesiredHeight = 430;
            InitSize();
            InitializeComponent();

            // The window is its own DataContext, so markup bindings can reach
            // TEE_Data_CS150_Visual.
            DataContext = this;
            // Read here because the constructor runs on the UI thread; later code on thread-pool
            // threads needs this context to get back to it.
            this._context = SynchronizationContext.Current;
            Loaded += Window_Loaded;
            Closing += Window_Closing;

            // Selecting an item in the navigation tree selects the matching tab, so the tree
            // drives the tab control.
            tviKimenetek.Selected += tviKimenetek_Selected;
            tviFelhasznalok.Selected += tviFelhasznalok_Selected;
            tviRiasztasok.Selected += tviRiasztasok_Selected;

            // Created with repository info from DataSources.Instance, so LekerdezesAsync can use
            // it as soon as the window loads.
            _repoBeallitasokDinamikus = new TalsaTix.DatabaseManager.BeallitasokDinamikusRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Stores the device before Loaded fires; Window_Loaded depends on it through the load.
        /// </summary>
        public WindowTalsaTixBSSDDinamikusBeallitas(DeviceInformation di)
            : this()
        {
            this._deviceInformation = di;
            this.Title = "Eszköz dinamikus beállítás";
        }
        #endregion Ctors

        #region Window_Events
        /// <summary>
        /// Starts the load, then builds all six alert pages, the device page and the ping row from
        /// TEE_Data_CS150_Visual, and places the primary variants in their ScrollViewers. Any
        /// exception is logged with a message box and the window closes, so a half-built window is
        /// not left open.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribed first so the setup runs at most once, even if Loaded is raised
                // again.
                Loaded -= Window_Loaded;
                // The read runs on a thread-pool thread; _lekerdezes assigns the settings object
                // through a blocking Send to this UI thread.
                LekerdezesAsync();

                // Content generálása
                _elsodlegesInputRiasztasGrid = _createInputRiasztasBeallitasGrid(false);
                // false builds the primary page and true the secondary one; the list offset is 8
                // for inputs and DS sensors and 1 for humidity/temperature.
                _masodlagosInputRiasztasGrid = _createInputRiasztasBeallitasGrid(true);
                _elsodlegesDSRiasztasGrid = _createDSRiasztasBeallitasGrid(false);
                _masodlagosDSRiasztasGrid = _createDSRiasztasBeallitasGrid(true);
                _elsodlegesHumTempRiasztasGrid = _createHumTempRiasztasBeallitasGrid(false);
                _masodlagosHumTempRiasztasGrid = _createHumTempRiasztasBeallitasGrid(true);
                // Primary variants are shown first; rb_Checked swaps in the secondary ones.
                svInput.Content = _elsodlegesInputRiasztasGrid;
                svDS.Content = _elsodlegesDSRiasztasGrid;
                svHumTemp.Content = _elsodlegesHumTempRiasztasGrid;
                svEszkoz.Content = _createEszkozBeallitasGrid();
                // Ping is a single object, so it is wrapped in a one-item list and addressed at
                // index 0 by the one-row grid builder.
                Grid g = _createRiasztasKimenetGrid1Sor(new List<TEE_Data_AlertPing_CS150_Visual> { TEE_Data_CS150_Visual.Alert.Ping }, 0);
                gPing.Children.Add(g);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!");
                Close();
            }
        }

        /// <summary>
        /// Unsubscribes itself and hands focus back to the owner window, if one was set, so the
        /// caller regains input after this dialog closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Closing -= Window_Closing;

            if (Owner != null)
                Owner.Focus();
        }
        #endregion Window_Events

        #region Gui_Events
        /// <summary>
        /// Validates first and returns on the first bad value, leaving the window open with a
        /// message. Only when every check passes is the whole settings object saved and the window
        /// closed. A save exception is logged and the window stays open, so the user can retry or
        /// cancel.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each ping IP is parsed only to prove it is well formed; the returned number is
                // discarded. A null or empty address is skipped and therefore accepted.
                foreach (var item in TEE_Data_CS150_Visual.Alert.Ping.Ip)
                {
                    try
                    {
                        if (!String.IsNullOrEmpty(item.Ip))
                            item.Ip.IPAddressStringToUInt32();
                    }
                    catch (Exception ex)
                    {
                        Program.ShowErrorMessageBox(String.Format("A '{0}' nem érvényes IP cím formátum!", item.Ip), this);
                        return;
                    }
                }

                // Only the ShtTemp and DsTemp lists are range-checked here. Other values rely on
                // the Min/Max set on their input controls, where any is set.
                foreach (var item in TEE_Data_CS150_Visual.Alert.ShtTemp)
                {
                    // The threshold must fit a signed 16-bit value, -32768 to 32767; for example
                    // 40000 is rejected and the save stops.
                    if (item.Threshold_DeltaT < Int16.MinValue || item.Threshold_DeltaT > Int16.MaxValue)
                    {
                        Program.ShowErrorMessageBox(String.Format("Az hőmérséklet '{0}' Küszöbszint értéke kívül esik az engedélyezett tartományon! ({1}-{2})", item.Threshold_DeltaT, Int16.MinValue, Int16.MaxValue), this);
                        return;
                    }
                    // Hysteresis must fit an unsigned 16-bit value, 0 to 65535; for example -1 or
                    // 70000 is rejected.
                    if (item.Hysteresis_DeltaT < 0 || item.Hysteresis_DeltaT > UInt16.MaxValue)
                    {
                        Program.ShowErrorMessageBox(String.Format("Az hőmérséklet '{0}' Hiszterézis értéke kívül esik az engedélyezett tartományon! ({1}-{2})", item.Hysteresis_DeltaT, UInt16.MinValue, UInt16.MaxValue), this);
                        return;
                    }
                }

                foreach (var item in TEE_Data_CS150_Visual.Alert.DsTemp)
                {
                    if (item.Threshold_DeltaT < Int16.MinValue || item.Threshold_DeltaT > Int16.MaxValue)
                    {
                        Program.ShowErrorMessageBox(String.Format("A hőmérséklet '{0}' Küszöbszint értéke kívül esik az engedélyezett tartományon! ({1}-{2})", item.Threshold_DeltaT, Int16.MinValue, Int16.MaxValue), this);
                        return;
                    }
                    if (item.Hysteresis_DeltaT < 0 || item.Hysteresis_DeltaT > UInt16.MaxValue)
                    {
                        Program.ShowErrorMessageBox(String.Format("A hőmérséklet '{0}' Hiszterézis értéke kívül esik az engedélyezett tartományon! ({1}-{2})", item.Hysteresis_DeltaT, UInt16.MinValue, UInt16.MaxValue), this);
                        return;
                    }
                }

                // One row per device. It holds the device id, the fixed name "DATA" (the same key
                // _lekerdezes reads with) and, as its value, the whole object serialized to JSON.
                DBBeallitasDinamikus dbBeallitas = new DBBeallitasDinamikus();
                // The device id is cast to int for the entity's EszkozId.
                dbBeallitas.EszkozId = (int)_deviceInformation.DBDevice.Id;
                dbBeallitas.Nev = "DATA";
                dbBeallitas.Ertek = JsonConvert.SerializeObject(TEE_Data_CS150_Visual);
                // AddOrUpdate is called with the same device id and name on every save.
                _repoBeallitasokDinamikus.AddOrUpdate(dbBeallitas);

                Close();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!");
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Maps the tree item to its tab by setting IsSelected on the TabItem.
        /// </summary>
        private void tviKimenetek_Selected(object sender, RoutedEventArgs e)
        {
            tiDefault.IsSelected = true;
        }

        private void tviFelhasznalok_Selected(object sender, RoutedEventArgs e)
        {
            tiFelhasznalok.IsSelected = true;
        }

        private void tviRiasztasok_Selected(object sender, RoutedEventArgs e)
        {
            tiRiasztasok.IsSelected = true;
        }
        #endregion Gui_Events



        #region Kommunikáció
        #region LekerdezesAsync

        /// <summary>
        /// Starts _lekerdezes through BeginInvoke with the delegate itself as the async state, so
        /// the callback can call EndInvoke on the same delegate. Then it opens the progress bar
        /// that LekerdezesCallbackMethod closes.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate caller = new AsyncLekerdezesDelegate(_lekerdezes);
            caller.BeginInvoke(LekerdezesCallbackMethod, caller);
            // Shown after BeginInvoke returns, while the work may already be running. The
            // callback's finally block closes the bar whether the load succeeded or not.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the thread-pool thread after _lekerdezes returns. It moves EndInvoke, logging
        /// and closing the progress bar onto the UI thread via Send and waits for that to finish.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback posResult = delegate(object state)
            {
                IAsyncResult result = (IAsyncResult)state;
                try
                {
                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)result.AsyncState;
                    // EndInvoke completes the asynchronous call and rethrows any exception raised
                    // inside _lekerdezes, such as a failed database query.
                    caller.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                    // The rethrow travels back through Send to this callback's thread, where the
                    // outer catch ends it.
                    throw ex;
                }
                finally
                {
                    // Closes the bar on every path, so a failed load does not leave the wait
                    // indicator open.
                    Program.CloseProgressBar();
                }
            };
            try
            {
                _context.Send(posResult, ar);
            }
            catch (Exception)
            {
                // The exception has already been logged on the UI thread; it must not leave this
                // thread-pool callback.
            }
        }

        /// <summary>
        /// Queries the device's "DATA" row on the background thread, then sets
        /// TEE_Data_CS150_Visual on the UI thread.
        /// </summary>
        private void _lekerdezes()
        {
            DBBeallitasDinamikus parameters = _repoBeallitasokDinamikus.Lekerdezes(_deviceInformation.DBDevice.Id, "DATA");

            SendOrPostCallback posResult = delegate(object state)
            {
                try
                {
                    // A default object is assigned first, so when no row exists or the stored JSON
                    // fails to deserialize, the window still has an object to bind to.
                    // Deserializing replaces it when a row is found.
                    TEE_Data_CS150_Visual = new TEE_Data_CS150_Visual();
                    if (parameters != null)
                    {
                        TEE_Data_CS150_Visual = JsonConvert.DeserializeObject<TEE_Data_CS150_Visual>(parameters.Ertek);
                    }
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };
            // Send, not Post: this background call does not return until the UI thread has set the
            // property, so the assignment is done before EndInvoke runs in the callback.
            _context.Send(posResult, null);
        }
        #endregion LekerdezesAsync
        #endregion Kommunikáció

        #region Delegates
        /// <summary>
        /// Stores the combo box's selected position as the user's Rights byte. The user object
        /// travels in Tag, and a box without a Tag is ignored. For example, selecting the third
        /// item sets Rights to 2.
        /// </summary>
        private void cbJogSelectedEvent(object sender, SelectionChangedEventArgs e)
        {
            MyComboBox cb = sender as MyComboBox;
            if (cb.Tag == null)
                return;

            TEE_Data_User_CS150_Visual user = cb.Tag as TEE_Data_User_CS150_Visual;
            user.Rights = (byte)cb.SelectedIndex;
        }

        /// <summary>
        /// Reverse of cbJogSelectedEvent: shows the stored Rights value as the selected index when
        /// the box loads.
        /// </summary>
        private void cbJogLoadedEvent(object sender, RoutedEventArgs e)
        {
            MyComboBox cb = sender as MyComboBox;
            if (cb.Tag == null)
                return;

            TEE_Data_User_CS150_Visual user = cb.Tag as TEE_Data_User_CS150_Visual;
            cb.SelectedIndex = user.Rights;
        }

        /// <summary>
        /// Same pattern for a temperature/humidity alert: the selected index becomes the Type byte,
        /// 0 for the first item and 1 for the second.
        /// </summary>
        private void cbTipusSelectedEvent(object sender, SelectionChangedEventArgs e)
        {
            MyComboBox cb = sender as MyComboBox;
            if (cb.Tag == null)
                return;

            ITEE_Data_Alerts_Temp_Hum alert = cb.Tag as ITEE_Data_Alerts_Temp_Hum;
            alert.Type = (byte)cb.SelectedIndex;
        }

        /// <summary>
        /// Restores the selected index from the alert's Type when the box loads.
        /// </summary>
        private void cbTipusLoadedEvent(object sender, RoutedEventArgs e)
        {
            MyComboBox cb = sender as MyComboBox;
            if (cb.Tag == null)
                return;

            ITEE_Data_Alerts_Temp_Hum alert = cb.Tag as ITEE_Data_Alerts_Temp_Hum;
            cb.SelectedIndex = alert.Type;
        }

        /// <summary>
        /// Tag carries the alert and Tag2 a number from 1 to 16. Numbers 1 to 8 test bits 0 to 7 of
        /// User, and 9 to 16 test bits 0 to 7 of OutOn; for example, Tag2 = 11 checks OutOn &amp;
        /// 4. Any other number leaves the box as it is.
        /// </summary>
        private void cbFelhasznaloLoadedEvent(object sender, RoutedEventArgs e)
        {
            MyCheckBox2 cb = sender as MyCheckBox2;
            if (cb.Tag == null)
                return;

            ITEE_Data_Alerts alertData = cb.Tag as ITEE_Data_Alerts;
            // Convert.ToInt32 turns a null Tag2 into 0, which matches no case, and throws on a
            // non-numeric string.
            int userNumber = Convert.ToInt32(cb.Tag2);

            switch (userNumber)
            {
                case 1:
                    cb.IsChecked = (alertData.User & 1) > 0;
                    break;

                case 2:
                    cb.IsChecked = (alertData.User & 2) > 0;
                    break;

                case 3:
                    cb.IsChecked = (alertData.User & 4) > 0;
                    break;

                case 4:
                    cb.IsChecked = (alertData.User & 8) > 0;
                    break;

                case 5:
                    cb.IsChecked = (alertData.User & 16) > 0;
                    break;

                case 6:
                    cb.IsChecked = (alertData.User & 32) > 0;
                    break;

                case 7:
                    cb.IsChecked = (alertData.User & 64) > 0;
                    break;

                case 8:
                    cb.IsChecked = (alertData.User & 128) > 0;
                    break;

                case 9:
                    cb.IsChecked = (alertData.OutOn & 1) > 0;
                    break;

                case 10:
                    cb.IsChecked = (alertData.OutOn & 2) > 0;
                    break;

                case 11:
                    cb.IsChecked = (alertData.OutOn & 4) > 0;
                    break;

                case 12:
                    cb.IsChecked = (alertData.OutOn & 8) > 0;
                    break;

                case 13:
                    cb.IsChecked = (alertData.OutOn & 16) > 0;
                    break;

                case 14:
                    cb.IsChecked = (alertData.OutOn & 32) > 0;
                    break;

                case 15:
                    cb.IsChecked = (alertData.OutOn & 64) > 0;
                    break;

                case 16:
                    cb.IsChecked = (alertData.OutOn & 128) > 0;
                    break;
            }
        }

        /// <summary>
        /// Checking sets the bit chosen by Tag2 with OR, using the same numbering as
        /// cbFelhasznaloLoadedEvent: Tag2 = 3 sets User bit value 4, and Tag2 = 12 sets OutOn bit
        /// value 8. Setting a bit that is already set changes nothing.
        /// </summary>
        private void cbFelhasznaloCheckedEvent(object sender, RoutedEventArgs e)
        {
            MyCheckBox2 cb = sender as MyCheckBox2;
            if (cb.Tag == null)
                return;

            ITEE_Data_Alerts alertData = cb.Tag as ITEE_Data_Alerts;
            int userNumber = Convert.ToInt32(cb.Tag2);

            switch (userNumber)
            {
                case 1:
                    alertData.User |= 1;
                    break;

                case 2:
                    alertData.User |= 2;
                    break;

                case 3:
                    alertData.User |= 4;
                    break;

                case 4:
                    alertData.User |= 8;
                    break;

                case 5:
                    alertData.User |= 16;
                    break;

                case 6:
                    alertData.User |= 32;
                    break;

                case 7:
                    alertData.User |= 64;
                    break;

                case 8:
                    alertData.User |= 128;
                    break;

                // From 9 on, the same masks address OutOn instead of User: 9 is bit value 1 and 16
                // is 128.
                case 9:
                    alertData.OutOn |= 1;
                    break;

                case 10:
                    alertData.OutOn |= 2;
                    break;

                case 11:
                    alertData.OutOn |= 4;
                    break;

                case 12:
                    alertData.OutOn |= 8;
                    break;

                case 13:
                    alertData.OutOn |= 16;
                    break;

                case 14:
                    alertData.OutOn |= 32;
                    break;

                case 15:
                    alertData.OutOn |= 64;
                    break;

                case 16:
                    alertData.OutOn |= 128;
                    break;
            }
        }

        /// <summary>
        /// Unchecking applies XOR with the same masks. XOR flips the bit, so it clears it only when
        /// it is set; for example, User 5 with Tag2 = 3 becomes 1, the expected result after the
        /// box had been checked.
        /// </summary>
        private void cbFelhasznaloUnCheckedEvent(object sender, RoutedEventArgs e)
        {
            MyCheckBox2 cb = sender as MyCheckBox2;
            if (cb.Tag == null)
                return;

            ITEE_Data_Alerts alertData = cb.Tag as ITEE_Data_Alerts;
            int userNumber = Convert.ToInt32(cb.Tag2);

            switch (userNumber)
            {
                case 1:
                    alertData.User ^= 1;
                    break;

                case 2:
                    alertData.User ^= 2;
                    break;

                case 3:
                    alertData.User ^= 4;
                    break;

                case 4:
                    alertData.User ^= 8;
                    break;

                case 5:
                    alertData.User ^= 16;
                    break;

                case 6:
                    alertData.User ^= 32;
                    break;

                case 7:
                    alertData.User ^= 64;
                    break;

                case 8:
                    alertData.User ^= 128;
                    break;

                case 9:
                    alertData.OutOn ^= 1;
                    break;

                case 10:
                    alertData.OutOn ^= 2;
                    break;

                case 11:
                    alertData.OutOn ^= 4;
                    break;

                case 12:
                    alertData.OutOn ^= 8;
                    break;

                case 13:
                    alertData.OutOn ^= 16;
                    break;

                case 14:
                    alertData.OutOn ^= 32;
                    break;

                case 15:
                    alertData.OutOn ^= 64;
                    break;

                case 16:
                    alertData.OutOn ^= 128;
                    break;
            }
        }
        #endregion Delegates

        #region Create
        /// <summary>
        /// Builds one input alert page. It has a group box with a name box and a sense-time box per
        /// input, followed by the user-notification and output-control matrices for the same eight
        /// inputs.
        /// </summary>
        private Grid _createInputRiasztasBeallitasGrid(bool isMasodlagos)
        {
            // Primary uses Alert.Input entries 0–7, secondary 8–15, so the list needs at least 16
            // entries for the secondary page.
            int offset = isMasodlagos ? 8 : 0;

            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            GroupBox beallitasokGB = new GroupBox { Header = String.Format("{0} Riasztási beállítások", (isMasodlagos ? "Másodlagos" : "Elsődleges")), Foreground = new SolidColorBrush(Colors.White) };
            Grid beallitasokGrid = new Grid();
            beallitasokGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            beallitasokGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            beallitasokGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            beallitasokGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MyLabel l1 = new MyLabel { Content = "Név", ToolTip = "Riasztás neve (0-12 karakter)", HorizontalAlignment = HorizontalAlignment.Center };
            l1.SetValue(Grid.RowProperty, 0);
            l1.SetValue(Grid.ColumnProperty, 1);
            MyLabel l2 = new MyLabel { Content = "Idő [s]", ToolTip = "Érzékelési idő (az adott állapot ennyi ideig kell fennálljon a riasztás küldéshez) [s]", HorizontalAlignment = HorizontalAlignment.Center };
            l2.SetValue(Grid.RowProperty, 0);
            l2.SetValue(Grid.ColumnProperty, 2);
            beallitasokGrid.Children.Add(l1);
            beallitasokGrid.Children.Add(l2);
            // Row 0 holds the headers, so inputs use rows 1 to 8 and index i + offset - 1. On the
            // secondary page, row 3 is labelled INPUT 3B and binds Input[10].
            for (int i = 1; i < 9; i++)
            {
                beallitasokGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                MyLabel l = new MyLabel { Content = String.Format("INPUT {0}{1}:", i, (offset > 0 ? "B" : "A")) };
                l.SetValue(Grid.RowProperty, i);
                l.SetValue(Grid.ColumnProperty, 0);
                beallitasokGrid.Children.Add(l);

                MyTextBox tb = new MyTextBox();
                tb.SetValue(Grid.RowProperty, i);
                tb.SetValue(Grid.ColumnProperty, 1);
                // Names are capped at 12 characters by the text box itself.
                tb.MaxLength = 12;
                tb.MinWidth = 150;
                tb.Margin = new Thickness(5, 0, 5, 0);
                tb.ToolTip = "Riasztás neve (0-12 karakter)";
                Binding b = new Binding("AlertName");
                b.Source = TEE_Data_CS150_Visual.Alert.Input[i + offset - 1];
                b.Mode = BindingMode.TwoWay;
                tb.SetBinding(TextBox.TextProperty, b);
                beallitasokGrid.Children.Add(tb);

                MyNumBox numBox = new MyNumBox();
                numBox.SetValue(Grid.RowProperty, i);
                numBox.SetValue(Grid.ColumnProperty, 2);
                numBox.Min = 0;
                // Limits the sense time to the unsigned 16-bit range, 0 to 65535 seconds.
                numBox.Max = UInt16.MaxValue;
                numBox.MinWidth = 150;
                numBox.Margin = new Thickness(5, 0, 5, 0);
                numBox.ToolTip = "Érzékelési idő (az adott állapot ennyi ideig kell fennálljon a riasztás küldéshez) [s]";
                Binding b2 = new Binding("SenseTime");
                b2.Source = TEE_Data_CS150_Visual.Alert.Input[i + offset - 1];
                b2.Mode = BindingMode.TwoWay;
                numBox.SetBinding(NumBox.ValueProperty, b2);
                beallitasokGrid.Children.Add(numBox);
            }
            beallitasokGB.Content = beallitasokGrid;
            beallitasokGB.SetValue(Grid.RowProperty, 0);
            grid.Children.Add(beallitasokGB);

            // Same list and offset as the name rows, so the matrix columns line up with the inputs
            // above.
            Grid kimenetekGrid = _createRiasztasKiemenetGrid(TEE_Data_CS150_Visual.Alert.Input, offset, 8, "IN");
            kimenetekGrid.SetValue(Grid.RowProperty, 1);
            grid.Children.Add(kimenetekGrid);

            return grid;
        }

        /// <summary>
        /// Builds a DS sensor page with eight rows of name, detection type, threshold and
        /// hysteresis from Alert.DsTemp, followed by the notification and output matrices. The
        /// secondary page again starts at index 8.
        /// </summary>
        private Grid _createDSRiasztasBeallitasGrid(bool isMasodlagos)
        {
            int offset = isMasodlagos ? 8 : 0;

            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The "hőmérséklet" text only fills tooltips; the rows bind to DsTemp.
            GroupBox deltaErtesitesGB = _createDeltaErtesitesGB(offset, 8, "hőmérséklet");
            deltaErtesitesGB.SetValue(Grid.RowProperty, 0);
            grid.Children.Add(deltaErtesitesGB);

            Grid riasztasKimenetGrid = _createRiasztasKiemenetGrid(TEE_Data_CS150_Visual.Alert.DsTemp, offset, 8, "TEMP");
            riasztasKimenetGrid.SetValue(Grid.RowProperty, 1);
            grid.Children.Add(riasztasKimenetGrid);

            return grid;
        }

        /// <summary>
        /// Builds the humidity and temperature page from one entry of ShtHumidity and one of
        /// ShtTemp. Here the offset is used directly as an index: 0 for primary, 1 for secondary.
        /// </summary>
        private Grid _createHumTempRiasztasBeallitasGrid(bool isMasodlagos)
        {
            int offset = isMasodlagos ? 1 : 0;

            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The header is set here because _createHumTempGB returns its group box without one.
            GroupBox humGB = _createHumTempGB(offset, false);
            humGB.Header = String.Format("{0} Páratartalom riasztás", (isMasodlagos ? "Másodlagos" : "Elsődleges"));
            humGB.SetValue(Grid.RowProperty, 0);
            grid.Children.Add(humGB);

            GroupBox tempGB = _createHumTempGB(offset, true);
            tempGB.Header = String.Format("{0} Hőmérséklet riasztás", (isMasodlagos ? "Másodlagos" : "Elsődleges"));
            tempGB.SetValue(Grid.RowProperty, 1);
            grid.Children.Add(tempGB);

            return grid;
        }

        /// <summary>
        /// Builds the device page with door, charge and power groups stacked in rows 0 to 2; the
        /// type argument alone picks which alert object each group edits.
        /// </summary>
        private Grid _createEszkozBeallitasGrid()
        {
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            GroupBox doorGB = _createEszkozBeallitasGB<TEE_Data_AlertDoor_CS150_Visual>();
            GroupBox chargeGB = _createEszkozBeallitasGB<TEE_Data_AlertCharge_CS150_Visual>();
            GroupBox powerGB = _createEszkozBeallitasGB<TEE_Data_AlertPower_CS150_Visual>();

            doorGB.SetValue(Grid.RowProperty, 0);
            chargeGB.SetValue(Grid.RowProperty, 1);
            powerGB.SetValue(Grid.RowProperty, 2);

            grid.Children.Add(doorGB);
            grid.Children.Add(chargeGB);
            grid.Children.Add(powerGB);

            return grid;
        }

        // isRiasztasi -> 'false' esetén Riasztási Kimenet Vezérlés beállítások
        private GroupBox _createRiasztasiErtesitesGB(IList list, bool isRiasztasi, int masodlagos, int darab, string header)
        {
            // Builds a darab × darab checkbox matrix. Column i is the alert list[i + masodlagos -
            // 1], and row j is user j (User mask) or output j (OutOn mask); each box controls bit
            // j - 1. isRiasztasi also picks the row labels.
            GroupBox riasztasiErtesitesGB = new GroupBox { Foreground = new SolidColorBrush(Colors.White) };
            if (isRiasztasi)
                riasztasiErtesitesGB.Header = String.Format("{0} Riasztási értesítés beállítások", (masodlagos > 0 ? "Másodlagos" : "Elsődleges"));
            else
                riasztasiErtesitesGB.Header = String.Format("{0} Riasztási kimenet vezérlés beállítások", (masodlagos > 0 ? "Másodlagos" : "Elsődleges"));
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Column headers start at column 1, leaving column 0 for the row labels; TEMP headers
            // get a smaller font.
            for (int j = 1; j < darab + 1; j++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
                // Example: header "IN" with j = 2 on a secondary page gives "IN 2B".
                MyLabel l = new MyLabel { Content = String.Format("{0} {1}{2}", header, j, (masodlagos > 0 ? "B" : "A")) };
                if (header == "TEMP")
                    l.FontSize = 11D;
                else
                    l.FontSize = 16D;
                l.SetValue(Grid.RowProperty, 0);
                l.SetValue(Grid.ColumnProperty, j);
                grid.Children.Add(l);
            }

            for (int i = 1; i < darab + 1; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                MyLabel l = new MyLabel();
                if (isRiasztasi)
                    l.Content = String.Format("Felhasználó {0}:", i);
                else
                {
                    // Output rows use the configured output name when one is set. This reads
                    // Output[0] to Output[darab - 1], so Output must have at least darab entries.
                    if (StringExtensions.HasValue(TEE_Data_CS150_Visual.Output[i - 1].Name))
                        l.Content = TEE_Data_CS150_Visual.Output[i - 1].Name;
                    else
                        l.Content = String.Format("Kimenet {0}:", i);
                }
                l.SetValue(Grid.RowProperty, i);
                l.SetValue(Grid.ColumnProperty, 0);
                grid.Children.Add(l);
            }

            for (int i = 1; i < darab + 1; i++)
            {
                // Copies of the loop variables for the event handlers. Anonymous delegates capture
                // the variable itself, and a for-loop variable is shared across iterations, so
                // without the copies every handler would see the final value, darab + 1.
                int iCache = i;
                for (int j = 1; j < darab + 1; j++)
                {
                    int jCache = j;
                    MyCheckBox cb = new MyCheckBox();
                    cb.SetValue(Grid.RowProperty, j);
                    cb.SetValue(Grid.ColumnProperty, iCache);
                    cb.Margin = new Thickness(10, 0, 0, 0);
                    if (isRiasztasi)
                    {
                        // The initial state comes from the mask: for jCache = 3 the test is User &
                        // 4, so a stored User of 5 checks users 1 and 3.
                        cb.IsChecked = ((list[iCache + masodlagos - 1] as ITEE_Data_Alerts).User & (int)Math.Pow(2, jCache - 1)) > 0;
                        cb.ToolTip = String.Format("{0} {1}, Felhasználó {2}", header, iCache, j);
                    }
                    else
                    {
                        cb.IsChecked = ((list[iCache + masodlagos - 1] as ITEE_Data_Alerts).OutOn & (int)Math.Pow(2, jCache - 1)) > 0;
                        // The tooltip names the alert by its position iCache + masodlagos and the
                        // output by its name or "OUT n".
                        cb.ToolTip = String.Format("{0} {1}, {2}", header, iCache + masodlagos, (StringExtensions.HasValue(TEE_Data_CS150_Visual.Output[jCache - 1].Name) ? TEE_Data_CS150_Visual.Output[jCache - 1].Name : String.Format("OUT {0}:", j)));
                    }

                    // Math.Pow gives a double that is cast to byte; for j from 1 to 8 the mask is
                    // 1 to 128, which fits. OR sets the bit and leaves the other bits alone.
                    cb.Checked += delegate(object s, RoutedEventArgs e)
                    {
                        if (isRiasztasi)
                            (list[iCache + masodlagos - 1] as ITEE_Data_Alerts).User |= (byte)Math.Pow(2, jCache - 1);
                        else
                            (list[iCache + masodlagos - 1] as ITEE_Data_Alerts).OutOn |= (byte)Math.Pow(2, jCache - 1);
                    };
                    // XOR flips the same bit; after the box was checked the bit is set, so
                    // unchecking clears it.
                    cb.Unchecked += delegate(object s, RoutedEventArgs e)
                    {
                        if (isRiasztasi)
                            (list[iCache + masodlagos - 1] as ITEE_Data_Alerts).User ^= (byte)Math.Pow(2, jCache - 1);
                        else
                            (list[iCache + masodlagos - 1] as ITEE_Data_Alerts).OutOn ^= (byte)Math.Pow(2, jCache - 1);
                    };
                    grid.Children.Add(cb);
                }
            }

            riasztasiErtesitesGB.Content = grid;
            return riasztasiErtesitesGB;
        }

        /// <summary>
        /// Builds the DS sensor settings table: a header row, then one row per sensor bound two-way
        /// to DsTemp[i + masodlagos - 1] for name, threshold/delta, hysteresis/time and detection
        /// type.
        /// </summary>
        private GroupBox _createDeltaErtesitesGB(int masodlagos, int darab, string humTemp)
        {
            GroupBox riasztasiErtesitesGB = new GroupBox { Header = String.Format("{0} Riasztási beállítások", (masodlagos > 0 ? "Másodlagos" : "Elsődleges")), Foreground = new SolidColorBrush(Colors.White) };
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MyLabel l1 = new MyLabel { Content = "Név", ToolTip = "Riasztás neve (0-12 karakter)", HorizontalAlignment = HorizontalAlignment.Center, FontSize = 12D };
            l1.SetValue(Grid.RowProperty, 0);
            l1.SetValue(Grid.ColumnProperty, 1);
            MyLabel l2 = new MyLabel { Content = "Detektálás típusa", ToolTip = "Detektálás típusa: Küszöbszintre vagy Deltára (relatív eltérésre)", HorizontalAlignment = HorizontalAlignment.Center, FontSize = 12D };
            l2.SetValue(Grid.RowProperty, 0);
            l2.SetValue(Grid.ColumnProperty, 2);
            MyLabel l3 = new MyLabel { Content = "Küszöbszint / Delta", ToolTip = String.Format("Típustól függően {0} küszöbszint vagy adott időn belüli változás [%]", humTemp), HorizontalAlignment = HorizontalAlignment.Center, FontSize = 12D };
            l3.SetValue(Grid.RowProperty, 0);
            l3.SetValue(Grid.ColumnProperty, 3);
            MyLabel l4 = new MyLabel { Content = "Hiszterézis / Idő", ToolTip = "Típustól függően idő hiszterézis vagy delta idő", HorizontalAlignment = HorizontalAlignment.Center, FontSize = 12D };
            l4.SetValue(Grid.RowProperty, 0);
            l4.SetValue(Grid.ColumnProperty, 4);

            grid.Children.Add(l1);
            grid.Children.Add(l2);
            grid.Children.Add(l3);
            grid.Children.Add(l4);

            // With masodlagos 8 and i = 1, the row is labelled Szenzor 1B and binds DsTemp[8].
            for (int i = 1; i < darab + 1; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                MyLabel l = new MyLabel { Content = String.Format("Szenzor {0}{1}:", i, (masodlagos > 0 ? "B" : "A")) };
                l.SetValue(Grid.RowProperty, i);
                l.SetValue(Grid.ColumnProperty, 0);
                grid.Children.Add(l);

                MyTextBox tb = new MyTextBox();
                tb.SetValue(Grid.RowProperty, i);
                tb.SetValue(Grid.ColumnProperty, 1);
                tb.MaxLength = 12;
                tb.Margin = new Thickness(5, 0, 5, 0);
                tb.ToolTip = "Riasztás neve (0-12 karakter)";
                Binding b = new Binding("AlertName");
                b.Source = TEE_Data_CS150_Visual.Alert.DsTemp[i + masodlagos - 1];
                b.Mode = BindingMode.TwoWay;
                tb.SetBinding(TextBox.TextProperty, b);
                grid.Children.Add(tb);

                // No Min/Max is set on these number boxes; bOK_Click checks both values against
                // the 16-bit ranges before saving.
                MyNumBox nValues = new MyNumBox();
                nValues.SetValue(Grid.RowProperty, i);
                nValues.SetValue(Grid.ColumnProperty, 3);
                nValues.Margin = new Thickness(5, 0, 5, 0);
                nValues.ToolTip = String.Format("Típustól függően {0} küszöbszint vagy adott időn belüli változás [%]", humTemp);
                Binding b2 = new Binding("Threshold_DeltaT");
                b2.Source = TEE_Data_CS150_Visual.Alert.DsTemp[i + masodlagos - 1];
                b2.Mode = BindingMode.TwoWay;
                nValues.SetBinding(NumBox.ValueProperty, b2);
                grid.Children.Add(nValues);

                MyNumBox nTime = new MyNumBox();
                nTime.SetValue(Grid.RowProperty, i);
                nTime.SetValue(Grid.ColumnProperty, 4);
                nTime.Margin = new Thickness(5, 0, 5, 0);
                nTime.ToolTip = "Típustól függően idő hiszterézis vagy delta idő";
                Binding b3 = new Binding("Hysteresis_DeltaT");
                b3.Source = TEE_Data_CS150_Visual.Alert.DsTemp[i + masodlagos - 1];
                b3.Mode = BindingMode.TwoWay;
                nTime.SetBinding(NumBox.ValueProperty, b3);
                grid.Children.Add(nTime);

                MyComboBox cbType = new MyComboBox();
                cbType.SetValue(Grid.RowProperty, i);
                cbType.SetValue(Grid.ColumnProperty, 2);
                cbType.Items.Add(new ComboBoxItem { Content = "Küszöbszintre", ToolTip = "Küszöbszintre" });
                cbType.Items.Add(new ComboBoxItem { Content = "Deltára", ToolTip = "Relatív eltérésre" });
                cbType.Margin = new Thickness(5, 0, 5, 0);
                Binding b4 = new Binding("Type");
                b4.Source = TEE_Data_CS150_Visual.Alert.DsTemp[i + masodlagos - 1];
                b4.Mode = BindingMode.TwoWay;
                // Type is bound to SelectedIndex, so 0 means the first item (threshold) and 1 the
                // second (delta).
                cbType.SetBinding(Selector.SelectedIndexProperty, b4);
                grid.Children.Add(cbType);
            }

            riasztasiErtesitesGB.Content = grid;
            return riasztasiErtesitesGB;
        }

        /// <summary>
        /// Builds one humidity or temperature group: a header row and one bound row for name, type,
        /// threshold and hysteresis, then the one-row notification/output grid for the same entry.
        /// Entries are addressed directly by masodlagos, 0 or 1, with no minus one.
        /// </summary>
        private GroupBox _createHumTempGB(int masodlagos, bool isTemp)
        {
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid grid1 = new Grid();
            grid1.SetValue(Grid.RowProperty, 0);
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MyLabel l1 = new MyLabel { Content = "Név", ToolTip = "Riasztás neve (0-12 karakter)", HorizontalAlignment = HorizontalAlignment.Center };
            l1.SetValue(Grid.RowProperty, 0);
            l1.SetValue(Grid.ColumnProperty, 0);
            MyLabel l2 = new MyLabel { Content = "Detektálás típusa", ToolTip = "Detektálás típusa: Küszöbszintre vagy Deltára (relatív eltérésre)", HorizontalAlignment = HorizontalAlignment.Center };
            l2.SetValue(Grid.RowProperty, 0);
            l2.SetValue(Grid.ColumnProperty, 1);
            MyLabel l3 = new MyLabel { Content = "Küszöbszint / Delta", ToolTip = String.Format("Típustól függően {0} küszöbszint vagy adott időn belüli változás [%]", (isTemp ? "hőmérséklet" : "páratartalom")), HorizontalAlignment = HorizontalAlignment.Center };
            l3.SetValue(Grid.RowProperty, 0);
            l3.SetValue(Grid.ColumnProperty, 2);
            MyLabel l4 = new MyLabel { Content = "Hiszterézis / Idő", ToolTip = "Típustól függően idő hiszterézis vagy delta idő", HorizontalAlignment = HorizontalAlignment.Center };
            l4.SetValue(Grid.RowProperty, 0);
            l4.SetValue(Grid.ColumnProperty, 3);

            grid1.Children.Add(l1);
            grid1.Children.Add(l2);
            grid1.Children.Add(l3);
            grid1.Children.Add(l4);

            grid1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MyTextBox tb = new MyTextBox();
            tb.SetValue(Grid.RowProperty, 1);
            tb.SetValue(Grid.ColumnProperty, 0);
            tb.MaxLength = 12;
            tb.Margin = new Thickness(5, 0, 5, 0);
            tb.ToolTip = "Riasztás neve (0-12 karakter)";
            Binding b = new Binding("AlertName");
            if (isTemp)
                b.Source = TEE_Data_CS150_Visual.Alert.ShtTemp[masodlagos];
            else
                b.Source = TEE_Data_CS150_Visual.Alert.ShtHumidity[masodlagos];
            b.Mode = BindingMode.TwoWay;
            tb.SetBinding(TextBox.TextProperty, b);
            grid1.Children.Add(tb);

            MyNumBox nValues = new MyNumBox();
            nValues.SetValue(Grid.RowProperty, 1);
            nValues.SetValue(Grid.ColumnProperty, 2);
            nValues.Margin = new Thickness(5, 0, 5, 0);
            nValues.ToolTip = String.Format("Típustól függően {0} küszöbszint vagy adott időn belüli változás [%]", (isTemp ? "hőmérséklet" : "páratartalom"));
            // Temperature binds Threshold_DeltaT and humidity binds Threshold_DeltaH; the path is
            // set per branch because the property names differ.
            Binding b2 = new Binding();
            if (isTemp)
            {
                b2.Source = TEE_Data_CS150_Visual.Alert.ShtTemp[masodlagos];
                b2.Path = new PropertyPath("Threshold_DeltaT");
            }
            else
            {
                b2.Source = TEE_Data_CS150_Visual.Alert.ShtHumidity[masodlagos];
                b2.Path = new PropertyPath("Threshold_DeltaH");
            }
            b2.Mode = BindingMode.TwoWay;
            nValues.SetBinding(NumBox.ValueProperty, b2);
            grid1.Children.Add(nValues);

            MyNumBox nTime = new MyNumBox();
            nTime.SetValue(Grid.RowProperty, 1);
            nTime.SetValue(Grid.ColumnProperty, 3);
            nTime.Margin = new Thickness(5, 0, 5, 0);
            nTime.ToolTip = "Típustól függően idő hiszterézis vagy delta idő";
            // Both branches use the Hysteresis_DeltaT path.
            Binding b3 = new Binding();
            if (isTemp)
            {
                b3.Source = TEE_Data_CS150_Visual.Alert.ShtTemp[masodlagos];
                b3.Path = new PropertyPath("Hysteresis_DeltaT");
            }
            else
            {
                b3.Source = TEE_Data_CS150_Visual.Alert.ShtHumidity[masodlagos];
                b3.Path = new PropertyPath("Hysteresis_DeltaT");
            }
            b3.Mode = BindingMode.TwoWay;
            nTime.SetBinding(NumBox.ValueProperty, b3);
            grid1.Children.Add(nTime);

            MyComboBox cbType = new MyComboBox();
            cbType.SetValue(Grid.RowProperty, 1);
            cbType.SetValue(Grid.ColumnProperty, 1);
            cbType.Items.Add(new ComboBoxItem { Content = "Küszöbszintre", ToolTip = "Küszöbszintre" });
            cbType.Items.Add(new ComboBoxItem { Content = "Deltára", ToolTip = "Relatív eltérésre" });
            cbType.Margin = new Thickness(5, 0, 5, 0);
            Binding b4 = new Binding("Type");
            if (isTemp)
                b4.Source = TEE_Data_CS150_Visual.Alert.ShtTemp[masodlagos];
            else
                b4.Source = TEE_Data_CS150_Visual.Alert.ShtHumidity[masodlagos];
            b4.Mode = BindingMode.TwoWay;
            cbType.SetBinding(Selector.SelectedIndexProperty, b4);
            grid1.Children.Add(cbType);

            grid.Children.Add(grid1);
            // grid2 lands in the second row without a SetValue here, because
            // _createRiasztasKimenetGrid1Sor sets Grid.Row 1 on the grid it returns.
            Grid grid2 = (isTemp) ? _createRiasztasKimenetGrid1Sor(TEE_Data_CS150_Visual.Alert.ShtTemp, masodlagos) : _createRiasztasKimenetGrid1Sor(TEE_Data_CS150_Visual.Alert.ShtHumidity, masodlagos);
            grid.Children.Add(grid2);

            GroupBox riasztasBeallitasGB = new GroupBox { Foreground = new SolidColorBrush(Colors.White) };
            riasztasBeallitasGB.Content = grid;
            return riasztasBeallitasGB;
        }

        /// <summary>
        /// T is never instantiated; typeof comparisons against the door, charge and power types
        /// choose the alert object, the second column and the header. Door gets a threshold in cm
        /// bound to Treshold, power gets a sense time in seconds, and charge gets only the name. A
        /// T that matches none of the three gets an unbound name box, an empty output grid and no
        /// header.
        /// </summary>
        private GroupBox _createEszkozBeallitasGB<T>() where T : ITEE_Data_Alerts
        {
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid grid1 = new Grid();
            grid1.SetValue(Grid.RowProperty, 0);
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.27, GridUnitType.Star) });
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.27, GridUnitType.Star) });
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.46, GridUnitType.Star) });
            grid1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MyLabel l1 = new MyLabel { Content = "Név", ToolTip = "Riasztás neve (0-12 karakter)", HorizontalAlignment = HorizontalAlignment.Center };
            l1.SetValue(Grid.RowProperty, 0);
            l1.SetValue(Grid.ColumnProperty, 0);
            grid1.Children.Add(l1);
            if (typeof(T) == typeof(TEE_Data_AlertDoor_CS150_Visual))
            {
                MyLabel l2 = new MyLabel { Content = "Küszöb [cm]", ToolTip = "Ezen az értéken túl riaszt ajtónyitást [cm]", HorizontalAlignment = HorizontalAlignment.Center };
                l2.SetValue(Grid.RowProperty, 0);
                l2.SetValue(Grid.ColumnProperty, 1);
                grid1.Children.Add(l2);
            }
            else if (typeof(T) == typeof(TEE_Data_AlertPower_CS150_Visual))
            {
                MyLabel l2 = new MyLabel { Content = "Idő [s]", ToolTip = "Ennyi idő után riaszt tápkiesést [s]", HorizontalAlignment = HorizontalAlignment.Center };
                l2.SetValue(Grid.RowProperty, 0);
                l2.SetValue(Grid.ColumnProperty, 1);
                grid1.Children.Add(l2);
            }


            grid1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MyTextBox tb = new MyTextBox();
            tb.Height = 22;
            tb.SetValue(Grid.RowProperty, 1);
            tb.SetValue(Grid.ColumnProperty, 0);
            tb.MaxLength = 12;
            tb.Margin = new Thickness(5, 0, 5, 0);
            tb.ToolTip = "Riasztás neve (0-12 karakter)";
            // Every branch binds AlertName; only the source object differs.
            Binding b = new Binding();
            if (typeof(T) == typeof(TEE_Data_AlertDoor_CS150_Visual))
            {
                b.Path = new PropertyPath("AlertName");
                b.Source = TEE_Data_CS150_Visual.Alert.Door;
            }
            else if (typeof(T) == typeof(TEE_Data_AlertCharge_CS150_Visual))
            {
                b.Path = new PropertyPath("AlertName");
                b.Source = TEE_Data_CS150_Visual.Alert.Charge;
            }
            else if (typeof(T) == typeof(TEE_Data_AlertPower_CS150_Visual))
            {
                b.Path = new PropertyPath("AlertName");
                b.Source = TEE_Data_CS150_Visual.Alert.Power;
            }
            b.Mode = BindingMode.TwoWay;
            tb.SetBinding(TextBox.TextProperty, b);
            grid1.Children.Add(tb);

            if (typeof(T) == typeof(TEE_Data_AlertDoor_CS150_Visual))
            {
                MyNumBox numBox = new MyNumBox();
                numBox.Height = 22;
                numBox.SetValue(Grid.RowProperty, 1);
                numBox.SetValue(Grid.ColumnProperty, 1);
                numBox.Margin = new Thickness(5, 0, 5, 0);
                numBox.ToolTip = "Ezen az értéken túl riaszt az ajtónyitást [cm]";
                Binding b2 = new Binding();
                b2.Source = TEE_Data_CS150_Visual.Alert.Door;
                b2.Path = new PropertyPath("Treshold");
                b2.Mode = BindingMode.TwoWay;
                numBox.SetBinding(NumBox.ValueProperty, b2);
                grid1.Children.Add(numBox);
            }
            else if (typeof(T) == typeof(TEE_Data_AlertPower_CS150_Visual))
            {
                MyNumBox numBox = new MyNumBox();
                numBox.Height = 22;
                numBox.SetValue(Grid.RowProperty, 1);
                numBox.SetValue(Grid.ColumnProperty, 1);
                numBox.Margin = new Thickness(5, 0, 5, 0);
                numBox.ToolTip = "Ennyi idő után riaszt tápkiesést [s]";
                Binding b2 = new Binding();
                b2.Source = TEE_Data_CS150_Visual.Alert.Power;
                b2.Path = new PropertyPath("SenseTime");
                b2.Mode = BindingMode.TwoWay;
                numBox.SetBinding(NumBox.ValueProperty, b2);
                grid1.Children.Add(numBox);
            }

            grid.Children.Add(grid1);
            // Starts as an empty grid, so something is always added to the outer grid even if no
            // branch matches.
            Grid grid2 = new Grid();
            if (typeof(T) == typeof(TEE_Data_AlertDoor_CS150_Visual))
                grid2 = _createRiasztasKimenetGrid1Sor(new List<ITEE_Data_Alerts> { _TEE_Data_CS150_Visual.Alert.Door }, 0);
            else if (typeof(T) == typeof(TEE_Data_AlertCharge_CS150_Visual))
                grid2 = _createRiasztasKimenetGrid1Sor(new List<ITEE_Data_Alerts> { _TEE_Data_CS150_Visual.Alert.Charge }, 0);
            else if (typeof(T) == typeof(TEE_Data_AlertPower_CS150_Visual))
                grid2 = _createRiasztasKimenetGrid1Sor(new List<ITEE_Data_Alerts> { _TEE_Data_CS150_Visual.Alert.Power }, 0);
            grid.Children.Add(grid2);

            GroupBox beallitasGB = new GroupBox { Foreground = new SolidColorBrush(Colors.White) };
            if (typeof(T) == typeof(TEE_Data_AlertDoor_CS150_Visual))
                beallitasGB.Header = "Ajtó nyitás riasztási beállítások";
            else if (typeof(T) == typeof(TEE_Data_AlertCharge_CS150_Visual))
                beallitasGB.Header = "Töltés riasztási beállítások";
            else if (typeof(T) == typeof(TEE_Data_AlertPower_CS150_Visual))
                beallitasGB.Header = "Táp riasztási beállítások";
            beallitasGB.Content = grid;
            return beallitasGB;
        }

        /// <summary>
        /// Builds the compact form for a single alert, list[masodlagos]. Row 1 holds eight user
        /// checkboxes for the User mask and row 2 eight output checkboxes for OutOn, with column i
        /// controlling bit i - 1. Row 0 stays empty, and column 0 holds the row labels.
        /// </summary>
        private Grid _createRiasztasKimenetGrid1Sor(IList list, int masodlagos)
        {
            Grid riasztasKimenetGrid = new Grid();
            // Row 1 is set on the returned grid, so callers that place it in a parent's second row
            // need not set it themselves.
            riasztasKimenetGrid.SetValue(Grid.RowProperty, 1);
            riasztasKimenetGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            riasztasKimenetGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            riasztasKimenetGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            riasztasKimenetGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            MyLabel l1 = new MyLabel { Content = "Értesítés felhasználóknak" };
            l1.SetValue(Grid.RowProperty, 1);
            l1.SetValue(Grid.ColumnProperty, 0);
            MyLabel l2 = new MyLabel { Content = "Kimenetek vezérlése" };
            l2.SetValue(Grid.RowProperty, 2);
            l2.SetValue(Grid.ColumnProperty, 0);
            riasztasKimenetGrid.Children.Add(l1);
            riasztasKimenetGrid.Children.Add(l2);
            for (int i = 1; i < 9; i++)
            {
                // Copy for the handlers, which would otherwise all capture the shared loop
                // variable and see 9.
                int iCache = i;
                riasztasKimenetGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });

                MyCheckBox cb1 = new MyCheckBox();
                cb1.SetValue(Grid.RowProperty, 1);
                cb1.SetValue(Grid.ColumnProperty, iCache);
                cb1.Margin = new Thickness(10, 0, 0, 0);
                // Example: iCache = 4 tests User & 8; checking sets that bit with OR, and
                // unchecking flips it back with XOR.
                cb1.IsChecked = ((list[masodlagos] as ITEE_Data_Alerts).User & (int)Math.Pow(2, iCache - 1)) > 0;
                cb1.ToolTip = String.Format("Felhasználó {0}", iCache);
                cb1.Checked += delegate(object s, RoutedEventArgs e)
                {
                    (list[masodlagos] as ITEE_Data_Alerts).User |= (byte)Math.Pow(2, iCache - 1);
                };
                cb1.Unchecked += delegate(object s, RoutedEventArgs e)
                {
                    (list[masodlagos] as ITEE_Data_Alerts).User ^= (byte)Math.Pow(2, iCache - 1);
                };
                riasztasKimenetGrid.Children.Add(cb1);

                MyCheckBox cb2 = new MyCheckBox();
                cb2.SetValue(Grid.RowProperty, 2);
                cb2.SetValue(Grid.ColumnProperty, iCache);
                cb2.Margin = new Thickness(10, 0, 0, 0);
                cb2.IsChecked = ((list[masodlagos] as ITEE_Data_Alerts).OutOn & (int)Math.Pow(2, iCache - 1)) > 0;
                // Tooltips show the output name when it is set, otherwise "Kimenet n"; Output
                // needs at least eight entries.
                cb2.ToolTip = (StringExtensions.HasValue(TEE_Data_CS150_Visual.Output[iCache - 1].Name) ? TEE_Data_CS150_Visual.Output[iCache - 1].Name : String.Format("Kimenet {0}", i));
                cb2.Checked += delegate(object s, RoutedEventArgs e)
                {
                    (list[masodlagos] as ITEE_Data_Alerts).OutOn |= (byte)Math.Pow(2, iCache - 1);
                };
                cb2.Unchecked += delegate(object s, RoutedEventArgs e)
                {
                    (list[masodlagos] as ITEE_Data_Alerts).OutOn ^= (byte)Math.Pow(2, iCache - 1);
                };
                riasztasKimenetGrid.Children.Add(cb2);
            }

            return riasztasKimenetGrid;
        }

        /// <summary>
        /// Stacks the user-notification matrix above the output-control matrix for the same alert
        /// list, offset and count.
        /// </summary>
        private Grid _createRiasztasKiemenetGrid(IList list, int masodlagos, int darab, string header)
        {
            Grid riasztasKimenetGrid = new Grid();
            riasztasKimenetGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            riasztasKimenetGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            GroupBox riasztasiErtesitesGB = _createRiasztasiErtesitesGB(list, true, masodlagos, darab, header);
            GroupBox riasztasiKimenetGB = _createRiasztasiErtesitesGB(list, false, masodlagos, darab, header);

            riasztasiErtesitesGB.SetValue(Grid.RowProperty, 0);
            riasztasiKimenetGB.SetValue(Grid.RowProperty, 1);

            riasztasKimenetGrid.Children.Add(riasztasiErtesitesGB);
            riasztasKimenetGrid.Children.Add(riasztasiKimenetGB);

            return riasztasKimenetGrid;
        }

        /// <summary>
        /// Shared Checked handler of the six radio buttons; the sender's Name picks which cached
        /// grid goes into which ScrollViewer. Unknown names change nothing.
        /// </summary>
        private void rb_Checked(object sender, RoutedEventArgs e)
        {
            // Radio buttons can raise Checked during InitializeComponent, before Window_Loaded has
            // built the grids; this null check makes those early calls do nothing.
            if (_elsodlegesInputRiasztasGrid == null || _masodlagosInputRiasztasGrid == null)
                return;

            switch ((sender as RadioButton).Name)
            {
                case "rbInputElsodleges": svInput.Content = _elsodlegesInputRiasztasGrid; break;
                case "rbInputMasodlagos": svInput.Content = _masodlagosInputRiasztasGrid; break;
                case "rbDSElsodleges": svDS.Content = _elsodlegesDSRiasztasGrid; break;
                case "rbDSMasodlagos": svDS.Content = _masodlagosDSRiasztasGrid; break;
                case "rbHumTempElsodleges": svHumTemp.Content = _elsodlegesHumTempRiasztasGrid; break;
                case "rbHumTempMasodlagos": svHumTemp.Content = _masodlagosHumTempRiasztasGrid; break;
            }
        }
        #endregion Create
    }
}
