/*
 * Lists recorded setting changes for a chosen set of the user's own devices within a date range,
 * in a grid that can be exported to CSV. Pressing refresh collects the selected devices, or every
 * listed device when none is picked, and passes them with the date filter to a delegate run
 * asynchronously. The worker queries each device in turn and advances a progress bar. The callback
 * returns through the synchronization context captured at construction, ends the call, replaces
 * OCEntities with the results and closes the progress bar even on failure.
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

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasBeallitasValtozas.xaml
    /// </summary>
    public partial class UCKimutatasBeallitasValtozas : UserControl, IDisposable
    {
        /// <summary>
        /// Captured in the constructor so LekerdezesCallbackMethod, which runs on the worker's
        /// thread, can hand results back to the thread that created the control.
        /// </summary>
        private SynchronizationContext _context;

        protected DBDevice _device = null;

        protected string _ucName = "";

        /// <summary>
        /// The grid binds to this property. Results are published by assigning a new collection
        /// rather than editing the current one, so each query raises one property change.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBBeallitasValtozas>), typeof(UCKimutatasBeallitasValtozas), new PropertyMetadata(new ObservableCollection<DBBeallitasValtozas>()));

        public ObservableCollection<DBBeallitasValtozas> OCEntities
        {
            get { return (ObservableCollection<DBBeallitasValtozas>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        public UCKimutatasBeallitasValtozas()
        {
            InitializeComponent();

            _ucName = "Eszköz beállítás vátozás";
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// When opened for a specific device, the device list is filled first because SelectEszkoz
        /// only searches the current ItemsSource.
        /// </summary>
        public UCKimutatasBeallitasValtozas(DeviceInformation di)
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

            mddcbEszkoz.UnselectAll();

            dts.SelectToday();
        }

        /// <summary>
        /// Matching is by Id rather than by reference, because the list items come from DataSources
        /// and need not be the same instances as the device passed in. If nothing matches, the
        /// selection is left unchanged.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice sf in mddcbEszkoz.ItemsSource)
            {
                if (sf.Id == device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(sf);
                    break;
                }
            }
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        private void UCKimutatasParancs_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detaching makes the preselection run only once, since WPF raises Loaded again
                // whenever the control is re-attached to the visual tree.
                Loaded -= UCKimutatasParancs_Loaded;

                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasParancsOLD_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            mddcbEszkoz.ItemsSource = DataSources.Instance.SajatEszkozok.Values;
            mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The device list is reloaded before Items is read, so with nothing selected the
                // query covers every device currently held in DataSources.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                var selectedItems = new List<DBDevice>();

                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice di in mddcbEszkoz.Items) selectedItems.Add(di);
                }
                else
                {
                    foreach (DBDevice di in mddcbEszkoz.SelectedItems) selectedItems.Add(di);
                }

                // The filter is refreshed just before FDT is read, so the query uses the range as
                // currently shown.
                dts.RefreshDateTimeFilter();

                LekerdezesAsync(selectedItems, FDT);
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

        private void _updateEntities(List<DBBeallitasValtozas> entities)
        {
            OCEntities = new ObservableCollection<DBBeallitasValtozas>(entities);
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

        private delegate List<DBBeallitasValtozas> AsyncLekerdezesDelegate(List<DBDevice> listEszkozId, FilterDateTime filter);

        private void LekerdezesAsync(List<DBDevice> listEszkozId, FilterDateTime filter)
        {
            var d = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate itself is passed as the async state so the callback can retrieve it and
            // call EndInvoke. EndInvoke returns the result list or rethrows an exception raised by
            // the worker.
            d.BeginInvoke(listEszkozId, filter, LekerdezesCallbackMethod, d);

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

            // Send blocks the worker thread until the update on the creating thread has finished.
            _context.Send(cb, ar);
        }

        /// <summary>
        /// Queries devices one at a time through a single repository and stamps each row's
        /// EszkozNev with its device's name, so the merged list shows where each row came from.
        /// This runs off the UI thread. With an empty device list no query is made and an empty
        /// list is returned.
        /// </summary>
        protected virtual List<DBBeallitasValtozas> _lekerdezes(List<DBDevice> listEszkozId, FilterDateTime filter)
        {
            var entities = new List<DBBeallitasValtozas>();

            int idx = 1;

            var repo = new BeallitasValtozasRepository(DataSources.Instance.CreateRepositoryInfo());

            foreach (var di in listEszkozId)
            {
                var lst = repo.BeallitasValtozasLekerdezes(di.Id, filter);

                foreach (var i in lst)
                {
                    i.EszkozNev = di.Nev;
                }

                entities.AddRange(lst);

                // Progress is the share of devices finished. With 3 devices the values are 33, 66
                // and 100, because the int cast truncates 66.67.
                Program.SetProgressBarValue((int)((double)(idx++) / listEszkozId.Count * 100));
            }

            return entities;
        }
    }
}
