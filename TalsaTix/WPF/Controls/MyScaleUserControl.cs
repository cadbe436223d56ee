using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// User control of the library's "My" family; WindowEszkozTelepites binds the channel tiles'
    /// DataContext through it.
    /// </summary>
    public class MyScaleUserControl : UserControl
    {
    }
}
