/*
 * Shows DBParancs records for a chosen set of devices and users over the date range picked in dts,
 * fetched off the UI thread and exposed through the OCEntities dependency property.
 * refresh_OnClick reloads both combo box sources and collects device ids and user ids.
 * LekerdezesAsync then starts EszkozKimutatasRepository.EszkozKimutatasParancs through a
 * delegate's BeginInvoke. LekerdezesCallbackMethod returns to the thread captured in _context,
 * where EndInvoke yields the list and a new collection replaces OCEntities. A progress bar is
 * opened when the query starts and closed in the completion's finally block.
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
    /// Interaction logic for UCKimutatasParancs.xaml
    /// </summary>
    public partial class UCKimutatasParancs : UserControl, IDisposable
    {
        #region Private Fields

        protected string _ucName = "";
        /// <summary>
        /// Captured in the constructor so the worker-thread callback can get back to the creating
        /// thread. If Current is null at construction, the _context.Send call in
        /// LekerdezesCallbackMethod throws.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Device to preselect. Only the DeviceInformation constructor sets it, so with the
        /// parameterless constructor it stays null and no preselection happens.
        /// </summary>
        protected DBDevice _device;

        #endregion Private Fields

        #region Public Constructors

        public UCKimutatasParancs()
        {
            InitializeComponent();
            _ucName = "Eszköz parancs";
            _context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML parts and _context exist first. Both
        /// lists are filled before SelectEszkoz because SelectEszkoz iterates
        /// mddcbEszkoz.ItemsSource.
        /// </summary>
        public UCKimutatasParancs(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                MaxDropDownComboBox_DropDownEvent(null);
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        #endregion Public Constructors

        #region Delegates

        /// <summary>
        /// Matches the signature of EszkozKimutatasParancs so that method can run via BeginInvoke
        /// and EndInvoke.
        /// </summary>
        private delegate List<DBParancs> AsyncLekerdezesDelegate(List<uint> listEszkozId, List<int> listFelhasznaloId, FilterDateTime filter);

        #endregion Delegates

        #region Public Properties

        public ObservableCollection<DBParancs> OCEntities
        {
            get { return (ObservableCollection<DBParancs>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// refresh_OnClick calls dts.RefreshDateTimeFilter just before reading this.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Clears the bound collection in place rather than replacing it, empties both
        /// multi-selections and resets the date selector to today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbFelhasznalo.UnselectAll();
            mddcbEszkoz.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// Matches by Id rather than by reference, so a device object from elsewhere still finds
        /// its entry in the list. If no listed device has that Id, the current selection is left as
        /// it was.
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

        #endregion Public Methods

        #region Void methods

        /// <summary>
        /// Only the bound collection is emptied; nothing else is released here.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        /// <summary>
        /// Unsubscribes first so this body runs on the first Loaded only, even if the control is
        /// loaded again later. It repeats the constructor's fill-then-select steps for _device.
        /// </summary>
        private void UCKimutatasParancs_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasParancs_Loaded;
                if (_device != null)
                {
                    MaxDropDownComboBox_DropDownEvent(null);
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasParancsOLD_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName), null);
            }
        }

        /// <summary>
        /// Assigns a fresh user list on every call. It is also called with a null sender from the
        /// constructor, Loaded and refresh_OnClick.
        /// </summary>
        private void MaxDropDownComboBox_DropDownEvent(object sender)
        {
            mddcbFelhasznalo.ItemsSource = DBFelhasznaloProvider.Instance.GetOsszesFelhasznalo().OC;
            mddcbFelhasznalo.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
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
                MaxDropDownComboBox_DropDownEvent(null);
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // No selected device means all listed devices. For example, with three devices
                // listed and none selected, all three ids are sent; with one selected, only its id
                // is sent.
                List<uint> listEszkozId = new List<uint>();
                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice d in mddcbEszkoz.Items)
                    {
                        listEszkozId.Add(d.Id);
                    }
                }
                else
                {
                    foreach (DBDevice device in mddcbEszkoz.SelectedItems)
                    {
                        listEszkozId.Add(device.Id);
                    }
                }
                // Users have no such fallback: with none selected, an empty list is passed on as
                // is.
                List<int> listFelhasznaloId = new List<int>();
                foreach (DBFelhasznalo felhasznalo in mddcbFelhasznalo.SelectedItems)
                {
                    listFelhasznaloId.Add(felhasznalo.Id);
                }
                dts.RefreshDateTimeFilter();
                // Returns at once; the results arrive in LekerdezesCallbackMethod.
                LekerdezesAsync(listEszkozId, listFelhasznaloId, FDT);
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
        /// Assigns a new collection instead of refilling the old one, so anything bound to
        /// OCEntities sees one property change carrying the whole result.
        /// </summary>
        private void _updateEntities(List<DBParancs> entities)
        {
            OCEntities = new ObservableCollection<DBParancs>(entities);
        }

        /// <summary>
        /// Every tab is asked to change its image, not only the newly selected one.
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
        private void LekerdezesAsync(List<uint> listEszkozId, List<int> listFelhasznaloId, FilterDateTime filter)
        {
            // A new repository is built for each query from DataSources' repository info.
            EszkozKimutatasRepository ekr = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate ald = ekr.EszkozKimutatasParancs;
            // Delegate BeginInvoke runs the query on a thread-pool thread. The delegate itself is
            // passed as the async state so the callback can call EndInvoke on the same instance.
            ald.BeginInvoke(listEszkozId, listFelhasznaloId, filter, LekerdezesCallbackMethod, ald);
            // Opened after the query has started. CloseProgressBar runs in the completion's
            // finally block, so the bar closes on success and on failure.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Az aszinkron lekérdezés befejezése utáni callback metódus
        /// </summary>
        /// <param name="ar">aszinkron művelet</param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on the worker thread when the query ends. All UI work is wrapped in this
            // lambda.
            SendOrPostCallback completedCallback = o =>
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)iar.AsyncState;
                    // EndInvoke rethrows any exception from the query, so database errors land in
                    // the catch below.
                    List<DBParancs> entities = del.EndInvoke(iar);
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
            // Send blocks the worker until the lambda has run on the captured context, so
            // OCEntities is set and the bar closed before this method returns.
            _context.Send(completedCallback, ar);
        }

        #endregion Public Handlers

        #region DependencyProperties

        /// <summary>
        /// The default value gives OCEntities a non-null collection before any query, which Init
        /// and Dispose need when they call Clear.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBParancs>),
            typeof(UCKimutatasParancs), new PropertyMetadata(new ObservableCollection<DBParancs>()));

        #endregion DependencyProperties
    }
}
