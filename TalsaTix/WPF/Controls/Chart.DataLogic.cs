/*
 * Keeps the chart's visible window and its element views in step with the registered elements.
 * Every element is held in the all-elements collection, and shown elements are also in the visible
 * collection, whose change handler attaches or detaches their view grids. Data events from the
 * elements record keys in the sorted key map, then RefreshPreviewChartData and RefreshChartData
 * re-slice each element to the current window, and the charts are redrawn. Between BeginUpdate and
 * EndUpdate only the keys are recorded, and EndUpdate does the indexing, refreshing and drawing
 * once. Settings and elements are matched by Name in both directions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public partial class Chart
    {
        public void AddCharts(List<ChartElement> ceList)
        {
            foreach (ChartElement ce in ceList)
            {
                this.AddChartElement(ce);
            }
        }
        /// <summary>
        /// Registers an element only once and subscribes the chart to its data events. Adding it to
        /// the visible collection runs the Add branch of the collection-changed handler, which
        /// attaches its grids and selects it.
        /// </summary>
        public void AddChartElement(ChartElement ce)
        {
            if (!this._allChartElementCollection.Contains(ce))
            {
                this._allChartElementCollection.Add(ce);
                ce.ChartDataAddedEvent += Chart_ChartDataAddedEvent;
                ce.ChartDataRangeAddedEvent += Chart_ChartDataRangeAddedEvent;

                if (ce.IsShowOnChart) this.ChartElementCollection.Add(ce);
            }
        }
        /// <summary>
        /// Removing the element from the visible collection runs the Remove branch of the
        /// collection-changed handler. The reset below runs whenever the all-elements collection is
        /// empty after the call, even if this element was never registered.
        /// </summary>
        public void RemoveChartElement(ChartElement ce)
        {
            if (this._allChartElementCollection.Contains(ce))
            {
                ce.ChartDataAddedEvent -= Chart_ChartDataAddedEvent;
                ce.ChartDataRangeAddedEvent -= Chart_ChartDataRangeAddedEvent;
                this._allChartElementCollection.Remove(ce);
                if (this.ChartElementCollection.Contains(ce)) this.ChartElementCollection.Remove(ce);
            }

            if (this._allChartElementCollection.Count == 0) this.ResetChart();
        }
        /// <summary>
        /// The element stays registered, so it keeps receiving data and RefreshChartData still
        /// re-slices it.
        /// </summary>
        public void HideChartElement(ChartElement ce)
        {
            if (this.ChartElementCollection.Contains(ce))
            {
                this.ChartElementCollection.Remove(ce);
            }
        }
        public void ShowChartElement(ChartElement ce)
        {
            if (this._allChartElementCollection.Contains(ce) && !this.ChartElementCollection.Contains(ce))
            {
                this.ChartElementCollection.Add(ce);
            }
        }
        /// <summary>
        /// Empties the key maps, the window, the counters and every element's data and view. It
        /// then rebuilds the slider ticks from the now empty key list and redraws blank charts.
        /// </summary>
        public void ResetChart()
        {
            this._dictKeys.Clear();
            this._dictIndex.Clear();
            this.MaxChartDataCount = 0;
            this._MaxChartDataIndex = 0;
            this.ChartDataIndexForView = 0;
            this.ChartDataCountForView = 0;
            this.MaxPreviewChartDataCount = 0;
            for (int i = 0; i < this.AllChartElementCollection.Count; i++)
            {
                this.AllChartElementCollection[i].ChartData.Clear();
                this.AllChartElementCollection[i].ChartView.Clear();
            }
            this.slider.CreateTicks(this._dictKeys.Keys.ToList());
            this.DrawCharts();
            this.DrawPreviewCharts();
        }
        /// <summary>
        /// Until EndUpdate is called, Chart_ChartDataAddedEvent only records keys and skips the
        /// refresh and drawing it would otherwise do for each point.
        /// </summary>
        public void BeginUpdate()
        {
            this._IsBeginUpdate = true;
        }
        /// <summary>
        /// Rebuilds the key-to-position map from the sorted keys, so keys 10, 20, 35 map to 0, 1,
        /// 2. This has to happen before the window is set, because the window setters look keys up
        /// in this map to move the left and right positions. The window then spans the first key to
        /// the last.
        /// </summary>
        public void EndUpdate()
        {
            this._IsBeginUpdate = false;
            int i = 0;
            foreach (long key in this._dictKeys.Keys)
            {
                this._dictIndex[key] = i++;
            }
            if (this._dictKeys.Count > 0)
            {
                this.ChartDataIndexForView = this._dictKeys.ElementAt(0).Key;
                this.ChartDataCountForView = this._dictKeys.ElementAt(this._dictKeys.Count - 1).Key;
            }
            this.RefreshPreviewChartData();
            this.RefreshChartData();
            this.DrawCharts();
            this.DrawPreviewCharts();
            this.slider.CreateTicks(this._dictKeys.Keys.ToList<long>());
        }
        /// <summary>
        /// Clamps at zero: a start of 3 with a decrement of 5 gives 0, and a start equal to the
        /// decrement also gives 0.
        /// </summary>
        public void DecrementChartDataIndexForView(int decrementValue)
        {
            if (this.ChartDataIndexForView > decrementValue) this.ChartDataIndexForView -= decrementValue;
            else this.ChartDataIndexForView = 0;
        }
        /// <summary>
        /// Each element first writes its state into its own settings. The first chart entry with
        /// the same Name is then refreshed from them, and if there is none the element's settings
        /// object itself is appended.
        /// </summary>
        public void SaveSettings()
        {
            if (this._settings == null) return;
            this._settings.Name = this.ChartName;
            foreach (ChartElement ce in this.AllChartElementCollection)
            {
                ce.SaveSettings();
                bool isFound = false;
                foreach (ChartElementSettings es in this.Settings.ListChartElementSettings)
                {
                    if (es.Name == ce.Name)
                    {
                        es.Refresh(ce.Settings);
                        isFound = true;
                        break;
                    }
                }
                if (!isFound)
                {
                    this.Settings.ListChartElementSettings.Add(ce.Settings);
                }
            }
        }
        /// <summary>
        /// Runs from the Settings setter. Each settings entry goes to every registered element with
        /// the same Name, and that element is shown or hidden to match its IsShowOnChart. Elements
        /// with no matching entry keep their state.
        /// </summary>
        private void _loadSettings()
        {
            if (this._settings == null) return;

            this.ChartName = this._settings.Name;
            foreach (ChartElementSettings ces in this.Settings.ListChartElementSettings)
            {
                foreach (ChartElement ce in this.AllChartElementCollection)
                {
                    if (ce.Name == ces.Name)
                    {
                        ce.Settings = ces;
                        if (ce.IsShowOnChart) this.ShowChartElement(ce);
                        else this.HideChartElement(ce);
                    }
                }
            }
        }
        /// <summary>
        /// A key keeps the value from the first event that carried it. The key-to-position map is
        /// not updated here.
        /// </summary>
        private void Chart_ChartDataAddedEvent(object sender, ChartDataAddedEventArgs e)
        {
            if (!this._dictKeys.ContainsKey((long)e.Key)) this._dictKeys.Add((long)e.Key, e.Value);

            if (!this._IsBeginUpdate)
            {
                ChartElement addedCE = (ChartElement)sender;
                IChartView addedCV = addedCE.ChartView;
                // An element whose slice is at least as long as the longest slice drives the
                // window. The start moves by one once the longest slice has reached
                // MaxPointsCount, or when this slice's length equals ChartDataCountForView, and
                // then every element is re-sliced. A shorter element only re-slices its own view.
                if (addedCV.ChartData.Count >= this.MaxChartDataCount)
                {
                    if (this.MaxChartDataCount >= this.MaxPointsCount || addedCV.ChartData.Count == this.ChartDataCountForView)
                    {
                        this.ChartDataIndexForView++;
                    }
                    this.RefreshPreviewChartData();
                    this.RefreshChartData();
                }
                else
                {
                    addedCV.ChartData = addedCE.ChartData.GetData(this.ChartDataIndexForView, this.ChartDataCountForView);
                    addedCV.PreviewChartData = addedCE.ChartData.GetData();
                    addedCV.ChartDataKeys = addedCE.ChartData.GetDataKeys(this.ChartDataIndexForView, this.ChartDataCountForView);
                }
                addedCV.DrawPreviewChart();
                this.DrawCharts();
            }
        }

        /// <summary>
        /// Handles a batch of points from one element. Hidden elements are ignored, and the batch
        /// adds nothing to the key map.
        /// </summary>
        private void Chart_ChartDataRangeAddedEvent(object sender, ChartDataRangeAddedEventArgs e)
        {
            ChartElement addedCE = (ChartElement)sender;
            if (!this.ChartElementCollection.Contains(addedCE)) return;
            int indexOfChartElementCollection = this.ChartElementCollection.IndexOf(addedCE);
            // When this element's slice is the longest, the start advances by the batch size, or
            // by MaxChartDataCount when the batch is at least that long. With MaxChartDataCount
            // 100, a batch of 30 moves the start by 30. A batch of 250 moves it by 100 and, with
            // MaxPointsCount 200, sets ChartDataCountForView to 200.
            if (this.ChartElementCollection[indexOfChartElementCollection].ChartView.ChartData.Count >= this.MaxChartDataCount)
            {
                if (this.MaxChartDataCount > e.Points.Length)
                    this.ChartDataIndexForView += e.Points.Length;
                else // (this.MaxChartDataCount <= e.Points.Length)
                {
                    this.ChartDataIndexForView += this.MaxChartDataCount;
                    if (e.Points.Length > this.MaxPointsCount)
                        this.ChartDataCountForView = this.MaxPointsCount;
                }
            }
            else
            {
                // Otherwise the view count grows only when slice plus batch exceeds the longest
                // slice, and it is capped at MaxPointsCount. A slice of 40 plus 30 points, against
                // a longest slice of 50, gives 70, or MaxPointsCount if that is smaller.
                if (this.ChartElementCollection[indexOfChartElementCollection].ChartView.ChartData.Count + e.Points.Length > this.MaxChartDataCount)
                {
                    if (this.ChartElementCollection[indexOfChartElementCollection].ChartView.ChartData.Count + e.Points.Length > this.MaxPointsCount)
                        this.ChartDataCountForView = this.MaxPointsCount;
                    else
                        this.ChartDataCountForView = this.ChartElementCollection[indexOfChartElementCollection].ChartView.ChartData.Count + e.Points.Length;
                }
            }

            // Preview bounds are refreshed before this element's preview is drawn, and then every
            // element is re-sliced.
            this.RefreshPreviewChartData();
            addedCE.ChartView.DrawPreviewChart();
            this.RefreshChartData();
            this.DrawCharts();
        }

        private void ChartElementCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var collection = (ObservableCollection<ChartElement>)sender;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first new item is read. The element's five grids are appended to the
                // five panels, so each panel's child index matches the element's position in the
                // visible collection, which the Remove branch depends on.
                ChartElement addedChartElement = collection[e.NewStartingIndex];
                if (this._actualChartElement != null) this._actualChartElement.ChartView.IsSelected = false;
                addedChartElement.ChartView.IsSelected = true;
                this._CanvasGridForViews.Children.Add(addedChartElement.ChartView.ChartCanvasGrid);
                this.gYTitle.Children.Add(addedChartElement.ChartView.YTitleGrid);
                this.gYLabels.Children.Add(addedChartElement.ChartView.YLabelGrid);
                this.gXLabels.Children.Add(addedChartElement.ChartView.XLabelGrid);
                this.gViewbox.Children.Add(addedChartElement.ChartView.ChartCanvasPreviewGrid);
                this.ActualChartIndex = e.NewStartingIndex;
                this.ActualChartElement = addedChartElement;
                // MaxChartDataCount is only raised here, never lowered. UpdateLayout then forces a
                // layout pass so the new grids have sizes before they are drawn.
                addedChartElement.ChartView.ChartData = addedChartElement.ChartData.GetData(this.ChartDataIndexForView, this.ChartDataCountForView);
                addedChartElement.ChartView.PreviewChartData = addedChartElement.ChartData.GetData();
                addedChartElement.ChartView.ChartDataKeys = addedChartElement.ChartData.GetDataKeys(this.ChartDataIndexForView, this.ChartDataCountForView);
                if (addedChartElement.ChartView.ChartData.Count > this.MaxChartDataCount) this.MaxChartDataCount = addedChartElement.ChartView.ChartData.Count;
                this.UpdateLayout();
                this.DrawCharts();
                this.DrawPreviewCharts();
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems.Count == 1)
                {
                    ChartElement removedCe = (ChartElement)e.OldItems[0];
                    removedCe.ChartView.IsSelected = false;
                    this._CanvasGridForViews.Children.RemoveAt(e.OldStartingIndex);
                    this.gYTitle.Children.RemoveAt(e.OldStartingIndex);
                    this.gYLabels.Children.RemoveAt(e.OldStartingIndex);
                    this.gXLabels.Children.RemoveAt(e.OldStartingIndex);
                    this.gViewbox.Children.RemoveAt(e.OldStartingIndex);
                    // If the removed element was the selected one, selection moves to the last
                    // remaining element. With none left, the index becomes -1.
                    if (this._actualChartElement == removedCe)
                    {
                        this.ActualChartIndex = collection.Count - 1;
                        if (this.ActualChartIndex >= 0)
                        {
                            this.ActualChartElement = this.ChartElementCollection[this.ActualChartIndex];
                            this._actualChartElement.ChartView.IsSelected = true;
                        }
                        this.DrawCharts();
                    }
                }
            }
        }

        /// <summary>
        /// Re-slices every registered element, hidden or not, and finds the shared X bounds. The
        /// backing fields are reset directly, so the setters below notify against the reset values.
        /// With no registered elements, MaxChartDataCount stays -1.
        /// </summary>
        private void RefreshChartData()
        {
            this._MaxChartDataCount = -1;
            this._maxChartDataXValue = 0;
            this._MinX = Int64.MaxValue;
            this._MaxX = Int64.MinValue;
            for (int i = 0; i < this._allChartElementCollection.Count; i++)
            {
                ChartElement ce = this._allChartElementCollection[i];
                ce.ChartView.ChartData = ce.ChartData.GetData(this.ChartDataIndexForView, this.ChartDataCountForView);
                ce.ChartView.ChartDataKeys = ce.ChartData.GetDataKeys(this.ChartDataIndexForView, this.ChartDataCountForView);
                if (ce.ChartView.ChartData.Count > this.MaxChartDataCount)
                {
                    this.MaxChartDataCount = ce.ChartView.ChartData.Count;
                    this._MaxChartDataIndex = i;
                }
                // The largest full-data count minus one, so 120 points give 119.
                if (ce.ChartData.Count - 1 > this.MaxChartDataXValue)
                {
                    this.MaxChartDataXValue = ce.ChartData.Count - 1;
                }
                // Each slice's first point is taken as its smallest X and its last point as its
                // largest, so slices are expected in ascending X. If every slice is empty, the
                // bounds stay at Int64.MaxValue and Int64.MinValue. Every view then gets the same
                // bounds, so all elements share one X axis.
                if (ce.ChartView.ChartData.Count > 0)
                {
                    if (ce.ChartView.ChartData[0].X < this._MinX) this._MinX = (long)ce.ChartView.ChartData[0].X;
                    if (ce.ChartView.ChartData[ce.ChartView.ChartData.Count - 1].X > this._MaxX) this._MaxX = (long)ce.ChartView.ChartData[ce.ChartView.ChartData.Count - 1].X;
                }

            }
            for (int i = 0; i < this._allChartElementCollection.Count; i++)
            {
                ChartElement ce = this._allChartElementCollection[i];
                ce.ChartView.MinX = this._MinX;
                ce.ChartView.MaxX = this._MaxX;
            }
        }
        /// <summary>
        /// Works like RefreshChartData but over each element's full data. MaxPreviewChartDataCount
        /// is only raised here; only ResetChart sets it back to zero.
        /// </summary>
        private void RefreshPreviewChartData()
        {
            this._MinXPreview = Int64.MaxValue;
            this._MaxXPreview = Int64.MinValue;
            for (int i = 0; i < this._allChartElementCollection.Count; i++)
            {
                ChartElement ce = this._allChartElementCollection[i];
                ce.ChartView.PreviewChartData = ce.ChartData.GetData(Int64.MinValue, Int64.MaxValue);
                if (ce.ChartData.Count > this.MaxPreviewChartDataCount)
                {
                    this.MaxPreviewChartDataCount = ce.ChartData.Count;
                }
                if (ce.ChartView.PreviewChartData.Count > 0)
                {
                    if (ce.ChartView.PreviewChartData[0].X < this._MinXPreview) this._MinXPreview = (long)ce.ChartView.PreviewChartData[0].X;
                    if (ce.ChartView.PreviewChartData[ce.ChartView.PreviewChartData.Count - 1].X > this._MaxXPreview) this._MaxXPreview = (long)ce.ChartView.PreviewChartData[ce.ChartView.PreviewChartData.Count - 1].X;
                }
            }
            for (int i = 0; i < this._allChartElementCollection.Count; i++)
            {
                ChartElement ce = this._allChartElementCollection[i];
                ce.ChartView.MinXPreview = this._MinXPreview;
                ce.ChartView.MaxXPreview = this._MaxXPreview;
            }
        }

        /// <summary>
        /// Draws only the visible elements. The null check covers the state after Dispose has
        /// cleared the collection reference.
        /// </summary>
        public void DrawCharts()
        {
            if (this._chartElementCollection != null)
            {
                foreach (ChartElement item in this._chartElementCollection)
                {
                    this._drawChart(item);
                }
            }
        }
        private void _drawChart(ChartElement ce)
        {
            ce.ChartView.DrawChart();
        }

        public void DrawPreviewCharts()
        {
            if (this._chartElementCollection != null)
            {
                foreach (ChartElement item in this._chartElementCollection)
                {
                    this._drawPreviewChart(item);
                }
            }
        }
        private void _drawPreviewChart(ChartElement ce)
        {
            ce.ChartView.DrawPreviewChart();
        }
    }
}
