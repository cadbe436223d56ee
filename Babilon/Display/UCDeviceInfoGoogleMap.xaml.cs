/*
 * Shows devices that report GPS status as markers on a map page hosted in an embedded browser,
 * next to a list sorted by device name. A WinForms timer ticks every second and acts on two
 * deadlines. Every 10 minutes it rewrites and reloads the map page. Every 10 seconds, or on the
 * next tick after a device is added, removed or cleared, it deletes all markers and redraws one
 * per IGPS device. Clicking a device centres the map on it and, for three device types, loads
 * stored parameters and draws their area from two coordinate pairs. A flag makes the LoadCompleted
 * handler redraw that area after a timer-driven reload.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.WPF.Windows;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using FBClient = FirebirdSql.Data.FirebirdClient.FbConnection;

namespace Babilon.Display
{
	/// <summary>
	/// Interaction logic for UCDeviceInfoGoogleMap.xaml
	/// </summary>
	public partial class UCDeviceInfoGoogleMap : UserControl, IDeviceInfoControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Backing field for ODDeviceInformation; the add, remove and clear methods keep its
		/// entries in step with DictDeviceInformation.
		/// </summary>
		private TalsaTix.Classes.ObservableDictionary<uint, DeviceInformation> _odDeviceInformation;
		/// <summary>
		/// Keyed by device Id and read by the timer to draw markers; only devices whose status
		/// packet implements IGPS are added.
		/// </summary>
		public Dictionary<uint, DeviceInformation> DictDeviceInformation { get; set; }
		public TalsaTix.Classes.ObservableDictionary<uint, DeviceInformation> ODDeviceInformation
		{
			get { return _odDeviceInformation; }
			// PropertyChanged is raised only when a different instance is assigned, so assigning
			// the same object again does not notify bindings.
			set { if (_odDeviceInformation != value) { _odDeviceInformation = value; OnPropertyChanged("ODDeviceInformation"); } }
		}
		Dictionary<uint, Dictionary<int, string>> _dictImages;
		/// <summary>
		/// A Windows Forms timer raises Tick on the thread that created it, so the handler can call
		/// webBrowser1 directly.
		/// </summary>
		System.Windows.Forms.Timer _timer;
		/// <summary>
		/// Time of the next marker redraw; DateTime.MinValue forces a redraw on the next tick.
		/// </summary>
		DateTime _dtRefresh;
		/// <summary>
		/// Time of the next full page rebuild and reload.
		/// </summary>
		DateTime _dtClear;
		/// <summary>
		/// Created by _initMap and exposed to the page through ObjectForScripting; the device list
		/// is handed to it before each marker redraw.
		/// </summary>
		ScriptInterface _si = null;

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		public UCDeviceInfoGoogleMap()
		{
			InitializeComponent();
			DictDeviceInformation = new Dictionary<uint, DeviceInformation>();
			ODDeviceInformation = new TalsaTix.Classes.ObservableDictionary<uint, DeviceInformation>();
			_dictImages = new Dictionary<uint, Dictionary<int, string>>();
			_dtRefresh = DateTime.MinValue;
			// The first timer reload comes 10 minutes after construction, because the Loaded
			// handler does the initial load.
			_dtClear = DateTime.Now.AddMinutes(10);
			// Ticks every 1000 ms, but a tick only does work once one of the two deadlines has
			// passed.
			_timer = new System.Windows.Forms.Timer() { Interval = 1000 };
			_timer.Tick += new EventHandler(_timer_Tick);
			webBrowser1.LoadCompleted += webBrowser1_LoadCompleted;
			_timer.Start();
			Loaded += new RoutedEventHandler(UCDeviceInfoGoogleMap_Loaded);
			// Sets the sort by device name once; the view applies it to items added later.
			_sort();
		}

		void UCDeviceInfoGoogleMap_Loaded(object sender, RoutedEventArgs e)
		{
			_initMap();
			// Detaches itself so that loading the control again does not rebuild the map; later
			// rebuilds come from the timer.
			Loaded -= new RoutedEventHandler(UCDeviceInfoGoogleMap_Loaded);
		}

		private void _initMap()
		{
			try
			{
				string htmlCode = Babilon.Display.Properties.Resources.map;
				// The [SCRIPT] placeholder is replaced with nothing, so the page starts without
				// injected script.
				htmlCode = htmlCode.Replace("[SCRIPT]", "");

				Program.CheckAndCreateDirecory(Program.MapDirectoryPath);

				// Each call overwrites the local map file, and the browser then navigates to that
				// file.
				StreamWriter wr = File.CreateText(Program.OnlineMapPath);
				wr.Write(htmlCode);
				wr.Close();

				Uri url = new Uri(Program.OnlineMapPath);

				webBrowser1.Navigate(url);

				// A new script object is created on every init and replaces the one from the
				// previous load.
				_si = new ScriptInterface();
				webBrowser1.ObjectForScripting = _si;
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "UCDeviceInfoGoogleMap >> _initMap", "Hiba a térkép inicializálásakor!");
			}
		}

		bool _redrawTeruletOnLoad = false;

		private void webBrowser1_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			// Only a timer-driven reload sets the flag, so the initial navigation skips this
			// drawing.
			if (!_redrawTeruletOnLoad) return;
			// The flag is cleared before drawing so a draw that throws is not retried on the next
			// load.
			_redrawTeruletOnLoad = false;
			try
			{
				webBrowser1.InvokeScript("removeTerulet");
				// Redraws the area of the last clicked device; _drawTerulet returns without
				// drawing if either value is null.
				_drawTerulet(_selectedDevice, _selectedDeviceParameters);
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "UCDeviceInfoGoogleMap >> webBrowser1_LoadCompleted", "Hiba a terület rajzolásakor!");
			}
		}

		void _timer_Tick(object sender, EventArgs e)
		{
			try
			{
				// While the control is hidden nothing happens, and the passed deadlines are acted
				// on once it is visible again.
				if (IsVisible)
				{
					if (_dtClear < DateTime.Now)
					{
						_initMap();
						// The area is redrawn once the reloaded page has finished loading.
						_redrawTeruletOnLoad = true;
						_dtClear = DateTime.Now.AddMinutes(10);
						// Forces a marker redraw on this same tick, right after the reload is
						// started.
						_dtRefresh = DateTime.MinValue;
					}

					if (_dtRefresh < DateTime.Now)
					{
						var dil = DictDeviceInformation.Values.ToList();

						// Markers are always deleted first, so an empty dictionary leaves the map
						// with no markers.
						webBrowser1.InvokeScript("deleteMarkers");
						if (dil.Count() > 0)
						{
							_si.setDeviceInformations(dil);

							int i = 0;
							// Error state overrides the online or offline choice. For example, an
							// online device whose GetError returns 3 gets imageError.
							string image = "imageOffline";
							foreach (var item in dil)
							{
								if (item.AllapotPacket.StatusBasePacket is IGPS)
								{
									IGPS gps = item.AllapotPacket.StatusBasePacket as IGPS;
									if (item.DBCsatlakozas.IsOnline)
										image = "imageOnline";
									else
										image = "imageOffline";

									if (item.AllapotPacket.StatusBasePacket.GetError() != 0)
										image = "imageError";

									i++;
									// All arguments are strings: the device Id, the latitude and
									// longitude in their JS form, the image name and the device
									// name.
									webBrowser1.InvokeScript("drawMarkerWithInfoWindow",
										new string[] { "" + item.DBDevice.Id, gps.GPSSzelessegStringJS, gps.GPSHosszusagStringJS,
										image, string.Format("{0}", item.DBDevice.Nev)
										}
									);
								}
							}
						}
						// Schedules the next regular redraw 10 seconds later; after an exception
						// the catch schedules it 5 seconds later instead.
						_dtRefresh = DateTime.Now.AddSeconds(10);
					}
				}
			}
			catch(Exception ex)
			{
				Program.LogException(ex, "UCDeviceInfoGoogleMap >> _timer_Tick", "Hiba a timerben!");
				_dtRefresh = DateTime.Now.AddSeconds(5);
			}
		}

		void _sort()
		{
			try
			{
				// Sets the sort on the default view of ODDeviceInformation.OC, which WPF controls
				// bound directly to that collection use.
				var oldView = CollectionViewSource.GetDefaultView(ODDeviceInformation.OC);
				if (oldView.SortDescriptions.Count > 0)
				{
					// Existing sort descriptions are cleared first so that calling this again does
					// not add a second name sort.
					oldView.SortDescriptions.Clear();
				}
				oldView.SortDescriptions.Add(new SortDescription("DBDevice.Nev", ListSortDirection.Ascending));
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "_sort", "Hiba a rendezés során!");
			}
		}

		public void RemoveDeviceInfoItem(uint id)
		{
			if (DictDeviceInformation.ContainsKey(id))
			{
				DictDeviceInformation.Remove(id);
				ODDeviceInformation.Remove(id);
				// Makes the next tick redraw the map without the removed device.
				_dtRefresh = DateTime.MinValue;
			}
		}

		public void RefreshDeviceInfoItem(DeviceInformation di)
		{
			// If the Id is already present, the stored DeviceInformation is kept and not replaced.
			if (!DictDeviceInformation.ContainsKey(di.DBDevice.Id))
			{
				// Devices without IGPS status are never added, so they appear neither in the list
				// nor on the map.
				if (di.AllapotPacket.StatusBasePacket is IGPS)
				{
					DictDeviceInformation.Add(di.DBDevice.Id, di);
					ODDeviceInformation.Add(di.DBDevice.Id, di);
					_dtRefresh = DateTime.MinValue;
				}
			}
		}

		public void ClearAllDeviceInfoItem()
		{
			DictDeviceInformation.Clear();
			ODDeviceInformation.Clear();
			_dtRefresh = DateTime.MinValue;
		}

		/// <summary>
		/// Kept so that the area can be redrawn after a timer-driven reload.
		/// </summary>
		DeviceInformation _selectedDevice = null;
		ParametersPC _selectedDeviceParameters = null;

		/// <summary>
		/// Border of the clicked device button; it is highlighted white, and the previous one is
		/// set back to transparent.
		/// </summary>
		Border _selectedBorder = null;
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Button lb = sender as Button;
				DeviceInformation di = lb.DataContext as DeviceInformation;
				Border bo = lb.Parent as Border;
				if (_selectedBorder != null && _selectedBorder != bo)
					_selectedBorder.BorderBrush = Brushes.Transparent;
				bo.BorderBrush = Brushes.White;
				_selectedDevice = di;
				// Cleared before the type check, so a device of another type leaves no old area
				// for a reload to redraw.
				_selectedDeviceParameters = null;
				_selectedBorder = bo;

				// Items reach the list only with IGPS status, so this cast relies on that rule in
				// RefreshDeviceInfoItem.
				IGPS gps = di.AllapotPacket.StatusBasePacket as IGPS;
				webBrowser1.InvokeScript("setCenter", new string[] { gps.GPSSzelessegStringJS, gps.GPSHosszusagStringJS });

				// Removes the previous device's area before a new one may be drawn.
				webBrowser1.InvokeScript("removeTerulet");

				// Only these three device types get their parameters loaded and an area drawn;
				// other devices are only centred.
				if (di.DBDevice.EszkozTipus.Id == DBEszkozTipus.KULLANCS.Id ||
					di.DBDevice.EszkozTipus.Id == DBEszkozTipus.KULLANCS2.Id ||
					di.DBDevice.EszkozTipus.Id == DBEszkozTipus.E_KULLANCS.Id)
				{
					// Parameters are read from the database on every click and are not cached.
					var bp = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
					var p = bp.BeallitasokPCLekerdezes(di.DBDevice);
					_selectedDeviceParameters = p;
					_drawTerulet(_selectedDevice, _selectedDeviceParameters);
				}
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "UCDeviceInfoGoogleMap >> Label_PreviewMouseLeftButtonDown", "Hiba az az eszköz nevére kattintva!");
				// Also moves the next marker refresh to 5 seconds from now.
				_dtRefresh = DateTime.Now.AddSeconds(5);
			}
		}

		private void _drawTerulet(DeviceInformation di, ParametersPC ipc)
		{
			if (di == null) return;
			if (ipc == null) return;

			var ps = ipc;
			// Nothing is drawn when IsTeruletfigyeles is false.
			if (ps.IsTeruletfigyeles)
			{
				string k1sz = ps[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value;
				string k1h = ps[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value;
				string k2sz = ps[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value;
				string k2h = ps[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value;

				if (_drawTeruletOnMap(k1sz, k1h, k2sz, k2h))
					return;
			}
		}

		private bool _drawTeruletOnMap(string k1sz, string k1h, string k2sz, string k2h)
		{
			// All four strings must be non-empty; otherwise nothing is drawn and the method
			// returns false.
			if (!string.IsNullOrEmpty(k1sz) && !string.IsNullOrEmpty(k1h) && !string.IsNullOrEmpty(k2sz) && !string.IsNullOrEmpty(k2h))
			{
				//-- sotrendezés, hogy a koordináták növekvő sorrendben legyenek a terület rajzoláshoz
				double k1szd = Double.Parse(k1sz.Replace('.', ','));
				// Dots are turned into commas before parsing. The parsed numbers are only
				// compared, and the original strings are what reach the script.
				double k1hd = Double.Parse(k1h.Replace('.', ','));
				double k2szd = Double.Parse(k2sz.Replace('.', ','));
				double k2hd = Double.Parse(k2h.Replace('.', ','));

				string tmp = "";
				// Latitudes and longitudes are swapped independently. For example, (47.6, 19.0)
				// and (47.4, 19.2) become (47.4, 19.0) and (47.6, 19.2).
				if (k2szd < k1szd)
				{
					tmp = k1sz;
					k1sz = k2sz;
					k2sz = tmp;
				}
				if (k2hd < k1hd)
				{
					tmp = k1h;
					k1h = k2h;
					k2h = tmp;
				}
				//-- vége sorrendezésnek

				webBrowser1.InvokeScript("showTerulet", new string[] { k1sz, k1h, k2sz, k2h });
				// True means the script was asked to show the area.
				return true;
			}
			return false;
		}

		private void bCollapseHeader_Click(object sender, RoutedEventArgs e)
		{
			try
			{

				// Toggles the list based on its current visibility.
				if (svEszkozok.Visibility == Visibility.Visible)
				{
					_hideMenu();
				}
				else
				{
					_showMenu();
				}
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "bCollapseHeader_Click", "Hiba a fejléc sor megjelenítő gomb eseményében");
			}
		}

		private void _showMenu()
		{
			svEszkozok.Visibility = Visibility.Visible;
			bShowHideHeader.ToolTip = "Eszköz lista elrejtése";
			bShowHideHeader.Template = (ControlTemplate)FindResource("HideMenuTemplate");
			// Records the open state in the user UI settings.
			DBFelhasznaloBeallitasok.SettingsUI.IsTerkepEszkozListaOpened = true;
		}

		private void _hideMenu()
		{
			svEszkozok.Visibility = Visibility.Collapsed;
			bShowHideHeader.ToolTip = "Eszköz lista megjelenítése";
			bShowHideHeader.Template = (ControlTemplate)FindResource("ShowMenuTemplate");
			DBFelhasznaloBeallitasok.SettingsUI.IsTerkepEszkozListaOpened = false;
		}

		/// <summary>
		/// Sets the list state directly instead of toggling it.
		/// </summary>
		public void ShowOrHideMenu(bool isVisible)
		{
			if (isVisible)
				_showMenu();
			else
				_hideMenu();
		}
	}
}
