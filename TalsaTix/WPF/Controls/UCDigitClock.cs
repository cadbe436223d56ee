using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using TalsaTix.Classes;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Clock of the main window's status bar. Start ticks it every second from the server clock
    /// (DateTimeServer); SetTime shows a time the server sent and marks the clock as synchronised.
    /// Until the first SetTime the background is red (ConverterUCDigitClockBackground).
    /// </summary>
    public class UCDigitClock : UserControl
    {
        private TextBlock _tb;
        private DispatcherTimer _timer;

        public static readonly DependencyProperty IsSynchronizedProperty =
            DependencyProperty.Register("IsSynchronized", typeof(bool), typeof(UCDigitClock), new PropertyMetadata(false));

        public bool IsSynchronized
        {
            get { return (bool)GetValue(IsSynchronizedProperty); }
            set { SetValue(IsSynchronizedProperty, value); }
        }

        public UCDigitClock()
        {
            _tb = new TextBlock() { FontSize = 16, FontFamily = new FontFamily("Calibri"), Foreground = Brushes.White,
                VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 5, 0) };
            Content = _tb;
            SetBinding(BackgroundProperty, new Binding("IsSynchronized") { Source = this, Converter = new ConverterUCDigitClockBackground() });

            _timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += delegate (object sender, EventArgs e) { _show(DateTimeServer.Instance.DTNow); };
        }

        public void Start()
        {
            _show(DateTimeServer.Instance.DTNow);
            _timer.Start();
        }

        public void SetTime(DateTime dt)
        {
            IsSynchronized = true;
            _show(dt);
        }

        private void _show(DateTime dt)
        {
            _tb.Text = dt.ToString("yyyy.MM.dd. HH:mm:ss");
        }
    }
}
