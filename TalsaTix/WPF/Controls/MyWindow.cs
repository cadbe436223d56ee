/*
 * Base window that sets its icon from Images/ProgramIcon.png. The path is resolved against the
 * base URI of Application.Current.MainWindow, so that window is read every time a MyWindow is
 * constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using System.Windows.Automation;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;

namespace TalsaTix.WPF.Controls
{
    public class MyWindow : Window
    {
        public MyWindow()
            : base()
        {
            Icon = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/ProgramIcon.png"));
        }
    }
}
