/*
 * Decides whether a window-state context menu item is enabled. The bound value must be a
 * WindowState, and the MenuItemName property, set before the binding runs, picks which rule
 * applies.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TalsaTix.BaseWindow
{
    public class ContextMenuItemEnabledConverter: IValueConverter
    {
        string _MenuItemName;
        public string MenuItemName
        {
            get { return _MenuItemName; }
            set { _MenuItemName = value; }
        }
        /// <summary>
        /// Restore is enabled unless the state is Normal, Move and Maximize unless it is Maximized,
        /// and Minimize unless it is Minimized. For example, a maximized window enables only
        /// Restore and Minimize. Any other name gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            WindowState ws = (WindowState)value;
            bool isEnabled = false;
            switch (MenuItemName)
            {
                case "Restore":
                    if (ws != WindowState.Normal)
                        isEnabled = true;
                    break;
                case "Move":
                    if (ws != WindowState.Maximized)
                        isEnabled = true;
                    break;
                case "Minimize":
                    if (ws != WindowState.Minimized)
                        isEnabled = true;
                    break;
                case "Maximize":
                    if (ws != WindowState.Maximized)
                        isEnabled = true;
                    break;
            }
            return isEnabled;
        }

        /// <summary>
        /// Returns its input unchanged, since no state is derived back from the enabled flag.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
