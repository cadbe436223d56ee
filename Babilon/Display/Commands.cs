/*
 * Seven routed UI commands held as static read-only instances, so every binding and handler meets
 * the same object. Each takes its shown text, its name and Commands as the owner type.
 */
using System.Windows.Input;

namespace Babilon.Display
{
    /// <summary>
    /// The main window's commands (MainWindowLAN.xaml binds them to its handlers).
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// The first argument is the text a menu or button shows for the command. The second is the
        /// name, which stays unaccented (Kimutatas).
        /// </summary>
        public static readonly RoutedUICommand Logout = new RoutedUICommand("Kijelentkezés", "Logout", typeof(Commands));
        public static readonly RoutedUICommand Close = new RoutedUICommand("Bezárás", "Close", typeof(Commands));
        public static readonly RoutedUICommand Exit = new RoutedUICommand("Kilépés", "Exit", typeof(Commands));
        public static readonly RoutedUICommand Registration = new RoutedUICommand("Regisztráció", "Registration", typeof(Commands));
        public static readonly RoutedUICommand Functions = new RoutedUICommand("Funkciók", "Functions", typeof(Commands));
        public static readonly RoutedUICommand Settings = new RoutedUICommand("Beállítások", "Settings", typeof(Commands));
        public static readonly RoutedUICommand Kimutatas = new RoutedUICommand("Kimutatás", "Kimutatas", typeof(Commands));
    }
}
