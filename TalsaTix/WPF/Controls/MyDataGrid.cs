/*
 * Derives from DataGrid and adds no members; the constructor only calls base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyDataGrid : DataGrid
    {
        public MyDataGrid()
            : base()
        {
        }
    }
}
