using System.Windows;
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public partial class Chart : System.Windows.Controls.UserControl
    {
        
    }
}
