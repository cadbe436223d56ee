/*
 * Shows a battery-level chart and table for one chosen device over a date range. The device list
 * is reloaded from DataSources, and refresh_OnClick reads the selected device and the date filter
 * and starts the repository query on a delegate worker. The callback returns to the captured
 * context to fill the chart and replace OCEntities. A device passed to the constructor is selected
 * there and again on the first Loaded event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using TalsaTix.DatabaseManager;
using TalsaTix.WPF.Controls;

using TalsaTix.DatabaseManager.Entities;
using System.Threading;
using Babilon.Display.Utils;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasAkku.xaml
    /// </summary>
    public partial class UCKimutatasAkku : UserControl, IDisposable
    {
        #region Member

        /// <summary>
        /// Captured in the constructor; LekerdezesCallbackMethod uses it to get back to the
        /// control's thread before touching the chart.
        /// </summary>
        private SynchronizationContext _context;
        protected DBDevice _device;
        /// <summary>
        /// Matches EszkozKimutatasRepository.EszkozKimutatasAkku so that method can be started with
        /// BeginInvoke.
        /// </summary>
        private delegate List<DBKimutatasAkku> AsyncLekerdezesDelegate(uint eszkozId, int eszkozTipus, FilterDateTime filter);
        private ChartElement _ce;

        protected string _ucName = "";
        #endregion

        #region Dependency Property

        /// <summary>
        /// The grid's data; _updateEntities assigns a new collection instead of filling this one,
        /// so bindings see a property change.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities",
               typeof(ObservableCollection<DBKimutatasAkku>), typeof(UCKimutatasAkku), new PropertyMetadata(new ObservableCollection<DBKimutatasAkku>()));

        #endregion

        #region UCKimutatasAkku

        /// <summary>
        /// The single chart line has a fixed Y range of 0 to 100, matching a percentage, and the
        /// chart-list toggle is unchecked and hidden.
        /// </summary>
        public UCKimutatasAkku()
        {
            InitializeComponent();

            _ucName = "Eszköz akkuszint";
            _context = SynchronizationContext.Current;

            //akku
            _ce = new ChartElement(ChartViewType.Vonal, "Akku szint [%]", System.Windows.Media.Brushes.Black);
            _ce.ChartView.IsMinMaxYValue = true;
            _ce.ChartView.MinYValue = 0;
            _ce.ChartView.MaxYValue = 100;
            ucChart.AddChartElement(_ce);

            //ucChart
            ucChart.TBChartList.IsChecked = false;
            ucChart.TBChartList.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Fills the device list and selects the given device at construction; if di.DBDevice is
        /// null, nothing is selected.
        /// </summary>
        public UCKimutatasAkku(DeviceInformation di): this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        public ObservableCollection<DBKimutatasAkku> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasAkku>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Reads the date control directly; refresh_OnClick refreshes the control first so the
        /// query gets the current range.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion

        #region Init

        /// <summary>
        /// Clears the results, the chart and the device selection, and sets the date filter to
        /// today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            mddcbEszkoz.SelectedItem = null;
            dts.SelectToday();
        }

        #endregion

        #region LoadSettings
        public void LoadSettings(SettingsKimutatasAkku settings)
        {
            dataGrid.Settings = settings.DGS;
        }
        #endregion

        #region SelectEszkoz

        /// <summary>
        /// Matches by Id because the device list is fetched anew, so matching by reference could
        /// miss; with no match the selection is left unchanged.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice csoport in mddcbEszkoz.ItemsSource)
            {
                if (csoport.Id == device.Id)
                {
                    mddcbEszkoz.SelectedItem = csoport;
                    break;
                }
            }
        }

        #endregion

        #region Dispose

        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucChart.Dispose();
        }

        #endregion

        #region UCKimutatasAkku_Loaded

        private void UCKimutatasAkku_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribing first makes the reselection run only on the first Loaded, even if
                // the control is loaded again.
                Loaded -= UCKimutatasAkku_Loaded;
                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasAkku_Loaded", string.Format("Hiba az {0} betöltésekor!", this._ucName));
            }
        }
        #endregion

        #region MaxDropDownComboBoxEszkoz_DropDownEvent

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // The list is fetched again on every drop-down open and every refresh, sorted by Nev
            // ascending.
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIAkkuSajatEszkozok();
            mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        #endregion

        #region refresh_OnClick

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // The selection is read after the list reloads; without a device the user is
                // warned and no query starts.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, _device.EszkozTipus.Id, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }
        }
        #endregion

        #region export_OnClick

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }
        #endregion

        #region _updateEntities

        /// <summary>
        /// The old points are cleared first so repeated queries don't stack, and the new ones are
        /// added between BeginUpdate and EndUpdate.
        /// </summary>
        private void _updateEntities(List<DBKimutatasAkku> entities)
        {
            ucChart.ResetChart();
            ucChart.BeginUpdate();

            foreach (var item in entities)
            {
                _ce.Add(item.DatumIdo, item.AkkuSzintSzazalek);
            }

            ucChart.EndUpdate();

            OCEntities = new ObservableCollection<DBKimutatasAkku>(entities);
        }

        #endregion

        #region tc_SelectionChanged

        /// <summary>
        /// Every tab item's image is updated on any selection change; each item must be a
        /// MyImageTabItem, or the foreach cast throws.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null)
                return;

            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }
        #endregion

        #region _changeTabItemIcon

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion

        #region LEKERDEZES

        private void LekerdezesAsync(uint eszkozId, int eszkozTipus ,FilterDateTime filter)
        {
            EszkozKimutatasRepository repo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            // A new repository is created for each query, and its method runs on a thread-pool
            // thread while the progress bar is shown.
            AsyncLekerdezesDelegate caller = new AsyncLekerdezesDelegate(repo.EszkozKimutatasAkku);

            caller.BeginInvoke(eszkozId, eszkozTipus, filter, new AsyncCallback(LekerdezesCallbackMethod), caller);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// LEKERDEZES VEGE
        /// </summary>
        /// <param name="ar"></param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on the captured context through Send; EndInvoke rethrows any exception from the
            // query, which is logged and shown in a message box, and the progress bar closes in
            // every case.
            SendOrPostCallback a = (object o) =>
            {
                try
                {
                    IAsyncResult iareturn = (IAsyncResult)o;

                    AsyncLekerdezesDelegate caller = (AsyncLekerdezesDelegate)iareturn.AsyncState;
                    List<DBKimutatasAkku> entities = caller.EndInvoke(iareturn);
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
            };
            _context.Send(a, ar);
        }

        #endregion
    }
}
