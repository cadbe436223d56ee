/*
 * Normalises vehicle registration text typed into a binding. Convert passes a string through
 * unchanged, or gives "" if the value is not a string. ConvertBack removes separator characters
 * and spaces, upper-cases the rest and keeps at most 11 characters.
 */
using System;
using System.Windows.Data;

namespace Babilon.Display.Regisztracio
{
    public class RendszamConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return (string)value;
            }
            catch { return ""; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // "ab-12 3.c" becomes "AB123C". A null value throws on Replace, and the catch
                // turns that into "".
                string rendszam = ((string)value).Replace("-", "").Replace("_", "").Replace(":",
                    "").Replace(";", "").Replace(".", "").Replace(",", "").Replace(" ", "").Replace(" ", "").Trim().ToUpper();
                if (rendszam.Length > 11)
                    return rendszam.Substring(0, 11);
                else
                    return rendszam;
            }
            catch { return ""; }
        }
    }
}
