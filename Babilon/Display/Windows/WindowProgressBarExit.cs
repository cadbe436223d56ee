/*
 * Extends the default progress window with a stop button added below the bar and kept hidden until
 * ProgressBarIsStopable is set. A click raises StopButtonClick with the window as sender and does
 * nothing else.
 */
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display.Windows
{
    public delegate void StopButtonClickEventHandler(object sender);

    /// <summary>
    /// Progress window with a stop button (database connection, software update); the owner decides
    /// in StopButtonClick what stopping means (the display exits).
    /// </summary>
    public class WindowProgressBarExit : WindowProgressBarDefault
    {
        private Button _bStop;

        public event StopButtonClickEventHandler StopButtonClick;

        public WindowProgressBarExit()
            : base()
        {
            // Collapsed takes no layout space, so the height fitted by SizeToContent grows only
            // when the button is shown.
            _bStop = new Button() { Margin = new Thickness(10), MinWidth = 100, HorizontalAlignment = HorizontalAlignment.Right, Visibility = Visibility.Collapsed };
            _bStop.Click += delegate (object sender, RoutedEventArgs e)
            {
                // With no subscriber, a click is ignored.
                if (StopButtonClick != null) StopButtonClick(this);
            };
            _panel.Children.Add(_bStop);
        }

        public bool ProgressBarIsStopable
        {
            get { return _bStop.Visibility == Visibility.Visible; }
            set { _bStop.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public object ButtonStopContent
        {
            get { return _bStop.Content; }
            set { _bStop.Content = value; }
        }
    }
}
