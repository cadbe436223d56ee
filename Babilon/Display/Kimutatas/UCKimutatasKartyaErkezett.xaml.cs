/*
 * Lists card-arrival records for one or more devices within a date filter, loaded in the
 * background and shown in a grid. When built with a device, the constructor and the first Loaded
 * event both fill the device combo box and preselect that device. Refresh reloads the device list
 * and gathers the selected devices, or all of them if none is selected. It then starts _lekerdezes
 * on a worker thread. LekerdezesCallbackMethod brings the result back through the captured
 * _context, and that result replaces OCEntities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasKartyaErkezett : UserControl, IDisposable
    {
        /// <summary>
        /// Captured in the constructor, so it is the context of the thread that created the
        /// control; LekerdezesCallbackMethod uses it to run result handling there instead of on the
        /// worker thread.
        /// </summary>
        private SynchronizationContext _context;
        protected DBDevice _device;
        protected string _ucName = "";

        public UCKimutatasKartyaErkezett()
        {
            InitializeComponent();

            _ucName = "Kártya érkezett";
            _context = SynchronizationContext.Current;
        }

        public UCKimutatasKartyaErkezett(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;

            if (_device != null)
            {
                // Fills the combo box before selecting, because SelectEszkoz searches ItemsSource
                // and the foreach there throws if ItemsSource is still null.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        // OCEntities Property
        public ObservableCollection<DBKimutatasKartyaErkezett> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasKartyaErkezett>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// The PropertyMetadata default is a single collection instance used by every control of
        /// this type until OCEntities is assigned, so Clear on the default affects all of them.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasKartyaErkezett>), typeof(UCKimutatasKartyaErkezett), new PropertyMetadata(new ObservableCollection<DBKimutatasKartyaErkezett>()));

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        public void Init()
        {
            OCEntities.Clear();
            // Init resets the results, the device selection and the date range to today, in that
            // order.
            mddcbEszkoz.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// Matches by Id, not by reference, because ItemsSource is a freshly fetched list whose
        /// objects are not the instance held in _device. Only the first match is selected; if none
        /// matches, the selection is left unchanged.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice item in mddcbEszkoz.ItemsSource)
            {
                if (item.Id == device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(item);
                    break;
                }
            }
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        private void UCKimutatasKartyaErkezett_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes first so the fill-and-select below runs only on the first Loaded,
                // not on every reload into the visual tree.
                Loaded -= UCKimutatasKartyaErkezett_Loaded;

                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasKartyaErkezett_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Every call assigns a newly fetched list, then sorts it by Nev ascending;
            // refresh_OnClick also calls this, so the device list is current before each query.
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIKartyaErkezettSajatEszkozok();
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                List<DBDevice> l = new List<DBDevice>();
                // An empty selection means every device listed in the combo box is queried.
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

                // Called before FDT is read below, so the query gets the filter as refreshed here.
                dts.RefreshDateTimeFilter();

                // Returns at once; the grid is updated later, from LekerdezesCallbackMethod.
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
                Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void _updateEntities(List<DBKimutatasKartyaErkezett> entities)
        {
            // Assigns a new collection instead of refilling the old one, so bindings pick up the
            // change through the dependency property.
            OCEntities = new ObservableCollection<DBKimutatasKartyaErkezett>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;

            // Each tab item is cast to MyImageTabItem by the foreach, so any other item type
            // throws InvalidCastException here.
            foreach (TalsaTix.WPF.Controls.MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            ((ti as TalsaTix.WPF.Controls.MyImageTabItem)).ChangeImage();
        }

        private void LekerdezesAsync(List<DBDevice> l, FilterDateTime filter)
        {
            AsyncLekerdezesDelegate adw = new AsyncLekerdezesDelegate(this._lekerdezes);
            AsyncCallback cb = new AsyncCallback(this.LekerdezesCallbackMethod);
            // The delegate itself is passed as the state object, so the callback can recover it
            // from AsyncState and call EndInvoke; BeginInvoke runs _lekerdezes on a thread-pool
            // thread.
            IAsyncResult ar = adw.BeginInvoke(l, filter, cb, adw);

            // Called after BeginInvoke, yet it still runs before CloseProgressBar: the callback
            // reaches the UI through _context.Send, and that cannot run until this UI-thread
            // handler returns.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    var adw = (AsyncLekerdezesDelegate)result.AsyncState;

                    // EndInvoke rethrows any exception thrown inside _lekerdezes, so the catch
                    // below also handles query failures.
                    var entities = adw.EndInvoke(result);

                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Runs whether the query succeeded or failed, so the progress bar opened in
                    // LekerdezesAsync is always closed.
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the UI thread has run cb.
            _context.Send(cb, ar);
        }

        private delegate List<DBKimutatasKartyaErkezett> AsyncLekerdezesDelegate(List<DBDevice> l, FilterDateTime filter);
        /// <summary>
        /// Runs on the worker thread. It queries each device in turn and appends the results to one
        /// list. An empty device list skips the loop and returns an empty list without dividing by
        /// zero.
        /// </summary>
        private List<DBKimutatasKartyaErkezett> _lekerdezes(List<DBDevice> l, FilterDateTime filter)
        {
            List<DBKimutatasKartyaErkezett> lEntities = new List<DBKimutatasKartyaErkezett>();

            int i = 0;
            var repository = new TalsaTix.DatabaseManager.EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            foreach (var device in l)
            {
                lEntities.AddRange(repository.EszkozKimutatasKartyaErkezett(device.Id, device.EszkozTipus.Id, filter));
                i++;
                // Reports the share of devices done as a whole percent; with 4 devices it reports
                // 25, 50, 75 and then 100.
                Program.SetProgressBarValue((int)(((double)i / (double)l.Count) * 100.0));
            }

            // Merges the per-device results into one timeline ordered by DatumIdo, ascending;
            // List.Sort is not stable, so rows with equal times may change their relative order.
            lEntities.Sort(delegate(DBKimutatasKartyaErkezett c1, DBKimutatasKartyaErkezett c2) { return c1.DatumIdo.CompareTo(c2.DatumIdo); });
       
            return lEntities;
        }
    }
}
