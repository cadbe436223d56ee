/*
 * Maps a boolean to the clock's background: true gives a transparent brush, false a red one.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public class ConverterUCDigitClockBackground : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a bool; any other type, or null, makes the cast throw.
            if ((bool)value)
            {
                return Brushes.Transparent;
            }
            else
            {
                return Brushes.Red;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hands the value back unchanged.
            return value;
        }
    }
}
