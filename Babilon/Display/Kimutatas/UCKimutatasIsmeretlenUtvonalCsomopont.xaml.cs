/*
 * A WPF user control that queries route-node records for selected devices and date range and
 * registers a selected row as a DBEszkozUtvonalCsomopont. It reuses DBKimutatasKartyaErkezett as
 * its row type. The refresh handler builds the device list and reads the dts filter. It hands both
 * to _lekerdezes, which runs on a background thread through an asynchronous delegate, and the
 * callback marshals the sorted results back through the SynchronizationContext captured at
 * construction. There the grid's collection is replaced and the progress bar shown by
 * LekerdezesAsync is closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Display.Properties;
using System.Linq;
using Babilon.Display.Regisztracio;
using Babilon.Display.Utils;
using TalsaTix.WPF.Controls;
using System.Windows.Controls;


namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasIsmeretlenUtvonalCsomopont.xaml
    /// </summary>
    public partial class UCKimutatasIsmeretlenUtvonalCsomopont : UserControl, IDisposable
    {
        #region Dependency Propecties

        /// <summary>
        /// The default collection is created once at registration. Results replace the value
        /// instead of filling it, while Init and Dispose clear the current instance.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof (ObservableCollection<DBKimutatasKartyaErkezett>), typeof (UCKimutatasIsmeretlenUtvonalCsomopont), new PropertyMetadata(new ObservableCollection<DBKimutatasKartyaErkezett>()));

        #endregion

        #region Property

        public ObservableCollection<DBKimutatasKartyaErkezett> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasKartyaErkezett>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Live view of the dts filter; it is valid for a query only after
        /// dts.RefreshDateTimeFilter has been called.
        /// </summary>
        private FilterDateTime FDT
        {
            get
            {
                return dts.FilterDateTime;
            }
        }

        #endregion

        /// <summary>
        /// Taken from the constructing thread and used by LekerdezesCallbackMethod to apply results
        /// there.
        /// </summary>
        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DBDevice _device;

        public UCKimutatasIsmeretlenUtvonalCsomopont()
        {
            InitializeComponent();
            _ucName = "Ismeretlen útvonal ellenörzőpont";
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Fills the device list and preselects the given device; the Loaded handler performs the
        /// same steps a second time.
        /// </summary>
        public UCKimutatasIsmeretlenUtvonalCsomopont(DeviceInformation di): this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        /// <summary>
        /// Clears results and device selection and sets the date selector to today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbEszkoz.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// Compares Id values because the items come from a freshly fetched list, not the caller's
        /// object. The first match is selected; with no match nothing changes.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice item in mddcbEszkoz.ItemsSource)
                if (item.Id == device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(item);
                    break;
                }
        }

        /// <summary>
        /// Only empties the current result collection.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        private void UCKimutatasIsmeretlenUtvonalCsomopont_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removing the handler before doing the work limits it to the first Loaded event.
                Loaded -= UCKimutatasIsmeretlenUtvonalCsomopont_Loaded;
                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasIsmeretlenUtvonalCsomopont_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName), null);
            }
        }

        /// <summary>
        /// The item source is refetched on every call and sorted by Nev ascending.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIUtvonalCsomopontSajatEszkozok();
            mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                List<DBDevice> l = new List<DBDevice>();
                // With no selection every listed device is used; with two of five selected, only
                // those two are queried.
                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice item in mddcbEszkoz.Items)
                    {
                        l.Add(item);
                    }
                }
                else
                {
                    foreach (DBDevice item in mddcbEszkoz.SelectedItems)
                    {
                        l.Add(item);
                    }
                }
                // Updates the filter values that FDT returns on the next line.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(l, FDT);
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
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// One assignment notifies the grid once for the whole result set.
        /// </summary>
        private void _updateEntities(List<DBKimutatasKartyaErkezett> l)
        {
            OCEntities = new ObservableCollection<DBKimutatasKartyaErkezett>(l);
        }

        /// <summary>
        /// On any selection change, every tab item is cast to MyImageTabItem and told to change its
        /// image.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null)
                return;
            foreach (var item in tc.Items)
            {
                _changeTabItemIcon((MyImageTabItem)item);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        private void bRegisztracio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = dataGrid.SelectedItem as DBKimutatasKartyaErkezett;
                if (item == null)
                {
                    Program.ShowWarningMessageBox("Nincs kijelölve ellenörzőpont!", "Figyelmeztetés", null);
                    return;
                }

                // The route node is seeded from the row's KartyaSzam and KartyaSzabvany, mapped to
                // Szam and Szabvany.
                var json = new DBEszkozUtvonalCsomopont();
                json.Szam = item.KartyaSzam;
                json.Szabvany = item.KartyaSzabvany;

                var wek = new WindowEditEszkozUtvonalCsomopont(false)
                {
                    Entity = json,
                    Owner = Application.Current.MainWindow
                };
                // The text box is filled explicitly as well as through Entity.
                wek.tbKartyaSzam.Text = json.Szam.ToString();
                var res = wek.ShowDialog();
                // Only an explicit true result refreshes the provider; false or null from a
                // cancelled dialog does nothing.
                if (res == true)
                {
                    DBEszkozUtvonalCsomopontProvider.Instance.RefreshEntity(wek.Entity.Copy());
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasIsmeretlenUtvonalCsomopont_ExtraButton1Event", "Hiba az útvonal ellenörzőpont szerkesztő megnyitásakor!");
            }
        }

        /// <summary>
        /// Double-clicking a selected row runs the same path as the registration button, which
        /// reads the selection itself.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                var item = dataGrid.SelectedItem as DBKimutatasKartyaErkezett;
                if (item != null)
                    bRegisztracio_Click(null, null);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "dataGrid_MouseDoubleClick", "Hiba az útvonal ellenörzőpont szerkesztő megnyitásakor!");
            }
        }

        #region Lekérdezés

        /// <summary>
        /// Async delegate type whose BeginInvoke runs _lekerdezes on the thread pool.
        /// </summary>
        private delegate List<DBKimutatasKartyaErkezett> AsyncLekerdezesDelegate(List<DBDevice> l, FilterDateTime filter);

        private void LekerdezesAsync(List<DBDevice> l, FilterDateTime filter)
        {
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(_lekerdezes);
            // The worker is its own state object, so the callback can recover it for EndInvoke.
            worker.BeginInvoke(l, filter, LekerdezesCallbackMethod, worker);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Send waits until the update finishes on the captured context before the worker
            // thread continues.
            _context.Send(o =>
            {
                try
                {
                    IAsyncResult res = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)res.AsyncState;
                    // Returns the list, or rethrows the exception raised in _lekerdezes into the
                    // catch below.
                    List<DBKimutatasKartyaErkezett> l = del.EndInvoke(res);

                    _updateEntities(l);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // The progress bar is closed on both success and failure.
                    Program.CloseProgressBar();
                }
            }, ar);
        }

        /// <summary>
        /// Executes off the UI thread and queries each device in turn with a single repository,
        /// adding its rows. The progress value after device i of n is i / n × 100, for example 1 of
        /// 4 gives 25. An empty device list yields an empty result.
        /// </summary>
        private List<DBKimutatasKartyaErkezett> _lekerdezes(List<DBDevice> l, FilterDateTime filter)
        {
            var l2 = new List<DBKimutatasKartyaErkezett>();
            int i = 0;
            EszkozKimutatasRepository eszkozKimutatasRepository = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

            foreach (var item in l)
            {
                l2.AddRange(eszkozKimutatasRepository.EszkozKimutatasIsmeretlenUtvonalCsomopont(item.Id, item.EszkozTipus.Id, filter));
                i++;
                Program.SetProgressBarValue((int)(((double)i / (double)l.Count) * 100));
            }

            // Sorts all devices' rows together by DatumIdo ascending; the order of equal times is
            // not guaranteed.
            l2.Sort((a, b) => a.DatumIdo.CompareTo(b.DatumIdo));
            return l2;
        }
               
        
        #endregion
        
    }
}
