/*
 * Derives from ComboBox and adds no members; the constructor only calls base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyComboBox : ComboBox
    {
        public MyComboBox()
            : base()
        {
        }
    }
}
