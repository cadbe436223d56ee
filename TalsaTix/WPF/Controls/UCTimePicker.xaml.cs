/*
 * Time picker holding hours, minutes and seconds in four dependency properties that are kept in
 * step. Changing Hour, Minute or Second rebuilds TimeSpan with that part replaced. Changing
 * TimeSpan splits it back into the three parts and then raises TimeSpanChangedEvent. Every refresh
 * compares before it assigns, so the callbacks stop after one round trip. The text box and button
 * handlers let only digits in range be typed, step the focused box up or down, block copy and
 * paste, and put 0 back into a box left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Interaction logic for UCTimePicker.xaml
    /// </summary>
    public partial class UCTimePicker : UserControl
    {
        #region KeyDictionary Változó - Billentyekodok átfordításához

        /// <summary>
        /// Maps top-row and keypad digit keys to the digit each one types. PreviewKeyDown uses it
        /// both to tell digit keys from other keys and to build the text a key press would produce.
        /// </summary>
        Dictionary<Key, string> KeyDictionary = new Dictionary<Key,string>()
        {
            //0-9ig 
            {Key.D0, "0"},
            {Key.D1, "1"},
            {Key.D2, "2"},
            {Key.D3, "3"},
            {Key.D4, "4"},
            {Key.D5, "5"},
            {Key.D6, "6"},
            {Key.D7, "7"},
            {Key.D8, "8"},
            {Key.D9, "9"},

            // Numerikus 0-9 ig
            {Key.NumPad0, "0"},
            {Key.NumPad1, "1"},
            {Key.NumPad2, "2"},
            {Key.NumPad3, "3"},
            {Key.NumPad4, "4"},
            {Key.NumPad5, "5"},
            {Key.NumPad6, "6"},
            {Key.NumPad7, "7"},
            {Key.NumPad8, "8"},
            {Key.NumPad9, "9"}

        };

        #endregion

        /// <summary>
        /// The up and down buttons act on the text box that has focus in _GridTimePicker; this asks
        /// for focus on the hour box when the control is built.
        /// </summary>
        public UCTimePicker()
        {
            InitializeComponent();
            this._TBHour.Focus();
        }

        #region Hour
        /// <summary>
        /// Hour part, default 0. A change rebuilds TimeSpan through RefreshTimeSpanHour. No
        /// coercion or validation is registered here, so an out-of-range value reaches the TimeSpan
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty HourProperty = DependencyProperty.Register("Hour", 
            typeof(int), 
            typeof(UCTimePicker), 
            new PropertyMetadata(
                0,
                OnHourPropertyChanged));

        public int Hour
        {
            get { return (int)GetValue(HourProperty); }
            set { SetValue(HourProperty, value); }
        }


        private static void OnHourPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCTimePicker timePicker = (UCTimePicker)d;
            timePicker.RefreshTimeSpanHour();
        }

        #endregion

        #region Minute
        /// <summary>
        /// Minute part, default 0. A change rebuilds TimeSpan through RefreshTimeSpanMinute.
        /// </summary>
        public static readonly DependencyProperty MinuteProperty = DependencyProperty.Register("Minute",
            typeof(int),
            typeof(UCTimePicker),
            new PropertyMetadata(
                0,
                OnMinutePropertyChanged));

        public int Minute
        {
            get { return (int)GetValue(MinuteProperty); }
            set { SetValue(MinuteProperty, value); }
        }


        private static void OnMinutePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCTimePicker timePicker = (UCTimePicker)d;
            timePicker.RefreshTimeSpanMinute();
        }
        #endregion

        #region Second
        /// <summary>
        /// Second part, default 0. A change rebuilds TimeSpan through RefreshTimeSpanSecond.
        /// </summary>
        public static readonly DependencyProperty SecondProperty = DependencyProperty.Register("Second",
            typeof(int),
            typeof(UCTimePicker),
            new PropertyMetadata(
                0,
                OnSecondPropertyChanged));

        public int Second
        {
            get { return (int)GetValue(SecondProperty); }
            set { SetValue(SecondProperty, value); }
        }


        private static void OnSecondPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCTimePicker timePicker = (UCTimePicker)d;
            timePicker.RefreshTimeSpanSecond();
        }
        #endregion

        #region TextBoxBackground
        /// <summary>
        /// Brush exposed for the control's text boxes, white by default; it has no change callback
        /// and takes no part in the time sync.
        /// </summary>
        public static readonly DependencyProperty TextBoxBackgroundProperty = DependencyProperty.Register("TextBoxBackground",
            typeof(Brush),
            typeof(UCTimePicker),
            new PropertyMetadata(
                Brushes.White));

        public Brush TextBoxBackground
        {
            get { return (Brush)GetValue(TextBoxBackgroundProperty); }
            set { SetValue(TextBoxBackgroundProperty, value); }
        }
        #endregion

        #region TimeSpan
        /// <summary>
        /// The second argument is the new TimeSpan value itself, not an EventArgs.
        /// </summary>
        public delegate void TimeSpanChangedEventHandler(object sender, TimeSpan e);

        public event TimeSpanChangedEventHandler TimeSpanChangedEvent;

        /// <summary>
        /// Sends the current TimeSpan to subscribers and does nothing if there are none. It is
        /// public, so callers can also raise it themselves.
        /// </summary>
        public void RaiseTimeSpanChangedEvent()
        {
            if (TimeSpanChangedEvent != null)
                TimeSpanChangedEvent(this, this.TimeSpan);
        }

        /// <summary>
        /// The combined value, default zero. Its callback first copies the parts into Hour, Minute
        /// and Second and only then raises TimeSpanChangedEvent, so handlers already see matching
        /// parts. WPF calls it only when the new value differs from the old one.
        /// </summary>
        public static readonly DependencyProperty TimeSpanProperty = DependencyProperty.Register("TimeSpan",
            typeof(TimeSpan),
            typeof(UCTimePicker),
            new PropertyMetadata(
                new TimeSpan(),
                OnTimeSpanPropertyChanged));

        public TimeSpan TimeSpan
        {
            get { return (TimeSpan)GetValue(TimeSpanProperty); }
            set { SetValue(TimeSpanProperty, value); }
        }
        

        private static void OnTimeSpanPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCTimePicker timePicker = (UCTimePicker)d;
            timePicker.RefreshHourMinuteSecond();
            timePicker.RaiseTimeSpanChangedEvent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Built from the three parts only, so it drops any days and fractions of a second that
        /// TimeSpan holds: a TimeSpan of 1.02:30:00 gives 02:30:00 here.
        /// </summary>
        public TimeSpan GetTimeSpan()
        {
            return new TimeSpan(this.Hour, this.Minute, this.Second);
        }

        /// <summary>
        /// Assigning Hour re-enters RefreshTimeSpanHour through its callback, which then finds
        /// TimeSpan.Hours already equal and stops; the comparisons keep each round trip to a single
        /// pass.
        /// </summary>
        private void RefreshHourMinuteSecond()
        {
            if (this.Hour != this.TimeSpan.Hours)
                this.Hour = this.TimeSpan.Hours;

            if (this.Minute != this.TimeSpan.Minutes)
                this.Minute = this.TimeSpan.Minutes;

            if (this.Second != this.TimeSpan.Seconds)
                this.Second = this.TimeSpan.Seconds;
        }

        /// <summary>
        /// The rebuild uses only hours, minutes and seconds, so days and milliseconds in TimeSpan
        /// are dropped. Example: Hour set to 25 makes TimeSpan 1.01:00:00. Its callback then sets
        /// Hour to 1, and this method finds 1 equal to 1 and stops.
        /// </summary>
        private void RefreshTimeSpanHour()
        {
            if (this.TimeSpan.Hours != this.Hour)
                this.TimeSpan = new TimeSpan(this.Hour, this.TimeSpan.Minutes, this.TimeSpan.Seconds);
        }

        /// <summary>
        /// Overflow carries over. Example: at 02:00:00, Minute set to 60 gives 03:00:00.
        /// RefreshHourMinuteSecond then sets Hour to 3 and Minute to 0.
        /// </summary>
        private void RefreshTimeSpanMinute()
        {
            if (this.TimeSpan.Minutes != this.Minute)
                this.TimeSpan = new TimeSpan(this.TimeSpan.Hours, this.Minute, this.TimeSpan.Seconds);
        }

        /// <summary>
        /// Same pattern for seconds. Example: at 00:00:00, Second set to 75 gives 00:01:15, which
        /// sets Minute to 1 and Second to 15.
        /// </summary>
        private void RefreshTimeSpanSecond()
        {
            if (this.TimeSpan.Seconds != this.Second)
                this.TimeSpan = new TimeSpan(this.TimeSpan.Hours, this.TimeSpan.Minutes, this.Second);
        }
        #endregion

        #region Methods

        #region _ButtonUp_Click(object sender, RoutedEventArgs e)
        /// <summary>
        /// Raises the number in the focused text box by one, up to 23 for hours and 59 for minutes
        /// and seconds. It changes only the box's Text.
        /// </summary>
        private void _ButtonUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the element that has focus within _GridTimePicker is not a TextBox, the click
                // does nothing.
                if (FocusManager.GetFocusedElement(this._GridTimePicker) is TextBox)
                {
                    TextBox KeyboardFocused = (TextBox)FocusManager.GetFocusedElement(this._GridTimePicker);
                    // Text that is not a number makes int.Parse throw; the empty catch below
                    // swallows it, so the click has no effect.
                    int Value = int.Parse(KeyboardFocused.Text);

                    // Chooses the limit by the box's Name; a box with any other name is parsed but
                    // left unchanged.
                    switch (KeyboardFocused.Name)
                    { 
                        case "_TBHour":
                            // An hour of 23 stays 23; there is no wrap to 0.
                            if (Value < 23)
                            {
                                KeyboardFocused.Text = (Value + 1).ToString();
                            }
                            break;
                        case "_TBMinute":
                        case "_TBSecond":
                            if (Value < 59)
                            {
                                KeyboardFocused.Text = (Value + 1).ToString();
                            }
                            break;
                    }

                    // Refocusing and selecting all means a typed digit replaces the stepped value.
                    KeyboardFocused.Focus();
                    KeyboardFocused.SelectAll();
                }
            }
            catch
            { }
        }
        #endregion

        #region _ButtonDown_Click(object sender, RoutedEventArgs e)
        /// <summary>
        /// Lowers the number in the focused text box by one, stopping at 0. One lower limit fits
        /// all three boxes, so there is no switch on the box name.
        /// </summary>
        private void _ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FocusManager.GetFocusedElement(this._GridTimePicker) is TextBox)
                {
                    TextBox KeyboardFocused = (TextBox)FocusManager.GetFocusedElement(this._GridTimePicker);
                    int Value = int.Parse(KeyboardFocused.Text);
                    if (Value > 0)
                    {
                        KeyboardFocused.Text = (Value - 1).ToString();
                    }
                    KeyboardFocused.SelectAll();
                    KeyboardFocused.Focus();
                }
            }
            catch
            { }
        }
        #endregion

        #region _TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        /// <summary>
        /// Filters keys before the text box acts on them. A digit goes through only if the text it
        /// would produce stays in range. Every other key is blocked except Left, Right, Backspace,
        /// Delete and Tab.
        /// </summary>
        private void _TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (KeyDictionary.Keys.Contains<Key>(e.Key))
                {
                    var Textbox = (TextBox)sender;

                    var CaretIndex = Textbox.CaretIndex;

                    var TextBoxValue = Textbox.Text;

                    // When text is selected, it is taken out of the predicted value, because a
                    // typed digit replaces the selection.
                    if (Textbox.SelectedText.Length > 0)
                    {
                        TextBoxValue = Textbox.Text.Replace(Textbox.SelectedText, "");
                    }


                    // Inserts the digit at the caret and parses the result. Example: hour box "2"
                    // with the caret at the end; key 5 gives 25, which is over 23, so the key is
                    // swallowed, while key 3 gives 23 and is typed.
                    var Value = int.Parse(TextBoxValue.Insert(CaretIndex, KeyDictionary[e.Key]));

                    switch (Textbox.Name)
                    {
                        case "_TBHour":
                            // Marking the event handled stops the digit from being typed; values
                            // inside the limit go through.
                            if(Value > 23)
                                e.Handled = true;
                            break;
                        case "_TBMinute":
                        case "_TBSecond":
                            if (Value > 59)
                                e.Handled = true;
                            break;
                    }
                }
                else
                {
                    // Tab stays allowed so focus can leave the box. Letters, Home, End, Enter and
                    // the like are swallowed.
                    if (e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Tab)
                    {
                        e.Handled = true;
                    }

                }
            }
            catch
            { 
            }
        }
        #endregion

        #region _TextBox_Copying(object sender, DataObjectCopyingEventArgs e)
        /// <summary>
        /// Cancels copying out of the boxes.
        /// </summary>
        private void _TextBox_Copying(object sender, DataObjectCopyingEventArgs e)
        {
            e.CancelCommand();
        }
        #endregion

        #region _TextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        /// <summary>
        /// Pasted text would skip the digit and range checks in PreviewKeyDown, so pasting is
        /// cancelled.
        /// </summary>
        private void _TextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
        }
        #endregion

        #region _TextBox_GotFocus(object sender, RoutedEventArgs e)
        /// <summary>
        /// With everything selected, the next digit replaces the whole value instead of being added
        /// to it.
        /// </summary>
        private void _TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var Textbox = (TextBox)sender;
            Textbox.SelectAll();
        }
        #endregion

        #region _TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        /// <summary>
        /// On the first click into an unfocused box, the click is marked handled and focus is set
        /// in code, so the mouse press does not place a caret and undo the select-all from
        /// GotFocus.
        /// </summary>
        private void _TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var Textbox = (TextBox)sender;

            if (!Textbox.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                Textbox.Focus();
            }
        }
        #endregion

        #region _TextBox_LostFocus(object sender, RoutedEventArgs e)
        private void _TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var Textbox = (TextBox)sender;

            // An emptied box gets 0 back, so the up and down buttons always have a number to
            // parse.
            if (Textbox.Text.Length == 0)
                Textbox.Text = "0";
        }
        #endregion

        #region _TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        private void _TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var Textbox = (TextBox)sender;

            // Same refill on loss of keyboard focus, which can happen while logical focus stays on
            // the box, for example when another window is activated.
            if (Textbox.Text.Length == 0)
                Textbox.Text = "0";
        }
        #endregion
        #endregion
    }
}
