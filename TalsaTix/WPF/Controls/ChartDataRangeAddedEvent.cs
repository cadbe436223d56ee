/*
 * Handler signature for IChartData.ChartDataRangeAddedEvent, carrying
 * ChartDataRangeAddedEventArgs.
 */
namespace TalsaTix.WPF.Controls
{
    public delegate void ChartDataRangeAddedEventHandler(object sender, ChartDataRangeAddedEventArgs e);
}
