/*
 * Turns a charge level and a USB indicator from a WPF multi-binding into a battery icon. The level
 * picks one of six images in steps of 20, a positive USB value picks the variant whose name ends
 * in T, and the path is resolved against the main window's base URI.
 */
namespace TalsaTix.Devices.Kullancs
{
    #region ------------ USING DIRECTIVES  ------------

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using System.Windows.Navigation;

    #endregion

    internal class MultiConverterBatteryImage : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        /// <summary>
        /// value[0] is the charge level and value[1] the USB indicator; both are parsed through
        /// ToString, and a null or non-numeric binding returns DependencyProperty.UnsetValue.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            int lPower, lUsb;
            if (value[0] == null || value[1] == null
                || !int.TryParse(value[0].ToString(), out lPower)
                || !int.TryParse(value[1].ToString(), out lUsb))
                return DependencyProperty.UnsetValue;
            var lUrl = "Images/DeviceInfoItem/Akku0.png";
            // The thresholds are strict, so a level on a boundary falls to the lower image. For
            // example, 81 gives Akku100, 80 gives Akku80, 1 gives Akku20, and 0 or any negative
            // level gives Akku0.
            if (lPower > 80)
            {
                // Any positive USB value selects the T variant; zero or a negative value selects
                // the plain image.
                if (lUsb>0)
                    lUrl = "/Images/DeviceInfoItem/Akku100T.png";
                else
                    lUrl = "/Images/DeviceInfoItem/Akku100.png";
                       
            }
            else if (lPower > 60)
            {
                if (lUsb > 0)
                    lUrl = "Images/DeviceInfoItem/Akku80T.png";
                else
                    lUrl = "Images/DeviceInfoItem/Akku80.png";
            }
            else if (lPower > 40)
            {
                if (lUsb > 0)
                    lUrl = "Images/DeviceInfoItem/Akku60T.png";
                else
                    lUrl = "Images/DeviceInfoItem/Akku60.png";
   
            }
            else if (lPower > 20)
            {
                if (lUsb > 0)
                    lUrl = "Images/DeviceInfoItem/Akku40T.png";
                else
                    lUrl = "Images/DeviceInfoItem/Akku40.png";

            }
            else if (lPower > 0)
            {
                if (lUsb > 0)
                    lUrl = "Images/DeviceInfoItem/Akku20T.png";
                else
                    lUrl = "Images/DeviceInfoItem/Akku20.png";

            }
            else
            {
                if (lUsb > 0)
                    lUrl = "Images/DeviceInfoItem/Akku0T.png";
                else
                    lUrl = "Images/DeviceInfoItem/Akku0.png";
            }
                    
            // BaseUriHelper supplies the main window's base URI, and the chosen path is resolved
            // relative to it to load the image.
            return new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), lUrl));
        }

        /// <summary>
        /// The binding is one-way, so converting back always throws NotSupportedException.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
