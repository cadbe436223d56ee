/*
 * Window styled with the ViewBoxWindowStyleWithoutMinimize resource that can size itself in
 * proportion to the main window.
 */
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public class MyScaleWindow : MyWindow
    {
        /// <summary>
        /// Size at the 1280 by 720 reference; derived classes set these before calling InitSize.
        /// </summary>
        protected double DesiredWidth;
        protected double DesiredHeight;

        public MyScaleWindow() : base()
        {
            this.Style = (Style)this.FindResource("ViewBoxWindowStyleWithoutMinimize");
        }

        /// <summary>
        /// Scales the desired size by the main window's actual size over the 1280 by 720 reference.
        /// Example: a desired 640 by 360 with the main window at 1920 by 1080 gives 960 by 540.
        /// Before the main window is laid out its actual size is 0, so the result is 0.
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
