/*
 * A WPF multi-value converter that picks a battery image from a charge level in value[0] and a
 * flag in value[1]. The level chooses one of six bands of twenty, as in ConverterBatteryImage, and
 * a set flag switches to the image variant whose name ends in T. Unlike the single-value
 * converter, it tolerates missing or non-numeric input instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace TalsaTix.Devices
{
    class MultiConverterBatteryImage : IMultiValueConverter
    {
        /// <summary>
        /// Reads value[0] and value[1] directly, so the binding must supply at least two values or
        /// an IndexOutOfRangeException follows.
        /// </summary>
        public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int battery = 0;
            // While the binding still supplies UnsetValue or null, this parse fails and battery stays 0.
            // A value[1] that is not a bool counts as false in the same case.
            Int32.TryParse(value[0] == null ? null : value[0].ToString(), out battery);

            bool gsm = value[1] is bool && ((bool)value[1]);

            string imgsource = "Images/DeviceInfoItem/Akku0.png";
            // The bands match ConverterBatteryImage: 45 with the flag set yields Akku60T, 45
            // without it yields Akku60, and text such as "45.5", which TryParse rejects, yields
            // Akku0 or Akku0T.
            if (battery > 80)
            {
                if (gsm)
                {
                    imgsource = "/Images/DeviceInfoItem/Akku100T.png";
                }
                else
                {
                    imgsource = "/Images/DeviceInfoItem/Akku100.png";
                }
            }
            else if (battery > 60)
            {
                if (gsm)
                {
                    imgsource = "Images/DeviceInfoItem/Akku80T.png";
                }
                else
                {
                    imgsource = "Images/DeviceInfoItem/Akku80.png";
                }
            }
            else if (battery > 40)
            {
                if (gsm)
                {
                    imgsource = "Images/DeviceInfoItem/Akku60T.png";
                }
                else
                {
                    imgsource = "Images/DeviceInfoItem/Akku60.png";
                }
            }
            else if (battery > 20)
            {
                if (gsm)
                {
                    imgsource = "Images/DeviceInfoItem/Akku40T.png";
                }
                else
                {
                    imgsource = "Images/DeviceInfoItem/Akku40.png";
                }
            }
            else if (battery > 0)
            {
                if (gsm)
                {
                    imgsource = "Images/DeviceInfoItem/Akku20T.png";
                }
                else
                {
                    imgsource = "Images/DeviceInfoItem/Akku20.png";
                }

            }
            else
            {
                if (gsm)
                {
                    imgsource = "Images/DeviceInfoItem/Akku0T.png";
                }
                else
                {
                    imgsource = "Images/DeviceInfoItem/Akku0.png";
                }
            }
            // The path is resolved against the main window's base URI as in ConverterBatteryImage,
            // so a running Application is needed.
            return new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), imgsource));


        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
