/*
 * Lists records for several devices over a date range. refresh_OnClick reloads the device list and
 * takes the selected devices, or every listed device when none is selected. It then starts
 * _lekerdezes on a thread-pool thread through an asynchronous delegate. _lekerdezes queries the
 * repository once per device, reports progress after each, and merges the results sorted by
 * DatumIdo. The callback hands the list to the SynchronizationContext captured in the constructor,
 * where it replaces OCEntities. The progress bar opened at the start closes in the callback's
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TalsaTix.WPF.Controls;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Display.Utils;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasMozgasJogcim.xaml
    /// </summary>
    public partial class UCKimutatasMozgasJogcim : IDisposable
    {
        /// <summary>
        /// Backs the grid; _updateEntities replaces it rather than refilling it after each query.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasKartyaErkezett>), typeof(UCKimutatasMozgasJogcim), new PropertyMetadata(new ObservableCollection<DBKimutatasKartyaErkezett>()));
        public ObservableCollection<DBKimutatasKartyaErkezett> OCEntities { get { return (ObservableCollection<DBKimutatasKartyaErkezett>)GetValue(OCEntitiesProperty); } set { SetValue(OCEntitiesProperty, value); } }
        protected string _ucName = "";
        /// <summary>
        /// Captured on the constructing thread; LekerdezesCallbackMethod runs result handling on
        /// this context.
        /// </summary>
        private System.Threading.SynchronizationContext _context = null;
        /// <summary>
        /// Set only from DeviceInformation and used to preselect that device; queries read the
        /// combo box selection instead.
        /// </summary>
        protected DBDevice _device = null;
        private TalsaTix.DatabaseManager.Entities.FilterDateTime FDT { get { return dts.FilterDateTime; } }

        public UCKimutatasMozgasJogcim()
        {
            InitializeComponent();
            _ucName = "Kártya érkezett";
            _context = System.Threading.SynchronizationContext.Current;
        }
        public UCKimutatasMozgasJogcim(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
            : this()
        {
            // The device list is loaded so the given device can be preselected by Id; the Loaded
            // handler repeats this once.
            _device = di.DBDevice;
            if (_device != null)
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }
        public void Init()
        {
            // Clears rows and selection and picks today. A refresh after this covers all listed
            // devices, because an empty selection means all.
            OCEntities.Clear();
            mddcbEszkoz.UnselectAll();
            dts.SelectToday();
        }

        #region úgynevezett Publikus metódusok

        /// <summary>
        /// Compares Id because the list holds freshly loaded objects. With no matching Id, the
        /// selection is left as it was.
        /// </summary>
        public void SelectEszkoz(TalsaTix.DatabaseManager.Entities.DBDevice device)
        {
            foreach (TalsaTix.DatabaseManager.Entities.DBDevice ad in mddcbEszkoz.ItemsSource)
            {
                if (ad.Id == device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(ad);
                    break;
                }
            }
        }

        #endregion úgynevezett Publikus metódusok

        #region Override eljárások

        /// <summary>
        /// Kioldaná a modell és az usercontrol közötti kapcsolatot
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        #endregion Override eljárások

        #region EventFüggvények

        private void UCKimutatasMozgasJogcim_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes first, so the reload and reselect happen only on the first Loaded
                // event.
                this.Loaded -= UCKimutatasMozgasJogcim_Loaded;

                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasMozgasJogcim_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Replaces the items with a freshly loaded device list sorted by Nev; refresh_OnClick
            // calls this before reading the selection.
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIKartyaErkezettSajatEszkozok();
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                List<DBDevice> l = new List<DBDevice>();
                // An empty selection means every device in the list. If the list is also empty,
                // _lekerdezes returns no rows.
                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice ad in mddcbEszkoz.Items)
                    {
                        l.Add(ad);
                    }
                }
                else
                {
                    foreach (DBDevice ad in mddcbEszkoz.SelectedItems)
                    {
                        l.Add(ad);
                    }
                }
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
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void _updateEntities(List<DBKimutatasKartyaErkezett> entities)
        {
            // Assigning a new collection raises the DependencyProperty change, so bound views pick
            // up the new rows.
            OCEntities = new ObservableCollection
                <TalsaTix.DatabaseManager.Entities.DBKimutatasKartyaErkezett>(entities);
        }

        /// <summary>
        /// Refreshes the icon of every tab; each item must be a MyImageTabItem, since the loop
        /// casts every one.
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

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #endregion EventFüggvények

        #region Async

        #region LekerdezesAsync
        /// <summary>
        /// Wraps _lekerdezes, so the whole per-device loop runs off the UI thread, not just one
        /// repository call.
        /// </summary>
        delegate List<DBKimutatasKartyaErkezett> AsyncLekerdezesDelegate(List<DBDevice> l, TalsaTix.DatabaseManager.Entities.FilterDateTime filter);
        private void LekerdezesAsync(List<DBDevice> l, TalsaTix.DatabaseManager.Entities.FilterDateTime filter)
        {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is passed as the state object so the callback can reach it for
            // EndInvoke.
            del.BeginInvoke(l, filter, LekerdezesCallbackMethod, del);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName));
        }

        /// <summary>
        /// Runs on the worker thread, and Send blocks it until the UI-side work is done. EndInvoke
        /// rethrows any exception from _lekerdezes for logging, and the finally block closes the
        /// progress bar either way.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object p)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)p;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    List<DBKimutatasKartyaErkezett> output = del.EndInvoke(result);
                    _updateEntities(output);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        /// <summary>
        /// Runs on the worker thread with one repository for all devices. Rows are appended in
        /// device order, then sorted ascending by DatumIdo so they read as one timeline. List.Sort
        /// is not stable, so rows with equal DatumIdo may change relative order. An empty device
        /// list skips the loop, so no division happens, and an empty list is returned.
        /// </summary>
        private List<DBKimutatasKartyaErkezett> _lekerdezes(List<DBDevice> l, TalsaTix.DatabaseManager.Entities.FilterDateTime filter)
        {
            List<DBKimutatasKartyaErkezett> output = new List<DBKimutatasKartyaErkezett>();
            int cn = 0;
            EszkozKimutatasRepository eszKimutatasRepository = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            foreach (DBDevice dev in l)
            {
                output.AddRange(eszKimutatasRepository.EszkozKimutatasKartyaErkezett(dev.Id, dev.EszkozTipus.Id, filter));
                ++cn;
                // Percent done after each device, truncated to an int: with 3 devices, 1/3*100 =
                // 33.3 gives 33, then 66, then 100.
                Program.SetProgressBarValue((int)((double)cn / l.Count * 100.0));
            }
            output.Sort(delegate(DBKimutatasKartyaErkezett a, DBKimutatasKartyaErkezett b)
            {
                return a.DatumIdo.CompareTo(b.DatumIdo);
            });
            return output;
        }

        #endregion LekerdezesAsync
        #endregion Async
    }
}
