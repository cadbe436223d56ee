/*
 * Builds a per-guest vehicle usage summary for the guests picked in mddcbVendeg over the period
 * chosen in dts. Only guests who reach a minimum number of driven workdays and a minimum distance
 * are kept. refresh_OnClick reads the inputs and passes them to LekerdezesAsync, which runs
 * _lekerdezes on a thread-pool thread. LekerdezesCallbackMethod then moves the result onto the
 * thread captured in the constructor, where it is stored in _kim and OCEntities. bRiport_Click
 * feeds both _kim and OCEntities to an RDLC report and, if the report is confirmed, registers
 * _kim.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Windows;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Microsoft.Reporting.WinForms;
using TalsaTix;
namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasVendegKullancs3NSHavi
	{
		public UCKimutatasVendegKullancs3NSHavi()
		{
			InitializeComponent();

            _ucName = "jármű használati statisztika";

			// Captured here so LekerdezesCallbackMethod can hand the worker result back to the
			// thread that built the control, because OCEntities is a dependency property.
			_context = SynchronizationContext.Current;
            _keszito = new EgyszerusitettMenetlevelKeszito();
            // The builder's own progress bar is switched off; _lekerdezes reports progress itself
            // through Program.SetProgressBarValue.
            _keszito.IsProgressBar = false;
		}

		/// <summary>
		/// The default collection in PropertyMetadata is a single instance shared by every instance
		/// of this control until OCEntities is assigned. The query callback always assigns a new
		/// collection instead of filling the default one.
		/// </summary>
		public static readonly DependencyProperty OCEntitiesProperty =
			DependencyProperty.Register("OCEntities", typeof (ObservableCollection<DBKimutatasVendegKullancs3NSHaviItem>),
			                            typeof (UCKimutatasVendegKullancs3NSHavi),
			                            new PropertyMetadata(new ObservableCollection<DBKimutatasVendegKullancs3NSHaviItem>()));
		public ObservableCollection<DBKimutatasVendegKullancs3NSHaviItem> OCEntities
		{
			get { return (ObservableCollection<DBKimutatasVendegKullancs3NSHaviItem>) GetValue(OCEntitiesProperty); }
			set { SetValue(OCEntitiesProperty, value); }
		}

		private FilterDateTime FDT
		{
			get { return dts.FilterDateTime; }
		}

		public void Init()
		{
			OCEntities.Clear();
			mddcbVendeg.UnselectAll();
			tbMinimumVezetettKM.Text = "0";
            tbMinimumVezetettNap.Text = "0";
			dts.SelectThisMonth();
		}

		public virtual void Dispose()
		{
			OCEntities.Clear();
		}

		// MaxDropDownComboBox
		private void MaxDropDownComboBoxVendeg_DropDownEvent(object sender)
		{
			mddcbVendeg.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().Values;
			mddcbVendeg.Sort("Nev", ListSortDirection.Ascending);
		}

		// Events
		private void refresh_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
			    MaxDropDownComboBoxVendeg_DropDownEvent(null);
				if (mddcbVendeg.SelectedItems.Count == 0)
				{
					Program.ShowWarningMessageBox("Kérem válasszon személyt!", "Figyelmeztetés");
					return;
				}

                // The filter is refreshed before FDT is read, so the query uses the dates
                // currently shown in the selector.
                dts.RefreshDateTimeFilter();
			    var fdt = FDT;
                var sMinNap = tbMinimumVezetettNap.Text;
			    // Text that CheckIsInt does not accept falls back to the given 0, and a 0 minimum
			    // lets every aggregated guest through the final filter.
			    int iMinNap = Functions.CheckIsInt(sMinNap, 0);
                var sMinKM = tbMinimumVezetettKM.Text;
			    int iMinKM = Functions.CheckIsInt(sMinKM, 0);
                // This returns at once; the grid is only filled later, when
                // LekerdezesCallbackMethod runs.
                LekerdezesAsync(mddcbVendeg.SelectedItems, fdt.MettolDatumIdo, fdt.MeddigDatumIdo, iMinNap, iMinKM);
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

        private void bRiport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowReport form = new WindowReport
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                ReportDataSource rds = new ReportDataSource();
                rds.Name = "DSReportVendegKullancs3NSHavi";
                // The header data source holds the one summary from the latest successful query.
                // The data source names must match the dataset names defined in
                // ReportVendegVezetoiHavi.rdlc.
                rds.Value = new List<DBKimutatasVendegKullancs3NSHavi> { _kim };

                ReportDataSource rds2 = new ReportDataSource();
                rds2.Name = "DSReportVendegKullancs3NSHaviItem";
                rds2.Value = OCEntities;

                form.AddDataSource(rds);
                form.AddDataSource(rds2);
                form.Init(Path.Combine(Program.ProgramPath, @"Report\ReportVendegVezetoiHavi.rdlc"));
                // Registration runs only when the report window returns true. Its own try block
                // reports a failed registration separately from a failure to open the report.
                if (form.ShowDialog() == true)
                {
                    // Registration
                    try
                    {
                        _kim.Ceg = form.Ceg;
                        DBBizonylatProvider.Instance.BizonylatRegisztracioAsync(_kim);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "bizonylat_mentés", string.Format("Hiba a bizonylat mentésekor!"));
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "ucGV_ExtraButton1Event", string.Format("Hiba a riport megnyitásakor!"));
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null)
                return;
            // Each item of the tab control is cast to MyImageTabItem, so every tab must be of that
            // type for its icon to be refreshed.
            foreach (MyImageTabItem item in tc.Items)
            {
                _changeTabItemIcon(item);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            var it = ti as MyImageTabItem;
            it.ChangeImage();
        }

        // --------------------------
		// Lekérdezés aszinkron módon
		// --------------------------
		public delegate DBKimutatasVendegKullancs3NSHavi AsyncLekerdezesDelegate(IList list, DateTime mettol, DateTime meddig, int minNap, int minKM);
        private void LekerdezesAsync(IList list, DateTime mettol, DateTime meddig, int minNap, int minKM)
		{
			AsyncLekerdezesDelegate worker = _lekerdezes;
            // worker is passed as the async state so the callback can call EndInvoke on the same
            // delegate instance.
            worker.BeginInvoke(list, mettol, meddig, minNap, minKM, LekerdezesCallbackMethod, worker);
			// The progress bar is closed only in the finally block of LekerdezesCallbackMethod.
			Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}

	    private void LekerdezesCallbackMethod(IAsyncResult ar)
	    {
	        // The callback runs on the worker thread. The lambda holds all UI work, and
	        // _context.Send runs it synchronously on the captured thread.
	        SendOrPostCallback method = o =>
	            {
	                try
	                {
	                    var iAr = (IAsyncResult) o;
	                    var del = (AsyncLekerdezesDelegate) iAr.AsyncState;
                        // EndInvoke rethrows any exception from the query. It is logged below, and
                        // the finally block still closes the progress bar.
                        var entities = del.EndInvoke(iAr);
                        _kim = entities;
                        OCEntities = new ObservableCollection<DBKimutatasVendegKullancs3NSHaviItem>(_kim.ListDBKimutatasVendegKullancs3NSHaviItem);
	                }
	                catch (Exception ex)
	                {
	                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor", _ucName));
	                }
	                finally
	                {
	                    Program.CloseProgressBar();
	                }
	            };
	        _context.Send(method, ar);
	    }

        /// <summary>
        /// Works in two phases. Phase one gathers the vehicles linked to the selected guests in the
        /// period and drives progress from 0 to 50. Phase two builds a simplified trip log for each
        /// of those vehicles, sums each selected guest's driving and drives progress from 50 to
        /// 100. A guest's trips in a vehicle not linked to any selected guest are therefore never
        /// counted.
        /// </summary>
        private DBKimutatasVendegKullancs3NSHavi _lekerdezes(IList listEntity, DateTime mettol, DateTime meddig, int minNap, int minKM)
		{
            int tc = Environment.TickCount;

            var dict = new Dictionary<int, DBKimutatasVendegKullancs3NSHaviItem>();
            DBKimutatasVendegKullancs3NSHavi kim = new DBKimutatasVendegKullancs3NSHavi();

            int i = 0;
            var _dictEgyszerusitettMenetlevel = new Dictionary<int, DBEgyszerusitettMenetlevel>();
            var _listRelVendegJarmu = new Dictionary<int, DBRelVendegJarmu>();
            VendegRepository r = new VendegRepository(DataSources.Instance.CreateRepositoryInfo());
            foreach (DBVendeg entity in listEntity)
            {
                var list = r.VendegJarmuLekerdezesIdoszak(entity, mettol, meddig);
                foreach (var rel in list)
                {
                    // Relations are keyed by vehicle id, so a vehicle shared by several guests is
                    // processed once and the first relation found is the one kept.
                    if (!_listRelVendegJarmu.ContainsKey(rel.JarmuId))
                    {
                        _listRelVendegJarmu.Add(rel.JarmuId, rel);
                    }
                }
                i++;
                // listEntity.Count is at least 1 here, because refresh_OnClick returns early when
                // nothing is selected. Example: with 4 guests the bar reaches 12, 25, 37 and 50.
                Program.SetProgressBarValue((int) ((double) i/(double) listEntity.Count*50));
            }

            i = 0;
            var jr = new JarmuRepository(DataSources.Instance.CreateRepositoryInfo());
		    foreach (DBRelVendegJarmu relVj in _listRelVendegJarmu.Values)
		    {
		        if (!_dictEgyszerusitettMenetlevel.ContainsKey(relVj.JarmuId))
		        {
                    var j = new DBJarmu { Id = relVj.JarmuId};
		            var list = jr.JarmuEszkozLekerdezesIdoszak(j, mettol, meddig);
                    var eml = _keszito.GetEgyszerusitettMenetlevel(j, list, mettol, meddig, false);
                    _dictEgyszerusitettMenetlevel.Add(relVj.JarmuId, eml);

		            foreach (var l in eml.ListEgyszerusitettMenetlevelItem)
		            {
                        // A driver's first trip creates the item, and later trips add to it. A
                        // driver is taken only if their id is positive and matches one of the
                        // selected guests. Example: guests 7 and 9 are selected and a log has
                        // trips by 7, 12 and 7. Driver 7 gets one item holding two workday entries
                        // and the sum of both distances, and driver 12 is skipped.
                        if (!dict.ContainsKey(l.Sofor.Id))
                        {
                            if (l.Sofor.Id > 0)
                            {
                                bool isErintett = false;
                                foreach (DBVendeg u in listEntity)
                                {
                                    if (u.Id == l.Sofor.Id)
                                    {
                                        isErintett = true;
                                        break;
                                    }
                                }
			                    if (isErintett)
                                {
                                    var item = new DBKimutatasVendegKullancs3NSHaviItem();
                                    item.Vendeg = l.Sofor;
                                    item.AddVezetettMunkanap(l.DatumIdoKezdet, l.DatumIdoVeg);
                                    item.MegtettUtMeter += l.MegtettKilometerMeter;
                                    dict.Add(l.Sofor.Id, item);
                                }
                            }
                        }
                        else
                        {
                            dict[l.Sofor.Id].AddVezetettMunkanap(l.DatumIdoKezdet, l.DatumIdoVeg);
                            dict[l.Sofor.Id].MegtettUtMeter += l.MegtettKilometerMeter;                        
                        }
		            }
		        }

                i++;
		        if (_listRelVendegJarmu.Count > 0)
                    Program.SetProgressBarValue(50 + (int)((double)i / (double)_listRelVendegJarmu.Count * 50));
		    }

            foreach (var item in dict.Values)
            {
                // Both minimums must be met. MegtettUt, not the accumulated MegtettUtMeter, is the
                // value compared with minKM. Example: with minNap 3, a guest with 2 driven
                // workdays is dropped whatever the distance.
                if (item.VezetettMunkanapokSzama >= minNap && item.MegtettUt >= minKM)
                    kim.ListDBKimutatasVendegKullancs3NSHaviItem.Add(item);
            }

            // The creation time comes from DateTimeServer, not the local clock. The filter values
            // are stored so the report header can show them.
            kim.DatumIdo = DateTimeServer.Instance.DTNow;
            kim.DatumIdoKezdet = mettol;
            kim.DatumIdoVeg = meddig;
            kim.MinimumVezetettNap = minNap;
            kim.MinimumVezetettKM = minKM;

			return kim;
		}


	    protected string _ucName = "";
        private SynchronizationContext _context;
        private EgyszerusitettMenetlevelKeszito _keszito;
        /// <summary>
        /// Holds the summary of the last successful query. It is written on the captured thread in
        /// LekerdezesCallbackMethod and read by bRiport_Click for the report and for registration.
        /// </summary>
        private DBKimutatasVendegKullancs3NSHavi _kim;
    }
}
