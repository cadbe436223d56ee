/*
 * Shows the progress of one command sent to a device as four step indicators, and offers cancel,
 * background and OK buttons. Start sets the text, shows step 2 and starts a one-second timer. Each
 * tick reads the shared DataSources.Instance.DBParancsAct and the device's online flag and maps
 * them to Status. The Status change callback then sets Value and IsActual on the four
 * UCCommandStatusItem children. Every button stops the timer and raises its own event; cancel also
 * deletes the current command and clears the shared reference.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Windows;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Interaction logic for UCCommandStatus.xaml
    /// </summary>
    public partial class UCCommandStatus : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Windows Forms timer with a 1000 ms interval, set up in the constructor. It runs only
        /// from Start until Stop, a button click, or the tick that sees the command finished.
        /// </summary>
        System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Must be set before Start. A tick reads its DBCsatlakozas.IsOnline while the command has
        /// not yet been picked up.
        /// </summary>
        public DeviceInformation DeviceInformation;

        #region INTERFACE
        public UCCommandStatus()
        {
            InitializeComponent();
            // The control binds to itself, so the XAML bindings resolve against Text,
            // IsInProgress, IsValasz and Valasz on this instance.
            DataContext = this;

            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = 1000;
            _timer.Tick += _timer_Tick;
        }

        string _text;
        bool _isInProgress;
        bool _isValasz;
        string _valasz;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Status értékadás
        /// </summary>
        public int Status
        {
            get { return (int)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        /// <summary>
        /// Defaults to 0. The callback runs only when the value really changes, so assigning the
        /// same Status on every tick does no work.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(int), typeof(UCCommandStatus), new PropertyMetadata(0, StatusPropertyChanged));

        /// <summary>
        /// For status n from 0 to 3, the items before step n+1 get Value 2, item n+1 gets Value 1
        /// and is the only actual one, and later items get 0. For example, Status 2 gives values
        /// 2,2,1,0 with the third item actual. Status 4 sets all four to 2, marks none as actual
        /// and clears IsInProgress. Any other value leaves the items and IsInProgress unchanged.
        /// </summary>
        private static void StatusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCCommandStatus u = (UCCommandStatus)d;
            int ov = (int)e.OldValue;
            int nv = (int)e.NewValue;

            if (nv == 0)
            {
                u.uccsi1.Value = 1;
                u.uccsi2.Value = 0;
                u.uccsi3.Value = 0;
                u.uccsi4.Value = 0;

                u.uccsi1.IsActual = true;
                u.uccsi2.IsActual = false;
                u.uccsi3.IsActual = false;
                u.uccsi4.IsActual = false;

                u.IsInProgress = true;
            }
            else if (nv == 1)
            {
                u.uccsi1.Value = 2;
                u.uccsi2.Value = 1;
                u.uccsi3.Value = 0;
                u.uccsi4.Value = 0;

                u.uccsi1.IsActual = false;
                u.uccsi2.IsActual = true;
                u.uccsi3.IsActual = false;
                u.uccsi4.IsActual = false;

                u.IsInProgress = true;
            }
            else if (nv == 2)
            {
                u.uccsi1.Value = 2;
                u.uccsi2.Value = 2;
                u.uccsi3.Value = 1;
                u.uccsi4.Value = 0;

                u.uccsi1.IsActual = false;
                u.uccsi2.IsActual = false;
                u.uccsi3.IsActual = true;
                u.uccsi4.IsActual = false;

                u.IsInProgress = true;
            }
            else if (nv == 3)
            {
                u.uccsi1.Value = 2;
                u.uccsi2.Value = 2;
                u.uccsi3.Value = 2;
                u.uccsi4.Value = 1;

                u.uccsi1.IsActual = false;
                u.uccsi2.IsActual = false;
                u.uccsi3.IsActual = false;
                u.uccsi4.IsActual = true;

                u.IsInProgress = true;
            }
            else if (nv == 4)
            {
                u.uccsi1.Value = 2;
                u.uccsi2.Value = 2;
                u.uccsi3.Value = 2;
                u.uccsi4.Value = 2;

                u.uccsi1.IsActual = false;
                u.uccsi2.IsActual = false;
                u.uccsi3.IsActual = false;
                u.uccsi4.IsActual = false;

                u.IsInProgress = false;
            }
        }

        /// <summary>
        /// This setter and the three below raise PropertyChanged only when the value actually
        /// differs.
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        public bool IsInProgress
        {
            get => _isInProgress;
            set
            {
                if (_isInProgress != value)
                {
                    _isInProgress = value;
                    OnPropertyChanged(nameof(IsInProgress));
                }
            }
        }

        public bool IsValasz
        {
            get => _isValasz;
            set
            {
                if (_isValasz != value)
                {
                    _isValasz = value;
                    OnPropertyChanged(nameof(IsValasz));
                }
            }
        }

        public string Valasz
        {
            get => _valasz;
            set
            {
                if (_valasz != value)
                {
                    _valasz = value;
                    OnPropertyChanged(nameof(Valasz));
                }
            }
        }
        #endregion

        #region PROPERTY CHANGED
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
        #endregion

        #region EVENTS
        public delegate void CancelEventHandler(object sender, RoutedEventArgs e);
        public event CancelEventHandler CancelEvent;
        /// <summary>
        /// Each Raise method invokes its event only if someone is subscribed. The handlers pass the
        /// control itself as sender.
        /// </summary>
        private void RaiseCancelEvent(object sender, RoutedEventArgs e)
        {
            if (CancelEvent != null)
            {
                CancelEvent(sender, e);
            }
        }

        public delegate void BackgroundEventHandler(object sender, RoutedEventArgs e);
        public event BackgroundEventHandler BackgroundEvent;
        private void RaiseBackgroundEvent(object sender, RoutedEventArgs e)
        {
            if (BackgroundEvent != null)
            {
                BackgroundEvent(sender, e);
            }
        }

        public delegate void OkEventHandler(object sender, RoutedEventArgs e);
        public event OkEventHandler OkEvent;
        private void RaiseOkEvent(object sender, RoutedEventArgs e)
        {
            if (OkEvent != null)
            {
                OkEvent(sender, e);
            }
        }
        #endregion

        #region EVENT HANDLERS
        /// <summary>
        /// Stops polling but leaves DataSources.Instance.DBParancsAct in place, so the command is
        /// not deleted.
        /// </summary>
        private void bBackground_Click(object sender, RoutedEventArgs e)
        {
            Stop();
            RaiseBackgroundEvent(this, e);
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The timer is stopped before the shared command is deleted and set to null. A
                // tick running afterwards would read Allapot from a null reference.
                Stop();
                ParancsRepository rep = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                rep.ParancsTorles(DataSources.Instance.DBParancsAct);
                DataSources.Instance.DBParancsAct = null;
            }
            catch (Exception ex)
            {
                // The short message is logged at Error level and the full exception text at Debug
                // level.
                Program.Logger.AddLog(nameof(WindowDeviceCommand), LogLevel.Error, ex.Message);
                Program.Logger.AddLog(nameof(WindowDeviceCommand), LogLevel.Debug, string.Format("bCancel_Event >> HIBA: {0}", ex.ToString()));
            }

            // Placed outside the try block, so listeners get CancelEvent even when the delete
            // failed.
            RaiseCancelEvent(this, e);
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            Stop();
            RaiseOkEvent(this, e);
        }
        #endregion

        #region TIMER
        /// <summary>
        /// TIMER tick
        /// Parancs végrehajtása
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Allapot 1 maps to Status 3. Allapot 2 maps to Status 4: the answer is copied and
                // polling ends. Any other value maps to 2 if the device connection is online,
                // otherwise to 1.
                if (DataSources.Instance.DBParancsAct.Allapot == 1)
                {
                    Status = 3;
                }
                else if (DataSources.Instance.DBParancsAct.Allapot == 2)
                {
                    Status = 4;
                    Valasz = DataSources.Instance.DBParancsAct.Valasz;
                    // Once stopped here, Status 4 stays as it is until the next Start.
                    _timer.Stop();
                }
                else
                {
                    if (DeviceInformation.DBCsatlakozas.IsOnline)
                        Status = 2;
                    else
                        Status = 1;
                }
            }
            catch (Exception ex)
            {
                // A failed tick, such as one with no current command or no DeviceInformation, is
                // only logged. The timer keeps running and tries again on the next tick.
                Program.Logger.AddLog(nameof(WindowDeviceCommand), LogLevel.Error, ex.Message);
                Program.Logger.AddLog(nameof(WindowDeviceCommand), LogLevel.Debug, string.Format("_timer_Tick >> HIBA: {0}", ex.ToString()));
            }
        }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// Shows the first two steps as done right away (Status 2). The answer from any earlier run
        /// is cleared before polling starts.
        /// </summary>
        public void Start(string parancs, bool isValasz = false)
        {
            Text = parancs;
            IsValasz = isValasz;
            Valasz = "";
            Status = 2;
            _timer.Start();
        }

        /// <summary>
        /// Leaves Status as it is, so the indicators keep showing the last step reached.
        /// </summary>
        public void Stop()
        {
            Valasz = "";
            _timer.Stop();
        }
        #endregion
    }
}
