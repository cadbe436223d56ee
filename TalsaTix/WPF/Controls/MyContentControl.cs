/*
 * Derives from ContentControl and adds no members; the constructor only calls base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyContentControl : ContentControl
    {
        public MyContentControl()
            : base()
        {
        }
    }
}
