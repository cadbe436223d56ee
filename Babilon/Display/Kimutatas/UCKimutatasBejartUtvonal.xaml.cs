/*
 * Lists DBKimutatasBejartUtvonal rows for one chosen device, or for every device in the dropdown,
 * over a date range. The user can export the rows or open a row's
 * WindowEszkozUtvonalErintettCsomopont by double-clicking it. A refresh reloads the device list
 * and works out which devices to query. It then runs _lekerdezes on a thread-pool thread, which
 * queries each device in turn, updates the progress bar and sorts the combined rows by start time.
 * The callback passes the result to the UI context captured at construction, where OCEntities is
 * replaced and the progress bar is closed. A device given to the constructor is preselected in the
 * dropdown.
 */
using Babilon.Display.Utils;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.WPF;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Web.UI.WebControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DataTable = System.Data.DataTable;
using Timer = System.Windows.Forms.Timer;

namespace Babilon.Display.Kimutatas
{
	/// <summary>
	/// Interaction logic for UCKimutatasBejartUtvonal.xaml
	/// </summary>
	public partial class UCKimutatasBejartUtvonal : UserControl, IDisposable
	{
#region DependencyProperties

        /// <summary>
        /// As with any collection default in PropertyMetadata, this one instance is shared by all
        /// controls of this type until a query assigns a new collection.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasBejartUtvonal>), typeof(UCKimutatasBejartUtvonal), new PropertyMetadata(new ObservableCollection<DBKimutatasBejartUtvonal>()));

#endregion

        /// <summary>
        /// Must be captured on the UI thread, because the query callback uses Send on it to reach
        /// UI elements.
        /// </summary>
        private SynchronizationContext _context;

        protected DBDevice _device = null;

        protected string _ucName = "";

		public UCKimutatasBejartUtvonal()
		{
			this.InitializeComponent();
            _ucName = "Bejárt útvonal";
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Loads the dropdown and selects the given device at once; the Loaded handler repeats both
        /// steps the first time the control loads.
        /// </summary>
        public UCKimutatasBejartUtvonal(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                this.SelectEszkoz(_device);
            }
        }

        #region Properties
        public ObservableCollection<DBKimutatasBejartUtvonal> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasBejartUtvonal>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Evaluated on each access; refresh_OnClick calls RefreshDateTimeFilter just before
        /// reading it.
        /// </summary>
        private FilterDateTime FDT
        {
            get
            {
                return this.dts.FilterDateTime;
            }
        }
#endregion

