// Stand-in for Microsoft.Reporting.WinForms (the ReportViewer control of the Report Viewer
// runtime), which no package registry here serves. Only the members the display calls: a local
// report from an .rdlc path with named data sources, RefreshReport and RenderingComplete. It shows
// the report's title and each data source as a table instead of the laid-out report.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public ReportDataSource() { }

        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
        public ReportDataSource this[string name]
        {
            get { return this.FirstOrDefault(ds => ds.Name == name); }
        }
    }

    public class LocalReport
    {
        public string ReportPath { get; set; }
        public string DisplayName { get; set; }
        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();

        /// <summary>
        /// The data set names the .rdlc declares (its DataSets/DataSet Name attributes).
        /// </summary>
        public string[] GetDataSourceNames()
        {
            XDocument doc = XDocument.Load(ReportPath);
            return doc.Descendants().Where(e => e.Name.LocalName == "DataSet").Select(e => (string)e.Attribute("Name")).ToArray();
        }
    }

    public class RenderingCompleteEventArgs : EventArgs
    {
        public RenderingCompleteEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; private set; }
    }

    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);

    public class ReportViewer : UserControl
    {
        private readonly TabControl _tabs = new TabControl() { Dock = DockStyle.Fill };

        public ReportViewer()
        {
            Controls.Add(_tabs);
        }

        public LocalReport LocalReport { get; } = new LocalReport();

        public event RenderingCompleteEventHandler RenderingComplete;

        /// <summary>
        /// Checks that every data set of the report has a source of that name, then shows one table
        /// per data set.
        /// </summary>
        public void RefreshReport()
        {
            Exception error = null;
            _tabs.TabPages.Clear();
            try
            {
                if (!File.Exists(LocalReport.ReportPath))
                    throw new FileNotFoundException("A report definition is missing.", LocalReport.ReportPath);
                foreach (string name in LocalReport.GetDataSourceNames())
                {
                    ReportDataSource ds = LocalReport.DataSources[name];
                    if (ds == null)
                        throw new InvalidOperationException(string.Format("A data source instance has not been supplied for the data source '{0}'.", name));
                    TabPage page = new TabPage(name);
                    page.Controls.Add(new DataGridView() { Dock = DockStyle.Fill, ReadOnly = true, DataSource = new BindingSource() { DataSource = ds.Value as IEnumerable } });
                    _tabs.TabPages.Add(page);
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            RenderingComplete?.Invoke(this, new RenderingCompleteEventArgs(error));
        }
    }
}
