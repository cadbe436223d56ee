using System.Threading;
using System.Windows;

namespace Babilon.Display
{
    /// <summary>
    /// The display application. Only one display may run on a machine: the first instance owns the
    /// named mutex and sets CreatedNew; a second instance shuts down without opening a window.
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
            _mutex = new Mutex(true, Program.ProgramName, out _createdNew);

            if (!_createdNew)
            {
                MessageBox.Show("A program már fut!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Information);
                Shutdown();
                return;
            }

            // The first window created becomes Application.MainWindow (MyWindow reads it for the icon).
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
        }
    }
}
