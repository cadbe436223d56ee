/*
 * A WPF user control that lists DBKimutatasKartyaErkezett records for a chosen set of devices and
 * date range, and opens a DBKartya editor for the selected row. refresh_OnClick reloads the device
 * list and gathers either the selected devices or all listed ones. It reads the filter from dts
 * and starts _lekerdezes on a background thread through an asynchronous delegate call.
 * LekerdezesCallbackMethod then uses the SynchronizationContext captured in the constructor to
 * move back to that thread. There it replaces OCEntities and closes the progress bar that
 * LekerdezesAsync opened.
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
    /// Interaction logic for UCKimutatasIsmeretlenKartyaErkezett.xaml
    /// </summary>
    public partial class UCKimutatasIsmeretlenKartyaErkezett : UserControl, IDisposable
    {
        #region Dependency Propecties

        /// <summary>
        /// The default value is one collection instance created at registration. _updateEntities
        /// swaps in a new collection, while Init and Dispose clear whichever collection is current.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof (ObservableCollection<DBKimutatasKartyaErkezett>), typeof (UCKimutatasIsmeretlenKartyaErkezett), new PropertyMetadata(new ObservableCollection<DBKimutatasKartyaErkezett>()));

        #endregion

        #region Property

        public ObservableCollection<DBKimutatasKartyaErkezett> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasKartyaErkezett>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// The filter is read from dts each time it is accessed, which is why refresh_OnClick calls
        /// dts.RefreshDateTimeFilter first.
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
        /// Captured on the thread that constructs the control; LekerdezesCallbackMethod sends
        /// result handling back through it.
        /// </summary>
        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DBDevice _device;

        public UCKimutatasIsmeretlenKartyaErkezett()
        {
            InitializeComponent();
            _ucName = "Ismeretlen kártya";
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Loads the device list and preselects the matching device. The Loaded handler repeats the
        /// same two steps once more.
        /// </summary>
        public UCKimutatasIsmeretlenKartyaErkezett(DeviceInformation di): this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        /// <summary>
        /// Resets the view: no results, no device selection and a date range of today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbEszkoz.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// Matching is by Id because ItemsSource is replaced with a fresh list on every load, so
        /// the given object need not be one of its items. Only the first match is selected, and no
        /// match leaves the selection as it was.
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

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        private void UCKimutatasIsmeretlenKartyaErkezett_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribing first makes the body run only on the first Loaded event, even if
                // the control is loaded again later.
                Loaded -= UCKimutatasIsmeretlenKartyaErkezett_Loaded;
                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasIsmeretlenKartyaErkezett_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName), null);
            }
        }

        /// <summary>
        /// Runs on every drop-down and before every query, so the list reflects the current data
        /// source, sorted by Nev ascending.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIIsmeretlenKartyaErkezettSajatEszkozok();
            mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                List<DBDevice> l = new List<DBDevice>();
                // An empty selection means every listed device is queried. For example, with three
                // devices listed and none selected, all three go to the query.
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
                // Must precede the FDT read on the next line, or the query would use the previous
                // filter values.
                dts.RefreshDateTimeFilter();
                // Returns at once; results arrive later through LekerdezesCallbackMethod.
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
        /// Assigning a new collection raises one property change for the bound grid instead of one
        /// notification per added row.
        /// </summary>
        private void _updateEntities(List<DBKimutatasKartyaErkezett> l)
        {
            OCEntities = new ObservableCollection<DBKimutatasKartyaErkezett>(l);
        }

        /// <summary>
        /// Every tab item, not just the newly selected one, is cast to MyImageTabItem and asked to
        /// update its image.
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
                    Program.ShowWarningMessageBox("Nincs kijelölve kártya!", "Figyelmeztetés", null);
                    return;
                }

                // Only the card number and standard are taken from the selected row; the other
                // DBKartya fields keep their defaults.
                var json = new DBKartya();
                json.Szam = item.KartyaSzam;
                json.Szabvany = item.KartyaSzabvany;

                var wek = new WindowEditKartya(false)
                {
                    Entity = json,
                    Owner = Application.Current.MainWindow
                };
                // The number text box is filled directly, in addition to being passed through
                // Entity.
                wek.tbKartyaSzam.Text = json.Szam.ToString();
                var res = wek.ShowDialog();
                // ShowDialog returns a nullable bool, so a cancelled or closed dialog (false or
                // null) skips the provider refresh.
                if (res == true)
                {
                    DBKartyaProvider.Instance.RefreshEntity(wek.Entity.Copy());
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasIsmeretlenKartyaErkezett_ExtraButton1Event", "Hiba a kártya szerkesztő megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the editor only when a row is selected; bRegisztracio_Click rereads the selection
        /// itself, so null arguments are enough.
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
                Program.LogExceptionAndMessageBox(ex, "dataGrid_MouseDoubleClick", "Hiba a kártya szerkesztő megnyitásakor!");
            }
        }

        #region Lekérdezés

        /// <summary>
        /// Its BeginInvoke/EndInvoke pair runs _lekerdezes on a thread-pool thread and returns its
        /// result or exception to the caller.
        /// </summary>
        private delegate List<DBKimutatasKartyaErkezett> AsyncLekerdezesDelegate(List<DBDevice> l, FilterDateTime filter);

        private void LekerdezesAsync(List<DBDevice> l, FilterDateTime filter)
        {
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is passed as the state object so the callback can retrieve it and call
            // EndInvoke.
            worker.BeginInvoke(l, filter, LekerdezesCallbackMethod, worker);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Send blocks the worker thread until the result is applied on the captured context's
            // thread.
            _context.Send(o =>
            {
                try
                {
                    IAsyncResult res = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)res.AsyncState;
                    // EndInvoke rethrows any exception from _lekerdezes, which the catch below
                    // reports.
                    List<DBKimutatasKartyaErkezett> l = del.EndInvoke(res);

                    _updateEntities(l);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Closes the progress bar whether the query succeeded or failed.
                    Program.CloseProgressBar();
                }
            }, ar);
        }

        /// <summary>
        /// Runs on the worker thread with one repository shared across all devices. Progress is i /
        /// Count × 100, so after two of three devices the bar is set to 66. An empty list skips the
        /// loop and returns an empty result without dividing.
        /// </summary>
        private List<DBKimutatasKartyaErkezett> _lekerdezes(List<DBDevice> l, FilterDateTime filter)
        {
            var l2 = new List<DBKimutatasKartyaErkezett>();
            int i = 0;
            EszkozKimutatasRepository eszkozKimutatasRepository = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

            foreach (var item in l)
            {
                l2.AddRange(eszkozKimutatasRepository.EszkozKimutatasIsmeretlenKartyaErkezett(item.Id, item.EszkozTipus.Id, filter));
                i++;
                Program.SetProgressBarValue((int)(((double)i / (double)l.Count) * 100));
            }

            // Orders the merged per-device results by DatumIdo ascending. List.Sort is not stable,
            // so rows with equal times may come out in any order.
            l2.Sort((a, b) => a.DatumIdo.CompareTo(b.DatumIdo));
            return l2;
        }
               
        
        #endregion
        
    }
}
