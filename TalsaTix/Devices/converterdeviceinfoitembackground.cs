/*
 * Converts a bool into a translucent background brush, green for true and grey for false.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;

namespace TalsaTix.Devices
{
    class ConverterDeviceInfoItemBackground : IValueConverter
    {
        /// <summary>
        /// These brushes are static, so every converter instance and every bound element shares the
        /// same two brush objects; alpha 0x66 is 102 of 255, about 40 percent opacity.
        /// </summary>
        private static SolidColorBrush GREEN = new SolidColorBrush(Color.FromArgb((byte)0x66, (byte)0x00, (byte)0xBB, (byte)0x00));
        private static SolidColorBrush GREY = new SolidColorBrush(Color.FromArgb((byte)0x66, (byte)0x99, (byte)0x99, (byte)0x99));

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws for null or non-bool input.
            bool t = ((bool)value);

            if (t)
            {
                return GREEN;
            }
            return GREY;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
