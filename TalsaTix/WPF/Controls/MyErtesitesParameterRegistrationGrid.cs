using TalsaTix.Devices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
	/// <summary>
	/// One notification row of the device settings window (WindowEszkozBeallitasBase, tab "Értesítés"):
	/// the label, the parameter's check box and, under the tab's "SMS" header, the SMS check box bound
	/// to ParameterErtesites.IsSMS. MyErtesitesParameterWOSmsRegistrationGrid is the same row with the
	/// e-mail box in place of the SMS box.
	/// </summary>
	public class MyErtesitesParameterRegistrationGrid : MyGrid
	{
		private const double ROW_HEIGHT = 30.0;
		private const double LABEL_WIDTH = 300;
		private const double COLUMN_2_WIDTH = 100;
		private AutoSizeTextBlock _label;
		private IParameterRegistrationControl _control;

		public MyErtesitesParameterRegistrationGrid()
		{
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(COLUMN_2_WIDTH) });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(COLUMN_2_WIDTH) });

			this._label = new AutoSizeTextBlock()
			{
				IsHorizontalAlignCenter = false,
				FontFamily = new FontFamily("Calibri"),
				Foreground = Brushes.White,
				MaxFontSize = 16.0,
				MinFontSize = 6.0,
				Padding = new Thickness(0),
				Margin = new Thickness(0),
			};
			this._label.ActWidth = LABEL_WIDTH;
			this._label.ActHeight = ROW_HEIGHT;
			this._label.SetValue(Grid.ColumnProperty, 0);
			this.Children.Add(this._label);
			ToolTipService.SetShowDuration(this, 60000);
		}

		/// <summary>
		/// Adds one row to grid for each visible, enabled notification of the parameters' group 2, each before the
		/// grid's closing star row, as WindowEszkozBeallitasBase._addErtesitesParameter places them (the tab
		/// "Értesítések" of the Patrol and Kullancs3 settings windows).
		/// </summary>
		public static void AddErtesitesGroup(Grid grid, IParameters parameters)
		{
			foreach (AParameter ap in parameters.GetParameterGroup(2).Values)
			{
				if (!ap.IsVisible || !ap.IsEnabled)
					continue;
				MyErtesitesParameterRegistrationGrid mprg = new MyErtesitesParameterRegistrationGrid();
				mprg.AddParameters(parameters, ap);
				grid.RowDefinitions.Insert(0, new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				mprg.SetValue(Grid.RowProperty, grid.RowDefinitions.Count - 2);
				grid.Children.Add(mprg);
			}
		}

		public void AddParameters(IParameters parameters, AParameter parameter)
		{
			string[] sourceArray = parameter.LabelName.Split(new string[] { "\n" }, System.StringSplitOptions.None);
			this._label.ActHeight = sourceArray.Length * ROW_HEIGHT;
			this._label.MyText = parameter.LabelName;
			if (!string.IsNullOrEmpty(parameter.ToolTip))
				this._label.ToolTip = (parameter.ToolTip);
			if (this._control == null && parameter.VisualType == VisualType.CheckBox)
			{
				this._control = new MyParameterRegistrationCheckBox() { HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
				this._control.AddParameters(parameters, parameter);
				(this._control as FrameworkElement).SetValue(Grid.ColumnProperty, 1);
				this.Children.Add(this._control as FrameworkElement);
				if (!string.IsNullOrEmpty(parameter.ValueToolTip))
					(this._control as FrameworkElement).ToolTip = (parameter.ValueToolTip);
				MyRegistrationCheckBox cb = new MyRegistrationCheckBox()
				{
					VerticalAlignment = System.Windows.VerticalAlignment.Center,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
					Margin = new Thickness(1),
				};
				cb.SetValue(Grid.ColumnProperty, 2);
				cb.SetBinding(MyRegistrationCheckBox.IsCheckedProperty, new Binding("IsSMS") { Source = parameter });
				cb.OriginalValue = ((parameter as ParameterErtesites).IsSMSOriginal);
				this.Children.Add(cb);
			}
		}
	}
}
