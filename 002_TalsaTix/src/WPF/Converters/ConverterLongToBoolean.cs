using System.Windows.Data;
using System;
using System.Globalization;

namespace TalsaTix.WPF.Converters
{
    /// <summary>
    /// A parameter value (text of a whole number) as a check box state: not 0 is checked.
    /// Back, checked gives 1 and unchecked 0, as text when the source is text.
    /// </summary>
    public class ConverterLongToBoolean : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Int64.Parse(value.ToString()) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Int64 l = (bool)value ? 1 : 0;
            if (targetType == typeof(string))
                return l.ToString();
            return l;
        }

        #endregion
    }
}
