/*
 * Plots and lists the battery level readings of one selected device over a date range, using a
 * line chart and a grid that can be exported to CSV. A single chart series is created in the
 * constructor and reused for every query. Each refresh requires a selected device and calls a
 * repository method asynchronously. The callback then returns through the captured synchronization
 * context, redraws the chart, replaces OCEntities, and closes the progress bar whether or not the
 * query succeeded.
 */
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasElektromosAkku.xaml
    /// </summary>
    public partial class UCKimutatasElektromosAkku : UserControl, IDisposable
    {
        private SynchronizationContext _context;

        protected DBDevice _device = null;

        protected string _ucName = "";

        /// <summary>
        /// The one line series for battery level in mV. It is added to the chart once and refilled
        /// on each query rather than recreated.
        /// </summary>
        private ChartElement _ce = null;

        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasElektromosAkku>), typeof(UCKimutatasElektromosAkku), new PropertyMetadata(new ObservableCollection<DBKimutatasElektromosAkku>()));

        public ObservableCollection<DBKimutatasElektromosAkku> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasElektromosAkku>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        public UCKimutatasElektromosAkku()
        {
            InitializeComponent();

            _ucName = "Eszköz elektromos akkuszint";
            _context = SynchronizationContext.Current;

            _ce = new ChartElement(ChartViewType.Vonal, "Akku szint [mV]", System.Windows.Media.Brushes.Black);

            ucChart.AddChartElement(_ce);
            // Unchecks and hides the chart's list toggle, leaving only the plot.
            ucChart.TBChartList.IsChecked = false;
            ucChart.TBChartList.Visibility = Visibility.Collapsed;
        }

        public UCKimutatasElektromosAkku(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;

            if (_device != null)
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        public void Init()
        {
            OCEntities.Clear();

            ucChart.ResetChart();

            // With the selection cleared, the next refresh shows a warning until a device is
            // chosen.
            mddcbEszkoz.SelectedItem = null;

            dts.SelectToday();
        }

        public void SelectEszkoz(DBDevice device)
        {
            // Devices are compared by Id because the list items may be other instances than the
            // one passed in. The list must be filled first, and if nothing matches the selection
            // is left unchanged.
            foreach (DBDevice sf in mddcbEszkoz.ItemsSource)
            {
                if (sf.Id == device.Id)
                {
                    mddcbEszkoz.SelectedItem = sf;
                    break;
                }
            }
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
            // The chart is disposed together with clearing the rows.
            ucChart.Dispose();
        }

        private void UCKimutatasAkku_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detaching makes the preselection run only once, although WPF can raise Loaded
                // repeatedly.
                Loaded -= UCKimutatasAkku_Loaded;

                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasAkku_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIElektromosAkkuSajatEszkozok();
            mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                // The current selection replaces the device given at construction. With no
                // selection, a warning is shown and no query is started.
                _device = mddcbEszkoz.SelectedItem as DBDevice;

                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!");
                    return;
                }

                dts.RefreshDateTimeFilter();

                // Both the device Id and its type Id are passed to the query, so the selected
                // device must have EszkozTipus set.
                LekerdezesAsync(_device.Id, _device.EszkozTipus.Id, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void _updateEntities(System.Collections.Generic.List<DBKimutatasElektromosAkku> entities)
        {
            // Points from the previous query are cleared first. The adds are bracketed by
            // BeginUpdate and EndUpdate so the chart handles them as one update.
            ucChart.ResetChart();

            ucChart.BeginUpdate();

            foreach (DBKimutatasElektromosAkku di in entities)
            {
                _ce.Add(di.DatumIdo, di.AkkuSzint);
            }

            ucChart.EndUpdate();

            OCEntities = new ObservableCollection<DBKimutatasElektromosAkku>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var control = sender as TabControl;

            if (control == null) return;

            foreach (TabItem ti in control.Items)
                _changeTabItemIcon(ti);
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        private delegate System.Collections.Generic.List<DBKimutatasElektromosAkku> AsyncLekerdezesDelegate(uint eszkozId, int eszkozTipus, FilterDateTime filter);

        private void LekerdezesAsync(uint eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            var repo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            // The delegate wraps the repository method directly, so a new repository is created
            // for every query and the call runs on a thread-pool thread.
            var d = new AsyncLekerdezesDelegate(repo.EszkozKimutatasElektromosAkku);
            // The delegate is passed as the async state so the callback can call EndInvoke on it.
            d.BeginInvoke(eszkozId, eszkozTipus, filter, LekerdezesCallbackMethod, d);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true);
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            var cb = new System.Threading.SendOrPostCallback(o =>
            {
                try
                {
                    var iar = (IAsyncResult)o;
                    var asyncDelegate = (AsyncLekerdezesDelegate)iar.AsyncState;
                    var entities = asyncDelegate.EndInvoke(iar);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            });

            // Send makes the worker wait for the update. A query exception surfaces at EndInvoke
            // and is reported inside the callback.
            _context.Send(cb, ar);
        }
    }
}
