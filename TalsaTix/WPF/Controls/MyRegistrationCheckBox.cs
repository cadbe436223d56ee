using System.Windows.Controls;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Check box that shows when it differs from OriginalValue (the value it was loaded with).
    /// </summary>
    public class MyRegistrationCheckBox : CheckBox
    {
        public bool OriginalValue { get; set; }

        protected override void OnChecked(System.Windows.RoutedEventArgs e)
        {
            base.OnChecked(e);
            _mark();
        }

        protected override void OnUnchecked(System.Windows.RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            _mark();
        }

        private void _mark()
        {
            Background = (IsChecked == true) != OriginalValue ? Brushes.Orange : null;
        }
    }
}
