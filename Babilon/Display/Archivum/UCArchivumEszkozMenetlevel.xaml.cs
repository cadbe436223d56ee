/*
 * Lets the user pick devices and a date range, loads the matching DBMenetlevel records on a worker
 * thread and opens a selected record as a report. refresh_OnClick collects device ids, refreshes
 * the date filter and calls LekerdezesAsync, which starts the repository query with BeginInvoke
 * and shows a progress bar. LekerdezesCallbackMethod returns to the UI thread through the captured
 * SynchronizationContext, swaps in the results and closes the progress bar. The report button and
 * a grid double-click share one handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Utils;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Microsoft.Reporting.WinForms;

namespace Babilon.Display.Archivum
{
    public partial class UCArchivumEszkozMenetlevel : UserControl
    {
        protected string _ucName = "";
        /// <summary>
        /// Captured at construction; the query callback sends its work through it, so the control
        /// must be created on the UI thread for the grid update to run there.
        /// </summary>
        private SynchronizationContext _context;
        
        public UCArchivumEszkozMenetlevel()
        {
            this.InitializeComponent();
            _ucName = "eszköz menetlevél";
            _context = SynchronizationContext.Current;
        }

        #region Delegate
        public delegate List<DBMenetlevel> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime filter);
        #endregion

        #region OCEntities
        public ObservableCollection<DBMenetlevel> OCEntities
        {
            get { return (ObservableCollection<DBMenetlevel>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// The default value is one collection shared by every control that has not set its own;
        /// before the first query, Init and Dispose clear that shared default.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBMenetlevel>), typeof(UCArchivumEszkozMenetlevel), new PropertyMetadata(new ObservableCollection<DBMenetlevel>()));
        #endregion

        #region FilterDateTime
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion

        #region Init
        public void Init()
        {
            OCEntities.Clear();
            this.dts.SelectThisMonth();
        }
        #endregion

        #region Dispose
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }
        #endregion

        #region Events
        /// <summary>
        /// Reloads the device list sorted by Nev; the sender is unused, so refresh_OnClick can call
        /// it with null.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            this.mddcbEszkoz.ItemsSource = DataSources.Instance.SajatEszkozok.Values;
            this.mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fills the combo box first so the fallback below has items even if the drop-down
                // was never opened.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                List<uint> listJarmuId = new List<uint>();
                // No selection means every listed device: with three devices listed and none
                // ticked, all three ids are sent.
                if(mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach(DBDevice jarmu in mddcbEszkoz.Items)
                    {
                        listJarmuId.Add(jarmu.Id);
                    }
                }
                else
                {
                    foreach(DBDevice jarmu in mddcbEszkoz.SelectedItems)
                    {
                        listJarmuId.Add(jarmu.Id);
                    }
                }

                // Must run before FDT is read, or the query would use the previous range.
                this.dts.RefreshDateTimeFilter();
                LekerdezesAsync(listJarmuId, FDT);
            }
            catch(Exception ex)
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
            catch(Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }
        /// <summary>
        /// Assigns a new collection instead of filling the current one, so all old rows are dropped
        /// at once.
        /// </summary>
        private void _updateEntities(List<DBMenetlevel> entities)
        {
            this.OCEntities = new ObservableCollection<DBMenetlevel>(entities);
        }
        private void bRiport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DBMenetlevel selectedItem = dataGrid.SelectedItem as DBMenetlevel;
                if(selectedItem == null)
                {
                    Program.ShowWarningMessageBox("Nincs kiválasztott kimutatás!", "Figyelmeztetés");
                    return;
                }

                WindowReport win = new WindowReport();
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // The Name values must match the dataset names in ReportMenetlevel.rdlc; the
                // header dataset is a one-element list, and the detail dataset is the record's
                // ListItem.
                ReportDataSource dsMenetlevel = new ReportDataSource();
                dsMenetlevel.Name = "DSReportMenetlevel";
                dsMenetlevel.Value = new List<DBMenetlevel>() { selectedItem };

                ReportDataSource dsMenetlevelItem = new ReportDataSource();
                dsMenetlevelItem.Name = "DSReportMenetlevelItem";
                dsMenetlevelItem.Value = selectedItem.ListItem;

                win.AddDataSource(dsMenetlevel);
                win.AddDataSource(dsMenetlevelItem);
                win.Init(System.IO.Path.Combine(Program.ProgramPath, "Report\\ReportMenetlevel.rdlc"));
                win.ucEditButtons.Visibility = Visibility.Collapsed;
                win.ShowDialog();
            }
            catch(Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bRiport_Click", string.Format("Hiba a riport megnyitásakor!"));
            }
        }
        private void dataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Checked here so a double-click with no row selected does nothing instead of showing
            // the warning.
            DBMenetlevel selectedItem = dataGrid.SelectedItem as DBMenetlevel;
            if(selectedItem == null)
                return;

            this.bRiport_Click(null, null);
        }
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if(tc == null)
                return;

            // Every item of the TabControl must be a MyImageTabItem or the cast throws; all tabs
            // are refreshed, not only the newly selected one.
            foreach(MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }
        private void _changeTabItemIcon(TabItem ti)
        {
            MyImageTabItem mti = ti as MyImageTabItem;
            mti.ChangeImage();
        }
        #endregion

        #region Lekerdezes
        /// <summary>
        /// The delegate is passed as the async state so the callback can call EndInvoke on it; the
        /// progress bar is closed only by that callback.
        /// </summary>
        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime filter)
        {
            ArchivumRepository rep = new ArchivumRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(rep.ArchivumEszkozEgyszerusitettUtvonal);
            worker.BeginInvoke(listEszkozId, filter, LekerdezesCallbackMethod, worker);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }
        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate ald = (AsyncLekerdezesDelegate)iar.AsyncState;
                    // EndInvoke returns the result or rethrows the query's exception into the
                    // catch below.
                    List<DBMenetlevel> eredmeny = ald.EndInvoke(iar);
                    this._updateEntities(eredmeny);

                }
                catch(Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            // Runs the callback on the UI thread and blocks this worker thread until it finishes.
            _context.Send(callback, ar);
        }
        #endregion

    }
}
