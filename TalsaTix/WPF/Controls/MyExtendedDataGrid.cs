/*
 * A DataGrid subclass whose constructor only calls the base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyExtendedDataGrid : DataGrid
    {
        public MyExtendedDataGrid()
            : base()
        {
        }
    }
}
