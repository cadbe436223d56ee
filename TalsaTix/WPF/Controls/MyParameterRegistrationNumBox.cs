/*
 * This number box two-way binds its Text to the parameter's Value, and every keystroke writes to
 * Value.
 */
using System.Windows.Data;
using TalsaTix.Devices;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Number box that edits one parameter's Value.
    /// </summary>
    public class MyParameterRegistrationNumBox : NumBox, IParameterRegistrationControl
    {
        public void AddParameters(IParameters parameters, AParameter parameter)
        {
            SetBinding(TextProperty, new Binding("Value") { Source = parameter, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            // The box is disabled only when the parameter is neither editable nor enabled.
            IsEnabled = parameter.IsEditable || parameter.IsEnabled;
        }
    }
}
