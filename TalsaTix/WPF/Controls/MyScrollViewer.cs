/*
 * A ScrollViewer subclass that adds nothing to the base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyScrollViewer : ScrollViewer
    {
        public MyScrollViewer()
            : base()
        {
        }
    }
}
