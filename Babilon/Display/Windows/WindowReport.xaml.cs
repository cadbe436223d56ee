using System;
using System.Windows;
using Babilon.Display.Regisztracio;
using Microsoft.Reporting.WinForms;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Shows a local report (.rdlc) with the data sources added before Init. Saving asks for the
    /// company (Ceg) and returns true, so the caller registers the document with it.
    /// </summary>
    public partial class WindowReport : MyWindow
    {
        private const string WINDOW_NAME = "Riport";

        public WindowReport()
        {
            InitializeComponent();
            ucEditButtons.IsDeleteVisible = false;
        }

        /// <summary>
        /// The company chosen on save; null until then.
        /// </summary>
        public DBCeg Ceg { get; private set; }

        public void AddDataSource(ReportDataSource dataSource)
        {
            reportViewer.LocalReport.DataSources.Add(dataSource);
        }

        public void Init(string reportPath)
        {
            reportViewer.LocalReport.ReportPath = reportPath;
            reportViewer.RefreshReport();
        }

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowCegValaszto win = new WindowCegValaszto();
                win.Owner = this;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (win.ShowDialog() != true || win.Ceg == null) return;
                Ceg = win.Ceg;
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "save_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
