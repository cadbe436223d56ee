/*
 * Shows an icon when either of two bound flags is true, and collapses it otherwise or while the
 * inputs are not yet available.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TalsaTix.Devices
{
    class MultiConverterErrorInfoIcon : IMultiValueConverter
    {
        public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // The result is Collapsed unless value[0] is a bool and value[1] is neither null nor
            // UnsetValue; past this guard value[1] is unboxed as bool, so the binding must supply
            // a bool there.
            if (!(value[0] != DependencyProperty.UnsetValue &&
                value[0] != null &&
                value[1] != DependencyProperty.UnsetValue &&
                value[1] != null &&
                value[0] is bool)
                || !(value[0] is bool))
                return Visibility.Collapsed;

            bool hide = ((bool)value[0]);
            bool error = ((bool)value[1]);
            // For example, false and true gives Visible, while false and false gives Collapsed.
            if (hide || error)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
