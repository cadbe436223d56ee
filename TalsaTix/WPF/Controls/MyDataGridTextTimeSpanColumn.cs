/*
 * A DataGridTextColumn subclass that adds nothing and only calls the base constructor.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyDataGridTextTimeSpanColumn : DataGridTextColumn
    {
        public MyDataGridTextTimeSpanColumn()
            : base()
        {
        }
    }
}
