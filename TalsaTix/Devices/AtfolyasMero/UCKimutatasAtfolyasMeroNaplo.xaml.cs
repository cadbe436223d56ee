/*
 * A WPF user control that queries one flow meter device's log records for a date range and
 * optional log types, and shows them in a grid. Clicking refresh reads the device from the device
 * combo box and collects the chosen types. It then runs the repository query on a thread-pool
 * thread through a delegate's BeginInvoke while a progress bar is shown. The callback returns to
 * the SynchronizationContext captured in the constructor, where it ends the call, replaces
 * OCEntities with the results and closes the progress bar. The device list is loaded on first use
 * and sorted by Nev.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Interop;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using Babilon.Display;
using System.Windows;
using System.ComponentModel;
using TalsaTix;
using Babilon.Display.Utils;
using TalsaTix.Classes;

namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// Interaction logic for UCKimutatasAtfolyasMeroNaplo.xaml
    /// </summary>
    public partial class UCKimutatasAtfolyasMeroNaplo : UserControl
    {
        #region Properties

        /// <summary>
        /// The collection in the metadata is created once at registration and is the value of every
        /// instance until _updateEntities assigns a new one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<AtfolyasMeroDBNaploRekord>), typeof(UCKimutatasAtfolyasMeroNaplo), new PropertyMetadata(new ObservableCollection<AtfolyasMeroDBNaploRekord>()));

        public ObservableCollection<AtfolyasMeroDBNaploRekord> OCEntities
        {
            get
            {
                return (ObservableCollection<AtfolyasMeroDBNaploRekord>)GetValue(OCEntitiesProperty);
            }
            set
            {
                SetValue(OCEntitiesProperty, value);
            }
        }
        /// <summary>
        /// D Time selector alapján lekérdezhető dátum adatnak átalakítva
        /// </summary>
        private FilterDateTime FDT { get { return dts.FilterDateTime; } }

        #endregion Properties

        /// <summary>
        /// Captured on the constructing thread, normally the UI thread, so the query callback can
        /// be run there.
        /// </summary>
        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        /// <summary>
        /// Aszinkron lekérdezéshez a delegate osztály
        /// </summary>
        public delegate List<AtfolyasMeroDBNaploRekord> AsyncLekerdezesDelegate(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus);

        #region init, dispose

        public UCKimutatasAtfolyasMeroNaplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";
            _context = SynchronizationContext.Current;

            Loaded += new RoutedEventHandler(UCKimutatasPatrolNaplo_Loaded);

            // The log type list is filled once here and sorted by Nev; Init only clears its
            // selection.
            mddcbLogTipus.ItemsSource = Devices.AtfolyasMero.AtfolyasMeroLogType.GetEszkozOsszesLogTipusEnum();
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);
        }

        /// <summary>
        /// Stores the device and preselects it in the combo box, which first loads the device list.
        /// </summary>
        public UCKimutatasAtfolyasMeroNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
        }

        /// <summary>
        /// Minden kimutatás felület betöltésekor lefut az alapok beállításához
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        #endregion init

        public void SelectEszkoz()
        {
            // Without a stored device nothing is selected and the device list stays unloaded.
            if (_device == null) return;
            // Ensures ItemsSource is filled before it is enumerated below.
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);

            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                // Matches by Id, so an equal device in the loaded list is selected even when it is
                // a different object.
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }

        }
        #region EventHandlers

        private void UCKimutatasPatrolNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler removes itself so it runs on the first Loaded event only; a new
                // delegate over the same method is enough to remove it, because delegate equality
                // compares target and method.
                Loaded -= new RoutedEventHandler(UCKimutatasPatrolNaplo_Loaded);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasPatrolNaplo_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        /// <summary>
        /// ha még nincs lista akkor lekérni és tárolni
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                // Fetched for AtfolyasMeroDeviceType.ID only while ItemsSource is still null, so
                // later calls reuse the first result.
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(AtfolyasMeroDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);//végén rendezúnk
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                // The selection is read again on every click and overwrites _device, so a device
                // given to the constructor only sets the initial choice.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }
                List<int> selectedLogTipusBySchluesselId = new List<int>();
                foreach (EnumEntity ee in mddcbLogTipus.SelectedItems)
                {
                    // Collects the Tipus of each selected log type; when nothing is selected an
                    // empty list is passed on.
                    selectedLogTipusBySchluesselId.Add(ee.Tipus);
                }

                //filter lekérája belül`
                dts.RefreshDateTimeFilter();
                // FDT is read after the filter refresh above, so the query gets the range
                // currently set in dts.
                LekerdezesAsync(_device.Id, FDT, selectedLogTipusBySchluesselId);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// kimutatás grid feltöltése
        /// </summary>
        private void _updateEntities(List<AtfolyasMeroDBNaploRekord> entities)
        {
            // A new collection replaces the old one instead of being filled item by item, so the
            // binding sees a single property change.
            OCEntities = new ObservableCollection<AtfolyasMeroDBNaploRekord>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;

            // Every tab's icon is updated, not only the newly selected one; each item must be a
            // MyImageTabItem, or the foreach cast throws.
            foreach (MyImageTabItem mti in tc.Items)
            {
                _changeTabItemIcon(mti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passes dataGrid to the shared export helper; any exception is logged and shown
                // instead of leaving the click handler.
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }
        #endregion EventHandlers

        #region Asyn feldolgozás

        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            // A new repository is built for each query from DataSources' repository info.
            AtfolyasMeroNaploRepository entRep = new AtfolyasMeroNaploRepository(DataSources.Instance.CreateRepositoryInfo());

            AsyncLekerdezesDelegate dbDelegate = new AsyncLekerdezesDelegate(entRep.EszkozKimutatasAtfolyasMeroFejlesztoiNaplo);
            // The delegate itself is the async state so the callback can call EndInvoke on it;
            // BeginInvoke returns at once and the query runs on a thread-pool thread.
            dbDelegate.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), dbDelegate);
            // The progress bar is shown after the call has started, and the callback closes it in
            // its finally block whether or not the query failed.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // The body runs on the captured context because _updateEntities sets a dependency
            // property, which must happen on the control's own thread.
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate deleg = (AsyncLekerdezesDelegate)result.AsyncState;
                    // EndInvoke returns the query's list, or rethrows an exception raised by the
                    // query, which the catch below logs and shows.
                    List<AtfolyasMeroDBNaploRekord> entities = deleg.EndInvoke(result);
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
            // Send blocks the worker thread until the captured context has run the callback.
            _context.Send(callback, ar);
        }

        #endregion Asyn feldolgozás
    }
}
