/*
 * Window styled with the ViewBoxToolWindowStyle resource that can size itself in proportion to the
 * main window.
 */
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public class MyToolScaleWindow : MyWindow
    {
        /// <summary>
        /// Size at the 1280 by 720 reference; derived classes set these before calling InitSize.
        /// </summary>
        protected double DesiredWidth;
        protected double DesiredHeight;

        public MyToolScaleWindow()
            : base()
        {
            this.Style = (Style)this.FindResource("ViewBoxToolWindowStyle");
        }

        /// <summary>
        /// Scales the desired size by the main window's actual size over the 1280 by 720 reference.
        /// Example: a desired 400 by 300 with the main window at 2560 by 1440 gives 800 by 600. The
        /// window is then centered on its owner.
        /// </summary>
        protected void InitSize()
        {
            double ow = Application.Current.MainWindow.ActualWidth;
            double oh = Application.Current.MainWindow.ActualHeight;

            this.Width = DesiredWidth * (ow / 1280);
            this.Height = DesiredHeight * (oh / 720);

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

    }
}
