/*
 * Fixed 32 by 32 button showing a reload icon, loaded through a pack URI from the Babilon.Display
 * assembly and stretched to fill the button, with a tooltip.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TalsaTix.WPF.Controls
{
    public class MyRefreshButton : MyButton
    {
        public MyRefreshButton()
            : base()
        {
            this.Content = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Babilon.Display;component/Images/UCKezeles/Reload.png")),
                Stretch = System.Windows.Media.Stretch.Fill
            };

            // A margin of 3 on the left and right and 0 on top and bottom leaves 6 units between
            // two such buttons placed side by side.
            this.Margin = new Thickness(3, 0, 3, 0);
            this.Width = 32;
            this.Height = 32;
            this.ToolTip = "Frissítés";
        }
    }
}
