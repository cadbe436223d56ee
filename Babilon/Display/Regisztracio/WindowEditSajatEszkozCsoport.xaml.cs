/*
 * A dialog for creating, editing or deleting a group of own devices, where the user moves devices
 * between a left list of available devices (OsszesEszkoz) and the right-hand group contents
 * (Entity.ODEszkozok). The caller must set Entity before the window loads, and editing mode is
 * fixed by the public constructor. Saving checks the name, then passes the repository call to a
 * delegate run with BeginInvoke, and its callback hands the response back through the captured
 * SynchronizationContext into the shared _r field. Deletion calls the repository directly, and
 * every successful path ends by setting DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
	/// <summary>
	///     WindowEditSajatEszkozCsoport.xaml interakciós logikája
	/// </summary>
	public partial class WindowEditSajatEszkozCsoport : MyScaleWindow
	{
		/// <summary>
		/// Sets the target size, captures the creating thread's context, and builds the left list
		/// as a new collection from all own devices, so removing items never touches DataSources.
		/// _r starts in the communication-error state, and only a repository response replaces it.
		/// </summary>
		private WindowEditSajatEszkozCsoport()
		{
			DesiredWidth = 690d;
            DesiredHeight = 597d;

			InitSize();

			// The save and update callbacks run on a worker thread and use this context to run
			// their code back on this thread.
			_context = SynchronizationContext.Current;

			Loaded += onLoaded;

			OsszesEszkoz = new ObservableCollection<DBDevice>(DataSources.Instance.SajatEszkozok.Values);
			OriginalEntity = new DBSajatEszkozCsoport();
			_r = new EntityDBOperationResponse();
			_r.SetCommunicationError();
			_repoSajatEszkozCsoport = new SajatEszkozCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
		}


        /// <summary>
        /// The private constructor runs first, so the fields and OsszesEszkoz exist before
        /// InitializeComponent builds the XAML.
        /// </summary>
        public WindowEditSajatEszkozCsoport(bool isEditing)
            : this()
		{
			_IsEditing = isEditing;
			InitializeComponent();

			if (IsEditing)
				Title = "Eszköz csoport szerkesztése";
			else
				Title = "Új eszköz csoport felvétele";
		}

		#region Fields & Properties

		private const string WINDOW_NAME = "Eszköz csoport";

		private bool _IsEditing;
		public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof (DBSajatEszkozCsoport), typeof (WindowEditSajatEszkozCsoport));
		private TalsaTix.DatabaseManager.Entities.EntityDBOperationResponse _r;
		private System.Threading.SynchronizationContext _context;
		private SajatEszkozCsoportRepository _repoSajatEszkozCsoport;
		

		public DBSajatEszkozCsoport Entity
		{
			get { return (DBSajatEszkozCsoport) GetValue(EntityProperty); }
			set { SetValue(EntityProperty, value); }
		}

		public DBSajatEszkozCsoport OriginalEntity { get; set; }

		public ObservableCollection<DBDevice> OsszesEszkoz { get; private set; }

		public bool IsEditing
		{
			get { return _IsEditing; }
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Unsubscribes itself so the filtering runs only once. When editing, it removes the
		/// devices that are already in the group from the left list, so each device shows in one
		/// list only. A null Entity throws here, which is logged before the window closes.
		/// </summary>
		private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			Loaded -= onLoaded;

			try
			{
				//Kitöröljük a jobb oldalon megjelenített eszközöket a bal oldali listából
				if (IsEditing)
				{
					foreach (var devAdatok in DataSources.Instance.SajatEszkozok.Values)
					{
						if (Entity.ODEszkozok.ContainsKey(devAdatok.Id))
						{
							OsszesEszkoz.Remove(devAdatok);
						}
					}
				}
			}
			catch (Exception e)
			{
				Program.LogExceptionAndMessageBox(e, "onLoaded", string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME), null);
				Close();
			}
		}



		private void save_OnClick(object sender, RoutedEventArgs e)
		{
			string msg = null;

			// Checks run in order and the first failure wins. For example, "ab" (length 2) gets
			// the minimum-length message and a 251-character name gets the maximum one, while
			// lengths 3 to 250 pass.
			if (string.IsNullOrEmpty(nevTB.Text)) msg = "Kérem írjon be eszköz csoport nevet!";
			else if (nevTB.Text.Length < 3) msg = "Az eszköz csoport névnek legalább három karakter hosszúnak kell lennie!";
			else if (nevTB.Text.Length > 250) msg = "Az eszköz csoport név legfeljebb 250 karakterből állhat!";

			if (!string.IsNullOrEmpty(msg))
			{
				MessageBoxWindow.Show(msg, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Warning, null, false);
			}
			else
			{
				if (IsEditing)
				{
					try
					{
						// The call returns once the worker has started. _r is read just after it,
						// holding whatever response was last stored, and the callback overwrites
						// _r when it collects the worker's result.
						FrissitesAsync(OriginalEntity, Entity);
                        
						if (_r.Error > 0)
						{
							MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null, false);
							e.Handled = false;
							return;
						}

						Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, "Eszköz csoport mentese. Nev: {0}, FelhasznaloID: {1}", Entity.Nev, DataSources.Instance.Felhasznalo.Id);
					}
					catch (Exception es)
					{
						e.Handled = false;
						Program.LogExceptionAndMessageBox(es, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME), null);
						return;
					}
				}
				else 
				{
					try
					{
						MentesAsync(DataSources.Instance.Felhasznalo, Entity);
						if (_r.Error > 0)
						{
							MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null, false);
							e.Handled = false;
							return;
						}

						// The new group's key comes from the repository response and is cast to
						// int.
						Entity.Id = (int) _r.Id;
						
						Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, "Eszköz csoport felvetele. Nev: {0}", Entity.Nev);
					}
					catch (Exception es)
					{
						e.Handled = false;
						Program.LogExceptionAndMessageBox(es, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME), null);
						return;
					}
				}

				DialogResult = true;
			}
		}

		private void cancel_OnClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void delete_OnClick(object sender, RoutedEventArgs e)
		{
			var result = MessageBoxWindow.Show("Biztos törölni szeretné az eszköz csoportot?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question, null, false);

			if (result == MessageBoxResult.Yes)
			{
				try
				{
					// Unlike save and update, deletion runs on this thread, and its response
					// replaces _r directly.
					_r = _repoSajatEszkozCsoport.SajatEszkozCsoportTorles(Entity);
					if (_r.Error > 0)
					{
						MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null, false);
						e.Handled = false;
						return;
					}

					// Save and delete both close with DialogResult true, so IsDeleted is what
					// tells a deleted group apart.
					Entity.IsDeleted = true;
					Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, "Eszköz csoport torlese. ID: {0}", Entity.Id);

					DialogResult = true;
				}
				catch (Exception es)
				{
					e.Handled = false;
					Program.LogExceptionAndMessageBox(es, "delete_OnClick", string.Format("Hiba a {0} törlésekor!", WINDOW_NAME), null);
				}
			}
		}

		private void moveToRight_OnClick(object sender, RoutedEventArgs e)
		{
			// Takes a snapshot of the selection so the loop below can change the bound collections
			// without enumerating the live SelectedItems.
			var selectedItems = new List<DBDevice>();

			//A bal oldali listából kiválasztott elemeket áttesszük a jobb oldali listába
			foreach (DBDevice item in listBox1.SelectedItems)
			{
				selectedItems.Add(item);
			}

			foreach (DBDevice item in selectedItems)
			{
				Entity.ODEszkozok.Add(item.Id, item);
				OsszesEszkoz.Remove(item);
			}
		}

		private void moveToLeft_OnClick(object sender, RoutedEventArgs e)
		{
			var selectedItems = new List<DBDevice>();
			foreach (DBDevice item in listBox2.SelectedItems)
			{
				selectedItems.Add(item);
			}

			foreach (DBDevice item in selectedItems)
			{
				Entity.ODEszkozok.Remove(item.Id);
				OsszesEszkoz.Add(item);
			}
		}

		/// <summary>
		/// Adds every item shown in the left list to the group, then empties the available list in
		/// one step.
		/// </summary>
		private void moveAllToRight_OnClick(object sender, RoutedEventArgs e)
		{
			foreach (var item in listBox1.Items)
			{
				var devAdatok = (DBDevice) item;
				Entity.ODEszkozok.Add(devAdatok.Id, devAdatok);
			}

			OsszesEszkoz.Clear();
		}

		private void moveAllToLeft_OnClick(object sender, RoutedEventArgs e)
		{
			foreach (var item in listBox2.Items)
			{
				var devAdatok = (DBDevice) item;
				OsszesEszkoz.Add(devAdatok);
			}

			Entity.ODEszkozok.Clear();
		}

		/// <summary>
		/// Stops the selection event here so it does not bubble on to parent elements.
		/// </summary>
		private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			e.Handled = true;
		}

		#endregion

		#region MentesAsync

		/// <summary>
		/// Matches the repository's registration method signature, so that method can be started
		/// with BeginInvoke.
		/// </summary>
		public delegate EntityDBOperationResponse MentesDelegate(DBFelhasznalo felhasznalo, DBSajatEszkozCsoport rekord);

		/// <summary>
		/// Passes the worker as the async state so the callback can call EndInvoke on the same
		/// delegate instance. The progress bar opens after the work has started.
		/// </summary>
		private void MentesAsync(DBFelhasznalo felhasznalo, DBSajatEszkozCsoport rekord)
		{
			MentesDelegate worker = _repoSajatEszkozCsoport.SajatEszkozCsoportRegisztracio;
			AsyncCallback completedCallback = MentesCallbackMethod;

			worker.BeginInvoke(felhasznalo, rekord, completedCallback, worker);

			Program.ShowProgressBar(string.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Runs on the worker thread. Send executes the body on the captured context, and an
		/// exception that EndInvoke rethrows from the repository is only logged, leaving _r as it
		/// was. The finally block closes the progress bar in every case.
		/// </summary>
		private void MentesCallbackMethod(IAsyncResult ar)
		{
			SendOrPostCallback callback = delegate(object o)
			{
				try
				{
					var ar1 = (IAsyncResult) o;
					var worker1 = (MentesDelegate) ar1.AsyncState;
					_r = worker1.EndInvoke(ar1);
				}
				catch (Exception e)
				{
					Program.LogException(e, "MentesCallbackMethod", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			};
			_context.Send(callback, ar);
		}

		#endregion

		#region FrissitesAsync

		public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBSajatEszkozCsoport originalRekord, DBSajatEszkozCsoport rekord);
	
		/// <summary>
		/// Works like MentesAsync, but passes both the original record and the edited one to the
		/// repository update.
		/// </summary>
		private void FrissitesAsync(DBSajatEszkozCsoport originalRekord, DBSajatEszkozCsoport rekord)
		{
			AsyncFrissitesDelegate worker = _repoSajatEszkozCsoport.SajatEszkozCsoportFrissites;
			AsyncCallback completedCallback = FrissitesCallbackMethod;

			worker.BeginInvoke(originalRekord, rekord, completedCallback, worker);

			Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Mirrors MentesCallbackMethod: it stores the update response in _r on the captured
		/// context and always closes the progress bar.
		/// </summary>
		private void FrissitesCallbackMethod(IAsyncResult ar)
		{
			SendOrPostCallback callback = delegate(object o)
			{
				try
				{
					var ar1 = (IAsyncResult) o;
					var worker1 = (AsyncFrissitesDelegate) ar1.AsyncState;
					_r = worker1.EndInvoke(ar1);
				}
				catch (Exception e)
				{
					Program.LogException(e, "FrissitesCallbackMethod", string.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			};
			_context.Send(callback, ar);
		}

		#endregion
    }
}
