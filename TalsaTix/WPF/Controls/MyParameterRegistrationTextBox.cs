/*
 * This text box two-way binds its Text to the parameter's Value, updating on each keystroke.
 */
using System.Windows.Controls;
using System.Windows.Data;
using TalsaTix.Devices;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Text box that edits one parameter's Value.
    /// </summary>
    public class MyParameterRegistrationTextBox : TextBox, IParameterRegistrationControl
    {
        public void AddParameters(IParameters parameters, AParameter parameter)
        {
            // Because of the PropertyChanged trigger, Value changes while the user types, not when
            // focus is lost.
            SetBinding(TextProperty, new Binding("Value") { Source = parameter, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            IsEnabled = parameter.IsEditable || parameter.IsEnabled;
        }
    }
}
