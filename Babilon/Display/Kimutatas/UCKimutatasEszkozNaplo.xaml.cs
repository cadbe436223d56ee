/*
 * Shows a device's log records in a grid and a chart. The constructor sets up the inherited grid's
 * buttons and row selection. _init then fills the device and date filters, loads the saved column
 * settings by position and selects the chosen device. SetSelectedDevice must run before _init and
 * before any SQL is built, because both CreateSql overloads read _selectedDevice's data list to
 * add one select column per data item. The view button copies the dialog's result into the shared
 * settings and applies it through _refreshFromView, and Dispose writes the chart state back into
 * those settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Interfaces;
using TalsaTix.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Windows;
using System.Linq;
using System.Text;
using Babilon.Display.Controls;
using Elvelor.Display.Controls;
namespace Babilon.Display.Kimutatas
{
    public class UCKimutatasEszkozNaplo : UCGridViewInterface
    {
        // kiválasztott eszköz
        protected DBDevice _selectedDevice;

        /// <summary>
        /// Set only by _init, so the view button does nothing until _init has run.
        /// </summary>
        protected SettingsWindowBase _settings;

        /// <summary>
        /// Keyed by the column's position in the view's item list; each value is an element
        /// currently added to ucChart.
        /// </summary>
        protected Dictionary<int, ChartElement> _dictChartElement;

        public UCKimutatasEszkozNaplo()
            : base()
        {        
            this._ucName = "Eszköz napló";

            ucGV.IsRefreshVisible = true;
            ucGV.IsNewVisible = false;
            ucGV.IsEditVisible = false;
            ucGV.IsExportVisible = true;
            ucGV.IsDataPagerVisible = true;
            ucGV.IsExtraButton1Visible = true;
            ucGV.IsTimeIntervalSelectorVisible = true;
            ucGV.CBAutomaticRefreshFunctionId = DataSources.Instance.ProgramFunkcio.FejlesztoId;
            ucGV.ExtraButton1ToolTip = "Nézet";
            ucGV.ExtraButton1Source = new BitmapImage(new Uri(string.Format("/{0};component/Images/UCKezeles/View.png", Program.ProgramName), UriKind.Relative));
            ucGV.ExtraButton1Event += new UCGridView.ExtraButton1EventHandler(ucGV_ExtraButton1Event);

            // Created here so _refreshFromView and Dispose can use it even when no chart element
            // has been added yet.
            _dictChartElement = new Dictionary<int, ChartElement>();

            // ez kell hogy a sorok kijelölhetőek legyenek, a sorok kijelölésével együtt történik a rekord kiválasztása
            ucGV.dataGrid.SelectionUnit = DataGridSelectionUnit.CellOrRowHeader;
            ucGV.IsShowRowHeader = true;

            // Chart limits are not edited on the chart itself; they come only from the column
            // settings in _refreshFromView.
            this.ucChart.IsChartMinMaxEditable = false;    
        }

        public Dictionary<int, ChartElement> DictChartElement { get { return _dictChartElement; } }

        public virtual void _init(Dictionary<string, ColumnHeaderItem> _dictColumnHeaderItem, SettingsWindowBase settings)
        {            
            base._init(null);
            _settings = settings;
            
            // The indexer throws if there is no "Eszköz" header item, and the same holds for
            // "Dátum idő" below.
            ColumnHeaderItem item = _dictColumnHeaderItem["Eszköz"];
            // With a selected device the list is narrowed to own devices of the same type;
            // otherwise every own device is offered.
            if(_selectedDevice != null)
                item.MultiSelectComboBox.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(_selectedDevice.EszkozTipus.Id);
            else
                item.MultiSelectComboBox.ItemsSource = DataSources.Instance.SajatEszkozok.OC;

            _dictColumnHeaderItem["Dátum idő"].FilterDateTime = settings.FilterDateTime;

            List<ColumnHeaderItem> l = _dictColumnHeaderItem.Values.ToList();
            // Uses the smaller of the column count and the saved view count, so extra items on
            // either side are left unchanged; for example, 10 columns and 8 saved entries refresh
            // only the first 8.
            int count = l.Count;
            if (settings.SettingsWindowView.View.DataCount < count)
                count = settings.SettingsWindowView.View.DataCount;            
            for (int i = 0; i < count; i++)
            {
                // Matching is by index, so the saved view order must follow the dictionary's
                // enumeration order.
                l[i].RefreshFromXml(settings.SettingsWindowView.View[i]);
            }
            // The view now holds these same column objects, so later changes to its items reach
            // the grid's header items.
            settings.SettingsWindowView.View.ListViewItem = l;

            ucGV.ListColumnHeaderItem = _dictColumnHeaderItem;

            // ha van kiválasztott eszköz, akkor ezt állítja be legörölönek
            if (_selectedDevice != null)
            {
                // The first item whose id equals the device's id is selected; if none matches, the
                // selection stays as it was.
                foreach (IRekord eszkoz in item.MultiSelectComboBox.Items)
                {
                    if (eszkoz.GetId() == _selectedDevice.GetId())
                    {
                        item.MultiSelectComboBox.SelectedItem = eszkoz;
                        break;
                    }
                }
            }
            this.DataContext = this;
            // Choosing the first interval and then refreshing applies the initial date filter to
            // the grid.
            ucGV.cbTimeIntervalFilterSelector.SelectedIndex = 0;
            ucGV._refreshDateTimeFilter();
        }

        private void ucGV_ExtraButton1Event(object sender)
        {
            try
            {
                // The dialog opens only when both a device and settings are present.
                if (_selectedDevice != null)
                {
                    if (_settings != null)
                    {
                        WindowViews w = new WindowViews(_settings.SettingsWindowView, ucGV.IsTabItemChartVisible);                                                        
                        w.Owner = Application.Current.MainWindow;
                        w.ShowInTaskbar = false;
                        if (w.ShowDialog() == true)
                        {                            
                            // Copies the dialog's items back by index, up to the dialog's own
                            // DataCount.
                            for (int i = 0; i < w.View.DataCount; i++)
                            {
                                _settings.SettingsWindowView.View[i].Refresh(w.View[i]);
                            }
                            _refreshFromView(_settings.SettingsWindowView.View);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "ucGV_ExtraButton1Event", string.Format("Hiba a nézet gomb megnyomásakor!"));
            }
        }

        protected void _refreshFromView(View view)
        {
            try
            {                
                // pos follows the grid column index, so view item i controls
                // ucGV.dataGrid.Columns[i]; an index out of range is logged by the handler below.
                int pos = 0;
                foreach (ColumnHeaderItem cp in view.ListViewItem)
                {
                    if (cp.IsOnChart)
                    {
                        // An element is created only once per position; later calls update only
                        // its min/max settings, not its type or color.
                        if (!_dictChartElement.ContainsKey(pos))
                        {
                            ChartElement chartElement = new ChartElement(new ChartData(), cp.ChartViewType, cp.HeaderNev, cp.ChartColor);
                            chartElement.IsShowOnChart = cp.IsShowOnChart;
                            ucChart.AddChartElement(chartElement);                                                        
                            _dictChartElement.Add(pos, chartElement);
                        }
                        _dictChartElement[pos].ChartView.IsMinMaxYValue = cp.IsChartMinMax;
                        // When min/max is off, the old limits are kept but not applied, because
                        // IsMinMaxYValue is false.
                        if (cp.IsChartMinMax)
                        {
                            _dictChartElement[pos].ChartView.MinYValue = cp.ChartMin;
                            _dictChartElement[pos].ChartView.MaxYValue = cp.ChartMax;
                        }                        
                    }
                    else
                    {
                        // Removing the element from both the chart and the dictionary keeps the
                        // two in step.
                        if (_dictChartElement.ContainsKey(pos))
                        {
                            ucChart.RemoveChartElement(_dictChartElement[pos]);
                            _dictChartElement.Remove(pos);
                        }
                    }
                    // Grid visibility is set separately from the chart, so a column can appear on
                    // either, both or neither.
                    if (cp.IsOnGrid)
                    {
                        ucGV.dataGrid.Columns[pos].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ucGV.dataGrid.Columns[pos].Visibility = Visibility.Collapsed;
                    }
                    pos++;
                }                
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_refreshFromView", string.Format("Hiba az nézet frissítésekor!"));
            }
        }

        /// <summary>
        /// Only stores the device; it takes effect at the next _init or SQL build.
        /// </summary>
        public void SetSelectedDevice(DBDevice entity)
        {
            _selectedDevice = entity;
        }

        protected override string CreateSql()
        {
            StringBuilder sb = new StringBuilder();
            // Fixed log columns come first, then one extra column for each data item, named by
            // GetName.
            sb.Append(string.Format("select t1.id, t1.eszkoz_id, t1.sorszam, t1.log_tipus, t1.datum_ido, t1.read_index,  t1.adat_string, t1.naplo_file_id "));
            foreach (AData data in _selectedDevice.DataList.DictDatas)
            {
                sb.Append(string.Format(" , {0} ", data.GetName()));                
            }
            // _tableName and _whereClause come from the base class; rows are ordered by datum_ido.
            sb.Append(string.Format(" from {0} t1 where {1} order by t1.datum_ido", _tableName, _whereClause));
            return sb.ToString();
        }

        protected override string CreateSql(int count, int index)
        {
            StringBuilder sb = new StringBuilder();
            // Page query using "first count skip index"; for example, count 50 and index 100
            // return rows 101 to 150. Unlike the unpaged query it also joins eszkoz as t2.
            sb.Append(string.Format("select first {0} skip {1} t1.id, t1.eszkoz_id, t1.sorszam, t1.log_tipus, t1.datum_ido, t1.read_index,  t1.adat_string, t1.naplo_file_id ", count, index));
            foreach (AData data in _selectedDevice.DataList.DictDatas)
            {
                sb.Append(string.Format(" , {0} ", data.GetName()));
            }
            sb.Append(string.Format(" from {0} t1 inner join eszkoz t2 on (t1.eszkoz_id = t2.id) where {1} order by t1.datum_ido", _tableName, _whereClause));
            return sb.ToString();
        }

        public override void Dispose()
        {
            // elképzelhető hogy a desing miatt kivétel keletkezik
            try
            {
                // melyik mit jelenít meg, az elmentése

                int pos = 0;
                // Settings are matched to chart elements by header name rather than position, and
                // the first element with an equal name wins.
                foreach (ColumnHeaderItem cp in _settings.SettingsWindowView.View.ListViewItem)
                {
                    foreach (ChartElement chart in _dictChartElement.Values)
                    {
                        if (cp.HeaderNev == chart.Name)
                        {
                            cp.ChartViewType = (ChartViewType)chart.ChartViewType;
                            cp.ChartColor = chart.ChartViewColor;
                            cp.IsShowOnChart = chart.IsShowOnChart;
                            break;
                        }
                    }                    
                    pos++;
                }
                // base.Dispose runs only if the save loop above completes without an exception.
                base.Dispose();
            }
            catch (Exception ex)
            {

                // Exceptions here are logged without a message box.
                Program.LogException(ex, "Dispose", "");
            }
        }      
    }
}
