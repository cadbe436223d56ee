/*
 * Dialog for creating or editing a work-time template (DBMunkaidoSablon) and choosing which
 * movement titles (DBMozgasJogcim) belong to it. The constructor fills OsszesMozgasJogcim with
 * every title from DBMozgasJogcimProvider, while the opener supplies Entity, and in edit mode
 * OriginalEntity. In edit mode, loading queries the template's titles on a worker thread and moves
 * them out of the available list into Entity.ODMozgasJogcim, and the four move buttons shift
 * titles between those two collections. Save checks the name, then runs the repository update or
 * registration through delegate BeginInvoke. The callback marshals the response into the shared _r
 * field with _context.Send. Delete calls the repository directly.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;


namespace Babilon.Display.Regisztracio
{
	/// <summary>
	/// Interaction logic for WindowEditMunkaidoSablon.xaml
	/// </summary>
	public partial class WindowEditMunkaidoSablon
	{

		#region Class variables

		/// <summary>
		/// Set once by the public constructor; it picks the title, whether onLoaded loads the saved
		/// titles, and whether save updates or registers.
		/// </summary>
		private bool _isEditing;
		private const string WINDOW_NAME = "Munkaidő sablon";
		/// <summary>
		/// Captured in the constructor, which runs on the thread that creates the window;
		/// worker-thread callbacks pass their UI work to it with Send, which blocks until that work
		/// has run.
		/// </summary>
		private SynchronizationContext _context;

		protected MunkaidoSablonRepository _repoMunkaidoSablon;
		protected MozgasJogcimRepository _repoMozgasJogcim;
		protected RelMunkaidoSablonMozgasJogcimRepository _repoRelMunkaidoSablonMozgasJogcim;

		/// <summary>
		/// Shared response of the last repository call; it is replaced by the save and update
		/// callbacks and by the delete handler, and save and delete read Error, Message and Id from
		/// it.
		/// </summary>
		private EntityDBOperationResponse _r;
		#endregion

		/// <summary>
		/// Reachable only through this() from the public constructor; the size values are set
		/// before InitSize is called.
		/// </summary>
		private WindowEditMunkaidoSablon()
		{
			DesiredWidth = 753;
			DesiredHeight = 557;
			InitSize();

			_context = SynchronizationContext.Current;
			Loaded += onLoaded;

			// Default value only; the public setter lets the opener replace it with the record
			// being edited, whose Id is then used for the title query.
			OriginalEntity = new DBMunkaidoSablon();
			// Each title is copied into a new ObservableCollection, so the Add and Remove calls of
			// the move buttons raise change notifications and the provider's own collection is
			// left as it is.
			OsszesMozgasJogcim = new System.Collections.ObjectModel.ObservableCollection<DBMozgasJogcim>();
            foreach (DBMozgasJogcim mj in DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim().OC)
            {
				OsszesMozgasJogcim.Add(mj);
            }

			// _r starts in the state SetCommunicationError gives it, until a repository call
			// replaces it.
			_r = new EntityDBOperationResponse();
			_r.SetCommunicationError();
			// Each repository gets its own repository info from DataSources.
			_repoRelMunkaidoSablonMozgasJogcim = new RelMunkaidoSablonMozgasJogcimRepository(DataSources.Instance.CreateRepositoryInfo());
			_repoMozgasJogcim = new MozgasJogcimRepository(DataSources.Instance.CreateRepositoryInfo());
			_repoMunkaidoSablon = new MunkaidoSablonRepository(DataSources.Instance.CreateRepositoryInfo());
		}

		/// <summary>
		/// _isEditing must be set before the title is chosen below, because IsEditing reads it.
		/// </summary>
		public WindowEditMunkaidoSablon(bool isEditing)
			: this()
		{
			_isEditing = isEditing;
			InitializeComponent();

			if (IsEditing)
				this.Title = "Munkaidő sablon szerkesztése";
			else
				this.Title = "Új munkaidő sablon felvétele";
		}

		#region DEPENDENCY PROPERTIES

		/// <summary>
		/// Defaults to null, so the opener must set Entity before the window loads in edit mode and
		/// before save or delete, since those handlers dereference it.
		/// </summary>
		public static readonly DependencyProperty EntityProperty =
			DependencyProperty.Register("Entity",
			typeof(DBMunkaidoSablon),
			typeof(WindowEditMunkaidoSablon),
			new PropertyMetadata(null)
		);

		// KELL, hogy tudjunk olvasni binding-gal másik úrealmából
		public DBMunkaidoSablon Entity
		{
			get { return (DBMunkaidoSablon)GetValue(EntityProperty); }
			set { SetValue(EntityProperty, value); }
		}

		/// <summary>
		/// In edit mode it holds the record as saved; the title query fills its ODMozgasJogcim, and
		/// it is passed together with Entity to MunkaidoSablonFrissites.
		/// </summary>
		public DBMunkaidoSablon OriginalEntity { get; set; }

		/// <summary>
		/// Titles not assigned to the template; the move handlers remove an item from here when
		/// they add it to Entity.ODMozgasJogcim, and the reverse.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<DBMozgasJogcim> OsszesMozgasJogcim { get; private set; }

		#endregion DEPENDENCY PROPERTIES

		#region PROSPERTIES

		/// <summary>
		/// Gets value indicating if an Entity is being edited, or it is newly created.
		/// </summary>
		public bool IsEditing
		{
			get
			{
				return _isEditing;
			}
		}

		#endregion PROSPERTIES

		#region WINDOW METHODS

		/// <summary>
		/// Unsubscribes first, so the body runs a single time even if Loaded is raised again; any
		/// exception is logged, shown, and closes the window.
		/// </summary>
		void onLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			Loaded -= onLoaded;
			try
			{
				if (_isEditing)
				{
					// Both dictionaries are cleared so the assigned titles are rebuilt from the
					// stored links rather than from what the objects already held.
					OriginalEntity.ODMozgasJogcim.Clear();
					Entity.ODMozgasJogcim.Clear();

					//EZ 2015.03.24_ÉN teszem bele, hogy lássa a mozgásjogcímeket a mentett munkaidő sablonokban is
					LekerdezesAsync(OriginalEntity);

					// Each title is copied as a new object with only Id and Nev, keyed by Id, so
					// later moves on Entity do not touch the objects held by OriginalEntity.
					foreach (DBMozgasJogcim mj in OriginalEntity.ODMozgasJogcim.Values)
					{
						Entity.ODMozgasJogcim.Add(mj.Id, new DBMozgasJogcim() { Id = mj.Id, Nev = mj.Nev });
					}

					//Kitörlöm soron kívül az osszesMuncidosablonjogcimből azokat a dolgokat amik már benne vannak
					foreach(var dbMozgJogcim in DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim().OC)
					{
						if(Entity.ODMozgasJogcim.ContainsKey(dbMozgJogcim.Id))
						{
							OsszesMozgasJogcim.Remove(dbMozgJogcim);
						}
					}
					

				
				}
				else
				{
					//Nem kell, hiszen alapból létrejön az entity, így csak a Nev-et van belerakva, plusz a DataContext-tel...
				}

			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "onLoaded", string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!",
																				WINDOW_NAME));
				Close();
			}
		}

		#endregion WINDOW METHODS

		#region UI EVENT HANDLERS

		/// <summary>
		/// Only the name is checked: null or "" keeps the window open with a message, while a name
		/// of only spaces passes because IsNullOrEmpty does not trim.
		/// </summary>
		private void save_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				//Vizsgálat
				string hibaUzenet = null;

				if (String.IsNullOrEmpty(Entity.Nev)) hibaUzenet = "Kérem adjon meg nevet!";

				if (!String.IsNullOrEmpty(hibaUzenet))
				{
					MessageBoxWindow.Show(hibaUzenet, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return; //Nem zárjuk be a mentés és mégse gomb esetén sem...
				}


				// Edit mode sends both the original and the edited record to the update; new mode
				// sends only Entity to registration.
				if (IsEditing)
				{
					try
					{
						//Quary=update and modification in the db
						FrissitesAsync(OriginalEntity, Entity);

						// An Error above zero shows the repository message and leaves DialogResult
						// unset, so the dialog stays open; otherwise the change is logged and
						// DialogResult true closes it.
						if (_r.Error > 0)
						{
							MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Hand);
							e.Handled = false;
						}
						else
						{
							Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format(@"{0} mentése: {1}, FelhasználóID: {2}", WINDOW_NAME,
																													 Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));

							DialogResult = true;
						}

					}
					catch (Exception ex)
					{
						e.Handled = false;
						Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
					}

				}
				else
				{
					try
					{
						MentesAsync(Entity);
						if (_r.Error > 0)
						{
							MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Hand);
							e.Handled = false;
						}
						else
						{
							// The new record's key comes back in the response and is cast to int,
							// so the opener sees Entity with its stored Id.
							Entity.Id = (int)_r.Id;
							Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format(@"{0} felvétele: {1}, FelhasználóID: {2}", WINDOW_NAME,
																									 Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
							DialogResult = true;
						}

					}
					catch (Exception ex)
					{
						e.Handled = false;
						Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
					}
				}
			}
			catch (Exception excep)
			{
				e.Handled = false;
				Program.LogExceptionAndMessageBox(excep, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
			}

		}

		/// <summary>
		/// Setting DialogResult to false closes the dialog without saving.
		/// </summary>
		private void cancel_OnClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		/// <summary>
		/// After a Yes answer the delete runs synchronously on the UI thread and replaces _r; on
		/// success Entity.IsDeleted is set for the opener, the deletion is logged and the dialog
		/// closes.
		/// </summary>
		private void delete_OnClick(object sender, RoutedEventArgs e)
		{
			MessageBoxResult deleteMessageBoxResult = MessageBoxWindow.Show(@"Biztos törölni szeretné a Munkaidő sablont?", Program.ProgramName + @" - Törlés megerősítés", MessageBoxButton.YesNo,
																			 MessageBoxImage.Question);
			if (deleteMessageBoxResult == MessageBoxResult.Yes)
			{
				try
				{
					_r = _repoMunkaidoSablon.MunkaidoSablonTorles(Entity);
					if (_r.Error > 0)
					{
						MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Hand);
						e.Handled = false;
					}
					else
					{
						Entity.IsDeleted = true;

						Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format(@"{0} törlése: {1}; FelhasznaloID: {2}", WINDOW_NAME,
																									Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
						DialogResult = true;
					}
				}
				catch (Exception ex)
				{
					e.Handled = false;
					Program.LogExceptionAndMessageBox(ex, "delete_OnClick", string.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
				}

			}
		}


		/// <summary>
		/// Tree view items act as navigation: selecting one selects the matching tab.
		/// </summary>
		private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
		{
			tiAltalanos.IsSelected = true;
		}

		private void tviMozgasJogcim_Selected(object sender, RoutedEventArgs e)
		{
			tiMozgasJogcim.IsSelected = true;
		}

		/// <summary>
		/// Selected items are copied to a list first, because the loop below changes the
		/// collections that the selection may come from while SelectedItems is being enumerated.
		/// </summary>
		private void moveToRight_OnClick(object sender, RoutedEventArgs e)
		{
			var l = new List<DBMozgasJogcim>();
			foreach (var mj in listBox1.SelectedItems)
			{
				l.Add((DBMozgasJogcim)mj);
			}

			foreach (var mj in l)
			{
				Entity.ODMozgasJogcim.Add(mj.Id, mj);
				OsszesMozgasJogcim.Remove(mj);
			}
		}

		private void moveToLeft_OnClick(object sender, RoutedEventArgs e)
		{
			var l = new List<DBMozgasJogcim>();
			foreach (var mj in listBox2.SelectedItems)
			{
				l.Add((DBMozgasJogcim)mj);
			}

			foreach (var mj in l)
			{
				Entity.ODMozgasJogcim.Remove(mj.Id);
				OsszesMozgasJogcim.Add(mj);
			}
		}

		/// <summary>
		/// OsszesMozgasJogcim is cleared after the loop rather than inside it, so listBox1.Items is
		/// not changed during enumeration.
		/// </summary>
		private void moveAllToRight_OnClick(object sender, RoutedEventArgs e)
		{
			foreach (var mj in listBox1.Items)
			{
				var x = (DBMozgasJogcim)mj;
				Entity.ODMozgasJogcim.Add(x.Id, x);
			}
			OsszesMozgasJogcim.Clear();
		}

		/// <summary>
		/// The assigned dictionary is cleared only after every item has been put back into the
		/// available list.
		/// </summary>
		private void moveAllToLeft_OnClick(object sender, RoutedEventArgs e)
		{
			foreach (var mj in listBox2.Items)
			{
				var x = (DBMozgasJogcim)mj;
				OsszesMozgasJogcim.Add(x);
			}
			Entity.ODMozgasJogcim.Clear();
		}

		/// <summary>
		/// Marks the routed SelectionChanged event handled so a list box selection does not bubble
		/// up to enclosing selector controls such as the tab control.
		/// </summary>
		private void listBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			e.Handled = true;
		}
		#endregion UI EVENT HANDLERS



		#region THREADING

		public delegate void AsyncLekerdezesDelegate(DBMunkaidoSablon rekord);
		/// <summary>
		/// BeginInvoke runs _lekerdezes on a thread-pool thread and returns at once; the delegate
		/// itself is passed as state so the callback can call EndInvoke on it.
		/// </summary>
		private void LekerdezesAsync(DBMunkaidoSablon rekord)
		{
			var caller = new AsyncLekerdezesDelegate(_lekerdezes);
			caller.BeginInvoke(rekord, LekerdezesCallbackMethod, caller);
			Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Runs on the worker thread; Send moves EndInvoke to the UI thread, where an exception
		/// thrown by _lekerdezes resurfaces and is shown, and finally closes the progress bar on
		/// both success and failure.
		/// </summary>
		private void LekerdezesCallbackMethod(IAsyncResult ar)
		{

			SendOrPostCallback callback = o =>
			{
				try
				{
					IAsyncResult res = (IAsyncResult)o;
					var caller = (AsyncLekerdezesDelegate)res.AsyncState;
					caller.EndInvoke(res);
				}
				catch (Exception ex)
				{
					Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			};

			_context.Send(callback, ar);
		}

		/// <summary>
		/// The query runs on the worker thread, and only the assignment to the entity is sent to
		/// the UI thread, because the entity can be bound to UI elements.
		/// </summary>
		private void _lekerdezes(DBMunkaidoSablon ms)
		{
			var od = _repoRelMunkaidoSablonMozgasJogcim.MozgasJogcimLekerdezes(ms.Id);

			SendOrPostCallback callback = o =>
			{
				ms.ODMozgasJogcim = od;
			};
			_context.Send(callback, null);
		}


		public delegate EntityDBOperationResponse AsyncMentesDelegate(DBMunkaidoSablon rekord);
		/// <summary>
		/// The delegate points straight at the repository's registration method, so its response
		/// comes back through EndInvoke in MentesCallbackMethod.
		/// </summary>
		private void MentesAsync(DBMunkaidoSablon rekord)
		{
			var caller = new AsyncMentesDelegate(_repoMunkaidoSablon.MunkaidoSablonRegisztracio);
			caller.BeginInvoke(rekord, MentesCallbackMethod, caller);
			Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Exceptions here are only logged with no message box, and _r then keeps its previous
		/// value; the progress bar is closed in every case.
		/// </summary>
		private void MentesCallbackMethod(IAsyncResult ar)
		{

			SendOrPostCallback callback = o =>
			{
				try
				{
					IAsyncResult res = (IAsyncResult)o;
					var caller = (AsyncMentesDelegate)res.AsyncState;
					_r = caller.EndInvoke(res);
				}
				catch (Exception ex)
				{
					Program.LogException(ex, "MentesCallbackMethod", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			};

			_context.Send(callback, ar);
		}


		public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBMunkaidoSablon originalRekord, DBMunkaidoSablon rekord);
		/// <summary>
		/// Same pattern as MentesAsync, but it passes the original and the edited record to
		/// MunkaidoSablonFrissites.
		/// </summary>
		private void FrissitesAsync(DBMunkaidoSablon originalRekord, DBMunkaidoSablon rekord)
		{
			var caller = new AsyncFrissitesDelegate(_repoMunkaidoSablon.MunkaidoSablonFrissites);
			caller.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, caller);
			Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Stores the update response in _r on the UI thread; an exception is only logged, and the
		/// progress bar is closed either way.
		/// </summary>
		private void FrissitesCallbackMethod(IAsyncResult ar)
		{

			SendOrPostCallback callback = o =>
			{
				try
				{
					IAsyncResult res = (IAsyncResult)o;
					var caller = (AsyncFrissitesDelegate)res.AsyncState;
					_r = caller.EndInvoke(res);
				}
				catch (Exception ex)
				{
					Program.LogException(ex, "MentesCallbackMethod", string.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			};

			_context.Send(callback, ar);
		}

		#endregion THREADING

	}
}
