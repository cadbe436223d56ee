using System.Windows.Controls;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// One device structure on the structure window; its DataContext is the Structure, and the
    /// grid edits the structure's data items in place.
    /// </summary>
    public partial class UCStructure : UserControl
    {
        public UCStructure()
        {
            InitializeComponent();
        }
    }
}
