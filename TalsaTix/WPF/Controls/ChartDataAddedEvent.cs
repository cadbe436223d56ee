/*
 * Handler signature for IChartData.ChartDataAddedEvent, carrying ChartDataAddedEventArgs.
 */
namespace TalsaTix.WPF.Controls
{
    public delegate void ChartDataAddedEventHandler(object sender, ChartDataAddedEventArgs e);
}
