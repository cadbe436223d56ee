/*
 * Displays a device's outputs and keeps their manual-switching indicators current. A background
 * thread started on Loaded runs two polls, each paced by its own next-due time. The command poll
 * follows command ids that the output-command dialog reports. Once a command reaches state 2, it
 * decodes the command's OutputStateSetPacket and, on the UI thread, hides the output's manual
 * image, shows it indefinitely, or starts a countdown timer. The settings poll reloads the
 * device's "DATA" JSON into TEE_Data_CS150_Visual, and its change notification refreshes the
 * output tooltips. Closing the owning window stops the thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using TalsaTix.Classes;
using TalsaTix;
using Babilon.Display.Windows;
using Newtonsoft.Json;
using TalsaTix.Devices.TalsaTixBSSD;
using TalsaTix.Collections;

namespace Babilon.Display
{
	/// <summary>
	/// Interaction logic for UCTalsaTixBSSDInfoItem.xaml
	/// </summary>
	public partial class UCTalsaTixBSSDInfoItem : DeviceInfoItem2, System.ComponentModel.INotifyPropertyChanged
	{
		private TEE_Data_CS150_Visual _TEE_Data_CS150_Visual;
		/// <summary>
		/// Next due time of the command poll; it moves forward by _parancsLogicInterval only after
		/// a pass succeeds.
		/// </summary>
		private DateTime _parancsLogicDt = DateTimeServer.Instance.DTNow;
		private ParancsRepository _parancsRepo;
		/// <summary>
		/// Command ids reported by the output-command dialog, mapped to a handled flag: false means
		/// still to be checked, and true means processed and due for removal on the next pass.
		/// </summary>
		private SynchronizedDictionary<uint, bool> _parancsIdDict;

		/// <summary>
		/// Next due time of the settings poll; the dynamic settings dialog resets it to now after
		/// closing.
		/// </summary>
		private DateTime _dinLogicDt = DateTimeServer.Instance.DTNow;
		private BeallitasokDinamikusRepository _dinRepo;

		private bool _stopThread = false;
		/// <summary>
		/// Command poll period in milliseconds.
		/// </summary>
		private const int _parancsLogicInterval = 500;
		/// <summary>
		/// Settings poll period in seconds.
		/// </summary>
		private const int _dinLogicInterval = 60;

		/// <summary>
		/// Running countdown timers, each tagged with its 1-based output number.
		/// </summary>
		private List<DispatcherTimer> _timerList;
		/// <summary>
		/// Output names cached by _getKeziImage, at index output number minus one, for the
		/// indefinite-on tooltip.
		/// </summary>
		private string[] _keziToolTip = new string[8];

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(String name)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		public TEE_Data_CS150_Visual TEE_Data_CS150_Visual
		{
			get { return _TEE_Data_CS150_Visual; }
			set { _TEE_Data_CS150_Visual = value; OnPropertyChanged("TEE_Data_CS150_Visual"); }
		}

		public UCTalsaTixBSSDInfoItem()
		{
			InitializeComponent();
			_parancsIdDict = new SynchronizedDictionary<uint, bool>();
			_timerList = new List<DispatcherTimer>();

			this.Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
		}

		public UCTalsaTixBSSDInfoItem(DeviceInformation di) : this()
		{
			this.DataContext = di;
		}

		#region Event handlerek
		private void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
		{
			// Removes itself so the setup below runs only once, even if the control is loaded
			// again.
			this.Loaded -= new RoutedEventHandler(UCInfoItem_Loaded);

			DeviceInformation di = this.DataContext as DeviceInformation;
			this._deviceInformation = di;

			// Binds the command-count label to this device's command collection, looked up by
			// database id.
			lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;

			//Naplózási funkciók létrehozása
			_parancsRepo = new ParancsRepository(new RepositoryInfo(DataSources.Instance.GetDataManager()));
			_dinRepo = new BeallitasokDinamikusRepository(new RepositoryInfo(DataSources.Instance.GetDataManager()));

			//Háttérszál létrehozása
			Thread t = new System.Threading.Thread(new ThreadStart(this._threadProcess));
			t.Start();

			//Ha bezáródik az ablak, akkor állítsuk le a háttérszálat
			Window w = Window.GetWindow(this);
			// The thread calls Dispatcher.Invoke synchronously. A plain Join on the UI thread
			// could deadlock, so the loop waits in 10 ms steps and pumps the dispatcher between
			// them.
			w.Closing += new System.ComponentModel.CancelEventHandler((s, ea) =>
			{
				_stopThread = true;
				while (!t.Join(10))
					this.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
			});

			PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TEE_Data_CS150_Visual_PropertyChanged);
		}



		//Override-olás azért kell, hogy más legyen a UC! (Mert csak az alapértelmezett visibility, és letisztázás probléma miatt csináltam kölön a UC-t!
		protected override Popup GetPopupSmart()
		{
			return this.popUpSmart;
		}

		protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				TalsaTix.Devices.TalsaTixBSSD.WindowTalsaTixBSSDBeallitas w = new TalsaTix.Devices.TalsaTixBSSD.WindowTalsaTixBSSDBeallitas(this._deviceInformation);
				w.Owner = App.Current.MainWindow;
				w.ShowInTaskbar = false;
				w.Show();
			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
			}
		}

		protected void bDinamikusBeallitasok_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				WindowTalsaTixBSSDDinamikusBeallitas w = new WindowTalsaTixBSSDDinamikusBeallitas(this._deviceInformation);
				w.Owner = App.Current.MainWindow;
				w.ShowInTaskbar = false;
				w.ShowDialog();
				// Making the settings poll due now means changed settings show on the next thread
				// pass, not after up to 60 seconds.
				_dinLogicDt = DateTimeServer.Instance.DTNow;
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "bDinamikusBeallitasok_Click", "Hiba az eszköz dinamikus beállítások ablak megnyitásakor!");
			}
		}

		private void popUpSmart_Closed(object sender, EventArgs e)
		{
			// Unchecks the toggle only when the popup closed from a click elsewhere. If the click
			// was on the toggle, the toggle's own click handles the unchecked state.
			if (tbSmart.IsMouseOver == false)
				tbSmart.IsChecked = false;
		}

		private void tbSmart_Checked(object sender, RoutedEventArgs e)
		{
			this.popUpSmart.IsOpen = true;
		}

		private void tbSmart_Unchecked(object sender, RoutedEventArgs e)
		{
			this.popUpSmart.IsOpen = false;
		}

		private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Stops the click from routing further up to parent elements.
			e.Handled = true; //Egérkattintás esemény kezelése
		}

		private void Image_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Image i = sender as Image;
			// The image Tag holds the 1-based output number, so "3" selects Output[2] below.
			var ix = byte.Parse(i.Tag.ToString());
			var data = new TEE_Data_CS150_Visual();

			//Nevek lekérdezése
			try
			{
				var pr = new BeallitasokDinamikusRepository(DataSources.Instance.CreateRepositoryInfo());
				var dr = pr.Lekerdezes(this._deviceInformation.DBDevice.Id, "DATA");
				// With no stored "DATA" record, the default TEE_Data_CS150_Visual is used for the
				// output name.
				if (dr != null)
					data = JsonConvert.DeserializeObject<TEE_Data_CS150_Visual>(dr.Ertek);
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "Image_PreviewMouseLeftButtonDown", string.Format("Hiba a dinamikus paraméterek lekérdezésekor!"));
			}

			DBParancs p = new TalsaTix.DatabaseManager.Entities.DBParancs();
			WindowDeviceOutputStateParancs w = new WindowDeviceOutputStateParancs(this._deviceInformation.DBDevice, ix, data.Output[(ix - 1)].Name, p);
			w.Owner = App.Current.MainWindow;
			w.ShowInTaskbar = false;
			w.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			w.ParancsFeladvaEvent += new WindowDeviceOutputStateParancs.ParancsFeladvaEventHandler((se, ea) =>
			{
				// The new command id starts unhandled, so the next command poll queries its state.
				_parancsIdDict.Add(ea, false);
			});
			w.ShowDialog();
		}
		#endregion

		#region Threadek
		private void _threadProcess()
		{
			while (_stopThread == false)
			{
				try
				{
					this.parancsLogic();
					this._dinamicLogic();

					// Both polls check their own due time, so this 100 ms sleep only sets how
					// often they are checked.
					Thread.Sleep(100);
				}
				catch
				{
					// Any exception escaping a poll pauses the loop for a second before it
					// retries.
					Thread.Sleep(1000);
				}
			}
		}

		private void parancsLogic()
		{
			// Because the due time advances from its previous value, a delayed thread runs passes
			// back to back until it catches up. For example, a 2-second stall gives about four
			// quick passes.
			if (_parancsLogicDt < DateTimeServer.Instance.DTNow)
			{
				try
				{
					//Elemek törlése
					var deleteList = new List<uint>();

					// Handled ids are collected first and removed afterwards, because removing
					// while walking by index would skip entries.
					for (int ix = 0; ix < _parancsIdDict.Count; ix++)
					{
						var dn = _parancsIdDict.ElementAt(ix);

						if (dn.Value == true)
							deleteList.Add(dn.Key);
					}

					foreach (var item in deleteList)
						_parancsIdDict.Remove(item);

					#region Azok a nyitott paranccsok, amik nem lettek törölve eddig
					for (int ix = 0; ix < _parancsIdDict.Count; ix++)
					{
						var keyValue = _parancsIdDict.ElementAt(ix);


						var p = _parancsRepo.ParancsLekerdezes(keyValue.Key);
						// Only commands in state 2 are acted on. Any other state leaves the entry
						// unhandled, so it is queried again on the next pass.
						if (p.Allapot == 2)
						{
							#region Csomag létrehozása
							var packet = new OutputStateSetPacket();
							packet.FromBytes(p.Parameterek);
							#endregion

							#region Kimeneti idő ellenőrzése: Ha még van, akkor lekezeltnek tekintjük és a törlendők közze megyünk
							// ido is the remaining on-time in seconds: the packet timing minus the
							// seconds since the state time. For example, timing 30 with a state
							// time 10 seconds ago gives ido = 20.
							var ido = packet.OutputTiming - Convert.ToInt32((DateTimeServer.Instance.DTNow - p.AllapotDatumIdo).TotalSeconds);
							// The 0 (off) and 65535 (indefinite) timings skip this check. A timed
							// command that has already expired (ido <= 0), or whose ido exceeds
							// 65535, is skipped without being marked, so it is examined again on
							// each later pass.
							if ((packet.OutputTiming != 0 && packet.OutputTiming != 65535)
								&& (ido <= 0 || ido > 65535))
							{
								//Nem kell tovább foglalkozni ezzel a parannccsal
								continue;
							}
							#endregion

							#region Itt már csak akkor jutunk el, ha a parancs maradt!!

							#region Offset IsHandled=True --> Letudva
							// Marking the entry handled keeps the actions below from running
							// again; the entry is removed on the next pass.
							_parancsIdDict[keyValue.Key] = true;
							#endregion

							#region Alap csomag: Csak kikapcsolás
							if (packet.OutputTiming == 0)
							{
								// UI elements and _timerList are touched only on the dispatcher
								// thread, so Invoke blocks this thread until the update is done.
								this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
								{
									var i = this._getKeziImage(packet.OutputNumber);
									// An output switched off must also lose any countdown still
									// running for it, or that countdown's tick could later change
									// the image again.
									var t = _timerList.Where(a => (int)(a.Tag) == packet.OutputNumber).FirstOrDefault();
									if (t != null) /// Ha létezik ilyen indexű timer akkor azt is ki kell kapcsolni és el kell távolítani
									{
										t.Stop();
										_timerList.Remove(t);
									}

									i.Visibility = System.Windows.Visibility.Hidden;
								}));
							}
							#endregion

							#region Végeláthatatlan bekapcsolás esete
							else if (packet.OutputTiming == 65535)
							{
								this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
								{
									var i = this._getKeziImage(packet.OutputNumber);
									i.Visibility = System.Windows.Visibility.Visible;
									// _getKeziImage has just cached the output name at index
									// OutputNumber - 1, and this tooltip reads it.
									i.ToolTip = string.Format("{0} kézi bekapcsolás", _keziToolTip[(int)packet.OutputNumber - 1]);
								}));
							}
							#endregion

							#region Ha most vagyunk bekapcsolva és elindítunk egy ID alapján baromi figyelő timert
							else
							{
								this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
								{
									var i = this._getKeziImage(packet.OutputNumber);
									// Starts a countdown from the remaining seconds, not the full
									// timing, so a command that started earlier shows its true
									// remaining time.
									this._createTimer(packet.OutputNumber, ido, i);
								}));
							}
							#endregion

							#endregion
						}
					}
					#endregion

					// This runs only after a successful pass. After an exception the due time
					// stays put, so the pass is retried on the next loop.
					_parancsLogicDt = _parancsLogicDt.AddMilliseconds(_parancsLogicInterval);
				}
				catch (Exception ex)
				{
					Program.LogException(ex, "_threadProcess", "Hiba a BSSD Info threadben!");
					Thread.Sleep(2000);
				}
			}
		}

		private void _dinamicLogic()
		{
			if (this._dinLogicDt < DateTimeServer.Instance.DTNow)
			{
				try
				{
					this._lekerdezes();
					// _lekerdezes logs and swallows its own errors, so the due time still advances
					// after a failed read.
					this._dinLogicDt = this._dinLogicDt.AddSeconds(_dinLogicInterval);
				}
				catch (Exception ex)
				{
					Program.LogException(ex, "_threadProcess", "Hiba a BSSD Info threadben!");
					Thread.Sleep(2000);
				}
			}
		}
		#endregion 

		#region Privát metódusok
		/// <summary>
		/// Ticks once per second. Tick 0 shows the image, and ticks below ido set the tooltip to
		/// the remaining seconds. At tick ido the timer hides the image, stops and removes itself.
		/// With ido = 20, the image stays visible for about 20 seconds.
		/// </summary>
		private void _createTimer(int index, int ido, Image image)
		{
			if (_timerList == null)
				_timerList = new List<DispatcherTimer>();

			int cnt = 0;
			DispatcherTimer t = new DispatcherTimer();
			t.Tag = index;
			t.Interval = TimeSpan.FromSeconds(1);
			t.Tick += new EventHandler((se, ea) =>
			{
				if (cnt == 0)
					image.Visibility = System.Windows.Visibility.Visible;

				if (cnt < ido)
					image.ToolTip = string.Format("{0} kézi bekapcsolás: {1}s", image.Tag, (ido - cnt).ToString());
				else
				{
					image.Visibility = System.Windows.Visibility.Hidden;
					t.Stop();
					_timerList.Remove(t);
				}

				cnt++; //Ha megy a timer akkor növeljjük az inkrementálást
			});

			t.IsEnabled = true;
			t.Start();

			this._timerList.Add(t);
		}

		/// <summary>
		/// Maps output numbers 1 to 8 to their manual indicator images and caches each output's
		/// current tooltip text. Any other number returns null. It must run on the UI thread.
		/// </summary>
		private Image _getKeziImage(int ix)
		{
			switch (ix)
			{
				case 1:
					this._keziToolTip[0] = this.iKi1.ToolTip.ToString();
					return this.iKiKezi1;
				case 2:
					this._keziToolTip[1] = this.iKi2.ToolTip.ToString();
					return this.iKiKezi2;
				case 3:
					this._keziToolTip[2] = this.iKi3.ToolTip.ToString();
					return this.iKiKezi3;
				case 4:
					this._keziToolTip[3] = this.iKi4.ToolTip.ToString();
					return this.iKiKezi4;
				case 5:
					this._keziToolTip[4] = this.iKi5.ToolTip.ToString();
					return this.iKiKezi5;
				case 6:
					this._keziToolTip[5] = this.iKi6.ToolTip.ToString();
					return this.iKiKezi6;
				case 7:
					this._keziToolTip[6] = this.iKi7.ToolTip.ToString();
					return this.iKiKezi7;
				case 8:
					this._keziToolTip[7] = this.iKi8.ToolTip.ToString();
					return this.iKiKezi8;
				default:
					return null;
			}
		}

		private void _lekerdezes()
		{
			//Lekérdezzük az aktuális kimenetek státuszát!
			try
			{
				var dr = this._dinRepo.Lekerdezes(this._deviceInformation.DBDevice.Id, "DATA");
				// An empty object is assigned first, so a missing record still raises a change. A
				// found record replaces it and raises a second change, so the tooltip handler can
				// run twice.
				this.TEE_Data_CS150_Visual = new TEE_Data_CS150_Visual();
				if (dr != null)
				{
					var data = Newtonsoft.Json.JsonConvert.DeserializeObject<TEE_Data_CS150_Visual>(dr.Ertek);
					this.TEE_Data_CS150_Visual = data;
				}
			}
			catch (Exception ex)
			{
				Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a dinamikus paraméterek lekérdezésekor!"));
			}
		}
		#endregion

		#region Property változás kezelése
		private void TEE_Data_CS150_Visual_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The property is set from the background thread, so the tooltip update is moved to
			// the UI thread.
			this.Dispatcher.Invoke(new Action(() =>
			{
				// Each output tooltip shows the stored name when Name.HasValue() is true, and
				// otherwise "Kimenet" plus its 1-based number.
				this.iKi1.ToolTip = (this.TEE_Data_CS150_Visual.Output[0].Name.HasValue() ? this.TEE_Data_CS150_Visual.Output[0].Name : "Kimenet 1");
				this.iKi2.ToolTip = (this.TEE_Data_CS150_Visual.Output[1].Name.HasValue() ? this.TEE_Data_CS150_Visual.Output[1].Name : "Kimenet 2");
				this.iKi3.ToolTip = (this.TEE_Data_CS150_Visual.Output[2].Name.HasValue() ? this.TEE_Data_CS150_Visual.Output[2].Name : "Kimenet 3");
				this.iKi4.ToolTip = (this.TEE_Data_CS150_Visual.Output[3].Name.HasValue() ? this.TEE_Data_CS150_Visual.Output[3].Name : "Kimenet 4");
				this.iKi5.ToolTip = (this.TEE_Data_CS150_Visual.Output[4].Name.HasValue() ? this.TEE_Data_CS150_Visual.Output[4].Name : "Kimenet 5");
				this.iKi6.ToolTip = (this.TEE_Data_CS150_Visual.Output[5].Name.HasValue() ? this.TEE_Data_CS150_Visual.Output[5].Name : "Kimenet 6");
				this.iKi7.ToolTip = (this.TEE_Data_CS150_Visual.Output[6].Name.HasValue() ? this.TEE_Data_CS150_Visual.Output[6].Name : "Kimenet 7");
				this.iKi8.ToolTip = (this.TEE_Data_CS150_Visual.Output[7].Name.HasValue() ? this.TEE_Data_CS150_Visual.Output[7].Name : "Kimenet 8");
			}));
		}
		#endregion
	}
}
