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

        // Name of the field as the page's XAML calls it (e.g. "minimum vezetett nap").
        public string UcName { get; set; }
    }
}
