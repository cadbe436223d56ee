/*
 * Derives from DataGridTextColumn and adds no members; its constructor only calls the base
 * constructor.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyDataGridTextDateTimeColumn : DataGridTextColumn
    {
        public MyDataGridTextDateTimeColumn()
            : base()
        {
        }
    }
}
