/*
 * Formats a zoom factor held as a fraction as a percentage string.
 */
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Windows;
using System.Windows.Data;

namespace Babilon.Display.Converters
{
    public class ConverterZoomPercentage : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example 1.25 becomes 125 and is shown as "125%"; ToString uses the current
            // thread culture, not the culture argument.
            double val = ((double)value) * 100;
            string s = val.ToString();

            return string.Format("{0}%", s);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotSupportedException(this.GetType().Name);
        }
        #endregion
    }
}
