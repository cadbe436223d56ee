/*
 * Charts and lists DBKimutatasSzintjel records for one selected device over the date range in dts.
 * refresh_OnClick requires a selected device and passes its Id and EszkozTipus.Id to
 * EszkozKimutatasRepository.EszkozKimutatasSzintjel1, started through a delegate's BeginInvoke.
 * LekerdezesCallbackMethod returns to the thread captured in _context. There, _updateEntities
 * refills the single line series _ce from each record's DatumIdo and Szintjel1Konvertalt and
 * replaces OCEntities for the grid. _ce is created and added to ucChart once, in the constructor,
 * and reused for every query.
 */
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasSzintjel1.xaml
    /// </summary>
    public partial class UCKimutatasSzintjel1 : UserControl, IDisposable
    {
        #region Private Fields

        protected string _ucName = "";
        private SynchronizationContext _context;
        protected DBDevice _device;
        /// <summary>
        /// The only series on ucChart. Each result is added to it between BeginUpdate and EndUpdate
        /// after ucChart.ResetChart.
        /// </summary>
        private ChartElement _ce;

        #endregion Private Fields

        #region Public Constructors

        public UCKimutatasSzintjel1()
        {
            InitializeComponent();
            _ucName = "Eszköz szintjel";
            _context = SynchronizationContext.Current;
            _ce = new ChartElement(ChartViewType.Vonal, "Szintjel [%]", Brushes.Black);
            _ce.ChartView.Logger = Program.Logger;
            ucChart.AddChartElement(_ce);
            // The chart's series-list toggle is unchecked and hidden; this control adds only the
            // one series _ce.
            ucChart.TBChartList.IsChecked = false;
            ucChart.TBChartList.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Preselects only when di carries a device. The list is loaded first because SelectEszkoz
        /// iterates ItemsSource.
        /// </summary>
        public UCKimutatasSzintjel1(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        #endregion Public Constructors

        #region Delegates

        /// <summary>
        /// Matches the signature of EszkozKimutatasSzintjel1 so it can run via BeginInvoke and
        /// EndInvoke.
        /// </summary>
        private delegate List<DBKimutatasSzintjel> AsyncLekerdezesDelegate(UInt32 eszkozId, int eszkozTipus, FilterDateTime filter);

        #endregion Delegates

        #region Public Properties

        public ObservableCollection<DBKimutatasSzintjel> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasSzintjel>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        #endregion Public Properties

        #region Public Methods

        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            // The device picker holds a single SelectedItem here, so clearing it means setting it
            // to null. The chart is reset along with the grid data.
            mddcbEszkoz.SelectedItem = null;
            dts.SelectToday();
        }

        /// <summary>
        /// Matches by Id, not by reference. If no device from GetISzintjel1SajatEszkozok has that
        /// Id, the selection stays as it was.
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

        #endregion Public Methods

        #region Void methods

        /// <summary>
        /// Besides emptying the bound collection, this also disposes ucChart.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucChart.Dispose();
        }

        private void UCKimutatasSzintjel1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes so the preselection runs on the first Loaded only.
                Loaded -= UCKimutatasSzintjel1_Loaded;
                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, nameof(UCKimutatasSzintjel1_Loaded), String.Format("Hiba az {0} betöltésekor!", _ucName), null);
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Only the devices returned by GetISzintjel1SajatEszkozok are offered, reloaded on
            // every call.
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetISzintjel1SajatEszkozok();
            mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // Overwrites _device with the current selection, replacing the device given at
                // construction.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    // Stops before any query or progress bar is started.
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés", null);
                    return;
                }
                dts.RefreshDateTimeFilter();
                // Also reads the device's type id through EszkozTipus. If that is null, the
                // exception is caught below and shown.
                LekerdezesAsync(_device.Id, _device.EszkozTipus.Id, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, nameof(refresh_OnClick), String.Format("Hiba a {0} lekérdezésekor", _ucName), null);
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
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!", null);
            }
        }

        #endregion Void methods

        #region Other methods

        /// <summary>
        /// The chart is reset, then filled inside BeginUpdate/EndUpdate, then the grid collection
        /// is replaced. Each record gives one point in the order returned; for example, 120 records
        /// plot 120 points.
        /// </summary>
        private void _updateEntities(List<DBKimutatasSzintjel> entities)
        {
            ucChart.ResetChart();
            ucChart.BeginUpdate();
            foreach (DBKimutatasSzintjel s in entities)
            {
                _ce.Add(s.DatumIdo, s.Szintjel1Konvertalt);
            }
            ucChart.EndUpdate();
            OCEntities = new ObservableCollection<DBKimutatasSzintjel>(entities);
        }

        /// <summary>
        /// Every tab is asked to change its image on any selection change.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tControl = sender as TabControl;
            if (tControl == null) return;
            foreach (TabItem ti in tControl.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #endregion Other methods

        #region Public Handlers

        /// <summary>
        /// Aszinkron lekérdezés indítása
        /// </summary>
        private void LekerdezesAsync(UInt32 eszkozId, int eszkozTipus, FilterDateTime filter)
        {
            // A new repository is built for each query.
            EszkozKimutatasRepository ekr = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate ald = ekr.EszkozKimutatasSzintjel1;
            // Runs the query on a thread-pool thread. The delegate is passed as the async state so
            // the callback can finish it with EndInvoke.
            ald.BeginInvoke(eszkozId, eszkozTipus, filter, LekerdezesCallbackMethod, ald);
            // CloseProgressBar in the completion's finally block closes this on success and on
            // failure.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Az aszinkron lekérdezés befejezése utáni callback metódus
        /// </summary>
        /// <param name="ar">aszinkron művelet</param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback completedCallback = o =>
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)iar.AsyncState;
                    // EndInvoke rethrows query exceptions into the catch below. An exception from
                    // the chart update in _updateEntities is caught there as well.
                    List<DBKimutatasSzintjel> entities = del.EndInvoke(iar);
                    _updateEntities(entities);
                }
                catch (Exception e)
                {
                    Program.LogExceptionAndMessageBox(e, nameof(LekerdezesCallbackMethod), String.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            // Send blocks the worker until the chart and grid are updated on the captured context.
            _context.Send(completedCallback, ar);
        }

        #endregion Public Handlers

        #region DependencyProperties

        /// <summary>
        /// The default value keeps OCEntities non-null before the first query, which Init and
        /// Dispose need for Clear.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasSzintjel>),
            typeof(UCKimutatasSzintjel1), new PropertyMetadata(new ObservableCollection<DBKimutatasSzintjel>()));

        #endregion DependencyProperties
    }
}
