/*
 * A WPF user control that shows query results in a tab set built at run time: a main grid, an
 * Osszesites grid, two charts, a WebBrowser and a UCSav panel, each added when its
 * IsTabItem…Visible property changes. The column dictionaries drive both the grid columns and the
 * filter widgets placed in wpFilter, and GetFilterSql later reads those same widgets back into one
 * SQL condition string. Refresh, paging, export, new, edit, double-click and the two extra buttons
 * only raise events, so filling OCEntities and OCEntitiesOsszesites is left to their handlers.
 * Before each refresh, the time-interval and month selectors rewrite the FilterDateTime of every
 * DateTime column, and an optional one-second Windows Forms timer repeats the refresh. Tab
 * properties must be set before the column dictionaries, because the grids those dictionaries fill
 * are created by the tab callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using System.Windows.Input;
using System.Text;
using System.Windows.Data;
using System.Linq;
using System.Windows.Markup;
using Babilon.Display.Utils;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Interaction logic for UCGridViewKimutatas.xaml
    /// </summary>
    public partial class UCGridViewKimutatas : UserControl, IDisposable
    {
        protected string _ucName = "";

        /// <summary>
        /// Month ranges built by _initMonthSelector, newest first. A month selector SelectedIndex n
        /// of 1 or more reads entry n-1.
        /// </summary>
        private List<FilterDateTime> _listMunkaidoFilter;
        /// <summary>
        /// Thirteen month ranges built by _initTimeIntervalSelector, newest first.
        /// _refreshDateTimeFilter reads them for selector positions past the fixed relative ranges,
        /// where adjusted index 10 maps to entry 0.
        /// </summary>
        private List<FilterDateTime> _listTimeIntervalSelectorFilter;

        /// <summary>
        /// Set to a zero TimeSpan in the constructor and exposed read-only through
        /// TSTimeIntervalFilter.
        /// </summary>
        private TimeSpan _tsTimeIntervalFilter;

        /// <summary>
        /// Read by DataGrid_LoadingRow, so a change only affects rows loaded after it is made.
        /// </summary>
        private bool _isShowRowHeader = false;

        /// <summary>
        /// Created lazily by _initTimer. It ticks every second, and _timer_Tick decides on each
        /// tick whether a refresh is due.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Earliest moment the timer may refresh again; it is moved forward after every automatic
        /// refresh.
        /// </summary>
        private DateTime _lastRefreshTime;
        /// <summary>
        /// True while refresh_OnClick or a page change is running, so _timer_Tick skips starting a
        /// refresh of its own.
        /// </summary>
        private bool _isRefreshing;

        /// <summary>
        /// Main grid. It stays null until the IsTabItemTablazatVisible callback creates it, and
        /// Dispose resets it to null.
        /// </summary>
        protected DataGrid dataGrid;
        /// <summary>
        /// Created by the IsTabItemChartVisible callback; null before that and after Dispose.
        /// </summary>
        public Chart ucChart;
        /// <summary>
        /// Created by the IsTabItemMapVisible callback; Dispose disposes it and sets it back to
        /// null.
        /// </summary>
        public System.Windows.Controls.WebBrowser webBrowser1;
        /// <summary>
        /// Summary grid created by the IsTabItemOsszesitesVisible callback. The
        /// ListColumnHeaderItemOsszesites callback needs it to exist already.
        /// </summary>
        protected DataGrid dataGridOsszesites;
        protected Chart ucChartOsszesites;
        /// <summary>
        /// Created by the IsTabItemSavVisible callback. Dispose only drops the reference.
        /// </summary>
        public UCSav ucSav;

        /// <summary>
        /// Raised by refresh_OnClick, which the timer also calls, after both date selectors have
        /// rewritten the DateTime filters. A handler can therefore read the current range through
        /// GetFilterSql.
        /// </summary>
        public delegate void RefreshEventHandler(object sender);
        public event RefreshEventHandler RefreshEvent;
        /// <summary>
        /// Checking for null avoids a NullReferenceException when nobody has subscribed. Every
        /// Raise method below follows the same pattern.
        /// </summary>
        private void RaiseRefreshEvent(object sender)
        {
            if (RefreshEvent != null)
                RefreshEvent(sender);
        }

        /// <summary>
        /// Raised only when the pager has more than one page and the user answers Yes to exporting
        /// everything. Single-page and current-page exports are written directly by export_OnClick.
        /// </summary>
        public delegate void ExportEventHandler(object sender);
        public event ExportEventHandler ExportEvent;
        private void RaiseExportEvent(object sender)
        {
            if (ExportEvent != null)
                ExportEvent(sender);
        }

        /// <summary>
        /// Raised by the new button, whose visibility is bound to IsNewVisible in the constructor.
        /// </summary>
        public delegate void NewEventHandler(object sender);
        public event NewEventHandler NewEvent;
        private void RaiseNewEvent(object sender)
        {
            if (NewEvent != null)
                NewEvent(sender);
        }

        /// <summary>
        /// Within this file, edit_OnClick raises it only with a non-null SelectedItem taken from
        /// the main grid.
        /// </summary>
        public delegate void EditEventHandler(object sender, object item);
        public event EditEventHandler EditEvent;
        private void RaiseEditEvent(object sender, object item)
        {
            if(EditEvent != null)
                EditEvent(sender, item);
        }

        public delegate void ExtraButton1EventHandler(object sender);
        public event ExtraButton1EventHandler ExtraButton1Event;
        private void RaiseExtraButton1Event(object sender)
        {
            if (ExtraButton1Event != null)
                ExtraButton1Event(sender);
        }

        public delegate void ExtraButton2EventHandler(object sender);
        public event ExtraButton2EventHandler ExtraButton2Event;
        private void RaiseExtraButton2Event(object sender)
        {
            if (ExtraButton2Event != null)
                ExtraButton2Event(sender);
        }

        /// <summary>
        /// Passes the pager's new Index. dataPager_IndexChanged raises it while _isRefreshing is
        /// held true.
        /// </summary>
        public delegate void IndexChangedEventHandler(object sender, int newIndex);
        public event IndexChangedEventHandler IndexChangedEvent;
        private void RaiseIndexChangedEvent(object sender, int newIndex)
        {
            if (IndexChangedEvent != null)
                IndexChangedEvent(sender, newIndex);
        }

        /// <summary>
        /// Raised on a double-click in either grid, carrying that grid's SelectedItem.
        /// </summary>
        public delegate void ItemSelectedEventHandler(object sender, object item);
        public event ItemSelectedEventHandler ItemSelectedEvent;
        private void RaiseItemSelectedEvent(object sender, object item)
        {
            if (ItemSelectedEvent != null)
                ItemSelectedEvent(sender, item);
        }

        public UCGridViewKimutatas()
        {
            InitializeComponent();

            _tsTimeIntervalFilter = new TimeSpan();

            // DataContext points at the control itself, so XAML bindings resolve against its own
            // dependency properties.
            DataContext = this;
            // The new / edit buttons follow IsNewVisible / IsEditVisible; the grid has no delete.
            ucKezelesButtons.bNew.SetBinding(VisibilityProperty, new Binding("IsNewVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            // Source is set explicitly, so these bindings keep working even if a host later
            // replaces DataContext.
            ucKezelesButtons.bEdit.SetBinding(VisibilityProperty, new Binding("IsEditVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
            ucKezelesButtons.bDelete.Visibility = Visibility.Collapsed;
            // Index 0 is the selector's manual setting: _refreshDateTimeFilter leaves the DateTime
            // filters user-editable for any index below 1.
            cbTimeIntervalSelector.SelectedIndex = 0;
        }

        /// <summary>
        /// A kiválasztott időtartam
        /// </summary>
        public TimeSpan TSTimeIntervalFilter
        {
            get { return _tsTimeIntervalFilter; }
        }

        /// <summary>
        /// A DataGrid-en belül megjelinjen egy header sor ami soronként sorszámozza a listát
        /// </summary>
        public bool IsShowRowHeader
        {
            get { return _isShowRowHeader; }
            set { _isShowRowHeader = value; }
        }

        /// <summary>
        /// Automatikus frissítéshez kell.
        /// </summary>
        public System.Windows.Forms.Timer Timer
        {
            get { return _timer; }
        }

        public DataGrid DataGrid
        {
            get { return dataGrid; }
        }

        public void GoFirstPage()
        {
            // Delegates to the pager; what happens to the data depends on the IndexChangedEvent
            // handlers the pager change triggers.
            dataPager.GoFirstPage();
        }

        /// <summary>
        /// A lista indexe
        /// </summary>
        /// <returns></returns>
        public int Index()
        {
            return dataPager.Index;
        }
        
        /// <summary>
        /// Lapozáskor a betöltött elemek száma
        /// </summary>
        /// <returns></returns>
        public int ItemPerSeat()
        {
            return dataPager.ItemPerSeat;
        }

        /// <summary>
        /// Ki és be lehet kapcsolni a rekordok számát tartalmazó összeget
        /// </summary>
        public bool IsDataPagerVisible
        {
            get { return (bool)GetValue(IsDataPagerVisibleProperty); }
            set { SetValue(IsDataPagerVisibleProperty, value); }
        }
        /// <summary>
        /// Read only once, by the IsTabItemTablazatVisible callback. If it is false at that moment,
        /// the table tab gets its own item-count label, so set it before that tab property.
        /// </summary>
        public static readonly DependencyProperty IsDataPagerVisibleProperty =
DependencyProperty.Register("IsDataPagerVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false));

        /// <summary>
        /// A lekérdezett elemek száma
        /// </summary>
        public int ItemsCount
        {
            get { return (int)GetValue(ItemsCountProperty); }
            set { SetValue(ItemsCountProperty, value); }
        }
        /// <summary>
        /// Not computed here. The host sets it, and export_OnClick shows it in the export question.
        /// </summary>
        public static readonly DependencyProperty ItemsCountProperty =
DependencyProperty.Register("ItemsCount", typeof(int), typeof(UCGridViewKimutatas),
new PropertyMetadata(0));

        /// <summary>
        /// Assigning a new dictionary rebuilds every column and filter widget. Adding or removing
        /// entries inside the existing dictionary does not fire the callback. As usual in WPF, the
        /// default dictionary is a single instance shared by every control that never sets the
        /// property.
        /// </summary>
        public static readonly DependencyProperty ListColumnHeaderItemProperty =
DependencyProperty.Register("ListColumnHeaderItem", typeof(Dictionary<string, ColumnHeaderItem>), typeof(UCGridViewKimutatas),
new PropertyMetadata(new Dictionary<string, ColumnHeaderItem>(), new PropertyChangedCallback(ListColumnHeaderItem_OnPropertyChanged)));
        public Dictionary<string, ColumnHeaderItem> ListColumnHeaderItem
        {
            get { return (Dictionary<string, ColumnHeaderItem>)GetValue(ListColumnHeaderItemProperty); }
            set { SetValue(ListColumnHeaderItemProperty, value); }
        }
        /// <summary>
        /// Rebuilds the main grid's columns and the filter panel from the dictionary, then applies
        /// the saved column order held in each item's Index.
        /// </summary>
        private static void ListColumnHeaderItem_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // dataGrid and wpFilter must already exist. The grid is created only by the
            // IsTabItemTablazatVisible callback, so that property has to be set first.
            var uc = d as UCGridViewKimutatas;
            var v = e.NewValue as Dictionary<string, ColumnHeaderItem>;

            // Both are cleared so that reassigning the dictionary replaces the columns and filters
            // rather than appending to them.
            uc.dataGrid.Columns.Clear();
            uc.wpFilter.Children.Clear();
            int displayIndex = 0;

            // Values are enumerated in dictionary order, which becomes the order of
            // dataGrid.Columns. SaveGridProperties later relies on that same order to pair columns
            // with items.
            foreach (var item in v.Values)
            {
                DataGridColumn dgc = null;

                switch (item.ColumnHeaderItemVisualType)
                {
                    // Image columns get a template holding an Image bound to PropertyPath. They
                    // get no filter widget and no alignment style.
                    case ColumnHeaderItemVisualType.Image:
                        {
                            dgc = new DataGridTemplateColumn();
                            dgc.Header = item.HeaderNev;
                            DataTemplate dt = new DataTemplate();
                            FrameworkElementFactory fo = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
                            fo.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding(item.PropertyPath));
                            // Each image is fixed at 20 device-independent pixels high, so rows
                            // stay compact whatever the source size.
                            fo.SetValue(System.Windows.Controls.Image.HeightProperty, 20.0);
                            dt.VisualTree = fo;
                            (dgc as DataGridTemplateColumn).CellTemplate = dt;
                            // Hidden columns are still added, so that column positions keep
                            // matching dictionary positions.
                            if (!item.IsEnabled)
                                dgc.Visibility = System.Windows.Visibility.Collapsed;
                            // A negative Width leaves the column at the grid's ColumnWidth, which
                            // the table tab callback sets to Auto.
                            if (item.Width >= 0)
                                dgc.Width = item.Width;
                        }
                        break;
                    default:
                        {
                            // Every non-image visual type becomes a text column bound to
                            // PropertyPath. The filter widget added below does not depend on the
                            // column's visibility.
                            dgc = new DataGridTextColumn { Header = item.HeaderNev, Binding = new Binding(item.PropertyPath) };
                            if (!item.IsEnabled)
                                dgc.Visibility = System.Windows.Visibility.Collapsed;
                            if (item.Width >= 0)
                                dgc.Width = item.Width;

                            // Each filterable item gets one widget in wpFilter, chosen by
                            // ColumnHeaderItemType. GetFilterSql reads the same widget instances
                            // back by the same type switch.
                            if (item.IsFilterable)
                            {
                                switch (item.ColumnHeaderItemType)
                                {
                                    case ColumnHeaderItemType.DateTime:
                                        {
                                            // The date filter's DataContext is the item's
                                            // FilterDateTime, the same object that the selectors
                                            // rewrite and GetFilterSql reads. Its visibility
                                            // follows the item's IsVisible.
                                            UCDateTimeFilter uc_DateTimeFilter = new UCDateTimeFilter();
                                            uc_DateTimeFilter.DataContext = item.FilterDateTime;
                                            uc.wpFilter.Children.Add(uc_DateTimeFilter);
                                            Binding b_Visibility = new Binding("IsVisible");
                                            b_Visibility.Source = item;
                                            b_Visibility.Converter = new BooleanToVisibilityConverter();
                                            uc_DateTimeFilter.SetBinding(VisibilityProperty, b_Visibility);
                                        }
                                        break;
                                    case ColumnHeaderItemType.Enum:
                                        {
                                            // The combo lists the keys of FilterEnumValues.
                                            // GetFilterSql maps each selected key back through the
                                            // same dictionary to the value written into the
                                            // condition.
                                            item.MultiSelectComboBox.Width = 160;
                                            item.MultiSelectComboBox.ItemsSource = item.FilterEnumValues.Keys;
                                            MyLabel label_Enums1 = new MyLabel();
                                            label_Enums1.Content = string.Format("{0}: ", item.LabelContent);
                                            MyStackPanel sp_Whatever1 = new MyStackPanel()
                                            {
                                                Orientation = Orientation.Horizontal,
                                                Children =
                                                {
                                                 label_Enums1,
                                                 item.MultiSelectComboBox
                                                }
                                            };
                                            uc.wpFilter.Children.Add(sp_Whatever1);
                                        }
                                        break;
                                    // Unlike the Enum case, ItemsSource is left as the host set
                                    // it. GetFilterSql casts the combo's items to IRekord and uses
                                    // GetId, so the host must fill it with IRekord objects.
                                    case ColumnHeaderItemType.IRekord:
                                        {
                                            item.MultiSelectComboBox.Width = 160;
                                            MyLabel label_Enums2 = new MyLabel();
                                            label_Enums2.Content = string.Format("{0}: ", item.LabelContent);
                                            MyStackPanel sp_Whatever2 = new MyStackPanel()
                                            {
                                                Orientation = Orientation.Horizontal,
                                                Children =
                                                {
                                                 label_Enums2,
                                                 item.MultiSelectComboBox
                                                }
                                            };
                                            uc.wpFilter.Children.Add(sp_Whatever2);
                                        }
                                        break;
                                    // Same layout as IRekord but with MaxDropDownComboBox, whose
                                    // items GetFilterSql also treats as IRekord.
                                    case ColumnHeaderItemType.MaxDropDownCombobox:
                                        {
                                            item.MaxDropDownComboBox.Width = 160;
                                            MyLabel label_Enums2 = new MyLabel();
                                            label_Enums2.Content = string.Format("{0}: ", item.LabelContent);
                                            MyStackPanel sp_Whatever2 = new MyStackPanel()
                                            {
                                                Orientation = Orientation.Horizontal,
                                                Children =
                                                {
                                                 label_Enums2,
                                                 item.MaxDropDownComboBox
                                                }
                                            };
                                            uc.wpFilter.Children.Add(sp_Whatever2);
                                        }
                                        break;
                                    case ColumnHeaderItemType.Bool:
                                        {
                                            item.MultiSelectComboBox.Width = 60;
                                            // Two fixed choices. GetFilterSql compares the
                                            // selected strings to these same literals and maps
                                            // them to 1 and 0.
                                            item.MultiSelectComboBox.ItemsSource = new string[] { "Igen", "Nem" };
                                            MyLabel label_Bool = new MyLabel();
                                            label_Bool.Content = string.Format("{0}: ", item.LabelContent);
                                            MyStackPanel sp_Whatever2 = new MyStackPanel()
                                            {
                                                Orientation = Orientation.Horizontal,
                                                Children =
                                                {
                                                 label_Bool,
                                                 item.MultiSelectComboBox
                                                }
                                            };
                                            uc.wpFilter.Children.Add(sp_Whatever2);
                                        }
                                        break;
                                    case ColumnHeaderItemType.Number:
                                        {
                                            // Free text. GetFilterSql parses it with the invariant
                                            // culture, and text that does not parse adds no
                                            // condition.
                                            item.TextBox.Width = 150;
                                            item.TextBox.VerticalAlignment = VerticalAlignment.Center;
                                            MyLabel label_Bool = new MyLabel();
                                            label_Bool.Content = string.Format("{0}: ", item.LabelContent);
                                            MyStackPanel sp_Whatever2 = new MyStackPanel()
                                            {
                                                Orientation = Orientation.Horizontal,
                                                Children =
                                                {
                                                 label_Bool,
                                                 item.TextBox
                                                }
                                            };
                                            uc.wpFilter.Children.Add(sp_Whatever2);
                                        }
                                        break;
                                }
                            }

                            // Cell alignment comes from the item through a TextBlock element
                            // style, which applies to text columns only.
                            Style s = new Style(typeof(TextBlock));
                            s.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, item.HorizontalAlignment));
                            (dgc as DataGridTextColumn).ElementStyle = s;
                        }
                        break;
                }
                uc.dataGrid.Columns.Add(dgc);
                displayIndex++;
            }

            // Indexek beállítása
            List<ColumnHeaderItem> listSortHeaders = new List<ColumnHeaderItem>();
            // Insertion sort by Index: an item goes before the first entry with a strictly larger
            // Index, so equal indexes keep dictionary order. Example: indexes 2, -1, 0 give 2,
            // then -1 before 2, then 0 between them, so the final order is -1, 0, 2.
            int i = 0;
            foreach (var item in v.Values)
            {
                i = 0;
                foreach (var item2 in listSortHeaders)
                {
                    if (item.Index < item2.Index)
                    {
                        break;
                    }
                    i++;
                }
                listSortHeaders.Insert(i, item);
            }

            i = 0;
            // Items with Index 0 or above move their column to that DisplayIndex; WPF throws if
            // the value is not below the column count. Items with a negative Index stay where they
            // were added and get sequential indexes from 0 instead. Because they sort first, they
            // are numbered before any other index is applied.
            foreach (var item in listSortHeaders)
            {
                if (item.Index > -1)
                {
                    // Biztos ami biztos egybevetjük a neveket is
                    foreach (DataGridColumn dgc in uc.dataGrid.Columns)
                    {
                        // Every column built above has HeaderNev as its Header, so ToString
                        // returns it. If two items share a header name, only the first matching
                        // column is moved.
                        if (item.HeaderNev == dgc.Header.ToString())
                        {
                            dgc.DisplayIndex = item.Index;
                            break;
                        }
                    }
                }
                else
                    item.Index = i++;
            }
        }

        /// <summary>
        /// Bound as ItemsSource of the main grid. refresh_OnClick scrolls to its last element, and
        /// Dispose clears it in place.
        /// </summary>
        public ObservableCollection<object> OCEntities
        {
            get { return (ObservableCollection<object>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        public static readonly DependencyProperty OCEntitiesProperty =
DependencyProperty.Register("OCEntities", typeof(ObservableCollection<object>), typeof(UCGridViewKimutatas),
new PropertyMetadata(new ObservableCollection<object>()));

        /// <summary>
        /// Columns for the Osszesites grid. Like the main dictionary, only assigning a new instance
        /// triggers a rebuild.
        /// </summary>
        public static readonly DependencyProperty ListColumnHeaderItemOsszesitesProperty =
DependencyProperty.Register("ListColumnHeaderItemOsszesites", typeof(Dictionary<string, ColumnHeaderItem>), typeof(UCGridViewKimutatas),
new PropertyMetadata(new Dictionary<string, ColumnHeaderItem>(), new PropertyChangedCallback(ListColumnHeaderItemOsszesites_OnPropertyChanged)));
        public Dictionary<string, ColumnHeaderItem> ListColumnHeaderItemOsszesites
        {
            get { return (Dictionary<string, ColumnHeaderItem>)GetValue(ListColumnHeaderItemOsszesitesProperty); }
            set { SetValue(ListColumnHeaderItemOsszesitesProperty, value); }
        }
        /// <summary>
        /// Builds plain text columns only, with no filter widgets, alignment or saved ordering.
        /// dataGridOsszesites must already exist, so IsTabItemOsszesitesVisible has to be set
        /// first.
        /// </summary>
        private static void ListColumnHeaderItemOsszesites_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;
            var v = e.NewValue as Dictionary<string, ColumnHeaderItem>;

            // Clearing first makes a reassignment replace the columns rather than add to them.
            uc.dataGridOsszesites.Columns.Clear();
            int displayIndex = 0;

            foreach (var item in v.Values)
            {
                var dgc = new DataGridTextColumn { Header = item.HeaderNev, Binding = new Binding(item.PropertyPath) };
                if (!item.IsEnabled)
                    dgc.Visibility = System.Windows.Visibility.Collapsed;
                if (item.Width >= 0)
                    dgc.Width = item.Width;

                uc.dataGridOsszesites.Columns.Add(dgc);
                displayIndex++;
            }
        }

        /// <summary>
        /// Bound as ItemsSource of the Osszesites grid. Dispose clears it in place.
        /// </summary>
        public ObservableCollection<object> OCEntitiesOsszesites
        {
            get { return (ObservableCollection<object>)GetValue(OCEntitiesOsszesitesProperty); }
            set { SetValue(OCEntitiesOsszesitesProperty, value); }
        }
        public static readonly DependencyProperty OCEntitiesOsszesitesProperty =
DependencyProperty.Register("OCEntitiesOsszesites", typeof(ObservableCollection<object>), typeof(UCGridViewKimutatas),
new PropertyMetadata(new ObservableCollection<object>()));




        public Brush LabelsForeground
        {
            get { return (Brush)GetValue(LabelsForegroundProperty); }
            set { SetValue(LabelsForegroundProperty, value); }
        }
        /// <summary>
        /// Foreground of the item-count labels in the table tab. They bind to it, so later changes
        /// are applied as well.
        /// </summary>
        public static readonly DependencyProperty LabelsForegroundProperty =
DependencyProperty.Register("LabelsForeground", typeof(Brush), typeof(UCGridViewKimutatas),
new PropertyMetadata(Brushes.White));


        public System.Windows.Controls.DataGridSelectionMode SelectionMode
        {
            get { return (System.Windows.Controls.DataGridSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// Both grids bind their SelectionMode to this one value, so they always share the same
        /// mode.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
DependencyProperty.Register("SelectionMode", typeof(System.Windows.Controls.DataGridSelectionMode), typeof(UCGridViewKimutatas),
new PropertyMetadata(System.Windows.Controls.DataGridSelectionMode.Single));



        /// <summary>
        /// A táblázat tabfülének állapota
        /// </summary>
        public bool IsTabItemTablazatVisible
        {
            get { return (bool)GetValue(IsTabItemTablazatVisibleProperty); }
            set { SetValue(IsTabItemTablazatVisibleProperty, value); }
        }

        /// <summary>
        /// Setting this builds the table tab; see the callback for how it behaves on later changes.
        /// </summary>
        public static readonly DependencyProperty IsTabItemTablazatVisibleProperty =
DependencyProperty.Register("IsTabItemTablazatVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false, IsTabItemTablazatVisible_OnPropertyChanged));

        /// <summary>
        /// Runs on every change of the value, true or false. Each run appends a new tab and creates
        /// a new dataGrid without reading the new value.
        /// </summary>
        private static void IsTabItemTablazatVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;
            TabItem ti = new TabItem() { Header = "Táblázat" };

            // Row 0 holds the grid and takes the remaining height. The Auto-height row 1 holds the
            // optional count label.
            Grid g = new Grid();
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            uc.dataGrid = new DataGrid();
            uc.dataGrid.Margin = new Thickness(0);
            // LoadingRow numbers the rows when IsShowRowHeader is on; double-click raises
            // ItemSelectedEvent.
            uc.dataGrid.LoadingRow += new EventHandler<DataGridRowEventArgs>(uc.DataGrid_LoadingRow);
            uc.dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
            uc.dataGrid.ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Auto);
            uc.dataGrid.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(uc.dataGrid_MouseDoubleClick);
            // The grid is read-only and selects full rows; changes go through EditEvent handlers
            // instead.
            uc.dataGrid.IsReadOnly = true;
            uc.dataGrid.AutoGenerateColumns = false;

            // ItemsSource follows OCEntities on the control, so assigning a new collection rebinds
            // the grid.
            Binding b = new Binding("OCEntities") { Source = uc };
            uc.dataGrid.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, b);

            Binding b_SelectionMode = new Binding("SelectionMode") { Source = uc };
            uc.dataGrid.SetBinding(DataGrid.SelectionModeProperty, b_SelectionMode);

            g.Children.Add(uc.dataGrid);

            // IsDataPagerVisible is read only here, so changing it later does not add or remove
            // this label.
            if (!uc.IsDataPagerVisible)
            {
                StackPanel spElementek = new StackPanel() { Orientation = Orientation.Horizontal };
                spElementek.SetValue(Grid.RowProperty, 1);
                Label labelElementek = new Label() { Content = "Elemszám: " };
                Label labelElementekErtek = new Label();

                // The path goes through the DataGrid property to the grid's item count, so the
                // label shows the number of rows currently loaded, not ItemsCount.
                Binding binding = new Binding("DataGrid.Items.Count") { Source = uc };
                labelElementekErtek.SetBinding(Label.ContentProperty, binding);

                Binding b_LabelsForeground = new Binding("LabelsForeground") { Source = uc };
                labelElementek.SetBinding(Label.ForegroundProperty, b_LabelsForeground);
                labelElementekErtek.SetBinding(Label.ForegroundProperty, b_LabelsForeground);

                spElementek.Children.Add(labelElementek);
                spElementek.Children.Add(labelElementekErtek);

                g.Children.Add(spElementek);
            }

            ti.Content = g;
            uc.tc.Items.Add(ti);
            // Recomputes header visibility now that the tab count has changed.
            uc._hideTabItem();
        }
        public bool IsTabItemChartVisible
        {
            get { return (bool)GetValue(IsTabItemChartVisibleProperty); }
            set { SetValue(IsTabItemChartVisibleProperty, value); }
        }
        public static readonly DependencyProperty IsTabItemChartVisibleProperty =
DependencyProperty.Register("IsTabItemChartVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false, IsTabItemChartVisible_OnPropertyChanged));

        /// <summary>
        /// Each run builds a fresh Chart, replaces ucChart and appends another tab. Changing the
        /// value back to false does not remove the tab.
        /// </summary>
        private static void IsTabItemChartVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;
            TabItem ti = new TabItem() { Header = "Grafikon"};
            // IsClearingFirstDatas and MaxPointsCount are Chart settings passed as given. This
            // chart takes 100 and the Osszesites chart takes 1000.
            uc.ucChart = new Chart() { ChartTitle = "Eszköz napló adatok", IsClearingFirstDatas = false };
            uc.ucChart.Margin = new System.Windows.Thickness(0);
            uc.ucChart.MaxPointsCount = 100;
            uc.ucChart.Background = Brushes.MintCream;
            ti.Content = uc.ucChart;
            uc.tc.Items.Add(ti);
            uc._hideTabItem();
        }
        public bool IsTabItemMapVisible
        {
            get { return (bool)GetValue(IsTabItemMapVisibleProperty); }
            set { SetValue(IsTabItemMapVisibleProperty, value); }
        }
        public static readonly DependencyProperty IsTabItemMapVisibleProperty =
DependencyProperty.Register("IsTabItemMapVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false, IsTabItemMapVisible_OnPropertyChanged));

        /// <summary>
        /// Keeps the WebBrowser in webBrowser1 so the host can drive it and Dispose can release it.
        /// </summary>
        private static void IsTabItemMapVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;
            TabItem ti = new TabItem() { Header = "Térkép" };
            uc.webBrowser1 = new System.Windows.Controls.WebBrowser();
            uc.webBrowser1.Margin = new System.Windows.Thickness(0);
            ti.Content = uc.webBrowser1;
            uc.tc.Items.Add(ti);
            uc._hideTabItem();
        }
        public bool IsTabItemSavVisible
        {
            get { return (bool)GetValue(IsTabItemSavVisibleProperty); }
            set { SetValue(IsTabItemSavVisibleProperty, value); }
        }
        public static readonly DependencyProperty IsTabItemSavVisibleProperty =
DependencyProperty.Register("IsTabItemSavVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false, IsTabItemSavVisible_OnPropertyChanged));

        /// <summary>
        /// Creates a new UCSav, stores it in ucSav and adds it as a tab; later changes add more
        /// tabs the same way.
        /// </summary>
        private static void IsTabItemSavVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;
            TabItem ti = new TabItem() { Header = "Sáv" };
            uc.ucSav = new UCSav();
            uc.ucSav.Margin = new System.Windows.Thickness(0);
            ti.Content = uc.ucSav;
            uc.tc.Items.Add(ti);
            uc._hideTabItem();
        }



        public bool IsTabItemOsszesitesVisible
        {
            get { return (bool)GetValue(IsTabItemOsszesitesVisibleProperty); }
            set { SetValue(IsTabItemOsszesitesVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsTabItemOsszesitesVisibleProperty =
DependencyProperty.Register("IsTabItemOsszesitesVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false, IsTabItemOsszesitesVisible_OnPropertyChanged));

        /// <summary>
        /// Builds the Osszesites grid and tab on every change of the value, like the other tab
        /// callbacks.
        /// </summary>
        private static void IsTabItemOsszesitesVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;
            TabItem ti = new TabItem() { Header = "Összesítés Táblázat" };

            uc.dataGridOsszesites = new DataGrid();
            uc.dataGridOsszesites.Margin = new Thickness(0);
            // This handler clears every selection at once, so rows here do not stay selected, and
            // the shared double-click handler usually finds no SelectedItem.
            uc.dataGridOsszesites.SelectionChanged += uc.dataGridOsszesites_SelectionChanged;
            uc.dataGridOsszesites.SelectionUnit = DataGridSelectionUnit.FullRow;
            uc.dataGridOsszesites.ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Auto);
            uc.dataGridOsszesites.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(uc.dataGrid_MouseDoubleClick);
            uc.dataGridOsszesites.IsReadOnly = true;
            uc.dataGridOsszesites.AutoGenerateColumns = false;

            Binding b = new Binding("OCEntitiesOsszesites") { Source = uc };
            uc.dataGridOsszesites.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, b);

            Binding b_SelectionMode = new Binding("SelectionMode") { Source = uc };
            uc.dataGridOsszesites.SetBinding(DataGrid.SelectionModeProperty, b_SelectionMode);

            ti.Content = uc.dataGridOsszesites;
            uc.tc.Items.Add(ti);

            uc._hideTabItem();
        }
        public bool IsTabItemChartOsszesitesVisible
        {
            get { return (bool)GetValue(IsTabItemChartOsszesitesVisibleProperty); }
            set { SetValue(IsTabItemChartOsszesitesVisibleProperty, value); }
        }
        public static readonly DependencyProperty IsTabItemChartOsszesitesVisibleProperty =
DependencyProperty.Register("IsTabItemChartOsszesitesVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false, IsTabItemChartOsszesitesVisible_OnPropertyChanged));

        private static void IsTabItemChartOsszesitesVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;
            TabItem ti = new TabItem() { Header = "Összesítés Grafikon" };
            uc.ucChartOsszesites = new Chart() { ChartTitle = "", IsClearingFirstDatas = false, IsShowSliderLabels = false };
            uc.ucChartOsszesites.Margin = new Thickness(0);
            uc.ucChartOsszesites.MaxPointsCount = 1000;
            // The background comes from the ChartBackgroundBrush resource. FindResource throws if
            // the key cannot be found in the resource lookup.
            uc.ucChartOsszesites.Background = uc.FindResource("ChartBackgroundBrush") as Brush;
            ti.Content = uc.ucChartOsszesites;
            uc.tc.Items.Add(ti);
            uc._hideTabItem();
        }


        public bool IsRefreshVisible
        {
            get { return (bool)GetValue(IsRefreshVisibleProperty); }
            set { SetValue(IsRefreshVisibleProperty, value); }
        }
        public static readonly DependencyProperty IsRefreshVisibleProperty =
DependencyProperty.Register("IsRefreshVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(true));

        public string RefreshButtonToolTip
        {
            get { return (string)GetValue(RefreshButtonToolTipProperty); }
            set { SetValue(RefreshButtonToolTipProperty, value); }
        }
        /// <summary>
        /// Default tooltip text for the refresh button, which hosts can replace.
        /// </summary>
        public static readonly DependencyProperty RefreshButtonToolTipProperty =
DependencyProperty.Register("RefreshButtonToolTip", typeof(string), typeof(UCGridViewKimutatas),
new PropertyMetadata("Frissítés"));

        public bool IsExportVisible
        {
            get { return (bool)GetValue(IsExportVisibleProperty); }
            set { SetValue(IsExportVisibleProperty, value); }
        }
        public static readonly DependencyProperty IsExportVisibleProperty =
DependencyProperty.Register("IsExportVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(true));

        public bool IsNewVisible
        {
            get { return (bool)GetValue(IsNewVisibleProperty); }
            set { SetValue(IsNewVisibleProperty, value); }
        }
        /// <summary>
        /// Bound in the constructor to bNew's visibility through BooleanToVisibilityConverter.
        /// </summary>
        public static readonly DependencyProperty IsNewVisibleProperty =
DependencyProperty.Register("IsNewVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false));

        public bool IsEditVisible
        {
            get { return (bool)GetValue(IsEditVisibleProperty); }
            set { SetValue(IsEditVisibleProperty, value); }
        }
        /// <summary>
        /// Bound to bEdit's visibility. edit_OnClick also checks that visibility before acting.
        /// </summary>
        public static readonly DependencyProperty IsEditVisibleProperty =
DependencyProperty.Register("IsEditVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false));

        public bool IsExtraButton1Visible
        {
            get { return (bool)GetValue(IsExtraButton1VisibleProperty); }
            set { SetValue(IsExtraButton1VisibleProperty, value); }
        }
        public static readonly DependencyProperty IsExtraButton1VisibleProperty =
DependencyProperty.Register("IsExtraButton1Visible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false));

        public string ExtraButton1ToolTip
        {
            get { return (string)GetValue(ExtraButton1ToolTipProperty); }
            set { SetValue(ExtraButton1ToolTipProperty, value); }
        }
        public static readonly DependencyProperty ExtraButton1ToolTipProperty =
DependencyProperty.Register("ExtraButton1ToolTip", typeof(string), typeof(UCGridViewKimutatas),
new PropertyMetadata(""));

        public ImageSource ExtraButton1Source
        {
            get { return (ImageSource)GetValue(ExtraButton1SourceProperty); }
            set { SetValue(ExtraButton1SourceProperty, value); }
        }
        public static readonly DependencyProperty ExtraButton1SourceProperty =
DependencyProperty.Register("ExtraButton1Source", typeof(ImageSource), typeof(UCGridViewKimutatas),
new PropertyMetadata(null));

        public bool IsExtraButton2Visible
        {
            get { return (bool)GetValue(IsExtraButton2VisibleProperty); }
            set { SetValue(IsExtraButton2VisibleProperty, value); }
        }
        public static readonly DependencyProperty IsExtraButton2VisibleProperty =
DependencyProperty.Register("IsExtraButton2Visible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false));

        public string ExtraButton2ToolTip
        {
            get { return (string)GetValue(ExtraButton2ToolTipProperty); }
            set { SetValue(ExtraButton2ToolTipProperty, value); }
        }
        public static readonly DependencyProperty ExtraButton2ToolTipProperty =
DependencyProperty.Register("ExtraButton2ToolTip", typeof(string), typeof(UCGridViewKimutatas),
new PropertyMetadata(""));

        public ImageSource ExtraButton2Source
        {
            get { return (ImageSource)GetValue(ExtraButton2SourceProperty); }
            set { SetValue(ExtraButton2SourceProperty, value); }
        }
        public static readonly DependencyProperty ExtraButton2SourceProperty =
DependencyProperty.Register("ExtraButton2Source", typeof(ImageSource), typeof(UCGridViewKimutatas),
new PropertyMetadata(null));

        public bool IsMonthSelectorVisible
        {
            get { return (bool)GetValue(IsMonthSelectorVisibleProperty); }
            set { SetValue(IsMonthSelectorVisibleProperty, value); }
        }
        /// <summary>
        /// Only a change to true builds the month list. Changing it to false leaves the list and
        /// the combo entries in place.
        /// </summary>
        public static readonly DependencyProperty IsMonthSelectorVisibleProperty =
DependencyProperty.Register("IsMonthSelectorVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false, IsMonthSelectorVisible_OnPropertyChanged));

        private static void IsMonthSelectorVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;
            var v = (bool)e.NewValue;
            if (v)
            {
                uc._initMonthSelector();
            }
        }

        public bool IsTimeIntervalSelectorVisible
        {
            get { return (bool)GetValue(IsTimeIntervalSelectorVisibleProperty); }
            set { SetValue(IsTimeIntervalSelectorVisibleProperty, value); }
        }
        /// <summary>
        /// Only a change to true builds the thirteen month entries used by the time-interval
        /// selector's trailing positions.
        /// </summary>
        public static readonly DependencyProperty IsTimeIntervalSelectorVisibleProperty =
DependencyProperty.Register("IsTimeIntervalSelectorVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false, IsTimeIntervalSelectorVisible_OnPropertyChanged));

        private static void IsTimeIntervalSelectorVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;
            var v = (bool)e.NewValue;
            if (v)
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
DependencyProperty.Register("IsTimeIntervalFilterSelectorVisible", typeof(bool), typeof(UCGridViewKimutatas),
new PropertyMetadata(false));

        /// <summary>
        /// Ha itt pozitív értéket adunk meg akkor be fog töltődni a timer és idöközönként újratölti magától a listát
        /// </summary>
        public int CBAutomaticRefreshFunctionId
        {
            get { return (int)GetValue(CBAutomaticRefreshFunctionIdProperty); }
            set { SetValue(CBAutomaticRefreshFunctionIdProperty, value); }
        }
        /// <summary>
        /// The default of -1 leaves the timer off. Any positive value starts it once, and within
        /// this file later changes, including back to zero or below, do not stop it.
        /// </summary>
        public static readonly DependencyProperty CBAutomaticRefreshFunctionIdProperty =
DependencyProperty.Register("CBAutomaticRefreshFunctionId", typeof(int), typeof(UCGridViewKimutatas),
new PropertyMetadata(-1, CBAutomaticRefreshFunctionId_OnPropertyChanged));

        private static void CBAutomaticRefreshFunctionId_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UCGridViewKimutatas;

            if ((int)e.NewValue > 0)
            {
                uc._initTimer();
            }
        }

        /// <summary>
        /// Creates and starts the one-second timer on the first call only.
        /// </summary>
        private void _initTimer()
        {
            // The null check makes repeated calls do nothing once the timer exists.
            if (_timer == null)
            {
                _timer = new System.Windows.Forms.Timer() { Interval = 1000 };
                _timer.Tick += _timer_Tick;
                // The first automatic refresh can happen only on a tick at least one second after
                // the timer starts.
                _lastRefreshTime = DateTime.Now.AddSeconds(1);
                _timer.Start();
            }
        }

        /// <summary>
        /// Called every second. A refresh runs when the deadline has passed, and the deadline is
        /// then moved by the interval chosen in cbAutomaticRefresh.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_lastRefreshTime < DateTime.Now)
                {
                    // Nothing happens while another refresh is running or while the selector is
                    // below index 1. The deadline is not moved, so the next tick checks again.
                    if (_isRefreshing || cbAutomaticRefresh.SelectedIndex < 1)
                        return;
                    refresh_OnClick(this, null);
                    // Selector index 1 to 4 sets the next deadline 5, 10, 30 or 60 s after this
                    // refresh finished. For example, index 2 with a refresh ending at time t
                    // allows the next one at t+10 s. Any other index keeps the old, already past,
                    // deadline.
                    switch (cbAutomaticRefresh.SelectedIndex)
                    {
                        case 1:
                            _lastRefreshTime = DateTime.Now.AddSeconds(5);
                            break;
                        case 2:
                            _lastRefreshTime = DateTime.Now.AddSeconds(10);
                            break;
                        case 3:
                            _lastRefreshTime = DateTime.Now.AddSeconds(30);
                            break;
                        case 4:
                            _lastRefreshTime = DateTime.Now.AddSeconds(60);
                            break;
                    }
                }
            }
            catch (Exception e1)
            {
                // Exceptions from the refresh handlers are logged and swallowed, so the timer
                // keeps ticking.
                Program.LogException(e1, "_timer_Tick", "Hiba az UCGridView timerében");
            }
        }

        /// <summary>
        /// Ha csak egy db TabItem van akkor elrejti
        /// </summary>
        private void _hideTabItem()
        {
            // With a single tab, its header is collapsed so the content shows without a tab strip.
            // With two or more tabs, every header is shown again.
            if (tc.Items.Count == 1)
            {
                ((TabItem)tc.Items[0]).Visibility = Visibility.Collapsed;
            }
            else
            {
                foreach (TabItem item in tc.Items)
                {
                    item.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Builds one FilterDateTime per month and a matching combo label, so that combo entry k+1
        /// pairs with list entry k as used by _refreshDateTimeFilterFromMonthSelector.
        /// </summary>
        private void _initMonthSelector()
        {
            _listMunkaidoFilter = new List<FilterDateTime>();
            DateTime dt = DateTimeServer.Instance.DTNow;
            // Eighteen months, starting with the current month of DateTimeServer's clock and
            // stepping back one month per pass.
            for (int i = 0; i < 18; i++)
            {
                FilterDateTime f = new FilterDateTime();
                // The bounds are the first and the last day of the month, both at midnight.
                // MettolIdo and MeddigIdo are not set here and keep whatever the FilterDateTime
                // holds.
                f.MettolDatum = new DateTime(dt.Year, dt.Month, 1, 0, 0, 0);
                f.MeddigDatum = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month), 0, 0, 0);
                _listMunkaidoFilter.Add(f);

                // The label is the year, a dot and the month abbreviation from the current
                // culture.
                cbMonthSelector.Items.Add(string.Format("{0}. {1}", dt.Year, dt.ToString("MMM")));

                int ev = dt.Year;
                int honap = dt.Month;
                // Stepping back from month 1 wraps to month 12 of the previous year. dt is rebuilt
                // on day 1, so the next DaysInMonth call uses the right month.
                if (honap == 1)
                {
                    honap = 12;
                    ev--;
                }
                else
                    honap--;
                dt = new DateTime(ev, honap, 1, 0, 0, 0);
            }
            // Index 0 makes _refreshDateTimeFilterFromMonthSelector re-enable manual editing,
            // since that method treats any index below 1 that way.
            cbMonthSelector.SelectedIndex = 0;
        }

        /// <summary>
        /// Same month walk as _initMonthSelector but over thirteen months. Labels are appended
        /// after the items the combo already has, and no index is selected here.
        /// </summary>
        private void _initTimeIntervalSelector()
        {
            _listTimeIntervalSelectorFilter = new List<FilterDateTime>();
            DateTime dt = DateTimeServer.Instance.DTNow;
            for (int i = 0; i < 13; i++)
            {
                FilterDateTime f = new FilterDateTime();
                f.MettolDatum = new DateTime(dt.Year, dt.Month, 1, 0, 0, 0);
                f.MeddigDatum = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month), 0, 0, 0);
                _listTimeIntervalSelectorFilter.Add(f);

                cbTimeIntervalSelector.Items.Add(string.Format("{0}. {1}", dt.Year, dt.ToString("MMM")));

                int ev = dt.Year;
                int honap = dt.Month;
                if (honap == 1)
                {
                    honap = 12;
                    ev--;
                }
                else
                    honap--;
                dt = new DateTime(ev, honap, 1, 0, 0, 0);
            }
        }

        private void cbMonthSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Applies the chosen month at once, not only on the next refresh.
            _refreshDateTimeFilterFromMonthSelector();
        }

        private void cbTimeIntervalSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Applies the chosen interval at once, not only on the next refresh.
            _refreshDateTimeFilter();
        }

        /// <summary>
        /// Builds a condition string from the filter widgets of every filterable, enabled column,
        /// using t1 as the table alias and AdatbazisNev as the column name. Each active filter
        /// yields one parenthesised clause.
        /// </summary>
        public string GetFilterSql()
        {
            StringBuilder sb = new StringBuilder();
            List<string> filterStrings = new List<string>();

            // Items that are not filterable or not enabled contribute nothing, even if their
            // widget holds a selection.
            foreach (var item in ListColumnHeaderItem.Values)
            {
                if (item.IsFilterable && item.IsEnabled)
                {
                    switch (item.ColumnHeaderItemType)
                    {
                        case ColumnHeaderItemType.DateTime:
                            {
                                StringBuilder sbTemp = new StringBuilder();
                                // The lower bound joins the date part of MettolDatum with the
                                // hours, minutes and seconds of MettolIdo, so milliseconds drop
                                // out. The DateTime is written between quotes in the current
                                // culture's default format.
                                sbTemp.Append(string.Format(" (t1.{0} >= '{1}' and ", item.AdatbazisNev, new DateTime(item.FilterDateTime.MettolDatum.Year, item.FilterDateTime.MettolDatum.Month, item.FilterDateTime.MettolDatum.Day, item.FilterDateTime.MettolIdo.Hours, item.FilterDateTime.MettolIdo.Minutes, item.FilterDateTime.MettolIdo.Seconds)));
                                sbTemp.Append(string.Format(" t1.{0} <= '{1}') ", item.AdatbazisNev, new DateTime(item.FilterDateTime.MeddigDatum.Year, item.FilterDateTime.MeddigDatum.Month, item.FilterDateTime.MeddigDatum.Day, item.FilterDateTime.MeddigIdo.Hours, item.FilterDateTime.MeddigIdo.Minutes, item.FilterDateTime.MeddigIdo.Seconds)));
                                filterStrings.Add(sbTemp.ToString());
                            }
                            break;
                        case ColumnHeaderItemType.Enum:
                            {
                                StringBuilder sbTemp = new StringBuilder();
                                // An empty selection adds no Enum condition, so that column is not
                                // filtered at all.
                                if (item.MultiSelectComboBox.SelectedItems.Count > 0)
                                {
                                    sbTemp.Append(" ( ");
                                    for (int j = 0; j < item.MultiSelectComboBox.SelectedItems.Count; j++)
                                    {
                                        // Selected keys are looked up in FilterEnumValues. For
                                        // example, two keys mapped to 3 and 5 give " (  t1.Col = 3
                                        // or  t1.Col = 5  ) ".
                                        sbTemp.Append(string.Format(" t1.{0} = {1} ", item.AdatbazisNev, item.FilterEnumValues[item.MultiSelectComboBox.SelectedItems[j].ToString()]));
                                        if (j != item.MultiSelectComboBox.SelectedItems.Count - 1)
                                            sbTemp.Append(" or ");
                                    }
                                    sbTemp.Append(" ) ");
                                    filterStrings.Add(sbTemp.ToString());
                                }
                            }
                            break;
                        case ColumnHeaderItemType.IRekord:
                            {
                                StringBuilder sbTemp = new StringBuilder();
                                if (item.MultiSelectComboBox.SelectedItems.Count > 0)
                                {
                                    // With a selection, the GetId values of the selected records
                                    // form an IN list, for example " ( t1.Col in (  4 , 9  )) ".
                                    sbTemp.Append(string.Format(" ( t1.{0} in ( ", item.AdatbazisNev));
                                    for (int j = 0; j < item.MultiSelectComboBox.SelectedItems.Count; j++)
                                    {
                                        sbTemp.Append(string.Format(" {0} ", (item.MultiSelectComboBox.SelectedItems[j] as IRekord).GetId()));
                                        if (j != item.MultiSelectComboBox.SelectedItems.Count - 1)
                                            sbTemp.Append(",");
                                    }
                                    sbTemp.Append(" )) ");
                                    filterStrings.Add(sbTemp.ToString());
                                }
                                else
                                {
                                    // With no selection, every record offered in the combo is
                                    // listed instead, so the results stay limited to those
                                    // records. An empty combo adds no condition.
                                    sbTemp.Append(string.Format(" ( t1.{0} in ( ", item.AdatbazisNev));
                                    int counter = 0;
                                    foreach (IRekord ir in item.MultiSelectComboBox.Items)
                                    {
                                        if (counter > 0)
                                            sbTemp.Append(",");
                                        sbTemp.Append(string.Format(" {0} ", ir.GetId()));
                                        counter++;
                                    }
                                    sbTemp.Append(" )) ");
                                    if (counter > 0)
                                        filterStrings.Add(sbTemp.ToString());
                                }
                            }
                            break;
                        case ColumnHeaderItemType.MaxDropDownCombobox:
                            {
                                StringBuilder sbTemp = new StringBuilder();
                                if (item.MaxDropDownComboBox.SelectedItems.Count > 0)
                                {
                                    // Same IN-list rule as the IRekord case, read from
                                    // MaxDropDownComboBox and its items.
                                    sbTemp.Append(string.Format(" ( t1.{0} in ( ", item.AdatbazisNev));
                                    for (int j = 0; j < item.MaxDropDownComboBox.SelectedItems.Count; j++)
                                    {
                                        sbTemp.Append(string.Format(" {0} ", (item.MaxDropDownComboBox.SelectedItems[j] as IRekord).GetId()));
                                        if (j != item.MaxDropDownComboBox.SelectedItems.Count - 1)
                                            sbTemp.Append(",");
                                    }
                                    sbTemp.Append(" )) ");
                                    filterStrings.Add(sbTemp.ToString());
                                }
                                else
                                {
                                    sbTemp.Append(string.Format(" ( t1.{0} in ( ", item.AdatbazisNev));
                                    int counter = 0;
                                    foreach (IRekord ir in item.MaxDropDownComboBox.Items)
                                    {
                                        if (counter > 0)
                                            sbTemp.Append(",");
                                        sbTemp.Append(string.Format(" {0} ", ir.GetId()));
                                        counter++;
                                    }
                                    sbTemp.Append(" )) ");
                                    if (counter > 0)
                                        filterStrings.Add(sbTemp.ToString());
                                }
                            }
                            break;
                        case ColumnHeaderItemType.Bool:
                            {
                                StringBuilder sbTemp = new StringBuilder();
                                if (item.MultiSelectComboBox.SelectedItems.Count > 0)
                                {
                                    sbTemp.Append(" ( ");
                                    for (int j = 0; j < item.MultiSelectComboBox.SelectedItems.Count; j++)
                                    {
                                        // "Igen" becomes = 1 and "Nem" becomes = 0. Selecting both
                                        // gives the two tests joined by or.
                                        if (item.MultiSelectComboBox.SelectedItems[j].ToString() == "Igen")
                                            sbTemp.Append(string.Format(" t1.{0} = 1 ", item.AdatbazisNev));
                                        else if (item.MultiSelectComboBox.SelectedItems[j].ToString() == "Nem")
                                            sbTemp.Append(string.Format(" t1.{0} = 0 ", item.AdatbazisNev));
                                        if (j != item.MultiSelectComboBox.SelectedItems.Count - 1)
                                            sbTemp.Append(" or ");
                                    }
                                    sbTemp.Append(" ) ");
                                    filterStrings.Add(sbTemp.ToString());
                                }
                            }
                            break;
                        case ColumnHeaderItemType.Number:
                            {
                                StringBuilder sbTemp = new StringBuilder();
                                decimal szam;
                                // NumberStyles.Float with the invariant culture accepts "12.5" or
                                // "-3e2" but not "12,5", so the latter adds no condition. The
                                // value is written back in invariant form as an equality test.
                                if (!string.IsNullOrEmpty(item.TextBox.Text) && decimal.TryParse(item.TextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out szam))
                                {
                                    sbTemp.Append(" ( ");
                                    sbTemp.Append(string.Format(" t1.{0} = {1} ", item.AdatbazisNev, szam.ToString(CultureInfo.InvariantCulture)));
                                    sbTemp.Append(" ) ");
                                    filterStrings.Add(sbTemp.ToString());
                                }
                            }
                            break;
                    }
                }
            }

            // Clauses are joined with " and ", each followed by a line break. With no clauses the
            // result is an empty string.
            for (int i = 0; i < filterStrings.Count; i++)
            {
                sb.AppendLine(filterStrings[i]);
                if (i != filterStrings.Count - 1)
                    sb.Append(" and ");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Copies each column's current width and display position back into the dictionary items,
        /// so the next rebuild restores them.
        /// </summary>
        public void SaveGridProperties()
        {
            if (dataGrid == null)
                return;
            // Columns and dictionary values are paired by position. This holds because the
            // callback added one column per value in dictionary order, and changing DisplayIndex
            // does not reorder Columns.
            var l = ListColumnHeaderItem.Values.ToList();
            int i = 0;
            foreach (DataGridColumn dgc in dataGrid.Columns)
            {
                // DisplayValue is the rendered width. Its string form is parsed back in the same
                // culture, and Index stores the user's column order for the ListColumnHeaderItem
                // callback.
                l[i].Width = Double.Parse(dgc.Width.DisplayValue.ToString());
                l[i].Index = dgc.DisplayIndex;
                i++;
            }
        }

        public virtual void Dispose()
        {
            // Grid properties are saved first, because the dictionaries are cleared right after.
            SaveGridProperties();
            // Clearing empties the dictionaries and collections in place, so any other holder of
            // the same instances also sees them empty.
            ListColumnHeaderItem.Clear();
            OCEntities.Clear();

            ListColumnHeaderItemOsszesites.Clear();
            OCEntitiesOsszesites.Clear();

            dataGrid = null;
            dataGridOsszesites = null;
            ucSav = null;

            if (webBrowser1 != null)
            {
                webBrowser1.Dispose();
                webBrowser1 = null;
            }
            if (ucChart != null)
            {
                ucChart.Dispose();
                ucChart = null;
            }
            if (ucChartOsszesites != null)
            {
                ucChartOsszesites.Dispose();
                ucChartOsszesites = null;
            }
            // The timer is stopped and unhooked before disposal, so no further tick calls
            // refresh_OnClick. The field still holds the disposed instance.
            if (Timer != null)
            {
                Timer.Stop();
                Timer.Tick -= _timer_Tick;
                Timer.Dispose();
            }
        }

        /// <summary>
        /// Rewrites the DateTime filters from both selectors, raises RefreshEvent, and in automatic
        /// mode scrolls to the last row. The flag is cleared in finally even if a handler throws.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            _isRefreshing = true;
            try
            {
            _refreshDateTimeFilter();
            // Runs after the interval selector, so when both selectors are visible and past index
            // 0, the month range overwrites the interval range.
            _refreshDateTimeFilterFromMonthSelector();

            RaiseRefreshEvent(this);

            if (cbAutomaticRefresh.SelectedIndex >= 1)
            {
                // dataGrid is used without a null check, so the table tab must exist once
                // automatic refresh is on and items are present.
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
        /// Does nothing unless cbTimeIntervalSelector is Visible, so its index is ignored while the
        /// combo is hidden or collapsed.
        /// </summary>
        public void _refreshDateTimeFilter()
        {
            if (cbTimeIntervalSelector.Visibility != System.Windows.Visibility.Visible)
                return;

            int index = cbTimeIntervalSelector.SelectedIndex;

            // Index 0 hands the DateTime filters back to the user by enabling them. Their current
            // bounds stay as they were.
            if (index < 1)
            {
                foreach (var item in ListColumnHeaderItem.Values)
                {
                    if (item.ColumnHeaderItemType == ColumnHeaderItemType.DateTime)
                    {
                        item.FilterDateTime.IsEnabled = true;
                    }
                }
            }
            else
            {
                // After the decrement, cases 0–5 are windows ending now (10 minutes and 1, 6, 12,
                // 24, 48 hours), 6 is today, 7 yesterday, 8 this week and 9 last week. For
                // example, SelectedIndex 3 becomes case 2, six hours back.
                index--;
                foreach (var item in ListColumnHeaderItem.Values)
                {
                    if (item.ColumnHeaderItemType == ColumnHeaderItemType.DateTime)
                    {
                        // Manual editing is switched off while the selector supplies the range.
                        item.FilterDateTime.IsEnabled = false;

                        switch (index)
                        {
                            case 0:
                                {
                                    DateTime dt;
                                    // The bounds use separate DateTime.Now readings. GetFilterSql
                                    // takes only the date of MettolDatum and the time of
                                    // MettolIdo, so milliseconds drop out.
                                    dt = DateTime.Now.AddMinutes(-10);
                                    item.FilterDateTime.MettolDatum = dt;
                                    item.FilterDateTime.MettolIdo = dt.TimeOfDay;
                                    item.FilterDateTime.MeddigDatum = DateTime.Now;
                                    item.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
                                }
                                break;
                            case 1:
                                {
                                    DateTime dt;
                                    dt = DateTime.Now.AddHours(-1);
                                    item.FilterDateTime.MettolDatum = dt;
                                    item.FilterDateTime.MettolIdo = dt.TimeOfDay;
                                    item.FilterDateTime.MeddigDatum = DateTime.Now;
                                    item.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
                                }
                                break;
                            case 2:
                                {
                                    DateTime dt;
                                    dt = DateTime.Now.AddHours(-6);
                                    item.FilterDateTime.MettolDatum = dt;
                                    item.FilterDateTime.MettolIdo = dt.TimeOfDay;
                                    item.FilterDateTime.MeddigDatum = DateTime.Now;
                                    item.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
                                }
                                break;
                            case 3:
                                {
                                    DateTime dt;
                                    dt = DateTime.Now.AddHours(-12);
                                    item.FilterDateTime.MettolDatum = dt;
                                    item.FilterDateTime.MettolIdo = dt.TimeOfDay;
                                    item.FilterDateTime.MeddigDatum = DateTime.Now;
                                    item.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
                                }
                                break;
                            case 4:
                                {
                                    DateTime dt;
                                    dt = DateTime.Now.AddHours(-24);
                                    item.FilterDateTime.MettolDatum = dt;
                                    item.FilterDateTime.MettolIdo = dt.TimeOfDay;
                                    item.FilterDateTime.MeddigDatum = DateTime.Now;
                                    item.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
                                }
                                break;
                            case 5:
                                {
                                    DateTime dt;
                                    dt = DateTime.Now.AddHours(-48);
                                    item.FilterDateTime.MettolDatum = dt;
                                    item.FilterDateTime.MettolIdo = dt.TimeOfDay;
                                    item.FilterDateTime.MeddigDatum = DateTime.Now;
                                    item.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
                                }
                                break;
                            case 6:
                                {
                                    // Today from 00:00:00 to 23:59:59; case 7 shifts both bounds
                                    // back one day.
                                    item.FilterDateTime.MettolDatum = DateTime.Now;
                                    item.FilterDateTime.MettolIdo = new TimeSpan(0, 0, 0);
                                    item.FilterDateTime.MeddigDatum = DateTime.Now;
                                    item.FilterDateTime.MeddigIdo = new TimeSpan(23, 59, 59);
                                }
                                break;
                            case 7:
                                {
                                    item.FilterDateTime.MettolDatum = DateTime.Now.AddDays(-1);
                                    item.FilterDateTime.MettolIdo = new TimeSpan(0, 0, 0);
                                    item.FilterDateTime.MeddigDatum = DateTime.Now.AddDays(-1);
                                    item.FilterDateTime.MeddigIdo = new TimeSpan(23, 59, 59);
                                }
                                break;
                            case 8:
                                {
                                    // Amennyivel múltban vagyunk, ezzel tolunk vissza
                                    int ido = (int)DateTime.Now.DayOfWeek - 1;
                                    // DayOfWeek counts Sunday as 0, so Sunday maps to 6 and ido
                                    // becomes the number of days since Monday. For example,
                                    // Wednesday (3) gives ido 2, a range from two days ago to four
                                    // days ahead.
                                    if (ido < 0)
                                        ido = 6;
                                    // hétfőtől-vasárnapig
                                    DateTime dt = DateTime.Now.AddDays(-ido);
                                    item.FilterDateTime.MettolDatum = dt;
                                    item.FilterDateTime.MettolIdo = new TimeSpan(0, 0, 0);
                                    item.FilterDateTime.MeddigDatum = DateTime.Now.AddDays(6 - ido);
                                    item.FilterDateTime.MeddigIdo = new TimeSpan(23, 59, 59);
                                }
                                break;
                            case 9:
                                {
                                    // Amennyivel múltban vagyunk, ezzel tolunk vissza
                                    int ido = (int)DateTime.Now.DayOfWeek - 1;
                                    if (ido < 0)
                                        ido = 6;
                                    // Hétfőtől-vasárnapig
                                    DateTime dt = DateTime.Now.AddDays(-ido);
                                    // Last week runs from this week's Monday minus 7 days to the
                                    // Sunday just before this week's Monday.
                                    item.FilterDateTime.MettolDatum = dt.AddDays(-7);
                                    item.FilterDateTime.MettolIdo = new TimeSpan(0, 0, 0);
                                    item.FilterDateTime.MeddigDatum = dt.AddDays(-1);
                                    item.FilterDateTime.MeddigIdo = new TimeSpan(23, 59, 59);
                                }
                                break;
                            default:
                                {
                                    // Adjusted index 10 and above reads the month list, with 10
                                    // giving its entry 0, the month DateTimeServer reported at
                                    // init. Each pass rewrites all DateTime columns, not only the
                                    // outer item.
                                    FilterDateTime fdMunkaido = _listTimeIntervalSelectorFilter[index - 10];
                                    foreach (var item2 in ListColumnHeaderItem.Values)
                                    {
                                        if (item2.ColumnHeaderItemType == ColumnHeaderItemType.DateTime)
                                        {
                                            item2.FilterDateTime.IsEnabled = false;
                                            item2.FilterDateTime.MettolDatum = fdMunkaido.MettolDatum;
                                            item2.FilterDateTime.MettolIdo = fdMunkaido.MettolIdo;
                                            item2.FilterDateTime.MeddigDatum = fdMunkaido.MeddigDatum;
                                            item2.FilterDateTime.MeddigIdo = fdMunkaido.MeddigIdo;
                                        }
                                    }
                                }
                                break;
                        }                       
                    }
                }
            }
        }

        private void _refreshDateTimeFilterFromMonthSelector()
        {
            // Like the interval selector, this does nothing unless cbMonthSelector is Visible.
            if (cbMonthSelector.Visibility != System.Windows.Visibility.Visible)
                return;

            int index = cbMonthSelector.SelectedIndex;
            FilterDateTime f;
            if (index < 1)
            {
                foreach (var item in ListColumnHeaderItem.Values)
                {
                    if (item.ColumnHeaderItemType == ColumnHeaderItemType.DateTime)
                    {
                        item.FilterDateTime.IsEnabled = true;
                    }
                }
            }
            else
            {
                // SelectedIndex n of 1 or more copies entry n-1, all four bounds, into every
                // DateTime column's filter and switches off manual editing.
                f = _listMunkaidoFilter[index - 1];
                foreach (var item in ListColumnHeaderItem.Values)
                {
                    if (item.ColumnHeaderItemType == ColumnHeaderItemType.DateTime)
                    {
                        item.FilterDateTime.IsEnabled = false;
                        item.FilterDateTime.MettolDatum = f.MettolDatum;
                        item.FilterDateTime.MettolIdo = f.MettolIdo;
                        item.FilterDateTime.MeddigDatum = f.MeddigDatum;
                        item.FilterDateTime.MeddigIdo = f.MeddigIdo;
                    }
                }
            }
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from routing further. Nothing is raised when the
            // grid has no selected item.
            e.Handled = true;
            DataGrid dg = sender as DataGrid;
            if (dg == null || dg.SelectedItem == null)
                return;

            RaiseItemSelectedEvent(this, dg.SelectedItem);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The question is asked only when the pager has more than one page. Yes leaves the
                // full export to ExportEvent handlers, No writes just the rows now in the grid,
                // and Cancel does nothing.
                if (dataPager.MaxPages > 1)
                {
                    MessageBoxResult r = MessageBoxWindow.Show($"Az összes ({ItemsCount} db) elemet szeretné exportálni?\nHa nem, akkor csak az aktuális táblázat lesz exportálva.", "Exportálás", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (r == MessageBoxResult.Yes)
                    {
                        RaiseExportEvent(this);
                    }
                    else if (r == MessageBoxResult.No)
                    {
                        // ExportCSV7 gets the column dictionary and the grid's items. An
                        // ObservableCollection of object passes the IEnumerable<object> cast.
                        Babilon.Display.Utils.Utils.ExportCSV7(ListColumnHeaderItem, dataGrid.ItemsSource as IEnumerable<object>);
                    }
                }
                else
                    Babilon.Display.Utils.Utils.ExportCSV7(ListColumnHeaderItem, dataGrid.ItemsSource as IEnumerable<object>);

            }
            catch (Exception ex1)
            {
                // Any export failure is logged and shown to the user instead of propagating.
                Program.LogExceptionAndMessageBox(ex1, "Export", "Hiba az exportáláskor!");
            }
        }

        private void new_OnClick(object sender, RoutedEventArgs e)
        {
            RaiseNewEvent(this);
        }

        private void edit_OnClick(object sender, RoutedEventArgs e)
        {
            // Ignored while the edit button is not Visible, which follows IsEditVisible.
            if (ucKezelesButtons.bEdit.Visibility != System.Windows.Visibility.Visible)
                return;

            object o = null;
            // Only the main grid's selection is used; the Osszesites grid plays no part in
            // editing.
            o = dataGrid.SelectedItem;

            if (o == null)
            {
                MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
                RaiseEditEvent(this, o);
        }

        private void extraButton1_OnClick(object sender, RoutedEventArgs e)
        {
            RaiseExtraButton1Event(this);
        }
        private void extraButton2_OnClick(object sender, RoutedEventArgs e)
        {
            RaiseExtraButton2Event(this);
        }

        private void dataPager_IndexChanged(object sender, EventArgs e)
        {
            // The flag is held while the handler runs. The Windows Forms timer ticks on the UI
            // thread, so it can only interrupt when the handler pumps messages, for example by
            // showing a modal window.
            _isRefreshing = true;
            RaiseIndexChangedEvent(this, dataPager.Index);
            _isRefreshing = false;
        }

        private void dataGridOsszesites_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            // Clears both row and cell selection, so the Osszesites grid never keeps a highlighted
            // row.
            dg.UnselectAll();
            dg.UnselectAllCells();
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based within the current items, so the first loaded row is labelled
            // 1 on every page.
            if (IsShowRowHeader)
                e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }
    }
}
