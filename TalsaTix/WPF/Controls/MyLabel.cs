/*
 * Label with a default text look: Calibri at size 16 in white. Subclasses can change any of these
 * after the base constructor has run.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public class MyLabel : Label
    {
        public MyLabel()
            : base()
        {
            this.FontSize = 16;
            this.FontFamily = new FontFamily("Calibri");
            this.Foreground = Brushes.White;
        }
    }
}
