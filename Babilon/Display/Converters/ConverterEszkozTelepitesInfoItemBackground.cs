/*
 * Maps a device installation state to a background brush that follows the device through
 * addressing and initialization. Offline is GREY, addressing in progress is YELLOW and addressed
 * is LIGTH_YELLOW. Initialization in progress is LIGTH_GREEN, Online is GREEN and either failure
 * is ORANGE. Without an access modifier the class is internal to its assembly.
 */
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Babilon.Display.Converters
{
    class ConverterEszkozTelepitesInfoItemBackground : IValueConverter
    {
        private static SolidColorBrush RED = new SolidColorBrush(Color.FromArgb(0xBB, 0xBB, 0x55, 0x55));
        private static SolidColorBrush GREEN = new SolidColorBrush(Color.FromArgb(0x66, 0, 0xBB, 0));
        private static SolidColorBrush LIGTH_GREEN = new SolidColorBrush(Color.FromArgb(0x66, 79, 210, 72));
        private static SolidColorBrush GREY = new SolidColorBrush(Color.FromArgb(0x66, 0x99, 0x99, 0x99));
        private static SolidColorBrush ORANGE = new SolidColorBrush(Color.FromArgb(0x66, 0xE3, 0x86, 0));
        private static SolidColorBrush YELLOW = new SolidColorBrush(Color.FromArgb(0x66, 0xF6, 0xFF, 0));
        private static SolidColorBrush LIGTH_YELLOW = new SolidColorBrush(Color.FromArgb(0x66, 168, 251, 136));
        
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or wrongly typed value makes this unboxing cast throw before the switch is
            // reached.
            EszkozTelepitesAllapot state = (EszkozTelepitesAllapot)value;
            switch (state)
            {
                case EszkozTelepitesAllapot.Offline:
                    return GREY;
                case EszkozTelepitesAllapot.CimzesFolyamatban:
                    return YELLOW;
                case EszkozTelepitesAllapot.CimzesSikertelen:
                    return ORANGE;
                case EszkozTelepitesAllapot.CimzesSikeres:
                    return LIGTH_YELLOW;
                case EszkozTelepitesAllapot.InicializalasFolyamatban:
                    return LIGTH_GREEN;
                case EszkozTelepitesAllapot.InicializalasSikertelen:
                    return ORANGE;
                case EszkozTelepitesAllapot.Online:
                    return GREEN;
                // Any numeric enum value not listed above is drawn GREY, like Offline.
                default:
                    return GREY;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target bindings work; a two-way binding throws here.
            throw new NotSupportedException();
        }
        #endregion
    }
}
