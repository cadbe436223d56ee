/*
 * Loads a device's raw log files for a date range and shows the records decoded from them through
 * OCEntities. Refresh refreshes the date filter and runs _lekerdezes on a worker thread with a
 * progress bar shown. The callback, marshalled through the SynchronizationContext captured in the
 * constructor, passes the rows to _updateEntities. _updateEntities decodes each row's bytes into
 * packets, wraps each packet in a record type chosen by its packet class, numbers the records,
 * sorts them and assigns OCEntities. Unlike a query by log type, no type filter is applied; all
 * decoded packets are shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.DatabaseManager;

namespace TalsaTix.Devices.WeatherStation
{
	public partial class UCKimutatasWeatherStationFile : UserControl
	{
		public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasWeatherStationFile), new PropertyMetadata(new ObservableCollection<ANaploRekord>()));

		private SynchronizationContext _context;
		protected string _ucName = "";
		protected DeviceInformation _deviceInformation;
		protected DBDevice _device;

		public UCKimutatasWeatherStationFile()
		{
			InitializeComponent();

			_ucName = "eszköz napló file alapján";
			_context = SynchronizationContext.Current;
		}

		public UCKimutatasWeatherStationFile(DeviceInformation di)
			: this()
		{
			_deviceInformation = di;
			_device = di.DBDevice;

		}

		public ObservableCollection<ANaploRekord> OCEntities
		{
			get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); }
			set { SetValue(OCEntitiesProperty, value); }
		}

		private FilterDateTime FDT
		{
			get { return dts.FilterDateTime; }
		}

		#region Init dispose
		public void Init()
		{
			OCEntities.Clear();
			dts.SelectToday();
		}

		public virtual void Dispose()
		{
			OCEntities.Clear();
		}
		#endregion

		private void refresh_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				dts.RefreshDateTimeFilter();
				// Reads the device id through _deviceInformation, so the DeviceInformation
				// constructor must have been used.
				LekerdezesAsync(_deviceInformation.DBDevice.Id, FDT);
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
			}
		}

		/// <summary>
		/// Example: rows A (Serult 0, three packets), B (Serult not 0) and C (Serult 0, two
		/// packets). A yields Ids 1–3 with Index 1–3, B yields nothing and consumes no Id, and C
		/// yields Ids 4–5 with Index 1–2. Each record carries its row's Sorszam as FileSorszam.
		/// </summary>
		public void _updateEntities(List<DBNaploFile3> list)
		{
			List<ANaploRekord> ll = new List<ANaploRekord>();
			uint id = 1;

			foreach (DBNaploFile3 row in list)
			{
				if (row.Serult == 0)
				{
					int index = 1;
					LogFileWithFileId logFile = new LogFileWithFileId();
					// Decoding takes two steps, FromBytes and then the static
					// FileAdatKibontasWithFileId, before BaseLogArray is read.
					logFile.FromBytes(row.Adat);
					LogFileWithFileId.FileAdatKibontasWithFileId(logFile);
					foreach (BaseLogPacket packet in logFile.BaseLogArray)
					{
						ANaploRekord dbNaploRekord = null;
						// Measurement packets become WeatherStationDBNaploMeresRekord and
						// full-status packets become WeatherStationDBNaploRekord. Every other
						// packet type becomes WeatherStationDBNaploRekordSpec.
						if (packet.ILog is WeatherStationMeasure130Packet)
						{
							dbNaploRekord = new WeatherStationDBNaploMeresRekord(packet);
						}
						else if (packet.ILog is WeatherStationFullStatusPacket)
						{
							dbNaploRekord = new WeatherStationDBNaploRekord(packet);
						}
						else
						{
							dbNaploRekord = new WeatherStationDBNaploRekordSpec(packet);
						}
						dbNaploRekord.FileSorszam = row.Sorszam;
						dbNaploRekord.Id = id++;
						dbNaploRekord.Index = index++;
						ll.Add(dbNaploRekord);

					}
				}
			}

			// Sorting happens after numbering, so Id and Index keep decode order even when the
			// displayed order differs.
			ll.Sort(new IDBLogComparer());
			OCEntities = new ObservableCollection<ANaploRekord>(ll);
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

		private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var tc = sender as TabControl;
			if (tc == null) return;
			foreach (MyImageTabItem mitem in tc.Items)
			{
				_changeTabItemIcon(mitem);
			}
		}

		private void _changeTabItemIcon(TabItem ti)
		{
			(ti as MyImageTabItem).ChangeImage();
		}

		#region Async lekerdezés

		public delegate List<DBNaploFile3> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime fdt);

		private void LekerdezesAsync(uint eszkozId, FilterDateTime fdt)
		{
			// Unlike the data-manager query, the delegate wraps the local _lekerdezes, which does
			// the repository call itself.
			AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(_lekerdezes);

			d.BeginInvoke(eszkozId, fdt, new AsyncCallback(LekerdezesCallbackMethod), d);
			Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
		}

		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			// Send blocks the worker thread while the rows are decoded on the UI thread. Errors
			// from the query or from decoding land in the catch, and finally always closes the
			// progress bar.
			_context.Send(o =>
			{
				try
				{
					IAsyncResult ar2 = (IAsyncResult)o;
					AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)ar2.AsyncState;

					List<DBNaploFile3> entities = del.EndInvoke(ar2);

					_updateEntities(entities);
				}
				catch (Exception ex)
				{
					Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			}, ar);
		}

		/// <summary>
		/// Runs on the worker thread and fetches the log file rows from a repository created for
		/// this call, passing "DATUM_IDO" to it. Start and elapsed time are logged at Sql level;
		/// the elapsed value is the TickCount difference in milliseconds.
		/// </summary>
		private List<DBNaploFile3> _lekerdezes(uint eszkozId, FilterDateTime fdt)
		{
			int startTick = Environment.TickCount;

			Program.Logger.AddLog(LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS START"));
			EszkozKimutatasRepository eszKimRep = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
			var olv = eszKimRep.EszkozKimutatasNaploFile(eszkozId, fdt, "DATUM_IDO");


			// Moves the progress bar to 50 once the rows are back. The bar is closed only after
			// decoding in the callback.
			Program.SetProgressBarValue(50);
			Program.Logger.AddLog(LogLevel.Sql, string.Format("TÁBLA1 LEKÉRDEZÉS END - IDO: {0}", (Environment.TickCount - startTick)));
			return olv;
		}
		#endregion

	}
}
