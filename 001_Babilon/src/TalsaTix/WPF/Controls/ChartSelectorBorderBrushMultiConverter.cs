/*
 * Multi-binding converter that gives a chart selector a dark gray border when both bound values
 * are the same ChartElement instance, and a transparent border otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public class ChartSelectorBorderBrushMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            ChartElement dataContextChartElement = value[0] as ChartElement;
            ChartElement valueChartElement = value[1] as ChartElement;
            // A non-null value that is not a ChartElement gives transparent. Two nulls pass this
            // check and then compare equal below.
            if ((value[0] != null && dataContextChartElement == null) || (value[1] != null && valueChartElement == null))
                return Brushes.Transparent;

            // Casting to object makes this a reference comparison.
            if ((object)dataContextChartElement == (object)valueChartElement)
                return Brushes.DarkGray;
            else
                return Brushes.Transparent;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
