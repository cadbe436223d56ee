/*
 * Handles the controls around the chart. Check boxes and name labels show, hide and select
 * elements, and the list toggle shows or collapses the element list. A context menu edits an
 * element's color and chart type, and the double slider sets the window. Each handler finds its
 * element through the sender's Tag, or through the DataContext for name labels.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public partial class Chart
    {
        /// <summary>
        /// The check box's Tag holds the element; any other Tag is ignored.
        /// </summary>
        private void cbChart_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            ChartElement ce = cb.Tag as ChartElement;
            if (ce != null)
            {
                this.ShowChartElement(ce);
            }
        }

        private void cbChart_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            ChartElement ce = cb.Tag as ChartElement;
            if (ce != null)
            {
                this.HideChartElement(ce);
            }
        }

        /// <summary>
        /// Clicking a hidden element's name marks it shown and adds it to the visible collection,
        /// whose Add handler already selects it. The block below then drops the old selection's
        /// main and preview canvases to z-index 0 and raises the clicked element's canvases to
        /// int.MaxValue.
        /// </summary>
        private void ChartName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Label lb = sender as Label;
            ChartElement ce = lb.DataContext as ChartElement;
            if (!this.ChartElementCollection.Contains(ce))
            {
                ce.IsShowOnChart = true;
                this.ShowChartElement(ce);
            }

            if (this.ChartElementCollection.Contains(ce))
            {
                if (this._actualChartElement != null)
                {
                    this._actualChartElement.ChartView.IsSelected = false;
                    this._actualChartElement.ChartView.ChartCanvasGrid.SetValue(Panel.ZIndexProperty, 0);
                    this._actualChartElement.ChartView.ChartCanvasPreviewGrid.SetValue(Panel.ZIndexProperty, 0);
                }
                this.ActualChartIndex = this.ChartElementCollection.IndexOf(ce);
                this.ActualChartElement = ce;
                this._actualChartElement.ChartView.IsSelected = true;
                this._actualChartElement.ChartView.ChartCanvasGrid.SetValue(Panel.ZIndexProperty, int.MaxValue);
                this._actualChartElement.ChartView.ChartCanvasPreviewGrid.SetValue(Panel.ZIndexProperty, int.MaxValue);
            }
        }

        private void tbChartList_Checked(object sender, RoutedEventArgs e)
        {
            var tb = sender as ToggleButton;
            tb.ToolTip = "Adatforrások elrejtése";
            this.svCharts.Visibility = Visibility.Visible;
        }

        private void tbChartList_Unchecked(object sender, RoutedEventArgs e)
        {
            var tb = sender as ToggleButton;
            tb.ToolTip = "Adatforrások megjelenítése";
            this.svCharts.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Chart tipus megvaltoztatasa
        /// </summary>
        private void cbChartViewTypeChooser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a newly selected value is used, and it is stored as the enum's int value.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var cb = sender as ComboBox;
                ChartElement ce = cb.Tag as ChartElement;
                ChartViewType cvt = (ChartViewType)e.AddedItems[0];
                ce.ChartViewType = (int)cvt;
            }
        }
        /// <summary>
        /// Chart szinenek megvaltoztatasa
        /// </summary>
        private void cbColorChooser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a newly selected brush is applied; an item that is not a SolidColorBrush
            // arrives as null.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var cb = sender as ComboBox;
                ChartElement ce = cb.Tag as ChartElement;
                SolidColorBrush scb = e.AddedItems[0] as SolidColorBrush;
                ce.ChartViewColor = scb;               
            }
        }
        /// <summary>
        /// Beállítja kezdéskor a combobox-okat a jelenlegi értékre
        /// </summary>
        private void chartElementContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Fills the color list and preselects the element's current color and type. The combo
            // boxes are found by menu layout: the headers of items 0 and 1 are StackPanels whose
            // second child is the type and the color combo box.
            var cm = sender as ContextMenu;
            ChartElement ce = cm.Tag as ChartElement;
            
            var cbColorChooser = ((((cm.Items[1] as MenuItem).Header as StackPanel).Children[1]) as ComboBox); //szín
            cbColorChooser.ItemsSource = Classes.ImageProcessing.GetAllBrush();
            var selectedColor = ce.ChartView.Color as SolidColorBrush;
            if (selectedColor != null)
            {
                var sc = (ce.ChartView.Color as SolidColorBrush).Color;
               
                
                foreach (SolidColorBrush scb in cbColorChooser.Items)
                {
                    // Colors match by their A, R, G and B values rather than by brush reference.
                    // If nothing matches, the selection is left as it was.
                    if (scb.Color.A == sc.A && scb.Color.R == sc.R && scb.Color.G == sc.G && scb.Color.B == sc.B)
                    {
                        cbColorChooser.SelectedItem = scb;
                        break;
                    }
                }
            }

            var cbChartViewTypeChooser = ((((cm.Items[0] as MenuItem).Header as StackPanel).Children[1]) as ComboBox); //chart típus
            foreach (ChartViewType cvt in cbChartViewTypeChooser.Items)
            {
                if ((int)cvt == ce.ChartViewType)
                {
                    cbChartViewTypeChooser.SelectedItem = cvt;
                    break;
                }
            }
            
        }

        /// <summary>
        /// Chart ujrarajzolasa
        /// </summary>
        private void chartElementContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Redraws the element's preview and main chart so that any color or type change chosen
            // in the menu shows.
            var cm = sender as ContextMenu;
            ChartElement ce = cm.Tag as ChartElement;
            this._drawPreviewChart(ce);
            this._drawChart(ce);
        }

        /// <summary>
        /// The slider reports keys for both edges, and both are set before a single refresh and
        /// redraw.
        /// </summary>
        private void UCDoubleSlider_IndexChangedEvent(object sender, DoubleSliderEventArgs e)
        {
            this.ChartDataIndexForView = e.LeftIndex;
            this.ChartDataCountForView = e.RightIndex;
            this.RefreshChartData();
            this.DrawCharts();
        }

        private void slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
