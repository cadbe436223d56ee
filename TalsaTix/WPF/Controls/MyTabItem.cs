/*
 * A TabItem subclass whose constructor only calls the base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyTabItem : TabItem
    {
        public MyTabItem()
            : base()
        {
        }
    }
}
