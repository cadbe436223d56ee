using System.Windows.Controls;
using TalsaTix.Devices;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Check box of a parameter whose Value is "1" (on) or "0" (off).
    /// </summary>
    public class MyParameterRegistrationCheckBox : CheckBox, IParameterRegistrationControl
    {
        private AParameter _parameter;

        public void AddParameters(IParameters parameters, AParameter parameter)
        {
            _parameter = parameter;
            IsChecked = parameter.Value == "1";
            IsEnabled = parameter.IsEditable || parameter.IsEnabled;
            Checked += delegate { _parameter.Value = "1"; };
            Unchecked += delegate { _parameter.Value = "0"; };
        }
    }
}
