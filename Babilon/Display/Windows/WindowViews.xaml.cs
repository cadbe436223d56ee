/*
 * Lets the user edit a View in a dialog. The public constructor builds the list's GridView columns
 * in code, then assigns settings.View.Copy() to the View dependency property. Each row binds to an
 * item exposing HeaderNev and flag properties. Chart columns are added only when isChart is true.
 * Save and cancel only set DialogResult. Mouse wheel events on the list are redirected to the
 * scroll viewer sv by a handler registered when sv loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using Newtonsoft.Json;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowViews.xaml
    /// </summary>
    public partial class WindowViews : MyMemoryWindow
    {

        /// <summary>
        /// This name appears in the error text shown when saving fails.
        /// </summary>
        private const String WINDOW_NAME = "Struktúrák beállítása";

        /// <summary>
        /// View is a dependency property so that XAML bindings can follow it; its default is null.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View"
           , typeof(View), typeof(WindowViews), new PropertyMetadata(null));
        public View View
        {
            get
            {
                return (View)this.GetValue(ViewProperty);
            }
            set
            {
                this.SetValue(ViewProperty, value);
            }
        }

        private WindowViews() : base() 
        {
            InitializeComponent();
            Closed += WindowViews_Closed;
        }
        /// <summary>
        /// The columns are created before View is assigned, so the list view already has its layout
        /// when data arrives.
        /// </summary>
        public WindowViews(SettingsWindowView settings, Boolean isChart)
            : base (settings.SettingsWindow) 
        {
            
            InitializeComponent();
            _createListView(isChart);
            View = settings.View.Copy();
        }

        private void _createListView(Boolean isChart)
        {
            GridView gvWindowGridView = new GridView();
            // Column reordering is turned off so each column stays where this method places it.
            gvWindowGridView.AllowsColumnReorder = false;
            
            GridViewColumn gvHeaderName = new GridViewColumn();
            gvHeaderName.DisplayMemberBinding = new Binding("HeaderNev");
            gvHeaderName.Header = "Adat";
            gvHeaderName.Width = 200;
            gvWindowGridView.Columns.Add(gvHeaderName);


            GridViewColumn gvIsOnGrid = new GridViewColumn();
            DataTemplate dtIsOnGrid = new DataTemplate();
            dtIsOnGrid.DataType = typeof(GridViewColumn);
            // The template is built in code with FrameworkElementFactory. Each cell binds to its
            // row item, which is the cell's DataContext.
            FrameworkElementFactory fefIsOnGrid = new FrameworkElementFactory(typeof(CheckBox));
            fefIsOnGrid.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsOnGrid"));
            fefIsOnGrid.SetValue(CheckBox.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            dtIsOnGrid.VisualTree = fefIsOnGrid;
            gvIsOnGrid.CellTemplate = dtIsOnGrid;
            gvIsOnGrid.Header = "Táblázatban megjelenítve";
            gvWindowGridView.Columns.Add(gvIsOnGrid);

            // The chart columns exist only for chart views. Otherwise the grid has just the name
            // column and the table column.
            if (isChart)
            {
                GridViewColumn gvIsOnChart = new GridViewColumn();
                DataTemplate dtIsOnChart = new DataTemplate();
                dtIsOnChart.DataType = typeof(GridViewColumn);
                FrameworkElementFactory fefIsOnChart = new FrameworkElementFactory(typeof(CheckBox));
                fefIsOnChart.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsOnChart"));
                Binding visBinding = new Binding("IsChartable");
                // BooleanToVisibilityConverter maps false to Collapsed, so rows whose IsChartable
                // is false show no chart checkbox.
                visBinding.Converter = new BooleanToVisibilityConverter();
                fefIsOnChart.SetBinding(CheckBox.VisibilityProperty, visBinding);
                fefIsOnChart.SetValue(CheckBox.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                dtIsOnChart.VisualTree = fefIsOnChart;
                gvIsOnChart.CellTemplate = dtIsOnChart;
                gvIsOnChart.Header = "Grafikonon megjelenítve";
                gvWindowGridView.Columns.Add(gvIsOnChart);


                GridViewColumn gvIsChartMinMax = new GridViewColumn();
                DataTemplate dtIsChartMinMax = new DataTemplate();
                dtIsChartMinMax.DataType = typeof(GridViewColumn);
                FrameworkElementFactory fefIsChartMinMax = new FrameworkElementFactory(typeof(CheckBox));
                fefIsChartMinMax.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChartMinMax"));
                Binding visBinding2 = new Binding("IsChartable");
                visBinding2.Converter = new BooleanToVisibilityConverter();
                fefIsChartMinMax.SetBinding(CheckBox.VisibilityProperty, visBinding2);
                fefIsChartMinMax.SetValue(CheckBox.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                dtIsChartMinMax.VisualTree = fefIsChartMinMax;
                gvIsChartMinMax.CellTemplate = dtIsChartMinMax;
                gvIsChartMinMax.Header = "Grafikonon min max érték";
                gvWindowGridView.Columns.Add(gvIsChartMinMax);


                GridViewColumn gvChartMin = new GridViewColumn();
                DataTemplate dtChartMin = new DataTemplate();
                dtChartMin.DataType = typeof(GridViewColumn);
                FrameworkElementFactory fefChartMin = new FrameworkElementFactory(typeof(NumBox));
                fefChartMin.SetBinding(NumBox.ValueProperty, new Binding("ChartMin"));
                // The minimum box is visible only while the row's IsChartMinMax is true, which
                // ties it to the min-max checkbox beside it.
                Binding visBinding3 = new Binding("IsChartMinMax");
                visBinding3.Converter = new BooleanToVisibilityConverter();
                fefChartMin.SetBinding(NumBox.VisibilityProperty, visBinding3);
                // CheckBox.HorizontalAlignmentProperty is the FrameworkElement property, so it
                // applies to NumBox as well.
                fefChartMin.SetValue(CheckBox.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                dtChartMin.VisualTree = fefChartMin;
                gvChartMin.CellTemplate = dtChartMin;
                gvChartMin.Header = "Minimum érték";
                gvWindowGridView.Columns.Add(gvChartMin);


                GridViewColumn gvChartMax = new GridViewColumn();
                DataTemplate dtChartMax = new DataTemplate();
                dtChartMax.DataType = typeof(GridViewColumn);
                FrameworkElementFactory fefChartMax = new FrameworkElementFactory(typeof(NumBox));
                fefChartMax.SetBinding(NumBox.ValueProperty, new Binding("ChartMax"));
                Binding visBinding4 = new Binding("IsChartMinMax");
                visBinding4.Converter = new BooleanToVisibilityConverter();
                fefChartMax.SetBinding(NumBox.VisibilityProperty, visBinding4);
                fefChartMax.SetValue(CheckBox.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                dtChartMax.VisualTree = fefChartMax;
                gvChartMax.CellTemplate = dtChartMax;
                gvChartMax.Header = "Maximum érték";
                gvWindowGridView.Columns.Add(gvChartMax);
                
            }

            

            // The finished GridView is assigned once, after all columns have been added.
            lv.View = gvWindowGridView;
        }

        void WindowViews_Closed(object sender, EventArgs e)
        {
            // RemoveHandler matches on the delegate's target and method, so a new delegate
            // instance still removes the one added in sv_Loaded.
            lv.RemoveHandler(UIElement.MouseWheelEvent, new RoutedEventHandler(sv_MouseWheelHandler));
        }

        private void save_OnClick(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes the window. It throws InvalidOperationException if
                // the window was not opened with ShowDialog, and the catch below handles that.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "mentes_OnClick"
                                                    , String.Format("Hiba a {0} mentésekor!"
                                                    , WINDOW_NAME));
            }
        }

        private void cancel_OnClick(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void sv_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing true for handledEventsToo makes the handler run even after the list's own
            // scrolling has marked the wheel event handled.
            lv.AddHandler(UIElement.MouseWheelEvent, new RoutedEventHandler(sv_MouseWheelHandler), true);
        }

        private void sv_MouseWheelHandler(object sender, RoutedEventArgs e)
        {
            // The cast holds because this handler is registered only for MouseWheelEvent.
            var ev = (MouseWheelEventArgs)e;
            var d = ev.Delta;
            var vo = sv.VerticalOffset;
            // Delta is positive when the wheel rolls away from the user, so subtracting it scrolls
            // up. For example, an offset of 300 with a delta of 120 becomes 180.
            sv.ScrollToVerticalOffset(vo - d);
        }
    }
}
