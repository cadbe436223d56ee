/*
 * Builds in code a fixed-width, dark window centred on its owner, with a label above a 0–100
 * progress bar that starts indeterminate. The controls are kept in protected fields so a subclass
 * can add to the panel, and each property reads or writes one control directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Modal "please wait" window: a label and a progress bar (Program.ShowProgressBar). With
    /// IsShowProgressValue false the bar runs indeterminate.
    /// </summary>
    public class WindowProgressBarDefault : Window
    {
        protected Label _label;
        protected ProgressBar _progressBar;
        protected StackPanel _panel;

        public WindowProgressBarDefault()
        {
            Width = 400;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Background = new SolidColorBrush(Color.FromRgb(0x2D, 0x2D, 0x30));

            _label = new Label() { Margin = new Thickness(10, 10, 10, 0), Foreground = Brushes.White };
            _progressBar = new ProgressBar() { Height = 20, Margin = new Thickness(10), Minimum = 0, Maximum = 100, IsIndeterminate = true };
            _panel = new StackPanel();
            _panel.Children.Add(_label);
            _panel.Children.Add(_progressBar);
            Content = _panel;
        }

        public string ProgressBarLabel
        {
            // Returns null when the label holds something other than a string.
            get { return _label.Content as string; }
            set { _label.Content = value; }
        }

        public int ProgressBarValue
        {
            // The bar's double value is truncated toward zero on read.
            get { return (int)_progressBar.Value; }
            // The ProgressBar clamps the value to its 0–100 range, so setting 150 reads back as
            // 100.
            set { _progressBar.Value = value; }
        }

        public bool IsShowProgressValue
        {
            get { return !_progressBar.IsIndeterminate; }
            set { _progressBar.IsIndeterminate = !value; }
        }

        public Brush ProgressBarLabelForeground
        {
            get { return _label.Foreground; }
            set { _label.Foreground = value; }
        }
    }
}
