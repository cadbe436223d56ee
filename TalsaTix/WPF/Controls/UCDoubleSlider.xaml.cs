/*
 * Implements a two-thumb range slider over a fixed set of long values. CreateTicks must run first:
 * it fills two dictionaries that map a tick's position in the list to its value and back, sets
 * MinValue and MaxValue to the first and last values, and moves the thumbs to the ends. LeftIndex
 * and RightIndex hold the selected values, not positions. Their change callbacks keep the tick
 * positions _leftI and _rightI in step and place the thumbs at canvas offsets that scale linearly
 * with value. Dragging a thumb, or clicking the left, middle or right rectangle to step by one
 * tick, updates these values and raises IndexChangedEvent with the new pair. The converters at the
 * end size and place the rectangles and the canvas from bound widths and heights.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Interaction logic for UCDoubleSlider.xaml
    /// </summary>
    public partial class UCDoubleSlider : UserControl
    {
        #region Constants
        /// <summary>
        /// Subtracted from the canvas width to get the travel range of a thumb's left edge. Half of
        /// it is added to the right thumb's offset to place the right rectangle.
        /// </summary>
        public const double BORDER_WIDTH = 12;
        /// <summary>
        /// Subtracted from each tick mark's computed offset, so the negative value moves every mark
        /// 4 px to the right.
        /// </summary>
        const double LABEL_HALF_WIDTH = -4;
        /// <summary>
        /// Used for both the labels canvas height and each tick mark's height, and
        /// ConverterCanvasHeight subtracts it twice.
        /// </summary>
        public const double CANVAS_LABELS_HEIGHT = 10;
        public const double CANVAS_LABELS_TOP_MARGIN = 3;
        public const double GMAIN_MARGIN = 5;
        #endregion
        #region Privates
        /// <summary>
        /// Set on mouse down over a thumb and cleared on mouse up; canvas_PreviewMouseMove reads
        /// them to decide which thumb follows the pointer.
        /// </summary>
        bool _isLeftSliderMove;
        bool _isRightSliderMove;
        /// <summary>
        /// Tick position (0, 1, 2, ...) to tick value, filled by CreateTicks in list order.
        /// </summary>
        Dictionary<int, long> _listTicks;
        /// <summary>
        /// Reverse of _listTicks. It lets the index callbacks find a value's tick position; a value
        /// that is not a tick is not found.
        /// </summary>
        Dictionary<long, int> _listIndex;
        /// <summary>
        /// Tick positions of the left and right thumbs. The rectangle clicks step them by one to
        /// move to a neighbouring tick.
        /// </summary>
        int _leftI;
        int _rightI; 
        #endregion
        #region Delegates
        public delegate void IndexChangedEventHandler(object sender, DoubleSliderEventArgs e);
        #endregion
        #region Constructor
        public UCDoubleSlider()
        {
            InitializeComponent();
            this.canvasLabels.Height = UCDoubleSlider.CANVAS_LABELS_HEIGHT;
            this.canvasLabels.Margin = new Thickness(0, UCDoubleSlider.CANVAS_LABELS_TOP_MARGIN, 0, 0);
            this.gMain.Margin = new Thickness(UCDoubleSlider.GMAIN_MARGIN);
            this._listTicks = new Dictionary<int, long>();
            this._listIndex = new Dictionary<long, int>();
            Loaded += new RoutedEventHandler(UCDoubleSlider_Loaded);
        }
        #endregion
        #region Inl Properties
        /// <summary>
        /// The range over which a thumb's left edge can travel. For example, a canvas 212 px wide
        /// gives 200.
        /// </summary>
        double CanvasActualWidth { get { return canvas.ActualWidth - BORDER_WIDTH; } }
        #endregion
        #region Dependency Properties
        public long MinValue
        {
            get { return (long)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue",
            typeof(long),
            typeof(UCDoubleSlider),
            new PropertyMetadata(0L, new PropertyChangedCallback(MinValue_OnPropertyChanged))
        );
        /// <summary>
        /// Keeps MaxValue &gt;= MinValue and pulls both selections up to the new minimum. Each
        /// assignment here fires that property's own callback.
        /// </summary>
        static void MinValue_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCDoubleSlider uc = d as UCDoubleSlider;
            long min = (long)e.NewValue;
            if (uc.MaxValue < min) uc.MaxValue = min;
            if (uc.LeftIndex < min) uc.LeftIndex = min;
            // By this point the LeftIndex callback has already updated _leftI when the new minimum
            // is a tick, so the right thumb is moved onto that same tick. Otherwise it falls back
            // to LeftIndex.
            if (uc.RightIndex < min) { uc._rightI = uc._leftI; uc.RightIndex = uc._listTicks.ContainsKey(uc._rightI) ? uc._listTicks[uc._rightI] : uc.LeftIndex; }
        }

        public long MaxValue
        {
            get { return (long)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue",
            typeof(long),
            typeof(UCDoubleSlider),
            new PropertyMetadata(0L, new PropertyChangedCallback(MaxValue_OnPropertyChanged))
        );
        /// <summary>
        /// Mirror of the MinValue callback: keeps MinValue &lt;= MaxValue and pulls both selections
        /// down to the new maximum, with the left thumb falling back to the right thumb's tick.
        /// </summary>
        static void MaxValue_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCDoubleSlider uc = d as UCDoubleSlider;
            long max = (long)e.NewValue;
            if (uc.MinValue > max) uc.MinValue = max;
            if (uc.RightIndex > max) uc.RightIndex = max;
            if (uc.LeftIndex > max) { uc._leftI = uc._rightI; uc.LeftIndex = uc._listTicks.ContainsKey(uc._leftI) ? uc._listTicks[uc._leftI] : uc.RightIndex; }
        }

        public long LeftIndex
        {
            get { return (long)GetValue(LeftIndexProperty); }
            set { SetValue(LeftIndexProperty, value); }
        }
        public static readonly DependencyProperty LeftIndexProperty = DependencyProperty.Register(
            "LeftIndex",
            typeof(long),
            typeof(UCDoubleSlider),
            new PropertyMetadata(0L, new PropertyChangedCallback(LeftIndex_OnPropertyChanged))
        );
        /// <summary>
        /// Updates _leftI only when the value is a tick. A value below MinValue is replaced by
        /// MinValue, which re-enters this callback and positions the thumb; otherwise the thumb is
        /// moved to the value's offset.
        /// </summary>
        static void LeftIndex_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCDoubleSlider uc = d as UCDoubleSlider;
            long leftIndex = (long)e.NewValue;
            if (uc._listIndex.ContainsKey(leftIndex)) uc._leftI = uc._listIndex[leftIndex];
            if (leftIndex < uc.MinValue) uc.LeftIndex = uc.MinValue;
            else uc.LeftSliderCanvasLeft = uc._sliderCanvasLeftProperty(leftIndex);
        }
        /// <summary>
        /// The left thumb's offset in canvas pixels. The index callback sets it from a value, and
        /// dragging sets it directly.
        /// </summary>
        double LeftSliderCanvasLeft
        {
            get { return (double)GetValue(LeftSliderCanvasLeftProperty); }
            set { SetValue(LeftSliderCanvasLeftProperty, value); }
        }
        static readonly DependencyProperty LeftSliderCanvasLeftProperty = DependencyProperty.Register(
            "LeftSliderCanvasLeft", typeof(double), typeof(UCDoubleSlider), new PropertyMetadata(0.0));


        public long RightIndex
        {
            get { return (long)GetValue(RightIndexProperty); }
            set { SetValue(RightIndexProperty, value); }
        }
        public static readonly DependencyProperty RightIndexProperty = DependencyProperty.Register(
            "RightIndex",
            typeof(long),
            typeof(UCDoubleSlider),
            new PropertyMetadata(0L, new PropertyChangedCallback(RightIndex_OnPropertyChanged))
        );
        /// <summary>
        /// Mirror of the LeftIndex callback, capping at MaxValue instead of raising to MinValue.
        /// </summary>
        public static void RightIndex_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCDoubleSlider uc = d as UCDoubleSlider;
            long rightIndex = (long)e.NewValue;
            if (uc._listIndex.ContainsKey(rightIndex)) uc._rightI = uc._listIndex[rightIndex];
            if (rightIndex > uc.MaxValue) uc.RightIndex = uc.MaxValue;
            else uc.RightSliderCanvasLeft = uc._sliderCanvasLeftProperty(rightIndex);
        }

        static readonly DependencyProperty RightSliderCanvasLeftProperty = DependencyProperty.Register(
            "RightSliderCanvasLeft",
            typeof(double),
            typeof(UCDoubleSlider),
            new PropertyMetadata(0.0, new PropertyChangedCallback(RightSliderCanvasLeft_OnPropertyChanged))
        );
        double RightSliderCanvasLeft
        {
            get { return (double)GetValue(RightSliderCanvasLeftProperty); }
            set { SetValue(RightSliderCanvasLeftProperty, value); }
        }
        /// <summary>
        /// Keeps the right rectangle starting half a thumb width past the right thumb's offset. For
        /// example, an offset of 100 gives 106.
        /// </summary>
        static void RightSliderCanvasLeft_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCDoubleSlider uc = d as UCDoubleSlider;
            double rightSliderCanvasLeft = (double)e.NewValue;
            uc.RightRectangleCanvasLeft = rightSliderCanvasLeft + BORDER_WIDTH / 2;
        }


        static readonly DependencyProperty RightRectangleCanvasLeftProperty = DependencyProperty.Register(
            "RightRectangleCanvasLeft", typeof(double), typeof(UCDoubleSlider), new PropertyMetadata(0.0));
        double RightRectangleCanvasLeft
        {
            get { return (double)GetValue(RightRectangleCanvasLeftProperty); }
            set { SetValue(RightRectangleCanvasLeftProperty, value); }
        }

        //Properties
        public static readonly DependencyProperty IsTicksVisibleProperty = DependencyProperty.Register(
            "IsTicksVisible", typeof(bool), typeof(UCDoubleSlider), new PropertyMetadata(true));
        public bool IsTicksVisible
        {
            get { return (bool)GetValue(IsTicksVisibleProperty); }
            set { SetValue(IsTicksVisibleProperty, value); }
        }

        //Properties
        public static readonly DependencyProperty IsMoveToPointProperty = DependencyProperty.Register(
            "IsMoveToPoint", typeof(bool), typeof(UCDoubleSlider), new PropertyMetadata(true));
        public bool IsMoveToPoint
        {
            get { return (bool)GetValue(IsMoveToPointProperty); }
            set { SetValue(IsMoveToPointProperty, value); }
        }

        public static readonly DependencyProperty IsTrackVisibleProperty = DependencyProperty.Register(
            "IsTrackVisible", typeof(bool), typeof(UCDoubleSlider), new PropertyMetadata(true));
        public bool IsTrackVisible
        {
            get { return (bool)GetValue(IsTrackVisibleProperty); }
            set { SetValue(IsTrackVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsCreateTicksProperty = DependencyProperty.Register(
            "IsCreateTicks", typeof(bool), typeof(UCDoubleSlider), new PropertyMetadata(false));
        public bool IsCreateTicks
        {
            get { return (bool)GetValue(IsCreateTicksProperty); }
            set { SetValue(IsCreateTicksProperty, value); }
        }

        public static readonly DependencyProperty IsShowLabelsProperty = DependencyProperty.Register(
            "IsShowLabels" , typeof(bool) , typeof(UCDoubleSlider) , new PropertyMetadata(true));
        public bool IsShowLabels
        {
            get { return (bool)GetValue(IsShowLabelsProperty); }
            set { SetValue(IsShowLabelsProperty,value); }
        }
        #endregion
        #region Events
        public event IndexChangedEventHandler IndexChangedEvent;
        void RaiseIndexChangedEvent(object sender, DoubleSliderEventArgs e)
        {
            if (IndexChangedEvent != null)
                IndexChangedEvent(sender, e);
        }
        #endregion
        #region Voids
        /// <summary>
        /// Does nothing unless IsCreateTicks is true. It rebuilds one silver mark per tick, and
        /// each mark's visibility is bound to IsTicksVisible, so toggling that property needs no
        /// rebuild.
        /// </summary>
        void _createTicks()
        {
            if (!IsCreateTicks) return;
            this.canvasLabels.Children.Clear();
            foreach (long label in _listTicks.Values)
            {
                Rectangle r = new Rectangle() { Width = 2 , Height = UCDoubleSlider.CANVAS_LABELS_HEIGHT , Fill = Brushes.Silver };
                Binding b = new Binding("IsTicksVisible");
                b.Source = this;
                b.Converter = new BooleanToVisibilityConverter();
                r.SetBinding(VisibilityProperty, b);
                Canvas.SetLeft(r, _sliderCanvasLeftProperty(label) - LABEL_HALF_WIDTH);
                this.canvasLabels.Children.Add(r);
            }
        }

        #endregion
        #region Getters
        /// <summary>
        /// Linear map from value to canvas offset. With a travel width of 200, MinValue 0 and
        /// MaxValue 100, value 25 gives 200 / 100 * 25 = 50.
        /// </summary>
        double _sliderCanvasLeftProperty(long index)
        {
            return CanvasActualWidth / (MaxValue - MinValue) * (index - MinValue);
        }
        /// <summary>
        /// Inverse of _sliderCanvasLeftProperty, snapped to the nearest tick and clamped to the
        /// range. With the numbers above, offset 50 gives round(50 * 100 / 200 + 0) = 25, and then
        /// the closest tick.
        /// </summary>
        long _sliderIndex(double leftPosition)
        {
            long index = (long)Math.Round(leftPosition * (MaxValue - MinValue) / CanvasActualWidth + MinValue);
            index=_getLowerBound(index);
            if (index < MinValue) return (int)MinValue;
            else if (index > MaxValue) return (int)MaxValue;
            else return index;
        }
        /// <summary>
        /// Walks the tick values, keeping the last one not above min and the first larger one, and
        /// stops at a value no smaller than that larger one. It returns the closer of the two, and
        /// a tie goes to the larger. For example, ticks 0, 10, 20 with min 14 give 10 (4 &lt; 6),
        /// and min 15 gives 20.
        /// </summary>
        long _getLowerBound(long min)
        {
            long prevValue=0;
            long surValue=Int64.MaxValue;

            foreach (long value in this._listTicks.Values)
            {
                if (value <= min)
                {
                    prevValue = value;
                }
                else if(value < surValue)
                    surValue = value;
                else
                    break;
            }

            if (min - prevValue < surValue -min)
                return prevValue;
            else
                return surValue;
        }
        #endregion
        #region Events
        void UCDoubleSlider_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Capturing the mouse keeps the drag tracking when the pointer leaves the thumb; the flag
        /// routes mouse moves to the left thumb.
        /// </summary>
        void bLeft_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rect = sender as Border;
            rect.CaptureMouse();
            _isLeftSliderMove = true;
        }
        /// <summary>
        /// Converts the thumb's final offset into a tick value, and the event is raised only when
        /// that value differs from the current one.
        /// </summary>
        void bLeft_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var rect = sender as Border;
            rect.ReleaseMouseCapture();
            _isLeftSliderMove = false;
            long index = this._sliderIndex(LeftSliderCanvasLeft);
            // Same value: snaps the thumb back to the value's exact offset, undoing any free-drag
            // position between ticks.
            if (index == LeftIndex)
                LeftSliderCanvasLeft = _sliderCanvasLeftProperty(LeftIndex);
            else
            {
                LeftIndex = index;
                RaiseIndexChangedEvent(this, new DoubleSliderEventArgs(LeftIndex, RightIndex));
            }
        }
        void bRight_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rect = sender as Border;
            rect.CaptureMouse();
            _isRightSliderMove = true;
        }
        void bRight_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var rect = sender as Border;
            rect.ReleaseMouseCapture();
            _isRightSliderMove = false;
            long index = this._sliderIndex(RightSliderCanvasLeft);
            if (index == RightIndex)
                RightSliderCanvasLeft = _sliderCanvasLeftProperty(RightIndex);
            else
            {
                RightIndex = index;
                RaiseIndexChangedEvent(this, new DoubleSliderEventArgs(LeftIndex, RightIndex));
            }
        }
        /// <summary>
        /// Offsets depend on the canvas width, so both thumbs and all tick marks are re-placed
        /// whenever the control resizes.
        /// </summary>
        private void uc_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            RightSliderCanvasLeft = _sliderCanvasLeftProperty(RightIndex);
            LeftSliderCanvasLeft = _sliderCanvasLeftProperty(LeftIndex);
            for (int i = 0; i < this.canvasLabels.Children.Count; i++)
            {
                // Relies on the tick marks having been added in tick order, so child i corresponds
                // to _listTicks key i.
                Canvas.SetLeft(this.canvasLabels.Children[i], _sliderCanvasLeftProperty((int)_listTicks[i]) - LABEL_HALF_WIDTH);
            }
        }
        /// <summary>
        /// Moves the dragged thumb only. The left thumb is held between 0 and the right thumb's
        /// offset, and the right thumb between the left thumb's offset and the travel width, so the
        /// thumbs cannot cross.
        /// </summary>
        private void canvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isLeftSliderMove)
            {
                Point po = e.GetPosition(canvas);
                double max = RightSliderCanvasLeft;
                if (po.X >= max) LeftSliderCanvasLeft = max;
                else
                {
                    if (po.X < 0) po.X = 0;
                    // With IsMoveToPoint the thumb jumps from tick to tick while dragging;
                    // otherwise it follows the pointer, and mouse up snaps it.
                    if (IsMoveToPoint)
                    {
                        long index = this._sliderIndex(po.X);
                        LeftSliderCanvasLeft = _sliderCanvasLeftProperty(index);
                    }
                    else
                        LeftSliderCanvasLeft = po.X;
                }
            }
            else if (_isRightSliderMove)
            {
                Point po = e.GetPosition(canvas);
                double min = LeftSliderCanvasLeft;
                if (po.X <= min) RightSliderCanvasLeft = min;
                else
                {
                    if (po.X > CanvasActualWidth) po.X = CanvasActualWidth; 
                    if (IsMoveToPoint)
                    {
                        long index = this._sliderIndex(po.X);
                        RightSliderCanvasLeft = _sliderCanvasLeftProperty(index);
                    }
                    else
                        RightSliderCanvasLeft = po.X;
                }
            }
        }

        /// <summary>
        /// Moves the left selection one tick lower when a previous tick exists, and raises the
        /// event.
        /// </summary>
        private void LeftRectangle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (LeftIndex > 0) 
            {
                if (this._listTicks.ContainsKey(this._leftI - 1) == true) 
                {
                    this._leftI--;
                    this.LeftIndex = this._listTicks[_leftI];
                    this.RaiseIndexChangedEvent(this, new DoubleSliderEventArgs(LeftIndex,RightIndex));
                }
            }
        }

        /// <summary>
        /// Narrows the range by one tick from each side. The right step checks the already updated
        /// LeftIndex, so with ticks 0, 10, 20, 30 the first click gives 10–20, and the next moves
        /// only the left thumb, giving 20–20.
        /// </summary>
        private void MiddleRectangle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool changed = false;
            if (LeftIndex < RightIndex) 
            {
                this._leftI++;
                this.LeftIndex = this._listTicks[_leftI];
                changed = true;
            }
            if (RightIndex > LeftIndex)
            {
                this._rightI--;
                this.RightIndex = this._listTicks[_rightI];
                changed = true;
            }
            if (changed)
                this.RaiseIndexChangedEvent (this, new DoubleSliderEventArgs (LeftIndex , RightIndex));
        }

        /// <summary>
        /// Moves the right selection one tick higher when a next tick exists and the maximum is not
        /// reached, and raises the event.
        /// </summary>
        private void RightRectangle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (RightIndex < MaxValue) 
            {
                if (this._listTicks.ContainsKey(this._rightI + 1) == true) 
                {
                    this._rightI++;
                    this.RightIndex = this._listTicks[_rightI];
                    this.RaiseIndexChangedEvent(this, new DoubleSliderEventArgs(LeftIndex, RightIndex));
                }
            }
        }

        #endregion
        #region Public Voids
        /// <summary>
        /// Resets all tick state and both selections before rebuilding. With fewer than two values
        /// the slider is left without ticks.
        /// </summary>
        public void CreateTicks(List<long> list)
        {
            this._listTicks.Clear();
            this._listIndex.Clear();
            this._leftI = 0;
            this._rightI = 0;
            this.LeftIndex = 0;
            this.RightIndex = 0;
            if (list.Count < 2) return;
            int i = 0;
            foreach (var value in list)
            {
                this._listTicks.Add(i, value);
                // Dictionary.Add throws ArgumentException on a repeated value, so every tick value
                // must be distinct.
                this._listIndex.Add(value, i++);
            }
            // The first and last list entries become the bounds, and the thumbs are then spread to
            // them before the marks are drawn.
            this.MinValue = list[0];
            this.MaxValue = list[list.Count - 1];
            this.LeftIndex = this.MinValue;
            this.RightIndex = this.MaxValue;
            this._createTicks();
        }
        #endregion
    }
    /// <summary>
    /// The right rectangle runs from the right thumb's offset to the given width, less 6 px, the
    /// same amount as the BORDER_WIDTH / 2 added to RightRectangleCanvasLeft. For example, an
    /// offset of 100 and a width of 212 give 106.
    /// </summary>
    public class ConverterRightRectangleWidth : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double position = (double)value[0];
            double actualwidth = (double)value[1];
            return actualwidth - position - 6;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    /// <summary>
    /// Width between the two thumb offsets. For example, 50 and 150 give 100.
    /// </summary>
    public class ConverterMiddleRectangleWidth : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double left = (double)value[0];
            double right = (double)value[1];
            return right - left;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    /// <summary>
    /// Returns the offset unchanged, so the middle rectangle starts at the left thumb's offset.
    /// </summary>
    public class ConverterMiddleRectangleLeft : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    /// <summary>
    /// Height left after the labels canvas (twice its height plus its top margin). For example, 50
    /// gives 50 - 10 - 10 - 3 = 27.
    /// </summary>
    public class ConverterCanvasHeight : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double height = (double)value;
            return height - UCDoubleSlider.CANVAS_LABELS_HEIGHT - UCDoubleSlider.CANVAS_LABELS_HEIGHT - UCDoubleSlider.CANVAS_LABELS_TOP_MARGIN;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
