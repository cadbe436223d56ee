/*
 * WPF value converter that maps a direction number from 0 to 7 to the path of one of eight
 * direction images. It works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    public class ConverterSzeliranyImage:IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws NullReferenceException, and non-numeric text throws
            // FormatException.
            int z = int.Parse(value.ToString());
            switch (z)
            {
                case 0:
                    return "/Images/DeviceInfoItem/egtaj_eszak.png";
                case 1:
                    return "/Images/DeviceInfoItem/egtaj_eszak_kelet.png";
                case 2:
                    return "/Images/DeviceInfoItem/egtaj_kelet.png";
                case 3:
                    return "/Images/DeviceInfoItem/egtaj_del_kelet.png";
                case 4:
                    return "/Images/DeviceInfoItem/egtaj_del.png";
                case 5:
                    return "/Images/DeviceInfoItem/egtaj_del_nyugat.png";
                case 6:
                    return "/Images/DeviceInfoItem/egtaj_nyugat.png";
                case 7:
                    return "/Images/DeviceInfoItem/egtaj_eszak_nyugat.png";
                // Any integer outside 0 to 7 shows the same image as 0.
                default:
                    return "/Images/DeviceInfoItem/egtaj_eszak.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotSupportedException();
        }

        #endregion
    }
}
