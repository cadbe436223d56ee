/*
 * A WPF value converter that turns a battery percentage into one of six battery images, in bands
 * of twenty.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace TalsaTix.Devices
{
    class ConverterBatteryImage : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int battery = 0;

            // Parse throws on a null value or on non-integer text such as "45.5", unlike the
            // multi-value converter, which falls back to 0.
            battery = Int32.Parse(value.ToString());
            string imgsource = "Images/DeviceInfoItem/Akku0.png";
            // Each band is exclusive at its lower bound: 81 and above gives Akku100, 75 gives
            // Akku80, 20 gives Akku20, and 0 or any negative number gives Akku0.
            if (battery > 80)
            {
                imgsource = "/Images/DeviceInfoItem/Akku100.png";
            }
            else if (battery > 60)
            {
                imgsource = "Images/DeviceInfoItem/Akku80.png";
            }
            else if (battery > 40)
            {
                imgsource = "Images/DeviceInfoItem/Akku60.png";
            }
            else if (battery > 20)
            {
                imgsource = "Images/DeviceInfoItem/Akku40.png";
            }
            else if (battery > 0)
            {
                imgsource = "Images/DeviceInfoItem/Akku20.png";

            }
            else
            {
                imgsource = "Images/DeviceInfoItem/Akku0.png";
            }
            // The path is resolved against the main window's base URI, so this needs a running
            // Application.
            return new BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), imgsource));
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
