/*
 * Derives from DataGridTextColumn and adds no members; the constructor only calls base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class BoolDataGridTextColumn : DataGridTextColumn
    {
        public BoolDataGridTextColumn()
            : base()
        {
        }
    }
}