        #region Methods
        /// <summary>
        /// Lekérdezés indítása és paraméterezése
        /// </summary>
        /// <param name="l"></param>
        /// <param name="filter"></param>
        private void LekerdezesAsync(List<DBDevice> l, FilterDateTime filter)
        {
            // The delegate runs _lekerdezes on a thread-pool thread and is passed as state so the
            // callback can end it.
            var asyncDelegate = new AsyncLekerdezesDelegate(_lekerdezes);
            asyncDelegate.BeginInvoke(l, filter, LekerdezesCallbackMethod, asyncDelegate);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private delegate List<DBKimutatasBejartUtvonal> AsyncLekerdezesDelegate(List<DBDevice> l, FilterDateTime filter);

        /// <summary>
        /// Lekérdezés lefutása utáni CallBack
        /// </summary>
        /// <param name="ar"></param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback update = o =>
            {
                try
                {
                    var res = (IAsyncResult)o;
                    var delegate2 = (AsyncLekerdezesDelegate)res.AsyncState;
                    var l = delegate2.EndInvoke(res);

                    _updateEntities(l);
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

            _context.Send(update, ar);           
        }

        /// <summary>
        /// Runs off the UI thread. The rows of all devices are concatenated, then sorted by
        /// DatumIdoKezdo, so rows of different devices interleave by start time. An empty device
        /// list returns an empty list, and the division below is never reached.
        /// </summary>
        private List<DBKimutatasBejartUtvonal> _lekerdezes(List<DBDevice> l, FilterDateTime filter)
        {
            var list = new List<DBKimutatasBejartUtvonal>();
            var index = 0;

            // One repository serves every device in the list.
            var abbi = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            foreach (var item in l)
            {
                // Needs EszkozTipus on each device, since its Id is passed along with the device
                // Id.
                list.AddRange(abbi.EszkozKimutatasBejartUtvonal(item.Id, item.EszkozTipus.Id, filter));
                index++;
                // Percentage of devices done: with 4 devices the bar goes 25, 50, 75, 100.
                Program.SetProgressBarValue((int)(((double)index / (double)l.Count) * 100));
            }
            // List.Sort is not stable, so rows with equal start times may come out in any order.
            list.Sort((a, b) => a.DatumIdoKezdo.CompareTo(b.DatumIdoKezdo));

            return list;
        }

        /// <summary>
        /// Adatokkal tölti fel a datasource-t
        /// </summary>
        /// <param name="entities"></param>
        private void _updateEntities(List<DBKimutatasBejartUtvonal> entities)
        {
            // Replaces the bound collection instead of refilling it, so the grid receives the new
            // rows in one step.
            this.OCEntities = new ObservableCollection<DBKimutatasBejartUtvonal>(entities);
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Clearing the dropdown selection makes the next refresh query every listed device.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbEszkoz.SelectedItem = null;
            dts.SelectToday();
        }

        /// <summary>
        /// Matches by Id rather than by reference, so a DBDevice obtained elsewhere still finds its
        /// entry. When nothing matches, the selection is left unchanged. ItemsSource must already
        /// be loaded, which is why callers refresh the dropdown first.
        /// </summary>
        public void SelectEszkoz(DBDevice device)
        {
            foreach (DBDevice item in mddcbEszkoz.ItemsSource)
            {
                if (item.Id == device.Id)
                {
                    mddcbEszkoz.SelectedItem = item;
                    break;
                }
            }
        }
        public virtual void Dispose()
        {
            OCEntities.Clear();            
        }

#endregion

        #region Events

        private void UCKimutatasBejartUtvonal_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribing makes this run only on the first load, even though Loaded fires
                // again each time the control is re-added to the visual tree.
                this.Loaded -= UCKimutatasBejartUtvonal_Loaded;
                if (_device != null)
                {
                    this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    this.SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasBejartUtvonal_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        /// <summary>
        /// Dropdown frissítése
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // lekérdezés
            this.mddcbEszkoz.ItemsSource = DataSources.Instance.GetIUtvonalCsomopontSajatEszkozok();
            // Keeps the devices in ascending order of Nev each time the list is reloaded.
            this.mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The device list is reloaded before the selection is read, so an empty selection
                // queries the current set of devices.
                this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                var dbDevice = new List<DBDevice>();
                // No selection means every device listed in the dropdown is queried; otherwise
                // only the selected one is.
                if (mddcbEszkoz.SelectedItem == null)
                {
                    foreach (DBDevice item in mddcbEszkoz.Items)
                    {
                        dbDevice.Add(item);
                    }
                }
                else
                {
                    dbDevice.Add(mddcbEszkoz.SelectedItem as DBDevice);
                }
                // Updates the filter from the date controls before FDT is read for the query.
                this.dts.RefreshDateTimeFilter();
                this.LekerdezesAsync(dbDevice, FDT);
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
                Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null) return;
            foreach (MyImageTabItem tabItem in tc.Items)
            {
                _changeTabItemIcon(tabItem);
            }
        }
#endregion

		#region Methods
        /// <summary>
        /// Az aktuális fül ikonjainak csere
        /// </summary>
        /// <param name="ti"></param>
        private void _changeTabItemIcon(TabItem ti)
        {
            var tab = ti as MyImageTabItem;
            tab.ChangeImage();
        }

        private void _showUtvonalCsomopont(DBKimutatasBejartUtvonal bu)
        {
            // Opens a non-modal window centred on the main window, so several route windows can be
            // open at the same time.
            var w = new WindowEszkozUtvonalErintettCsomopont(bu)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false,
            };
            w.Show();
        }
		#endregion

        private void dataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // A double click with no row selected does nothing.
                var bu = this.dataGrid.SelectedItem as DBKimutatasBejartUtvonal;
                if (bu != null)
                    this._showUtvonalCsomopont(bu);

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "dataGrid_MouseDoubleClick", "Hiba az útvonal ellenörzőpontajinak megnyitásakor!");
            }


        }
	}
}
