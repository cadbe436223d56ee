/*
 * Sets up a report window derived from MyWindow. The constructor builds the content defined in
 * XAML, then sets a fixed title. It then subscribes Window_Loaded to the Loaded event, so that
 * handler runs once the window has been laid out and shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Controls;

using TalsaTix.DatabaseManager;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using Microsoft.Reporting.WinForms;
using Babilon;
using TalsaTix.DatabaseManager.Entities;
using DataRow = System.Data.DataRow;
using DataTable = System.Data.DataTable;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxWindow = TalsaTix.WPF.Windows.MessageBoxWindow;
using MessageBoxResult = System.Windows.MessageBoxResult;
using System.Windows.Forms;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowFejlesztoReport.xaml
    /// </summary>
    public partial class WindowFejlesztoReport : MyWindow
    {

        public WindowFejlesztoReport()
        {
            InitializeComponent();
            // String.Format with no arguments returns the text unchanged, because it contains no
            // placeholders; a brace in it would make the call throw.
            Title = String.Format("Fejlesztői Report");
            // Subscribing here rather than in XAML means the handler is attached only after
            // InitializeComponent has run.
            Loaded += new RoutedEventHandler(Window_Loaded);
        }

        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {

        }

        private void reportViewer_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {

        }

    }
}
