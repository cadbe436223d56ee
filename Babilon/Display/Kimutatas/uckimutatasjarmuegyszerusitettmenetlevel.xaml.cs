/*
 * Shows a simplified trip log for one selected vehicle over a date range, as a grid, a map tab and
 * a printable report. Refresh checks that a vehicle is chosen and starts the query on a delegate's
 * background thread while a progress bar is shown. The callback returns to the UI thread through
 * the SynchronizationContext captured in the constructor and stores the result in _kim. The grid
 * is bound to OCEntities, which is built from _kim's item list. The map button draws the selected
 * rows with the shared EgyszerusitettMenetlevelKeszito, and the report button hands _kim and
 * OCEntities to a report window, then registers _kim as a document if the dialog is confirmed.
 */
using System;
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
    public partial class UCKimutatasJarmuEgyszerusitettMenetlevel : UserControl
    {
        /// <summary>
        /// Backing store for OCEntities. The default collection is created once in the metadata, so
        /// any instance that has not assigned OCEntities works on that same default collection when
        /// Init or Dispose clears it.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities",
                                                                                                   typeof (ObservableCollection<DBEgyszerusitettMenetlevelItem>),
                                                                                                   typeof (UCKimutatasJarmuEgyszerusitettMenetlevel),
                                                                                                   new PropertyMetadata
                                                                                                       (new ObservableCollection<DBEgyszerusitettMenetlevelItem>()));

        /// <summary>
        /// Same signature as _lekerdezes, so the query can be started with BeginInvoke and its
        /// result collected with EndInvoke.
        /// </summary>
        public delegate DBEgyszerusitettMenetlevel AsyncLekerdezesDelegate(DBJarmu jarmu, DateTime mettol, DateTime meddig);
        /// <summary>
        /// Set in the constructor and used only by the callback to get from the background thread
        /// back to the UI thread.
        /// </summary>
        SynchronizationContext _context = null;
        /// <summary>
        /// Display name inserted into the progress bar text and the error messages.
        /// </summary>
        protected String _ucName = "";

        private List<DBRelEszkozJarmu> _jarmuEszkozId = new List<DBRelEszkozJarmu>();
        /// <summary>
        /// Builds the trip log from device-vehicle relations and draws routes into webBrowser1; one
        /// instance serves both the query and the map button.
        /// </summary>
        private EgyszerusitettMenetlevelKeszito _keszito;

        public ObservableCollection<DBEgyszerusitettMenetlevelItem> OCEntities
        {
            get { return (ObservableCollection<DBEgyszerusitettMenetlevelItem>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }


        /// <summary>
        /// Reads the date range from the dts control; refresh calls RefreshDateTimeFilter first so
        /// these values match the pickers.
        /// </summary>
        FilterDateTime FDT { get { return dts.FilterDateTime; } }

        /// <summary>
        /// Must be created on the UI thread, because SynchronizationContext.Current is captured
        /// here and later used to marshal the query result back.
        /// </summary>
        public UCKimutatasJarmuEgyszerusitettMenetlevel()
        {
            InitializeComponent();
            _ucName = "jármű egyszerűsített menetlevél";

            //1. - a UI szál szinkronkontextusának eltárolása a thread feletti kontrollhoz
            _context = SynchronizationContext.Current;

            _keszito = new EgyszerusitettMenetlevelKeszito();
            _keszito._webBrowser = webBrowser1;
            // The progress bar is opened in LekerdezesAsync and closed in the callback, so the
            // builder is told not to handle it.
            _keszito.IsProgressBar = false;
        }

        /// <summary>
        /// Resets the view: empties the grid, clears the vehicle choice, selects the current month
        /// and draws an empty map so earlier routes disappear.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbJarmu.SelectedItem = null;
            dts.SelectThisMonth();
            _keszito._createMap(new List<DBEgyszerusitettMenetlevelItem>(), webBrowser1);
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        #region Delegates

        /// <summary>
        /// Reloads every vehicle each time the dropdown opens and sorts the list by Rendszam
        /// ascending; refresh calls it too, with a null sender.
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
                _jarmuEszkozId.Clear();
                // A selection that is not a DBJarmu becomes null through the as-cast and is
                // treated like no selection.
                DBJarmu jarmu = mddcbJarmu.SelectedItem as DBJarmu;
                // Without a vehicle a warning is shown and the method returns before any query or
                // progress bar is started.
                if (jarmu == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon járművet!", "Figyelmeztetés");
                    return;
                }
                dts.RefreshDateTimeFilter();
                // Returns at once; the actual query runs on a background thread and its result
                // reaches _kim through LekerdezesCallbackMethod.
                LekerdezesAsync(jarmu, FDT.MettolDatumIdo, FDT.MeddigDatumIdo);
                // Assigns a new collection instead of refilling the old one, so the change goes
                // through the dependency property to the bound grid.
                OCEntities = new ObservableCollection<DBEgyszerusitettMenetlevelItem>(_kim.ListEgyszerusitettMenetlevelItem);

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor",_ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exports whatever the grid currently shows; errors are logged and shown instead
                // of being passed on.
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void bMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selected rows there is nothing to draw, so the user is warned and the
                // map is left unchanged.
                if (dataGrid.SelectedItems.Count == 0)
                {
                    Program.ShowWarningMessageBox("Nincs sor kiválasztva!", "Figyelmeztetés");
                    return;
                }
                // Copies the selected rows into a typed list, because the builder takes a List of
                // items rather than the grid's untyped selection.
                List<DBEgyszerusitettMenetlevelItem> list = new List<DBEgyszerusitettMenetlevelItem>();
                foreach (DBEgyszerusitettMenetlevelItem item in dataGrid.SelectedItems)
                {
                    list.Add(item);
                }
                //Válassza ki a térkép fület.
                tc.SelectedIndex = 1;
                // Draws only the selected rows, after the tab above has switched to the map.
                _keszito._createMap(list,webBrowser1);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "ucGV_ExtraButton2Event", String.Format("Hiba a térkép rajzolásakor!"));
            }

        }

        private void bRiport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty grid means no query result to print, so the report window is not
                // opened.
                if (OCEntities.Count == 0)
                {
                    Program.ShowWarningMessageBox("Nincs egyszerűsített menetlevél!", "Figyelmeztetés");
                    return;
                }
                WindowReport _wreport = new WindowReport();
                _wreport.Owner = Application.Current.MainWindow;
                _wreport.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The data source names are what the report definition binds its datasets to; the
                // header and the item rows go in as two separate sources.
                ReportDataSource rds = new ReportDataSource();
                rds.Name = "DSReportEgyszerusitettMenetlevel";
                // The single header object is wrapped in a one-element list so the report can read
                // it as a data set.
                rds.Value = new List<DBEgyszerusitettMenetlevel>() { _kim };

                ReportDataSource rds2 = new ReportDataSource();
                rds2.Name = "DSReportEgyszerusitettMenetlevelItem";
                rds2.Value = OCEntities;


                _wreport.AddDataSource(rds);
                _wreport.AddDataSource(rds2);
                // The report definition is looked up under the Report folder of the program's own
                // directory.
                _wreport.Init(Path.Combine(Program.ProgramPath, "Report\\ReportEgyszerusitettMenetlevel.rdlc"));


                // Only a confirmed dialog leads to registration; the company chosen in the window
                // is copied onto _kim before it is registered.
                if (_wreport.ShowDialog() == true)
                {
                    // Registration has its own try block, so a failed save gets its own message,
                    // separate from a failure to open the report.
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

            // Every tab item is cast to MyImageTabItem and asked to change its image, whichever
            // tab was selected.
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
        /// Latest query result, written only inside the callback on the UI thread and read by
        /// refresh and the report button.
        /// </summary>
        DBEgyszerusitettMenetlevel _kim;
        #region Lekérdezés

        private void LekerdezesAsync(DBJarmu jarmu, DateTime mettol, DateTime meddig)
        {
            // The delegate itself is passed as the async state, so the callback can recover it and
            // call EndInvoke on the same delegate.
            AsyncLekerdezesDelegate dlgt = new AsyncLekerdezesDelegate(_lekerdezes);

            dlgt.BeginInvoke(jarmu, mettol, meddig, LekerdezesCallbackMethod, dlgt);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...",_ucName), 0);
        }

        //aszinkron visszahívó - a háttérszálon hívódik meg
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            //3. itt térünk vissza a threadből  - itt threadből hívunk egy
            // ún. Send-del - szinkron módon küldünk egy üzenetet a UI threadnek: 
            _context.Send(o =>
                              {
                                  // Send blocks the background thread until this lambda has
                                  // finished on the UI thread; ar is handed over as the state o.
                                  try
                                  {
                                      //3.1 -- a paraméter ezúttal a szál aszinkron eredménye
                                      IAsyncResult ar2 = (IAsyncResult) o;
                                      //3.2 - kinyerjük a visszatérési értéket..
                                      AsyncLekerdezesDelegate dlgt2 = (AsyncLekerdezesDelegate) ar2.AsyncState;
                                      // EndInvoke rethrows here, on the UI thread, any exception
                                      // thrown by _lekerdezes. It is logged below, and the finally
                                      // block still closes the progress bar, so the bar is never
                                      // left open after a failed query.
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
        private DBEgyszerusitettMenetlevel _lekerdezes(DBJarmu jarmu, DateTime mettol, DateTime meddig)
        {
            // TickCount is in milliseconds, so the END log line shows how long the two repository
            // queries took.
            int talltime = Environment.TickCount;
            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, String.Format("TÁBLA1 LEKÉRDEZÉS START"));
            JarmuRepository rep = new JarmuRepository(DataSources.Instance.CreateRepositoryInfo());
            // The vehicle's company is looked up and attached to the vehicle object before the
            // trip log is built from it.
            DBCeg ceg = rep.JarmuCegLekerdezes(jarmu);
            jarmu.Ceg = ceg;
            // Loads the device-vehicle relations that fall in the given period; the builder
            // derives the trip log items from this list.
            List<DBRelEszkozJarmu> lista = rep.JarmuEszkozLekerdezesIdoszak(jarmu, mettol, meddig);
            Program.Logger.AddLog(TalsaTix.Log.LogLevel.Sql, String.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", Environment.TickCount - talltime));
            return _keszito.GetEgyszerusitettMenetlevel(jarmu,lista,mettol,meddig,true);
        }
        #endregion
        #endregion
    }
}
