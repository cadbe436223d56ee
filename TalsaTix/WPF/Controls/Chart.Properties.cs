/*
 * Declares the chart's bindable options, its window and selection state, and its change
 * notification. Dependency properties hold display options with their defaults. Plain properties
 * wrap fields, and those that call Notify raise PropertyChanged only when the value actually
 * changes. Setting ChartDataIndexForView or ChartDataCountForView also moves the matching position
 * in the key list and the slider. Setting Settings applies the settings to the already registered
 * elements.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public partial class Chart : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Used as the settings name and as the default ChartName in the constructor.
        /// </summary>
        public const string XML_NODE_NAME = "CHART";

        #region Properties
        // bekuldött értékek
        public static readonly DependencyProperty ChartTitleProperty =
         DependencyProperty.Register("ChartTitle", typeof(string), typeof(Chart),
         new PropertyMetadata("ChartTitle"));
        public static readonly DependencyProperty XAxisLabelProperty =
         DependencyProperty.Register("XAxisLabel", typeof(string), typeof(Chart),
         new PropertyMetadata("XAxisLabel"));
        public static readonly DependencyProperty IsCreateTicksProperty =
         DependencyProperty.Register("IsCreateTicks", typeof(bool), typeof(Chart),
         new PropertyMetadata(false));
        public static readonly DependencyProperty IsMoveToPointProperty =
         DependencyProperty.Register("IsMoveToPoint", typeof(bool), typeof(Chart),
         new PropertyMetadata(false));
        public static readonly DependencyProperty IsShowSliderLabelsProperty =
         DependencyProperty.Register("IsShowSliderLabels", typeof(bool), typeof(Chart),
         new PropertyMetadata(true));
        public static readonly DependencyProperty IsChartMinMaxEditableProperty =
         DependencyProperty.Register("IsChartMinMaxEditable", typeof(bool), typeof(Chart),
         new PropertyMetadata(true));
        /// <summary>
        /// The constructor replaces this default with the BackgroundBrush resource.
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
         DependencyProperty.Register("ChartBackground", typeof(Brush), typeof(Chart),
         new PropertyMetadata(Brushes.SkyBlue));
        /// <summary>
        /// The reset button starts hidden.
        /// </summary>
        public static readonly DependencyProperty ResetChartButtonVisibilityProperty =
         DependencyProperty.Register("ResetChartButtonVisibility", typeof(Visibility), typeof(Chart),
         new PropertyMetadata(Visibility.Hidden));
        // Statikus erték
        private const ushort MIN_POINTS_COUNT = 5;
        /// <summary>
        /// Lower and upper limits enforced by the MinPointsCount and MaxPointsCount setters.
        /// </summary>
        private const ushort MAX_POINTS_COUNT = 200;
        // Graphic-al kapcsolatos értékek
        private long _MinX;
        /// <summary>
        /// X bounds shared by all element views: the first pair comes from RefreshChartData for the
        /// window, the preview pair from RefreshPreviewChartData for full data. The minimums start
        /// at Int64.MaxValue and the maximums at Int64.MinValue.
        /// </summary>
        private long _MaxX;
        private long _MinXPreview;
        private long _MaxXPreview;
        /// <summary>
        /// Set between left-button down and up; only then does mouse movement pan.
        /// </summary>
        private bool _IsPanningMode;
        /// <summary>
        /// Set while the middle button is held; only then do mouse moves update the value readout.
        /// </summary>
        private bool _IsValueMode;
        /// <summary>
        /// The previous pointer position, compared with the current one to tell the drag direction.
        /// </summary>
        private Point _MousePosition;
        /// <summary>
        /// While true, data events only record keys.
        /// </summary>
        private bool _IsBeginUpdate;
        // Adat szamitasa
        private int _MaxChartDataIndex;
        /// <summary>
        /// Height of a one-character label, measured in the constructor.
        /// </summary>
        private double _YLabelHeight;
        /// <summary>
        /// Every X key reported through ChartDataAddedEvent, kept sorted. Its order defines the
        /// positions used for the window edges and the slider ticks.
        /// </summary>
        private SortedDictionary<long, double> _dictKeys;
        /// <summary>
        /// Maps a key to its position in the sorted keys. Only EndUpdate fills it and ResetChart
        /// clears it, so keys added outside a batch have no entry.
        /// </summary>
        private Dictionary<long, int> _dictIndex;
        private string _chartName;
        /// <summary>
        /// Positions in the sorted key list of the window's left and right edges. The mouse
        /// handlers move them, and the window setters re-sync them from the key map.
        /// </summary>
        private int _leftIndex;
        private long _ChartDataIndexForView;
        private int _rightIndex;
        private long _chartDataCountForView;
        /// <summary>
        /// Length of the longest visible slice, recomputed by RefreshChartData.
        /// </summary>
        private int _MaxChartDataCount;
        private int _maxPreviewChartDataCount;
        private int _maxChartDataXValue;
        private int _minPointsCount;
        private int _maxPointsCount;

        // Graphic-al kapcsolatos értékek
        private int _actualChartIndex;
        private ChartElement _actualChartElement;
        // Chart-ok tarolása
        #region Tisztázási változók
        bool _isClearingFirstDatas;
        int _clearingFirstDatasCount;
        int _clearingFirstDatasLimit;
        #endregion
        /// <summary>
        /// Elements currently shown, observed by the collection-changed handler; the next
        /// collection holds every registered element, shown or hidden.
        /// </summary>
        private ObservableCollection<ChartElement> _chartElementCollection;
        private ObservableCollection<ChartElement> _allChartElementCollection;
        private ChartSettings _settings;

        /// <summary>
        /// Plain field wrapper without notification.
        /// </summary>
        public string ChartName
        {
            get
            {
                return _chartName;
            }
            set
            {
                _chartName = value;
            }
        }
        /// <summary>
        /// Az index a betöltött adatokhoz viszonyított ahonnan kezdődöjön az X tengely megjelenítése, (SCROLL)
        /// </summary>
        public long ChartDataIndexForView
        {
            get
            {
                return this._ChartDataIndexForView;
            }
            // On a change, the left position is synced only if the key is in the key-to-position
            // map; otherwise it keeps its old value. The slider is then moved and listeners are
            // notified.
            set
            {
                if (this._ChartDataIndexForView != value)
                {
                    this._ChartDataIndexForView = value;
                    if (_dictIndex.ContainsKey(_ChartDataIndexForView)) this._leftIndex = _dictIndex[_ChartDataIndexForView];
                    this.slider.LeftIndex = this._ChartDataIndexForView;
                    this.Notify("ChartDataIndexForView");
                }
            }
        }
        /// <summary>
        /// Az adatmegjelenités utolsó adata
        /// </summary>
        public long ChartDataCountForView
        {
            get
            {
                return this._chartDataCountForView;
            }
            // Mirrors the start setter for the right edge. EndUpdate and the mouse handlers store
            // the key of the last shown point here.
            set
            {
                if (this._chartDataCountForView != value)
                {
                    this._chartDataCountForView = value;
                    if (_dictIndex.ContainsKey(_chartDataCountForView)) this._rightIndex = _dictIndex[_chartDataCountForView];
                    this.slider.RightIndex = this._chartDataCountForView;
                    this.Notify("ChartDataCountForView");
                }
            }
        }

        /// <summary>
        /// A chart-on megjelenitendő elem típusok maximális értéke (SCROLL)
        /// </summary>
        public int MaxChartDataCount
        {
            get
            {
                return this._MaxChartDataCount;
            }
            set
            {
                if (this._MaxChartDataCount != value)
                {
                    this._MaxChartDataCount = value;
                    this.Notify("MaxChartDataCount");
                }
            }
        }
        public int MaxPreviewChartDataCount
        {
            get
            {
                return this._maxPreviewChartDataCount;
            }
            set
            {
                if (this._maxPreviewChartDataCount != value)
                {
                    this._maxPreviewChartDataCount = value;
                    this.Notify("MaxPreviewChartDataCount");
                }
            }
        }
        /// <summary>
        /// A Chart-on lévő X tengelynek a legnagyobb értéke
        /// </summary>
        public int MaxChartDataXValue
        {
            get
            {
                return this._maxChartDataXValue;
            }
            set
            {
                if (this._maxChartDataXValue != value)
                {
                    this._maxChartDataXValue = value;
                    this.Notify("MaxChartDataXValue");
                }
            }
        }
        /// <summary>
        /// Chart-on megjeleno minimum pontok szama (SCROLL)
        /// </summary>
        public int MinPointsCount
        {
            get
            {
                return this._minPointsCount;
            }
            // Values below 5 are stored as 5, so 3 becomes 5. No notification is raised.
            set
            {
                if (this._minPointsCount != value)
                {
                    if (value >= MIN_POINTS_COUNT) this._minPointsCount = value;
                    else this._minPointsCount = MIN_POINTS_COUNT;
                }
            }
        }
        /// <summary>
        /// Chart-on megjeleno maximum pontok szama (SCROLL)
        /// </summary>
        public int MaxPointsCount
        {
            get
            {
                return this._maxPointsCount;
            }
            // Values above 200 are stored as 200, so 500 becomes 200. There is no lower limit and
            // no notification.
            set
            {
                if (this._maxPointsCount != value)
                {
                    if (value <= MAX_POINTS_COUNT) this._maxPointsCount = value;
                    else this._maxPointsCount = MAX_POINTS_COUNT;
                }

            }
        }

        /// <summary>
        /// Aktualis chart index, amelyrol a statisztika keszul
        /// </summary>
        public int ActualChartIndex
        {
            get
            {
                return this._actualChartIndex;
            }
            set
            {
                if (this._actualChartIndex != value)
                {
                    this._actualChartIndex = value;
                    this.Notify("ActualChartIndex");
                }
            }
        }
        /// <summary>
        /// Aktualis chart elem, amelyrol a statisztika keszul
        /// </summary>
        public ChartElement ActualChartElement
        {
            get
            {
                return this._actualChartElement;
            }
            set
            {
                if (this._actualChartElement != value)
                {
                    this._actualChartElement = value;
                    this.Notify("ActualChartElement");
                }

            }
        }
        /// <summary>
        /// Tisztázás bekapcsolása
        /// </summary>
        public bool IsClearingFirstDatas
        {
            get
            {
                return this._isClearingFirstDatas;
            }
            set
            {
                this._isClearingFirstDatas = value;
            }
        }
        /// <summary>
        /// Tisztázási adatok száma
        /// </summary>
        public int ClearingFirstDatasCount
        {
            get
            {
                return this._clearingFirstDatasCount;
            }
            set
            {
                this._clearingFirstDatasCount = value;
            }
        }
        /// <summary>
        /// Tisztázási adatok számának limitje, ameddig lehet emelni
        /// </summary>
        public int ClearingFirstDatasLimit
        {
            get
            {
                return this._clearingFirstDatasLimit;
            }
            set
            {
                this._clearingFirstDatasLimit = value;
            }
        }

        public ToggleButton TBChartList
        {
            get
            {
                return this.tbChartList;
            }
        }
        public ObservableCollection<ChartElement> ChartElementCollection
        {
            get
            {
                return this._chartElementCollection;
            }
            set
            {
                this._chartElementCollection = value;
            }
        }
        public ObservableCollection<ChartElement> AllChartElementCollection
        {
            get
            {
                return this._allChartElementCollection;
            }
            set
            {
                this._allChartElementCollection = value;
            }
        }
        public ChartSettings Settings
        {
            get
            {
                return this._settings;
            }
            // Assigning settings applies them at once through _loadSettings, so only elements
            // registered before the assignment receive them.
            set
            {
                this._settings = value;
                this._loadSettings();
            }
        }

        public string ChartTitle
        {
            get { return (string)GetValue(ChartTitleProperty); }
            set { SetValue(ChartTitleProperty, value); }
        }
        public string XAxisLabel
        {
            get { return (string)GetValue(XAxisLabelProperty); }
            set { SetValue(XAxisLabelProperty, value); }
        }
        public bool IsCreateTicks
        {
            get { return (bool)GetValue(IsCreateTicksProperty); }
            set { SetValue(IsCreateTicksProperty, value); }
        }
        public bool IsMoveToPoint
        {
            get { return (bool)GetValue(IsMoveToPointProperty); }
            set { SetValue(IsMoveToPointProperty, value); }
        }
        public bool IsShowSliderLabels
        {
            get { return (bool)GetValue(IsShowSliderLabelsProperty); }
            set { SetValue(IsShowSliderLabelsProperty, value); }
        }
        public bool IsChartMinMaxEditable
        {
            get { return (bool)GetValue(IsChartMinMaxEditableProperty); }
            set { SetValue(IsChartMinMaxEditableProperty, value); }
        }
        public Brush ChartBackground
        {
            get { return (Brush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }
        public Visibility ResetChartButtonVisibility
        {
            get { return (Visibility)GetValue(ResetChartButtonVisibilityProperty); }
            set { SetValue(ResetChartButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Clears all data through ResetChart.
        /// </summary>
        private void bReset_Click(object sender, RoutedEventArgs e)
        {
            this.ResetChart();
        }
        #endregion

        #region Ertesitesek
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name when there is at least one subscriber.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }
}
