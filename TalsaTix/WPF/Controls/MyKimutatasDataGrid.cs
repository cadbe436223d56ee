using System.Linq;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Report grid that keeps its column order and widths in Settings: setting Settings applies
    /// them to the columns by header, SaveSettings writes the current ones back. A report XAML that
    /// names no columns gets them generated from its rows (DataGrid's default); those that name
    /// theirs turn that off.
    /// </summary>
    public class MyKimutatasDataGrid : DataGrid
    {
        private DataGridSettings _settings;

        public MyKimutatasDataGrid()
            : base()
        {
            IsReadOnly = true;
        }

        public DataGridSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                if (_settings == null || _settings.ListDataGridSettingsItem == null) return;
                foreach (DataGridSettingsItem item in _settings.ListDataGridSettingsItem)
                {
                    DataGridColumn column = Columns.FirstOrDefault(c => c.Header != null && c.Header.ToString() == item.ColumnName);
                    if (column == null) continue;
                    if (item.DisplayIndex >= 0 && item.DisplayIndex < Columns.Count) column.DisplayIndex = item.DisplayIndex;
                    if (item.ColumnWidth > 0) column.Width = item.ColumnWidth;
                }
            }
        }

        public void SaveSettings()
        {
            if (_settings == null) _settings = new DataGridSettings();
            foreach (DataGridColumn column in Columns)
            {
                if (column.Header == null) continue;
                _settings.RefreshItem(column.Header.ToString(), column.DisplayIndex, column.ActualWidth);
            }
        }
    }
}
