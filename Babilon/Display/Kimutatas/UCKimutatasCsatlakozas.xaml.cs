/*
 * Shows query results for one selected device over a date range, both in a data grid bound to
 * OCEntities and in the ucSav band, which takes the record list directly. refresh_OnClick refills
 * the device combo from DataSources.Instance.SajatEszkozok.Values, reads the selection and
 * refreshes the date filter. It then calls LekerdezesAsync, which runs the repository query by
 * device Id alone on a thread-pool thread. LekerdezesCallbackMethod passes the result
 * synchronously to the SynchronizationContext captured in the constructor, where the band and grid
 * are rebuilt and the progress bar is closed.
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
    /// Interaction logic for UCKimutatasCsatlakozas.xaml
    /// </summary>
    public partial class UCKimutatasCsatlakozas : UserControl, IDisposable
    {
        /// <summary>
        /// Set from SynchronizationContext.Current in the constructor; without one, the query
        /// callback cannot reach the UI thread.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Backs OCEntities; each finished query assigns a new collection here.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBCsatlakozas>), typeof(UCKimutatasCsatlakozas), new PropertyMetadata(new ObservableCollection<DBCsatlakozas>()));

        protected string _ucName = "";
        protected DBDevice _device;
        /// <summary>
        /// Must run on the UI thread because it captures the current synchronization context; the
        /// fixed size 980 is handed to ucSav.
        /// </summary>
        public UCKimutatasCsatlakozas()
        {
            InitializeComponent();
            _ucName = "Eszköz csatlakozás";
            _context = SynchronizationContext.Current;
            ucSav.InitSize(980);
        }

        public UCKimutatasCsatlakozas(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
            if (_device != null)
            {
                // Fills the combo first so SelectEszkoz has items to search; the Loaded handler
                // does the same again once the control is loaded.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        public ObservableCollection<DBCsatlakozas> OCEntities
        {
            set { SetValue(OCEntitiesProperty, value); }
            get { return (ObservableCollection<DBCsatlakozas>)GetValue(OCEntitiesProperty); }
        }

        /// <summary>
        /// Read only after dts.RefreshDateTimeFilter in refresh_OnClick.
        /// </summary>
        private FilterDateTime FDT { get { return dts.FilterDateTime; } }

        /// <summary>
        /// Clears the current results and selection and resets the range to today; no query is run.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucSav.Clear();
            mddcbEszkoz.SelectedItem = null;
            dts.SelectToday();
        }

        public void LoadSettings(SettingsKimutatasCsatlakozas settings)
        {
            dataGrid.Settings = settings.DGS;
        }

        /// <summary>
        /// Compares Ids because the combo items may not be the same objects as the device passed
        /// in; with no match the selection is unchanged.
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
        /// Only empties the grid collection and the band; the control can be queried again
        /// afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucSav.Clear();
        }

        #endregion

        private void UCKimutatasCsatlakozas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detaches itself so the preselection happens on the first Loaded only.
                this.Loaded -= UCKimutatasCsatlakozas_Loaded;
                if (_device != null)
                {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasCsatlakozas_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        #region Events

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // The list comes from the Values of SajatEszkozok and is reloaded on each drop-down
            // and before each query.
            mddcbEszkoz.ItemsSource = DataSources.Instance.SajatEszkozok.Values;
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // The device used for the query is whatever is selected after the refill,
                // replacing any device given to the constructor.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                // Updates the range before FDT is read, so the query uses the dates currently
                // shown.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT);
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

        private void _updateEntities(List<DBCsatlakozas> entities)
        {
            ucSav.Clear();
            // Unlike the other list, the band takes the DBCsatlakozas records directly, without
            // converting them to SavItem intervals.
            ucSav.Init(entities);
            OCEntities = new ObservableCollection<DBCsatlakozas>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every tab gets ChangeImage on each selection change; the foreach cast requires each
            // tab item to be a MyImageTabItem.
            TabControl tc = sender as TabControl;
            if (tc == null) return;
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
        /// Only the device Id and the range are sent; the delegate itself is passed as async state
        /// for EndInvoke in the callback.
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, TalsaTix.DatabaseManager.Entities.FilterDateTime filter)
        {
            EszkozKimutatasRepository repo = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(repo.EszkozKimutatasCsatlakozas);
            worker.BeginInvoke(eszkozId, filter, LekerdezesCallbackMethod, worker);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {

            // Executed on the UI thread via _context; any exception from the repository is
            // rethrown by EndInvoke and reported in the catch block.
            SendOrPostCallback callBack = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                    List<DBCsatlakozas> entities = del.EndInvoke(result);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Always closes the progress bar opened in LekerdezesAsync, on success or
                    // failure.
                    Program.CloseProgressBar();
                }
            };
            // Synchronous: the pool thread waits here until the grid and band are updated.
            _context.Send(callBack, ar);
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Matches the parameters and return type of repo.EszkozKimutatasCsatlakozas so it can be
        /// run with BeginInvoke/EndInvoke.
        /// </summary>
        private delegate List<DBCsatlakozas> AsyncLekerdezesDelegate(uint eszkozId, TalsaTix.DatabaseManager.Entities.FilterDateTime filter);

        #endregion
    }
}
