/*
 * Lists a work-time record per guest for the guest groups chosen in mddcbVendegCsoport over the
 * period chosen in dts. The results are shown both in dataGrid and as a bar chart in ucSav.
 * refresh_OnClick starts _lekerdezes on a thread-pool thread through a delegate's BeginInvoke, and
 * _lekerdezes does all its reads inside one data-manager transaction. LekerdezesCallbackMethod
 * hands the result back to the thread captured in the constructor, where _updateEntities refreshes
 * the grid and the bars. Picking a record, whether by grid double-click, the transaction button or
 * a bar header click, raises MunkaidoEvent for the subscriber to act on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Babilon.Display.Controls;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using Microsoft.Reporting.WinForms;
namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasVendegMunkaido
    {
        private SynchronizationContext _context;
        protected string _ucName = "";

        public UCKimutatasVendegMunkaido()
		{
            InitializeComponent();

            _ucName = "személy munkaidő";

            _context = SynchronizationContext.Current;
            ucSav.InitSize(100, 780, 80);
            // The bar control reports header clicks back here; they are turned into MunkaidoEvent
            // in ucSav_HeaderLabelClickEvent.
            ucSav.HeaderLabelClickEvent += ucSav_HeaderLabelClickEvent;
        }
		
		public static readonly DependencyProperty OCEntitiesProperty =
			DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBMunkaido>),
			typeof(UCKimutatasVendegMunkaido),
			new PropertyMetadata(new ObservableCollection<DBMunkaido>()));
		public ObservableCollection<DBMunkaido> OCEntities
		{
			get { return (ObservableCollection<DBMunkaido>)GetValue(OCEntitiesProperty); }
			set { SetValue(OCEntitiesProperty, value); }
		}
		
		private FilterDateTime FDT
		{
			get { return dts.FilterDateTime; }
		}

        // Események
        public delegate void MunkaidoEventHandler(object sender, DBMunkaido munkaido, FilterDateTime fdt);
        public event MunkaidoEventHandler MunkaidoEvent;
        private void RaiseMunkaidoEvent(object sender, DBMunkaido munkaido, FilterDateTime fdt)
        {
            // With no subscriber attached, raising the event does nothing.
            if (MunkaidoEvent != null)
                MunkaidoEvent(sender, munkaido, fdt);
        }

		public void Init()
		{
            OCEntities.Clear();
			ucSav.Clear();
			mddcbVendegCsoport.UnselectAll();
			dts.SelectThisMonth();
		}
		
		public virtual void Dispose()
		{
            OCEntities.Clear();
            ucSav.Clear();
		}

        // Sáv esemény
        private void ucSav_HeaderLabelClickEvent(object sender)
        {
            try
            {
                // The sender is expected to be an AutoSizeTextBlock bound to a SavRowMunkaido. If
                // it is anything else, the resulting exception is only logged, with no message box
                // shown.
                var tb = sender as AutoSizeTextBlock;
                // The event carries the filter stored on the bar row, not the selector's current
                // one.
                var sro = tb.DataContext as SavRowMunkaido;
                RaiseMunkaidoEvent(this, sro.Munkaido, sro.FDT);
            }
            catch (System.Exception ex)
            {
                Program.LogException(ex, "ucSav_HeaderLabelClickEvent");
            }
        }

		// MaxDropDownComboBox
		private void MaxDropDownComboBoxVendegCsoport_DropDownEvent(object sender)
		{
			mddcbVendegCsoport.ItemsSource = DBVendegCsoportProvider.Instance.GetOsszesVendegCsoport().Values;
			mddcbVendegCsoport.Sort("Nev", ListSortDirection.Ascending);
		}
		
		// Events
		private void refresh_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				MaxDropDownComboBoxVendegCsoport_DropDownEvent(null);
				
				var lvc = new List<DBVendegCsoport>();
				var csop = mddcbVendegCsoport.SelectedItems;
				// With no group selected, an empty list is passed on, and the repository decides
				// which guests that covers.
				if (csop.Count > 0)
				{
                    foreach (DBVendegCsoport g in csop)
                    {
                        lvc.Add(g);
                    }
				}

                dts.RefreshDateTimeFilter();
				LekerdezesAsync(FDT, lvc);

            }
			catch (System.Exception ex)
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
			catch (System.Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
			}
		}

        // Entities beállítása a deleága visszatérési értékére
        private void _updateEntities(List<DBMunkaido> entities)
        {
            // This runs on the captured thread, because it is called from LekerdezesCallbackMethod
            // through _context.Send. The collection is replaced rather than cleared, so the shared
            // default collection of the dependency property is left untouched.
            OCEntities = new ObservableCollection<DBMunkaido>(entities);
            _drawSav(entities);
        }

        private void _drawSav(List<DBMunkaido> listMunkaido)
        {
            var listScaleValueMin = new List<short>();
            // FDT is read again here, so the bars use the selector's filter as it is at drawing
            // time, not necessarily the one the query ran with. listScaleValueMin is passed empty.
            var sm = SavMunkaido.CreateSavFromMunkaido(listMunkaido, FDT, listScaleValueMin);

            ucSav.InitSavMunkaido("Munkaidő", sm);
        }

        private void _munkaidoTranzakciok()
        {
            try
            {
                var munkaido = dataGrid.SelectedItem as DBMunkaido;
                // Both the button and the double-click come through here, so an empty grid
                // selection gets a warning instead of raising the event with null.
                if (munkaido == null)
                {
                    MessageBoxWindow.Show("Nincs kijelölt munkaidő!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                RaiseMunkaidoEvent(this, munkaido, FDT);
            }
            catch (System.Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_munkaidoTranzakciok", string.Format("Hiba a {0} tranzakcióinak megnyitásakor!", _ucName));
            }
        }

        private void bTranzakcio_Click(object sender, RoutedEventArgs e)
        {
            _munkaidoTranzakciok();
        }
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _munkaidoTranzakciok();
        }


        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null)
                return;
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
        private delegate List<DBMunkaido> AsyncLekerdezesDelegate(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport);
        private void LekerdezesAsync(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport)
        {
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(_lekerdezes);
            // worker is passed as the async state so the callback can call EndInvoke on the same
            // delegate instance. The progress bar shown next is closed in the callback's finally
            // block.
            worker.BeginInvoke(fdt, listVendegCsoport, LekerdezesCallbackMethod, worker);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // The callback runs on the worker thread. Send runs the lambda synchronously on the
            // captured thread, so the grid and bars are updated there.
            SendOrPostCallback method = o =>
                {
                    try
                    {
                        var iAr = (IAsyncResult)o;
                        var del = (AsyncLekerdezesDelegate)iAr.AsyncState;
                        // EndInvoke rethrows any exception raised in _lekerdezes. It is logged in
                        // the catch below, and the progress bar still closes.
                        var entities = del.EndInvoke(iAr);
                        _updateEntities(entities);
                    }
                    catch (System.Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", _ucName));
                    }
                    finally
                    {
                        Program.CloseProgressBar();
                    }
                };
            _context.Send(method, ar);
        }

        /// <summary>
        /// Looks up the guest ids belonging to the groups, then loads one work-time record per id,
        /// advancing the progress bar to 100 after the last id. With no ids, the loop never runs,
        /// so there is no division by a zero count.
        /// </summary>
        private List<DBMunkaido> _lekerdezes(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport)
        {
            try
            {
                DataSources.Instance.DataManager.BeginTransaction(true);

                var entities = new List<DBMunkaido>();
                var r = new VendegKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

                var listIdVendeg = r.VendegIdLekerdezesVendegCsoportokhoz(listVendegCsoport);
                int i = 0;
                foreach (var idVendeg in listIdVendeg)
                {
                    var mu = r.MunkaidoLekerdezesVendegId(fdt, idVendeg);
                    entities.Add(mu);
                    i++;
                    Program.SetProgressBarValue((int)((double)i / (double)listIdVendeg.Count * 100));
                }
                // The sort compares guest names with string.CompareTo, which is culture-sensitive.
                // It runs before Commit, so the records are returned in name order.
                entities.Sort((a, b) => a.Vendeg.Nev.CompareTo(b.Vendeg.Nev));
                DataSources.Instance.DataManager.Commit();

                return entities;
            }
            catch (System.Exception ex)
            {
                // Any failure undoes the transaction. The exception is rethrown so the callback's
                // EndInvoke surfaces it to the user.
                DataSources.Instance.DataManager.Rollback();
                throw ex;
            }
        }
    }
}
