/*
 * Builds the control: it sets the defaults, creates the key maps, measures a label height, creates
 * both element collections and hooks the visible one to the collection-changed handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public partial class Chart : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        public Chart()
        {
            this.ChartName = XML_NODE_NAME;
            // The field is assigned rather than the Settings property, so _loadSettings does not
            // run before the element collections exist.
            _settings = new ChartSettings(XML_NODE_NAME);
            InitializeComponent();
            _dictKeys = new SortedDictionary<long, double>();
            _dictIndex = new Dictionary<long, int>();
            this._actualChartIndex = -1;
            _MinX = Int64.MaxValue;
            _MaxX = Int64.MinValue;
            _MinXPreview = Int64.MaxValue;
            _MaxXPreview = Int64.MinValue;

            this._IsBeginUpdate = false;
            this._IsPanningMode = false;
            this._MousePosition = Mouse.GetPosition(this);

            this.MaxChartDataCount = 0;
            this._MaxChartDataIndex = 0;

            this.MinPointsCount = 10;
            // This makes the initial view count 1. That setter uses the key-to-position map and
            // the slider, so it has to come after InitializeComponent and after the maps are
            // created. The start setter above does nothing, because 0 equals the default.
            this.MaxPointsCount = 1;

            this.ChartDataIndexForView = 0;
            this.ChartDataCountForView = this.MaxPointsCount;

            this.ChartTitle = "ChartTitle";
            this.XAxisLabel = "XAxisLabel";
            
            this.IsClearingFirstDatas = true;
            this.ClearingFirstDatasCount = 500;
            this.ClearingFirstDatasLimit = 1000;

            // A label holding one character is measured with unbounded space, and its arranged
            // height becomes the Y label height.
            Label forMeasure = new Label();
            forMeasure.Content = "1";
            forMeasure.Measure(new Size(Double.MaxValue, Double.MaxValue));
            Rect d = new Rect(forMeasure.DesiredSize);
            forMeasure.Arrange(d);
            _YLabelHeight = d.Height;

            this.ChartElementCollection = new ObservableCollection<ChartElement>();
            this.AllChartElementCollection = new ObservableCollection<ChartElement>();
            // Only the visible collection is observed; the all-elements collection has no handler.
            this._chartElementCollection.CollectionChanged += ChartElementCollection_CollectionChanged;
            this.ChartBackground = (LinearGradientBrush)this.FindResource("BackgroundBrush");

            this.icCharts.DataContext = this;
        }
    }
}
