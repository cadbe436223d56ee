/*
 * Turns mouse input into changes of the visible window and of the selected element. The window is
 * kept as two positions in the sorted key list, _leftIndex and _rightIndex. Wheel zoom and
 * left-drag panning move these by a step from _getIncrement, set ChartDataIndexForView and
 * ChartDataCountForView to the keys at those positions, then re-slice and redraw. Middle-button
 * drag shows values on the selected element, the Y label buttons cycle the selection, and the menu
 * items toggle grid lines.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TalsaTix.WPF.Controls
{
    public partial class Chart
    {
        /// <summary>
        /// The step grows with the number of positions in the window. A span of 1100 (left 100,
        /// right 1200) gives 80, and a span of 80 or less gives 1.
        /// </summary>
        private int _getIncrement()
        {
            int chartDataCountForView = this._rightIndex - this._leftIndex;
            int increment = 1;
            if (chartDataCountForView > 3000) increment = 320;
            else if (chartDataCountForView > 2000) increment = 160;
            else if (chartDataCountForView > 1000) increment = 80;
            else if (chartDataCountForView > 500) increment = 20;
            else if (chartDataCountForView > 200) increment = 8;
            else if (chartDataCountForView > 80) increment = 2;
            return increment;
        }

        /// <summary>
        /// Without keys there is nothing to do, since the window edges are looked up by position in
        /// the key list.
        /// </summary>
        private void UCChart_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this._dictKeys.Count == 0) return;
            int increment = this._getIncrement();

            // Wheel toward the user widens the window by one step on each side, stopping at 0 and
            // at the last key. With 1000 keys, left 50, right 150 and step 2, the result is left
            // 48 and right 152.
            if (e.Delta < 0)
            {
                if (this._leftIndex > increment)
                {
                    this._leftIndex -= increment;
                    this.ChartDataIndexForView = this._dictKeys.Keys.ElementAt(this._leftIndex);
                }
                else
                {
                    this._leftIndex = 0;
                    this.ChartDataIndexForView = this._dictKeys.Keys.ElementAt(this._leftIndex);
                }
                if (this._rightIndex < this._dictKeys.Count - 1)
                {
                    this._rightIndex += increment;
                    if (this._rightIndex > this._dictKeys.Count - 1) this._rightIndex = this._dictKeys.Count - 1;
                    this.ChartDataCountForView = this._dictKeys.Keys.ElementAt(this._rightIndex);
                }
            }
            else
            {
                // Wheel away from the user narrows the window, and each edge moves only while the
                // span stays above the step. Left 50, right 150, step 2 gives left 52, then right
                // 148, because 150 > 54.
                if (this._leftIndex < this._rightIndex - increment)
                {
                    this._leftIndex += increment;
                    this.ChartDataIndexForView = this._dictKeys.Keys.ElementAt(this._leftIndex);
                }
                if (this._rightIndex > this._leftIndex + increment)
                {
                    this._rightIndex -= increment;
                    this.ChartDataCountForView = this._dictKeys.Keys.ElementAt(this._rightIndex);
                }
            }
            this.RefreshChartData();
            this.DrawCharts();
        }

        /// <summary>
        /// Active only between the left-button handlers below. Each move with a horizontal change
        /// shifts the window and stores the new pointer position as the reference.
        /// </summary>
        private void UCChart_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this._IsPanningMode)
            {
                if (this._dictKeys.Count == 0) return;
                int increment = this._getIncrement();
                Point currentP = e.GetPosition(this);
                // Jobbra mozgatas
                if (currentP.X > this._MousePosition.X)
                {
                    // Dragging right shows earlier keys, and both edges move down by the step so
                    // the width is kept. Near the start the shift shrinks to what is left: left 3
                    // with step 8 moves both edges by 3. At left 0 nothing moves.
                    if (this._leftIndex > increment)
                    {
                        this._leftIndex -= increment;
                        this.ChartDataIndexForView = this._dictKeys.Keys.ElementAt(this._leftIndex);
                        this._rightIndex -= increment;
                        this.ChartDataCountForView = this._dictKeys.Keys.ElementAt(this._rightIndex);
                    }
                    else if (this._leftIndex > 0)
                    {
                        this._rightIndex -= this._leftIndex;
                        this._leftIndex = 0;
                        this.ChartDataIndexForView = this._dictKeys.Keys.ElementAt(this._leftIndex);
                        this.ChartDataCountForView = this._dictKeys.Keys.ElementAt(this._rightIndex);
                    }

                    this.RefreshChartData();
                    this.DrawCharts();
                    this._MousePosition = currentP;
                }
                // Balra mozgatas
                else if (currentP.X < this._MousePosition.X)
                {
                    // Dragging left shows later keys. If the right edge would pass the last key,
                    // it is pinned there and the left edge keeps the old width: with 100 keys,
                    // left 80, right 95 and step 8, the result is right 99 and left 84.
                    if (this._rightIndex < this._dictKeys.Count - 1)
                    {
                        int distance = this._rightIndex - this._leftIndex;
                        this._leftIndex += increment;
                        this._rightIndex += increment;
                        if (this._rightIndex > this._dictKeys.Count - 1)
                        {
                            this._rightIndex = this._dictKeys.Count - 1;
                            this._leftIndex = this._rightIndex - distance;
                        }
                        this.ChartDataIndexForView = this._dictKeys.Keys.ElementAt(this._leftIndex);
                        this.ChartDataCountForView = this._dictKeys.Keys.ElementAt(this._rightIndex);
                    }
                    // Refresh and redraw run even when the window could not move.
                    this.RefreshChartData();
                    this.DrawCharts();
                    this._MousePosition = currentP;
                }
            }
        }

        /// <summary>
        /// Capturing the mouse keeps move and button-up events coming to this grid while the
        /// pointer is outside it, so panning ends on release.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid gr = (Grid)sender;
            gr.CaptureMouse();
            this._IsPanningMode = true;
            this._MousePosition = Mouse.GetPosition(this);
        }

        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Grid gr = (Grid)sender;
            gr.ReleaseMouseCapture();
            this._IsPanningMode = false;
        }

        /// <summary>
        /// While the middle button is held, the selected element shows its value at the pointer,
        /// and mouse moves keep updating it. Nothing happens without a selected element.
        /// </summary>
        private void _CanvasGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed)
            {
                if (this._actualChartElement != null)
                {
                    Grid gr = (Grid)sender;
                    gr.CaptureMouse();
                    this._actualChartElement.ChartView.IsValueMode = true;
                    this._IsValueMode = true;
                    this._actualChartElement.ChartView.ShowActualPosition(e);
                }
            }
        }

        private void _CanvasGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                if (this._actualChartElement != null)
                {
                    Grid gr = (Grid)sender;
                    gr.ReleaseMouseCapture();
                    this._actualChartElement.ChartView.IsValueMode = false;
                    this._IsValueMode = false;
                }
            }
        }

        private void _CanvasGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this._IsValueMode)
            {
                if (this._actualChartElement != null)
                {
                    this._actualChartElement.ChartView.ShowActualPosition(e);
                }
            }
        }

        /// <summary>
        /// Both the main and the preview charts are redrawn for the new size.
        /// </summary>
        private void _CanvasGrid_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            this.DrawCharts();
            this.DrawPreviewCharts();
        }

        /// <summary>
        /// Moves the selection forward through the visible elements and wraps from last to first.
        /// The old element drops to z-index 0, and the new one is raised to int.MaxValue so it
        /// draws on top.
        /// </summary>
        private void YLabelsButtonLeft_Click(object sender, RoutedEventArgs e)
        {
            if (this._chartElementCollection != null)
            {
                if (this._chartElementCollection.Count > 0)
                {
                    if (this._actualChartElement != null)
                    {
                        this._actualChartElement.ChartView.IsSelected = false;
                        this._actualChartElement.ChartView.ChartCanvasGrid.SetValue(Panel.ZIndexProperty, 0);
                    }
                    if (this.ActualChartIndex < this._chartElementCollection.Count - 1) this.ActualChartIndex++;
                    else this.ActualChartIndex = 0;
                    this.ActualChartElement = this.ChartElementCollection[this.ActualChartIndex];
                    this._actualChartElement.ChartView.IsSelected = true;
                    this._actualChartElement.ChartView.ChartCanvasGrid.SetValue(Panel.ZIndexProperty, int.MaxValue);
                }
            }
        }

        /// <summary>
        /// Same as the left button, but moves backward and wraps from first to last.
        /// </summary>
        private void YLabelsButtonRight_Click(object sender, RoutedEventArgs e)
        {
            if (this._chartElementCollection != null)
            {
                if (this._chartElementCollection.Count > 0)
                {
                    if (this._actualChartElement != null)
                    {
                        this._actualChartElement.ChartView.IsSelected = false;
                        this._actualChartElement.ChartView.ChartCanvasGrid.SetValue(Panel.ZIndexProperty, 0);
                    }
                    if (this.ActualChartIndex > 0) this.ActualChartIndex--;
                    else this.ActualChartIndex = this._chartElementCollection.Count - 1;
                    this.ActualChartElement = this.ChartElementCollection[this.ActualChartIndex];
                    this._actualChartElement.ChartView.IsSelected = true;
                    this._actualChartElement.ChartView.ChartCanvasGrid.SetValue(Panel.ZIndexProperty, int.MaxValue);
                }
            }
        }

        /// <summary>
        /// Toggles the flag on every registered element, hidden ones included, then redraws the
        /// visible charts.
        /// </summary>
        private void ShowXLinesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (ChartElement ce in this.AllChartElementCollection)
            {
                ce.ChartView.IsXLinesVisible = !ce.ChartView.IsXLinesVisible;
            }
            this.DrawCharts();
        }

        private void ShowYLinesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (ChartElement ce in this.AllChartElementCollection)
            {
                ce.ChartView.IsYLinesVisible = !ce.ChartView.IsYLinesVisible;
            }
            this.DrawCharts();
        }
    }
}
