using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Adds nothing to TextBox. Implicit TextBox styles do not reach it.
    /// </summary>
    public class MyTextBox : TextBox
    {
        public MyTextBox()
            : base()
        {
        }
    }
}
