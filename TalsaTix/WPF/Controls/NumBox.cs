/*
 * A TextBox for whole numbers whose Text is bound to its own Value property, which Min and Max
 * limit. Key presses are filtered before the TextBox handles them. Digits pass only when the
 * resulting text parses as a long, and a minus sign only at the start when Min is negative.
 * Navigation, editing and copy/paste keys also pass. A typed number outside the range is shown in
 * red but kept; when focus leaves, the text is clamped to the range or reset to Min.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;

// A név konfliktusok eliklerülése érdekében minden custom controlt saját "talsatix.wpf.Controls" névtérben kell tárolni.
// xmlns:local="clr-namespace:TalsaTix.WPF.Controls;assembly=QuarinorLib"

namespace TalsaTix.WPF.Controls
{
    public class NumBox : TextBox
    {
        // Min, max és Value alap méretének beállítása.
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(long), typeof(NumBox), new PropertyMetadata(long.MinValue));
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(long), typeof(NumBox), new PropertyMetadata(long.MaxValue));
        /// <summary>
        /// Binds two-way by default, so a binding set on Value from outside also receives the
        /// number typed here.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(long), typeof(NumBox), new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        // Key dictionaryben van definiálva, hogy mely KeyEventA-ket mely értelmezni szeretnénk
        private Dictionary<Key, string> KeyDictionary = new Dictionary<Key, string>()
        {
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

        public NumBox()
        {
            // A szövegdobozt annyira szeretnénk, hogy függőlegesen középre legyen igazgatott
            VerticalContentAlignment = VerticalAlignment.Center;

            // Az Event handlerek hozzáadása
            PreviewKeyDown += _NumBox_PreviewKeyDown;
            LostFocus += _NumBox_LostFocus;

            // A TextBoxban megadott érték egyenertekű a Value property-ként megkapottal.
            var binding = new Binding("Value");
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            SetBinding(TextBox.TextProperty, binding);
        }

        #region Properties

        public long Min
        {
            get { return (long)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public long Max
        {
            get { return (long)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public long Value
        {
            get
            {
                // Reading the property clamps the stored value and writes the clamped number back,
                // which also updates Text through the binding; with Max 10, a stored 15 reads as
                // 10. The binding reads the dependency property directly and does not pass through
                // this getter.
                long value = (long)GetValue(ValueProperty);

                if (value > Max)
                {
                    SetValue(ValueProperty, Max);
                    return Max;
                }
                else if (value < Min)
                {
                    SetValue(ValueProperty, Min);
                    return Min;
                }
                else
                    return value;
            }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        private void _NumBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox sendertextbox = (TextBox)sender;
            // Ha a billentyűzeten lenyomot gomb szám, akkor vizsgálat lefuttatása
            if (KeyDictionary.Keys.Contains(e.Key))
            {
                var oldcaretposition = sendertextbox.CaretIndex;
                // Builds the text as it would be after the key: a selection is removed first and
                // the digit goes in at the caret, so "12" with the caret at 1 and key 5 gives
                // "152".
                string stringafterinput = sendertextbox.Text;

                if (sendertextbox.SelectedText.Length > 0)
                {
                    // Removes the selection and puts the insert point at its start.
                    stringafterinput = sendertextbox.Text.Remove(sendertextbox.SelectionStart, sendertextbox.SelectionLength);
                    oldcaretposition = sendertextbox.SelectionStart;
                }
                long parsednumber;
                string temps = stringafterinput.Insert(oldcaretposition, KeyDictionary[e.Key]);
                // This fails when the result does not fit in a long or the text holds other
                // characters, and then the key is dropped.
                if (long.TryParse(temps, out parsednumber))
                {
                    Foreground = Brushes.Black;
                    if (parsednumber > Max)
                    {
                        Foreground = Brushes.Red;
                    }
                    if (parsednumber < Min)
                    {
                        Foreground = Brushes.Red;

                    }
                    // A zero that leaves the number unchanged is dropped, which stops leading
                    // zeros: "5" with the caret at 0 would give "05", which equals 5. On empty
                    // text, the old value does not parse, so a single zero is allowed.
                    if (KeyDictionary[e.Key] == "0")
                    {
                        long xd;
                        if (long.TryParse(sendertextbox.Text, out xd))
                        {
                            if (xd == parsednumber)
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                // These keys move or edit within the text and pass unchecked, so deleting can
                // leave an empty or out-of-range text for LostFocus to correct.
                if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Back ||
                    e.Key == Key.Delete || e.Key == Key.Tab || e.Key == Key.Home ||
                    e.Key == Key.Home || e.Key == Key.End)
                {
                    return;
                }
                else if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
                {
                    // Ceck to see if there is already one "-" And allow only if current value in positve
                    if (sendertextbox.CaretIndex == 0 && Min < 0 && !sendertextbox.Text.Contains('-'))
                    {
                        return;
                    }
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else if (e.Key == Key.C && Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    return;
                }
                else if (e.Key == Key.V && Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    // Copy and paste with the left Ctrl key pass through; pasted text is not
                    // checked here, only later by LostFocus.
                    return;
                }
                else
                {
                    // Every other key is dropped, including letters, space and the decimal point.
                    e.Handled = true;
                    return;
                }
            }
        }

        private void _NumBox_Copying(object sender, DataObjectCopyingEventArgs e)
        {
            e.CancelCommand();
        }


        private void _NumBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
        }


        /// <summary>
        /// Resets the red colour and settles the text. Empty text, or text that is not a long,
        /// becomes Min, and a number outside the range becomes the nearer limit: with Min 1 and Max
        /// 99, "150" becomes "99". With the default Min, empty text becomes long.MinValue.
        /// </summary>
        private void _NumBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox sendertextbox = (TextBox)sender;
            Foreground = Brushes.Black;
            if (sendertextbox.Text.Length == 0)
                sendertextbox.Text = Min.ToString();
            else
            {
                string temps = sendertextbox.Text;
                long parsednumber;
                if (long.TryParse(temps, out parsednumber))
                {
                    if (parsednumber > Max)
                    {
                        Text = Max.ToString();
                        return;
                    }
                    else if (parsednumber < Min)
                    {
                        Text = Min.ToString();
                    }
                }
                else
                    sendertextbox.Text = Min.ToString();
                
            }
                
        }
    }
}
