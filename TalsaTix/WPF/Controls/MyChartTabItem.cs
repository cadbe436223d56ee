/*
 * Derives from MyTabItem and adds no members; the constructor only calls base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyChartTabItem : MyTabItem
    {
        public MyChartTabItem()
            : base()
        {
        }
    }
}
