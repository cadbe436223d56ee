/*
 * MyLabel that keeps Calibri at size 16 but replaces the white text color set by MyLabel with
 * black.
 */
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public class MyToolTipLabel : MyLabel
    {
        public MyToolTipLabel()
            : base()
        {
            this.Foreground = Brushes.Black;
        }
    }
}
