/*
 * A Popup subclass whose constructor only calls the base.
 */
using System.Windows.Controls.Primitives;

namespace TalsaTix.WPF.Controls
{
    public class MyPopup : Popup
    {
        public MyPopup()
            : base()
        {
        }
    }
}
