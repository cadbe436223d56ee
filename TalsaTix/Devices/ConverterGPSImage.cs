/*
 * Maps a bool to an image path string: the GpsValid image for true, the plain gps image for false.
 */
using System;
using System.Windows.Data;

namespace TalsaTix.Devices
{
    class ConverterGPSImage : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {


            // A null or non-bool value makes this cast throw.
            bool t = ((bool)value);

            if (t)
                return "/Images/DeviceInfoItem/GpsValid.png";
            return "/Images/DeviceInfoItem/gps.png";

        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
