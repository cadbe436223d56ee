/*
 * Edits one device's settings in a scaled WPF window: an admin phone number, two on/off management
 * flags, PC-side alarm flags and per-user SMS/e-mail notification choices. On load, three
 * repository queries run on a background thread, and their results are handed to the UI thread
 * through the captured SynchronizationContext. The loaded values become the "original" sets, and
 * the window edits copies of them. The OK button compares the copies with the originals, saves
 * through the two repositories, and closes the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.Kullancs3
{
	/// <summary>
	/// Interaction logic for WindowKullancs3BeallitasRouter.xaml
	/// </summary>
	public partial class WindowKullancs3BeallitasRouter : WPF.Controls.MyScaleWindow, INotifyPropertyChanged
	{
		/// <summary>
		/// Used in the progress bar text and in the error messages of the query path.
		/// </summary>
		private const String WINDOW_NAME = "beállítások";

		/// <summary>
		/// Captured on the UI thread in the constructor; both query callbacks use Send on it, so
		/// the field assignments and EndInvoke run on the UI thread.
		/// </summary>
		protected SynchronizationContext _context = null;
		private DeviceInformation _deviceInformation = null;
		/// <summary>
		/// The current user's notification settings for this device, keyed by notification type;
		/// filled by _lekerdezes.
		/// </summary>
		private TalsaTix.Classes.ObservableDictionary<Int32, DBEszkozFelhasznaloErtesites> _odErtesites = null;
		/// <summary>
		/// Unchanged copies of the loaded values. bOK_Click compares the edited sets against them
		/// to decide what to save.
		/// </summary>
		private Kullancs3Parameters _originalParameters = null;
		private Kullancs3Parameters _parameters = null;
		private ParametersPC _originalParametersPC = null;
		private ParametersPC _parametersPC = null;
		private BeallitasokRepository _repoBeallitasok = null;
		private BeallitasokPCRepository _repoBeallitasokPC = null;
		private AParameter _isFenyerzekeloRiasztas = null;
		private AParameter _isSzabotazsRiasztas = null;

		private WindowKullancs3BeallitasRouter()
		{
			this.DesiredWidth = 760;
			this.DesiredHeight = 420;
			// InitSize runs before InitializeComponent, after DesiredWidth and DesiredHeight are
			// set.
			this.InitSize();
			InitializeComponent();
			_context = SynchronizationContext.Current;

			this.Loaded += new RoutedEventHandler(WindowEszkozKimutatas_Loaded);
			this.Closing += new System.ComponentModel.CancelEventHandler(WindowKullancs3BeallitasRouter_Closing);

			this.tviAltalanos.Selected += new RoutedEventHandler(tviAltalanos_Selected);
			this.tviErtesitesek.Selected += new RoutedEventHandler(tviErtesitesek_Selected);

			_repoBeallitasok = new BeallitasokRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
			_repoBeallitasokPC = new BeallitasokPCRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
		}

		/// <summary>
		/// The public entry point; the chained constructor builds the window, and this one records
		/// the device whose settings are loaded and saved.
		/// </summary>
		public WindowKullancs3BeallitasRouter(DeviceInformation di)
			: this()
		{
			_deviceInformation = di;
			Title = string.Format("Eszköz beállítás");
		}


		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(String name)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		public Kullancs3Parameters OriginalParameters
		{
			get { return _originalParameters; }
			private set { _originalParameters = value; }
		}

		public Kullancs3Parameters Parameters
		{
			get { return _parameters; }
			private set { _parameters = value; }
		}

		public ParametersPC OriginalParametersPC
		{
			get { return _originalParametersPC; }
			private set { _originalParametersPC = value; }
		}

		public ParametersPC ParametersPC
		{
			get { return _parametersPC; }
			private set { _parametersPC = value; }
		}

		/// <summary>
		/// Raises PropertyChanged so bindings pick up the entry assigned in the Loaded handler,
		/// which comes from the editable PC copy.
		/// </summary>
		public AParameter IsFenyerzekeloRiasztas
		{
			get { return _isFenyerzekeloRiasztas; }
			private set
			{
				_isFenyerzekeloRiasztas = value;
				this.OnPropertyChanged("IsFenyerzekeloRiasztas");
			}
		}

		public AParameter IsSzabotazsRiasztas
		{
			get { return _isSzabotazsRiasztas; }
			private set
			{
				_isSzabotazsRiasztas = value;
				this.OnPropertyChanged("IsSzabotazsRiasztas");
			}
		}


		/// <summary>
		/// Reads _originalParameters, _originalParametersPC and _odErtesites, which _lekerdezes
		/// assigns through _context.Send. Any exception, including an Int32.Parse failure, is
		/// logged, shown, and closes the window.
		/// </summary>
		private void WindowEszkozKimutatas_Loaded(Object sender, RoutedEventArgs e)
		{
			try
			{
				this.Loaded -= new RoutedEventHandler(WindowEszkozKimutatas_Loaded);

				this.LekerdezesAsync();

				// For each notification entry of group 2 whose type has a user setting, refreshes
				// it from that setting and notifies SMS and e-mail changes on the owning
				// parameter. Entries with no match keep their loaded values.
				foreach (ParameterErtesites p in _originalParameters.GetParameterGroup(2).Values)
				{
					foreach (DBEszkozFelhasznaloErtesites ee in p.DictEszkozFelhasznaloErtesites.Values)
					{
						if (_odErtesites.ContainsKey(ee.ErtesitesTipus))
						{
							ee.Refresh(_odErtesites[ee.ErtesitesTipus]);
							p.SMSChanged();
							p.EmailChanged();
						}
					}
				}
				foreach (ParameterErtesites p in _originalParametersPC.GetParameterGroup(2).Values)
				{
					foreach (DBEszkozFelhasznaloErtesites ee in p.DictEszkozFelhasznaloErtesites.Values)
					{
						if (_odErtesites.ContainsKey(ee.ErtesitesTipus))
						{
							ee.Refresh(_odErtesites[ee.ErtesitesTipus]);
							p.SMSChanged();
							p.EmailChanged();
						}
					}
				}


				// Copies are made after the merge, so the originals and the copies start out equal
				// and later comparisons only pick up user edits.
				_parameters = _originalParameters.Copy() as Kullancs3Parameters;
				_parametersPC = _originalParametersPC.Copy() as ParametersPC;
				// Értesítések: one row for each visible notification of group 2, the device's
				// first, then the PC's.
				WPF.Controls.MyErtesitesParameterRegistrationGrid.AddErtesitesGroup(gErtesites, _parameters);
				WPF.Controls.MyErtesitesParameterRegistrationGrid.AddErtesitesGroup(gErtesites, _parametersPC);
				tbAdminTel.Text = _parameters[Kullancs3ParameterName.MNG_TEL.ToString()].Value;
				// A stored "1" checks the box; "0" or any negative number clears it.
				cbOff.IsChecked = Int32.Parse(_parameters[Kullancs3ParameterName.MNG_OFF_MODE.ToString()].Value) > 0 ? true : false;
				cbOn.IsChecked = Int32.Parse(_parameters[Kullancs3ParameterName.MNG_ONLINE_MOD_ON.ToString()].Value) > 0 ? true : false;

				this.IsFenyerzekeloRiasztas = _parametersPC[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS];
				this.IsSzabotazsRiasztas = _parametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS];
			}
			catch (Exception ex)
			{
				Babilon.Display.Program.LogExceptionAndMessageBox(ex, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!");
				this.Close();
			}
		}

		private void WindowKullancs3BeallitasRouter_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.Closing -= new System.ComponentModel.CancelEventHandler(WindowKullancs3BeallitasRouter_Closing);
			if (this.Owner != null)
				this.Owner.Focus();
		}

		/// <summary>
		/// Notification changes from both the PC and the device sets go into one list, saved per
		/// device and user. A parameter is saved when its IsSMS or IsEmail differs from the
		/// original with the same DBName. The window closes in finally, even when saving fails
		/// after the error is shown.
		/// </summary>
		private void bOK_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				List<AParameter> lPCParameters = new List<AParameter>();

				if (_parametersPC != null)
				{
					foreach (AParameter ap in _parametersPC.DictParameters.Values)
					{
						switch (ap.ParameterGroup)
						{
							case ParameterGroups.Ertesites: // értesítési csoport
								if (((ParameterErtesites)ap).IsSMS != ((ParameterErtesites)_originalParametersPC[ap.DBName]).IsSMS
									|| ((ParameterErtesites)ap).IsEmail != ((ParameterErtesites)_originalParametersPC[ap.DBName]).IsEmail)
									lPCParameters.Add(ap);
								break;
						}
					}
				}

				foreach (AParameter ap in _parameters.DictParameters.Values)
				{
					switch (ap.ParameterGroup)
					{
						case ParameterGroups.Ertesites: // értesítési csoport
							if (((ParameterErtesites)ap).IsSMS != ((ParameterErtesites)_originalParameters[ap.DBName]).IsSMS
								||((ParameterErtesites)ap).IsEmail != ((ParameterErtesites)_originalParameters[ap.DBName]).IsEmail)
								lPCParameters.Add(ap);
							break;
					}
				}

				if (lPCParameters.Count > 0)
				{
					_repoBeallitasokPC.ErtesitesBeallitasokSet(_deviceInformation.DBDevice.Id, DBFelhasznaloProvider.Instance.Felhasznalo.Id, lPCParameters);
				}

				List<AParameter> lParameters = new List<AParameter>();
				// The three management values are written back from the controls as "1"/"0" and
				// saved every time, whether changed or not.
				_parameters[Kullancs3ParameterName.MNG_TEL].Value = tbAdminTel.Text;
				_parameters[Kullancs3ParameterName.MNG_OFF_MODE].Value = cbOff.IsChecked == true ? "1" : "0";
				_parameters[Kullancs3ParameterName.MNG_ONLINE_MOD_ON].Value = cbOn.IsChecked == true ? "1" : "0";

				lParameters.Add(_parameters[Kullancs3ParameterName.MNG_TEL]);
				lParameters.Add(_parameters[Kullancs3ParameterName.MNG_OFF_MODE]);
				lParameters.Add(_parameters[Kullancs3ParameterName.MNG_ONLINE_MOD_ON]);

				if (lParameters.Count > 0)
				{
					_repoBeallitasok.BeallitasokSet(_deviceInformation.DBDevice.Id, lParameters);
				}

				List<AParameter> lParametersPC = new List<AParameter>();
				// The sabotage alarm entry is always saved. The Contains check in the loop keeps
				// it from being added a second time when its value also changed.
				lParametersPC.Add(_parametersPC[ParameterNamePC.IS_SZABOTAZS_RIASZTAS]);
				// Every other entry the user changed: the light sensor box and the Értesítések tab's alarms.
				foreach (AParameter ap in _parametersPC.DictParameters.Values)
				{
					if (ap.Value != _originalParametersPC[ap.DBName].Value && !lParametersPC.Contains(ap))
						lParametersPC.Add(ap);
				}
				if (lParametersPC.Count > 0)
				{
					_repoBeallitasokPC.BeallitasokPCSet(_deviceInformation.DBDevice.Id, lParametersPC);
				}
			}
			catch (Exception ex)
			{
				Babilon.Display.Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!");
			}
			finally
			{
				this.Close();
			}
		}

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Selecting a tree item switches to the matching tab item.
		/// </summary>
		private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
		{
			tiDefault.IsSelected = true;
		}

		private void tviErtesitesek_Selected(object sender, RoutedEventArgs e)
		{
			tiErtesites.IsSelected = true;
		}


		public delegate void AsyncLekerdezesDelegate();

		/// <summary>
		/// BeginInvoke runs _lekerdezes on a thread-pool thread; the delegate itself is passed as
		/// the async state so the callback can call EndInvoke on it.
		/// </summary>
		private void LekerdezesAsync()
		{
			AsyncLekerdezesDelegate ald = new AsyncLekerdezesDelegate(_lekerdezes);
			ald.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), ald);
			Babilon.Display.Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Runs on the pool thread when the query ends and marshals the completion to the UI thread
		/// with a synchronous Send.
		/// </summary>
		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			SendOrPostCallback cb = new SendOrPostCallback(
				delegate(Object o)
				{
					try
					{
						IAsyncResult iar = (IAsyncResult)o;
						AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)iar.AsyncState;
						// EndInvoke rethrows any exception from _lekerdezes here on the UI thread,
						// where it is logged. The progress bar is closed either way.
						del.EndInvoke(iar);
					}
					catch (Exception ex)
					{
						Babilon.Display.Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
					}
					finally
					{
						Babilon.Display.Program.CloseProgressBar();
					}
				});
			_context.Send(cb, ar);
		}

		/// <summary>
		/// Runs off the UI thread and performs only the repository queries. If the device query
		/// does not return a Kullancs3Parameters, "as" leaves _originalParameters null.
		/// </summary>
		private void _lekerdezes()
		{
			AParameters aParameters = _repoBeallitasok.BeallitasokLekerdezes(_deviceInformation.DBDevice);
			ParametersPC aParametersPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(_deviceInformation.DBDevice);
			TalsaTix.Classes.ObservableDictionary<Int32, DBEszkozFelhasznaloErtesites> odErtesites = _repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(
				_deviceInformation.DBDevice, DBFelhasznaloProvider.Instance.Felhasznalo);
			SendOrPostCallback cb = new SendOrPostCallback(
				delegate(Object o)
				{
					try
					{
						_originalParameters = aParameters as Kullancs3Parameters;
						_originalParametersPC = aParametersPC;
						_odErtesites = odErtesites;
					}
					catch (Exception ex)
					{
						Babilon.Display.Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
					}
				});
			_context.Send(cb, null);
		}
	}
}
