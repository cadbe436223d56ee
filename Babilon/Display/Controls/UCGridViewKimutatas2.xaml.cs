/*
 * Hosts a configurable report view: a tab control whose table, chart, map and "Sav" tabs are each
 * built on demand when their IsTabItem… dependency property changes, plus a row of buttons and
 * date selectors. Data reaches the table through OCEntities, which the grid's ItemsSource is bound
 * to, and the columns come from ListColumnHeaderItem. Button clicks, pager changes and
 * double-clicks do no loading themselves; they raise events for the owner. Before RefreshEvent is
 * raised, the month and time-interval selectors write their chosen range into the shared _fdt
 * filter. An optional one-second WinForms timer repeats the refresh at the interval picked in
 * cbAutomaticRefresh, and Dispose writes the grid's current column widths and order back into
 * ListColumnHeaderItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Interaction logic for UCGridViewKimutatas2.xaml
    /// </summary>
    public partial class UCGridViewKimutatas2 : UserControl, IDisposable
    {
        #region Destructor

        /// <summary>
        /// Tears the control down in a fixed order. Grid properties are saved first, because
        /// SaveGridProperties needs dataGrid and this method sets it to null a few lines later. The
        /// timer is stopped and its Tick handler is removed before it is disposed, so no tick can
        /// reach a control whose parts are already cleared.
        /// </summary>
        public virtual void Dispose()
        {
            // Must stay ahead of the line that sets dataGrid to null; otherwise SaveGridProperties
            // returns early and the user's column widths and order are not stored.
            this.SaveGridProperties();

            ListColumnHeaderItem.Clear();
            OCEntities.Clear();
            this.dataGrid = null;

            this.ucSav = null;
            if (webBrowser1 != null)
            {
                this.webBrowser1.Dispose();
                this.webBrowser1 = null;
            }
            if (ucChart != null)
            {
                this.ucChart.Dispose();
                this.ucChart = null;
            }
            if (Timer != null)
            {
                Timer.Stop();
                Timer.Tick -= _timer_Tick;
                Timer.Dispose();
            }
        }

        #endregion Destructor

        protected string _ucName = "";
        /// <summary>
        /// Date filter object that _refreshDateTimeFilter and
        /// _refreshDateTimeFilterFromMonthSelector write into. It has to be assigned before either
        /// selector is visible and a refresh or selection change runs.
        /// </summary>
        protected FilterDateTime _fdt;

        /// <summary>
        /// Created only by the IsTabItemTablazatVisible callback and null until then.
        /// ListColumnHeaderItem, SaveGridProperties, export, edit and refresh all work on it.
        /// </summary>
        protected DataGrid dataGrid;
        public Chart ucChart;
        public System.Windows.Controls.WebBrowser webBrowser1;
        public UCSav ucSav;

        /// <summary>
        /// One whole-month range per month-selector entry. Index 0 is the current month by server
        /// time, and each later index is one month earlier.
        /// </summary>
        private List<FilterDateTime> _listMunkaidoFilter;
        /// <summary>
        /// The 13 month ranges used by the time-interval selector after its fixed presets. Entry 0
        /// is the current month.
        /// </summary>
        private List<FilterDateTime> _listTimeIntervalSelectorFilter;
        private TimeSpan _tsTimeIntervalFilter = new TimeSpan();

        /// <summary>
        /// When true, DataGrid_LoadingRow writes a 1-based row number into each row header.
        /// </summary>
        private bool _isShowRowHeader;

        /// <summary>
        /// Created by _initTimer only once CBAutomaticRefreshFunctionId becomes positive. It stays
        /// null otherwise, and Dispose checks for that.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        /// <summary>
        /// The time after which the next tick may refresh. Each automatic refresh moves it forward
        /// by the interval chosen in cbAutomaticRefresh.
        /// </summary>
        private DateTime _lastRefreshTime;
        /// <summary>
        /// Set while a manual refresh or a pager change runs, so that _timer_Tick skips a tick that
        /// falls inside that work.
        /// </summary>
        private bool _isRefreshing;

        public TimeSpan TSTimeIntervalFilter
        {
            get { return _tsTimeIntervalFilter; }
        }

        public bool IsShowRowHeader
        {
            get { return _isShowRowHeader; }
            set { _isShowRowHeader = value; }
        }

        public System.Windows.Forms.Timer Timer
        {
            get { return _timer; }
        }

        #region Constructor

        /// <summary>
        /// The XAML parts have to exist before anything here touches ucKezelesButtons or
        /// cbTimeIntervalSelector, so InitializeComponent comes first.
        /// </summary>
        public UCGridViewKimutatas2()
        {
            InitializeComponent();

            _tsTimeIntervalFilter = new TimeSpan();

            // Lets XAML bindings that have no explicit source resolve against this control's own
            // dependency properties.
            this.DataContext = this;

            // The new / edit buttons follow IsNewVisible / IsEditVisible; the grid has no delete.
            this.ucKezelesButtons.bNew.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("IsNewVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.ucKezelesButtons.bEdit.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("IsEditVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.ucKezelesButtons.bDelete.Visibility = Visibility.Collapsed;

            // Index 0 is the mode in which _refreshDateTimeFilter leaves _fdt editable (IsEnabled
            // true) rather than filling in a preset range.
            this.cbTimeIntervalSelector.SelectedIndex = 0;
        }

        #endregion Constructor

        public DataGrid DataGrid
        {
            get { return this.dataGrid; }
        }

        // Using a DependencyProperty as the backing store for ListColumnHeaderItem.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ListColumnHeaderItemProperty =
            DependencyProperty.Register("ListColumnHeaderItem", typeof(Dictionary<string, ColumnHeaderItem>), typeof(UCGridViewKimutatas2),
            new PropertyMetadata(new Dictionary<string, ColumnHeaderItem>(), ListColumnHeaderItem_OnPropertyChanged));

        /// <summary>
        /// Assigning a new dictionary rebuilds every grid column, so dataGrid must already exist.
        /// IsTabItemTablazatVisible has to be set before this property. Values are enumerated in
        /// dictionary order, and SaveGridProperties later writes back by that same position.
        /// </summary>
        public Dictionary<string, ColumnHeaderItem> ListColumnHeaderItem
        {
            get { return (Dictionary<string, ColumnHeaderItem>)GetValue(ListColumnHeaderItemProperty); }
            set { SetValue(ListColumnHeaderItemProperty, value); }
        }

        /// <summary>
        /// Rebuilds the grid columns in two passes. The first creates one column per
        /// ColumnHeaderItem, in dictionary order. The second sorts the items by Index and applies
        /// the saved display order. It also clears wpFilter.
        /// </summary>
        private static void ListColumnHeaderItem_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCGridViewKimutatas2 uc = d as UCGridViewKimutatas2;

            Dictionary<string, ColumnHeaderItem> value = e.NewValue as Dictionary<string, ColumnHeaderItem>;

            // Clears existing columns before adding new ones, so assigning the dictionary twice
            // does not duplicate columns.
            uc.dataGrid.Columns.Clear();
            uc.wpFilter.Children.Clear();

            int index;
            index = 0;

            // Columns are added in the order of value.Values. This positional order is what
            // SaveGridProperties relies on, because changing DisplayIndex later does not move
            // columns within the Columns collection.
            foreach (ColumnHeaderItem chi in value.Values)
            {
                DataGridColumn col = null;

                switch (chi.ColumnHeaderItemVisualType)
                {
                    // An image column shows the bound PropertyPath value as an Image source at a
                    // fixed height of 20. Every other visual type falls to the default text
                    // column.
                    case ColumnHeaderItemVisualType.Image:
                        {
                            col = new DataGridTemplateColumn();
                            col.Header = chi.HeaderNev;
                            DataTemplate cellTemplate = new DataTemplate();

                            FrameworkElementFactory image = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
                            image.SetBinding(System.Windows.Controls.Image.SourceProperty, new System.Windows.Data.Binding(chi.PropertyPath));
                            image.SetValue(System.Windows.Controls.Image.HeightProperty, 20.0);

                            cellTemplate.VisualTree = image;

                            ((DataGridTemplateColumn)col).CellTemplate = cellTemplate;

                            if (!chi.IsEnabled) col.Visibility = Visibility.Hidden;
                            // A negative Width keeps the grid-wide Auto column width set when the
                            // table tab is built. Any value of 0 or more becomes a fixed pixel
                            // width.
                            if (chi.Width >= 0) col.Width = chi.Width;
                            break;
                        }
                    default:
                        {
                            col = new DataGridTextColumn { Header = chi.HeaderNev, Binding = new System.Windows.Data.Binding(chi.PropertyPath) };
                            if (!string.IsNullOrEmpty(chi.StringFormat))
                                ((DataGridTextColumn)col).Binding.StringFormat = chi.StringFormat;
                            if (!chi.IsEnabled) col.Visibility = Visibility.Hidden;
                            if (chi.Width >= 0) col.Width = chi.Width;

                            // The alignment is applied through the cell TextBlock's style, so it
                            // affects only how cell text sits and not the header.
                            Style alignStyle = new Style(typeof(TextBlock));
                            alignStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, chi.HorizontalAlignment));

                            (col as DataGridTextColumn).ElementStyle = alignStyle;
                            break;
                        }
                }

                uc.dataGrid.Columns.Add(col);

                index++;
            }

            //oszlopok sorrendjének beállítása
            List<ColumnHeaderItem> listOrderColumns = new List<ColumnHeaderItem>();
            // Insertion sort by Index into listOrderColumns. Each item goes in front of the first
            // existing item with a strictly larger Index, so items with equal Index keep their
            // dictionary order.
            int i = 0;

            foreach (ColumnHeaderItem chi in value.Values)
            {
                i = 0;
                foreach (ColumnHeaderItem ch in listOrderColumns)
                {
                    if (chi.Index < ch.Index)
                    {
                        break;
                    }
                    i++;
                }
                listOrderColumns.Insert(i, chi);
            }

            i = 0;

            // Items with a saved Index of 0 or more get that value as the matching column's
            // DisplayIndex. Items still at -1 sort first and are numbered 0, 1, … in turn. For
            // Index values [2, -1, 0], the sorted order is -1, 0, 2. The -1 item gets Index 0, and
            // the others set DisplayIndex 0 and 2.
            foreach (ColumnHeaderItem chi in listOrderColumns)
            {
                if (chi.Index > -1)
                {
                    foreach (var cols in uc.dataGrid.Columns)
                    {
                        // Columns are matched by header text, so when two items share a HeaderNev
                        // only the first such column receives a display index.
                        if (chi.HeaderNev == cols.Header.ToString())
                        {
                            cols.DisplayIndex = chi.Index;
                            break;
                        }
                    }
                }
                else
                {
                    chi.Index = i++;
                }
            }
        }

        /// <summary>
        /// The grid's ItemsSource is bound to this collection. Init and Dispose clear it in place
        /// rather than replacing it, so the binding keeps pointing at the same collection.
        /// </summary>
        public ObservableCollection<object> OCEntities
        {
            get { return (ObservableCollection<object>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<object>), typeof(UCGridViewKimutatas2), new PropertyMetadata(new ObservableCollection<object>()));

        /// <summary>
        /// Read only once, at the moment the table tab is built. When false, an item-count footer
        /// is added under the grid. It therefore has to be set before IsTabItemTablazatVisible to
        /// have any effect.
        /// </summary>
        public bool IsDataPagerVisible
        {
            get { return (bool)GetValue(IsDataPagerVisibleProperty); }
            set { SetValue(IsDataPagerVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsDataPagerVisibleProperty =
            DependencyProperty.Register("IsDataPagerVisible", typeof(bool), typeof(UCGridViewKimutatas2), new PropertyMetadata(false));

        /// <summary>
        /// Used only in the export prompt, to tell the user how many items a full export would
        /// include.
        /// </summary>
        public int ItemsCount
        {
            get { return (int)GetValue(ItemsCountProperty); }
            set { SetValue(ItemsCountProperty, value); }
        }

        public static readonly DependencyProperty ItemsCountProperty =
            DependencyProperty.Register("ItemsCount", typeof(int), typeof(UCGridViewKimutatas2), new PropertyMetadata(0));

        public Brush LabelsForeground
        {
            get { return (Brush)GetValue(LabelsForegroundProperty); }
            set { SetValue(LabelsForegroundProperty, value); }
        }

        public static readonly DependencyProperty LabelsForegroundProperty =
            DependencyProperty.Register("LabelsForeground", typeof(Brush), typeof(UCGridViewKimutatas2), new PropertyMetadata(Brushes.White));

        public DataGridSelectionMode SelectionMode
        {
            get { return (DataGridSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(DataGridSelectionMode), typeof(UCGridViewKimutatas2), new PropertyMetadata(DataGridSelectionMode.Single));

        public bool IsTabItemTablazatVisible
        {
            get { return (bool)GetValue(IsTabItemTablazatVisibleProperty); }
            set { SetValue(IsTabItemTablazatVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsTabItemTablazatVisibleProperty =
            DependencyProperty.Register("IsTabItemTablazatVisible", typeof(bool), typeof(UCGridViewKimutatas2),
            new PropertyMetadata(false, IsTabItemTablazatVisible_OnPropertyChanged));

        /// <summary>
        /// Builds the table tab: a two-row grid with the DataGrid on top and, when the pager is not
        /// visible, an "Elemszám" count footer underneath. The new value is not read, so every
        /// change of the property appends another tab.
        /// </summary>
        private static void IsTabItemTablazatVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCGridViewKimutatas2 uc = d as UCGridViewKimutatas2;

            TabItem tabItem = new TabItem();
            // Both icon URIs are resolved relative to Application.Current.MainWindow, so a main
            // window must exist when this runs. Header holds the normal icon and Tag the selected
            // one, and _changeTabItemIcon swaps the two.
            tabItem.Header = new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Grid.png"));
            tabItem.Tag = new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/GridSelected.png"));

            Grid g = new Grid();
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            // The grid is read-only, selects whole rows and sizes columns to content. Its handlers
            // for row loading, double-click and selection are attached here because the grid is
            // created in code and not in XAML.
            uc.dataGrid = new DataGrid();
            uc.dataGrid.Margin = new Thickness(0);
            uc.dataGrid.LoadingRow += uc.DataGrid_LoadingRow;
            uc.dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
            uc.dataGrid.ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Auto);
            uc.dataGrid.MouseDoubleClick += uc.dataGrid_MouseDoubleClick;
            uc.dataGrid.SelectionChanged += uc.dataGrid_SelectionChanged;
            uc.dataGrid.IsReadOnly = true;
            // Columns come only from ListColumnHeaderItem. With automatic generation on, the grid
            // would also add a column for every property of the entities.
            uc.dataGrid.AutoGenerateColumns = false;

            System.Windows.Data.Binding b = new System.Windows.Data.Binding("OCEntities");
            b.Source = uc;
            uc.dataGrid.SetBinding(DataGrid.ItemsSourceProperty, b);

            // SelectionMode is bound rather than copied, so later changes to the control's
            // SelectionMode reach the grid.
            b = new System.Windows.Data.Binding("SelectionMode");
            b.Source = uc;
            uc.dataGrid.SetBinding(DataGrid.SelectionModeProperty, b);

            g.Children.Add(uc.dataGrid);

            if (!uc.IsDataPagerVisible)
            {
                StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
                sp.SetValue(Grid.RowProperty, 1);

                Label l = new Label() { Content = "Elemszám: " };

                Label l2 = new Label();
                // The footer follows DataGrid.Items.Count, which is the number of rows currently
                // in the grid, not ItemsCount.
                System.Windows.Data.Binding bElemszamFelirat = new System.Windows.Data.Binding("DataGrid.Items.Count");
                bElemszamFelirat.Source = uc;
                l2.SetBinding(Label.ContentProperty, bElemszamFelirat);

                System.Windows.Data.Binding bLabelsForegroundFelirat = new System.Windows.Data.Binding("LabelsForeground");
                bLabelsForegroundFelirat.Source = uc;
                l.SetBinding(Label.ForegroundProperty, bLabelsForegroundFelirat);
                l2.SetBinding(Label.ForegroundProperty, bLabelsForegroundFelirat);

                sp.Children.Add(l);
                sp.Children.Add(l2);

                g.Children.Add(sp);
            }

            tabItem.Content = g;

            uc.tc.Items.Add(tabItem);
            // Called after every tab is added, so the header strip is hidden while there is
            // exactly one tab and shown once a second tab appears.
            uc._hideTabItem();
        }

        public bool IsTabItemChartVisible
        {
            get { return (bool)GetValue(IsTabItemChartVisibleProperty); }
            set { SetValue(IsTabItemChartVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsTabItemChartVisibleProperty =
            DependencyProperty.Register("IsTabItemChartVisible", typeof(bool), typeof(UCGridViewKimutatas2),
            new PropertyMetadata(false, IsTabItemChartVisible_OnPropertyChanged));

        /// <summary>
        /// Builds the chart tab and keeps the Chart in ucChart, so Init can reset it and Dispose
        /// can dispose it. As with the table tab, each change of the property adds a tab.
        /// </summary>
        private static void IsTabItemChartVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCGridViewKimutatas2 uc = d as UCGridViewKimutatas2;

            TabItem tabItem = new TabItem();
            tabItem.Header = new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Chart.png"));
            tabItem.Tag = new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/ChartSelected.png"));

            uc.ucChart = new Chart() { ChartTitle = "Eszköz napló adatok", IsClearingFirstDatas = false };
            uc.ucChart.Margin = new Thickness(0);
            uc.ucChart.MaxPointsCount = 100;
            uc.ucChart.Background = Brushes.MintCream;

            tabItem.Content = uc.ucChart;

            uc.tc.Items.Add(tabItem);
            uc._hideTabItem();
        }

        public bool IsTabItemMapVisible
        {
            get { return (bool)GetValue(IsTabItemMapVisibleProperty); }
            set { SetValue(IsTabItemMapVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsTabItemMapVisibleProperty =
            DependencyProperty.Register("IsTabItemMapVisible", typeof(bool), typeof(UCGridViewKimutatas2),
            new PropertyMetadata(false, IsTabItemMapVisible_OnPropertyChanged));

        /// <summary>
        /// Builds the map tab around a WebBrowser kept in webBrowser1, which Dispose releases. Each
        /// change of the property adds a tab.
        /// </summary>
        private static void IsTabItemMapVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCGridViewKimutatas2 uc = d as UCGridViewKimutatas2;

            TabItem tabItem = new TabItem();
            tabItem.Header = new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Map.png"));
            tabItem.Tag = new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/MapSelected.png"));

            uc.webBrowser1 = new System.Windows.Controls.WebBrowser();
            uc.webBrowser1.Margin = new Thickness(0);

            tabItem.Content = uc.webBrowser1;

            uc.tc.Items.Add(tabItem);
            uc._hideTabItem();
        }

        public bool IsTabItemSavVisible
        {
            get { return (bool)GetValue(IsTabItemSavVisibleProperty); }
            set { SetValue(IsTabItemSavVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsTabItemSavVisibleProperty =
            DependencyProperty.Register("IsTabItemSavVisible", typeof(bool), typeof(UCGridViewKimutatas2),
            new PropertyMetadata(false, IsTabItemSavVisible_OnPropertyChanged));

        /// <summary>
        /// Builds the "Sav" tab around a new UCSav kept in ucSav, which Init clears. Each change of
        /// the property adds a tab.
        /// </summary>
        private static void IsTabItemSavVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCGridViewKimutatas2 uc = d as UCGridViewKimutatas2;

            TabItem tabItem = new TabItem();
            tabItem.Header = new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Sav.png"));
            tabItem.Tag = new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/SavSelected.png"));

            uc.ucSav = new UCSav();
            uc.ucSav.Margin = new Thickness(0);

            tabItem.Content = uc.ucSav;

            uc.tc.Items.Add(tabItem);
            uc._hideTabItem();
        }

        #region Button Settings

        public bool IsRefreshVisible
        {
            get { return (bool)GetValue(IsRefreshVisibleProperty); }
            set { SetValue(IsRefreshVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsRefreshVisibleProperty =
            DependencyProperty.Register("IsRefreshVisible", typeof(bool), typeof(UCGridViewKimutatas2), new PropertyMetadata(true));

        public string RefreshButtonToolTip
        {
            get { return (string)GetValue(RefreshButtonToolTipProperty); }
            set { SetValue(RefreshButtonToolTipProperty, value); }
        }

        public static readonly DependencyProperty RefreshButtonToolTipProperty =
            DependencyProperty.Register("RefreshButtonToolTip", typeof(string), typeof(UCGridViewKimutatas2), new PropertyMetadata("Frissítés"));

        public bool IsExportVisible
        {
            get { return (bool)GetValue(IsExportVisibleProperty); }
            set { SetValue(IsExportVisibleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsExportVisible.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsExportVisibleProperty =
            DependencyProperty.Register("IsExportVisible", typeof(bool), typeof(UCGridViewKimutatas2), new PropertyMetadata(true));

        public bool IsNewVisible
        {
            get { return (bool)GetValue(IsNewVisibleProperty); }
            set { SetValue(IsNewVisibleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsNewVisible.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsNewVisibleProperty =
            DependencyProperty.Register("IsNewVisible", typeof(bool), typeof(UCGridViewKimutatas2), new PropertyMetadata(false));

        public bool IsEditVisible
        {
            get { return (bool)GetValue(IsEditVisibleProperty); }
            set { SetValue(IsEditVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsEditVisibleProperty =
            DependencyProperty.Register("IsEditVisible", typeof(bool), typeof(UCGridViewKimutatas2),
            new PropertyMetadata(false));

        public bool IsExtraButton1Visible
        {
            get { return (bool)GetValue(IsExtraButton1VisibleProperty); }
            set { SetValue(IsExtraButton1VisibleProperty, value); }
        }

        public static readonly DependencyProperty IsExtraButton1VisibleProperty =
            DependencyProperty.Register("IsExtraButton1Visible", typeof(bool), typeof(UCGridViewKimutatas2), new PropertyMetadata(false));

        public string ExtraButton1ToolTip
        {
            get { return (string)GetValue(ExtraButton1ToolTipProperty); }
            set { SetValue(ExtraButton1ToolTipProperty, value); }
        }

        public static readonly DependencyProperty ExtraButton1ToolTipProperty =
            DependencyProperty.Register("ExtraButton1ToolTip", typeof(string), typeof(UCGridViewKimutatas2), new PropertyMetadata(""));

        public ImageSource ExtraButton1Source
        {
            get { return (ImageSource)GetValue(ExtraButton1SourceProperty); }
            set { SetValue(ExtraButton1SourceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ExtraButton1Source.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ExtraButton1SourceProperty =
            DependencyProperty.Register("ExtraButton1Source", typeof(ImageSource), typeof(UCGridViewKimutatas2), new PropertyMetadata(null));

        public bool IsExtraButton2Visible
        {
            get { return (bool)GetValue(IsExtraButton2VisibleProperty); }
            set { SetValue(IsExtraButton2VisibleProperty, value); }
        }

        public static readonly DependencyProperty IsExtraButton2VisibleProperty =
            DependencyProperty.Register("IsExtraButton2Visible", typeof(bool), typeof(UCGridViewKimutatas2), new PropertyMetadata(false));

        public string ExtraButton2ToolTip
        {
            get { return (string)GetValue(ExtraButton2ToolTipProperty); }
            set { SetValue(ExtraButton2ToolTipProperty, value); }
        }

        public static readonly DependencyProperty ExtraButton2ToolTipProperty =
            DependencyProperty.Register("ExtraButton2ToolTip", typeof(string), typeof(UCGridViewKimutatas2), new PropertyMetadata(""));

        public ImageSource ExtraButton2Source
        {
            get { return (ImageSource)GetValue(ExtraButton2SourceProperty); }
            set { SetValue(ExtraButton2SourceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ExtraButton2Source.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ExtraButton2SourceProperty =
            DependencyProperty.Register("ExtraButton2Source", typeof(ImageSource), typeof(UCGridViewKimutatas2), new PropertyMetadata(null));

        public bool IsMonthSelectorVisible
        {
            get { return (bool)GetValue(IsMonthSelectorVisibleProperty); }
            set { SetValue(IsMonthSelectorVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsMonthSelectorVisibleProperty =
            DependencyProperty.Register("IsMonthSelectorVisible", typeof(bool), typeof(UCGridViewKimutatas2), new PropertyMetadata(false, IsMonthSelectorVisible_OnPropertyChanged));

        /// <summary>
        /// Fills the month selector each time the property becomes true. Setting it to false leaves
        /// the selector's items as they are.
        /// </summary>
        private static void IsMonthSelectorVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCGridViewKimutatas2 uc = d as UCGridViewKimutatas2;

            if ((bool)e.NewValue)
            {
                uc._initMonthSelector();
            }
        }

        public bool IsTimeIntervalSelectorVisible
        {
            get { return (bool)GetValue(IsTimeIntervalSelectorVisibleProperty); }
            set { SetValue(IsTimeIntervalSelectorVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsTimeIntervalSelectorVisibleProperty =
            DependencyProperty.Register("IsTimeIntervalSelectorVisible", typeof(bool), typeof(UCGridViewKimutatas2), new PropertyMetadata(false, IsTimeIntervalSelectorVisible_OnPropertyChanged));

        /// <summary>
        /// Fills the time-interval month list each time the property becomes true. The fixed
        /// presets ahead of those months are not added here.
        /// </summary>
        private static void IsTimeIntervalSelectorVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCGridViewKimutatas2 uc = d as UCGridViewKimutatas2;

            if ((bool)e.NewValue)
            {
                uc._initTimeIntervalSelector();
            }
        }

        public bool IsTimeIntervalFilterSelectorVisible
        {
            get { return (bool)GetValue(IsTimeIntervalFilterSelectorVisibleProperty); }
            set { SetValue(IsTimeIntervalFilterSelectorVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsTimeIntervalFilterSelectorVisibleProperty =
            DependencyProperty.Register("IsTimeIntervalFilterSelectorVisible", typeof(bool), typeof(UCGridViewKimutatas2), new PropertyMetadata(false));

        public int CBAutomaticRefreshFunctionId
        {
            get { return (int)GetValue(CBAutomaticRefreshFunctionIdProperty); }
            set { SetValue(CBAutomaticRefreshFunctionIdProperty, value); }
        }

        public static readonly DependencyProperty CBAutomaticRefreshFunctionIdProperty =
            DependencyProperty.Register("CBAutomaticRefreshFunctionId", typeof(int), typeof(UCGridViewKimutatas2), new PropertyMetadata(-1, CBAutomaticRefreshFunctionId_OnPropertyChanged));

        /// <summary>
        /// Only a value above 0 starts the timer. Because _initTimer checks for an existing timer,
        /// later changes never create a second one, and a change to 0 or below does not stop it.
        /// </summary>
        private static void CBAutomaticRefreshFunctionId_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCGridViewKimutatas2 uc = d as UCGridViewKimutatas2;

            if ((int)e.NewValue > 0)
            {
                uc._initTimer();
            }
        }

        /// <summary>
        /// The timer ticks every 1000 ms, but a tick only refreshes once _lastRefreshTime has
        /// passed. The refresh interval therefore comes from cbAutomaticRefresh and not from the
        /// tick rate.
        /// </summary>
        void _initTimer()
        {
            if (_timer == null)
            {
                _timer = new System.Windows.Forms.Timer();
                _timer.Interval = 1000;
                _timer.Tick += _timer_Tick;

                // Sets the first deadline one second ahead, so the earliest automatic refresh can
                // happen on the second tick.
                _lastRefreshTime = DateTime.Now.AddSeconds(1);

                _timer.Start();
            }
        }

        /// <summary>
        /// Runs on each timer tick. Once the deadline has passed, and no refresh is running and
        /// auto-refresh is on, it refreshes and then sets the next deadline. Exceptions are logged
        /// and not rethrown, so the timer keeps running.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_lastRefreshTime < DateTime.Now)
                {
                    // Selector index 0 means auto-refresh is off. Returning here leaves the
                    // deadline unchanged, so switching auto-refresh on makes the next tick refresh
                    // at once.
                    if (_isRefreshing || cbAutomaticRefresh.SelectedIndex < 1)
                        return;

                    refresh_OnClick(this, null);

                    // Maps selector index to delay: 1 gives 5 s, 2 gives 10 s, 3 gives 30 s and 4
                    // gives 60 s. Any higher index leaves the deadline in the past, so every
                    // following tick refreshes again.
                    switch (cbAutomaticRefresh.SelectedIndex)
                    {
                        case 1:
                            this._lastRefreshTime = DateTime.Now.AddSeconds(5);
                            break;
                        case 2:
                            this._lastRefreshTime = DateTime.Now.AddSeconds(10);
                            break;
                        case 3:
                            this._lastRefreshTime = DateTime.Now.AddSeconds(30);
                            break;
                        case 4:
                            this._lastRefreshTime = DateTime.Now.AddSeconds(60);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_timer_Tick", "Hiba az UCGridView timerében");
            }
        }

        /// <summary>
        /// With a single tab, its header is hidden and only its content shows. With two or more
        /// tabs, every header is made visible again.
        /// </summary>
        void _hideTabItem()
        {
            if (tc.Items.Count == 1)
            {
                ((TabItem)tc.Items[0]).Visibility = Visibility.Hidden;
            }
            else
            {
                foreach (TabItem tabItem in tc.Items)
                {
                    tabItem.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Builds 18 month entries going back from the current server month. Each entry becomes a
        /// combo item labelled with the year and abbreviated month name, and a range from the first
        /// to the last day of that month, both at midnight. The first item is then selected.
        /// </summary>
        void _initMonthSelector()
        {
            _listMunkaidoFilter = new List<FilterDateTime>();

            DateTime dt = DateTimeServer.Instance.DTNow;

            for (int i = 0; i < 18; i++)
            {
                FilterDateTime fdt = new FilterDateTime();
                fdt.MettolDatum = new DateTime(dt.Year, dt.Month, 1, 0, 0, 0);
                // DaysInMonth gives the last day, for example 29 for February of a leap year or 30
                // for April. Only the dates are set here; the time parts are left as
                // FilterDateTime provides them.
                fdt.MeddigDatum = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month), 0, 0, 0);

                _listMunkaidoFilter.Add(fdt);

                cbMonthSelector.Items.Add(string.Format("{0}. {1}", dt.Year, dt.ToString("MMM")));

                int year = dt.Year;
                int month = dt.Month;

                // Steps back one month, wrapping January to December of the year before. The day
                // is reset to 1 so the new date is valid for every month.
                if (month == 1)
                {
                    month = 12;
                    year -= 1;
                }
                else
                {
                    month -= 1;
                }

                dt = new DateTime(year, month, 1, 0, 0, 0);
            }

            cbMonthSelector.SelectedIndex = 0;
        }

        /// <summary>
        /// Same month-stepping as _initMonthSelector, but for 13 months and without changing the
        /// selection. The items are appended after whatever entries the combo already has.
        /// </summary>
        void _initTimeIntervalSelector()
        {
            _listTimeIntervalSelectorFilter = new List<FilterDateTime>();

            DateTime dt = DateTimeServer.Instance.DTNow;

            for (int i = 0; i < 13; i++)
            {
                FilterDateTime fdt = new FilterDateTime();
                fdt.MettolDatum = new DateTime(dt.Year, dt.Month, 1, 0, 0, 0);
                fdt.MeddigDatum = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month), 0, 0, 0);

                _listTimeIntervalSelectorFilter.Add(fdt);

                cbTimeIntervalSelector.Items.Add(string.Format("{0}. {1}", dt.Year, dt.ToString("MMM")));

                int year = dt.Year;
                int month = dt.Month;

                if (month == 1)
                {
                    month = 12;
                    year -= 1;
                }
                else
                {
                    month -= 1;
                }

                dt = new DateTime(year, month, 1, 0, 0, 0);
            }
        }

        void cbMonthSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _refreshDateTimeFilterFromMonthSelector();
        }

        void cbTimeIntervalSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _refreshDateTimeFilter();
        }

        /// <summary>
        /// Turns the time-interval selection into the _fdt range. Index 0 or -1 leaves the filter
        /// user-editable. Indexes 1 to 10 are fixed presets computed from the local clock. From
        /// index 11 on, entries map to _listTimeIntervalSelectorFilter[index - 11]. It does nothing
        /// while the combo is not visible.
        /// </summary>
        public void _refreshDateTimeFilter()
        {
            if (cbTimeIntervalSelector.Visibility != Visibility.Visible)
                return;

            int index = cbTimeIntervalSelector.SelectedIndex;
            if (index < 1)
            {
                _fdt.IsEnabled = true;
            }
            else
            {
                // Shifts so that preset 0 is combo index 1. Month entries then start at shifted
                // index 10, which the default branch turns into list index 0.
                index -= 1;

                _fdt.IsEnabled = false;

                switch (index)
                {
                    // Presets 0 to 5 are rolling windows ending now: the last 10 minutes, 1 h, 6
                    // h, 12 h, 24 h and 48 h. Date and time parts are both taken from the same
                    // computed instant.
                    case 0:
                        DateTime dt = DateTime.Now.AddMinutes(-10);
                        _fdt.MettolDatum = dt;
                        _fdt.MettolIdo = dt.TimeOfDay;
                        _fdt.MeddigDatum = DateTime.Now;
                        _fdt.MeddigIdo = DateTime.Now.TimeOfDay;
                        break;
                    case 1:
                        dt = DateTime.Now.AddHours(-1);
                        _fdt.MettolDatum = dt;
                        _fdt.MettolIdo = dt.TimeOfDay;
                        _fdt.MeddigDatum = DateTime.Now;
                        _fdt.MeddigIdo = DateTime.Now.TimeOfDay;
                        break;
                    case 2:
                        dt = DateTime.Now.AddHours(-6);
                        _fdt.MettolDatum = dt;
                        _fdt.MettolIdo = dt.TimeOfDay;
                        _fdt.MeddigDatum = DateTime.Now;
                        _fdt.MeddigIdo = DateTime.Now.TimeOfDay;
                        break;
                    case 3:
                        dt = DateTime.Now.AddHours(-12);
                        _fdt.MettolDatum = dt;
                        _fdt.MettolIdo = dt.TimeOfDay;
                        _fdt.MeddigDatum = DateTime.Now;
                        _fdt.MeddigIdo = DateTime.Now.TimeOfDay;
                        break;
                    case 4:
                        dt = DateTime.Now.AddHours(-24);
                        _fdt.MettolDatum = dt;
                        _fdt.MettolIdo = dt.TimeOfDay;
                        _fdt.MeddigDatum = DateTime.Now;
                        _fdt.MeddigIdo = DateTime.Now.TimeOfDay;
                        break;
                    case 5:
                        dt = DateTime.Now.AddHours(-48);
                        _fdt.MettolDatum = dt;
                        _fdt.MettolIdo = dt.TimeOfDay;
                        _fdt.MeddigDatum = DateTime.Now;
                        _fdt.MeddigIdo = DateTime.Now.TimeOfDay;
                        break;
                    // Presets 6 and 7 cover a whole calendar day, today and yesterday, from
                    // 00:00:00 to 23:59:59.
                    case 6:
                        _fdt.MettolDatum = DateTime.Now;
                        _fdt.MettolIdo = new TimeSpan(0, 0, 0);
                        _fdt.MeddigDatum = DateTime.Now;
                        _fdt.MeddigIdo = new TimeSpan(23, 59, 59);
                        break;
                    case 7:
                        _fdt.MettolDatum = DateTime.Now.AddDays(-1);
                        _fdt.MettolIdo = new TimeSpan(0, 0, 0);
                        _fdt.MeddigDatum = DateTime.Now.AddDays(-1);
                        _fdt.MeddigIdo = new TimeSpan(23, 59, 59);
                        break;
                    // DayOfWeek counts Sunday as 0, so subtracting 1 and turning -1 into 6 gives
                    // the number of days since Monday. On a Wednesday, day is 2, so the range runs
                    // from two days back (Monday) to four days ahead (Sunday). On a Sunday, day is
                    // 6, so it runs from Monday six days back to today.
                    case 8:
                        int day = (int)DateTime.Now.DayOfWeek - 1;
                        if (day < 0) day = 6;
                        DateTime mettolDatum = DateTime.Now.AddDays(-day);
                        _fdt.MettolDatum = mettolDatum;
                        _fdt.MettolIdo = new TimeSpan(0, 0, 0);
                        _fdt.MeddigDatum = DateTime.Now.AddDays(6 - day);
                        _fdt.MeddigIdo = new TimeSpan(23, 59, 59);
                        break;
                    // The previous week: dt2 is this week's Monday, so the range runs from dt2
                    // minus 7 days (last Monday) to dt2 minus 1 day (last Sunday), covering full
                    // days.
                    case 9:
                        day = (int)DateTime.Now.DayOfWeek - 1;
                        if (day < 0) day = 6;
                        DateTime dt2 = DateTime.Now.AddDays(-day);
                        _fdt.MettolDatum = dt2.AddDays(-7);
                        _fdt.MettolIdo = new TimeSpan(0, 0, 0);
                        _fdt.MeddigDatum = dt2.AddDays(-1);
                        _fdt.MeddigIdo = new TimeSpan(23, 59, 59);
                        break;
                    // Copies one of the month ranges built by _initTimeIntervalSelector. The combo
                    // must hold its month entries right after the ten presets for these indexes to
                    // match.
                    default:
                        FilterDateTime fdt = _listTimeIntervalSelectorFilter[index - 10];
                        _fdt.IsEnabled = false;

                        _fdt.MettolDatum = fdt.MettolDatum;
                        _fdt.MettolIdo = fdt.MettolIdo;
                        _fdt.MeddigDatum = fdt.MeddigDatum;
                        _fdt.MeddigIdo = fdt.MeddigIdo;
                        break;
                }
            }
        }

        /// <summary>
        /// Applies the month selector to _fdt. Index 0 or -1 makes the filter editable, and index k
        /// of 1 or more copies _listMunkaidoFilter[k - 1]. It does nothing while the combo is
        /// hidden.
        /// </summary>
        void _refreshDateTimeFilterFromMonthSelector()
        {
            if ((cbMonthSelector.Visibility != Visibility.Visible))
                return;

            int index = cbMonthSelector.SelectedIndex;
            if (index < 1)
            {
                _fdt.IsEnabled = true;
            }
            else
            {
                FilterDateTime fdt = _listMunkaidoFilter[index - 1];
                _fdt.IsEnabled = false;

                _fdt.MettolDatum = fdt.MettolDatum;
                _fdt.MettolIdo = fdt.MettolIdo;
                _fdt.MeddigDatum = fdt.MeddigDatum;
                _fdt.MeddigIdo = fdt.MeddigIdo;
            }
        }

        #region Events

        public event RefreshEventHandler RefreshEvent;

        public delegate void RefreshEventHandler(object sender);

        /// <summary>
        /// Each Raise method invokes its event only when a handler is attached. Every call site in
        /// this control passes the control itself as sender.
        /// </summary>
        void RaiseRefreshEvent(object sender)
        {
            if (RefreshEvent != null)
                RefreshEvent(sender);
        }

        public event ExportEventHandler ExportEvent;

        public delegate void ExportEventHandler(object sender);

        void RaiseExportEvent(object sender)
        {
            if (ExportEvent != null)
                ExportEvent(sender);
        }

        public event NewEventHandler NewEvent;

        public delegate void NewEventHandler(object sender);

        void RaiseNewEvent(object sender)
        {
            if (NewEvent != null)
                NewEvent(sender);
        }

        public event EditEventHandler EditEvent;

        public delegate void EditEventHandler(object sender, object item);

        void RaiseEditEvent(object sender, object item)
        {
            if (EditEvent != null)
                EditEvent(sender, item);
        }

        public event ExtraButton1EventHandler ExtraButton1Event;

        public delegate void ExtraButton1EventHandler(object sender);

        void RaiseExtraButton1Event(object sender)
        {
            if (ExtraButton1Event != null)
                ExtraButton1Event(sender);
        }

        public event ExtraButton2EventHandler ExtraButton2Event;

        public delegate void ExtraButton2EventHandler(object sender);

        void RaiseExtraButton2Event(object sender)
        {
            if (ExtraButton2Event != null)
                ExtraButton2Event(sender);
        }

        public event IndexChangedEventHandler IndexChangedEvent;

        public delegate void IndexChangedEventHandler(object sender, int newIndex);

        private void RaiseIndexChangedEvent(object sender, int newIndex)
        {
            if (IndexChangedEvent != null)
                IndexChangedEvent(sender, newIndex);
        }

        public event ItemSelectedEventHandler ItemSelectedEvent;

        public delegate void ItemSelectedEventHandler(object sender, object item);

        void RaiseItemSelectedEvent(object sender, object item)
        {
            if (ItemSelectedEvent != null)
                ItemSelectedEvent(sender, item);
        }

        #endregion

        #endregion

        /// <summary>
        /// Empties the shown data in place (entities, Sav content and chart) without touching
        /// columns, tabs or filters. Tabs that were never built are skipped.
        /// </summary>
        public virtual void Init()
        {
            OCEntities.Clear();

            if (ucSav != null) ucSav.Clear();
            if (ucChart != null) ucChart.ResetChart();
        }

        public void GoFirstPage()
        {
            this.dataPager.GoFirstPage();
        }

        /// <summary>
        /// Returns the pager's current index, the same value IndexChangedEvent reports.
        /// </summary>
        public int Index()
        {
            return this.dataPager.Index;
        }

        public int ItemPerSeat()
        {
            return this.dataPager.ItemPerSeat;
        }

        /// <summary>
        /// Appends an image button tagged with functionId to the button bar. The button is returned
        /// so the caller can attach its own click handling.
        /// </summary>
        public MyFunctionButton AddMyFunctionButton(BitmapImage bi, int functionId)
        {
            MyFunctionButton mfb = new MyFunctionButton();
            mfb.FunctionId = functionId;

            Image i = new Image();
            i.Source = bi;
            mfb.Content = i;

            this.wpButtons.Children.Add(mfb);

            return mfb;
        }

        /// <summary>
        /// Writes each column's current width and display position back into ListColumnHeaderItem.
        /// Column i is paired with the i-th dictionary value, which holds as long as the columns
        /// were built from this same dictionary. The next assignment of the dictionary then
        /// restores the layout, because every saved Index is 0 or more.
        /// </summary>
        public void SaveGridProperties()
        {
            if (this.dataGrid == null)
                return;

            List<ColumnHeaderItem> chis = this.ListColumnHeaderItem.Values.ToList();
            int index = 0;
            foreach (var col in this.dataGrid.Columns)
            {
                // DisplayValue is the column's actual rendered width, so even an Auto column is
                // stored as a fixed width.
                chis[index].Width = double.Parse(col.Width.DisplayValue.ToString());
                chis[index].Index = col.DisplayIndex;
                index++;
            }
        }

        /// <summary>
        /// Fills _fdt from the selectors and raises RefreshEvent so the owner reloads OCEntities.
        /// With auto-refresh on, it then scrolls to the last entity. The finally block clears
        /// _isRefreshing even when a handler throws, so the timer is not blocked for good.
        /// </summary>
        void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            _isRefreshing = true;
            try
            {

            // The month selector is applied second. When both selectors are visible, its choice,
            // including IsEnabled, is what _fdt ends with.
            _refreshDateTimeFilter();
            _refreshDateTimeFilterFromMonthSelector();

            RaiseRefreshEvent(this);

            // Scrolling happens only during auto-refresh, so the newest row stays in view as data
            // is appended. A manual refresh with auto-refresh off keeps the current scroll
            // position.
            if (cbAutomaticRefresh.SelectedIndex >= 1)
            {
                if (OCEntities.Count > 0)
                    dataGrid.ScrollIntoView(OCEntities[OCEntities.Count - 1]);
            }
            }
            finally
            {
                _isRefreshing = false;
            }
        }

        /// <summary>
        /// A double-click on the grid raises ItemSelectedEvent with the selected row's item. When
        /// nothing is selected, nothing is raised. Marking the event handled keeps it from bubbling
        /// to parent elements.
        /// </summary>
        void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (dataGrid.SelectedItem == null)
                return;

            RaiseItemSelectedEvent(this, dataGrid.SelectedItem);
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event. Without this, grid selections would reach
        /// tc_SelectionChanged, which treats every added and removed item as a TabItem.
        /// </summary>
        void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// With more than one page, the user chooses: Yes raises ExportEvent so the owner exports
        /// all ItemsCount items, No writes only the rows now in the grid to CSV, and Cancel does
        /// nothing. With a single page, the grid is exported directly. Errors are logged and shown
        /// to the user.
        /// </summary>
        void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataPager.MaxPages > 1)
                {
                    MessageBoxResult result = MessageBoxWindow.Show(string.Format("Az összes ({0} db) elemet szeretné exportálni?\nHa nem, akkor csak az aktuális táblázat lesz exportálva.", ItemsCount),
                        "Exportálás", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, null, false);

                    if (result == MessageBoxResult.Yes)
                    {
                        RaiseExportEvent(this);
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        Utils.Utils.ExportCSV7(ListColumnHeaderItem, dataGrid.ItemsSource as IEnumerable<object>);
                    }
                }
                else
                {
                    Utils.Utils.ExportCSV7(ListColumnHeaderItem, dataGrid.ItemsSource as IEnumerable<object>);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!", null);
            }
        }

        void new_OnClick(object sender, RoutedEventArgs e)
        {
            RaiseNewEvent(this);
        }

        /// <summary>
        /// Raises EditEvent with the selected row, or shows a "no selected item" message when
        /// nothing is selected.
        /// </summary>
        void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // The edit button's visibility is bound to IsEditVisible in the constructor, so this
            // check makes the action follow that property too.
            if (ucKezelesButtons.bEdit.Visibility != Visibility.Visible)
                return;

            object item = dataGrid.SelectedItem;
            if (item == null)
            {
                MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation, null, false);
            }
            else
            {
                RaiseEditEvent(this, item);
            }
        }

        void extraButton1_OnClick(object sender, RoutedEventArgs e)
        {
            RaiseExtraButton1Event(this);
        }

        void extraButton2_OnClick(object sender, RoutedEventArgs e)
        {
            RaiseExtraButton2Event(this);
        }

        /// <summary>
        /// Marks a refresh in progress while the owner reloads the new page, so a timer tick cannot
        /// start a second refresh at the same time.
        /// </summary>
        void dataPager_IndexChanged(object sender, EventArgs e)
        {
            _isRefreshing = true;
            RaiseIndexChangedEvent(this, dataPager.Index);
            _isRefreshing = false;
        }

        /// <summary>
        /// GetIndex is zero-based, so the first row shows "1". Rows are numbered as they load,
        /// which includes recycled rows.
        /// </summary>
        void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (IsShowRowHeader)
                e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        /// <summary>
        /// The selected tab and the one just left each swap their icon pair, so only the selected
        /// tab shows the "Selected" image.
        /// </summary>
        void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            if (tabControl == null)
                return;

            foreach (TabItem ti in e.RemovedItems)
            {
                _changeTabItemIcon(ti);
            }

            foreach (TabItem ti in e.AddedItems)
            {
                _changeTabItemIcon(ti);
            }
        }

        /// <summary>
        /// Swaps Header and Tag, which hold the normal and selected icons. The swap is its own
        /// inverse, so calling it once on selection and once on deselection restores the original
        /// icon.
        /// </summary>
        void _changeTabItemIcon(TabItem ti)
        {
            var element = ti.Header;
            ti.Header = ti.Tag;
            ti.Tag = element;
        }
    }
}
