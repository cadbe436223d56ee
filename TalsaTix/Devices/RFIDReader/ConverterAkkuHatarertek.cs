/*
 * Maps a raw byte to a value in steps of 0.02 starting at 10.0, so 0 shows as 10.0 and 255 shows
 * as 15.10.
 */
using System;
using System.Windows.Data;

namespace TalsaTix.Devices.RFIDReader
{

    public class ConverterAkkuHatarertek : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Byte b = Byte.Parse(value.ToString());
            return (10.0 + (double)b * 0.02);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            double d = (double)value;
            if (d < 10.0) return "0";
            else if (d > 15.10) return "255";
            else
            {
                // Values outside the range are clamped to "0" or "255"; values inside are rounded,
                // e.g. 12.5 gives (12.5 - 10) / 0.02 = 125, returned as "125".
                Byte b = (Byte)Math.Round((d - 10.0) / 0.02);
                return b.ToString();
            }
        }
    }
}
