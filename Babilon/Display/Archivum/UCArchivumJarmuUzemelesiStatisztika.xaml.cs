/*
 * Code-behind for a WPF control that lists monthly vehicle statistic records for a date range,
 * exports the grid to CSV and opens a report for one selected record. Refresh reads the range from
 * dts and starts the repository query on a background thread through delegate BeginInvoke. The
 * callback passes the result back through the SynchronizationContext captured in the constructor,
 * and _updateEntities swaps in a new OCEntities collection. A progress bar is shown when the query
 * starts and is closed in the callback whether the query succeeds or fails.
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
	/// Interaction logic for UCArchivumJarmuUzemelesiStatisztika.xaml
	/// </summary>
	public partial class UCArchivumJarmuUzemelesiStatisztika
	{
		/// <summary>
		/// Captured in the constructor so the query callback, which runs on a worker thread, can
		/// run its work on the thread that created the control. The control must therefore be built
		/// on the UI thread.
		/// </summary>
		private readonly SynchronizationContext _context;
		protected string _ucName = "";
		public UCArchivumJarmuUzemelesiStatisztika()
		{
			InitializeComponent();
			_ucName = "jármű üzemelési statisztika";
			_context = SynchronizationContext.Current;
		}

		/// <summary>
		/// The default collection in the metadata is one instance shared by every instance of this
		/// control until _updateEntities assigns a new one.
		/// </summary>
		public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasJarmuKullancs3NSHavi>), typeof(UCArchivumJarmuUzemelesiStatisztika), new PropertyMetadata(new ObservableCollection<DBKimutatasJarmuKullancs3NSHavi>()));
		public ObservableCollection<DBKimutatasJarmuKullancs3NSHavi> OCEntities
		{
			get => (ObservableCollection<DBKimutatasJarmuKullancs3NSHavi>)GetValue(OCEntitiesProperty);
			set => SetValue(OCEntitiesProperty, value);
		}

		private FilterDateTime FDT { get { return dts.FilterDateTime; } }
		/// <summary>
		/// Only clears the rows and sets the filter to the current month. No query runs until
		/// refresh is clicked.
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
				// Updates the filter from the picker before FDT is read, so the query uses the
				// range the user currently sees.
				dts.RefreshDateTimeFilter();
				// Returns as soon as the query is started. Errors raised inside the query reach
				// LekerdezesCallbackMethod, not this catch.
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

		private void _updateEntities(List<DBKimutatasJarmuKullancs3NSHavi> entities)
		{
			// Replaces the whole collection through the dependency property rather than editing it
			// in place. A null result makes the ObservableCollection constructor throw, which the
			// callback's catch handles.
			OCEntities = new ObservableCollection<DBKimutatasJarmuKullancs3NSHavi>(entities);
		}

		private void bRiport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DBKimutatasJarmuKullancs3NSHavi selectedItem = dataGrid.SelectedItem as DBKimutatasJarmuKullancs3NSHavi;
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
				ds0.Name = "DSReportJarmuKullancs3NSHavi"; //Name of the report dataset in our .RDLC file
				// The header dataset needs a list, so the single selected row is wrapped in a
				// one-element list. The second dataset holds that row's own item list.
				ds0.Value = new List<DBKimutatasJarmuKullancs3NSHavi>{selectedItem};

				Microsoft.Reporting.WinForms.ReportDataSource ds1 = new Microsoft.Reporting.WinForms.ReportDataSource();
				ds1.Name = "DSReportJarmuKullancs3NSHaviItem"; //Name of the report dataset in our .RDLC file
				ds1.Value = selectedItem.ListDBKimutatasJarmuKullancs3NSHaviItem;

				win.AddDataSource(ds0);
				win.AddDataSource(ds1);
				win.Init(Path.Combine(Program.ProgramPath, "Report\\ReportJarmuHavi.rdlc"));
				// Hiding ucEditButtons turns off the email option for this report.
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
			DBKimutatasJarmuKullancs3NSHavi selectedItem = dataGrid.SelectedItem as DBKimutatasJarmuKullancs3NSHavi;
			if (selectedItem == null) 
				return;
			// bRiport_Click ignores its sender and event arguments, so passing nulls is fine. The
			// null check above stops a double-click on an empty area from showing the warning box.
			bRiport_Click(null, null);
		}

		#region TabControlItem image
		private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			TabControl tc = sender as TabControl;
			if (tc == null)
				return;

			// Every tab item is cast to MyImageTabItem. An item of any other type throws
			// InvalidCastException here.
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
			// The delegate itself is passed as the async state so that the callback can call
			// EndInvoke on the same instance.
			var func = new AsyncLekerdezesDelegate(repo.ArchivumJarmuUzemelesiStatisztika);
			func.BeginInvoke(filter, LekerdezesCallbackMethod, func);
			// Shown after the query starts. Only the finally block in LekerdezesCallbackMethod
			// closes it.
			Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}

		public delegate List<DBKimutatasJarmuKullancs3NSHavi> AsyncLekerdezesDelegate(FilterDateTime filter);
		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			// Send blocks the worker thread until the lambda has finished on the UI thread. The
			// IAsyncResult is passed in as the lambda's state.
			_context.Send(o =>
			              	{
			              		try
			              		{
			              			IAsyncResult ar2 = (IAsyncResult) o;
			              			AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate) ar2.AsyncState;
			              			// EndInvoke rethrows any exception from the repository query,
			              			// so query failures are logged by the catch below.
			              			List<DBKimutatasJarmuKullancs3NSHavi> result = del.EndInvoke(ar2);
			              			_updateEntities(result);
			              		}
			              		catch (Exception ex)
			              		{
			              			Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
			              		}
			              		finally
			              		{
					         		Program.CloseProgressBar();
					         	}
			              	}, ar);
		}
		#endregion
	}
}
