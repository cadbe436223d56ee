/*
 * Adds CellAlignmentX to a DataGridTextColumn and applies it through a TextBlock ElementStyle.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyDataGridTextColumn : DataGridTextColumn
    {
        public MyDataGridTextColumn()
            : base()
        {
        }

        /// <summary>
        /// Horizontal alignment of the cell text (e.g. Right for numbers).
        /// </summary>
        public HorizontalAlignment CellAlignmentX
        {
            get { return _cellAlignmentX; }
            set
            {
                _cellAlignmentX = value;
                // Each set replaces ElementStyle with a new style that holds only this setter, so
                // an earlier ElementStyle is lost. The Left default is stored only in the field
                // until the first set.
                Style style = new Style(typeof(TextBlock));
                style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, value));
                ElementStyle = style;
            }
        }
        private HorizontalAlignment _cellAlignmentX = HorizontalAlignment.Left;
    }
}
