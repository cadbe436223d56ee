/*
 * Code-behind for a WPF control that lists monthly person and vehicle usage records, exports them
 * to CSV and opens a report for one chosen row. Pressing refresh turns the dts range into a
 * background repository query started with delegate BeginInvoke. The callback returns to the UI
 * thread through the captured SynchronizationContext and replaces OCEntities with the new rows.
 * The progress bar opens when the query starts and closes in the callback's finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Archivum
{
	/// <summary>
	/// Interaction logic for UCArchivumVendegKullancs3NSHavi.xaml
	/// </summary>
	public partial class UCArchivumVendegKullancs3NSHavi
	{
		/// <summary>
		/// Set from the creating thread's context. LekerdezesCallbackMethod depends on it to get
		/// off the worker thread, so the control must be created on the UI thread.
		/// </summary>
		private readonly SynchronizationContext _context;
		protected string _ucName = "";
		public UCArchivumVendegKullancs3NSHavi()
		{
			InitializeComponent();
			_ucName = "jármű használati statisztika";
			_context = SynchronizationContext.Current;
		}

		/// <summary>
		/// Until the first query result arrives, every instance of this control uses the single
		/// collection created here as its default.
		/// </summary>
		public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasVendegKullancs3NSHavi>), typeof(UCArchivumVendegKullancs3NSHavi), new PropertyMetadata(new ObservableCollection<DBKimutatasVendegKullancs3NSHavi>()));
		public ObservableCollection<DBKimutatasVendegKullancs3NSHavi> OCEntities
		{
			get => (ObservableCollection<DBKimutatasVendegKullancs3NSHavi>)GetValue(OCEntitiesProperty);
			set => SetValue(OCEntitiesProperty, value);
		}

		private FilterDateTime FDT { get { return dts.FilterDateTime; } }
		/// <summary>
		/// Clears old rows and selects the current month without running a query.
		/// </summary>
		public void Init()
		{
			OCEntities.Clear();
			dts.SelectThisMonth();
		}

		public virtual void Dispose()
		{
			OCEntities.Clear();
		}

		private void refresh_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Must run before FDT is read so the query uses the picker's current range.
				dts.RefreshDateTimeFilter();
				// Starts the query and returns. Query errors are handled in the callback, not in
				// this catch.
				LekerdezesAsync(FDT);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, string.Format("refresh_OnClick"), String.Format("Hiba a {0} lekérdezésekor", _ucName));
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

		private void _updateEntities(List<DBKimutatasVendegKullancs3NSHavi> entities)
		{
			// A new collection is assigned instead of editing the old one. If the query returns
			// null, this line throws and the callback logs the error.
			OCEntities = new ObservableCollection<DBKimutatasVendegKullancs3NSHavi>(entities);
		}

		private void bRiport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DBKimutatasVendegKullancs3NSHavi selectedItem = dataGrid.SelectedItem as DBKimutatasVendegKullancs3NSHavi;
				if (selectedItem == null)
				{
					Program.ShowWarningMessageBox("Nincs kiválasztott kimutatás!", "Figyelmeztetés");
					return;
				}

				Windows.WindowReport win = new Windows.WindowReport
				{
					Owner = System.Windows.Application.Current.MainWindow,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				Microsoft.Reporting.WinForms.ReportDataSource ds0 = new Microsoft.Reporting.WinForms.ReportDataSource();
				ds0.Name = "DSReportVendegKullancs3NSHavi"; //Name of the report dataset in our .RDLC file
				// The selected row becomes the header dataset as a one-element list, and its item
				// list below becomes the detail dataset.
				ds0.Value = new List<DBKimutatasVendegKullancs3NSHavi> { selectedItem };

				Microsoft.Reporting.WinForms.ReportDataSource ds1 = new Microsoft.Reporting.WinForms.ReportDataSource();
				ds1.Name = "DSReportVendegKullancs3NSHaviItem"; //Name of the report dataset in our .RDLC file
				ds1.Value = selectedItem.ListDBKimutatasVendegKullancs3NSHaviItem;

				win.AddDataSource(ds0);
				win.AddDataSource(ds1);
				win.Init(Path.Combine(Program.ProgramPath, "Report\\ReportVendegVezetoiHavi.rdlc"));
				// Hides ucEditButtons so this report cannot be sent by email.
				win.ucEditButtons.Visibility = System.Windows.Visibility.Hidden; //email ezzel a reporttal most nem mehet
				win.ShowDialog();
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "bRiport_Click", String.Format("Hiba a riport megnyitásakor!"));
			}
		}

		private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			DBKimutatasVendegKullancs3NSHavi selectedItem = dataGrid.SelectedItem as DBKimutatasVendegKullancs3NSHavi;
			if (selectedItem == null)
				return;
			// Null arguments are harmless because bRiport_Click does not read them. The check
			// above avoids a warning when no row is selected.
			bRiport_Click(null, null);
		}

		#region TabControlItem image
		private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			TabControl tc = sender as TabControl;
			if (tc == null)
				return;

			// Each tab item must be a MyImageTabItem, or the cast in the foreach throws.
			foreach (MyImageTabItem ti in tc.Items)
			{
				_changeTabItemIcon(ti);
			}
		}

		private void _changeTabItemIcon(TabItem ti)
		{
			(ti as MyImageTabItem).ChangeImage();
		}
		#endregion

		#region query
		private void LekerdezesAsync(FilterDateTime filter)
		{
			var repo = new ArchivumRepository(DataSources.Instance.CreateRepositoryInfo());
			var func = new AsyncLekerdezesDelegate(repo.ArchivumSzemelyJarmuHasznalatiStatisztika);
			// Runs the repository method on a thread-pool thread. The delegate is passed as state
			// so the callback can end the call.
			func.BeginInvoke(filter, LekerdezesCallbackMethod, func);
			Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}

		public delegate List<DBKimutatasVendegKullancs3NSHavi> AsyncLekerdezesDelegate(FilterDateTime filter);
		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			// Blocks the worker until the UI thread has finished updating the rows and closing the
			// progress bar.
			_context.Send(o =>
			{
				try
				{
					IAsyncResult ar2 = (IAsyncResult)o;
					AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)ar2.AsyncState;
					// Rethrows any exception raised by the query, which lands in the catch below.
					List<DBKimutatasVendegKullancs3NSHavi> result = del.EndInvoke(ar2);
					_updateEntities(result);
				}
				catch (Exception ex)
				{
					Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
				}
				finally
				{
					// Runs on both the success and the error path, matching the ShowProgressBar
					// call made when the query started.
					Program.CloseProgressBar();
				}
			}, ar);
		}
		#endregion
	}
}
