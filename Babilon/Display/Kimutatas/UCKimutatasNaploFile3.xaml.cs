/*
 * Lists the log-file rows of one chosen device for a date range, and opens the records of selected
 * files in a separate window. The refresh button reads the chosen device and date column, then
 * runs the repository query on a worker thread through the delegate's BeginInvoke. The callback
 * goes back through the SynchronizationContext captured at construction and replaces OCEntities
 * with the sorted result. Double-click and the record button send the chosen rows through a
 * damaged-file check and a device-type switch that picks the viewer window. The device list is
 * rebuilt from the own-device cache before selection and before each query, so devices are matched
 * by Id rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Babilon.Display.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.ComponentModel;
using TalsaTix.Devices.WeatherStation;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasNaploFile3 : UserControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// Captured in the constructor on the creating thread so that the worker-thread callback
        /// can run its collection update and progress-bar close on that thread.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// The default ObservableCollection in the metadata is a single instance shared by every
        /// control of this type until _updateEntities assigns a new collection to the property.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
                                                    DependencyProperty.Register("OCEntities",
                                                    typeof(ObservableCollection<DBNaploFile3>),
                                                    typeof(UCKimutatasNaploFile3),
                                                    new PropertyMetadata(new ObservableCollection<DBNaploFile3>()));
        /// <summary>
        /// Matches the signature of _lekerdezes so the query can run through BeginInvoke and return
        /// its list through EndInvoke.
        /// </summary>
        private delegate List<DBNaploFile3> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, string dtOszlopNev);

        protected string _ucName = "";
        protected DBDevice _device = null;

        #endregion Fields

        #region Constructors, Destructors

        public UCKimutatasNaploFile3()
        {
            InitializeComponent();
            _ucName = "Eszköz napló file";
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// The device list is filled before SelectEszkoz runs, because SelectEszkoz enumerates the
        /// combo box ItemsSource. When di.DBDevice is null, no device is selected.
        /// </summary>
        public UCKimutatasNaploFile3(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        #endregion Constructors, Destructors

        #region Properties
        public ObservableCollection<DBNaploFile3> OCEntities
        {
            get { return (ObservableCollection<DBNaploFile3>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Returns the date selector's current filter. refresh_OnClick calls
        /// dts.RefreshDateTimeFilter before reading it.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        #endregion Properties

        #region Methods, Open

        public void Init()
        {
            OCEntities.Clear();
            mddcbEszkoz.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// Compares by Id because the combo box holds instances freshly taken from the cache, not
        /// the passed object. If no Id matches, the selection stays as it was.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                if (d.Id == device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(d);
                    break;
                }
            }
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        #endregion Methods, Open

        #region Methods, Private Event

        private void UCKimutatasNaploFile_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler unsubscribes itself, so the list rebuild and reselection happen only
                // on the first Loaded, even if the control is loaded again.
                Loaded -= UCKimutatasNaploFile_Loaded;
                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasNaploFile_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        /// <summary>
        /// Keeps own devices whose type Id is 12 or at least 46. For example, type Ids 12, 46 and
        /// 50 are kept, while 45 is dropped. The new list replaces ItemsSource and is sorted by
        /// Nev.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            List<DBDevice> list = new List<DBDevice>();
            foreach (DBDevice d in DataSources.Instance.SajatEszkozok.Values)
            {
                if (d.EszkozTipus.Id >= 46 || d.EszkozTipus.Id == 12)
                    list.Add(d);
            }
            mddcbEszkoz.ItemsSource = list;
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        #endregion Methods, Private Event

        #region Methods, Private

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is rebuilt here, so the combo box shows devices added to the cache
                // since the last refresh.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                uint eszkozId = 0;
                if (mddcbEszkoz.SelectedItem == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }
                eszkozId = (mddcbEszkoz.SelectedItem as DBDevice).Id;
                
                string dtOszlopNev = "";
                // Index 0 queries by DATUM_IDO and index 1 by FILE_DATUM_IDO. Any other index
                // passes an empty column name on to the repository.
                switch (cbDateTimeSelector.SelectedIndex)
                {
                    case 0:
                        dtOszlopNev = "DATUM_IDO";
                    break;

                    case 1:
                        dtOszlopNev = "FILE_DATUM_IDO";
                        break;
                    default:
                        break;
                }
                // Updates the filter from the selector's current input before FDT reads it, so the
                // query uses the range shown on screen.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(eszkozId, FDT, dtOszlopNev);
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

        /// <summary>
        /// Assigns a new collection instead of filling the existing one. The grid gets a single
        /// property change, and the shared default collection is not modified.
        /// </summary>
        private void _updateEntities(List<DBNaploFile3> entities)
        {
            OCEntities = new ObservableCollection<DBNaploFile3>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null)
                return;
            // Every tab item is cast to MyImageTabItem, and each one updates its image, not just
            // the newly selected tab.
            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            var mi = (ti as MyImageTabItem);
            mi.ChangeImage();
        }

        private void bRekord_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataGrid.SelectedItems == null || dataGrid.SelectedItems.Count == 0)
                {
                    Program.ShowWarningMessageBox("Nincs file kiválasztva!", "Figyelmeztetés");
                    return;
                }
                List<DBNaploFile3> lista = new List<DBNaploFile3>();
                // Each row is compared with the first one added. The first row whose EszkozTipusId
                // differs stops the loop with a warning, and no window opens.
                foreach (DBNaploFile3 item in dataGrid.SelectedItems)
                {
                    lista.Add(item);
                    if(item.EszkozTipusId!=lista[0].EszkozTipusId)
                    {
                        Program.ShowWarningMessageBox("Csak azonos tipusú eszközök file-jai jelölhetők ki egyszerre!", "Figyelmeztetés");
                        return;
                    }
                }
                _showNaploRekord(lista);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Napló file rekordjai", ex.ToString());
            }
        }

        private void dataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                var dto = dataGrid.SelectedItem as DBNaploFile3;
                if (dto != null)
                    _showNaploRekord(new List<DBNaploFile3>() { dto });
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Napló file rekordjai", ex.ToString());
            }
        }

        /// <summary>
        /// A single damaged file (Serult greater than 0) blocks the whole list. The viewer is
        /// chosen from the first row's EszkozTipusId, and the other rows share that type only when
        /// they come through bRekord_OnClick.
        /// </summary>
        private void _showNaploRekord(List<DBNaploFile3> l)
        {
            try
            {
                if (l.Count == 0)
                    return;
                foreach (DBNaploFile3 item in l)
                {
                    if (item.Serult > 0)
                    {
                        Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                        return;
                    }
                }
                int eszkozTipus = l[0].EszkozTipusId;
                // Only type 46 has a viewer. Any other type shows a warning and nothing opens.
                switch (eszkozTipus)
                {
                    case 46:
                        _showWindowWeatherStation(l);
                    break;
                    default:
                    Program.ShowWarningMessageBox("Az eszköztipus filejainak kibontása nincs implementálva!", "Figyelmeztetés");
                        break;
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Napló file rekordjai ", ex.ToString());
            }
        }

        /// <summary>
        /// The window is non-modal and centered on the main window. Refresh and export are hidden
        /// in the hosted grid.
        /// </summary>
        private void _showWindow(Dictionary<string, ColumnHeaderItem> dict, IList<object> list)
        {
            MyWindow win = new MyWindow() { Owner = Application.Current.MainWindow
                , WindowStartupLocation = WindowStartupLocation.CenterOwner, ShowInTaskbar = false, Style = (FindResource("WindowStyle") as System.Windows.Style), Title = "File rekordjai" };
            UCGridViewKimutatas2 uc = new UCGridViewKimutatas2();
            win.Content = uc;
            uc.IsTabItemTablazatVisible = true;
            uc.IsRefreshVisible = false;
            uc.IsExportVisible = false;
            // The dictionary must contain the key "Dátum idő", otherwise the indexer throws
            // KeyNotFoundException before the window appears.
            dict["Dátum idő"].IsFilterable = false;
            uc.ListColumnHeaderItem = dict;
            uc.OCEntities = new ObservableCollection<object>(list);
            win.Show();
        }

        private void _showWindowWeatherStation(List<DBNaploFile3> list)
        {
            MyWindow win = new MyWindow() { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false, Style = (FindResource("WindowStyle") as System.Windows.Style), Title = "File rekordjai" };
            UCKimutatasWeatherStationFile uc = new UCKimutatasWeatherStationFile() ;
            win.Content = uc;
            // The embedded control's header is hidden, and its rows are set directly from the
            // selected file list.
            uc.gHeader.Visibility = Visibility.Collapsed;
            uc._updateEntities(list);
            win.Show();
        }
       
        /// <summary>
        /// The progress bar is shown after BeginInvoke. The callback's close goes through
        /// _context.Send to this same UI thread, which is still busy here, so the close runs only
        /// after the show.
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, string dtOszlopNev)
        {
            var task = new AsyncLekerdezesDelegate(_lekerdezes);
            task.BeginInvoke(eszkozId, filter, dtOszlopNev, LekerdezesCallbackMethod, task);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true);
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback _callback = (o) =>
                                           {
                                               try
                                               {
                                                    var ar2 = (IAsyncResult)o;
                                                    var task = (AsyncLekerdezesDelegate)ar2.AsyncState;
                                                    // EndInvoke rethrows any exception raised in
                                                    // _lekerdezes on the worker thread, and the catch
                                                    // below reports it.
                                                    List<DBNaploFile3> result = task.EndInvoke(ar2);
                                                    _updateEntities(result);
                                               }
                                               catch (Exception ex)
                                               {
                                                   Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", "Hiba az " + _ucName + " lekérdezésekor!");

                                               }
                                               finally
                                               {
                                                   // Runs whether the query succeeded or failed, so the
                                                   // progress bar never stays open after a finished
                                                   // query.
                                                   Program.CloseProgressBar();
                                               }
                                           };
            // Send blocks the worker thread until the lambda has finished on the captured context.
            _context.Send(_callback, ar);
        }

        private List<DBNaploFile3> _lekerdezes(uint eszkozId, FilterDateTime filter, string dtOszlopNev)
        {
            List<DBNaploFile3> list = new List<DBNaploFile3>();
            EszkozKimutatasRepository rep = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            list = rep.EszkozKimutatasNaploFile(eszkozId, filter, dtOszlopNev);
            // Sorted ascending by DatumIdo whatever column was used for filtering. For example,
            // rows at 10:05 and 09:30 come back as 09:30 and then 10:05.
            list.Sort((a, b) => { return a.DatumIdo.CompareTo(b.DatumIdo); });
            return list;
        }

        #endregion Methods, Private
    }
}
