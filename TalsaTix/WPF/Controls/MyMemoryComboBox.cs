using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Editable combo box: the text typed in it can be picked again from its list.
    /// </summary>
    public class MyMemoryComboBox : ComboBox
    {
        public MyMemoryComboBox()
            : base()
        {
            IsEditable = true;
        }
    }
}
