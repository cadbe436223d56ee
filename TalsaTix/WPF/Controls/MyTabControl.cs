/*
 * A TabControl subclass that adds nothing to the base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyTabControl : TabControl
    {
        public MyTabControl()
            : base()
        {
        }
    }
}
