/*
 * A DataGrid subclass with no behaviour beyond the base constructor.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyKezelesDataGrid : DataGrid
    {
        public MyKezelesDataGrid()
            : base()
        {
        }
    }
}
