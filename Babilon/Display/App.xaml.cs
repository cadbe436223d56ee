using System;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace Babilon.Display
{
    /// <summary>
    /// The display application. Only one display may run on a machine: the first instance owns the
    /// named mutex and sets CreatedNew, and opens MainWindow (MainWindowLAN.xaml); a second
    /// instance shuts down without opening a window.
    /// </summary>
    public partial class App : Application
    {
        private static Mutex _mutex;
        private static bool _createdNew;

        /// <summary>
        /// True in the instance that owns the single-instance mutex. MainWindow checks it first.
        /// </summary>
        public static bool CreatedNew
        {
            get { return _createdNew; }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The mutex is named after the program (Program.ProgramName, the assembly name).
            string programName = Assembly.GetExecutingAssembly().GetName().Name;
            _mutex = new Mutex(true, programName, out _createdNew);

            if (!_createdNew)
            {
                MessageBox.Show("A program már fut!", programName, MessageBoxButton.OK, MessageBoxImage.Information);
                Shutdown();
                return;
            }

            // The first window created becomes Application.MainWindow (MyWindow reads it for the icon).
            StartupUri = new Uri("MainWindowLAN.xaml", UriKind.Relative);
        }
    }
}
