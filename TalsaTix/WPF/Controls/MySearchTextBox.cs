/*
 * A TextBox subclass whose constructor only calls the base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MySearchTextBox : TextBox
    {
        public MySearchTextBox()
            : base()
        {
        }
    }
}
