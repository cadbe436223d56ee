/*
 * Draws one data series as a WPF chart: a main plot, a smaller preview plot, Y and X axis labels,
 * grid lines and a mouse crosshair. These are built as loose elements that a host places into its
 * own grid. The constructor creates the elements and binds their colour and visibility to this
 * object's notifying properties, so changing IsSelected, Visibility, IsValueMode, Color or the
 * grid-line flags updates the UI without a redraw. Callers fill ChartData and ChartDataKeys side
 * by side, set MinX and MaxX (they are not computed here), then call DrawChart. TransformChart
 * optionally thins the points, fits the Y range, maps the data to pixels in ConvertedChartData and
 * rebuilds labels and grid lines, and the type-specific renderer then draws shapes from that list.
 * The preview runs the same way from PreviewChartData through TransformPreviewChart into
 * ChartCanvasPreview, and ShowActualPosition reverses the last main mapping to read values under
 * the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.ComponentModel;
using TalsaTix.Log;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Exposes every element and data list as a public property so that another ChartView can be
    /// built around the same instances through the IChartView constructor.
    /// </summary>
    public class ChartView : IChartView, IDisposable, INotifyPropertyChanged
    {
        #region CONST
        /// <summary>
        /// These are instance fields despite the region name, so each chart can change them.
        /// MAX_DATA_COUNT is the point count above which _reduceChartData thins ChartData when
        /// IsReducePoints is on.
        /// </summary>
        public int MAX_DATA_COUNT = 3000;
        /// <summary>
        /// GeneratePathFigures adds a hover dot per point only when ChartData has fewer than this
        /// many points, so up to 199.
        /// </summary>
        public int MAX_DATA_COUNT_FOR_ELLIPSE = 200;
        /// <summary>
        /// Stroke width of the main line path; the preview line uses a fixed 0.5 instead.
        /// </summary>
        public double StrokeThickness = 3;
        private const double YLABELSWIDTH = 50;
        private const double XLABELSHEIGHT = 50;
        /// <summary>
        /// Used both as the width left free on the right when computing XRate and as the size of
        /// dots and bars in the main chart.
        /// </summary>
        private const double CANVAS_MARGIN = 10;
        #endregion

        #region PRIVATES
        private ChartViewType _chartViewType;
        private ILogger _logger;
        private bool _isSelected;
        private Brush _Color;
        private bool _isValueMode;
        private bool _isXLinesVisible;
        private bool _isYLinesVisible;
        private Grid _chartGrid;
        private Grid _ChartCanvasGrid;
        private Canvas _ChartCanvas;
        private Grid _chartCanvasPreviewGrid;
        private Canvas _ChartCanvasPreview;
        private Grid _yLabelGrid;
        private Canvas _yLabelCanvas;
        private Canvas _yLinesCanvas;
        private Grid _yTitleGrid;
        private Label _yTitleLabel;
        private string _yTitle;
        private Grid _xLabelGrid;
        private Canvas _xLabelCanvas;
        private Canvas _xLinesCanvas;
        private Canvas _actualPositionCanvas;
        private Canvas _actualPositionXLabelCanvas;
        private Canvas _actualPositionYLabelCanvas;
        private Line _actualPositionXLine;
        private Line _actualPositionYLine;
        private Label _actualPositionYLabel;
        private Label _actualPositionXLabel;
        /// <summary>
        /// Pixel coordinates built from _chartData by TransformChart, one point per data point in
        /// the same order.
        /// </summary>
        private List<Point> _convertedChartData;
        private List<Point> _convertedPreviewChartData;
        private List<Point> _chartData;
        private List<Point> _previewChartData;
        /// <summary>
        /// Kept parallel to _chartData: key i is the X label and tooltip text for point i, so both
        /// lists must have the same length and order.
        /// </summary>
        private List<IComparable> _chartDataKeys;
        private Visibility _Visibility;
        private double _minX;
        private double _maxX;
        private double _minY;
        private double _maxY;
        /// <summary>
        /// When set, GetMaxValue and GetMinValue use the fixed _maxYValue and _minYValue instead of
        /// the data range, provided the maximum exceeds the minimum.
        /// </summary>
        private bool _isMinMaxYValue;
        private double _minYValue;
        private double _maxYValue;
        /// <summary>
        /// Span MaxY - MinY, at least 1, used as the divisor for pixel scaling on Y.
        /// </summary>
        private double _yDistance;
        private double _minXPreview;
        private double _maxXPreview;
        private double _minYPreview;
        private double _maxYPreview;
        private double _minYValuePreview;
        private double _maxYValuePreview;
        private double _yDistancePreview;
        /// <summary>
        /// Pixels per X unit from the last TransformChart; ShowActualPosition divides by it to turn
        /// a mouse X back into a data X.
        /// </summary>
        private double _xRate;
        /// <summary>
        /// Height of a measured one-character label, used to centre Y axis labels on their grid
        /// lines.
        /// </summary>
        private double _yLabelHeight;
        private bool _isReducePoints;
        private System.Windows.Shapes.Path _Path;
        private PathFigure _PathFigure;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Builds every element and binding from scratch. The Grid row and column values set on the
        /// parts only take effect once the host adds them to a grid with matching rows and columns.
        /// </summary>
        public ChartView(string yTitle = "")
        {
            // Set before the Color bindings exist; each binding reads the current value when it
            // attaches.
            Color = Brushes.Black;

            ChartGrid = new Grid();

            ChartCanvas = new Canvas() { ClipToBounds = true };
            Grid.SetRow(ChartCanvas, 0);
            Grid.SetColumn(ChartCanvas, 2);
            // Flipping Y around the centre puts canvas y = 0 at the bottom edge, so converted
            // points with larger values draw higher and bars can start at Top 0.
            ChartCanvas.RenderTransform = new ScaleTransform(1.0, -1.0);
            ChartCanvas.RenderTransformOrigin = new Point(0.5, 0.5);

            ChartCanvasPreview = new Canvas() { ClipToBounds = true };
            ChartCanvasPreview.RenderTransform = new ScaleTransform(1.0, -1.0);
            ChartCanvasPreview.RenderTransformOrigin = new Point(0.5, 0.5);

            ChartCanvasPreviewGrid = new Grid();
            Grid.SetRow(ChartCanvasPreviewGrid, 2);
            Grid.SetColumn(ChartCanvasPreviewGrid, 2);
            ChartCanvasPreviewGrid.Children.Add(ChartCanvasPreview);


            // Both plot canvases follow this object's Visibility property, whose setter pushes
            // changes through Notify.
            Binding vbnd = new Binding("Visibility") { Source = this };

            ChartCanvas.SetBinding(Canvas.VisibilityProperty, vbnd);
            ChartCanvasPreview.SetBinding(Canvas.VisibilityProperty, vbnd);


            YTitleGrid = new Grid();
            Grid.SetRow(YTitleGrid, 0);
            Grid.SetColumn(YTitleGrid, 0);
            YTitleLabel = new Label();
            YTitleLabel.Content = yTitle;
            // Rotated so the title runs up the left side.
            YTitleLabel.LayoutTransform = new RotateTransform(-90);
            YTitleLabel.HorizontalAlignment = HorizontalAlignment.Center;
            YTitleLabel.VerticalAlignment = VerticalAlignment.Center;
            Binding bndForeground = new Binding("Color") { Source = this };
            YTitleLabel.SetBinding(Control.ForegroundProperty, bndForeground);
            YTitleGrid.Children.Add(YTitleLabel);
            YTitle = yTitle;

            XLabelGrid = new Grid();

            YLabelGrid = new Grid();
            YLabelCanvas = new Canvas() { ClipToBounds = false };

            YLinesCanvas = new Canvas() { ClipToBounds = false };

            XLabelCanvas = new Canvas() { ClipToBounds = false };

            XLinesCanvas = new Canvas() { ClipToBounds = false };

            // Axis labels and the Y title are shown only while IsSelected is true.
            Binding brndVisible = new Binding("IsSelected") { Source = this, Converter = new BooleanToVisibilityConverter() };
            YLabelGrid.SetBinding(Canvas.VisibilityProperty, brndVisible);
            XLabelGrid.SetBinding(Canvas.VisibilityProperty, brndVisible);
            YTitleGrid.SetBinding(Canvas.VisibilityProperty, brndVisible);

            // The canvas of horizontal grid lines depends on both IsSelected and IsXLinesVisible,
            // combined by XYLinesVisibilityConverter.
            MultiBinding brndXLinesVisible = new MultiBinding();
            brndXLinesVisible.Bindings.Add(new Binding("IsSelected") { Source = this });
            brndXLinesVisible.Bindings.Add(new Binding("IsXLinesVisible") { Source = this });
            brndXLinesVisible.Converter = new XYLinesVisibilityConverter();
            XLinesCanvas.SetBinding(Canvas.VisibilityProperty, brndXLinesVisible);

            MultiBinding brndYLinesVisible = new MultiBinding();
            brndYLinesVisible.Bindings.Add(new Binding("IsSelected") { Source = this });
            brndYLinesVisible.Bindings.Add(new Binding("IsYLinesVisible") { Source = this });
            brndYLinesVisible.Converter = new XYLinesVisibilityConverter();
            YLinesCanvas.SetBinding(Canvas.VisibilityProperty, brndYLinesVisible);

            // Crosshair layer sharing the plot's cell, shown only in value mode. It is not
            // flipped, so ShowActualPosition positions its lines with Canvas.Bottom.
            ActualPositionCanvas = new Canvas() { ClipToBounds = true };
            Grid.SetRow(ActualPositionCanvas, 0);
            Grid.SetColumn(ActualPositionCanvas, 2);
            Binding bndActualPositionCanvas = new Binding("IsValueMode") { Source = this, Converter = new BooleanToVisibilityConverter() };
            ActualPositionCanvas.SetBinding(Canvas.VisibilityProperty, bndActualPositionCanvas);

            ActualPositionXLine = new Line() { Stroke = Brushes.Black };
            ActualPositionYLine = new Line() { Stroke = Brushes.Black };

            ActualPositionXLabel = new Label() { Background = Brushes.White };
            ActualPositionXLabelCanvas = new Canvas() { ClipToBounds = true };
            ActualPositionXLabelCanvas.Children.Add(ActualPositionXLabel);
            ActualPositionYLabel = new Label() { Background = Brushes.White };
            ActualPositionYLabelCanvas = new Canvas() { ClipToBounds = true };
            ActualPositionYLabelCanvas.Children.Add(ActualPositionYLabel);

            ActualPositionXLabelCanvas.SetBinding(Canvas.VisibilityProperty, bndActualPositionCanvas);
            ActualPositionYLabelCanvas.SetBinding(Canvas.VisibilityProperty, bndActualPositionCanvas);


            ChartCanvasGrid = new Grid();
            Grid.SetRow(ChartCanvasGrid, 0);
            Grid.SetColumn(ChartCanvasGrid, 2);

            // These setters raise PropertyChanged, which the grid-line multi-bindings created
            // above react to.
            IsXLinesVisible = true;
            IsYLinesVisible = true;

            // Children are added in drawing order: grid lines first, then the plot, then the
            // crosshair layer on top.
            ChartCanvasGrid.Children.Add(YLinesCanvas);
            ChartCanvasGrid.Children.Add(XLinesCanvas);
            ChartCanvasGrid.Children.Add(ChartCanvas);
            ChartCanvasGrid.Children.Add(ActualPositionCanvas);

            ActualPositionCanvas.Children.Add(ActualPositionXLine);
            ActualPositionCanvas.Children.Add(ActualPositionYLine);


            XLabelGrid.Children.Add(XLabelCanvas);
            YLabelGrid.Children.Add(YLabelCanvas);

            XLabelGrid.Children.Add(ActualPositionXLabelCanvas);
            YLabelGrid.Children.Add(ActualPositionYLabelCanvas);

            // Measuring a throwaway label gives the height of one line of label text without
            // putting it in the visual tree.
            Label l = new Label() { Content = "1" };
            l.Measure(new System.Windows.Size(Double.MaxValue, Double.MaxValue));
            Rect sz = new Rect(l.DesiredSize);
            l.Arrange(sz);
            YLabelHeight = sz.Height;

            // PreviewChartData is left null here and must be assigned before DrawPreviewChart;
            // Clear skips it while it is null.
            ChartData = new List<Point>();
            ConvertedChartData = new List<Point>();
            ConvertedPreviewChartData = new List<Point>();
            ChartDataKeys = new List<IComparable>();

            // Default fixed Y range of 0 to 100, used if IsMinMaxYValue is switched on without
            // setting MinYValue or MaxYValue.
            _minYValue = 0;
            _maxYValue = 100;
            _minYValuePreview = 0;
            _maxYValuePreview = 100;
        }

        /// <summary>
        /// Takes over the same element instances and list objects from cv, then sets the bindings
        /// again with this object as source, so the elements follow this instance's properties.
        /// ChartViewType, Logger, the X ranges and the rates are not taken from cv and start at
        /// their defaults.
        /// </summary>
        public ChartView(IChartView cv)
        {
            ChartCanvas = cv.ChartCanvas;
            ChartCanvasGrid = cv.ChartCanvasGrid;
            ChartCanvasPreviewGrid = cv.ChartCanvasPreviewGrid;
            ChartCanvasPreview = cv.ChartCanvasPreview;
            YTitleGrid = cv.YTitleGrid;
            YTitleLabel = cv.YTitleLabel;
            YTitle = cv.YTitle;
            XLabelCanvas = cv.XLabelCanvas;
            XLinesCanvas = cv.XLinesCanvas;
            YLabelCanvas = cv.YLabelCanvas;
            YLinesCanvas = cv.YLinesCanvas;
            XLabelGrid = cv.XLabelGrid;
            YLabelGrid = cv.YLabelGrid;
            ActualPositionCanvas = cv.ActualPositionCanvas;
            ActualPositionXLabel = cv.ActualPositionXLabel;
            ActualPositionXLabelCanvas = cv.ActualPositionXLabelCanvas;
            ActualPositionXLine = cv.ActualPositionXLine;
            ActualPositionYLabel = cv.ActualPositionYLabel;
            ActualPositionYLabelCanvas = cv.ActualPositionYLabelCanvas;
            ActualPositionYLine = cv.ActualPositionYLine;
            ChartData = cv.ChartData;
            PreviewChartData = cv.PreviewChartData;
            ConvertedChartData = cv.ConvertedChartData;
            ConvertedPreviewChartData = cv.ConvertedPreviewChartData;
            ChartDataKeys = cv.ChartDataKeys;
            YLabelHeight = cv.YLabelHeight;

            Binding vbnd = new Binding("Visibility") { Source = this };
            ChartCanvas.SetBinding(Canvas.VisibilityProperty, vbnd);
            ChartCanvas.DataContext = this;

            Binding bndVisible = new Binding("IsSelected") { Source = this, Converter = new BooleanToVisibilityConverter() };
            YLabelGrid.SetBinding(Canvas.VisibilityProperty, bndVisible);
            XLabelGrid.SetBinding(Canvas.VisibilityProperty, bndVisible);
            YTitleGrid.SetBinding(Canvas.VisibilityProperty, bndVisible);
            ChartCanvasPreviewGrid.SetBinding(Canvas.VisibilityProperty, bndVisible);

            // Assigned after the IsSelected bindings so that the change notification updates the
            // rebound elements.
            IsSelected = cv.IsSelected;

            MultiBinding brndXLinesVisible = new MultiBinding();
            brndXLinesVisible.Bindings.Add(new Binding("IsSelected") { Source = this });
            brndXLinesVisible.Bindings.Add(new Binding("IsXLinesVisible") { Source = this });
            brndXLinesVisible.Converter = new XYLinesVisibilityConverter();
            XLinesCanvas.SetBinding(Canvas.VisibilityProperty, brndXLinesVisible);

            MultiBinding brndYLinesVisible = new MultiBinding();
            brndYLinesVisible.Bindings.Add(new Binding("IsSelected") { Source = this });
            brndYLinesVisible.Bindings.Add(new Binding("IsYLinesVisible") { Source = this });
            brndYLinesVisible.Converter = new XYLinesVisibilityConverter();
            YLinesCanvas.SetBinding(Canvas.VisibilityProperty, brndYLinesVisible);
            IsXLinesVisible = cv.IsXLinesVisible;
            IsYLinesVisible = cv.IsYLinesVisible;

            Binding bndActualPositionCanvas = new Binding("IsValueMode") { Source = this, Converter = new BooleanToVisibilityConverter() };
            ActualPositionCanvas.SetBinding(Canvas.VisibilityProperty, bndActualPositionCanvas);
            ActualPositionXLabelCanvas.SetBinding(Canvas.VisibilityProperty, bndActualPositionCanvas);
            ActualPositionYLabelCanvas.SetBinding(Canvas.VisibilityProperty, bndActualPositionCanvas);
            IsValueMode = cv.IsValueMode;

            Binding bndForeground = new Binding("Color") { Source = this };
            YTitleLabel.SetBinding(Control.ForegroundProperty, bndForeground);

            Color = cv.Color;

            // Written to the fields directly because the MinYValue and MaxYValue setters would
            // also overwrite the preview bounds.
            _minYValue = cv.MinYValue;
            _maxYValue = cv.MaxYValue;
            _minYValuePreview = cv.MinYValuePreview;
            _maxYValuePreview = cv.MaxYValuePreview;
        }

        /// <summary>
        /// Same as the one-argument constructor, then picks which renderer DrawChart and
        /// DrawPreviewChart use.
        /// </summary>
        public ChartView(string yTitleString, ChartViewType cvt)
            : this(yTitleString)
        {
            ChartViewType = cvt;
        }
        #endregion

        #region PUBLICS
        /// <summary>
        /// Plain setter with no notification; a new chart type takes effect only on the next draw
        /// call.
        /// </summary>
        public ChartViewType ChartViewType { get { return _chartViewType; }  set  { if (_chartViewType != value) _chartViewType = value;  } }
        public ILogger Logger { get { return _logger; } set { _logger = value; } }
        public bool IsSelected { get { return _isSelected; } set { if (_isSelected != value) { _isSelected = value; Notify("IsSelected"); } } }
        public Brush Color { get { return _Color; } set { if (_Color != value) { _Color = value; Notify("Color"); } } }
        public bool IsValueMode { get { return _isValueMode; } set { if (_isValueMode != value) { _isValueMode = value; Notify("IsValueMode"); } } }
        public bool IsXLinesVisible { get { return _isXLinesVisible; } set { if (_isXLinesVisible != value) { _isXLinesVisible = value; Notify("IsXLinesVisible"); } } }
        public bool IsYLinesVisible { get { return _isYLinesVisible; } set { if (_isYLinesVisible != value) { _isYLinesVisible = value; Notify("IsYLinesVisible"); } } }
        public Grid ChartGrid { get { return _chartGrid; } set { _chartGrid = value; } }
        public Grid ChartCanvasGrid { get { return _ChartCanvasGrid; } set { _ChartCanvasGrid = value; } }
        public Canvas ChartCanvas { get { return _ChartCanvas; } set { _ChartCanvas = value; } }

        public Grid ChartCanvasPreviewGrid { get { return _chartCanvasPreviewGrid; } set { _chartCanvasPreviewGrid = value; } }
        public Canvas ChartCanvasPreview { get { return _ChartCanvasPreview; } set { _ChartCanvasPreview = value; } }

        public Grid YLabelGrid { get { return _yLabelGrid; } set { _yLabelGrid = value; } }
        public Canvas YLabelCanvas { get { return _yLabelCanvas; } set { _yLabelCanvas = value; } }
        public Canvas YLinesCanvas { get { return _yLinesCanvas; } set { _yLinesCanvas = value; } }

        public Grid YTitleGrid { get { return _yTitleGrid; } set { _yTitleGrid = value; } }
        public Label YTitleLabel { get { return _yTitleLabel; } set { _yTitleLabel = value; } }
        public string YTitle { get { return _yTitle; } set { _yTitle = value; } }

        public Grid XLabelGrid { get { return _xLabelGrid; } set { _xLabelGrid = value; } }
        public Canvas XLabelCanvas { get { return _xLabelCanvas; } set { _xLabelCanvas = value; } }
        public Canvas XLinesCanvas { get { return _xLinesCanvas; } set { _xLinesCanvas = value; } }

        public Canvas ActualPositionCanvas { get { return _actualPositionCanvas; } set { _actualPositionCanvas = value; } }
        public Canvas ActualPositionXLabelCanvas { get { return _actualPositionXLabelCanvas; } set { _actualPositionXLabelCanvas = value; } }
        public Canvas ActualPositionYLabelCanvas { get { return _actualPositionYLabelCanvas; } set { _actualPositionYLabelCanvas = value; } }
        public Line ActualPositionXLine { get { return _actualPositionXLine; } set { _actualPositionXLine = value; } }
        public Line ActualPositionYLine { get { return _actualPositionYLine; } set { _actualPositionYLine = value; } }
        public Label ActualPositionYLabel { get { return _actualPositionYLabel; } set { _actualPositionYLabel = value; } }
        public Label ActualPositionXLabel { get { return _actualPositionXLabel; } set { _actualPositionXLabel = value; } }

        
        public List<Point> ConvertedChartData { get { return _convertedChartData; } set { _convertedChartData = value; } }
        public List<Point> ConvertedPreviewChartData { get { return _convertedPreviewChartData; } set { _convertedPreviewChartData = value; } }
        public List<Point> ChartData { get { return _chartData; } set { _chartData = value; } }
        public List<Point> PreviewChartData { get { return _previewChartData; } set { _previewChartData = value; } }
        public List<IComparable> ChartDataKeys { get { return _chartDataKeys; } set { _chartDataKeys = value; } }

        public Visibility Visibility { get { return _Visibility; } set { if (_Visibility != value) { _Visibility = value; Notify("Visibility"); } } }

        public double MinX { get { return _minX; } set { _minX = value; } }
        public double MaxX { get { return _maxX; } set { _maxX = value; } }
        public double MinY { get { return _minY; } set { _minY = value; } }
        public double MaxY { get { return _maxY; } set { _maxY = value; } }

        public bool IsMinMaxYValue { get { return _isMinMaxYValue; } set { _isMinMaxYValue = value; } }
        /// <summary>
        /// Setting a main fixed bound also resets the matching preview bound; set the preview bound
        /// afterwards to make them differ.
        /// </summary>
        public double MinYValue { get { return _minYValue; } set { _minYValue = value; _minYValuePreview = value; } }
        public double MaxYValue { get { return _maxYValue; } set { _maxYValue = value; _maxYValuePreview = value; } }

        public double YDistance { get { return _yDistance; } set { _yDistance = value; } }

        public double MinXPreview { get { return _minXPreview; } set { _minXPreview = value; } }
        public double MaxXPreview { get { return _maxXPreview; } set { _maxXPreview = value; } }
        public double MinYPreview { get { return _minYPreview; } set { _minYPreview = value; } }
        public double MaxYPreview { get { return _maxYPreview; } set { _maxYPreview = value; } }

        public double MinYValuePreview { get { return _minYValuePreview; } set { _minYValuePreview = value; } }
        public double MaxYValuePreview { get { return _maxYValuePreview; } set { _maxYValuePreview = value; } }

        public double YDistancePreview { get { return _yDistancePreview; } set { _yDistancePreview = value; } }
        public double XRate { get { return _xRate; } set { _xRate = value; } }
        public double YLabelHeight { get { return _yLabelHeight; } set { _yLabelHeight = value; } }
        /// <summary>
        /// Read by _reduceChartData for the main chart only; the preview has its own filter for
        /// flat runs.
        /// </summary>
        public bool IsReducePoints { get { return _isReducePoints; } set { if (_isReducePoints != value) { _isReducePoints = value; Notify("IsReducePoints"); } } }

        public System.Windows.Shapes.Path Path { get { return _Path; } set { _Path = value; } }
        /// <summary>
        /// Holds the line figure built by the last GeneratePathFigures call.
        /// </summary>
        public PathFigure PathFigure { get { return _PathFigure; } set { _PathFigure = value; } }

        #endregion

        #region "Notify"
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The bindings created in the constructors listen for these names, so each string must
        /// match its property name exactly.
        /// </summary>
        protected void Notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion


        #region CHART TYPES

        /// <summary>
        /// Returns every value defined in ChartViewType, ordered by underlying value.
        /// </summary>
        public static IEnumerable<ChartViewType> GetChartViewTypes()
        {
            return Enum.GetValues(typeof(ChartViewType)).Cast<ChartViewType>();
        }

        #endregion

        #region LOGGER
        /// <summary>
        /// Each logging helper silently does nothing when no Logger is set.
        /// </summary>
        private void LogInformation(string message)
        {
            if (Logger != null)
                Logger.AddLog("Chart", LogLevel.Information, message);
            
        }
        private void LogDebug(string message)
        {
            if (Logger != null)
                Logger.AddLog("Chart", LogLevel.Debug, message);
        }
        /// <summary>
        /// Writes two entries: the plain message at Error, and the function name with the full
        /// exception text at ErrorForDeveloper.
        /// </summary>
        private void LogException(Exception ex, string function = "", string message = "")
        {
            if (Logger != null)
            {
                Logger.AddLog("Chart", LogLevel.Error, message);
                Logger.AddLog("Chart", LogLevel.ErrorForDeveloper, string.Format("{0} >> HIBA: {1}", function, ex.ToString()));
            }

        }
        #endregion

        #region METHODS
        /// <summary>
        /// Picks the renderer from ChartViewType; any other value draws nothing. Elapsed
        /// milliseconds from Environment.TickCount are logged at Debug level.
        /// </summary>
        public void DrawChart()
        {
            Int32 begin_proc = Environment.TickCount;
            LogDebug(string.Format("DrawChart: {0}", YTitleLabel));
            
            switch (ChartViewType)
            {
                case ChartViewType.Vonal: _drawLineChart(); break;
                case ChartViewType.Pont: _drawDotChart(); break;
                case ChartViewType.Oszlop: _drawBarChart(); break;

                default:
                    break;
            }

            LogDebug(string.Format("DrawChart - {0} - END idő: {1}", YTitleLabel, Environment.TickCount - begin_proc));
        }

        /// <summary>
        /// Order matters here. TransformChart fills ConvertedChartData first. The canvas is cleared
        /// before GeneratePathFigures because that method adds hover dots to it. The path is added
        /// last, so it draws above those dots.
        /// </summary>
        private void _drawLineChart()
        {
            LogDebug("DrawLineChart");
            TransformChart(); //KoordináJta rendszer áttranszformálása, chart adatok konvertálása, ha a chartadatok túl sok, akkor csökkentése

            ChartCanvas.Children.Clear();

            GeneratePathFigures(); //vonal alakú rajzolási adatstruktúrák létrehozása

            System.Windows.Shapes.Path p = new System.Windows.Shapes.Path();

            PathGeometry pg = new PathGeometry();
            pg.Figures.Add(PathFigure);

            // Bound rather than copied, so a later Color change recolours the line without a
            // redraw.
            Binding pBinding = new Binding("Color") { Source = this };
            p.SetBinding(Path.StrokeProperty, pBinding);
            p.StrokeThickness = StrokeThickness;
            p.Opacity = 0.8;
            p.Data = pg;
            ChartCanvas.Children.Add(p);
            LogDebug("DrawLineChart - END");
        }
        /// <summary>
        /// Walks ConvertedChartData once: the first point becomes the figure's start and each later
        /// point a stroked LineSegment. With no points the figure keeps its default start point and
        /// has no segments.
        /// </summary>
        private void GeneratePathFigures()
        {
            Int32 x_begin_proc = Environment.TickCount;
            LogDebug("GeneratePathFigures");

            bool b = true;
            PathFigure pathFigure = new PathFigure();
            int idx = 0;
            bool draw_ellipse = false;
            // For example, 150 points get 150 hover dots, while 200 or more get none.
            if (ChartData.Count < MAX_DATA_COUNT_FOR_ELLIPSE) draw_ellipse = true;
            foreach (var cp in ConvertedChartData)
            {
                double xbuff = cp.X;
                double yBuff = cp.Y;

                if (b)
                {
                    pathFigure.StartPoint = new Point(xbuff, yBuff);
                    b = false;
                }
                else
                {
                    LineSegment ls = new LineSegment(new Point(xbuff, yBuff), true);
                    ls.IsSmoothJoin = true;
                    pathFigure.Segments.Add(ls);
                }
                // idx pairs each pixel point with the raw point and key at the same position. This
                // holds because TransformChart builds ConvertedChartData one-to-one from
                // ChartData.
                if (draw_ellipse) _drawPoint(cp, ChartData[idx], ChartDataKeys[idx++]);
            }
            _PathFigure = pathFigure;
            LogDebug(string.Format("GeneratePathFigures - END idő: {0}", Environment.TickCount - x_begin_proc));
        }

        /// <summary>
        /// Adds a 6x6 dot on pixel point p with a tooltip of the key and the raw Y. yValue is the
        /// whole raw point, of which only Y is shown.
        /// </summary>
        private void _drawPoint(Point p, Point yValue, IComparable xValue)
        {
            System.Windows.Shapes.Ellipse dot = new System.Windows.Shapes.Ellipse();
            dot.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            dot.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            dot.Width = 6;
            dot.Height = 6;
            Binding bndC = new Binding("Color") { Source = this };
            dot.SetBinding(Path.FillProperty, bndC);

            dot.ToolTip = String.Format("({0}, {1})", xValue, yValue.Y);

            // Offsetting by half the size centres the dot on the point.
            dot.SetValue(Canvas.LeftProperty, p.X - 3);
            dot.SetValue(Canvas.TopProperty, p.Y - 3);
            ChartCanvas.Children.Add(dot);
        }
        /// <summary>
        /// Draws one dot per converted point, sized CANVAS_MARGIN (10) and shifted by 5 to centre
        /// it. The tooltip reads the key and raw Y at the same index.
        /// </summary>
        private void _drawDotChart()
        {
            TransformChart();
            ChartCanvas.Children.Clear();
            int idx = 0;
            foreach (Point p in ConvertedChartData)
            {
                System.Windows.Shapes.Ellipse d = new System.Windows.Shapes.Ellipse();
                d.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                d.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                d.Width = CANVAS_MARGIN;
                d.Height = CANVAS_MARGIN;
                Binding bndC = new Binding("Color") { Source = this };
                d.SetBinding(Path.FillProperty, bndC);

                d.ToolTip = String.Format("({0}, {1})", ChartDataKeys[idx], ChartData[idx++].Y);

                d.SetValue(Canvas.LeftProperty, p.X - 5);
                d.SetValue(Canvas.TopProperty, p.Y - 5);
                ChartCanvas.Children.Add(d);
            }
        }
        /// <summary>
        /// Each bar is CANVAS_MARGIN wide with its left edge at the point's X. Because the canvas
        /// is flipped, Top 0 with Height p.Y makes the bar grow up from the bottom edge.
        /// </summary>
        private void _drawBarChart()
        {
            TransformChart();
            ChartCanvas.Children.Clear();
            int idx = 0;
            foreach (Point p in ConvertedChartData)
            {
                // Points at or below the bottom of the Y range have no positive height and get no
                // bar. idx still advances, so later tooltips stay matched to their points.
                if (p.Y > 0)
                {
                    System.Windows.Shapes.Rectangle d = new System.Windows.Shapes.Rectangle();
                    d.Width = CANVAS_MARGIN;
                    d.Height = p.Y;
                    Binding bndC = new Binding("Color") { Source = this };
                    d.SetBinding(Path.FillProperty, bndC);
                    d.ToolTip = String.Format("({0}, {1})", ChartDataKeys[idx], ChartData[idx].Y);
                    d.SetValue(Canvas.LeftProperty, p.X);
                    d.SetValue(Canvas.TopProperty, (double)0);
                    ChartCanvas.Children.Add(d);
                }
                idx++;

            }
        }

        /// <summary>
        /// Empties the data lists in place, so any other holder of the same list objects sees them
        /// emptied too. Shapes already drawn stay on the canvases until the next draw.
        /// </summary>
        public void Clear()
        {
            if (ChartData != null)
                ChartData.Clear();

            if (ConvertedChartData != null)
                ConvertedChartData.Clear();

            if (ChartDataKeys != null)
                ChartDataKeys.Clear();

            if (PreviewChartData != null)
                PreviewChartData.Clear();
        }

        /// <summary>
        /// Same dispatch as DrawChart, but for the preview canvas.
        /// </summary>
        public void DrawPreviewChart()
        {
            Int32 begin_proc = Environment.TickCount;
            LogDebug(string.Format("DrawPreviewChart: {0}", YTitleLabel));
            switch (ChartViewType)
            {
                case ChartViewType.Vonal: _drawLineChartPreview(); break;
                case ChartViewType.Pont: _drawDotChartPreview(); break;
                case ChartViewType.Oszlop: _drawBarChartPreview(); break;

                default:
                    break;
            }
            LogDebug(string.Format("DrawPreviewChart - {0} - END idő: {1}", YTitleLabel, Environment.TickCount - begin_proc));
        }

        /// <summary>
        /// Draws a thin line with no hover dots, and its width is not taken from StrokeThickness.
        /// </summary>
        private void _drawLineChartPreview()
        {
            TransformPreviewChart();
            ChartCanvasPreview.Children.Clear();

            PathFigure pathFigurePreview = GeneratePathFiguresForPreview(ConvertedPreviewChartData);
            System.Windows.Shapes.Path p = new System.Windows.Shapes.Path();
            PathGeometry pg = new PathGeometry();
            pg.Figures.Add(pathFigurePreview);

            Binding pBinding = new Binding("Color") { Source = this };
            p.SetBinding(Path.StrokeProperty, pBinding);
            p.StrokeThickness = .5;
            p.Data = pg;
            ChartCanvasPreview.Children.Add(p);
        }

        /// <summary>
        /// Builds the figure the same way as GeneratePathFigures, start point then segments, but
        /// returns it instead of storing it and adds nothing to a canvas.
        /// </summary>
        private PathFigure GeneratePathFiguresForPreview(List<Point> points)
        {
            bool b = true;
            PathFigure pathFigure = new PathFigure();
            foreach (var cp in points)
            {
                double xbuff = cp.X;
                double yBuff = cp.Y;

                if (b)
                {
                    pathFigure.StartPoint = new Point(xbuff, yBuff);
                    b = false;
                }
                else
                {
                    LineSegment ls = new LineSegment(new Point(xbuff, yBuff), true);
                    ls.IsSmoothJoin = true;
                    pathFigure.Segments.Add(ls);
                }
            }

            return pathFigure;
        }

        /// <summary>
        /// Preview dots have no tooltips, so this path never reads ChartDataKeys.
        /// </summary>
        private void _drawDotChartPreview()
        {
            TransformPreviewChart();
            ChartCanvasPreview.Children.Clear();

            foreach (var cp in ConvertedPreviewChartData)
            {
                System.Windows.Shapes.Ellipse d = new System.Windows.Shapes.Ellipse();
                d.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                d.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                d.Width = 6;
                d.Height = 6;
                Binding bndC = new Binding("Color") { Source = this };
                d.SetBinding(Path.FillProperty, bndC);
                
                d.SetValue(Canvas.LeftProperty, cp.X - 5);
                d.SetValue(Canvas.TopProperty, cp.Y - 5);
                ChartCanvasPreview.Children.Add(d);
            }
        }
        /// <summary>
        /// Math.Max turns heights at or below zero into empty bars, so every preview point gets a
        /// rectangle, unlike the main bar chart, which skips such points.
        /// </summary>
        private void _drawBarChartPreview()
        {
            TransformPreviewChart();
            ChartCanvasPreview.Children.Clear();
            foreach (var cp in ConvertedPreviewChartData)
            {
                System.Windows.Shapes.Rectangle d = new System.Windows.Shapes.Rectangle();
                d.Width = 6;
                d.Height = Math.Max(0, cp.Y);
                Binding bndC = new Binding("Color") { Source = this };
                d.SetBinding(Path.FillProperty, bndC);
                d.SetValue(Canvas.LeftProperty, cp.X);
                d.SetValue(Canvas.TopProperty, (double)0);
                ChartCanvasPreview.Children.Add(d);
            }
        }

        /// <summary>
        /// With IsMinMaxYValue on and a fixed maximum above the fixed minimum, returns MaxYValue as
        /// is. Otherwise it finds the largest Y in ChartData, adds 0.5 and rounds: 7.2 gives
        /// Math.Round(7.7) = 8. Math.Round rounds halves to even, so 6.0 gives 6 while 7.0 gives 8.
        /// With no data the result stays Double.MinValue.
        /// </summary>
        protected double GetMaxValue()
        {
            if (IsMinMaxYValue && MaxYValue > Double.MinValue && MaxYValue > MinYValue)
            {
                return MaxYValue;
            }
            else
            {

                double result = Double.MinValue;
                for (int i = 0; i < ChartData.Count; i++)
                {
                    if (ChartData[i].Y > result)
                    {
                        result = ChartData[i].Y;
                    }
                }
                return Math.Round(result + 0.5);
            }
        }
        /// <summary>
        /// Mirrors GetMaxValue but subtracts 0.5 before rounding: 2.3 gives Math.Round(1.8) = 2,
        /// and 3.0 gives Math.Round(2.5) = 2. With no data the result stays Double.MaxValue.
        /// </summary>
        protected double GetMinValue()
        {
            if (IsMinMaxYValue && MinYValue < Double.MaxValue && MaxYValue > MinYValue)
            {
                return MinYValue;
            }
            else
            {
                double result = Double.MaxValue;
                for (int i = 0; i < ChartData.Count; i++)
                {
                    if (ChartData[i].Y < result)
                    {
                        result = ChartData[i].Y;
                    }
                }
                return Math.Round(result - 0.5);
            }
        }
        /// <summary>
        /// Sets MinY, MaxY and YDistance from ChartData or the fixed range; X bounds are left to
        /// the caller.
        /// </summary>
        protected void CalculateMinMaxXY()
        {
            Int32 begin_proc = Environment.TickCount;
            LogDebug("CalculateMinMaxXY");
            MaxY = GetMaxValue();
            MinY = GetMinValue();
            // Keeps the Y span at least 1. For data all at Y = 5, MinY = Math.Round(4.5) = 4 and
            // MaxY = Math.Round(5.5) = 6, a span of 2 that is left alone. A fixed range of 5 to
            // 5.5 gets MaxY 6.5 and a span of 1.5.
            if (MaxY - MinY < 1) MaxY += 1;
            YDistance = MaxY - MinY;
            LogDebug(string.Format("CalculateMinMaxXY  MinY: {0}; MaxY: {1} - END idő: {2}", MinY, MaxY, Environment.TickCount - begin_proc));
        }

        /// <summary>
        /// Thins ChartData and ChartDataKeys together to about MAX_DATA_COUNT points by stepping a
        /// fractional index. With 7500 points, inc = 2.5, j runs 2.5, 5, 7.5, 10, and Math.Round
        /// makes the indices 2, 5, 8, 10. Points 0, 2, 5, 8, 10 and so on are kept, about 3000 in
        /// all.
        /// </summary>
        private void _reduceChartData()
        {
            Int32 begin_proc = Environment.TickCount;
            LogDebug("_reduceChartData");
            if (!IsReducePoints) return;
            // Does nothing unless IsReducePoints is on and there are more than MAX_DATA_COUNT
            // points.
            if (!(ChartData.Count > MAX_DATA_COUNT)) return;
            
            List<Point> points = new List<Point>();
            List<IComparable> chartDataKeys = new List<IComparable>();
            double inc = (double)ChartData.Count / (double)MAX_DATA_COUNT;
            double j = 0;
            int i = 0;
            while (i < ChartData.Count)
            {
                points.Add(ChartData[i]);
                chartDataKeys.Add(ChartDataKeys[i]);
                j += inc;
                i = (int)Math.Round(j);
            }
            // Assigns new list objects instead of trimming the old ones. The full-length lists are
            // no longer reachable through this chart, while other holders of the old lists keep
            // them unchanged.
            ChartDataKeys = chartDataKeys;
            ChartData = points;
            LogDebug(string.Format("_reduceChartData - DataCount: {0} - END idő: {1}", ChartData.Count, Environment.TickCount - begin_proc));
        }
        
        /// <summary>
        /// Maps ChartData into canvas pixels and rebuilds axis labels and grid lines. It needs a
        /// laid-out ChartCanvas: if ActualWidth or ActualHeight is under 1, it returns after
        /// reducing and ranging the data. ConvertedChartData and all labels then keep their
        /// previous contents.
        /// </summary>
        protected void TransformChart()
        {
            Int32 begin_proc = Environment.TickCount;
            LogDebug("TransformChart");
            _reduceChartData();

            CalculateMinMaxXY();

            double canvasHeight = ChartCanvas.ActualHeight;
            double canvasWidth = ChartCanvas.ActualWidth;
            LogDebug(string.Format("ChartCanvasActualHeight: {0}", ChartCanvas.ActualHeight));
            LogDebug(string.Format("ChartCanvasActualWidth: {0}", ChartCanvas.ActualWidth));
            
            if (canvasHeight < 1 || canvasWidth < 1) return;

            double xdst = MaxX - MinX;

            // A zero X span, for example when MinX equals MaxX, is treated as 1 to avoid dividing
            // by zero.
            if (xdst == 0) xdst = 1;

            // For example, a 400-pixel-wide canvas with MinX 0 and MaxX 1000 gives XRate = (400 -
            // 10) / 1000 = 0.39, so x = 500 maps to 195 pixels.
            XRate = (canvasWidth - CANVAS_MARGIN) / xdst;

            Label l = new Label() { Content = "1" };
            l.Measure(new System.Windows.Size(Double.MaxValue, Double.MaxValue));
            Rect sz = new Rect(l.DesiredSize);
            l.Arrange(sz);

            double labelHeight = sz.Height;

            ConvertedChartData.Clear();

            /*
             * Chart adatok konvertálása (a kívánt koordináta rendszerbe áthozás)
             */
            Line lineV;
            // For example, height 300 with MinY 2 and MaxY 8 gives YDistance 6 and yRate 50. A
            // value y = 5 then maps to (5 - 2) * 50 = 150 pixels above the bottom of the flipped
            // canvas.
            double yRate = canvasHeight / YDistance;
            // Values are measured from the floor of MinY, so a fixed MinYValue of 2.5 puts the
            // baseline at 2.
            int min_y_value = (int)Math.Floor((double)MinY);
            LogDebug(string.Format("XRate: {0}, yRate: {1} - idő: {2}", XRate, yRate, Environment.TickCount - begin_proc));
            for (int i = 0; i < ChartData.Count; i++)
            {
                double x = ChartData[i].X;
                double y = ChartData[i].Y;

                ConvertedChartData.Add(new Point((x - MinX) * XRate, (y - min_y_value) * yRate));
            }
            LogDebug(string.Format("ConvertedChartData count: {0} - idő: {1}", ConvertedChartData.Count, Environment.TickCount - begin_proc));
            /*
             * Y címkék és XLines elrendezése
             */
            YLabelCanvas.Children.Clear();
            YLinesCanvas.Children.Clear();

            XLinesCanvas.Children.Clear();
            XLabelCanvas.Children.Clear();
            
            // Half a label height, subtracted so that each Y label is centred on its grid line.
            double t = YLabelHeight / 2;
            if (ChartData.Count > 0)
            {
                Int32 addY_begin_proc = Environment.TickCount;
                LogDebug(string.Format("Y tengely cimkék és vízszintes vonalak"));
                // increment is how many labels fit in the canvas height, and szorzo is the step
                // between labelled values. With height 300 and label height 26, increment is 11. A
                // YDistance of 6 then gives szorzo (int)(6 / 11) + 1 = 1, one label per unit,
                // while 100 gives (int)(100 / 11) + 1 = 10.
                int increment = (int)(canvasHeight / (labelHeight));
                LogDebug(string.Format("increment: {0}, labelheight: {1}", increment, labelHeight));
                int szorzo = (int)((double)YDistance / increment) + 1;
                LogDebug(string.Format("Y tengely cimkék és vízszintes vonalak: inc: {0}", szorzo));
                int counter = 0;
                for (int i = min_y_value; i <= (int)MaxY; i = i + szorzo)
                {
                    counter++;
                    l = new Label() { Content = i.ToString() };
                    Binding bndForeground = new Binding("Color") { Source = this };
                    l.SetBinding(Control.ForegroundProperty, bndForeground);
                    // The label canvas is not flipped, so the pixel Y is measured down from the
                    // top: the canvas height minus the distance above the baseline. The same y
                    // also places the matching horizontal grid line.
                    double y = canvasHeight - (i - min_y_value) * yRate;
                    l.SetValue(Canvas.TopProperty, (y - t));
                    YLabelCanvas.Children.Add(l);
                    lineV = new Line();
                    lineV.Stroke = Brushes.Gray;
                    // Starts the line CANVAS_MARGIN to the left of the plot's origin.
                    lineV.X1 = -1 * CANVAS_MARGIN;
                    lineV.X2 = canvasWidth;
                    lineV.SetValue(Canvas.TopProperty, y);
                    XLinesCanvas.Children.Add(lineV);
                }
                LogDebug(string.Format("Y tengely cimkék és vízszintes vonalak - counter: {0} - END idő: {1}", counter, Environment.TickCount - addY_begin_proc));

                Int32 addX_begin_proc = Environment.TickCount;
                LogDebug("X tengely cimkék és függőleges vonalak");
                /*
                 * X tengely cimkék és függőleges vonalak
                 */
                List<Label> used = new List<Label>();
                // A key gets a label and a vertical grid line only if its position, less the last
                // measured label width, lies past the right edge recorded for the previous label.
                // On dense data this leaves keys unlabelled instead of overlapping labels.
                double lastPosition = double.MinValue;
                int lastLength = -1;
                bool isDateTime = false;
                // Only the first key decides the label format, so keys should be all DateTime or
                // none: _createLabel casts each key when the first one is a DateTime.
                if (ChartDataKeys.Count > 0 && ChartDataKeys[0] is DateTime) isDateTime = true;
                sz = new Rect(new Size(0, 0));
                string m = "";
                for (int i = 0; i < ChartDataKeys.Count; i++)
                {
                    double position = (ChartData[i].X - MinX) * XRate - sz.Width;
                    if (position > lastPosition)
                    {
                        l = _createLabel(isDateTime, i, out m);                    
                        // Re-measures only when the text length changes and reuses the previous
                        // size otherwise, so fixed-format date labels are measured once.
                        if (m.Length != lastLength)
                        {
                            lastLength = m.Length;
                            l.Measure(new System.Windows.Size(Double.MaxValue, Double.MaxValue));
                            sz = new Rect(l.DesiredSize);
                            l.Arrange(sz);
                        }
                        l.SetValue(Canvas.LeftProperty, position + sz.Width / 2);
                        
                        lastPosition = position + sz.Width;
                        XLabelCanvas.Children.Add(l);
                        lineV = new Line();
                        lineV.Stroke = Brushes.Gray;
                        lineV.Y1 = 0;
                        lineV.Y2 = canvasHeight + CANVAS_MARGIN;
                        lineV.SetValue(Canvas.LeftProperty, position + sz.Width);
                        YLinesCanvas.Children.Add(lineV);
                    }
                }
                LogDebug(string.Format("X tengely cimkék és függőleges vonalak - END idő: {0}", Environment.TickCount - addX_begin_proc));
            }
            LogDebug(string.Format("TransformChart - END idő: {0}", Environment.TickCount - begin_proc));
        }

        /// <summary>
        /// Builds the X label for key i and returns its full text through m; the caller uses m only
        /// for its length.
        /// </summary>
        private Label _createLabel(bool isDateTime, int i, out string m)
        {
            Label l = new Label() { Padding = new Thickness(1) };
            m = "";
            if (isDateTime)
            {
                
                // Written on two lines, month.day over the time, which keeps date labels narrow.
                m = ((DateTime)ChartDataKeys[i]).ToString("MM.dd\nHH:mm:ss");
                l.Content = m;
                l.ToolTip = m;
            }
            else
            {
                
                m = ChartDataKeys[i].ToString();
                l.ToolTip = m;
                // Longer keys are cut to their first 10 characters on the axis, while the tooltip
                // keeps the full text.
                if (m.Length > 10)
                    l.Content = m.Remove(10);
                else
                    l.Content = m;
            }
            return l;
        }
        /// <summary>
        /// Same rule as GetMaxValue, applied to PreviewChartData and the preview fixed bounds.
        /// </summary>
        protected double GetMaxValuePreview()
        {
            if (IsMinMaxYValue && MaxYValuePreview > Double.MinValue && MaxYValuePreview > MinYValuePreview)
            {
                return MaxYValuePreview;
            }
            else
            {

                double result = Double.MinValue;
                for (int i = 0; i < PreviewChartData.Count; i++)
                {
                    if (PreviewChartData[i].Y > result)
                    {
                        result = PreviewChartData[i].Y;
                    }
                }
                return Math.Round(result + 0.5);
            }
        }
        /// <summary>
        /// Same rule as GetMinValue, applied to PreviewChartData and the preview fixed bounds.
        /// </summary>
        protected double GetMinValuePreview()
        {
            if (IsMinMaxYValue && MinYValuePreview < Double.MaxValue && MaxYValuePreview > MinYValuePreview)
            {
                return MinYValuePreview;
            }
            else
            {
                double result = Double.MaxValue;
                for (int i = 0; i < PreviewChartData.Count; i++)
                {
                    if (PreviewChartData[i].Y < result)
                    {
                        result = PreviewChartData[i].Y;
                    }
                }
                return Math.Round(result - 0.5);
            }
        }
        /// <summary>
        /// Sets the preview Y range and span the way CalculateMinMaxXY does for the main chart,
        /// including the minimum span of 1.
        /// </summary>
        protected void CalculateMinMaxXYPreview()
        {
            List<double> xvalues = new List<double>();
            MaxYPreview = GetMaxValuePreview();
            MinYPreview = GetMinValuePreview();
            if (MaxYPreview - MinYPreview < 1) MaxYPreview += 1;
            foreach (var p in PreviewChartData)
            {
                if (!xvalues.Contains(p.Y))
                    xvalues.Add(p.Y);
            }

            YDistancePreview = MaxYPreview - MinYPreview;
        }
        /// <summary>
        /// Maps PreviewChartData onto ChartCanvasPreview using the whole canvas width, without the
        /// right margin the main chart keeps. Interior points in a flat run are dropped.
        /// </summary>
        protected void TransformPreviewChart()
        {
            CalculateMinMaxXYPreview();
            double xdst = MaxXPreview - MinXPreview;
            double xRatePreview = ChartCanvasPreview.ActualWidth / xdst;
            // Get minimum value rounded to int downward (floor function returns double)
            int min_y_value = (int)Math.Floor((double)MinYPreview);

            ConvertedPreviewChartData.Clear();
            double yRatePreview = ChartCanvasPreview.ActualHeight / YDistancePreview;
            
            // ConvertedPreviewChartData has already been cleared, so an empty preview draws
            // nothing.
            if (PreviewChartData.Count == 0) return;
            ConvertedPreviewChartData.Add(new Point((PreviewChartData[0].X - MinXPreview) * xRatePreview, (PreviewChartData[0].Y - min_y_value) * yRatePreview));

            for (int i = 1; i < PreviewChartData.Count - 1; i++)
            {
                // A point is skipped when both neighbours have the same Y, as it adds no change in
                // height. For example, Y values 3, 3, 3, 3, 5 keep indices 0, 3 and 4.
                if (PreviewChartData[i - 1].Y == PreviewChartData[i].Y && PreviewChartData[i].Y == PreviewChartData[i + 1].Y) continue;

                double x = PreviewChartData[i].X;
                double y = PreviewChartData[i].Y;

                ConvertedPreviewChartData.Add(new Point((x - MinXPreview) * xRatePreview, (y - min_y_value) * yRatePreview));
            }

            // The last point is always added, so a single point appears twice and two points
            // appear once each.
            ConvertedPreviewChartData.Add(new Point((PreviewChartData[PreviewChartData.Count - 1].X - MinXPreview) * xRatePreview, (PreviewChartData[PreviewChartData.Count - 1].Y - min_y_value) * yRatePreview));
        }
        /// <summary>
        /// Moves the crosshair to the mouse and shows the data X and Y under it, using XRate, MinX,
        /// MinY and YDistance from the last TransformChart. Does nothing outside value mode.
        /// </summary>
        public void ShowActualPosition(MouseEventArgs e)
        {
            if (IsValueMode)
            {
                Canvas c = ChartCanvas;
                
                // GetPosition relative to the flipped ChartCanvas gives Y measured up from the
                // bottom, which is why the lines and the Y readout are positioned with
                // Canvas.Bottom.
                double buffY = e.GetPosition(c).Y;
                double buffX = e.GetPosition(c).X;

                ActualPositionXLine.SetValue(Canvas.BottomProperty, buffY);
                ActualPositionXLine.X1 = 0;
                ActualPositionXLine.X2 = ChartCanvas.ActualWidth;

                ActualPositionYLine.SetValue(Canvas.LeftProperty, buffX);
                ActualPositionYLine.Y1 = 0;
                ActualPositionYLine.Y2 = ChartCanvas.ActualHeight;

                
                Label l = new Label();
                // Reverses the X mapping: 195 pixels with XRate 0.39 and MinX 0 give 500.
                double buffXTime = buffX / XRate + MinX;
                long buffXTimeLong = (long)buffXTime;
                // The data X is read as DateTime ticks. Only results later than the date in the
                // comparison are shown as a date; small plain numbers fall back to two decimals.
                DateTime buffDT = buffXTimeLong > 0 ? new DateTime(buffXTimeLong) : DateTime.MinValue;
                if (buffDT > new DateTime(1900, 1, 1))
                    l.Content = buffDT.ToString("MM.dd\nHH:mm:ss");
                else
                    l.Content = buffXTime.ToString("0.00");
                
               
                // Measured off-screen so the readout can be centred on the vertical line.
                l.Measure(new System.Windows.Size(Double.MaxValue, Double.MaxValue));
                Rect sz = new Rect(l.DesiredSize);
                l.Arrange(sz);

                ActualPositionXLabel.Content = l.Content;
                ActualPositionXLabel.SetValue(Canvas.LeftProperty, buffX - sz.Width / 2);
                // Reverses the Y mapping: buffY divided by pixels per unit, plus MinY truncated to
                // int. With height 300, YDistance 6 and MinY 2, 150 pixels reads 5.00.
                ActualPositionYLabel.Content = (buffY / (ChartCanvas.ActualHeight / YDistance) + (int)MinY).ToString("0.00");

                ActualPositionYLabel.SetValue(Canvas.BottomProperty, buffY);
            }
        }
        #endregion

        /// <summary>
        /// Only empties the data lists through Clear; elements and bindings stay in place.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }
    }
}
