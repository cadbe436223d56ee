/*
 * Tears the chart down. ResetChart runs first, while both collections still exist. Every element
 * is then unsubscribed and disposed, and both collections are cleared and set to null.
 */
namespace TalsaTix.WPF.Controls
{
    public partial class Chart
    {
        public void Dispose()
        {
            this.ResetChart();
            this.ChartElementCollection.CollectionChanged -= ChartElementCollection_CollectionChanged;
            foreach (ChartElement ce in this.AllChartElementCollection)
            {
                ce.ChartDataAddedEvent -= Chart_ChartDataAddedEvent;
                ce.ChartDataRangeAddedEvent -= Chart_ChartDataRangeAddedEvent;
                ce.Dispose();
            }
            this.ChartElementCollection.Clear();
            this.AllChartElementCollection.Clear();
            this.ChartElementCollection = null;
            this.AllChartElementCollection = null;
            this.ActualChartElement = null;
        }
    }
}
