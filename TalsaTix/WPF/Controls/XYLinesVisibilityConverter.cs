using System;
using System.Windows;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Multi-binding converter for the grid lines of a chart view: Visible when the view is
    /// selected (value 0) and its lines are switched on (value 1), otherwise Collapsed.
    /// </summary>
    public class XYLinesVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value[0] is bool && value[1] is bool && (bool)value[0] && (bool)value[1])
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
