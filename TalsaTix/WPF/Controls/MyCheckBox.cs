/*
 * CheckBox subclass that centers itself vertically in the space its parent gives it, so it lines
 * up with text beside it.
 */
using System.Windows.Controls;
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public class MyCheckBox : CheckBox
    {
        public MyCheckBox()
            : base()
        {
            this.VerticalAlignment = VerticalAlignment.Center;
            
        }
    }
}
