/*
 * Lets the user pick a device and a date range, runs a repository query for that device on a
 * thread-pool thread, and shows the returned records in two places: a data grid bound to
 * OCEntities, and the ucSav control, which gets one interval per record. A query starts from
 * refresh_OnClick, either directly or through the four preset-range methods. LekerdezesAsync hands
 * the repository call to a delegate's BeginInvoke. LekerdezesCallbackMethod then marshals the
 * result back through the SynchronizationContext captured at construction. Every internal caller
 * refills the device combo before selecting or reading a device, so selection is done by Id.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Babilon.Display;
using Babilon.Display.Utils;
using System.Threading;
using System.Collections.ObjectModel;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasBekapcsolva.xaml
    /// </summary>
    public partial class UCKimutatasBekapcsolva : UserControl, IDisposable
    {
        /// <summary>
        /// Captured in the constructor and used by the query callback to run grid and band updates
        /// on the thread that created the control. The control must therefore be constructed on a
        /// thread that has a SynchronizationContext.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Backs OCEntities; query results replace the whole collection rather than editing it in
        /// place.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasBekapcsolva>), typeof(UCKimutatasBekapcsolva), new PropertyMetadata(new ObservableCollection<DBKimutatasBekapcsolva>()));

        protected string _ucName = "";
        protected DBDevice _device;
        /// <summary>
        /// Reads SynchronizationContext.Current, so it has to run on the UI thread; the fixed size
        /// 980 is handed to ucSav.
        /// </summary>
        public UCKimutatasBekapcsolva()
        {
            InitializeComponent();
            _ucName = "Eszköz bekapcsolva";
            _context = SynchronizationContext.Current;
            ucSav.InitSize(980);
        }

        public UCKimutatasBekapcsolva(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                // The combo has to be filled before SelectEszkoz can find the device; the Loaded
                // handler repeats both steps once the control is loaded.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        public ObservableCollection<DBKimutatasBekapcsolva> OCEntities
        {
            set { SetValue(OCEntitiesProperty, value); }
            get { return (ObservableCollection<DBKimutatasBekapcsolva>)GetValue(OCEntitiesProperty); }
        }

        /// <summary>
        /// Date range held by the dts selector; refresh_OnClick reads it only after
        /// RefreshDateTimeFilter.
        /// </summary>
        private FilterDateTime FDT { get { return dts.FilterDateTime; } }

        /// <summary>
        /// Returns to an empty state without running a query: clears the current grid collection
        /// and the band, drops the device selection and sets the range back to today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucSav.Clear();
            mddcbEszkoz.SelectedItem = null;
            dts.SelectToday();
        }

        public void LoadSettings(SettingsKimutatasBekapcsolva settings)
        {
            dataGrid.Settings = settings.DGS;
        }

        /// <summary>
        /// Each preset method sets the range on dts and then runs the same path as the refresh
        /// button, so a device must already be selected or only the warning appears.
        /// </summary>
        public void BekapcsolvaMa()
        {
            dts.SelectToday();
            refresh_OnClick(null, null);
        }

        public void BekapcsolvaTegnap()
        {
            dts.SelectYesterday();
            refresh_OnClick(null, null);
        }

        public void BekapcsolvaAHeten()
        {
            dts.SelectThisWeek();
            refresh_OnClick(null, null);
        }

        public void BekapcsolvaMultHeten()
        {
            dts.SelectLastWeek();
            refresh_OnClick(null, null);
        }

        /// <summary>
        /// Matches by Id rather than by reference, since the combo items may be different objects
        /// from the device passed in; if no item matches, the current selection is left as it was.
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

        #region IDisposable Members

        /// <summary>
        /// Empties the grid collection and the band; a later query fills them again.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucSav.Clear();
        }

        #endregion

        private void UCKimutatasBekapcsolva_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes first so the device preselection runs only on the first Loaded
                // event.
                this.Loaded -= UCKimutatasBekapcsolva_Loaded;
                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasBekapcsolva_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        #region Events

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Reloads the device list each time the drop-down opens and before every query, then
            // sorts it by Nev.
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIMozgasSajatEszkozok();
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // _device is overwritten with the current selection, so a device passed to the
                // constructor counts only while it is still selected.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                // Recomputes the range before FDT is read, so preset or edited dates reach the
                // query.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, _device.EszkozTipus.Id, FDT);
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

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the band from scratch, one SavItem per record with start from
        /// DatumIdoBekapcsolas and end from DatumIdoKikapcsolas, so three records give three
        /// intervals; an empty list leaves the band initialised with no items.
        /// </summary>
        private void _updateEntities(List<DBKimutatasBekapcsolva> entities)
        {
            ucSav.Clear();
            List<SavItem> lSI = new List<SavItem>();
            foreach (DBKimutatasBekapcsolva item in entities)
            {
                SavItem si = new SavItem();
                si.DatumIdoKezdo = item.DatumIdoBekapcsolas;
                si.DatumIdoVeg = item.DatumIdoKikapcsolas;
                lSI.Add(si);
            }
            ucSav.Init(lSI, "Bekapcsolás", "volt bekapcsolva");
            // A new collection is assigned instead of filling the old one, so the grid rebinds
            // once to the full result.
            OCEntities = new ObservableCollection<DBKimutatasBekapcsolva>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            // On any tab change every tab gets ChangeImage, not only the newly selected one; the
            // foreach casts each item, so every tab item must be a MyImageTabItem.
            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        /// <summary>
        /// A new repository is created for each query, and the worker delegate is passed as the
        /// async state so the callback can call EndInvoke on the same instance.
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, Int32 eszkozTipus, TalsaTix.DatabaseManager.Entities.FilterDateTime filter)
        {
            EszkozKimutatasRepository repo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(repo.EszkozKimutatasBekapcsolva);
            worker.BeginInvoke(eszkozId, eszkozTipus, filter,  LekerdezesCallbackMethod, worker);
            // The progress bar is shown after the query is queued; it is closed in the callback
            // whether the query succeeds or fails.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            
            // Runs on the UI thread; EndInvoke returns the list or rethrows whatever the
            // repository threw, which then lands in the catch block.
            SendOrPostCallback callBack = delegate(object o)
                {
                    try
                    {
                        IAsyncResult result = (IAsyncResult)o;
                        AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                        List<DBKimutatasBekapcsolva> entities = del.EndInvoke(result);
                        _updateEntities(entities);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                    }
                    finally
                    {
                        // In finally so the progress bar closes even when EndInvoke or the update
                        // throws.
                        Program.CloseProgressBar();
                    }
                };
            // Send blocks the worker thread until the UI-thread update has finished.
            _context.Send(callBack, ar);
        }
        
        #endregion

        #region Delegates

        /// <summary>
        /// Same parameters and return type as repo.EszkozKimutatasBekapcsolva, so that method can
        /// be wrapped and run through BeginInvoke/EndInvoke.
        /// </summary>
        private delegate List<DBKimutatasBekapcsolva> AsyncLekerdezesDelegate(uint eszkozId, Int32 eszkozTipus, TalsaTix.DatabaseManager.Entities.FilterDateTime filter);
        
        #endregion
    }
}
