using TalsaTix.Devices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
	/// <summary>
	/// The notification row of MyErtesitesParameterWOSmsRegistrationGrid with one more check box
	/// in column 3: SMS, bound to the parameter's IsSMS as the e-mail box is to IsEmail.
	/// </summary>
	public class MyErtesitesParameterRegistrationGrid : MyErtesitesParameterWOSmsRegistrationGrid
	{
		private MyRegistrationCheckBox _cbSms;

		public new void AddParameters(IParameters parameters, AParameter parameter)
		{
			base.AddParameters(parameters, parameter);
			ParameterErtesites pe = parameter as ParameterErtesites;
			if (this._cbSms == null && pe != null)
			{
				this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
				this._cbSms = new MyRegistrationCheckBox()
				{
					VerticalAlignment = System.Windows.VerticalAlignment.Center,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
					Margin = new Thickness(1),
				};
				this._cbSms.SetValue(Grid.ColumnProperty, 3);
				this._cbSms.SetBinding(MyRegistrationCheckBox.IsCheckedProperty, new Binding("IsSMS") { Source = parameter });
				this._cbSms.OriginalValue = pe.IsSMSOriginal;
				this.Children.Add(this._cbSms);
			}
		}
	}
}
