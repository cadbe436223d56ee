/*
 * This class builds a two-column row: a fixed-width label column and a star column for the editor.
 * AddParameters sizes the label by its line count. Only on the first call with no editor does it
 * create the editor that matches VisualType, let that editor bind itself to the parameter, and
 * place it in column 1. Later calls update only the label text, height and tool tip.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TalsaTix.Devices;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// One row of a settings page: the parameter's label and the control its VisualType asks for.
    /// </summary>
    public class MyParameterRegistrationGrid : Grid
    {
        /// <summary>
        /// These constants are protected so that subclasses lay out rows with the same sizes.
        /// </summary>
        protected const double LABEL_WIDTH = 250;
        protected const double ROW_HEIGHT = 30;

        protected AutoSizeTextBlock _label;
        protected IParameterRegistrationControl _control;

        public MyParameterRegistrationGrid()
            : base()
        {
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(LABEL_WIDTH) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            _label = new AutoSizeTextBlock() { FontFamily = new FontFamily("Calibri"), Foreground = Brushes.White, MaxFontSize = 16.0, MinFontSize = 6.0 };
            _label.ActWidth = LABEL_WIDTH;
            _label.ActHeight = ROW_HEIGHT;
            _label.SetValue(Grid.ColumnProperty, 0);
            Children.Add(_label);
        }

        public void AddParameters(IParameters parameters, AParameter parameter)
        {
            // The height grows 30 per line. For example, "a\nb" splits into 2 parts, giving 60.
            _label.ActHeight = parameter.LabelName.Split('\n').Length * ROW_HEIGHT;
            _label.MyText = parameter.LabelName;
            if (!string.IsNullOrEmpty(parameter.ToolTip)) _label.ToolTip = parameter.ToolTip;
            // This early return allows at most one editor per row, even if AddParameters is called
            // again.
            if (_control != null) return;

            switch (parameter.VisualType)
            {
                case VisualType.TextBox: _control = new MyParameterRegistrationTextBox(); break;
                case VisualType.NumBox: _control = new MyParameterRegistrationNumBox(); break;
                case VisualType.ComboBox: _control = new MyParameterRegistrationComboBox(); break;
                case VisualType.CheckBox: _control = new MyParameterRegistrationCheckBox(); break;
                // Any VisualType not listed falls back to a text box, so every row gets an editor.
                default: _control = new MyParameterRegistrationTextBox(); break;
            }
            // The editor binds to the parameter before it joins the visual tree.
            _control.AddParameters(parameters, parameter);
            (_control as FrameworkElement).SetValue(Grid.ColumnProperty, 1);
            (_control as FrameworkElement).Margin = new Thickness(2);
            if (!string.IsNullOrEmpty(parameter.ValueToolTip)) (_control as FrameworkElement).ToolTip = parameter.ValueToolTip;
            Children.Add(_control as FrameworkElement);
        }
    }
}
