/*
 * A WPF control that shows entity rows in a DataGrid whose columns and filter widgets are
 * generated from ColumnHeaderItem definitions, alongside chart, map and summary tabs, a pager and
 * buttons that raise events for the host. Assigning ListColumnHeaderItem builds the grid columns
 * and filter widgets. GetFilterSql later reads the same ColumnHeaderItem objects and their widgets
 * to produce a WHERE fragment of clauses joined by "and". The time-interval and month selectors
 * write date ranges into each DateTime column's FilterDateTime before RefreshEvent is raised. A
 * WinForms timer, started once CBAutomaticRefreshFunctionId turns positive, repeats the refresh
 * every 5 to 60 seconds.
 */
using Elvelor.Display.Utils;
using TalsaTix.Classes;
using Babilon.Display;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.WPF.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Timer = System.Windows.Forms.Timer;

namespace Elvelor.Display.Controls {
	public partial class UCGridView {
		#region Properties

		/// <summary>
		/// Filled by _initMonthSelector with 18 month ranges, in the same order as the entries it
		/// adds to cbMonthSelector. It stays null until the month selector is first made visible.
		/// </summary>
		private List<MunkaidoFilter> _listMunkaidoFilter;

		/// <summary>
		/// Set only by cbTimeIntervalFilterSelector_SelectionChanged and exposed read-only. A zero
		/// TimeSpan means selector index 0; this class does not read it anywhere else.
		/// </summary>
		private TimeSpan _tsTimeIntervalFilter;
		public TimeSpan TSTimeIntervalFilter {
			get { return _tsTimeIntervalFilter; }
		}

		/// <summary>
		/// A plain field, not a dependency property, so it cannot be bound. DataGrid_LoadingRow
		/// reads it as rows load, so a change only affects rows loaded afterwards.
		/// </summary>
		private bool _isShowRowHeader;
		public bool IsShowRowHeader {
			get { return _isShowRowHeader; }
			set { _isShowRowHeader = value; }
		}

		#endregion

		#region Timer 
		/// <summary>
		/// Created once by _initTimer and never replaced. It stays null if
		/// CBAutomaticRefreshFunctionId never becomes positive, which is why Dispose checks for
		/// null.
		/// </summary>
		private Timer _timer;
		public Timer Timer { get { return _timer; } }

		/// <summary>
		/// The earliest moment at which the next timer tick may refresh. Ticks arrive every second,
		/// but a refresh runs only once this time has passed.
		/// </summary>
		private DateTime _lastRefreshTime;

		public int CBAutomaticRefreshFunctionId {
			get { return (int)GetValue(CBAutomaticRefreshFunctionIdProperty); }
			set { SetValue(CBAutomaticRefreshFunctionIdProperty, value); }
		}
		/// <summary>
		/// The default is -1, and the callback starts the timer only for values above zero. Later
		/// setting it back to zero or a negative value does not stop a timer that is already
		/// running.
		/// </summary>
		public static readonly DependencyProperty CBAutomaticRefreshFunctionIdProperty = DependencyProperty.Register("CBAutomaticRefreshFunctionId", typeof(int), typeof(UCGridView), new PropertyMetadata(-1, CBAutomaticRefreshFunctionId_OnPropertyChanged));
		private static void CBAutomaticRefreshFunctionId_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			UCGridView uc = d as UCGridView;
			int newFunctionId = (int)e.NewValue;
			if (newFunctionId > 0) {
				uc._initTimer();
			}
		}
		/// <summary>
		/// True while refresh_OnClick or dataPager_IndexChanged is running, so a timer tick that
		/// arrives meanwhile skips instead of starting a second refresh.
		/// </summary>
		private bool _isRefreshing;

		/// <summary>
		/// The null check makes repeated calls harmless. The first automatic refresh can come no
		/// sooner than one second after start, and only if cbAutomaticRefresh has an index of 1 or
		/// more.
		/// </summary>
		private void _initTimer() {
			if (_timer == null) {
				_timer = new Timer { Interval = 1000 };
				_timer.Tick += _timer_Tick;
				_lastRefreshTime = DateTime.Now.AddSeconds(1);
				_timer.Start();
			}
		}

