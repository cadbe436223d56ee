/*
 * ToggleButton subclass with no added behavior; the filter and pop-up toggle buttons derive from
 * it.
 */
using System.Windows.Controls.Primitives;

namespace TalsaTix.WPF.Controls
{
    public class MyToggleButton : ToggleButton
    {
        public MyToggleButton()
            : base()
        {
        }
    }
}
