/*
 * Turns a bound value into a WPF Visibility, showing the element only when the value is a positive
 * whole number.
 */
using System.Windows.Data;
using System;
using System.Globalization;

namespace TalsaTix.Devices.Kullancs
{
    class ConverterAccelerationImageVisibility : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            // The value's text is parsed as a 64-bit integer, so "3" gives Visible, "0" or "-2"
            // gives Hidden, and "1.5" throws FormatException.
            Int64 dFloat = Int64.Parse(value.ToString());
            if (dFloat > 0)
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }   
}
