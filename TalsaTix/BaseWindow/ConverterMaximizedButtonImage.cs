/*
 * Picks the maximize button's image path from the window state. A maximized window gets the
 * normal-size image and every other state gets the maximize image.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TalsaTix.BaseWindow
{
    public class ConverterMaximizedButtonImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            WindowState ws = (WindowState)value;
            switch (ws)
            {
                case WindowState.Maximized:
                    return "/Images/NormalButton.png";
                default:
                    return "/Images/MaximizeButton.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
