/*
 * Turns a signal quality number into one of six signal-bar image paths, one image for each band
 * between the thresholds.
 */
using System;
using System.Windows.Data;

namespace TalsaTix.Devices
{
    class ConverterGSMTereroImage : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long quality = 0;

            // long.Parse throws on null or on fractional text such as "70.5".
            quality = long.Parse(value.ToString());
            // The thresholds are checked from the top down, comparing the long against doubles, so
            // 84 gives gsmsignal5, 70 gives gsmsignal4, 17 gives gsmsignal1, and 16 or less gives
            // gsmsignal0.
            if (quality > 83.3)
                return "/Images/DeviceInfoItem/gsmsignal5.png";

            if (quality > 66.6)
                return "/Images/DeviceInfoItem/gsmsignal4.png";

            if (quality > 50)
                return "/Images/DeviceInfoItem/gsmsignal3.png";

            if (quality > 33.3)
                return "/Images/DeviceInfoItem/gsmsignal2.png";

            if (quality > 16.6)
                return "/Images/DeviceInfoItem/gsmsignal1.png";

            return "/Images/DeviceInfoItem/gsmsignal0.png";
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
