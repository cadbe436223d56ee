using System;
using System.Globalization;
using System.Windows.Data;

namespace TalsaTix.WPF.Converters
{
    /// <summary>
    /// Binds a check box to a parameter stored as a number: any value other than 0 is checked, and
    /// checking gives back 1, clearing 0.
    /// </summary>
    public class ConverterLongToBoolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            long l;
            return value != null && long.TryParse(value.ToString(), out l) && l != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool && (bool)value) ? 1L : 0L;
        }
    }
}
