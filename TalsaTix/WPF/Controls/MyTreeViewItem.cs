/*
 * A TreeViewItem subclass that adds nothing to the base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyTreeViewItem : TreeViewItem
    {
        public MyTreeViewItem()
            : base()
        {
        }
    }
}
