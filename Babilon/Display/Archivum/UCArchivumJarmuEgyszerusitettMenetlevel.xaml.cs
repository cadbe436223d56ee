/*
 * Lets the user pick vehicles and a date range, loads their DBEgyszerusitettMenetlevel records on
 * a worker thread and opens a selected record as a report. refresh_OnClick gathers vehicle ids,
 * refreshes the date filter and starts LekerdezesAsync, which runs
 * ArchivumJarmuEgyszerusitettMenetlevel through BeginInvoke behind a progress bar.
 * LekerdezesCallbackMethod returns to the UI thread through the captured context, replaces
 * OCEntities and closes the progress bar. A selected record, by button or double-click, opens in a
 * view-only WindowReport.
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
    public partial class UCArchivumJarmuEgyszerusitettMenetlevel : UserControl
    {
        protected string _ucName = "";
        /// <summary>
        /// Must be captured on the UI thread: the query callback sends its work through this
        /// context to update the grid.
        /// </summary>
        private SynchronizationContext _context;
        
        public UCArchivumJarmuEgyszerusitettMenetlevel()
        {
            this.InitializeComponent();
            _ucName = "jármű egyszerűsített menetlevél";
            _context = SynchronizationContext.Current;
        }

        #region Delegate
        /// <summary>
        /// Wraps ArchivumRepository.ArchivumJarmuEgyszerusitettMenetlevel, so its signature must
        /// match that method; ids are int here.
        /// </summary>
        public delegate List<DBEgyszerusitettMenetlevel> AsyncLekerdezesDelegate(List<int> listEszkozId, FilterDateTime filter);
        #endregion

        #region OCEntities
        public ObservableCollection<DBEgyszerusitettMenetlevel> OCEntities
        {
            get { return (ObservableCollection<DBEgyszerusitettMenetlevel>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// The default value is one collection shared by every instance still on the default;
        /// _updateEntities gives each control its own after a query.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBEgyszerusitettMenetlevel>), typeof(UCArchivumJarmuEgyszerusitettMenetlevel), new PropertyMetadata(new ObservableCollection<DBEgyszerusitettMenetlevel>()));
        #endregion

        #region FilterDateTime
        /// <summary>
        /// Reads the dts selector's current range; it is only up to date after
        /// RefreshDateTimeFilter.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion

        #region Init
        /// <summary>
        /// Clears the rows and sets the range to this month; no query is started.
        /// </summary>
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
        /// Reloads all vehicles from DBJarmuProvider, sorted by the Rendszam property.
        /// </summary>
        private void MaxDropDownComboBoxJarmu_DropDownEvent(object sender)
        {
            this.mddcbJarmu.ItemsSource = DBJarmuProvider.Instance.GetOsszesJarmu().OC;
            this.mddcbJarmu.Sort("Rendszam", ListSortDirection.Ascending);
        }
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxJarmu_DropDownEvent(null);

                List<int> listJarmuId = new List<int>();
                // With nothing selected, every listed vehicle is queried: five listed and none
                // ticked sends five ids. The list is empty only if the provider returned no
                // vehicles.
                if(mddcbJarmu.SelectedItems.Count == 0)
                {
                    foreach(DBJarmu jarmu in mddcbJarmu.Items)
                    {
                        listJarmuId.Add(jarmu.Id);
                    }
                }
                else
                {
                    foreach(DBJarmu jarmu in mddcbJarmu.SelectedItems)
                    {
                        listJarmuId.Add(jarmu.Id);
                    }
                }

                this.dts.RefreshDateTimeFilter();
                // Returns immediately; errors from the query itself surface in the callback, not
                // in this catch.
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
        private void _updateEntities(List<DBEgyszerusitettMenetlevel> entities)
        {
            this.OCEntities = new ObservableCollection<DBEgyszerusitettMenetlevel>(entities);
        }
        private void bRiport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the selected record is reported; without a selection a warning is shown and
                // no window opens.
                DBEgyszerusitettMenetlevel selectedItem = dataGrid.SelectedItem as DBEgyszerusitettMenetlevel;
                if(selectedItem == null)
                {
                    Program.ShowWarningMessageBox("Nincs kiválasztott egyszerűsített menetlevél!", "Figyelmeztetés");
                    return;
                }

                WindowReport win = new WindowReport();
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // These Name values must match the dataset names in
                // ReportEgyszerusitettMenetlevel.rdlc; the header set holds just the selected
                // record, and the item set holds its ListEgyszerusitettMenetlevelItem.
                ReportDataSource dsMenetlevel = new ReportDataSource();
                dsMenetlevel.Name = "DSReportEgyszerusitettMenetlevel";
                dsMenetlevel.Value = new List<DBEgyszerusitettMenetlevel>() { selectedItem };

                ReportDataSource dsMenetlevelItem = new ReportDataSource();
                dsMenetlevelItem.Name = "DSReportEgyszerusitettMenetlevelItem";
                dsMenetlevelItem.Value = selectedItem.ListEgyszerusitettMenetlevelItem;

                win.AddDataSource(dsMenetlevel);
                win.AddDataSource(dsMenetlevelItem);
                // The data sources are added before Init loads the definition from the Report
                // folder under the program path; the window is modal, with edit buttons hidden.
                win.Init(System.IO.Path.Combine(Program.ProgramPath, "Report\\ReportEgyszerusitettMenetlevel.rdlc"));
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
            DBEgyszerusitettMenetlevel selectedItem = dataGrid.SelectedItem as DBEgyszerusitettMenetlevel;
            if(selectedItem == null)
                return;

            // Null arguments are acceptable because bRiport_Click ignores sender and e.
            this.bRiport_Click(null, null);
        }
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if(tc == null)
                return;

            // Each item is cast to MyImageTabItem, so a tab of any other type would throw; every
            // tab's image is updated on each change.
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
        private void LekerdezesAsync(List<int> listEszkozId, FilterDateTime filter)
        {
            // A new repository is created per query; the delegate travels as the async state so
            // the callback can end it.
            ArchivumRepository rep = new ArchivumRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(rep.ArchivumJarmuEgyszerusitettMenetlevel);
            worker.BeginInvoke(listEszkozId, filter, LekerdezesCallbackMethod, worker);
            // Shown after the query starts and closed only in the callback's finally block.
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
                    // EndInvoke rethrows any exception raised by the query, which the catch logs
                    // and reports.
                    List<DBEgyszerusitettMenetlevel> eredmeny = ald.EndInvoke(iar);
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
            // Send blocks the worker thread until the UI thread has run the update.
            _context.Send(callback, ar);
        }
        #endregion
    }
}