		/// <summary>
		/// Runs every second. Once due, it refreshes and schedules the next refresh by
		/// cbAutomaticRefresh index: 1 gives 5 s, 2 gives 10 s, 3 gives 30 s, 4 gives 60 s.
		/// Example: index 2 and a refresh at 10:00:00 set the next due time just after 10:00:10. An
		/// index of 5 or more leaves the due time in the past, so such a choice refreshes on every
		/// tick. While auto-refresh is off (index 0), the due time also stays in the past, so
		/// turning it on refreshes at the next tick.
		/// </summary>
		private void _timer_Tick(object sender, EventArgs e) {
			try {
				if (_lastRefreshTime < DateTime.Now) {
					if (_isRefreshing || cbAutomaticRefresh.SelectedIndex < 1) {
						return;
					}
					// refresh_OnClick ignores its event-args parameter, so passing null is enough.
					// Any exception from the host's refresh handlers ends up in the catch below.
					refresh_OnClick(this, null);
					switch (cbAutomaticRefresh.SelectedIndex) {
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
			} catch(Exception ex) {
				// Exceptions are logged and swallowed, so the timer keeps ticking after a failed
				// refresh.
				Program.LogException(ex, "_timer_Tick", "Hiba az UCGridView timerében");
			}
		}
		#endregion Timer

		/// <summary>
		/// InitializeComponent must run first because every later line touches named XAML elements.
		/// Each tab's Header receives its normal icon and its Tag the selected icon;
		/// tc_SelectionChanged swaps the two. The tab selection is set last, after every Header/Tag
		/// pair is filled.
		/// </summary>
		public UCGridView() {
			InitializeComponent();
			_tsTimeIntervalFilter = new TimeSpan();
			// Makes the XAML bindings resolve against this control's own dependency properties.
			DataContext = this;
			// The new / edit buttons follow IsNewVisible / IsEditVisible; the grid has no delete.
			ucKezelesButtons.bNew.SetBinding(VisibilityProperty, new Binding("IsNewVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
			ucKezelesButtons.bEdit.SetBinding(VisibilityProperty, new Binding("IsEditVisible") { Source = this, Converter = new BooleanToVisibilityConverter() });
			ucKezelesButtons.bDelete.Visibility = Visibility.Collapsed;
			// Index 0 means "manual": _refreshDateTimeFilter leaves DateTime filters editable. At
			// this point ListColumnHeaderItem is still the empty default, so any SelectionChanged
			// run changes nothing.
			cbTimeIntervalSelector.SelectedIndex = 0;
			//загружаем иконки по умолчанию для табиконок
			var bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Grid.png"));
			tiTable.Header = bi;
			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/GridSelected.png"));
			tiTable.Tag = bi;

			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Chart.png"));
			tiChart.Header = bi;
			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/ChartSelected.png"));
			tiChart.Tag = bi;

			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Map.png"));
			tiMap.Header = bi;
			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/MapSelected.png"));
			tiMap.Tag = bi;

			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Sav.png"));
			tiSav.Header = bi;
			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/SavSelected.png"));
			tiSav.Tag = bi;

			// The summary tabs reuse the same chart and grid icon pairs as the main tabs.
			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Chart.png"));
			tiChartOsszesites.Header = bi;
			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/ChartSelected.png"));
			tiChartOsszesites.Tag = bi;

			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/Grid.png"));
			tiTableOsszesites.Header = bi;
			bi = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kimutatas/GridSelected.png"));
			tiTableOsszesites.Tag = bi;

			tc.SelectedIndex = 0;
		}

		#region Listák és a hozzájuk tartozó Property-k, Callback-ek
		/// <summary>
		/// The values are enumerated in dictionary order. That order fixes the grid column order,
		/// and SaveGridProperties relies on it when matching columns to items by position. Until a
		/// value is assigned, every instance reads the single default dictionary created at
		/// registration.
		/// </summary>
		public Dictionary<string, ColumnHeaderItem> ListColumnHeaderItem {
			get { return (Dictionary<string, ColumnHeaderItem>)GetValue(ListColumnHeaderItemProperty); }
			set { SetValue(ListColumnHeaderItemProperty, value); }
		}
		/// <summary>
		/// The change callback fires only when a different dictionary object is assigned. Adding to
		/// or removing from the current dictionary does not rebuild the columns.
		/// </summary>
		public static readonly DependencyProperty ListColumnHeaderItemProperty = DependencyProperty.Register("ListColumnHeaderItem", typeof(Dictionary<string, ColumnHeaderItem>), typeof(UCGridView), new PropertyMetadata(new Dictionary<string, ColumnHeaderItem>(), ListColumnHeaderItem_OnPropertyChanged));
		/// <summary>
		/// Rebuilds the grid from scratch. It creates one text column per item, adds that item's
		/// filter widget, and then applies the saved display order. It expects a non-null
		/// dictionary.
		/// </summary>
		private static void ListColumnHeaderItem_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			UCGridView uc = d as UCGridView;
			Dictionary<string, ColumnHeaderItem> newList = e.NewValue as Dictionary<string, ColumnHeaderItem>;

			// régi columnHeader et rémovuolni
			uc.dataGrid.Columns.Clear();
			// The filter panel is cleared together with the columns, so no widget from the
			// previous definition set survives.
			uc.wpFilter.Children.Clear();
			// új columHeader felvilla
			int ind = 0;
			// Every item gets a column, in dictionary order, bound to the item's PropertyPath and
			// titled with its HeaderNev.
			foreach(var item in newList.Values) {
				DataGridTextColumn dataGridColumn = new DataGridTextColumn() {
					Header = item.HeaderNev,
					Binding = new Binding(item.PropertyPath)
				};

				// Disabled items still get a collapsed column. This keeps column positions aligned
				// with dictionary positions for SaveGridProperties.
				if(!item.IsEnabled) dataGridColumn.Visibility = Visibility.Collapsed;

				// A negative Width keeps the column's default width. Otherwise the double converts
				// to a pixel DataGridLength.
				if(item.Width >= 0) {
					dataGridColumn.Width = item.Width;
				}

				// The filter widgets (MultiSelectComboBox, TextBox, MaxDropDownComboBox) belong to
				// the item itself, not to this control. That is why GetFilterSql can later read
				// their selection straight from the same ColumnHeaderItem.
				if(item.IsFilterable) {
					switch(item.ColumnHeaderItemType) {
						case ColumnHeaderItemType.DateTime:
							// The DateTime filter control is bound to FilterDateTime, the same
							// object that _refreshDateTimeFilter and the month selector overwrite.
							// Preset choices therefore show up in this control.
							TalsaTix.WPF.Controls.UCDateTimeFilter myUCDateTimeFilter = new TalsaTix.WPF.Controls.UCDateTimeFilter() {
								DataContext = item.FilterDateTime,
							};
							uc.wpFilter.Children.Add(myUCDateTimeFilter);
							break;
						// The combo lists the keys of FilterEnumValues. GetFilterSql maps each
						// selected key back to its value for the SQL.
						case ColumnHeaderItemType.Enum:
							item.MultiSelectComboBox.Width = 160;
							item.MultiSelectComboBox.ItemsSource = item.FilterEnumValues.Keys;

							TalsaTix.WPF.Controls.MyLabel label = new TalsaTix.WPF.Controls.MyLabel();
							label.Content = string.Format("{0}: ", item.LabelContent);

							TalsaTix.WPF.Controls.MyStackPanel sp = new TalsaTix.WPF.Controls.MyStackPanel{ Orientation = Orientation.Horizontal};
							sp.Children.Add(label);
							sp.Children.Add(item.MultiSelectComboBox);
							uc.wpFilter.Children.Add(sp);
							// Only the Enum and IRekord branches store their panel in Tag; the
							// other branches leave Tag unchanged.
							item.Tag = sp;

							break;
						// Items are not assigned here. GetFilterSql casts every selected or listed
						// entry to IRekord, so the combo must hold IRekord objects.
						case ColumnHeaderItemType.IRekord:
							item.MultiSelectComboBox.Width = 160;

							TalsaTix.WPF.Controls.MyLabel labelIR = new TalsaTix.WPF.Controls.MyLabel();
							labelIR.Content = string.Format("{0}: ", item.LabelContent);
							TalsaTix.WPF.Controls.MyStackPanel spIR = new TalsaTix.WPF.Controls.MyStackPanel {Orientation = Orientation.Horizontal};
							spIR.Children.Add(labelIR);
							spIR.Children.Add(item.MultiSelectComboBox);
							uc.wpFilter.Children.Add(spIR);
							item.Tag = spIR;
							break;
						// GetFilterSql has no branch for this type, so this widget adds no clause
						// to the SQL.
						case ColumnHeaderItemType.MaxDropDownCombobox:
							item.MaxDropDownComboBox.Width = 160;

							TalsaTix.WPF.Controls.MyLabel labelMaxDropDownCombobox = new TalsaTix.WPF.Controls.MyLabel();
							labelMaxDropDownCombobox.Content = string.Format("{0}: ", item.LabelContent);
							TalsaTix.WPF.Controls.MyStackPanel spMaxDropDownCombobox = new TalsaTix.WPF.Controls.MyStackPanel { Orientation = Orientation.Horizontal };
							spMaxDropDownCombobox.Children.Add(labelMaxDropDownCombobox);
							spMaxDropDownCombobox.Children.Add(item.MaxDropDownComboBox);
							uc.wpFilter.Children.Add(spMaxDropDownCombobox);
							break;
						// GetFilterSql compares the selected strings with these exact two
						// literals. Any change here must be repeated there.
						case ColumnHeaderItemType.Bool:
							item.MultiSelectComboBox.Width = 60;

							item.MultiSelectComboBox.ItemsSource = new string[]{ "Igen", "Nem"};

							TalsaTix.WPF.Controls.MyLabel labelBool = new TalsaTix.WPF.Controls.MyLabel();
							labelBool.Content = string.Format("{0}: ", item.LabelContent);

							TalsaTix.WPF.Controls.MyStackPanel spBool = new TalsaTix.WPF.Controls.MyStackPanel { Orientation = Orientation.Horizontal };
							spBool.Children.Add(labelBool);
							spBool.Children.Add(item.MultiSelectComboBox);

							uc.wpFilter.Children.Add(spBool);
							break;
						// Free text that GetFilterSql parses as a decimal. Empty or unparseable
						// text adds no filter.
						case ColumnHeaderItemType.Number:
							item.TextBox.Width = 150;
							item.TextBox.VerticalAlignment = VerticalAlignment.Center;

							TalsaTix.WPF.Controls.MyLabel labelNumber = new TalsaTix.WPF.Controls.MyLabel();
							labelNumber.Content = string.Format("{0}: ", item.LabelContent);

							TalsaTix.WPF.Controls.MyStackPanel spNumber = new TalsaTix.WPF.Controls.MyStackPanel { Orientation = Orientation.Horizontal };
							spNumber.Children.Add(labelNumber);
							spNumber.Children.Add(item.TextBox);

							uc.wpFilter.Children.Add(spNumber);
							break;
					}
				}
				uc.dataGrid.Columns.Add(dataGridColumn);
				ind++;
			}

			#region index beallitasa
			// This is an insertion sort by Index. Each item is placed before the first
			// already-sorted item with a larger Index, so equal indexes keep dictionary order.
			// Example: indexes 2, -1, 0 give [2], then [-1, 2], then [-1, 0, 2].
			List<ColumnHeaderItem> orderedItems = new List<ColumnHeaderItem>();
			int ind2 = 0;
			foreach(ColumnHeaderItem item in newList.Values) {
				ind2 = 0;
				foreach(var orderedItem in orderedItems) {
					if(item.Index < orderedItem.Index) {
						break;
					}
					ind2++;
				}

				orderedItems.Insert(ind2, item);
			}
			ind2 = 0;
			// Items with Index 0 or more move the column whose header text equals their HeaderNev
			// to that DisplayIndex; the first matching header wins. Items with -1 get a running
			// number as their Index but keep their column position. In the example above, the -1
			// item gets Index 0, and the other two columns get DisplayIndex 0 and 2.
			foreach(var orderedItem in orderedItems) {
				if(orderedItem.Index > -1) {
					foreach(DataGridColumn dgColumn in uc.dataGrid.Columns) {
						if(orderedItem.HeaderNev == dgColumn.Header.ToString()) {
							dgColumn.DisplayIndex = orderedItem.Index;
							break;
						}

					}
				} else orderedItem.Index = ind2++;
			}
			#endregion
		}

		/// <summary>
		/// The host fills this collection. refresh_OnClick scrolls to its last element, and Dispose
		/// clears it.
		/// </summary>
		public ObservableCollection<ICSV> OCEntities {
			get { return (ObservableCollection<ICSV>)GetValue(OCEntitiesProperty); }
			set { SetValue(OCEntitiesProperty, value); }
		}
		public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<ICSV>), typeof(UCGridView), new PropertyMetadata(new ObservableCollection<ICSV>()));


		/// <summary>
		/// Summary-tab columns. They are built like the main columns but get no filter widgets and
		/// no DisplayIndex ordering.
		/// </summary>
		public Dictionary<string, ColumnHeaderItem> ListColumnHeaderItemOsszesites {
			get { return (Dictionary<string, ColumnHeaderItem>)GetValue(ListColumnHeaderItemOsszesitesProperty); }
			set { SetValue(ListColumnHeaderItemOsszesitesProperty, value); }
		}
		public static readonly DependencyProperty ListColumnHeaderItemOsszesitesProperty = DependencyProperty.Register("ListColumnHeaderItemOsszesites", typeof(Dictionary<string, ColumnHeaderItem>), typeof(UCGridView), new PropertyMetadata(new Dictionary<string, ColumnHeaderItem>(), ListColumnHeaderItemOsszesites_OnPropertyChanged));
		/// <summary>
		/// Clears and rebuilds dataGridOsszesites only. The main grid and the filter panel are
		/// untouched.
		/// </summary>
		private static void ListColumnHeaderItemOsszesites_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			UCGridView uc = d as UCGridView;
			Dictionary<string, ColumnHeaderItem> newList = e.NewValue as Dictionary<string, ColumnHeaderItem>;

			// régi columnHeader és rémovuolni
			uc.dataGridOsszesites.Columns.Clear();
			// új columHeader felvilla
			int ind = 0;
			foreach(var item in newList.Values) {
				DataGridTextColumn dataGridColumn = new DataGridTextColumn() {
					Header = item.HeaderNev,
					Binding = new Binding(item.PropertyPath)
				};

				if(!item.IsEnabled) dataGridColumn.Visibility = Visibility.Collapsed;

				if(item.Width >= 0) {
					dataGridColumn.Width = item.Width;
				}

				uc.dataGridOsszesites.Columns.Add(dataGridColumn);
				ind++;
			}
		}

