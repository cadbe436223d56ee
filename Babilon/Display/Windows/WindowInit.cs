/*
 * Builds a dark, fixed-width start window in code, with the program name and version, a status
 * line and a progress bar stacked vertically. The caller sets ProgramName and ProgramVersion
 * before showing the window, then raises Status step by step. Each value picks the status text and
 * moves the bar, and once Status reaches WindowInitStatus.End a visible window closes itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Start window shown (modally, from the MainWindow constructor) while the display connects to
    /// the server, checks its version, gets the database and loads the data. Status follows
    /// WindowInitStatus; at End the window closes itself and the start goes on.
    /// </summary>
    public class WindowInit : Window
    {
        /// <summary>
        /// Indexed by Status; a value outside the array leaves the previous text in place.
        /// </summary>
        private static readonly string[] STATUS_TEXT = new string[]
        {
            "Csatlakozás a szerverhez...",
            "Szoftver verzió ellenőrzése...",
            "Csatlakozás az adatbázishoz...",
            "Adatok lekérdezése...",
            "Kész",
        };

        private TextBlock _tbProgram;
        private TextBlock _tbStatus;
        private ProgressBar _progressBar;
        private int _status;

        public WindowInit()
        {
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = new SolidColorBrush(Color.FromRgb(0x2D, 0x2D, 0x30));

            _tbProgram = new TextBlock() { Margin = new Thickness(10), FontSize = 18, Foreground = Brushes.White };
            _tbStatus = new TextBlock() { Margin = new Thickness(10, 0, 10, 0), Foreground = Brushes.White, Text = STATUS_TEXT[0] };
            // The bar runs from 0 to the End status, so each status step moves it one unit.
            _progressBar = new ProgressBar() { Height = 16, Margin = new Thickness(10), Minimum = 0, Maximum = (int)WindowInitStatus.End };
            StackPanel sp = new StackPanel();
            sp.Children.Add(_tbProgram);
            sp.Children.Add(_tbStatus);
            sp.Children.Add(_progressBar);
            Content = sp;
        }

        public string ProgramName { get; set; }
        public string ProgramVersion { get; set; }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Setting the two properties has no other effect, so they are read here, just before
            // the window appears; later changes do not reach the title or the text.
            Title = ProgramName;
            _tbProgram.Text = String.Format("{0} {1}", ProgramName, ProgramVersion);
        }

        public int Status
        {
            get { return _status; }
            set
            {
                _status = value;
                if (_status >= 0 && _status < STATUS_TEXT.Length) _tbStatus.Text = STATUS_TEXT[_status];
                _progressBar.Value = _status;
                // Only a shown window is closed; if End is set before the window is shown, nothing
                // here closes it.
                if (_status >= (int)WindowInitStatus.End && IsVisible) Close();
            }
        }
    }
}
