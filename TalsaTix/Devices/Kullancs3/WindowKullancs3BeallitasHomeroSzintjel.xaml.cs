/*
 * Shows and saves the settings of one Kullancs3 device: general device parameters, an area-watch
 * rectangle and the current user's notification choices. The Loaded event starts _lekerdezes on a
 * worker thread through LekerdezesAsync, and the three query results come back to the UI thread
 * through the captured SynchronizationContext as the original parameter sets. The Loaded handler
 * then copies those sets, builds one grid row for each visible, enabled notification parameter and
 * fills the fixed controls, partly by decoding bytes of the TEMPLATE hex string. bOK_Click writes
 * the controls back into the copies, saves them through the two repositories and closes the
 * window.
 */
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.Kullancs2;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace TalsaTix.Devices.Kullancs3
{
    /// <summary>
    /// Interaction logic for WindowKullancs3BeallitasHomeroSzintjel.xaml
    /// </summary>
    public partial class WindowKullancs3BeallitasHomeroSzintjel : MyScaleWindow
    {
        /// <summary>
        /// Signature of _lekerdezes, so it can be started with BeginInvoke; the delegate instance
        /// is passed as AsyncState so the callback can call EndInvoke on it.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();

        private const string WINDOW_NAME = "beállítások";
        /// <summary>
        /// Captured in the constructor; both _lekerdezes and the completion callback use Send on it
        /// to run code on the thread that created the window.
        /// </summary>
        protected SynchronizationContext _context;

        /// <summary>
        /// Device whose settings are edited; its DBDevice feeds every query, and its DBDevice.Id
        /// keys every save.
        /// </summary>
        private DeviceInformation _deviceInformation;
        /// <summary>
        /// Current user's notification settings for this device, keyed by ErtesitesTipus; the
        /// Loaded handler uses them to refresh the matching entries of both original parameter
        /// sets.
        /// </summary>
        private ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites;

        /// <summary>
        /// Saves and loads the device-side parameter set (Kullancs3Parameters).
        /// </summary>
        private BeallitasokRepository _repoBeallitasok;

        /// <summary>
        /// Handles the PC-side parameters and the per-user notification settings.
        /// </summary>
        private BeallitasokPCRepository _repoBeallitasokPC;

        /// <summary>
        /// The window needs a DeviceInformation, so outside code goes through the public
        /// constructor, which chains here.
        /// </summary>
        private WindowKullancs3BeallitasHomeroSzintjel()
        {
            // The desired size is set and InitSize called before InitializeComponent builds the
            // XAML content.
            DesiredWidth = 760;
            DesiredHeight = 420;
            InitSize();
            InitializeComponent();

            // Must run on the UI thread, because the worker thread later sends results back
            // through this context.
            _context = SynchronizationContext.Current;
            Loaded += WindowEszkozKimutatas_Loaded;
            Closing += WindowKullancs3BeallitasHomeroSzintjel_Closing;
            // Each tree item selects its matching tab item, so the tree acts as the page
            // navigator.
            tviAltalanos.Selected += tviAltalanos_Selected;
            tviTeruletFigyeles.Selected += tviTeruletFigyeles_Selected;
            tviErtesitesek.Selected += tviErtesitesek_Selected;
            // Each repository gets its own repository info from DataSources.
            _repoBeallitasok =
                new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC =
                new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        public WindowKullancs3BeallitasHomeroSzintjel(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            Title = "Eszköz beállítás";
        }

        /// <summary>
        /// Sets as loaded; bOK_Click compares the edited copies with these by DBName to find
        /// notification flags that changed.
        /// </summary>
        public Kullancs3Parameters OriginalParameters { get; private set; }
        /// <summary>
        /// Editable copy of OriginalParameters; the dynamic rows and the fixed controls write into
        /// this object.
        /// </summary>
        public Kullancs3Parameters Parameters { get; private set; }

        public ParametersPC OriginalParametersPC { get; private set; }
        public ParametersPC ParametersPC { get; private set; }

        /// <summary>
        /// Every step runs inside one try, so a parse error, a short TEMPLATE or a missing
        /// parameter logs the error, shows a message and closes the window.
        /// </summary>
        private void WindowEszkozKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribed first so the load runs once even if Loaded fires again.
                Loaded -= WindowEszkozKimutatas_Loaded;
                LekerdezesAsync();

                // These loops read OriginalParameters, OriginalParametersPC and _odErtesites,
                // which only _lekerdezes assigns through _context.Send. For each notification
                // entry whose ErtesitesTipus has a stored user setting, the entry is refreshed
                // from it and the parameter raises its SMS and e-mail change notices.
                foreach (ParameterErtesites pe in OriginalParameters.GetParameterGroup(2).Values)
                {
                    foreach (DBEszkozFelhasznaloErtesites dBEszkozFelhasznaloErtesites in pe.DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (_odErtesites.ContainsKey(dBEszkozFelhasznaloErtesites.ErtesitesTipus))
                        {
                            dBEszkozFelhasznaloErtesites.Refresh(_odErtesites[dBEszkozFelhasznaloErtesites.ErtesitesTipus]);
                            pe.SMSChanged();
                            pe.EmailChanged();
                        }
                    }
                }

                foreach (ParameterErtesites pe in OriginalParametersPC.GetParameterGroup(2).Values)
                {
                    foreach (DBEszkozFelhasznaloErtesites dBEszkozFelhasznaloErtesites in pe.DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (_odErtesites.ContainsKey(dBEszkozFelhasznaloErtesites.ErtesitesTipus))
                        {
                            dBEszkozFelhasznaloErtesites.Refresh(_odErtesites[dBEszkozFelhasznaloErtesites.ErtesitesTipus]);
                            pe.SMSChanged();
                            pe.EmailChanged();
                        }
                    }
                }

                // The copies are taken after the refresh, so they start with the user's stored
                // flags, and the originals stay as the baseline for bOK_Click.
                Parameters = OriginalParameters.Copy() as Kullancs3Parameters;
                ParametersPC = OriginalParametersPC.Copy() as ParametersPC;

                // Shared row index across both sets; it grows only when _addErtesites adds a row,
                // so rows stay contiguous. If the first of three parameters is hidden, the second
                // lands in row 0 and the third in row 1.
                int rowCount = 0;
                foreach (AParameter ap in Parameters.GetParameterGroup(2).Values)
                {
                    if (_addErtesites(ap as ParameterErtesites, rowCount))
                    {
                        rowCount += 1;
                    }
                }
                // PC-side notification rows continue below the device-side ones.
                foreach (AParameter ap in ParametersPC.GetParameterGroup(2).Values)
                {
                    if (_addErtesites(ap as ParameterErtesites, rowCount))
                    {
                        rowCount += 1;
                    }
                }

                tbAdminTel.Text = Parameters[Kullancs3ParameterName.MNG_TEL.ToString()].Value;
                // Flags are stored as number text; any value above 0 counts as on, so "1" checks
                // the box and "0" clears it.
                cbOff.IsChecked = int.Parse(Parameters[Kullancs3ParameterName.MNG_OFF_MODE.ToString()].Value) > 0;
                cbOn.IsChecked = int.Parse(Parameters[Kullancs3ParameterName.MNG_ONLINE_MOD_ON.ToString()].Value) > 0;

                nbRFIDKesleltetes.Value = long.Parse(Parameters[Kullancs3ParameterName.RFID_KIKAPCSOLAS_KESLETETES.ToString()].Value);

                var templateText = Parameters[Kullancs3ParameterName.TEMPLATE.ToString()].Value;
                // TEMPLATE holds a byte block as hex text; at least 9 bytes are needed because
                // bytes 3 and 8 are read below.
                var template = Packets.GetByteArrayFromHexText(templateText);

                // Bit 5 of byte 3 (mask 0b00100000) is the service flag; for a byte 0x65 the
                // masked value is 0x20, so the box is checked.
                var szervizVan = (template[3] & 0b00100000) > 0;
                cbSzerviz.IsChecked = szervizVan;

                // Byte 8 of the template is the speed limit shown in tbSebessegHatar.
                var sebessegHatar = template[8];
                tbSebessegHatar.Value = sebessegHatar;

                // The area-watch control gets the two corner points as latitude and longitude text
                // in this order: corner 1 latitude, corner 1 longitude, corner 2 latitude, corner
                // 2 longitude.
                ucTeruletfigyeles.Init(
                ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value,
                ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value,
                ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value,
                ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value
                    );
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!");
                Close();
            }
        }

        /// <summary>
        /// Unsubscribes itself and hands focus back to the owner window, if there is one.
        /// </summary>
        private void WindowKullancs3BeallitasHomeroSzintjel_Closing(object sender, CancelEventArgs e)
        {
            Closing -= WindowKullancs3BeallitasHomeroSzintjel_Closing;
            if (null != Owner)
                Owner.Focus();
        }

        /// <summary>
        /// Adds one row to gErtesites for a notification parameter: label in column 0, a value
        /// editor chosen by VisualType in column 1, e-mail checkbox in column 2 and SMS checkbox in
        /// column 3. All controls bind to the parameter, so edits go straight into the copy.
        /// Returns false without touching the grid for hidden or disabled parameters, so the caller
        /// can keep its row index.
        /// </summary>
        private bool _addErtesites(ParameterErtesites ap, int count)
        {
            if (!ap.IsVisible)
                return false;
            if (!ap.IsEnabled)
                return false;

            // An Auto-height row is added before its children, whose Grid.Row is set to count.
            gErtesites.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            TextBlock tbLabel = new TextBlock
            {
                Foreground = Brushes.White,
                MaxWidth = 300,
                TextWrapping = TextWrapping.Wrap,
                Text = ap.LabelName,
                Margin = new Thickness(2),
                FontSize = 16,
            };
            tbLabel.SetValue(Grid.RowProperty, count);
            gErtesites.Children.Add(tbLabel);

            switch (ap.VisualType)
            {
                case VisualType.TextBox:
                    TextBox tb = new TextBox
                    {
                        Width = 300,
                        Margin = new Thickness(1)
                    };
                    tb.SetValue(Grid.RowProperty, count);
                    tb.SetValue(Grid.ColumnProperty, 1);
                    // Two-way binding of Value to the text; no conversion or limits apply.
                    Binding bTextBox = new Binding("Value") { Source = ap };
                    tb.SetBinding(TextBox.TextProperty, bTextBox);
                    gErtesites.Children.Add(tb);
                    if (!string.IsNullOrEmpty(ap.ToolTip))
                        tb.ToolTip = ap.ToolTip;
                    // Tooltips on every editor stay visible for 30000 ms (30 seconds).
                    ToolTipService.SetShowDuration(tb, 30000);
                    break;
                case VisualType.NumBox:
                    NumBox nb = new NumBox
                    {
                        Min = 0,
                        Width = 300,
                        Margin = new Thickness(1)
                    };
                    nb.SetValue(Grid.RowProperty, count);
                    nb.SetValue(Grid.ColumnProperty, 1);
                    if (ap != null)
                    {
                        switch (ap.ParameterType)
                        {
                            case ParameterType.Byte:
                                nb.Max = byte.MaxValue;
                                break;
                            case ParameterType.UInt16:
                                nb.Max = UInt16.MaxValue;
                                break;
                            case ParameterType.UInt32:
                                nb.Max = UInt32.MaxValue;
                                break;
                            default:
                                nb.Max = 1000;
                                break;
                        }
                    }
                    Binding bNumBox = new Binding("Value") { Source = ap };
                    nb.SetBinding(NumBox.ValueProperty, bNumBox);
                    gErtesites.Children.Add(nb);

                    // The limits applied last come from the parameter's MinValue and MaxValue; the
                    // tooltip below shows these final values, for example "(Min: 0, Max: 255)".
                    nb.Max = ap.MaxValue;
                    nb.Min = ap.MinValue;
                    if (!string.IsNullOrEmpty(ap.ToolTip))
                        nb.ToolTip = string.Format("{0} (Min: {1}, Max: {2})", ap.ToolTip, nb.Min, nb.Max);
                    else
                        nb.ToolTip = string.Format("(Min: {0}, Max: {1})", nb.Min, nb.Max);
                    ToolTipService.SetShowDuration(nb, 30000);
                    break;
                case VisualType.ComboBox:
                    ComboBox cb = new ComboBox
                    {
                        Margin = new Thickness(1)
                    };
                    cb.SetValue(Grid.RowProperty, count);
                    cb.SetValue(Grid.ColumnProperty, 1);
                    cb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                    // Items are added in ComboBoxItems order, and the parameter's Value is bound
                    // as SelectedIndex, so a Value of 2 selects the third item.
                    foreach (string item in ap.ComboBoxItems)
                    {
                        cb.Items.Add(item);
                    }
                    Binding bCheckBox = new Binding("Value") { Source = ap };
                    cb.SetBinding(Selector.SelectedIndexProperty, bCheckBox);
                    gErtesites.Children.Add(cb);
                    if (!string.IsNullOrEmpty(ap.ToolTip))
                        cb.ToolTip = ap.ToolTip;
                    ToolTipService.SetShowDuration(cb, 30000);
                    break;
                case VisualType.CheckBox:
                    CheckBox ckb = new CheckBox
                    {
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(1),
                    };
                    ckb.SetValue(Grid.RowProperty, count);
                    ckb.SetValue(Grid.ColumnProperty, 1);
                    // The numeric Value goes through ConverterLongToBoolean to drive IsChecked.
                    Binding bCheckBox2 = new Binding("Value")
                    {
                        Source = ap,
                        Converter = new ConverterLongToBoolean()
                    };
                    ckb.SetBinding(ToggleButton.IsCheckedProperty, bCheckBox2);
                    gErtesites.Children.Add(ckb);
                    if (!string.IsNullOrEmpty(ap.ToolTip))
                        ckb.ToolTip = ap.ToolTip;
                    ToolTipService.SetShowDuration(ckb, 30000);
                    break;
            }

            {
                // E-mail choice, bound to IsEmail, in column 2; present for every added row
                // whatever the VisualType.
                CheckBox cb = new CheckBox
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(1),
                };
                cb.SetValue(Grid.RowProperty, count);
                cb.SetValue(Grid.ColumnProperty, 2);
                Binding b = new Binding("IsEmail")
                {
                    Source = ap,
                };
                cb.SetBinding(ToggleButton.IsCheckedProperty, b);
                gErtesites.Children.Add(cb);
            }
            {
                // SMS choice, bound to IsSMS, in column 3.
                CheckBox cb = new CheckBox
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(1),
                };
                cb.SetValue(Grid.RowProperty, count);
                cb.SetValue(Grid.ColumnProperty, 3);
                Binding b = new Binding("IsSMS")
                {
                    Source = ap,
                };
                cb.SetBinding(ToggleButton.IsCheckedProperty, b);
                gErtesites.Children.Add(cb);
            }

            return true;
        }

        /// <summary>
        /// Saves in three steps: changed notification flags, device parameters and PC-side
        /// parameters, each through its repository. An exception in any step skips the remaining
        /// steps, is logged with a message, and the window still closes through finally.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<AParameter> listAParameterErtesites = new List<AParameter>();
                // Only parameters in the Ertesites group are compared, against the entry with the
                // same DBName in the matching original set.
                if (null != ParametersPC)
                {
                    foreach (AParameter ap in ParametersPC.DictParameters.Values)
                    {
                        if (ap.ParameterGroup == ParameterGroups.Ertesites)
                        {
                            // The test `!x == y` holds exactly when two boolean flags differ, so a
                            // parameter is gathered when its SMS or its e-mail flag changed.
                            if (((ParameterErtesites)ap).IsSMS != ((ParameterErtesites)OriginalParametersPC[ap.DBName]).IsSMS
                              || !((ParameterErtesites)ap).IsEmail == ((ParameterErtesites)OriginalParametersPC[ap.DBName]).IsEmail)
                                listAParameterErtesites.Add(ap);
                        }
                    }
                }
                foreach (AParameter ap in Parameters.DictParameters.Values)
                {
                    if (ap.ParameterGroup == ParameterGroups.Ertesites)
                    {
                        if (((ParameterErtesites)ap).IsSMS != ((ParameterErtesites)OriginalParameters[ap.DBName]).IsSMS
                          || !((ParameterErtesites)ap).IsEmail == ((ParameterErtesites)OriginalParameters[ap.DBName]).IsEmail)
                            listAParameterErtesites.Add(ap);
                    }
                }
                // Device-side and PC-side changes go in a single call, stored for the current
                // user; nothing is sent when no flag changed.
                if (listAParameterErtesites.Count > 0)
                {
                    _repoBeallitasokPC.ErtesitesBeallitasokSet(_deviceInformation.DBDevice.Id,
                        DBFelhasznaloProvider.Instance.Felhasznalo.Id,
                        listAParameterErtesites);
                }

                List<AParameter> listEszkozBeallitas = new List<AParameter>();
                Parameters[Kullancs3ParameterName.MNG_TEL].Value = tbAdminTel.Text;
                // The checkboxes are stored back as "1" or "0", the same number text the Loaded
                // handler parses.
                Parameters[Kullancs3ParameterName.MNG_OFF_MODE].Value = cbOff.IsChecked == true ? "1" : "0";
                Parameters[Kullancs3ParameterName.MNG_ONLINE_MOD_ON].Value = cbOn.IsChecked == true ? "1" : "0";
                Parameters[Kullancs3ParameterName.RFID_KIKAPCSOLAS_KESLETETES].Value = nbRFIDKesleltetes.Value.ToString();

                var szervizVan = cbSzerviz.IsChecked == true;

                // The template is decoded again from the copy, so only the two fields below change
                // and every other byte keeps its loaded value.
                var templateText = Parameters[Kullancs3ParameterName.TEMPLATE.ToString()].Value;
                var template = Packets.GetByteArrayFromHexText(templateText);

                // Bit 5 is cleared and then set only if the box is checked. From 0x65 the mask
                // gives 0x45; a checked box restores 0x65, an unchecked one keeps 0x45.
                template[3] &= 0b11011111;
                if (szervizVan)
                    template[3] |= 0b00100000;

                var sebessegHatar = (byte)tbSebessegHatar.Value;
                template[8] = sebessegHatar;

                 // The edited byte array is turned back into hex text before it joins the save
                 // list.
                 Parameters[Kullancs3ParameterName.TEMPLATE].Value = Packets.GetHexStringFromByteArray(template);

                // These five device parameters are sent regardless of whether they changed.
                listEszkozBeallitas.Add(Parameters[Kullancs3ParameterName.MNG_TEL]);
                listEszkozBeallitas.Add(Parameters[Kullancs3ParameterName.MNG_OFF_MODE]);
                listEszkozBeallitas.Add(Parameters[Kullancs3ParameterName.MNG_ONLINE_MOD_ON]);
                listEszkozBeallitas.Add(Parameters[Kullancs3ParameterName.RFID_KIKAPCSOLAS_KESLETETES]);
                listEszkozBeallitas.Add(Parameters[Kullancs3ParameterName.TEMPLATE]);

                if (listEszkozBeallitas.Count > 0)
                {
                    _repoBeallitasok.BeallitasokSet(_deviceInformation.DBDevice.Id, listEszkozBeallitas);
                }

                List<AParameter> listEszkozBeallitasPC = new List<AParameter>();
                // The area-watch corners are read back from the control in the same order they
                // were passed to Init.
                ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = ucTeruletfigyeles.GPSSz1;
                ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = ucTeruletfigyeles.GPSH1;
                ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = ucTeruletfigyeles.GPSSz2;
                ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = ucTeruletfigyeles.GPSH2;

                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG]);

                // The alarm switches are sent with whatever values ParametersPC holds now.
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_TERULETFIGYELES]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_MOZGAS_RIASZTAS]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_HIVAS_RIASZTAS]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_GOMB_RIASZTAS]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_GYUJTAS_RIASZTAS]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_SEBESSEG_HATAR_RIASZTAS]);
                listEszkozBeallitasPC.Add(ParametersPC[ParameterNamePC.IS_FELBORULT_RIASZTAS]);

                if (listEszkozBeallitasPC.Count > 0)
                {
                    _repoBeallitasokPC.BeallitasokPCSet(_deviceInformation.DBDevice.Id, listEszkozBeallitasPC);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!");
            }
            finally
            {
                // Runs after success and after a logged failure alike.
                Close();
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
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
        /// Starts _lekerdezes on a worker thread with LekerdezesCallbackMethod as completion
        /// callback, then shows a progress bar captioned with WINDOW_NAME; the callback closes it.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate asyncMethod = new AsyncLekerdezesDelegate(_lekerdezes);
            asyncMethod.BeginInvoke(LekerdezesCallbackMethod, asyncMethod);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread when _lekerdezes ends and sends the rest to the UI thread.
        /// EndInvoke there rethrows any exception from the query, which is logged without a message
        /// box; the progress bar closes in every case.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback szalbiztosmetodus = delegate (object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate asyncMethod = (AsyncLekerdezesDelegate)result.AsyncState;
                    asyncMethod.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(szalbiztosmetodus, ar);
        }

        /// <summary>
        /// Runs on the worker thread: the three repository queries happen off the UI thread, then
        /// the results are stored through _context.Send, which blocks this thread until the UI
        /// thread has assigned them.
        /// </summary>
        private void _lekerdezes()
        {
            AParameters parameters = _repoBeallitasok.BeallitasokLekerdezes(_deviceInformation.DBDevice);
            ParametersPC parametersPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(_deviceInformation.DBDevice);
            ObservableDictionary<int, DBEszkozFelhasznaloErtesites> odErtesites = _repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(_deviceInformation.DBDevice, DBFelhasznaloProvider.Instance.Felhasznalo);
            SendOrPostCallback szalbiztosmetodus = delegate
            {
                try
                {
                    // The `as` casts store null when the returned objects are not of the expected
                    // types.
                    OriginalParameters = parameters as Kullancs3Parameters;
                    OriginalParametersPC = parametersPC as ParametersPC;
                    _odErtesites = odErtesites;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };
            _context.Send(szalbiztosmetodus, null);
        }
    }
}
