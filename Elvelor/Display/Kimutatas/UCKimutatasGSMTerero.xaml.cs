/*
 * Shows one device's GSM signal strength over a date range, both as a line chart and in a data
 * grid. When the user clicks refresh, the selected device and the date filter are read and the
 * query runs through a delegate's BeginInvoke. The completion callback then sends the result back
 * through the SynchronizationContext captured in the constructor. On that context, _updateEntities
 * rebuilds the chart series and replaces OCEntities, which the grid displays. A progress bar is
 * shown when the query starts and closed in the callback's finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using Elvelor.Display;
using Elvelor.Display.Utils;

namespace Elvelor.Display.Kimutatas
{
    public partial class UCKimutatasGSMTerero : UserControl, IDisposable
    {
        /// <summary>
        /// Captured in the constructor so that the query callback, which arrives on another thread,
        /// can run its UI work on the thread that created the control.
        /// </summary>
        private System.Threading.SynchronizationContext _context;


        /// <summary>
        /// The metadata default is a single collection instance shared by every instance that has
        /// not set its own value. _updateEntities always assigns a fresh collection instead of
        /// changing this one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities",
            typeof (ObservableCollection<DBKimutatasGSMTerero>), typeof (UCKimutatasGSMTerero),
            new PropertyMetadata(new ObservableCollection<DBKimutatasGSMTerero>()));

        protected string _ucName = "";
        protected DBDevice _device;

        private ChartElement _ce;

        public UCKimutatasGSMTerero()
        {
            InitializeComponent();
            _ucName = "Eszköz GSM térerő";
            _context = System.Threading.SynchronizationContext.Current;

            // The single series of the chart. Its Y axis is pinned to 0–100 so that percentage
            // values keep the same scale whatever the data range is.
            _ce = new ChartElement(ChartViewType.Vonal, "GSM térerő [%]", Brushes.Black);
            _ce.ChartView.IsMinMaxYValue = true;
            _ce.ChartView.MinYValue = 0;
            _ce.ChartView.MaxYValue = 100;
            ucChart.AddChartElement(_ce);
            // Unchecks and hides the chart-list toggle, because there is only one series to choose
            // from.
            ucChart.TBChartList.IsChecked = false;
            ucChart.TBChartList.Visibility = Visibility.Collapsed;
        }

        public UCKimutatasGSMTerero(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                // Loads the device list first so that SelectEszkoz has items to search. A null
                // DBDevice leaves the combo box with no selection.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        public ObservableCollection<DBKimutatasGSMTerero> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasGSMTerero>)GetValue(OCEntitiesProperty); }
            set
            {
                SetValue(OCEntitiesProperty, value);
            }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            mddcbEszkoz.SelectedItem = null;
            dts.SelectToday();
        }

        /// <summary>
        /// Matches by Id rather than by reference, because the list holds freshly loaded objects.
        /// If nothing matches, the selection stays as it was, and a null device throws.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                if (d.Id == device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        public void SaveSettings()
        {
            // Guards against being called before the XAML parts exist.
            if (dataGrid == null)
                return;

            dataGrid.SaveSettings();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucChart.Dispose();
        }


        /// <summary>
        /// Removes itself, so its body runs only on the first load.
        /// </summary>
        private void UCKimutatasGSMTerero_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasGSMTerero_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasGSMTerero_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIGSMSajatEszkozok();
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads the device list before each query so that it reflects current data.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                // Refreshes the filter first, so that FDT passes the current range to the query.
                dts.RefreshDateTimeFilter();

                LekerdezesAsync(_device.Id, _device.EszkozTipus.Id, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Elvelor.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// Runs on the UI thread through _context.Send. Every row goes to the grid, but only rows
        /// with an active GSM connection are plotted. For example, a row with value 73 and an
        /// inactive connection appears in the grid but not on the chart.
        /// </summary>
        private void _updateEntities(List<DBKimutatasGSMTerero> entities)
        {
            ucChart.ResetChart();
            ucChart.BeginUpdate();
            foreach (DBKimutatasGSMTerero k in entities)
            {
                if (k.IsGSMKapcsolatAktiv)
                    _ce.Add(k.DatumIdo, (ushort)k.GSMTerero);
            }
            ucChart.EndUpdate();
            // Assigns a new collection rather than filling the old one, so the grid rebinds in one
            // step.
            OCEntities = new ObservableCollection<DBKimutatasGSMTerero>(entities);
        }


        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null)
                return;

            // Every tab item must be a MyImageTabItem, because foreach casts each item and throws
            // on any other type.
            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }


        private delegate List<DBKimutatasGSMTerero> AsyncLekerdezesDelegate(uint eszkozId, int eszkozTipus,
            FilterDateTime filter);

        private void LekerdezesAsync(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            EszkozKimutatasRepository esr = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate del = esr.EszkozKimutatasGSMTerero;
            // The delegate itself is passed as the async state so that the callback can call
            // EndInvoke on it.
            del.BeginInvoke(eszkozId, eszkozTipus, filter, new AsyncCallback(LekerdezesCallbackMethod), del);

            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback method = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    // EndInvoke rethrows any exception from the query, which lands in the catch
                    // below.
                    List<DBKimutatasGSMTerero> entities = del.EndInvoke(result);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                        String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Closes the progress bar whether the query succeeded or failed.
                    Program.CloseProgressBar();
                }
            };
            // Send is synchronous, so the thread of the callback waits until the UI update has
            // finished.
            _context.Send(method, (object)ar);
        }
    }
}
