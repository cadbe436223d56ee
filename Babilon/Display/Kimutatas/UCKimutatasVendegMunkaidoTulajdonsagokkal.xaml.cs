/*
 * A WPF user control that lists work time and selected guest properties for the guests in the
 * chosen guest groups, over the date range picked in dts. Refresh collects the selected groups and
 * runs _lekerdezes asynchronously through a delegate's BeginInvoke. That method reads inside a
 * database transaction and rebuilds the property columns on the UI thread. Its result comes back
 * through LekerdezesCallbackMethod, which replaces OCEntities and redraws the ucSav bar. Both hops
 * back to the UI use the SynchronizationContext captured in the constructor. Double-clicking a
 * row, the transaction button and bar header clicks all raise MunkaidoEvent with a work time and
 * the date filter.
 */
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Threading;
using System.Collections;
using Babilon.Display.Utils;
using System.Windows.Input;
using Babilon.Display.Controls;
using System.Collections.ObjectModel;
using TalsaTix.Classes;

namespace Babilon.Display.Kimutatas
{
	/// <summary>
	/// Interaction logic for UCKimutatasVendegMunkaidoTulajdonsagokkal.xaml
	/// </summary>
	public partial class UCKimutatasVendegMunkaidoTulajdonsagokkal : UserControl
	{
		#region 
		/// <summary>
		/// _updateEntities assigns a new collection here rather than filling the current one, so
		/// Init and Dispose clear whichever instance is current at that moment.
		/// </summary>
		public static readonly DependencyProperty OCEntitiesProperty =
			DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBMunkaidoTulajdonsagokkal>), typeof(UCKimutatasVendegMunkaidoTulajdonsagokkal), new PropertyMetadata(new ObservableCollection<DBMunkaidoTulajdonsagokkal>()));

		/// <summary>
		/// Captured on the constructing thread; _lekerdezes and LekerdezesCallbackMethod both Send
		/// through it to reach the UI from the worker thread.
		/// </summary>
		private SynchronizationContext _context;
		/// <summary>
		/// Holds only the property columns added by the last query, so the next query removes
		/// exactly these and leaves the columns defined in XAML untouched.
		/// </summary>
		private List<DataGridTextColumn> _listDataGridTextColumn = new List<DataGridTextColumn>();

		public delegate void MunkaidoEventHandler(object sender, DBMunkaido munkaido, FilterDateTime fdt);
		public event MunkaidoEventHandler MunkaidoEvent;

		protected string _ucName = "";

		public ObservableCollection<DBMunkaidoTulajdonsagokkal> OCEntities
		{
			get { return (ObservableCollection<DBMunkaidoTulajdonsagokkal>)GetValue(OCEntitiesProperty); }
			set { SetValue(OCEntitiesProperty, value); }
		}
		/// <summary>
		/// Read at call time, so callers must refresh dts first, as refresh_OnClick does before
		/// querying.
		/// </summary>
		private FilterDateTime FDT { get { return dts.FilterDateTime; } }

		public UCKimutatasVendegMunkaidoTulajdonsagokkal()
		{
			InitializeComponent();
			_ucName = "személy munkaidő tulajdonságokkal";
			_context = SynchronizationContext.Current;
			ucSav.InitSize(100, 780, 80);
			ucSav.HeaderLabelClickEvent += UcSav_HeaderLabelClickEvent;
		}

		private void RaiseMunkaidoEvent(object sender, DBMunkaido munkaido, FilterDateTime fdt)
		{
			if (MunkaidoEvent != null) MunkaidoEvent(sender, munkaido, fdt);
		}
		#endregion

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

		/// <summary>
		/// The header label's DataContext must be a SavRowMunkaido; any other sender throws, and
		/// the exception is only logged, so no event is raised.
		/// </summary>
		private void UcSav_HeaderLabelClickEvent(object sender)
		{
			try
			{
				var ahbl = sender as AutoSizeTextBlock;
				var savRow = ahbl.DataContext as SavRowMunkaido;
				RaiseMunkaidoEvent(this, savRow.Munkaido, savRow.FDT);
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "ucSav_HeaderLabelClickEvent", "");
			}
		}
		/// <summary>
		/// Reloads every guest group from the provider each time the drop-down opens and sorts the
		/// list by Nev.
		/// </summary>
		private void MaxDropDownComboBoxVendegCsoport_DropDownEvent(object sender)
		{
			mddcbVendegCsoport.ItemsSource = DBVendegCsoportProvider.Instance.GetOsszesVendegCsoport().Values;
			mddcbVendegCsoport.Sort("Nev", ListSortDirection.Ascending);
		}

		private void refresh_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Reloads the group list before reading the current selection.
				MaxDropDownComboBoxVendegCsoport_DropDownEvent(null);

				var listVendegCsoport = new List<DBVendegCsoport>();
				IList selectedItems = mddcbVendegCsoport.SelectedItems;
				// With no groups selected, an empty list is passed on to the query.
				if (selectedItems.Count > 0)
				{
					foreach (DBVendegCsoport vendegCsoport in selectedItems)
					{
						listVendegCsoport.Add(vendegCsoport);
					}
				}

				dts.RefreshDateTimeFilter();

				// Returns at once; the progress bar stays open until LekerdezesCallbackMethod
				// closes it.
				LekerdezesAsync(FDT, listVendegCsoport);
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
				Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
			}
		}

		private void _updateEntities(List<DBMunkaidoTulajdonsagokkal> entities)
		{
			OCEntities = new ObservableCollection<DBMunkaidoTulajdonsagokkal>(entities);
			_drawSav(entities);
		}

		private void _drawSav(List<DBMunkaidoTulajdonsagokkal> listMunkaido)
		{
			List<short> listYear = new List<short>();
			// Rows are passed as their DBMunkaido base type, and an empty year list is passed in.
			var savMunkaido = SavMunkaido.CreateSavFromMunkaido(listMunkaido.ToList<DBMunkaido>(), FDT, listYear);
			ucSav.InitSavMunkaido("Munkaidő", savMunkaido);
		}

		private void _munkaidoTranzakciok()
		{
			try
			{
				// Rows are DBMunkaidoTulajdonsagokkal, which derive from DBMunkaido, so the cast
				// succeeds whenever a row is selected.
				var munkaido = dataGrid.SelectedItem as DBMunkaido;
				if (munkaido == null)
				{
					TalsaTix.WPF.Windows.MessageBoxWindow.Show("Nincs kijelölt munkaidő!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}
				RaiseMunkaidoEvent(this, munkaido, FDT);
			}
			catch (Exception ex)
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
			if (tc == null) return;
			// Every tab is cast to MyImageTabItem, so each tab updates its image on any selection
			// change.
			foreach (MyImageTabItem ti in tc.Items) _changeTabItemIcon(ti);
		}
		private void _changeTabItemIcon(TabItem ti)
		{
			(ti as MyImageTabItem).ChangeImage();
		}

		#region Lekérdezés async
		private delegate List<DBMunkaidoTulajdonsagokkal> AsyncLekerdezesDelegate(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport);
		private void LekerdezesAsync(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport)
		{
			AsyncLekerdezesDelegate bw = new AsyncLekerdezesDelegate(_lekerdezes);
			// The delegate itself is passed as the async state so the callback can call EndInvoke
			// on it.
			bw.BeginInvoke(fdt, listVendegCsoport, new AsyncCallback(LekerdezesCallbackMethod), bw);

			Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}

		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			// Runs on the worker thread. Send blocks until the UI thread has run this lambda.
			// EndInvoke rethrows any exception from _lekerdezes so it is reported here, and the
			// finally block closes the progress bar on both success and failure.
			SendOrPostCallback callback = new SendOrPostCallback(o =>
			{
				try
				{
					IAsyncResult result = (IAsyncResult)o;
					AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
					List<DBMunkaidoTulajdonsagokkal> entities = del.EndInvoke(result);

					_updateEntities(entities);
				}
				catch (Exception ex)
				{
					Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", _ucName));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			});
			_context.Send(callback, ar);
		}

		private List<DBMunkaidoTulajdonsagokkal> _lekerdezes(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport)
		{
			try
			{
				// Every read below shares this transaction. It is committed after the loop, or
				// rolled back in the catch block.
				DataSources.Instance.DataManager.BeginTransaction(true);

				List<DBMunkaidoTulajdonsagokkal> result = new List<DBMunkaidoTulajdonsagokkal>()
				;
				VendegKimutatasRepository vkr = new VendegKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
				var listVendeg = vkr.VendegIdLekerdezesVendegCsoportokhoz(listVendegCsoport);
				Dictionary<int, DBVendeg> dictVendeg = new Dictionary<int, DBVendeg>();

				int index = 0;

				// Maps a property id to its column position, in first-seen order, for properties
				// whose group entry has Jog set. An id seen in several groups counts once. For
				// example, if group A grants properties 5 and 7 and group B grants 7 and 9, the
				// mapping is 5→0, 7→1, 9→2.
				Dictionary<int, DBTulajdonsag> odTulajdonsag = new Dictionary<int, DBTulajdonsag>();
				Dictionary<int, int> odTulajdonsagIndex = new Dictionary<int, int>();
				int tulajdonsagIndex = 0;
				VendegCsoportRepository vendegCsoportRepository = new VendegCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
				VendegRepository vendegRepository = new VendegRepository(DataSources.Instance.CreateRepositoryInfo());
				foreach (DBVendegCsoport csoport in listVendegCsoport)
				{
					Dictionary<int, DBVendegCsoportTulajdonsag> csoportTulajdonsagok = vendegCsoportRepository.VendegCsoportTulajdonsagLekerdezes(csoport);
					foreach (DBVendegCsoportTulajdonsag csoportTul in csoportTulajdonsagok.Values)
					{
						if (csoportTul.Jog)
						{
							if (!odTulajdonsag.ContainsKey(csoportTul.Tulajdonsag.Id))
							{
								odTulajdonsag.Add(csoportTul.Tulajdonsag.Id, csoportTul.Tulajdonsag);
								odTulajdonsagIndex.Add(csoportTul.Tulajdonsag.Id, tulajdonsagIndex++);
							}
						}
					}
				}

				foreach (var vendeg in listVendeg)
				{
					vendeg.ODTulajdonsag = new ObservableDictionary<int, DBVendegTulajdonsag>(vendegRepository.VendegTulajdonsagLekerdezes(vendeg));
					// Add throws on a repeated guest id, which aborts the query through the
					// rollback path.
					dictVendeg.Add(vendeg.Id, vendeg);

					DBMunkaido munkaido = vkr.MunkaidoLekerdezesVendegId(fdt, vendeg);
					DBMunkaidoTulajdonsagokkal munkaidoTul = new DBMunkaidoTulajdonsagokkal(munkaido);
					result.Add(munkaidoTul);

					index++;
					// Percent of guests done; for example, 3 of 4 gives 75. The loop body runs
					// only when Count is nonzero.
					Program.SetProgressBarValue((int)((double)index / listVendeg.Count * 100));
				}
				DataSources.Instance.DataManager.Commit();
				// Sorted by guest name after all rows are built, so the loading order does not
				// matter.
				result.Sort((DBMunkaidoTulajdonsagokkal a, DBMunkaidoTulajdonsagokkal b) => { return a.Vendeg.Nev.CompareTo(b.Vendeg.Nev); });
				foreach (DBMunkaidoTulajdonsagokkal m in result)
				{
					// Pre-fills one empty string per column so the indexed assignment below is in
					// range. Properties with no value stay "", and the guest's properties outside
					// the mapping are skipped.
					for (int i = 0; i < odTulajdonsag.Count; i++)
					{
						m.ListTulajdonsag.Add("");
					}
					foreach (DBVendegTulajdonsag vt in dictVendeg[m.Vendeg.Id].ODTulajdonsag.Values)
					{
						if (odTulajdonsag.ContainsKey(vt.Tulajdonsag.Id)) m.ListTulajdonsag[odTulajdonsagIndex[vt.Tulajdonsag.Id]] = vt.Ertek;
					}
				}

				SendOrPostCallback callback = new SendOrPostCallback(o =>
				{
					try
					{
						foreach (DataGridTextColumn dgtc in _listDataGridTextColumn)
						{
							dataGrid.Columns.Remove(dgtc);
						}
						_listDataGridTextColumn.Clear();

						int indexInList = 0;
						foreach (DBTulajdonsag tul in odTulajdonsag.Values)
						{
							// The binding index counts up in step with the enumeration of
							// odTulajdonsag.Values, so each column header shows the property whose
							// value sits at that index.
							DataGridTextColumn col = new DataGridTextColumn { Header = tul.Nev, Binding = new Binding(string.Format("ListTulajdonsag[{0}]", indexInList++)) };
							dataGrid.Columns.Add(col);
							_listDataGridTextColumn.Add(col);
						}
					}
					catch (Exception ex)
					{
						Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", _ucName));
					}
				});
				// Blocks the worker until the columns are rebuilt, so the columns exist before the
				// callback replaces OCEntities with the returned rows.
				_context.Send(callback, null);

				return result;
			}
			catch (Exception ex)
			{
				// Undoes the transaction and rethrows; the exception resurfaces from EndInvoke in
				// LekerdezesCallbackMethod.
				DataSources.Instance.DataManager.Rollback();
				throw ex;
			}
		}
		#endregion
	}
}
