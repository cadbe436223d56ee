/*
 * Start-page tile control that fades itself when pressed with the left mouse button and raises
 * Click only after the fade ends. A press starts a storyboard that the constructor builds, and its
 * Completed handler clears the shared in-progress flag and forwards to Click. BackgroundBrush, Kep
 * and Nev notify bindings through PropertyChanged only when their value changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace TalsaTix.WPF.Controls
{
    public partial class UCStartPageItem : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised from storyBoard_OnCompleted rather than from the press itself, so handlers run
        /// about 250 ms after the button goes down.
        /// </summary>
        public event EventHandler Click;

        private void raiseClickEvent(object sender, EventArgs args)
        {
            if (Click != null)
            {
                Click(sender, args);
            }
        }

        #region [Animation]

        /// <summary>
        /// Static, so it is shared by every instance: while any item's fade is running, presses on
        /// all items are ignored.
        /// </summary>
        private static bool _isAnimationStart;
        private Storyboard _storyBoard;

        public UCStartPageItem()
        {
            InitializeComponent();
            // The storyboard is built before the mouse handler is attached, so _storyBoard exists
            // whenever a press arrives.
            initStoryboard();

            MouseLeftButtonDown += onMouseLeftButtonDown;
            BackgroundBrush = Brushes.Black;
        }

        private Brush _backgroundBrush;
        public Brush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set
            {
                if (_backgroundBrush != value)
                {
                    _backgroundBrush = value;
                    OnPropertyChanged("BackgroundBrush");
                }
            }
        }

        private BitmapImage _kep;
        public BitmapImage Kep
        {
            get { return _kep; }
            set
            {
                if (_kep != value)
                {
                    _kep = value;
                    OnPropertyChanged("Kep");
                }
            }
        }

        private string _nev;
        public string Nev
        {
            get { return _nev; }
            set
            {
                // The string != operator compares by value, so assigning equal text raises no
                // notification.
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void initStoryboard()
        {
            // FillBehavior.Stop removes the animated value when the fade ends, so Opacity returns
            // to its base value instead of staying at 0.2.
            var opacityAnim = new DoubleAnimation
            {
                From = 1,
                To = 0.2,
                Duration = new Duration(TimeSpan.FromMilliseconds(250)),
                FillBehavior = FillBehavior.Stop
            };

            Storyboard.SetTarget(opacityAnim, this);
            Storyboard.SetTargetProperty(opacityAnim, new PropertyPath(OpacityProperty));

            _storyBoard = new Storyboard();
            _storyBoard.Children.Add(opacityAnim);
            _storyBoard.Completed += storyBoard_OnCompleted;
        }

        private void onMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            if (!_isAnimationStart)
            {
                _isAnimationStart = true;
                _storyBoard.Begin();
            }
        }

        private void storyBoard_OnCompleted(object sender, EventArgs eventArgs)
        {
            // The flag is cleared before Click is raised, so presses are accepted again from
            // within a Click handler.
            _isAnimationStart = false;
            raiseClickEvent(this, eventArgs);
        }
    }
}
