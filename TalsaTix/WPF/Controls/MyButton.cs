/*
 * Button subclass that adds nothing of its own; the icon buttons in this namespace derive from it.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyButton : Button
    {
        public MyButton()
            : base()
        {
        }
    }
}
