/*
 * Builds an operating statistics table for a set of vehicles over a date range and can print it as
 * a report. Refresh uses the selected vehicles, or every vehicle in the dropdown if none is
 * selected, and runs the query on a delegate's background thread while a progress bar is shown.
 * For each vehicle the background method builds a simplified trip log and turns it into one
 * summary row, leaving out vehicles whose log has no items, and moves the progress bar after each
 * vehicle. The callback returns to the UI thread through the captured SynchronizationContext and
 * stores the result in _kim, which feeds both the grid and the report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Microsoft.Reporting.WinForms;
using Babilon.Display;
using Babilon.Display.Utils;
using Babilon.Display.Windows;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasJarmuUzemelesiStatisztika : UserControl
    {
        /// <summary>
        /// Backing store for OCEntities; the default collection is created once in the metadata and
        /// shared by instances that never assign their own.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities",
                                                                                                   typeof(ObservableCollection<DBKimutatasJarmuKullancs3NSHaviItem>),
                                                                                                   typeof(UCKimutatasJarmuUzemelesiStatisztika),
                                                                                                   new PropertyMetadata
                                                                                                       (new ObservableCollection<DBKimutatasJarmuKullancs3NSHaviItem>()));

        /// <summary>
        /// Matches _lekerdezes, so the vehicle list query can run through BeginInvoke and end with
        /// EndInvoke.
        /// </summary>
        public delegate DBKimutatasJarmuKullancs3NSHavi AsyncLekerdezesDelegate(IList list, DateTime mettol, DateTime meddig);
        /// <summary>
        /// Captured in the constructor; the callback uses it to run the result handling on the UI
        /// thread.
        /// </summary>
        SynchronizationContext _context = null;
        protected String _ucName = "";

        /// <summary>
        /// No web browser is assigned here, because this control only uses the builder to compute
        /// trip logs, not to draw maps.
        /// </summary>
        private EgyszerusitettMenetlevelKeszito _keszito;

        public ObservableCollection<DBKimutatasJarmuKullancs3NSHaviItem> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasJarmuKullancs3NSHaviItem>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }


        /// <summary>
        /// Date range from the dts control, read after RefreshDateTimeFilter has updated it.
        /// </summary>
        FilterDateTime FDT { get { return dts.FilterDateTime; } }

        /// <summary>
        /// Has to run on the UI thread, since SynchronizationContext.Current captured here is the
        /// target of the callback's Send.
        /// </summary>
        public UCKimutatasJarmuUzemelesiStatisztika()
        {
            InitializeComponent();
            _ucName = "jármű üzemelési statisztika";

            //1. - a UI szál szinkronkontextusának eltárolása a thread feletti kontrollhoz
            _context = SynchronizationContext.Current;

            _keszito = new EgyszerusitettMenetlevelKeszito();
            // The control drives the progress bar itself, per vehicle in _lekerdezes, so the
            // builder's own progress bar handling is switched off.
            _keszito.IsProgressBar = false;
        }

        /// <summary>
        /// Resets the grid, deselects every vehicle and selects the current month; there is no map
        /// to clear in this control.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbJarmu.UnselectAll();
            dts.SelectThisMonth();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        #region Delegates

        /// <summary>
        /// Reloads all vehicles on each dropdown opening, sorted by Rendszam ascending; refresh
        /// also calls it so the item list is current.
        /// </summary>
        private void MaxDropDownComboBoxJarmu_DropDownEvent(object sender)
        {
            // A nyitáskor betöltjük / frissítjük az adatokat.
            mddcbJarmu.ItemsSource = DBJarmuProvider.Instance.GetOsszesJarmu().OC;
            mddcbJarmu.Sort("Rendszam", System.ComponentModel.ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                //a comboboxok aktualizálása
                MaxDropDownComboBoxJarmu_DropDownEvent(null);
                List<DBJarmu> list = new List<DBJarmu>();
                // An empty or null selection means all vehicles: the loop takes every item the
                // dropdown holds after the reload above.
                if (mddcbJarmu.SelectedItems == null || mddcbJarmu.SelectedItems.Count == 0)
                {
                    foreach (DBJarmu item in mddcbJarmu.Items)
                    {
                        list.Add(item);
                    }
                }
                else
                {
                    foreach (DBJarmu item in mddcbJarmu.SelectedItems)
                    {
                        list.Add(item);
                    }
                }
                // The filter is refreshed before reading FDT, so the query uses the dates
                // currently set in the pickers.
                dts.RefreshDateTimeFilter();
                // Starts the background query and returns at once; the callback later writes the
                // result into _kim.
                LekerdezesAsync(list, FDT.MettolDatumIdo, FDT.MeddigDatumIdo);
                // A new collection built from _kim's item list is assigned, so the bound grid gets
                // it through the dependency property.
                OCEntities = new ObservableCollection<DBKimutatasJarmuKullancs3NSHaviItem>(_kim.ListDBKimutatasJarmuKullancs3NSHaviItem);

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
                // Exports the grid's current contents; failures are logged and shown rather than
                // rethrown.
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void bRiport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no rows there is nothing to print, so the report window is not opened.
                if (OCEntities.Count == 0)
                {
                    Program.ShowWarningMessageBox("Nincs egyszerűsített menetlevél!", "Figyelmeztetés");
                    return;
                }
                WindowReport _wreport = new WindowReport();
                _wreport.Owner = Application.Current.MainWindow;
                _wreport.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ReportDataSource rds = new ReportDataSource();
                // These names link the two data sources to the datasets of the report definition:
                // one header object and the list of per-vehicle rows.
                rds.Name = "DSReportJarmuKullancs3NSHavi";
                rds.Value = new List<DBKimutatasJarmuKullancs3NSHavi>() { _kim };

                ReportDataSource rds2 = new ReportDataSource();
                rds2.Name = "DSReportJarmuKullancs3NSHaviItem";
                rds2.Value = OCEntities;


                _wreport.AddDataSource(rds);
                _wreport.AddDataSource(rds2);
                // The definition file is resolved under the Report folder of the program's
                // directory.
                _wreport.Init(Path.Combine(Program.ProgramPath, "Report\\ReportJarmuHavi.rdlc"));


                // Only a confirmed dialog leads to registration, after the company picked in the
                // window has been copied onto _kim.
                if (_wreport.ShowDialog() == true)
                {
                    // A registration error is caught here with its own message, so it is not
                    // reported as a failure to open the report.
                    try
                    {
                        _kim.Ceg = _wreport.Ceg;
                        DBBizonylatProvider.Instance.BizonylatRegisztracioAsync(_kim);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "bizonylat_mentés", String.Format("Hiba a bizonylat mentésekor!"));
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "ucGV_ExtraButton1Event", String.Format("Hiba a riport megnyitásakor!"));
            }
        }

        #endregion
        #region Events

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;

            // Every tab item is cast to MyImageTabItem and has its image changed, not only the
            // newly selected tab.
            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        #endregion

        #region Methods

        private void _changeTabItemIcon(TabItem ti)
        {
            var itemImg = ti as MyImageTabItem;
            itemImg.ChangeImage();
        }

        #endregion

        #region Backgroundworker
        /// <summary>
        /// Latest statistics result, set only by the callback on the UI thread and read by refresh
        /// and the report button.
        /// </summary>
        DBKimutatasJarmuKullancs3NSHavi _kim;
        #region Lekérdezés

        private void LekerdezesAsync(IList list, DateTime mettol, DateTime meddig)
        {
            // The delegate is passed as the async state so the callback can call EndInvoke on that
            // same delegate.
            AsyncLekerdezesDelegate dlgt = new AsyncLekerdezesDelegate(_lekerdezes);

            dlgt.BeginInvoke(list, mettol, meddig, LekerdezesCallbackMethod, dlgt);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0);
        }

        //aszinkron visszahívó - a háttérszálon hívódik meg
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            //3. itt térünk vissza a threadből  - itt threadből hívunk egy
            // ún. Send-del - szinkron módon küldünk egy üzenetet a UI threadnek: 
            _context.Send(o =>
                              {
                                  // Send keeps the background thread waiting until this lambda has
                                  // run on the UI thread; ar arrives as the state o.
                                  try
                                  {
                                      //3.1 -- a paraméter ezúttal a szál aszinkron eredménye
                                      IAsyncResult ar2 = (IAsyncResult)o;
                                      //3.2 - kinyerjük a visszatérési értéket..
                                      AsyncLekerdezesDelegate dlgt2 = (AsyncLekerdezesDelegate)ar2.AsyncState;
                                      // Any exception from _lekerdezes surfaces here on the UI
                                      // thread and is logged below. The finally block still closes
                                      // the progress bar.
                                      _kim = dlgt2.EndInvoke(ar2);
                                  }
                                  catch (Exception ex)
                                  {
                                      Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor", _ucName));
                                  }
                                  finally
                                  {
                                      Program.CloseProgressBar();
                                  }
                              }, ar);
        }

        //4. ez fog lefutni a saját háttérszálunkon:
        private DBKimutatasJarmuKullancs3NSHavi _lekerdezes(IList listJarmu, DateTime mettol, DateTime meddig)
        {
            int talltime = Environment.TickCount;
            List<DBKimutatasJarmuKullancs3NSHaviItem> listItem = new List<DBKimutatasJarmuKullancs3NSHaviItem>();
            // Header object of the statistics; it gets its dates and row list after the vehicle
            // loop has finished.
            DBKimutatasJarmuKullancs3NSHavi kim = new DBKimutatasJarmuKullancs3NSHavi();
            int i = 0;
            // Runs once per vehicle, with a fresh repository each time, and builds that vehicle's
            // trip log for the same period.
            foreach (DBJarmu jarmu in listJarmu)
            {
                JarmuRepository rep = new JarmuRepository(DataSources.Instance.CreateRepositoryInfo());
                List<DBRelEszkozJarmu> lista = rep.JarmuEszkozLekerdezesIdoszak(jarmu, mettol, meddig);
                // Unlike the single-vehicle control, no company is looked up for the vehicle
                // before its log is built.
                DBEgyszerusitettMenetlevel ml = _keszito.GetEgyszerusitettMenetlevel(jarmu, lista, mettol, meddig,false);
                // Vehicles whose log has no items get no row, so the table can have fewer rows
                // than vehicles queried.
                if (ml.ListEgyszerusitettMenetlevelItem.Count > 0)
                {
                    DBKimutatasJarmuKullancs3NSHaviItem item = new DBKimutatasJarmuKullancs3NSHaviItem();
                    item.Jarmu = jarmu;
                    item.KilometeroraKezdetMeter = ml.KilometeroraKezdetMeter;
                    item.KilometeroraVegMeter = ml.KilometeroraVegMeter;
                    item.MegtettUtMeter = ml.MegtettKilometerMeter;
                    item.Menetido = ml.Menetido;
                    item.KihasznaltsagNap = ml.KihasznaltsagNap;

                    // Counts calendar days including both ends: from 1 March 08:00 to 31 March
                    // 17:00 the date difference is 30 days, plus 1 gives 31.
                    int oi = (int)(meddig.Date - mettol.Date).TotalDays+1;
                    item.OsszNap = oi;

                    // Refuelled fuel is not computed here; every row gets 0.
                    item.TankoltUzemanyag = 0;
                    listItem.Add(item);
                }
                // i counts every processed vehicle, with or without a row, so the bar reaches 100
                // after the last one: 3 of 4 vehicles gives 3/4*100 = 75.
                i++;
                if (listJarmu.Count > 0)
                {
                    Program.SetProgressBarValue((int)((double)i / (double)listJarmu.Count * 100));
                }
            }
            // The creation time comes from DateTimeServer rather than the local clock, while the
            // start and end are the requested range.
            kim.DatumIdo = DateTimeServer.Instance.DTNow;
            kim.DatumIdoKezdet = mettol;
            kim.DatumIdoVeg = meddig;
            kim.ListDBKimutatasJarmuKullancs3NSHaviItem = listItem;
            return kim;
        }
        #endregion
        #endregion
    }
}
