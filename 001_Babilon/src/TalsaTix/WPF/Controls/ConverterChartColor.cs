/*
 * Multi-binding converter that passes the first bound value through when it is a SolidColorBrush;
 * the second value is read as an array of PropertyInfo.
 */
using System;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public class ConverterChartColor : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush chartColor = value[0] as SolidColorBrush;
            PropertyInfo[] colorPropertys = value[1] as PropertyInfo[];

            if (chartColor != null && colorPropertys != null)
            {
                foreach (PropertyInfo propertyInfo in colorPropertys)
                {
                    
                }
            }
            // Returns null when the first value is not a SolidColorBrush, whatever the second
            // value holds.
            return chartColor;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back to the sources is not supported; null is returned.
            return null;
        }
    }
}
