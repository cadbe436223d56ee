/*
 * Builds one row of a three-column settings grid. The first column holds a shrinking text label,
 * the second a parameter editor, and the third a registration check box bound to the parameter's
 * IsEmail property. The constructor lays out the columns and the label. AddParameters fills them
 * from a single parameter, but it creates the controls only on the first call that yields an
 * editor.
 */
using TalsaTix.Devices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
	public class MyErtesitesParameterWOSmsRegistrationGrid : MyGrid
	{
		/// <summary>
		/// This is the height of one text line, and the label's height is a multiple of it.
		/// </summary>
		private const double ROW_HEIGHT = 30.0;
        private const double LABEL_WIDTH = 300;
        private const double COLUMN_2_WIDTH = 100;
		private ColumnDefinition _cd1;
		private ColumnDefinition _cd2;
        private ColumnDefinition _cd3;
        private AutoSizeTextBlock _label;
		private IParameterRegistrationControl _control;
		public MyErtesitesParameterWOSmsRegistrationGrid()
		{
			this._cd1 = new ColumnDefinition();
			// The Auto width lets the label column fit its content, while the other two columns
			// stay fixed at COLUMN_2_WIDTH each.
			this._cd1.Width = new GridLength(1, GridUnitType.Auto);
			this._cd2 = new ColumnDefinition();
			this._cd2.Width = new GridLength(COLUMN_2_WIDTH);
            this._cd3 = new ColumnDefinition();
            this._cd3.Width = new GridLength(COLUMN_2_WIDTH);

			this.ColumnDefinitions.Add(this._cd1);
			this.ColumnDefinitions.Add(this._cd2);
            this.ColumnDefinitions.Add(this._cd3);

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
            // Tooltips on this row stay visible for up to 60000 ms, or one minute.
            ToolTipService.SetShowDuration(this, 60000);
		}

		public void AddParameters(IParameters parameters, AParameter parameter)
		{
            // Splitting on "\n" counts the label's lines, so "A\nB" gives 2 lines and a label
            // height of 2 × 30 = 60. Text with no newline still gives one element, so the height
            // is 30.
            string[] sourceArray = parameter.LabelName.Split(new string[] { "\n" }, System.StringSplitOptions.None);
			this._label.ActHeight = sourceArray.Length * ROW_HEIGHT;
			this._label.MyText = parameter.LabelName;
			if (!string.IsNullOrEmpty(parameter.ToolTip))
				this._label.ToolTip = (parameter.ToolTip);
			// The label text and tooltip are refreshed on every call, but the editor and email box
			// are added only once, so later calls neither replace nor rebind them.
			if (this._control == null)
			{
				switch (parameter.VisualType)
				{
					// Only CheckBox produces an editor. Any other VisualType leaves _control null,
					// so nothing is added and a later call can try again.
					case VisualType.CheckBox:
						this._control = new MyParameterRegistrationCheckBox()
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        };
						break;
				}
                if (this._control != null)
                {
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
                    // The source is set to the parameter object itself, so the binding does not
                    // depend on the grid's DataContext.
                    Binding bind = new Binding("IsEmail") { Source = parameter };
                    cb.SetBinding(MyRegistrationCheckBox.IsCheckedProperty, bind);
                    // OriginalValue is set from IsEmailOriginal on the parameter, read as a
                    // ParameterErtesites, alongside the live IsEmail binding.
                    cb.OriginalValue = ((parameter as ParameterErtesites).IsEmailOriginal);
                    this.Children.Add(cb);
                }
			}
		}
	}
}
