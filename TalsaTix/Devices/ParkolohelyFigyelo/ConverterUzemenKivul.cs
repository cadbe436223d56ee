/*
 * Two WPF one-way value converters turn the out-of-service flag into the text and tool tip of a
 * button. Each treats only a boxed bool true as out of service; null or any other value gets the
 * take-out-of-service wording.
 */
using System;
using System.Windows.Data;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.ParkolohelyFigyelo
{
    /// <summary>
    /// Text of the main window's out-of-service button of a parking monitor (value: IsUzemenKivul):
    /// what a click does.
    /// </summary>
    public class ConverterUzemenKivulContent : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, true gives the put-into-service text, while false or null gives the
            // out-of-service text.
            return (value is bool && (bool)value) ? "Üzembe helyezés" : "Üzemen kívül helyezés";
        }

        /// <summary>
        /// Throws, so a TwoWay binding would fail when writing back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Tool tip of the same button, naming the device.
    /// </summary>
    public class ConverterUzemenKivulToolTip : IValueConverter
    {
        /// <summary>
        /// Set before the binding converts; the name is read on each conversion.
        /// </summary>
        public DBDevice Device { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null Device leaves an empty name, so the text reads with a double space.
            string nev = Device != null ? Device.Nev : "";
            return (value is bool && (bool)value)
                ? String.Format("A {0} Zónavezérlőinek és Totem oszlopának üzembe helyezése", nev)
                : String.Format("A {0} Zónavezérlőinek és Totem oszlopának üzemen kívül helyezése", nev);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
