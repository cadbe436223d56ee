/*
 * Sets up a report window derived from MyWindow. Its constructor builds the XAML content and sets
 * a fixed title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Babilon;
using Babilon.Display.Controls;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;


namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowReportTeszt.xaml
    /// </summary>
    public partial class WindowReportTeszt : MyWindow
    {


        public WindowReportTeszt()
        {
            InitializeComponent();
            // With no placeholders in it, the format string is returned as it stands.
            Title = String.Format("Riport");
        }

        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
        }



        private void _customizeToolbar()
        {
        }

    }
}
