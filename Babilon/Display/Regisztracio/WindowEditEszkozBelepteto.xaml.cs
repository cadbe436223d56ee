/*
 * A WPF dialog for creating or editing an entry-control device: it fills combo boxes for function,
 * zone, gate group and channel, and checks the user's choices. It then writes them into Entity and
 * a function parameter and saves or updates through EszkozRepository. Save, update and the
 * child-device lookup run as delegates started with BeginInvoke on worker threads. Their callbacks
 * marshal back to the UI thread through the SynchronizationContext captured in the constructor,
 * storing the outcome in the shared _r field and closing the progress bar. Delete runs
 * synchronously on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
	/// <summary>
	/// Interaction logic for WindowEditEszkozBelepteto.xaml
	/// </summary>
	public partial class WindowEditEszkozBelepteto : MyScaleWindow
	{
		/// <summary>
		/// Used as the subject in every log entry and error message text below.
		/// </summary>
		private const string WINDOW_NAME = "Eszköz";

		#region Members

		/// <summary>
		/// Fixed at construction; chooses between the update path and the insert path in
		/// save_OnClick, and whether onLoaded preselects values from Entity.
		/// </summary>
		private bool _isEditing;
		/// <summary>
		/// Last repository response, read by the save and delete handlers; preset to a
		/// communication error so it reports failure until a callback or EszkozTorles replaces it.
		/// </summary>
		private EntityDBOperationResponse _r;
		/// <summary>
		/// Captured on the constructing (UI) thread so worker-thread callbacks can run their UI
		/// work there through Send.
		/// </summary>
		private SynchronizationContext _context;

		protected EszkozRepository _repoEszkoz;
		#endregion

		#region	Dependency Properties

		/// <summary>
		/// DependencyProperty az Eszköz objektumra
		/// </summary>
		public static readonly DependencyProperty EntityProperty =
			DependencyProperty.Register("Entity", typeof (DBDevice), typeof (WindowEditEszkozBelepteto), new PropertyMetadata(null));
		/// <summary>
		/// DependencyProperty a csatornákra
		/// </summary>
		public static readonly DependencyProperty CsatornakProperty =
			DependencyProperty.Register("Csatornak", typeof (ObservableDictionary<int, DBCsatorna>), typeof (WindowEditEszkozBelepteto), new PropertyMetadata(new ObservableDictionary<int, DBCsatorna>()));

		#endregion

		#region	Constructor

		/// <summary>
		/// Shared initialisation reached only through the public constructor; sizes the window,
		/// hooks Loaded/Closed and builds the device list from the global device cache.
		/// </summary>
		private WindowEditEszkozBelepteto()
		{
			DesiredWidth = 620;
			DesiredHeight = 417;
			InitSize();
			_context = SynchronizationContext.Current;
			Loaded += onLoaded;
			Closed += WindowEditEszkoz_Closed;
			OriginalEntity = new DBDevice();
			OsszesEszkoz = new ObservableCollection<DBDevice>(DataSources.Instance.Eszkozok.Values);
			// The dependency property's default dictionary is a single instance shared by every
			// window, so each window gets its own here before onLoaded adds to it.
			Csatornak = new ObservableDictionary<int, DBCsatorna>();
			_r = new EntityDBOperationResponse();
			_r.SetCommunicationError();
			_repoEszkoz = new EszkozRepository(DataSources.Instance.CreateRepositoryInfo());
		}

		/// <summary>
		/// Entity is not assigned here; callers set it before the window loads, because onLoaded
		/// and save_OnClick dereference it.
		/// </summary>
		public WindowEditEszkozBelepteto(AParameter parameterFunkcio, bool isEditing)
			: this()
		{
			_isEditing = isEditing;
			InitializeComponent();
			if (IsEditing)
				Title = "Eszköz adatainak szerkesztése";
			else
				Title = "Új eszköz felvétele";
			// ParameterFunkcio must be set before Loaded fires, since onLoaded takes the function
			// combo's items from it.
			ParameterFunkcio = parameterFunkcio;
		}

		#endregion

		#region Properties
		/// <summary>
		/// Az eszköz entitás példány eltárolására
		/// </summary>
		public DBDevice Entity
		{
			get { return (DBDevice)GetValue(EntityProperty); }
			set { SetValue(EntityProperty, value); }
		}
		/// <summary>
		/// A csatornák eltárolására azonosító szerint
		/// </summary>
		public ObservableDictionary<int, DBCsatorna> Csatornak
		{
			get { return (ObservableDictionary<int, DBCsatorna>)GetValue(CsatornakProperty); }
			set { SetValue(CsatornakProperty, value); }
		}
		/// <summary>
		/// Az Eszköz eredeti példánya
		/// </summary>
		public DBDevice OriginalEntity { get; set; }
		/// <summary>
		/// Az összes eszköz eltárolására
		/// </summary>
		public ObservableCollection<DBDevice> OsszesEszkoz { get; private set; }
		///<summary>
		/// Az eszköz funkciója
		/// </summary>
		public AParameter ParameterFunkcio { get; set; }

		public bool IsEditing { get { return _isEditing; } }

		#endregion

		/// <summary>
		/// Runs once: it detaches itself, fills the combos, and in edit mode preselects the stored
		/// zone, gate group, channel and parent device. Any exception logs, shows a message and
		/// closes the window.
		/// </summary>
		private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			Loaded -= onLoaded;
			try
			{
				cbFunkcio.ItemsSource = ParameterFunkcio.ComboBoxItems;
				cbZona.ItemsSource = DBZonaProvider.Instance.GetOsszesZona().OC;
				cbKapu.ItemsSource = DBEszkozCsoportProvider.Instance.GetOsszesEszkozCsoport().OC;
				foreach (DBCsatorna csatorna in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
				{
					if (csatorna.Id != DBCsatorna.RENDSZER.Id) //Rendszer csatornát nem lehet kiválasztani
					{
						Csatornak.Add(csatorna.Id, csatorna);
					}
				}
				if (IsEditing)
				{
					foreach (DBZona zo in cbZona.ItemsSource)
					{
						// Items are matched by Id, not by reference, because the combo holds
						// provider instances, not Entity's own objects.
						if (zo.Id == Entity.Zona.Id)
						{
							cbZona.SelectedItem = zo;
							break;
						}
					}
					foreach (DBEszkozCsoport ec in cbKapu.ItemsSource)
					{
						if (ec.Id == Entity.EszkozCsoportId)
						{
							cbKapu.SelectedItem = ec;
							break;
						}
					}
					foreach (DBCsatorna csatorna in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
					{
						if (csatorna.Id == Entity.Csatorna.Id)
						{
							cbCsatorna.SelectedItem = csatorna;
							break;
						}
					}
					// A non-zero ApaId means the device hangs under a parent device instead of a
					// channel (the same rule save_OnClick writes); the first channel entry is
					// selected and the parent is looked up in OsszesEszkoz.
					if (Entity.ApaId != 0)
					{
						cbCsatorna.SelectedIndex = 0;
						foreach (DBDevice dv in OsszesEszkoz)
						{
							if(dv.Id == Entity.ApaId)
							{
								cbEszkoz.SelectedItem = dv;
								break;
							}

						}
					}
					// Starts the background lookup of child devices and the stored function
					// setting; the progress bar it opens is closed by that lookup's UI callback.
					LekerdezesAsync(Entity);
				}
			}
			catch (Exception e)
			{
				Program.LogExceptionAndMessageBox(e, "onLoaded", String.Format("Hiba az {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
				Close();
			}
		}

		/// <summary>
		/// Detaches this handler and the two SelectionChanged handlers when the window closes.
		/// </summary>
		private void WindowEditEszkoz_Closed(object sender, EventArgs e)
		{
			Closed -= WindowEditEszkoz_Closed;
			cbCsatorna.SelectionChanged -= cbCsatorna_SelectionChanged;
			cbFunkcio.SelectionChanged -= cbFunkcio_SelectionChanged;
		}

		/// <summary>
		/// Validates in a fixed order and shows only the first failing message. A function must be
		/// chosen; when it is not index 2, the Kültér zone is refused. Then name, zone and channel
		/// are required, plus a parent device when the ESZKOZ channel is picked. It then fills
		/// Entity and saves or updates.
		/// </summary>
		private void save_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				string s = null;

				if (cbFunkcio.SelectedItem == null)
					s = "Kérem válasszon funkciót!";
				else
				{
					if (cbFunkcio.SelectedIndex != 2)
					{
						DBZona zo = cbZona.SelectedItem as DBZona;
						if (zo != null && zo.Id == DBZona.KULTER.Id)
							s = "Ha az eszköz nem kiléptető eszköz, akkor a zóna nem lehet a Kültér zóna!";
					}
				}
				if (String.IsNullOrEmpty(s))
				{
					if (String.IsNullOrEmpty(tbNev.Text))
						s = "Kérem írjon be eszköz nevet!";
					else if (cbZona.SelectedItem == null)
						s = "Kérem válasszon zónát!";
					else if (cbCsatorna.SelectedItem == null)
						s = "Kérem válasszon csatornát!";
					else if ((cbCsatorna.SelectedItem as DBCsatorna).Id == DBCsatorna.ESZKOZ.Id)
					{
						if (cbEszkoz.SelectedItem == null)
							s = "Kérem válasszon eszközt!";
					}
				}
				if (!String.IsNullOrEmpty(s))
				{
					MessageBoxWindow.Show(s, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}

				//Entitás paraméterezése
				ParameterFunkcio.Value = cbFunkcio.SelectedIndex.ToString();
				// Entity stores a copy of the selected zone instead of the combo's own item.
				Entity.Zona = ((DBZona)cbZona.SelectedItem).Copy();
				DBCsatorna db = ((DBCsatorna)cbCsatorna.SelectedItem).Copy();
				// For the ESZKOZ channel the entity keeps channel Id 0 and the parent's Id in
				// ApaId; otherwise it takes the channel and ApaId is reset to 0, so exactly one of
				// the two identifies where the device is attached.
				if (db.Id == DBCsatorna.ESZKOZ.Id)
				{
					DBDevice dv = (DBDevice) cbEszkoz.SelectedItem;
					Entity.Csatorna.Id = 0;
					Entity.ApaId = dv.Id;
				}
				else
				{
					Entity.Csatorna = db;
					Entity.ApaId = 0;
				}
				DBEszkozCsoport ec = cbKapu.SelectedItem as DBEszkozCsoport;
				if (ec != null)
					Entity.EszkozCsoportId = ec.Id;
				#region Módosít
				if (IsEditing)
				{
					try
					{
						//AZ eszköz mentése
						FrissitesAsync(OriginalEntity, Entity, new List<AParameter>() { ParameterFunkcio });
						// The outcome is read from _r, which FrissitesCallbackMethod overwrites on
						// the UI context and which otherwise still holds the communication error
						// preset in the constructor.
						if (_r.Error > 0)
						{
							MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
							e.Handled = false;
						}
						else
						{
							Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} mentese. Nev: {1}, FelhasznaloID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
							DialogResult = true;
						}
					}
					catch (Exception exc)
					{
						e.Handled = false;
						Program.LogExceptionAndMessageBox(exc, "mentes_OnClick", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
					}
				}
				#endregion
				#region Felvétel
				else
				{
					try
					{
						//AZ eszköz mentése
						MentesAsync(Entity, new List<AParameter> { ParameterFunkcio });
						if (_r.Error > 0)
						{
							MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
							e.Handled = false;
						}
						else
						{
							// On insert the new key comes back in the response and is copied onto
							// Entity, so the caller sees the saved Id.
							Entity.Id = (uint)_r.Id;
							Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} felvetele. Nev: {1}, FelhasznaloID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
							DialogResult = true;
						
						}
					}
					catch (Exception exc)
					{
						e.Handled = false;
						Program.LogExceptionAndMessageBox(exc, "mentes_OnClick", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
					}
				}
				#endregion

			}
			catch (Exception exc)
			{
				e.Handled = false;
				Program.LogExceptionAndMessageBox(exc, "mentes_OnClick", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
			}
		}

		private void cancel_OnClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		/// <summary>
		/// After a Yes confirmation, deletes synchronously; on success it marks Entity.IsDeleted
		/// and closes with DialogResult true so the caller can drop the device.
		/// </summary>
		private void delete_OnClick(object sender, RoutedEventArgs e)
		{
			MessageBoxResult r = MessageBoxWindow.Show("Biztos törölni szeretné az eszközt?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (r == MessageBoxResult.Yes)
			{
				try
				{
					_r = _repoEszkoz.EszkozTorles(Entity);
					if (_r.Error > 0)
					{
						MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
						e.Handled = false;
					}
					else
					{
						Entity.IsDeleted = true;
						Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} törlése. Felhasznalo: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.ToString(), DataSources.Instance.Felhasznalo.Id));
						DialogResult = true;
					}
				}
				catch (Exception exc)
				{
					e.Handled = false;
					Program.LogExceptionAndMessageBox(exc, "delete_OnClick", String.Format("Hiba az {0} törlésekor!", WINDOW_NAME));
				}
			}
		}

		/// <summary>
		/// Shows the parent-device picker only while the ESZKOZ channel is selected, matching the
		/// save rule that this channel needs a parent.
		/// </summary>
		private void cbCsatorna_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			DBCsatorna db = cbCsatorna.SelectedItem as DBCsatorna;
			if (db.Id == DBCsatorna.ESZKOZ.Id)
			{
				//Eszköz csatorna
				gEszkozok.Visibility = Visibility.Visible;
			}
			else
			{
				gEszkozok.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Function index 2 forces the Kültér zone and locks the zone combo; any other index
		/// unlocks it. This complements save_OnClick, which rejects Kültér for every other
		/// function. If no Kültér item exists, kulter stays null and the selection is cleared.
		/// </summary>
		private void cbFunkcio_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int idx = cbFunkcio.SelectedIndex;

			if (idx == 2) // kiléptető
			{
				DBZona kulter = null;
				foreach (DBZona item in cbZona.Items)
				{
					if (item.Id == DBZona.KULTER.Id)
					{
						kulter = item;
						break;
					}
				}
				cbZona.SelectedItem = kulter;
				cbZona.IsEnabled = false;
				return;
			}
			cbZona.IsEnabled = true;
		}
		#region Asszinkron ablak frissítése
		/// <summary>
		/// Delegate types whose signatures match _lekerdezes and the repository's insert and update
		/// methods, so those can be started with BeginInvoke.
		/// </summary>
		public delegate void AsyncLekerdezesDelegate(DBDevice entity);
		public delegate EntityDBOperationResponse AsyncMentesDelegate(DBDevice eszkoz, List<AParameter> lp);
		public delegate EntityDBOperationResponse AsyncEszkozFrissitesDelegate(DBDevice originalEszkoz, DBDevice eszkoz, List<AParameter> lp);
		#region Mentés
		void MentesAsync(DBDevice eszkoz,List<AParameter> lp)
		{
			AsyncMentesDelegate worker = new AsyncMentesDelegate(_repoEszkoz.EszkozBeleptetoRegisztracio);
			// The delegate itself is passed as the async state so the callback can retrieve it and
			// call EndInvoke.
			worker.BeginInvoke(eszkoz, lp, MentesCallbackMethod, worker);
			Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Runs on the worker thread; Send blocks it until the UI thread has stored the response in
		/// _r and closed the progress bar. An exception from the insert is only logged, leaving _r
		/// unchanged.
		/// </summary>
		private void MentesCallbackMethod(IAsyncResult ar)
		{
			SendOrPostCallback method = new SendOrPostCallback(
				delegate(object o)
					{
						try
						{
							IAsyncResult o_ar = (IAsyncResult) o;
							var worker = (AsyncMentesDelegate) o_ar.AsyncState;
							_r = worker.EndInvoke(o_ar);

						}
						catch (Exception e)
						{
							Program.LogException(e, "MentesCallbackMethod", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
						}
						finally
						{
							Program.CloseProgressBar();
						}
					});
			_context.Send(method, ar);
		}
		#endregion
		#region Módosítás
		void FrissitesAsync(DBDevice originalEszkoz, DBDevice eszkoz, List<AParameter> lp)
		{
			AsyncEszkozFrissitesDelegate worker = new AsyncEszkozFrissitesDelegate(_repoEszkoz.EszkozBeleptetoFrissites);
			worker.BeginInvoke(originalEszkoz,eszkoz, lp, FrissitesCallbackMethod, worker);
			Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Same pattern as MentesCallbackMethod for the update delegate.
		/// </summary>
		private void FrissitesCallbackMethod(IAsyncResult ar)
		{
			SendOrPostCallback method = new SendOrPostCallback(
				delegate(object o)
					{
						try
						{
							IAsyncResult o_ar = (IAsyncResult)o;
							var worker = (AsyncEszkozFrissitesDelegate)o_ar.AsyncState;
							_r = worker.EndInvoke(o_ar);

						}
						catch (Exception e)
						{
							Program.LogException(e, "FrissitesCallbackMethod", String.Format("Hiba az {0} frissítésekor!", WINDOW_NAME));
						}
						finally
						{
							Program.CloseProgressBar();
						}
					});
			_context.Send(method, ar);
		}
		#endregion
		#region Gyerek Eszközök Lekérdezése
		/// <summary>
		/// Starts _lekerdezes on a worker thread; a failure to start is logged and shown but leaves
		/// the window open.
		/// </summary>
		private void LekerdezesAsync(DBDevice entity)
		{
			try
			{
				AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(_lekerdezes);
				worker.BeginInvoke(entity, LekerdezesCallbackMethod, worker);
				Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
			}
			catch (Exception e)
			{
				Program.LogExceptionAndMessageBox(e, "FrissitesAsync", String.Format("Hiba az {0} alá tartozó eszközök lekérdezésekor!", WINDOW_NAME));
			}
		}

		/// <summary>
		/// Only finishes the lookup delegate; ar is captured by the closure, so null is passed to
		/// Send. The progress bar is closed here only when EndInvoke throws; on success _lekerdezes
		/// closes it.
		/// </summary>
		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{
			SendOrPostCallback method = new SendOrPostCallback(
				delegate(object o)
				{
					IAsyncResult o_ar= (IAsyncResult) o;
					var worker = (AsyncLekerdezesDelegate)ar.AsyncState;
					try
					{
						worker.EndInvoke(ar);
					}
					catch (Exception e)
					{
						Program.CloseProgressBar();
						Program.LogExceptionAndMessageBox(e, "LekerdezesCallbackMethod", String.Format("Hiba az {0} alá tartozó eszközök lekérdezésekor!", WINDOW_NAME));
					}
				});
			_context.Send(method, null);
		}

		/// <summary>
		/// Runs on the worker thread: reads child device Ids and the stored settings there, then
		/// switches to the UI thread to edit bound collections and controls.
		/// </summary>
		private void _lekerdezes(DBDevice ent)
		{
			//Eszköz összes alárendeltjének leolvasása
			List<UInt32> gyerekek = _repoEszkoz.EszkozGyerekLekerdezes(ent.Id);
			//Eszköz beállításainak lekérdezése kézzel
			BeallitasokRepository bRepo = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
			AParameters lp = bRepo.BeallitasokLekerdezes(ent);

			//Frissítés GUI thread-ben
			SendOrPostCallback method = new SendOrPostCallback(
				delegate(object o)
					{
						try
						{
							//Listából eltávolítjuk a gyerekeket
							List < DBDevice> lorig = new List<DBDevice>();
							foreach (DBDevice dbDevice in OsszesEszkoz)
							{
								if (gyerekek.Contains(dbDevice.Id))
								{
									lorig.Add(dbDevice);
								}
							}
							foreach (DBDevice dbDevice in lorig)
							{
								OsszesEszkoz.Remove(dbDevice);
							}
							
							//Beállítjuk a funkció mezőt a paraméter értékének sorrend szerint
							foreach (string s in lp.DictParameters.Keys)
							{
								// The stored function value is the combo index saved as text, so
								// it maps straight back: a saved "2" selects index 2, which also
								// fires cbFunkcio_SelectionChanged and locks the zone to Kültér.
								if (s == ParameterFunkcio.DBName)
								{
									ParameterFunkcio.Value = lp.DictParameters[s].Value;
									cbFunkcio.SelectedIndex = (int)((ParameterNumber)ParameterFunkcio).GetValue();
									break;
								}
							}

						}
						catch (Exception exc)
						{
							Program.LogExceptionAndMessageBox(exc, "_lekerdezes", String.Format("Hiba az eszköz alá tartozó eszközök lekérdezésekor!", new Object[] {}));
						}
						finally
						{
							Program.CloseProgressBar();
						}

					});
			_context.Send(method, null);
			

		}


		#endregion

		#endregion
	}
}
