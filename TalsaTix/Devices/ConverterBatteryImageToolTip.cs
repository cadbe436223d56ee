/*
 * Converts a bool into one of two fixed texts, "Van táp" for true and "Nincs táp" for false; only
 * this direction is supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TalsaTix.Devices
{
    class ConverterBatteryImageToolTip : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws for null or for any non-bool value, such as
            // DependencyProperty.UnsetValue.
            bool t = ((bool)value);

            if (t)
            {
                return "Van táp";
            }
            else
            {
                return "Nincs táp";
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
