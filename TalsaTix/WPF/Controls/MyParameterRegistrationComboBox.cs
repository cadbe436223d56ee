/*
 * This links a ComboBox to an AParameter by position. The stored text is parsed to preselect an
 * item, and each later selection writes its index back as text.
 */
using System.Windows.Controls;
using TalsaTix.Devices;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Combo box of a parameter's ComboBoxItems; the parameter's Value is the index chosen.
    /// </summary>
    public class MyParameterRegistrationComboBox : ComboBox, IParameterRegistrationControl
    {
        private AParameter _parameter;

        public void AddParameters(IParameters parameters, AParameter parameter)
        {
            _parameter = parameter;
            ItemsSource = parameter.ComboBoxItems;
            int index;
            // Parsing happens before the handler is attached, so loading never writes back. For
            // example, "2" selects the third item, and non-numeric text leaves nothing selected
            // (-1).
            SelectedIndex = int.TryParse(parameter.Value, out index) ? index : -1;
            IsEnabled = parameter.IsEditable || parameter.IsEnabled;
            SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                // A cleared selection (-1) leaves Value unchanged.
                if (SelectedIndex >= 0) _parameter.Value = SelectedIndex.ToString();
            };
        }
    }
}
