/*
 * Shows an element only when the bound ProgramStatus equals the one set on this converter
 * instance, and hides it otherwise.
 */
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Windows;
using System.Windows.Data;

namespace Babilon.Display.Converters
{
    public class ConverterUCFormVisibility : IValueConverter
    {
        /// <summary>
        /// Compared with the bound value on each conversion; because it is per instance, one
        /// instance serves one status.
        /// </summary>
        private ProgramStatus _ProgramStatus;
        public ProgramStatus ProgramStatus
        {
            get { return _ProgramStatus; }
            set { _ProgramStatus = value; }
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                ProgramStatus val = (ProgramStatus)value;
                if (val == this.ProgramStatus)
                    return Visibility.Visible;
                // Hidden keeps the element's layout space, unlike Collapsed; a null or
                // non-ProgramStatus value also ends up Hidden through the catch.
                return Visibility.Hidden;
            }
            catch (Exception)
            {
                return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
