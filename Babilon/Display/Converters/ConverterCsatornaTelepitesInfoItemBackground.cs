/*
 * Maps a channel installation state to a background brush. Unknown and unlisted states give GREY,
 * an opened serial port or a listened TCP port gives GREEN, and the matching "not" states give
 * ORANGE. Only the one-way conversion is supported.
 */
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Babilon.Display.Converters
{
    public class ConverterCsatornaTelepitesInfoItemBackground : IValueConverter
    {
        /// <summary>
        /// Static, so every instance hands out the same brush objects; the alpha byte below 0xFF
        /// makes them partly transparent.
        /// </summary>
        private static SolidColorBrush RED = new SolidColorBrush(Color.FromArgb(0xBB, 0xBB, 0x55, 0x55));
        private static SolidColorBrush GREEN = new SolidColorBrush(Color.FromArgb(0x66, 0, 0xBB, 0));
        private static SolidColorBrush LIGTH_GREEN = new SolidColorBrush(Color.FromArgb(0x66, 186, 255, 111));
        private static SolidColorBrush GREY = new SolidColorBrush(Color.FromArgb(0x66, 0x99, 0x99, 0x99));
        private static SolidColorBrush ORANGE = new SolidColorBrush(Color.FromArgb(0x66, 0xE3, 0x86, 0));
        private static SolidColorBrush YELLOW = new SolidColorBrush(Color.FromArgb(0x66, 0xF6, 0xFF, 0));
        private static SolidColorBrush LIGTH_YELLOW = new SolidColorBrush(Color.FromArgb(0x66, 252, 255, 166));
        
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes without a check: a null value throws NullReferenceException and a boxed
            // value of another type throws InvalidCastException.
            CsatornaTelepitesAllapot state = (CsatornaTelepitesAllapot)value;
            switch (state)
            {
                case CsatornaTelepitesAllapot.Ismeretlen:
                    return GREY;
                case CsatornaTelepitesAllapot.SorosPortMegnyitva:
                    return GREEN;
                case CsatornaTelepitesAllapot.SorosPortNincsMegnyitva:
                    return ORANGE;
                case CsatornaTelepitesAllapot.TCPPortFigyelve:
                    return GREEN;
                case CsatornaTelepitesAllapot.TCPPortNincsFigyelve:
                    return ORANGE;
                default:
                    return GREY;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