		/// <summary>
		/// Rows for the summary tab. Dispose clears this collection as well.
		/// </summary>
		public ObservableCollection<ICSV> OCEntitiesOsszesites {
			get { return (ObservableCollection<ICSV>)GetValue(OCEntitiesOsszesitesProperty); }
			set { SetValue(OCEntitiesOsszesitesProperty, value); }
		}
		public static readonly DependencyProperty OCEntitiesOsszesitesProperty = DependencyProperty.Register("OCEntitiesOsszesites", typeof(ObservableCollection<ICSV>), typeof(UCGridView), new PropertyMetadata(new ObservableCollection<ICSV>()));
		#endregion

		#region Dependency Properties

		#region DataPager
		public bool IsDataPagerVisible {
			get { return (bool)GetValue(IsDataPagerVisibleProperty); }
			set { SetValue(IsDataPagerVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsDataPagerVisibleProperty = DependencyProperty.Register("IsDataPagerVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));

		/// <summary>
		/// Set by the host. This class reads it only to show the total in the export question.
		/// </summary>
		public int ItemsCount {
			get { return (int)GetValue(ItemsCountProperty); }
			set { SetValue(ItemsCountProperty, value); }
		}
		public static readonly DependencyProperty ItemsCountProperty = DependencyProperty.Register("ItemsCount", typeof(int), typeof(UCGridView), new PropertyMetadata(0));
		#endregion DataPager


		public Brush LabelsForeground {
			get { return (Brush)GetValue(LabelsForegroundProperty); }
			set { SetValue(LabelsForegroundProperty, value); }
		}
		public static readonly DependencyProperty LabelsForegroundProperty = DependencyProperty.Register("LabelsForeground", typeof(Brush), typeof(UCGridView), new PropertyMetadata(Brushes.White));

		public DataGridSelectionMode SelectionMode {
			get { return (DataGridSelectionMode)GetValue(SelectionModeProperty); }
			set { SetValue(SelectionModeProperty, value); }
		}
		public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(DataGridSelectionMode), typeof(UCGridView), new PropertyMetadata(DataGridSelectionMode.Single));
		#region TabItems
		/// <summary>
		/// Visibility flags for the six tabs; all default to hidden.
		/// </summary>
		public bool IsTabItemTablazatVisible {
			get { return (bool)GetValue(IsTabItemTablazatVisibleProperty); }
			set { SetValue(IsTabItemTablazatVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsTabItemTablazatVisibleProperty = DependencyProperty.Register("IsTabItemTablazatVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));

		public bool IsTabItemChartVisible {
			get { return (bool)GetValue(IsTabItemChartVisibleProperty); }
			set { SetValue(IsTabItemChartVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsTabItemChartVisibleProperty = DependencyProperty.Register("IsTabItemChartVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));

		public bool IsTabItemMapVisible {
			get { return (bool)GetValue(IsTabItemMapVisibleProperty); }
			set { SetValue(IsTabItemMapVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsTabItemMapVisibleProperty = DependencyProperty.Register("IsTabItemMapVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));

		public bool IsTabItemSavVisible {
			get { return (bool)GetValue(IsTabItemSavVisibleProperty); }
			set { SetValue(IsTabItemSavVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsTabItemSavVisibleProperty = DependencyProperty.Register("IsTabItemSavVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));

		public bool IsTabItemOsszesitesVisible {
			get { return (bool)GetValue(IsTabItemOsszesitesVisibleProperty); }
			set { SetValue(IsTabItemOsszesitesVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsTabItemOsszesitesVisibleProperty = DependencyProperty.Register("IsTabItemOsszesitesVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));

		public bool IsTabItemChartOsszesitesVisible {
			get { return (bool)GetValue(IsTabItemChartOsszesitesVisibleProperty); }
			set { SetValue(IsTabItemChartOsszesitesVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsTabItemChartOsszesitesVisibleProperty = DependencyProperty.Register("IsTabItemChartOsszesitesVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));
		#endregion TabItems

		#region Buttons
		#region Refresh
		public bool IsRefreshVisible {
			get { return (bool)GetValue(IsRefreshVisibleProperty); }
			set { SetValue(IsRefreshVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsRefreshVisibleProperty = DependencyProperty.Register("IsRefreshVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(true));

		public string RefreshButtonToolTip {
			get { return (string)GetValue(RefreshButtonToolTipProperty); }
			set { SetValue(RefreshButtonToolTipProperty, value); }
		}
		public static readonly DependencyProperty RefreshButtonToolTipProperty = DependencyProperty.Register("RefreshButtonToolTip", typeof(string), typeof(UCGridView), new PropertyMetadata("Frissítés"));
		/// <summary>
		/// Handlers run after the DateTime filters have been recomputed from the selectors.
		/// GetFilterSql called inside a handler therefore sees the current range.
		/// </summary>
		public delegate void RefreshEventHandler(object sender);
		public event RefreshEventHandler RefreshEvent;
		private void RaiseRefreshEvent(object sender) {
			// if event has no subscribers, it will be null
			if(RefreshEvent != null) RefreshEvent.Invoke(sender);
		}
		#endregion Refresh

		#region New
		public bool IsNewVisible {
			get { return (bool)GetValue(IsNewVisibleProperty); }
			set { SetValue(IsNewVisibleProperty, value); }
		}
		/// <summary>
		/// Bound to bNew's Visibility in the constructor.
		/// </summary>
		public static readonly DependencyProperty IsNewVisibleProperty = DependencyProperty.Register("IsNewVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(true));

		public delegate void NewEventHandler(object sender);
		public event NewEventHandler NewEvent;
		private void RaiseNewEvent(object sender) {
			// if event has no subscribers, it will be null
			if(NewEvent != null) NewEvent.Invoke(sender);
		}
		#endregion New

		#region Edit
		public bool IsEditVisible {
			get { return (bool)GetValue(IsEditVisibleProperty); }
			set { SetValue(IsEditVisibleProperty, value); }
		}
		/// <summary>
		/// Bound to bEdit's Visibility in the constructor. edit_OnClick also checks the resulting
		/// visibility.
		/// </summary>
		public static readonly DependencyProperty IsEditVisibleProperty = DependencyProperty.Register("IsEditVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(true));

		/// <summary>
		/// Receives the grid's selected row; edit_OnClick raises it only when that row is an ICSV.
		/// </summary>
		public delegate void EditEventHandler(object sender, ICSV item);
		public event EditEventHandler EditEvent;
		private void RaiseEditEvent(object sender, ICSV item) {
			// if event has no subscribers, it will be null
			if(EditEvent != null) EditEvent.Invoke(sender, item);
		}
		#endregion Edit

		#region Export
		public bool IsExportVisible {
			get { return (bool)GetValue(IsExportVisibleProperty); }
			set { SetValue(IsExportVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsExportVisibleProperty = DependencyProperty.Register("IsExportVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(true));

		/// <summary>
		/// Raised only when the pager has more than one page and the user answers Yes. The handler
		/// has to gather all rows itself and can pass them to Export.
		/// </summary>
		public delegate void ExportEventHandler(object sender);
		public event ExportEventHandler ExportEvent;
		private void RaiseExportEvent(object sender) {
			// if event has no subscribers, it will be null
			if(ExportEvent != null) ExportEvent.Invoke(sender);
		}
		#endregion Export

		#region ExtraButton1
		public bool IsExtraButton1Visible {
			get { return (bool)GetValue(IsExtraButton1VisibleProperty); }
			set { SetValue(IsExtraButton1VisibleProperty, value); }
		}
		/// <summary>
		/// The extra buttons are hidden by default and only raise their events; what they do is
		/// left to the host.
		/// </summary>
		public static readonly DependencyProperty IsExtraButton1VisibleProperty = DependencyProperty.Register("IsExtraButton1Visible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));

		public string ExtraButton1ToolTip {
			get { return (string)GetValue(ExtraButton1ToolTipProperty); }
			set { SetValue(ExtraButton1ToolTipProperty, value); }
		}
		public static readonly DependencyProperty ExtraButton1ToolTipProperty = DependencyProperty.Register("ExtraButton1ToolTip", typeof(string), typeof(UCGridView), new PropertyMetadata(""));

		public ImageSource ExtraButton1Source {
			get { return (ImageSource)GetValue(ExtraButton1SourceProperty); }
			set { SetValue(ExtraButton1SourceProperty, value); }
		}
		public static readonly DependencyProperty ExtraButton1SourceProperty = DependencyProperty.Register("ExtraButton1Source", typeof(ImageSource), typeof(UCGridView), new PropertyMetadata(null));

		public delegate void ExtraButton1EventHandler(object sender);
		public event ExtraButton1EventHandler ExtraButton1Event;
		private void RaiseExtraButton1Event(object sender) {
			// if event has no subscribers, it will be null
			if(ExtraButton1Event != null) ExtraButton1Event.Invoke(sender);
		}
		#endregion ExtraButton1

		#region ExtraButton2
		public bool IsExtraButton2Visible {
			get { return (bool)GetValue(IsExtraButton2VisibleProperty); }
			set { SetValue(IsExtraButton2VisibleProperty, value); }
		}
		public static readonly DependencyProperty IsExtraButton2VisibleProperty = DependencyProperty.Register("IsExtraButton2Visible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));

		public string ExtraButton2ToolTip {
			get { return (string)GetValue(ExtraButton2ToolTipProperty); }
			set { SetValue(ExtraButton2ToolTipProperty, value); }
		}
		public static readonly DependencyProperty ExtraButton2ToolTipProperty = DependencyProperty.Register("ExtraButton2ToolTip", typeof(string), typeof(UCGridView), new PropertyMetadata(""));

		public ImageSource ExtraButton2Source {
			get { return (ImageSource)GetValue(ExtraButton2SourceProperty); }
			set { SetValue(ExtraButton2SourceProperty, value); }
		}
		public static readonly DependencyProperty ExtraButton2SourceProperty = DependencyProperty.Register("ExtraButton2Source", typeof(ImageSource), typeof(UCGridView), new PropertyMetadata(null));

		public delegate void ExtraButton2EventHandler(object sender);
		public event ExtraButton2EventHandler ExtraButton2Event;
		private void RaiseExtraButton2Event(object sender) {
			// if event has no subscribers, it will be null
			if(ExtraButton2Event != null) ExtraButton2Event.Invoke(sender);
		}
		#endregion ExtraButton2
		#endregion Buttons

		#region Selectors

		#region MonthSelector
		public bool IsMonthSelectorVisible {
			get { return (bool)GetValue(IsMonthSelectorVisibleProperty); }
			set { SetValue(IsMonthSelectorVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsMonthSelectorVisibleProperty = DependencyProperty.Register("IsMonthSelectorVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false, IsMonthSelectorVisible_OnPropertyChanged));
		/// <summary>
		/// Each change to true calls _initMonthSelector. That builds a new month list and adds 18
		/// more entries to whatever cbMonthSelector already holds.
		/// </summary>
		private static void IsMonthSelectorVisible_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			UCGridView uc = d as UCGridView;
			bool monthSelectorVisible = (bool)e.NewValue;
			if(monthSelectorVisible) {
				uc._initMonthSelector();
			}
		}
		#endregion MonthSelector

		#region TimeIntervalSelector
		public bool IsTimeIntervalSelectorVisible {
			get { return (bool)GetValue(IsTimeIntervalSelectorVisibleProperty); }
			set { SetValue(IsTimeIntervalSelectorVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsTimeIntervalSelectorVisibleProperty = DependencyProperty.Register("IsTimeIntervalSelectorVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));
		#endregion

		#region TimeIntervalFilterSelector
		public bool IsTimeIntervalFilterSelectorVisible {
			get { return (bool)GetValue(IsTimeIntervalFilterSelectorVisibleProperty); }
			set { SetValue(IsTimeIntervalFilterSelectorVisibleProperty, value); }
		}
		public static readonly DependencyProperty IsTimeIntervalFilterSelectorVisibleProperty = DependencyProperty.Register("IsTimeIntervalFilterSelectorVisible", typeof(bool), typeof(UCGridView), new PropertyMetadata(false));
		#endregion

		#endregion Selectors

		#endregion Dependency Properties

		#region SelectionChanged
		/// <summary>
		/// Raised by a double-click on the main grid while a row is selected.
		/// </summary>
		public delegate void ItemSelectedEventHandler(object sender, ICSV item);
		public event ItemSelectedEventHandler ItemSelectedEvent;
		private void RaiseItemSelectedEvent(object sender, ICSV item) {
			// if event has no subscribers, it will be null
			if(ItemSelectedEvent != null) ItemSelectedEvent.Invoke(sender, item);
		}
		#endregion SelectionChanged

		#region IndexChanged

		/// <summary>
		/// Carries the pager's new Index, so the host can load that page.
		/// </summary>
		public delegate void IndexChangedEventHandler(object sender, int newIndex);
		public event IndexChangedEventHandler IndexChangedEvent;
		private void RaiseIndexChangedEvent(object sender, int newIndex) {
			// if event has no subscribers, it will be null
			if(IndexChangedEvent != null) IndexChangedEvent.Invoke(sender, newIndex);
		}

		#endregion IndexChanged

		#region Menu Functions

		/// <summary>
		/// Thin pass-throughs to the pager, so the host can reset paging or read its position and
		/// page size.
		/// </summary>
		public void GoFirstPage() {
			dataPager.GoFirstPage();
		}

		public int Index() {
			return dataPager.Index;
		}

		public int ItemPerSeat() {
			return dataPager.ItemPerSeat;
		}



		/// <summary>
		/// Builds a WHERE fragment from each item that is both IsFilterable and IsEnabled. Each
		/// contributing item adds one parenthesised clause on t1 plus its AdatbazisNev, and values
		/// are written into the text directly. Example: an Enum item named Status with two selected
		/// keys mapping to 1 and 3 yields a clause like "( t1.Status = 1 or t1.Status = 3 )". If no
		/// item contributes, the result is an empty string.
		/// </summary>
		public string GetFilterSql() {
			StringBuilder filterSql = new StringBuilder();
			List<string> fieldFilterSql = new List<string>();

			foreach(var columnheaderItemPair in ListColumnHeaderItem) {
				if(columnheaderItemPair.Value.IsFilterable && columnheaderItemPair.Value.IsEnabled) {
					switch(columnheaderItemPair.Value.ColumnHeaderItemType) {
						// Always contributes while enabled, with inclusive bounds on both ends. It
						// takes the date part of MettolDatum/MeddigDatum and the hours, minutes
						// and seconds of MettolIdo/MeddigIdo, so milliseconds are dropped. The
						// quoted literal uses DateTime's default text for the current culture.
						case ColumnHeaderItemType.DateTime:
							StringBuilder dateTimeSql = new StringBuilder();

							dateTimeSql.Append(string.Format(" (t1.{0} >= '{1}' and ",
															 columnheaderItemPair.Value.AdatbazisNev,
															 new DateTime(columnheaderItemPair.Value.FilterDateTime.MettolDatum.Year,
																		  columnheaderItemPair.Value.FilterDateTime.MettolDatum.Month,
																		  columnheaderItemPair.Value.FilterDateTime.MettolDatum.Day,
																		  columnheaderItemPair.Value.FilterDateTime.MettolIdo.Hours,
																		  columnheaderItemPair.Value.FilterDateTime.MettolIdo.Minutes,
																		  columnheaderItemPair.Value.FilterDateTime.MettolIdo.Seconds)
															 ));
							dateTimeSql.Append(string.Format(" t1.{0} <= '{1}') ",
															 columnheaderItemPair.Value.AdatbazisNev,
															 new DateTime(columnheaderItemPair.Value.FilterDateTime.MeddigDatum.Year,
																		  columnheaderItemPair.Value.FilterDateTime.MeddigDatum.Month,
																		  columnheaderItemPair.Value.FilterDateTime.MeddigDatum.Day,
																		  columnheaderItemPair.Value.FilterDateTime.MeddigIdo.Hours,
																		  columnheaderItemPair.Value.FilterDateTime.MeddigIdo.Minutes,
																		  columnheaderItemPair.Value.FilterDateTime.MeddigIdo.Seconds)
															 ));
							fieldFilterSql.Add(dateTimeSql.ToString());
							break;
						// No selection adds nothing. Otherwise each selected key is looked up in
						// FilterEnumValues, and the values are joined with "or".
						case ColumnHeaderItemType.Enum:
							StringBuilder enumSql = new StringBuilder();
							if(columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems.Count > 0) {
								enumSql.Append(" ( ");
								for(int i = 0; i < columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems.Count; i++) {
									enumSql.Append(string.Format(" t1.{0} = {1} ", columnheaderItemPair.Value.AdatbazisNev, columnheaderItemPair.Value.FilterEnumValues[columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems[i].ToString()]));
									if(i != columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems.Count - 1) enumSql.Append(" or ");
								}
								enumSql.Append(" ) ");
								fieldFilterSql.Add(enumSql.ToString());
							}
							break;
						// With a selection, it builds an IN list of the selected records' GetId
						// values. With no selection, the IN list holds every record offered in the
						// combo. Example: offered ids 4 and 7 with nothing selected still restrict
						// to "in ( 4 , 7 )". An empty combo adds no clause.
						case ColumnHeaderItemType.IRekord:
							StringBuilder irekordSql = new StringBuilder();
							if(columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems.Count > 0) {
								irekordSql.Append(string.Format(" ( t1.{0} in ( ", columnheaderItemPair.Value.AdatbazisNev));
								for(int i = 0; i < columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems.Count; i++) {
									irekordSql.Append(string.Format(" {0} ", ((IRekord)columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems[i]).GetId()));
									if(i != columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems.Count - 1) irekordSql.Append(",");
								}
								irekordSql.Append(" )) ");
								fieldFilterSql.Add(irekordSql.ToString());
							}else {
								irekordSql.Append(string.Format(" ( t1.{0} in ( ", columnheaderItemPair.Value.AdatbazisNev));
								int nOfCBItem = 0;
								foreach(var irekordItem in columnheaderItemPair.Value.MultiSelectComboBox.Items) {
									if(nOfCBItem > 0) irekordSql.Append(",");
									irekordSql.Append(string.Format(" {0} ", ((IRekord)irekordItem).GetId()));
									nOfCBItem++;
								}
								irekordSql.Append(" )) ");
								if(nOfCBItem > 0) {
									fieldFilterSql.Add(irekordSql.ToString());
								}
							}

							break;
						// Maps the exact strings "Igen" to 1 and "Nem" to 0. Choosing both yields
						// "= 1 or = 0".
						case ColumnHeaderItemType.Bool:
							StringBuilder boolSql = new StringBuilder();

							if(columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems.Count > 0) {
								boolSql.Append(" ( ");
								for(int i = 0; i < columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems.Count; i++) {
									if(columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems[i].ToString() == "Igen") boolSql.Append(string.Format(" t1.{0} = 1 ", columnheaderItemPair.Value.AdatbazisNev));
									else if(columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems[i].ToString() == "Nem") boolSql.Append(string.Format(" t1.{0} = 0 ", columnheaderItemPair.Value.AdatbazisNev));
									if(i != columnheaderItemPair.Value.MultiSelectComboBox.SelectedItems.Count - 1) boolSql.Append(" or ");
								}
								boolSql.Append(" ) ");
								fieldFilterSql.Add(boolSql.ToString());
							}
							break;
						// Tries the invariant culture first, then the current culture, and always
						// writes the number in invariant form. Example: "1,5" fails the invariant
						// parse because Float does not allow thousands separators. A comma-decimal
						// current culture then reads it as 1.5, written as "1.5". Only equality is
						// supported.
						case ColumnHeaderItemType.Number:
							StringBuilder numberSql = new StringBuilder();
							decimal numberValue;
							if(!string.IsNullOrEmpty(columnheaderItemPair.Value.TextBox.Text)
							   && (decimal.TryParse(columnheaderItemPair.Value.TextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out numberValue)
								   || decimal.TryParse(columnheaderItemPair.Value.TextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out numberValue))) {
								numberSql.Append(" ( ");
								numberSql.Append(string.Format(" t1.{0} = {1} ", columnheaderItemPair.Value.AdatbazisNev, numberValue.ToString(CultureInfo.InvariantCulture)));
								numberSql.Append(" ) ");
								fieldFilterSql.Add(numberSql.ToString());
							}									
							break;
					}
				}
			}

			// Each clause is followed by a line break, and " and " comes before every clause
			// except the first.
			for(int i = 0; i < fieldFilterSql.Count; i++) {
				filterSql.AppendLine(fieldFilterSql[i]);
				if(i != fieldFilterSql.Count - 1) filterSql.Append(" and ");
			}
			return filterSql.ToString();
		}

		/// <summary>
		/// Writes the given rows as CSV using the current column definitions. Failures are logged
		/// and shown to the user rather than thrown.
		/// </summary>
		public void Export(List<ICSV> entities) {
			try {
				Utils.Utils.ExportCSV6(ListColumnHeaderItem, entities);
			} catch(Exception ex) {
				Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
			}
		}

		/// <summary>
		/// Copies each column's rendered width and current DisplayIndex back into the header items,
		/// matching by position. This relies on dataGrid.Columns holding exactly one
		/// DataGridTextColumn per dictionary value in the same order, as the change callback builds
		/// them. The next assignment of the dictionary then restores the user's widths and order.
		/// </summary>
		public void SaveGridProperties() {
			List<ColumnHeaderItem> newListCHItems = ListColumnHeaderItem.Values.ToList();
			int i = 0;
			foreach(DataGridTextColumn column in dataGrid.Columns) {
				newListCHItems[i].Width = Double.Parse(column.Width.DisplayValue.ToString());
				newListCHItems[i].Index = column.DisplayIndex;
				i++;
			}
		}

		/// <summary>
		/// SaveGridProperties must run first, because it reads dataGrid, which is nulled a few
		/// steps later. The collections cleared here are the objects the host assigned, or the
		/// shared defaults. Once this returns, any method touching dataGrid can no longer work.
		/// </summary>
		public virtual void Dispose() {			
			SaveGridProperties();

			ListColumnHeaderItem.Clear();

			OCEntities.Clear();

			ListColumnHeaderItemOsszesites.Clear();

			OCEntitiesOsszesites.Clear();

			dataGrid = null;
			dataGridOsszesites = null;
			ucSav = null;

			if(webBrowser1 != null) {
				webBrowser1.Dispose();
				webBrowser1 = null;
			}
			if(ucChart != null) {
				ucChart.Dispose();
				ucChart = null;
			}
			if(ucChartOsszesites != null) {
				ucChartOsszesites.Dispose();
				ucChartOsszesites = null;
			}
			// The tick handler is detached before disposal, so no tick reaches a control whose
			// grid is already gone.
			if(Timer != null) {
				Timer.Stop();
				Timer.Tick -= _timer_Tick;
				Timer.Dispose();
			}
		}
		#endregion

		#region Settings

		/// <summary>
		/// Index 0 (or no selection) re-enables manual editing of every DateTime filter. Any other
		/// index disables manual editing and writes a preset range relative to DateTime.Now into
		/// every DateTime column. Because refresh calls this each time, the moving windows advance
		/// with the clock.
		/// </summary>
		public void _refreshDateTimeFilter() {
			int indSelIndex = cbTimeIntervalSelector.SelectedIndex;
			if(indSelIndex < 1) {
				foreach(var columnHeaderItemPair in ListColumnHeaderItem) {
					if(columnHeaderItemPair.Value.ColumnHeaderItemType == ColumnHeaderItemType.DateTime) {
						columnHeaderItemPair.Value.FilterDateTime.IsEnabled = true;
					}
				}
			} else {
				// Shifts by one so combo index 1 maps to case 0 (the last ten minutes).
				indSelIndex--;

				foreach(var columnHeaderItemPair in ListColumnHeaderItem) {
					if(columnHeaderItemPair.Value.ColumnHeaderItemType == ColumnHeaderItemType.DateTime) {
						columnHeaderItemPair.Value.FilterDateTime.IsEnabled = false;

						switch(indSelIndex) {
							case 0: {
									// Cases 0 to 5 are trailing windows ending now: 10 minutes,
									// then 1, 6, 12, 24 and 48 hours.
									DateTime mettolDatum = DateTime.Now.AddMinutes(-10);
									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = mettolDatum;
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = mettolDatum.TimeOfDay;
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = DateTime.Now;
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
									break;
								}
							case 1: {
									DateTime mettolDatum = DateTime.Now.AddHours(-1);

									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = mettolDatum;
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = mettolDatum.TimeOfDay;
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = DateTime.Now;
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
									break;
								}
							case 2: {
									DateTime mettolDatum = DateTime.Now.AddHours(-6);
									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = mettolDatum;
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = mettolDatum.TimeOfDay;
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = DateTime.Now;
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
									break;
								}
							case 3: {
									DateTime mettolDatum = DateTime.Now.AddHours(-12);
									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = mettolDatum;
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = mettolDatum.TimeOfDay;
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = DateTime.Now;
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
									break;
								}
							case 4: {
									DateTime mettolDatum = DateTime.Now.AddHours(-24);
									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = mettolDatum;
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = mettolDatum.TimeOfDay;
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = DateTime.Now;
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
									break;
								}
							case 5: {
									DateTime mettolDatum = DateTime.Now.AddHours(-48);
									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = mettolDatum;
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = mettolDatum.TimeOfDay;
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = DateTime.Now;
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = DateTime.Now.TimeOfDay;
									break;
								}
							case 6: {
									// Today from 00:00:00 to 23:59:59. The time part of
									// DateTime.Now is irrelevant because GetFilterSql uses only
									// the date of MettolDatum.
									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = DateTime.Now;
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = new TimeSpan(0, 0, 0);
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = DateTime.Now;
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = new TimeSpan(23, 59, 59);
									break;
								}
							case 7: {
									// Yesterday, as a whole day.
									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = DateTime.Now.AddDays(-1);
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = new TimeSpan(0, 0, 0);
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = DateTime.Now.AddDays(-1);
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = new TimeSpan(23, 59, 59);
									break;
								}
							case 8: {
									// DayOfWeek counts Sunday as 0, so subtracting one makes
									// Monday 0, and Sunday, which becomes -1, is moved to 6.
									// Example: on a Wednesday the offset is 2, the range starts
									// two days back (Monday) and ends four days ahead (Sunday). On
									// a Sunday it starts six days back and ends today.
									int curDayOfWeek = (int)DateTime.Now.DayOfWeek - 1;
									if(curDayOfWeek < 0) curDayOfWeek = 6;
									DateTime actDate = DateTime.Now.AddDays(-curDayOfWeek);
									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = actDate;
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = new TimeSpan(0, 0, 0);
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = DateTime.Now.AddDays(6 - curDayOfWeek);
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = new TimeSpan(23, 59, 59);
									break;
								}
							case 9: {
									int curDayOfWeek = (int)DateTime.Now.DayOfWeek - 1;
									if(curDayOfWeek < 0) curDayOfWeek = 6;
									DateTime actDate = DateTime.Now.AddDays(-curDayOfWeek);
									// The previous Monday-to-Sunday week: seven days before this
									// week's Monday through the day before it.
									columnHeaderItemPair.Value.FilterDateTime.MettolDatum = actDate.AddDays(-7);
									columnHeaderItemPair.Value.FilterDateTime.MettolIdo = new TimeSpan(0, 0, 0);
									columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = actDate.AddDays(-1);
									columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = new TimeSpan(23, 59, 59);
									break;
								}
						}
					}
				}
			}
		}
		#endregion

		#region Selection change Functions

		/// <summary>
		/// Does nothing for index 0 or no selection. Otherwise combo index n reads list entry n-1
		/// and copies all four bounds into every DateTime column. Because refresh_OnClick calls
		/// this after _refreshDateTimeFilter, a chosen month overrides the interval preset.
		/// </summary>
		private void _refreshDateTimeFilterFromMonthSelector() {
			if(cbMonthSelector.SelectedIndex < 1) return;
			MunkaidoFilter mFilter = _listMunkaidoFilter[cbMonthSelector.SelectedIndex - 1];

			foreach(var columnHeaderItemPair in ListColumnHeaderItem) {
				if(columnHeaderItemPair.Value.ColumnHeaderItemType == ColumnHeaderItemType.DateTime) {
					columnHeaderItemPair.Value.FilterDateTime.MettolDatum = mFilter.MettolDatum;
					columnHeaderItemPair.Value.FilterDateTime.MettolIdo = mFilter.MettolIdo;
					columnHeaderItemPair.Value.FilterDateTime.MeddigDatum = mFilter.MeddigDatum;
					columnHeaderItemPair.Value.FilterDateTime.MeddigIdo = mFilter.MeddigIdo;
				}
			}
		}
		#endregion Functions

		#region Events
		/// <summary>
		/// Applies the chosen month to the filter controls at once, without waiting for a refresh.
		/// </summary>
		private void cbMonthSelector_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			_refreshDateTimeFilterFromMonthSelector();
		}

		/// <summary>
		/// The order matters. Interval presets are applied first, then the month override, and only
		/// then is the event raised, so handlers see the final ranges. The finally block clears
		/// _isRefreshing even when a handler throws, and the exception still reaches the caller.
		/// With auto-refresh on, the grid scrolls to the last entity after the reload.
		/// </summary>
		private void refresh_OnClick(object sender, RoutedEventArgs e) {
			_isRefreshing = true;
			try {
				_refreshDateTimeFilter();
				_refreshDateTimeFilterFromMonthSelector();
				RaiseRefreshEvent(this);

				if(cbAutomaticRefresh.SelectedIndex >= 1) {
					if(OCEntities.Count > 0)
						dataGrid.ScrollIntoView(OCEntities[OCEntities.Count - 1]);
				}
			} finally {
				_isRefreshing = false;
			}
		}
		/// <summary>
		/// Only notifies the host; creating the record is left to the handler.
		/// </summary>
		private void new_OnClick(object sender, RoutedEventArgs e) {
			RaiseNewEvent(this);
		}

		private void edit_OnClick(object sender, RoutedEventArgs e) {
			// The buttons' enum values are compared numerically. A hidden Edit button therefore
			// ignores the click even if the event still arrives.
			if((byte)ucKezelesButtons.bEdit.Visibility != (byte)Visibility.Visible) return;
			var item = dataGrid.SelectedItem as ICSV;
			if(item == null) {
				// A message box replaces the event when no row is selected or the selected row is
				// not an ICSV.
				MessageBoxWindow.Show("Nincs kijelölt elem!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			} else RaiseEditEvent(this, item);

		}
		private void export_OnClick(object sender, RoutedEventArgs e) {
			try {
				// With several pages, Yes leaves exporting every row to the host, No exports only
				// the rows in the grid, and Cancel does nothing. With a single page the grid's
				// rows are exported without asking. The "as" cast yields null if ItemsSource is
				// not an ICSV sequence.
				if(dataPager.MaxPages > 1) {
					var result = MessageBoxWindow.Show(string.Format("Az összes ({0} db) elemet szeretné exportálni?\nHa nem, akkor csak az aktuális táblázat lesz exportálva.",
													   ItemsCount),"Exportálás",MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
					if(result == MessageBoxResult.Yes) {
						RaiseExportEvent(this);
					}else if(result == MessageBoxResult.No) {
						Utils.Utils.ExportCSV6(ListColumnHeaderItem, dataGrid.ItemsSource as IEnumerable<ICSV>);
					}
				} else Utils.Utils.ExportCSV6(ListColumnHeaderItem, dataGrid.ItemsSource as IEnumerable<ICSV>);

			} catch(Exception ex) {
				Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
			}
		}

		private void extraButton1_OnClick(object sender, RoutedEventArgs e) {
			RaiseExtraButton1Event(this);
		}
		private void extraButton2_OnClick(object sender, RoutedEventArgs e) {
			RaiseExtraButton2Event(this);
		}

		/// <summary>
		/// The flag is set around the host's page reload so a timer tick that arrives meanwhile
		/// does not start a refresh.
		/// </summary>
		private void dataPager_IndexChanged(object sender, EventArgs e) {
			_isRefreshing = true;
			RaiseIndexChangedEvent(this, dataPager.Index);
			_isRefreshing = false;
		}


		/// <summary>
		/// Clears any selection as soon as it happens, so summary rows never stay selected. Marking
		/// the event handled stops this bubbling routed event before it reaches ancestor handlers,
		/// such as a TabControl's SelectionChanged that casts its items to TabItem. The UnselectAll
		/// calls re-raise the event, but nothing is left to clear the second time.
		/// </summary>
		private void dataGridOsszesites_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			e.Handled = true;
			DataGrid dg = sender as DataGrid;
			dg.UnselectAll();
			dg.UnselectAllCells();

		}
		#endregion

		#region DataGrid

		/// <summary>
		/// Numbers rows from 1 by their index in the grid's items. The header is recomputed each
		/// time a row is loaded, including container reuse under virtualization.
		/// </summary>
		private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e) {
			if(IsShowRowHeader)
				e.Row.Header = (e.Row.GetIndex() + 1).ToString();
		}

		/// <summary>
		/// A double-click with nothing selected is swallowed. A selected item that is not an ICSV
		/// is passed on as null.
		/// </summary>
		private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			e.Handled = true;
			if(dataGrid.SelectedItem == null) return;

			RaiseItemSelectedEvent(this, dataGrid.SelectedItem as ICSV);
		}

		/// <summary>
		/// Marked handled only so the event does not bubble to ancestor Selector handlers.
		/// </summary>
		private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			e.Handled = true;
		}
		#endregion

		#region Month Selector

		/// <summary>
		/// Builds 18 whole-month ranges, starting with the month of DateTimeServer.Instance.DTNow
		/// and going backwards. Each range runs from the first to the last day at 00:00. Its label
		/// is the year followed by the culture's abbreviated month name. MeddigDatum's time does
		/// not matter, because GetFilterSql combines its date with MeddigIdo.
		/// </summary>
		private void _initMonthSelector() {
			_listMunkaidoFilter = new List<MunkaidoFilter>();

			DateTime dateTimePatern = DateTimeServer.Instance.DTNow;
			for(int i = 0; i < 18; i++) {
				MunkaidoFilter mFilter = new MunkaidoFilter();
				mFilter.MettolDatum = new DateTime(dateTimePatern.Year, dateTimePatern.Month, 1, 0, 0, 0);
				mFilter.MeddigDatum = new DateTime(dateTimePatern.Year, dateTimePatern.Month, DateTime.DaysInMonth(dateTimePatern.Year, dateTimePatern.Month), 0, 0, 0);
				_listMunkaidoFilter.Add(mFilter);

				cbMonthSelector.Items.Add(string.Format("{0}. {1}", dateTimePatern.Year, dateTimePatern.ToString("MMM")));

				int aktualisEv = dateTimePatern.Year;
				int aktualisHonap = dateTimePatern.Month;
				// Rolls the year back at January, so the entry after January of one year is
				// December of the previous year.
				if(aktualisHonap == 1) {
					aktualisHonap = 12;
					aktualisEv--;
				} else {
					aktualisHonap--;
				}
				dateTimePatern = new DateTime(aktualisEv, aktualisHonap, 1, 0, 0, 0);
			}
			// Selecting index 0 triggers _refreshDateTimeFilterFromMonthSelector, which returns
			// early because it ignores indexes below 1.
			cbMonthSelector.SelectedIndex = 0;
		}

		/// <summary>
		/// Applies the preset immediately, so the DateTime filter controls show the new range and
		/// turn read-only before any refresh.
		/// </summary>
		private void cbTimeIntervalSelector_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			_refreshDateTimeFilter();
		}

		private void cbTimeIntervalFilterSelector_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Maps indexes to spans: 0 gives zero, then 10 s, 30 s, 1, 2, 5, 10 and 30 minutes, 1,
			// 3, 6, 12 and 24 hours, and 13 gives seven days. Any other index keeps the previous
			// value.
			switch(cbTimeIntervalFilterSelector.SelectedIndex) {
				case 0: {
					_tsTimeIntervalFilter = new TimeSpan();
					break;
				}
				case 1: {
					_tsTimeIntervalFilter = new TimeSpan(0, 0, 10);
					break;
				}
				case 2: {
					_tsTimeIntervalFilter = new TimeSpan(0, 0, 30);
					break;
				}
				case 3: {
					_tsTimeIntervalFilter = new TimeSpan(0, 1, 0);
					break;
				}
				case 4: {
					_tsTimeIntervalFilter = new TimeSpan(0, 2, 0);
					break;
				}
				case 5: {
					_tsTimeIntervalFilter = new TimeSpan(0, 5, 0);
					break;
				}
				case 6: {
					_tsTimeIntervalFilter = new TimeSpan(0, 10, 0);
					break;
				}
				case 7: {
					_tsTimeIntervalFilter = new TimeSpan(0, 30, 0);
					break;
				}
				case 8: {
					_tsTimeIntervalFilter = new TimeSpan(1, 0, 0);
					break;
				}
				case 9: {
					_tsTimeIntervalFilter = new TimeSpan(3, 0, 0);
					break;
				}
				case 10: {
					_tsTimeIntervalFilter = new TimeSpan(6, 0, 0);
					break;
				}
				case 11: {
					_tsTimeIntervalFilter = new TimeSpan(12, 0, 0);
					break;
				}
				case 12: {
					_tsTimeIntervalFilter = new TimeSpan(24, 0, 0);
					break;
				}
				case 13: {
					_tsTimeIntervalFilter = new TimeSpan(7, 0, 0, 0);
					break;
				}
			}
		}
		#endregion

		#region TabControl
		#region SelectionChanged
		/// <summary>
		/// The tab leaving the selection gets its normal icon back, and the tab gaining it shows
		/// the selected icon. Each one-way exchange stays correct only if every tab change passes
		/// through here once, which is why the grids' own SelectionChanged events are marked
		/// handled.
		/// </summary>
		private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			TabControl tc = sender as TabControl;
			if(tc == null) return;

			// change removed items icon
			foreach(TabItem removedItem in e.RemovedItems) {
				_changeTabItemIcon(removedItem);
			}

			// change added items icon
			foreach(TabItem addedItem in e.AddedItems) {
				_changeTabItemIcon(addedItem);
			}
		}

		/// <summary>
		/// Exchanges Header and Tag, so two calls restore the original state.
		/// </summary>
		private void _changeTabItemIcon(TabItem ti) {
			var _object = ti.Header;
			ti.Header = ti.Tag;
			ti.Tag = _object;
		}
		#endregion SelectionChanged
		#endregion TabControl
	}
}
