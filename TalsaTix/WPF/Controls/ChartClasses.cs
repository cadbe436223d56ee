/*
 * Wraps one chart series. A ChartElement owns an IChartData that holds the values and an
 * IChartView that controls how they are drawn, and it exposes the view's title, type, colour and Y
 * limits as properties that raise change notifications for binding. The Add overloads pass data to
 * the data object, and the element re-raises that object's added events with itself as sender. A
 * ChartElementSettings object mirrors the bindable values: SaveSettings copies them out, and
 * assigning Settings copies them back in. Two multi-value converters serve the surrounding UI: one
 * picks a selection border brush, and one passes a brush through.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Egy elemhez tartozó lista és UI jellemzőket tartalamzó osztály
    /// </summary>
    public class ChartElement : DependencyObject , IDisposable , INotifyPropertyChanged
    {
        #region Implements INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
        #region Privates
        IChartData _ChartData;
        IChartView _ChartView;
        #endregion
        #region Properties
        /// <summary>
        /// No separate field backs the name; it is the view's YTitle, so renaming the element also
        /// changes the Y axis title.
        /// </summary>
        public string Name
        {
            get { return ChartView.YTitle; }
            set
            {
                ChartView.YTitle = value;
                OnPropertyChanged("Name");
            }

        }
        /// <summary>
        /// The view type is exposed as an int for binding and cast back to the enum. Only a
        /// different value redraws both the main and the preview chart and raises the notification;
        /// assigning the current value does nothing.
        /// </summary>
        public int ChartViewType
        {
            get { return (int)ChartView.ChartViewType; }
            set
            {
                if ((int)ChartView.ChartViewType != value)
                {
                    ChartView.ChartViewType = (ChartViewType)value;
                    ChartView.DrawChart();
                    ChartView.DrawPreviewChart();
                    OnPropertyChanged("ChartViewType");
                }
            }
        }
        /// <summary>
        /// Returns null when the view's Color is not a SolidColorBrush, for example when a gradient
        /// brush was passed to the constructor.
        /// </summary>
        public SolidColorBrush ChartViewColor
        {
            get { return ChartView.Color as SolidColorBrush; }
            set
            {
                ChartView.Color = value;
                OnPropertyChanged("ChartViewColor");
            }
        }
        public bool IsChartViewYMinMaxValue
        {
            get { return ChartView.IsMinMaxYValue; }
            set
            {
                ChartView.IsMinMaxYValue = value;
                OnPropertyChanged("IsChartViewYMinMaxValue");
            }
        }
        public long ChartViewMinYValue
        {
            get { return (long)ChartView.MinYValue; }
            set
            {
                ChartView.MinYValue = value;
                OnPropertyChanged("ChartViewMinYValue");
            }
        }
        public long ChartViewMaxYValue
        {
            get { return (long)ChartView.MaxYValue; }
            set
            {
                ChartView.MaxYValue = value;
                OnPropertyChanged("ChartViewMaxYValue");
            }
        }
        /// <summary>
        /// PropertyChanged is raised on every assignment, including when the same instance is
        /// assigned again.
        /// </summary>
        public IChartData ChartData
        {
            get { return _ChartData; }
            set
            {
                if (_ChartData != value) _ChartData = value;
                OnPropertyChanged("ChartData");
            }
        }
        public IChartView ChartView
        {
            get { return _ChartView; }
            set
            {
                if (_ChartView != value) _ChartView = value;
                OnPropertyChanged("ChartView");
            }
        }
        #endregion
        #region ChartElement Constructors
        public ChartElement(ChartViewType cvt, string yAxisLabel, Brush color)
            : this(new ChartData(), cvt, yAxisLabel, color) { }

        /// <summary>
        /// Wires the given data object, then builds a new view from the label and type. The element
        /// starts visible, and its Settings are named after the label but hold no other values
        /// until SaveSettings runs.
        /// </summary>
        public ChartElement(IChartData chartdata, ChartViewType cvt, string yAxisLabel, Brush color)
        {
            _ChartData = chartdata;
            // These subscriptions forward data additions through this element's own events.
            // Dispose removes them before disposing the data.
            _ChartData.ChartDataAddedEvent += _ChartData_ChartDataAddedEvent;
            _ChartData.ChartDataRangeAddedEvent += _ChartData_ChartDataRangeAddedEvent;
            _ChartView = new ChartView(yAxisLabel, cvt);
            ChartView.Color = color;
            _isShowOnChart = true;
            // Assigning the field directly skips _loadSettings, so the new settings object does
            // not overwrite the view's initial values.
            _settings = new ChartElementSettings(yAxisLabel);
        }
        #endregion
        #region List properties
        public IEnumerable<ChartViewType> ListChartViewType
        {
            get { return (IEnumerable<ChartViewType>)GetValue(ListChartViewTypeProperty); }
            set { SetValue(ListChartViewTypeProperty, value); }
        }
        /// <summary>
        /// A dependency property default is created once at registration and shared by every
        /// instance that does not set its own list.
        /// </summary>
        public static readonly DependencyProperty ListChartViewTypeProperty = DependencyProperty.Register(
        "ListChartViewType", typeof(IEnumerable<ChartViewType>), typeof(Chart), new PropertyMetadata(TalsaTix.WPF.Controls.ChartView.GetChartViewTypes()));
        #endregion
        #region Bindings
        bool _isShowOnChart;
        public bool IsShowOnChart
        {
            get { return _isShowOnChart; }
            set
            {
                _isShowOnChart = value;
                OnPropertyChanged("IsShowOnChart");
            }
        }
        #region Settings
        ChartElementSettings _settings;
        /// <summary>
        /// Assigning Settings immediately pushes its stored values into the element through the
        /// public setters, so each one notifies and a changed ChartViewType also redraws. A null
        /// value is stored, and loading is then skipped.
        /// </summary>
        public ChartElementSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                _loadSettings();
                OnPropertyChanged("Settings");
            }
        }
        #endregion
        #endregion
        #region Event handling
        public event ChartDataAddedEventHandler ChartDataAddedEvent;
        void RaiseChartDataAddedEvent(object sender , ChartDataAddedEventArgs e)
        {
            if (ChartDataAddedEvent != null) ChartDataAddedEvent(sender , e);
        }

        public event ChartDataRangeAddedEventHandler ChartDataRangeAddedEvent;
        void RaiseChartDataRangeAddedEvent(object sender, ChartDataRangeAddedEventArgs e)
        {
            if (ChartDataRangeAddedEvent != null) ChartDataRangeAddedEvent(sender, e);
        }
        /// <summary>
        /// Re-raises the data object's event with this element as sender, so listeners can tell
        /// which series received the data.
        /// </summary>
        void _ChartData_ChartDataAddedEvent(object sender , ChartDataAddedEventArgs e)
        {
            RaiseChartDataAddedEvent(this , e);
        }
        void _ChartData_ChartDataRangeAddedEvent(object sender, ChartDataRangeAddedEventArgs e)
        {
            RaiseChartDataRangeAddedEvent(this, e);
        }
        #endregion
        #region Add SerieData Methods
        /// <summary>
        /// Ez a metódus hozzáad egy x és y=i értékpárt a listához/már létező kulcshoz ide asszociatívt módban, itt x=i
        /// </summary>
        /// <param name="value">IComparable hozzáadása mind a kulcshoz, mind az értékhez.</param>
        public void Add(IComparable value)
        {
            // Per the summary above, a single value serves as both key and value.
            this.ChartData.Add(value);
        }
        /// <summary>
        /// Ez a metódus hozzáadja az elemek tömbjét a listához
        /// </summary>
        /// <param name="items">IComparable tömb hozzáadása</param>
        public void AddRange(IComparable[] items)
        {
            this.ChartData.AddRange(items);
        }
        /// <summary>
        /// Egy generált értékpár hozzáadása mind a kulcshoz, mind az értékhez
        /// </summary>
        /// <param name="item">Generált KeyValuePair<IComparable , IComparable></param>
        public void Add(KeyValuePair<IComparable, IComparable> item)
        {
            this.ChartData.Add(item);
        }
        /// <summary>
        /// Ez a metódus hozzáad egy byte-ot a listához/már létező kulcshoz
        /// </summary>
        /// <param name="key">IComparable kulcs</param>
        /// <param name="item">byte érték</param>
        public void Add(IComparable key, byte item)
        {
            // The integer overloads widen to double and call the data object's Add(key, double)
            // directly, not the double overload below, so they skip its NaN check.
            this.ChartData.Add(key, (double)item);
        }
        /// <summary>
        /// Ez a metódus hozzáad egy ushort-ot a listához/már létező kulcshoz
        /// </summary>
        /// <param name="key">IComparable kulcs</param>
        /// <param name="item">ushort érték</param>
        public void Add(IComparable key, ushort item)
        {
            this.ChartData.Add(key, (double)item);
        }
        /// <summary>
        /// Ez a metódus hozzáad egy int-et a listához/már létező kulcshoz
        /// </summary>
        /// <param name="key">IComparable kulcs</param>
        /// <param name="item">int érték</param>
        public void Add(IComparable key, int item)
        {
            this.ChartData.Add(key, (double)item);
        }
        /// <summary>
        /// Ez a metódus hozzáad egy uint-et a listához/már létező kulcshoz
        /// </summary>
        /// <param name="key">IComparable kulcs</param>
        /// <param name="item">uint érték</param>
        public void Add(IComparable key, uint item)
        {
            this.ChartData.Add(key, (double)item);
        }
        /// <summary>
        /// Ez a metódus hozzáad egy double-t a listához/már létező kulcshoz
        /// </summary>
        /// <param name="key">IComparable kulcs</param>
        /// <param name="item">double érték</param>
        public void Add(IComparable key, double item)
        {
            // NaN values are dropped silently, while infinities are passed on.
            if (!double.IsNaN(item))
                this.ChartData.Add(key, item);
        }
        #endregion
        #region IDisposable
        /// <summary>
        /// Unsubscribes first, so disposing the data cannot trigger forwarding into this element,
        /// then disposes both parts. Afterwards both references are null, so Dispose must run only
        /// once, and view-backed properties such as Name throw.
        /// </summary>
        public void Dispose()
        {
            _ChartData.ChartDataAddedEvent -= _ChartData_ChartDataAddedEvent;
            _ChartData.ChartDataRangeAddedEvent -= _ChartData_ChartDataRangeAddedEvent;
            ChartData.Dispose();
            ChartView.Dispose();

            ChartData = null;
            ChartView = null;
        }
        #endregion
        #region Private Voids Settings
        /// <summary>
        /// Copies the current view state into Settings so it can be stored or reapplied later
        /// through the Settings setter.
        /// </summary>
        public void SaveSettings()
        {
            if (_settings == null) return;
            Settings.Name = Name;
            Settings.ChartViewType = ChartViewType;
            Settings.ChartViewColor = ChartViewColor;
            Settings.IsChartViewYMinMaxValue = IsChartViewYMinMaxValue;
            Settings.ChartViewMinYValue = ChartViewMinYValue;
            Settings.ChartViewMaxYValue = ChartViewMaxYValue;
            Settings.IsShowOnChart = IsShowOnChart;
        }
        /// <summary>
        /// Runs only from the Settings setter. It applies values through the public properties, so
        /// the view is updated and each property raises its notification.
        /// </summary>
        void _loadSettings()
        {
            if (Settings == null) return;

            Name = Settings.Name;
            ChartViewType = Settings.ChartViewType;
            ChartViewColor = Settings.ChartViewColor;
            IsChartViewYMinMaxValue = Settings.IsChartViewYMinMaxValue;
            ChartViewMinYValue = Settings.ChartViewMinYValue;
            ChartViewMaxYValue = Settings.ChartViewMaxYValue;
            IsShowOnChart = Settings.IsShowOnChart;
        }
        #endregion
    }
    /// <summary>
    /// Gives the selected element a DarkGray border and every other one a Transparent border. Both
    /// values are compared by reference; a value that is not a ChartElement gets Transparent.
    /// </summary>
    public class ChartSelectorBorderBrushMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ChartElement acv = value[0] as ChartElement;
            ChartElement selectedACV = value[1] as ChartElement;
            if ((value[0] != null && acv == null) || (value[1] != null && selectedACV == null))
                return System.Windows.Media.Brushes.Transparent;
            // When both values are null they compare equal, so the result is DarkGray.
            if (acv == selectedACV)
                return System.Windows.Media.Brushes.DarkGray;
            else
                return System.Windows.Media.Brushes.Transparent;
        }
        public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first bound value as a SolidColorBrush, or null when it is not one; the second
    /// value does not change the result.
    /// </summary>
    public class ConverterChartColor : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush brush = value[0] as SolidColorBrush;
            System.Reflection.PropertyInfo[] brushes = value[1] as System.Reflection.PropertyInfo[];
            if (brush != null && brushes != null)
            {
                foreach (System.Reflection.PropertyInfo pi in brushes)
                {
                }
            }
            return brush;
        }
        public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
