/*
 * WrapPanel subclass with no added behavior; its constructor only calls the base constructor.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyWrapPanel : WrapPanel
    {
        public MyWrapPanel()
            : base()
        {
        }
    }
}
