/*
 * Shows and edits one device's settings in a tabbed window, then saves the changes or sends them
 * to the device. When the window loads, three repository queries run on a worker thread and their
 * results are handed back to the UI thread; they fill the original parameter sets and the current
 * user's notification preferences. Editable copies of both sets are then made, and every visible
 * parameter becomes a grid row bound to its copy. Group 2 goes into the separate notification grid
 * and each other group gets its own generated tab. On OK, each copy is compared with its original,
 * and each kind of change is sent to its own repository call or device command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.Devices.ZonaVezerlo;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Converters;
using TalsaTix.WPF.Windows;
using TalsaTix.Xml;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowDeviceSettings.xaml
    /// </summary>
    public partial class WindowDeviceSettings : MyScaleWindow
    {
        #region Variables
        /// <summary>
        /// Parameter group number mapped to the grid that holds that group's rows; _checkGrid fills
        /// it the first time it sees a visible parameter of a group.
        /// </summary>
        private Dictionary<int, Grid> _dictGrid = new Dictionary<int, Grid>();
        /// <summary>
        /// Parameter group number mapped to the tab that holds that group's grid, with the same
        /// keys as _dictGrid so _init can collapse empty groups.
        /// </summary>
        private Dictionary<int, MyTabItem> _dictTabItem = new Dictionary<int, MyTabItem>();

        /// <summary>
        /// UI-thread synchronization context, captured in the constructor; the worker-thread query
        /// and its completion callback both marshal back to the UI thread through it.
        /// </summary>
        private SynchronizationContext _context = null;
        /// <summary>
        /// The current user's notification settings for this device, keyed by notification type;
        /// _init copies them into the matching entries of the group 2 parameters.
        /// </summary>
        private ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites = null;

        private DeviceInformation _deviceInformation = null;

        /// <summary>
        /// Each repository gets its own repository info from DataSources; these are used both for
        /// the initial query and for saving on OK.
        /// </summary>
        private BeallitasokRepository _repoBeallitasok = null;
        private BeallitasokPCRepository _repoBeallitasokPC = null;
        protected ParancsRepository _repoParancs = null;

        /// <summary>
        /// Used in the progress-bar and log texts of the query.
        /// </summary>
        private const string WINDOW_NAME = "beállítások";
        #endregion

        #region IParameters
        /// <summary>
        /// Parameters as read from the database; kept unchanged so bOK_Click can find what the user
        /// edited.
        /// </summary>
        public IParameters OriginalParameters { get; private set; }
        /// <summary>
        /// Working copy of OriginalParameters; every editor on the window is bound to it.
        /// </summary>
        public AParameters Parameters { get; private set; }
        #endregion

        #region ParametersPC
        /// <summary>
        /// Parameters held for the device on the PC side, as read from the database and kept
        /// unchanged for comparison.
        /// </summary>
        public ParametersPC OriginalParametersPC { get; private set; }
        /// <summary>
        /// Working copy of OriginalParametersPC; bound to the editors and compared on OK.
        /// </summary>
        public ParametersPC ParametersPC { get; private set; }
        #endregion

        #region Ctor
        /// <summary>
        /// The size is set before InitSize and the XAML is loaded before the context is captured,
        /// so _context is the UI thread's context.
        /// </summary>
        public WindowDeviceSettings(DeviceInformation di)
        {
            DesiredWidth = 740;
            DesiredHeight = 640;

            InitSize();

            InitializeComponent();

            _context = SynchronizationContext.Current;

            _deviceInformation = di;
            // The command-status control needs the device to track the command sent by bOK_Click.
            uccs.DeviceInformation = di;

            Title = string.Format("Eszköz beállítások - Eszköz: {0}", di.DBDevice.Nev);

            // The data is loaded only once the window is loaded, so the controls in the XAML exist
            // when the tabs are built.
            Loaded += new RoutedEventHandler(WindowDeviceSettings_Loaded);

            Closing += WindowDeviceSettings_Closing;

            // The three repositories are only created here; the query that uses them runs from the
            // Loaded handler.
            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoParancs = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Removes itself so it runs once, and gives focus back to the owning window, if there is
        /// one.
        /// </summary>
        private void WindowDeviceSettings_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Closing -= WindowDeviceSettings_Closing;

            if (Owner != null) Owner.Focus();
        }

        /// <summary>
        /// Chains to the main constructor; parameters and parametersPC are not read, because the
        /// window loads its own data in _init.
        /// </summary>
        public WindowDeviceSettings(DeviceInformation di, IParameters parameters, IParameters parametersPC = null)
            : this(di)
        {
        }

        /// <summary>
        /// Unsubscribes first so a second Loaded event does not build the tabs again; any failure
        /// while loading is logged and shown to the user.
        /// </summary>
        private void WindowDeviceSettings_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= new RoutedEventHandler(WindowDeviceSettings_Loaded);
                _init();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "WindowDeviceSettings_Loaded", "Hiba a beállítások betöltésekor!");
            }
        }
        #endregion

        #region Init
        /// <summary>
        /// Starts the query, copies the user's notification flags into the originals, makes working
        /// copies, builds one tab per visible group plus the notification rows, and then hides
        /// empty tabs.
        /// </summary>
        private void _init()
        {
            // The loops below read OriginalParameters, OriginalParametersPC and _odErtesites,
            // which the query assigns on the UI thread through _context.
            LekerdezesAsync();

            // The notification flags are written into the originals before Copy, so the originals
            // and the copies start out equal and only the user's own edits show up as changes on
            // OK.
            foreach (ParameterErtesites ape in OriginalParameters.GetParameterGroup(2).Values)
            {
                foreach (DBEszkozFelhasznaloErtesites dbefe in ape.DictEszkozFelhasznaloErtesites.Values)
                {
                    if (_odErtesites.ContainsKey(dbefe.ErtesitesTipus))
                    {
                        dbefe.Refresh(_odErtesites[dbefe.ErtesitesTipus]);
                        // Raises the change notices for the parameter's SMS and email flags after
                        // its entry was refreshed.
                        ape.SMSChanged();
                        ape.EmailChanged();
                    }
                }
            }

            foreach (ParameterErtesites ape in OriginalParametersPC.GetParameterGroup(2).Values)
            {
                foreach (DBEszkozFelhasznaloErtesites dbefe in ape.DictEszkozFelhasznaloErtesites.Values)
                {
                    if (_odErtesites.ContainsKey(dbefe.ErtesitesTipus))
                    {
                        dbefe.Refresh(_odErtesites[dbefe.ErtesitesTipus]);
                        ape.SMSChanged();
                        ape.EmailChanged();
                    }
                }
            }

            // The copies are the only objects bound to controls, so the user can cancel without
            // touching the originals.
            Parameters = OriginalParameters.Copy() as AParameters;
            ParametersPC = OriginalParametersPC.Copy() as ParametersPC;

            // Hides some parameters before any rows are built, so _checkGrid and _addParameter
            // skip them.
            _checkParameters();

            // This counter is passed to _addParameter but never incremented there, because that
            // method takes its row index from the grid itself.
            int count = 0;

            foreach (AParameter ap in Parameters.DictParameters.Values)
            {
                // Group 2 holds the notification parameters, which go into gErtesites further down
                // and get no generated tab.
                if (ap.ParameterGroup == 2)
                {
                    continue;
                }

                // The tab is created for any visible parameter, even one that _addParameter then
                // rejects for lack of rights; such a tab can end up with no rows.
                _checkGrid(ap);
                _addParameter(ap, count);
            }

            foreach (AParameter ap in ParametersPC.DictParameters.Values)
            {
                if (ap.ParameterGroup == 2)
                {
                    continue;
                }

                _checkGrid(ap);
                _addParameter(ap, count);
            }

            // Reset for the notification grid, where it is the row index and grows only when
            // _addErtesites really adds a row.
            count = 0;

            foreach (AParameter ap in Parameters.GetParameterGroup(2).Values)
            {
                if (_addErtesites(ap as ParameterErtesites, count)) count++;
            }

            foreach (AParameter ap in ParametersPC.GetParameterGroup(2).Values)
            {
                if (_addErtesites(ap as ParameterErtesites, count)) count++;
            }

            // No notification row was added, for example because none are visible, so the
            // notification tab is hidden.
            if (count == 0)
            {
                mtiErtesites.Visibility = Visibility.Collapsed;
            }

            // Collapses the tab of any group that got a grid but no rows, as when every parameter
            // of the group was disabled and the user lacks the enabling right.
            foreach (KeyValuePair<int, Grid> kvp in _dictGrid)
            {
                //Ha a csoportok paramétereinek száma 0
                if (kvp.Value.RowDefinitions.Count == 0) _dictTabItem[kvp.Key].Visibility = Visibility.Collapsed;
            }

            // Selects the first generated tab in dictionary order, even if that tab was collapsed
            // just above.
            if (_dictTabItem.Count > 0) _dictTabItem.Values.First().IsSelected = true;
        }

        /// <summary>
        /// Creates the tab and grid for a parameter's group on first sight; invisible parameters
        /// create nothing.
        /// </summary>
        private void _checkGrid(AParameter ap)
        {
            if (!ap.IsVisible) return;

            if (!_dictGrid.ContainsKey(ap.ParameterGroup))
            {
                Grid grid = _createParameterGroup(ap.ParameterGroup);
                _dictGrid.Add(ap.ParameterGroup, grid);
            }
        }

        /// <summary>
        /// Builds a tab with a vertically scrolling grid of four fixed columns: label (300), editor
        /// (300), default button (80) and enable checkbox (30).
        /// </summary>
        private Grid _createParameterGroup(int pg)
        {
            MyTabItem mti = new MyTabItem();
            // Throws KeyNotFoundException if pg has no entry in
            // ParameterGroups.DictParameterGroup.
            mti.Header = ParameterGroups.DictParameterGroup[pg];

            ScrollViewer sv = new ScrollViewer();
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            mti.Content = sv;

            Grid grid = new Grid();
            ColumnDefinition cd = new ColumnDefinition();
            cd.Width = new GridLength(300);
            grid.ColumnDefinitions.Add(cd);

            cd = new ColumnDefinition();
            cd.Width = new GridLength(300);
            grid.ColumnDefinitions.Add(cd);

            cd = new ColumnDefinition();
            cd.Width = new GridLength(80);
            grid.ColumnDefinitions.Add(cd);

            cd = new ColumnDefinition();
            cd.Width = new GridLength(30);
            grid.ColumnDefinitions.Add(cd);

            sv.Content = grid;

            // Inserting at Count - 1 puts each new tab in front of the tab that is last in tc, so
            // that tab stays at the end.
            tc.Items.Insert(tc.Items.Count - 1, mti);
            _dictTabItem.Add(pg, mti);

            return grid;
        }

        /// <summary>
        /// For device type 6 or 8 with a PC parameter set, it hides the out-of-service parameter
        /// when IsPFUzemenKivul is set; on type 6 it is hidden in the device set, on type 8 in the
        /// PC set.
        /// </summary>
        private void _checkParameters()
        {
            // The cast to ZonaVezerloParameters below relies on device type 6 always coming with
            // that parameter class.
            if (_deviceInformation.DBDevice.EszkozTipus.Id == 6 && ParametersPC != null)
            {
                if (ParametersPC.IsPFUzemenKivul)
                {
                    (Parameters as ZonaVezerloParameters)[ZonaVezerloParameterName.UZEMEN_KIVUL].IsVisible = false;
                }
            }
            else if (_deviceInformation.DBDevice.EszkozTipus.Id == 8 && ParametersPC != null)
            {
                if (ParametersPC.IsPFUzemenKivul)
                {
                    ParametersPC[ParameterNamePC.UZEMEN_KIVUL].IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Adds one grid row for a parameter: label, an editor matching its VisualType, an optional
        /// default button and a rights-controlled enable checkbox. It returns false without adding
        /// anything when the parameter is invisible, or is disabled and the user lacks the enabling
        /// right.
        /// </summary>
        private bool _addParameter(AParameter ap, int count)
        {
            if (!ap.IsVisible) return false;

            // A disabled parameter is shown only if the user's group has the
            // EszkozBeallitasEngedelyezesId function with Jog set; otherwise it stays hidden.
            if (!ap.IsEnabled)
            {
                if (!DataSources.Instance.Felhasznalo.FelhasznaloCsoport.FunctionList.ContainsKey(
                    DataSources.Instance.ProgramFunkcio.EszkozBeallitasEngedelyezesId))
                {
                    return false;
                }

                if (!DataSources.Instance.Felhasznalo.FelhasznaloCsoport.FunctionList[
                    DataSources.Instance.ProgramFunkcio.EszkozBeallitasEngedelyezesId].Jog) return false;
            }
            
            // Must follow _checkGrid for the same parameter, otherwise the group has no grid and
            // this lookup throws.
            Grid grid = _dictGrid[ap.ParameterGroup];
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // The count argument is overwritten: the row is always the grid's newest row, so rows
            // of different groups are numbered on their own.
            count = grid.RowDefinitions.Count - 1;

            TextBlock tb = new TextBlock();
            tb.Foreground = Brushes.White;
            tb.MaxWidth = 300;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Text = ap.LabelName;
            tb.Margin = new Thickness(2);
            tb.FontSize = 16;
            tb.SetValue(Grid.RowProperty, count);
            grid.Children.Add(tb);

            switch (ap.VisualType)
            {
                case VisualType.TextBox:
                    {
                        TextBox tbox = new TextBox();
                        tbox.Width = 300;
                        tbox.Margin = new Thickness(1);
                        tbox.SetValue(Grid.RowProperty, count);
                        tbox.SetValue(Grid.ColumnProperty, 1);
                        // A fixed-width font for text values.
                        tbox.FontFamily = new FontFamily("Courier New");

                        // Two-way by default for TextBox.Text, so edits go straight into the
                        // working copy's Value.
                        Binding bind = new Binding("Value");
                        bind.Source = ap;
                        tbox.SetBinding(TextBox.TextProperty, bind);

                        grid.Children.Add(tbox);

                        if (!string.IsNullOrEmpty(ap.ToolTip)) tbox.ToolTip = ap.ToolTip;
                        ToolTipService.SetShowDuration(tbox, 30000);

                        tbox.IsEnabled = ap.IsEditable;
                    }
                    break;
                case VisualType.NumBox:
                    {
                        // The starting bounds come from the width of the stored number type, for
                        // example 0..255 for Byte; MinValue and MaxValue replace them after the
                        // binding is made.
                        NumBox nb = new NumBox();
                        //only not negative
                        nb.Min = 0;
                        nb.Width = 300;
                        nb.Margin = new Thickness(1);
                        nb.SetValue(Grid.RowProperty, count);
                        nb.SetValue(Grid.ColumnProperty, 1);

                        if (ap is ParameterNumber)
                        {
                            switch (((ParameterNumber)ap).ParameterType)
                            {
                                case ParameterType.Byte:
                                    nb.Max = 255;
                                    break;
                                case ParameterType.UInt16:
                                    nb.Max = 65535;
                                    break;
                                case ParameterType.UInt32:
                                    nb.Max = 4294967295;
                                    break;
                                default:
                                    nb.Max = 1000;
                                    break;
                            }
                        }

                        Binding bind = new Binding("Value");
                        bind.Source = ap;
                        nb.SetBinding(NumBox.ValueProperty, bind);

                        grid.Children.Add(nb);

                        // This cast assumes every NumBox parameter is a ParameterNumber, although
                        // the type switch above checks it with is.
                        nb.Max = ((ParameterNumber)ap).MaxValue;
                        nb.Min = ((ParameterNumber)ap).MinValue;

                        // The tooltip shows the bounds actually in force, for example "(Min: 0,
                        // Max: 255)" when there is no tooltip text.
                        if (!string.IsNullOrEmpty(ap.ToolTip)) nb.ToolTip = string.Format("{0} (Min: {1}, Max: {2})", ap.ToolTip, nb.Min, nb.Max);
                        else nb.ToolTip = string.Format("(Min: {0}, Max: {1})", nb.Min, nb.Max);

                        ToolTipService.SetShowDuration(nb, 30000);

                        nb.IsEnabled = ap.IsEditable;
                    }
                    break;
                case VisualType.ComboBox:
                    {
                        ComboBox cb = new ComboBox();
                        cb.Margin = new Thickness(1);
                        cb.SetValue(Grid.RowProperty, count);
                        cb.SetValue(Grid.ColumnProperty, 1);
                        cb.VerticalContentAlignment = VerticalAlignment.Center;

                        foreach (string item in ap.ComboBoxItems)
                        {
                            cb.Items.Add(item);
                        }

                        Binding bind = new Binding("Value");
                        bind.Source = ap;
                        // The combo binds by index: Value is the position in ComboBoxItems, not
                        // the item's text.
                        cb.SetBinding(Selector.SelectedIndexProperty, bind);

                        grid.Children.Add(cb);

                        if (!string.IsNullOrEmpty(ap.ToolTip)) cb.ToolTip = ap.ToolTip;
                        ToolTipService.SetShowDuration(cb, 30000);

                        cb.IsEnabled = ap.IsEditable;
                    }
                    break;
                case VisualType.CheckBox:
                    {
                        CheckBox cb = new CheckBox();
                        cb.VerticalAlignment = VerticalAlignment.Center;
                        cb.Margin = new Thickness(1);
                        cb.SetValue(Grid.RowProperty, count);
                        cb.SetValue(Grid.ColumnProperty, 1);

                        Binding bind = new Binding("Value");
                        bind.Source = ap;
                        // The checkbox maps the parameter's numeric Value to a boolean through
                        // ConverterLongToBoolean.
                        bind.Converter = new ConverterLongToBoolean();
                        cb.SetBinding(ToggleButton.IsCheckedProperty, bind);

                        grid.Children.Add(cb);

                        if (!string.IsNullOrEmpty(ap.ToolTip)) cb.ToolTip = ap.ToolTip;
                        ToolTipService.SetShowDuration(cb, 30000);

                        cb.IsEnabled = ap.IsEditable;
                    }
                    break;
            }

            // The tooltip shows the default value in the same form as the editor. For a ComboBox,
            // DefaultValue "2" shows ComboBoxItems[2]; for a CheckBox, any value above 0 shows
            // "Igen" and 0 shows "Nem".
            if (ap.IsDefault)
            {
                Button b = new Button();
                b.Content = "Alapérték";
                // Throws if DefaultValue is not an integer or is outside the bounds of
                // ComboBoxItems.
                if (ap.VisualType == VisualType.ComboBox) b.ToolTip = string.Format("Alapérték beállítása. Alapérték: {0}", ap.ComboBoxItems[(int)Int64.Parse(ap.DefaultValue)]);
                else if (ap.VisualType == VisualType.CheckBox) b.ToolTip = string.Format("Alapérték beállítása. Alapérték: {0}", Int64.Parse(ap.DefaultValue) > 0 ? "Igen" : "Nem");
                else b.ToolTip = string.Format("Alapérték beállítása. Alapérték: {0}", ap.DefaultValue);
                b.Margin = new Thickness(2);
                b.Click += new RoutedEventHandler(bDefault_Click);
                // The default button carries its parameter in Tag, where bDefault_Click reads it
                // back.
                b.Tag = ap;

                b.SetValue(Grid.RowProperty, count);
                b.SetValue(Grid.ColumnProperty, 2);
                grid.Children.Add(b);
            }

            // Column 3 toggles the parameter's IsEnabled flag; IsEnabled is compared with the
            // original on OK and saved through the repositories.
            MyFunctionCheckBox mfcb = new MyFunctionCheckBox();
            mfcb.FunctionId = DataSources.Instance.ProgramFunkcio.EszkozBeallitasEngedelyezesId;
            mfcb.VerticalAlignment = VerticalAlignment.Center;
            mfcb.HorizontalAlignment = HorizontalAlignment.Center;
            mfcb.Margin = new Thickness(1);
            mfcb.SetValue(Grid.RowProperty, count);
            mfcb.SetValue(Grid.ColumnProperty, 3);
            Binding b1 = new Binding("IsEnabled");
            b1.Source = ap;
            mfcb.SetBinding(ToggleButton.IsCheckedProperty, b1);
            grid.Children.Add(mfcb);
            mfcb.ToolTip = string.Format("Paraméter engedélyezése/letiltása");
            ToolTipService.SetShowDuration(mfcb, 30000);
            return true;
        }

        /// <summary>
        /// Adds a notification row to gErtesites: label, value editor, email and SMS checkboxes and
        /// an enable checkbox, with the same visibility and rights test as _addParameter. Unlike
        /// there, the row index is the caller's counter, and the editors are not tied to
        /// IsEditable.
        /// </summary>
        private bool _addErtesites(ParameterErtesites ap, int count)
        {
            if (!ap.IsVisible) return false;

            if (!ap.IsEnabled)
            {
                if (!DataSources.Instance.Felhasznalo.FelhasznaloCsoport.FunctionList.ContainsKey(
                    DataSources.Instance.ProgramFunkcio.EszkozBeallitasEngedelyezesId))
                {
                    return false;
                }

                if (!DataSources.Instance.Felhasznalo.FelhasznaloCsoport.FunctionList[
                    DataSources.Instance.ProgramFunkcio.EszkozBeallitasEngedelyezesId].Jog) return false;
            }

            // A row definition is added here, but the controls are placed at count, which _init
            // raises only when this method returns true.
            gErtesites.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            TextBlock tb = new TextBlock();
            tb.Foreground = Brushes.White;
            tb.MaxWidth = 300;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Text = ap.LabelName;
            tb.Margin = new Thickness(2);
            tb.FontSize = 16;
            tb.SetValue(Grid.RowProperty, count);
            gErtesites.Children.Add(tb);

            switch (ap.VisualType)
            {
                case VisualType.TextBox:
                    {
                        TextBox tbox = new TextBox();
                        tbox.Width = 300;
                        tbox.Margin = new Thickness(1);
                        tbox.SetValue(Grid.RowProperty, count);
                        tbox.SetValue(Grid.ColumnProperty, 1);

                        Binding bind = new Binding("Value");
                        bind.Source = ap;
                        tbox.SetBinding(TextBox.TextProperty, bind);

                        gErtesites.Children.Add(tbox);

                        if (!string.IsNullOrEmpty(ap.ToolTip)) tbox.ToolTip = ap.ToolTip;
                        ToolTipService.SetShowDuration(tbox, 30000);
                    }
                    break;
                case VisualType.NumBox:
                    {
                        NumBox nb = new NumBox();
                        //only not negative
                        nb.Min = 0;
                        nb.Width = 300;
                        nb.Margin = new Thickness(1);
                        nb.SetValue(Grid.RowProperty, count);
                        nb.SetValue(Grid.ColumnProperty, 1);

                        // ap was already dereferenced above, so this test is always true here.
                        if (ap != null)
                        {
                            switch (ap.ParameterType)
                            {
                                case ParameterType.Byte:
                                    nb.Max = 255;
                                    break;
                                case ParameterType.UInt16:
                                    nb.Max = 65535;
                                    break;
                                case ParameterType.UInt32:
                                    nb.Max = 4294967295;
                                    break;
                                default:
                                    nb.Max = 1000;
                                    break;
                            }
                        }

                        Binding bind = new Binding("Value");
                        bind.Source = ap;
                        nb.SetBinding(NumBox.ValueProperty, bind);

                        gErtesites.Children.Add(nb);

                        // As in _addParameter, the parameter's own bounds replace the type-based
                        // ones once the binding exists.
                        nb.Max = ap.MaxValue;
                        nb.Min = ap.MinValue;

                        if (!string.IsNullOrEmpty(ap.ToolTip)) nb.ToolTip = string.Format("{0} (Min: {1}, Max: {2})", ap.ToolTip, nb.Min, nb.Max);
                        else nb.ToolTip = string.Format("(Min: {0}, Max: {1})", nb.Min, nb.Max);

                        ToolTipService.SetShowDuration(nb, 30000);
                    }
                    break;
                case VisualType.ComboBox:
                    {
                        ComboBox cb = new ComboBox();
                        cb.Margin = new Thickness(1);
                        cb.SetValue(Grid.RowProperty, count);
                        cb.SetValue(Grid.ColumnProperty, 1);
                        cb.VerticalContentAlignment = VerticalAlignment.Center;

                        foreach (string item in ap.ComboBoxItems)
                        {
                            cb.Items.Add(item);
                        }

                        Binding bind = new Binding("Value");
                        bind.Source = ap;
                        cb.SetBinding(Selector.SelectedIndexProperty, bind);

                        gErtesites.Children.Add(cb);

                        if (!string.IsNullOrEmpty(ap.ToolTip)) cb.ToolTip = ap.ToolTip;
                        ToolTipService.SetShowDuration(cb, 30000);
                    }
                    break;
                case VisualType.CheckBox:
                    {
                        CheckBox cb = new CheckBox();
                        cb.VerticalAlignment = VerticalAlignment.Center;
                        cb.HorizontalAlignment = HorizontalAlignment.Center;
                        cb.Margin = new Thickness(1);
                        cb.SetValue(Grid.RowProperty, count);
                        cb.SetValue(Grid.ColumnProperty, 1);

                        Binding bind = new Binding("Value");
                        bind.Source = ap;
                        bind.Converter = new ConverterLongToBoolean();
                        cb.SetBinding(ToggleButton.IsCheckedProperty, bind);

                        gErtesites.Children.Add(cb);

                        if (!string.IsNullOrEmpty(ap.ToolTip)) cb.ToolTip = ap.ToolTip;
                        ToolTipService.SetShowDuration(cb, 30000);
                    }
                    break;
            }

            // Column 2 binds the email flag; bOK_Click collects the row for saving when IsEmail or
            // IsSMS differs from the original.
            CheckBox cbEmail = new CheckBox();
            cbEmail.VerticalAlignment = VerticalAlignment.Center;
            cbEmail.HorizontalAlignment = HorizontalAlignment.Center;
            cbEmail.Margin = new Thickness(1);
            cbEmail.SetValue(Grid.RowProperty, count);
            cbEmail.SetValue(Grid.ColumnProperty, 2);

            Binding bindEmail = new Binding("IsEmail");
            bindEmail.Source = ap;
            cbEmail.SetBinding(ToggleButton.IsCheckedProperty, bindEmail);

            gErtesites.Children.Add(cbEmail);

            // Column 3 binds the SMS flag, compared on OK in the same way as the email flag.
            CheckBox cbSMS = new CheckBox();
            cbSMS.VerticalAlignment = VerticalAlignment.Center;
            cbSMS.HorizontalAlignment = HorizontalAlignment.Center;
            cbSMS.Margin = new Thickness(1);
            cbSMS.SetValue(Grid.RowProperty, count);
            cbSMS.SetValue(Grid.ColumnProperty, 3);

            Binding bindSMS = new Binding("IsSMS");
            bindSMS.Source = ap;
            cbSMS.SetBinding(ToggleButton.IsCheckedProperty, bindSMS);

            gErtesites.Children.Add(cbSMS);

            // Column 4 here, because the notification grid has email and SMS columns where the
            // parameter grids have the default button.
            MyFunctionCheckBox mfcb = new MyFunctionCheckBox();
            mfcb.FunctionId = DataSources.Instance.ProgramFunkcio.EszkozBeallitasEngedelyezesId;
            mfcb.VerticalAlignment = VerticalAlignment.Center;
            mfcb.HorizontalAlignment = HorizontalAlignment.Center;
            mfcb.Margin = new Thickness(1);
            mfcb.SetValue(Grid.RowProperty, count);
            mfcb.SetValue(Grid.ColumnProperty, 4);
            Binding b1 = new Binding("IsEnabled");
            b1.Source = ap;
            mfcb.SetBinding(ToggleButton.IsCheckedProperty, b1);
            gErtesites.Children.Add(mfcb);
            mfcb.ToolTip = string.Format("Paraméter engedélyezése/letiltása");
            return true;
        }
        #endregion

        #region Action
        /// <summary>
        /// Puts the default back into the working copy, and only for editable parameters; nothing
        /// is saved until OK.
        /// </summary>
        private void bDefault_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            AParameter ap = b.Tag as AParameter;
            if (ap.IsEditable) ap.Value = ap.DefaultValue;
        }

        /// <summary>
        /// Compares the working copies with the originals and, on any difference, saves the enable
        /// flags, the PC values and the notification choices, then sends changed device values as a
        /// command. With no change at all it shows a notice and leaves the window open.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            List<AParameter> alist = new List<AParameter>();

            //Eszköz beállítások
            foreach (AParameter ap in Parameters.DictParameters.Values)
            {
                // Changed device values are not sent to the settings repository; the list only
                // decides whether the command below is sent.
                if (ap.Value != OriginalParameters.DictParameters[ap.DBName].Value) alist.Add(ap);
            }

            //Eszköz beállítások PC
            List<AParameter> alistPC = new List<AParameter>();

            if (ParametersPC != null)
            {
                foreach (AParameter ap in ParametersPC.DictParameters.Values)
                {
                    // Looking up the original by DBName assumes both dictionaries hold the same
                    // parameter names.
                    if (ap.Value != OriginalParametersPC.DictParameters[ap.DBName].Value) alistPC.Add(ap);
                }
            }

            //Eszköz beállítások engedélyezve/letiltva
            List<AParameter> alistEnabled = new List<AParameter>();

            foreach (AParameter ap in Parameters.DictParameters.Values)
            {
                // Collects only IsEnabled changes; BeallitasokSet below receives these objects and
                // not the changed values.
                if (ap.IsEnabled != OriginalParameters.DictParameters[ap.DBName].IsEnabled) alistEnabled.Add(ap);
            }

            //Eszköz beállítások PC engedélyezve/letiltva
            List<AParameter> alistPCEnabled = new List<AParameter>();

            if (ParametersPC != null)
            {
                foreach (AParameter ap in ParametersPC.DictParameters.Values)
                {
                    if (ap.IsEnabled != OriginalParametersPC.DictParameters[ap.DBName].IsEnabled) alistPCEnabled.Add(ap);
                }
            }

            //Eszköz értesítések
            List<AParameter> alistErtesitesek = new List<AParameter>();

            //Eszköz értesítések PC
            if (ParametersPC != null)
            {
                foreach (AParameter ap in ParametersPC.DictParameters.Values)
                {
                    // Group 2 holds notifications, so the cast to ParameterErtesites is assumed to
                    // succeed for every parameter in it.
                    if (ap.ParameterGroup == 2)
                    {
                        if ((ap as ParameterErtesites).IsSMS != (OriginalParametersPC[ap.DBName] as ParameterErtesites).IsSMS ||
                            (ap as ParameterErtesites).IsEmail != (OriginalParametersPC[ap.DBName] as ParameterErtesites).IsEmail)
                            alistErtesitesek.Add(ap);
                    }
                }
            }

            foreach (AParameter ap in Parameters.DictParameters.Values)
            {
                if (ap.ParameterGroup == 2)
                {
                    if ((ap as ParameterErtesites).IsSMS != (OriginalParameters[ap.DBName] as ParameterErtesites).IsSMS ||
                        (ap as ParameterErtesites).IsEmail != (OriginalParameters[ap.DBName] as ParameterErtesites).IsEmail)
                        alistErtesitesek.Add(ap);
                }
            }

            // Nothing changed: the user is told so and the window stays open.
            if (alist.Count == 0 && alistPC.Count == 0 && alistEnabled.Count == 0 && alistPCEnabled.Count == 0 && alistErtesitesek.Count == 0)
            {
                MessageBoxWindow.Show(string.Format(" Nem változtatott meg egyetlen beállítást sem! "),
                        Program.ProgramName + " - Információ", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                try
                {
                    // The repository writes run in this order and are not grouped; if one throws,
                    // the earlier ones stay written and the window closes after the error message.
                    if (alistPC.Count > 0)
                    {
                        _repoBeallitasokPC.BeallitasokPCSet(_deviceInformation.DBDevice.Id, alistPC);
                    }

                    if (alistEnabled.Count > 0)
                    {
                        _repoBeallitasok.BeallitasokSet(_deviceInformation.DBDevice.Id, alistEnabled);
                    }

                    if (alistPCEnabled.Count > 0)
                    {
                        _repoBeallitasokPC.BeallitasokPCSet(_deviceInformation.DBDevice.Id, alistPCEnabled);
                    }

                    if (alistErtesitesek.Count > 0)
                    {
                        // Notification choices are stored for the device and the logged-in user
                        // together.
                        _repoBeallitasokPC.ErtesitesBeallitasokSet(_deviceInformation.DBDevice.Id, DataSources.Instance.Felhasznalo.Id, alistErtesitesek);
                    }

                    if (alist.Count > 0)
                    {
                        // Sends the whole device parameter set, not only the changed entries,
                        // encoded as bytes turned into a hex string. The new command is stored in
                        // DataSources.Instance.DBParancsAct, and the window then switches to the
                        // status view.
                        DataSources.Instance.DBParancsAct = _repoParancs.InsertParancs(_deviceInformation.DBDevice, Command.SET_SETTINGS_ALL, Packets.GetHexStringFromByteArray(Parameters.ToBytes()));

                        _startCommandStatus("Eszköz beállítások küldése");
                    }
                    else
                    {
                        // Only database-side changes were made and no command was sent, so there
                        // is nothing to wait for.
                        Close();
                    }
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!");
                    Close();
                }
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The three handlers for the status control's buttons each hide that control, show the
        /// main grid again and close the window.
        /// </summary>
        private void bBackground_Event(object sender, RoutedEventArgs e)
        {
            _stopCommandStatus();
            Close();
        }

        private void bOk_Event(object sender, RoutedEventArgs e)
        {
            _stopCommandStatus();
            Close();
        }

        private void bCancel_Event(object sender, RoutedEventArgs e)
        {
            _stopCommandStatus();
            Close();
        }

        /// <summary>
        /// Starts tracking in the status control and swaps it in for the main grid.
        /// </summary>
        private void _startCommandStatus(string parancs, bool isValasz = false)
        {
            uccs.Start(parancs, isValasz);
            gMain.Visibility = Visibility.Hidden;
            uccs.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reverses _startCommandStatus.
        /// </summary>
        private void _stopCommandStatus()
        {
            uccs.Visibility = Visibility.Hidden;
            gMain.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Writes both working copies to an XML file under a DEVICE_PARAMETERS root that carries
        /// the device id, name and type as attributes. The edited values are exported, not the
        /// stored ones, and nothing is written if the dialog is cancelled.
        /// </summary>
        private void _exportParameters()
        {
            try
            {
                XmlExtendedDocument xdoc = new XmlExtendedDocument(false);
                XmlExtendedElement xel = (xdoc.AddNodeWithPath("DEVICE_PARAMETERS") as XmlExtendedElement);
                xel.AddNodeWithPath("@DEVICE_ID", _deviceInformation.DBDevice.Id);
                xel.AddNodeWithPath("@DEVICE_NAME", _deviceInformation.DBDevice.Nev);
                xel.AddNodeWithPath("@DEVICE_TYPE", _deviceInformation.DBDevice.EszkozTipus.Id);
                Parameters.SaveToXml(xel);
                // Assumes a PC parameter set exists, since _init has already copied it.
                ParametersPC.SaveToXml(xel);

                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = "XML documents (.xml)|*.xml";

                System.Windows.Forms.DialogResult result = dlg.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    xdoc.Save(dlg.FileName);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_exportParameters", "Hiba a beállítások exportálásakor");
            }
        }

        /// <summary>
        /// Loads an exported XML file into the working copies, but only when its DEVICE_TYPE
        /// attribute equals this device's type; the loaded values are saved only when OK is
        /// pressed.
        /// </summary>
        private void _importParameters()
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Filter = "XML File (.xml)|*.xml";
                dlg.DefaultExt = ".xml";

                System.Windows.Forms.DialogResult result = dlg.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    XmlExtendedDocument xdoc = new XmlExtendedDocument(false);
                    // With no resolver, external resources such as DTDs are not fetched while the
                    // file is loaded.
                    xdoc.XmlResolver = null;
                    xdoc.Load(dlg.FileName);

                    XmlExtendedElement xel = xdoc.DocumentElement as XmlExtendedElement;

                    string DEVICE_ID = XmlExtendedDocument.CheckAttribute(xel, "DEVICE_ID", "");
                    string DEVICE_NAME = XmlExtendedDocument.CheckAttribute(xel, "DEVICE_NAME", "");
                    string DEVICE_TYPE = XmlExtendedDocument.CheckAttribute(xel, "DEVICE_TYPE", "");

                    int device_type = 0;

                    // A missing or non-numeric type leaves device_type at 0, which matches only a
                    // device whose type id is 0.
                    Int32.TryParse(DEVICE_TYPE, out device_type);

                    if (device_type == _deviceInformation.DBDevice.EszkozTipus.Id)
                    {
                        Parameters.LoadFromXml(xel);
                        ParametersPC.LoadFromXml(xel);
                    }
                    else
                    {
                        Program.ShowWarningMessageBox("A betöltött eszköz tipusa nem azonos az aktuális eszköz tipussal!", "Figyelmeztetés");
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_importParameters", "Hiba a beállítások importálásakor");
            }
        }

        private void bImport_Click(object sender, RoutedEventArgs e)
        {
            _importParameters();
        }

        private void bExport_Click(object sender, RoutedEventArgs e)
        {
            _exportParameters();
        }
        #endregion

        #region Lekérdezés
        /// <summary>
        /// Signature of the worker-thread query, so it can run asynchronously through BeginInvoke.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();

        /// <summary>
        /// Runs _lekerdezes on a thread-pool thread and shows the progress bar;
        /// LekerdezesCallbackMethod finishes the call and closes the bar.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate ad = _lekerdezes;
            ad.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), ad);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, ("Kérem várjon"));
        }

        /// <summary>
        /// Runs on the worker thread when the query ends and hands the completion to the UI thread
        /// through Send, which blocks until the UI thread has run it.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback done = o =>
            {
                try
                {
                    IAsyncResult io = (IAsyncResult)o;
                    AsyncLekerdezesDelegate ad = (AsyncLekerdezesDelegate)io.AsyncState;
                    // EndInvoke throws again any exception that _lekerdezes threw, so query
                    // failures are logged here.
                    ad.EndInvoke(io);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                    throw ex;
                }
                finally
                {
                    // The progress bar closes whether or not the query failed.
                    Program.CloseProgressBar();
                }
            };

            try
            {
                // Send passes the rethrown exception back to this thread, where it is dropped so
                // it does not escape the worker thread.
                _context.Send(done, ar);
            }
            catch (Exception)
            {
                // Already logged on the UI thread.
            }
        }

        /// <summary>
        /// The three repository reads run on the worker thread; only the assignment of their
        /// results is marshalled to the UI thread, so the fields that _init and the bindings use
        /// are written on the UI thread.
        /// </summary>
        private void _lekerdezes()
        {
            IParameters parameters = _repoBeallitasok.BeallitasokLekerdezes(_deviceInformation.DBDevice);
            ParametersPC parametersPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(_deviceInformation.DBDevice);
            ObservableDictionary<int, DBEszkozFelhasznaloErtesites> odErtesites = _repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(_deviceInformation.DBDevice, DataSources.Instance.Felhasznalo);

            SendOrPostCallback done = o =>
            {
                try
                {
                    OriginalParameters = parameters;
                    OriginalParametersPC = parametersPC;
                    _odErtesites = odErtesites;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };

            // Send blocks the worker thread until the UI thread has made the assignments, so they
            // are done before LekerdezesCallbackMethod runs.
            _context.Send(done, null);
        }
        #endregion
    }
}
