using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;

namespace Babilon.Display.Utils
{
    /// <summary>
    /// CSV export of report rows and grids: ';' separated, one line per row, header first, saved in
    /// code page 1250 like the CSV files the import reads.
    /// </summary>
    public class Utils
    {
        public const string CSV_SEPARATOR = ";";

        /// <summary>
        /// Rows that give their own values (ICSV); the header is every column's HeaderNev, in the
        /// dictionary's order, matching ListProperties one to one.
        /// </summary>
        public static void ExportCSV6(Dictionary<string, ColumnHeaderItem> listColumnHeaderItem, IEnumerable<ICSV> entities)
        {
            ExportCVS(listColumnHeaderItem.Values.Select(c => c.HeaderNev).ToList(), entities);
        }

        /// <summary>
        /// Any rows: the columns shown on the grid (IsOnGrid) are read from each row by their
        /// PropertyPath.
        /// </summary>
        public static void ExportCSV7(Dictionary<string, ColumnHeaderItem> listColumnHeaderItem, IEnumerable<object> entities)
        {
            List<ColumnHeaderItem> columns = listColumnHeaderItem.Values.Where(c => c.IsOnGrid).ToList();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join(CSV_SEPARATOR, columns.Select(c => c.HeaderNev)));
            if (entities != null)
                foreach (object item in entities)
                    sb.AppendLine(string.Join(CSV_SEPARATOR, columns.Select(c => _format(_getValue(item, c.PropertyPath), c.StringFormat))));
            exportCSV_SaveFile(sb.ToString());
        }

        /// <summary>
        /// The grid as shown: visible columns in display order, the rows of its current view.
        /// </summary>
        public static void ExportCSV8(DataGrid dataGrid)
        {
            List<DataGridColumn> columns = dataGrid.Columns.Where(c => c.Visibility == System.Windows.Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join(CSV_SEPARATOR, columns.Select(c => c.Header == null ? "" : c.Header.ToString())));
            foreach (object item in dataGrid.Items)
            {
                if (item == CollectionView.NewItemPlaceholder) continue;
                sb.AppendLine(string.Join(CSV_SEPARATOR, columns.Select(c => _cellText(c, item))));
            }
            exportCSV_SaveFile(sb.ToString());
        }

        public static void ExportCVS(DataGrid dataGrid)
        {
            ExportCSV8(dataGrid);
        }

        /// <summary>
        /// An empty header list writes no header line.
        /// </summary>
        public static void ExportCVS(List<string> listHeader, IEnumerable<ICSV> entities)
        {
            exportCSV_SaveFile(CreateCSV(listHeader, entities));
        }

        public static string CreateCSV(List<string> listHeader, IEnumerable<ICSV> entities)
        {
            StringBuilder sb = new StringBuilder();
            if (listHeader != null && listHeader.Count > 0)
                sb.AppendLine(string.Join(CSV_SEPARATOR, listHeader));
            if (entities != null)
                foreach (ICSV item in entities)
                    sb.AppendLine(string.Join(CSV_SEPARATOR, item.ListProperties()));
            return sb.ToString();
        }

        /// <summary>
        /// Asks for the file name and writes the text; a cancelled dialog writes nothing.
        /// </summary>
        public static void exportCSV_SaveFile(string csv)
        {
            System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
            save.Filter = "CSV File (.csv)|*.csv";
            save.DefaultExt = ".csv";
            save.FileName = string.Format("export_{0:yyyyMMdd_HHmmss}.csv", DateTime.Now);
            if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                WriteCSV(save.FileName, csv);
        }

        public static void WriteCSV(string fileName, string csv)
        {
            File.WriteAllText(fileName, csv, Encoding.GetEncoding(1250));
        }

        private static string _cellText(DataGridColumn column, object item)
        {
            DataGridBoundColumn bound = column as DataGridBoundColumn;
            Binding binding = bound == null ? null : bound.Binding as Binding;
            if (binding != null && binding.Path != null)
                return _format(_getValue(item, binding.Path.Path), binding.StringFormat);
            return _format(_getValue(item, column.SortMemberPath), null);
        }

        /// <summary>
        /// Follows a dotted property path ("Eszkoz.Nev"); "" or "." is the row itself.
        /// </summary>
        private static object _getValue(object item, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".") return item;
            object o = item;
            foreach (string name in path.Split('.'))
            {
                if (o == null) return null;
                var pi = o.GetType().GetProperty(name);
                if (pi != null) { o = pi.GetValue(o, null); continue; }
                var fi = o.GetType().GetField(name);
                if (fi == null) return null;
                o = fi.GetValue(o);
            }
            return o;
        }

        private static string _format(object value, string stringFormat)
        {
            if (value == null) return "";
            if (!string.IsNullOrEmpty(stringFormat))
                return stringFormat.Contains("{") ? string.Format(stringFormat, value) : string.Format("{0:" + stringFormat + "}", value);
            return value.ToString();
        }
    }
}

namespace Elvelor.Display.Utils
{
    /// <summary>
    /// The Elvelor pages call the same export under their own namespace.
    /// </summary>
    public class Utils : Babilon.Display.Utils.Utils
    {
    }
}
