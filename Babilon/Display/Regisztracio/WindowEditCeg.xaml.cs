/*
 * Dialog for creating or editing a DBCeg record, which is bound through the Entity dependency
 * property. The caller picks the mode in the constructor and sets Entity, then shows the window.
 * On load, cbCsatolo is filled from the current user's ListCsatolo. Saving checks the form, then
 * hands the record to CegRepository on a thread-pool delegate. That delegate's callback stores the
 * response in the shared _r field on the captured UI context, and the click handlers read the
 * result from _r. Delete calls the repository directly on the UI thread and marks the entity
 * deleted on success.
 */
using System;
using System.Windows;
using System.Threading;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
	/// <summary>
	/// Interaction logic for WindowEditCeg.xaml
	/// </summary>

	public partial class WindowEditCeg : TalsaTix.WPF.Controls.MyScaleWindow
	{
		#region Fields

		/// <summary>
		/// Used as the log entry title and inside every error and progress text of this window.
		/// </summary>
		const string WINDOW_NAME = "Cég";

		/// <summary>
		/// Entity gets and sets its value through this registration, so XAML bindings can read and
		/// write the edited record.
		/// </summary>
		public static readonly DependencyProperty EntityProperty =
			DependencyProperty.Register("Entity", typeof(DBCeg), typeof(WindowEditCeg));

		//**********************************

		private bool _isEditing;
		/// <summary>
		/// Captured at construction, so the window must be built on the UI thread; the callbacks
		/// use it to run their result handling there.
		/// </summary>
		private SynchronizationContext _context;
		/// <summary>
		/// Latest repository response, shared by the handlers and the callbacks; delete_OnClick and
		/// both callbacks write it.
		/// </summary>
		private EntityDBOperationResponse _r;
		protected CegRepository _repoCeg;

		#endregion

		#region Construtor

		/// <summary>
		/// Shared setup for both modes, run before the public constructor's InitializeComponent, so
		/// the size, context, Loaded handler, default OriginalEntity and repository exist before
		/// the XAML loads.
		/// </summary>
		private WindowEditCeg()
		{
			//*********************
			DesiredWidth = 630.0;
			DesiredHeight = 467.0;
			InitSize();

			//**********************

			_context = SynchronizationContext.Current;

			//**********************

			Loaded += onLoaded;

			//**********************

			OriginalEntity = new DBCeg();

			//*******************

			_r = new EntityDBOperationResponse();
			// Until a repository result is stored, _r reports a communication error.
			_r.SetCommunicationError();

			//********************************

			_repoCeg = new CegRepository(DataSources.Instance.CreateRepositoryInfo());
		}

		/// <summary>
		/// isEditing sets the title here and later decides whether save calls CegFrissites or
		/// CegRegisztracio.
		/// </summary>
		public WindowEditCeg(bool isEditing) : this()
		{
			_isEditing = isEditing;

			InitializeComponent();
			if (IsEditing)
				Title = "Cég adatainak szerkesztése";
			else
				Title = "Új Cég felvétele";
		}

		#endregion

		#region Properites

		public DBCeg Entity
		{
			get
			{
				return (DBCeg)GetValue(EntityProperty);
			}
			set
			{
				SetValue(EntityProperty, value);
			}
		}

		//********************************

		public DBCeg OriginalEntity { get; set; }

		//********************************

		public bool IsEditing
		{
			get
			{
				return _isEditing;
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Unsubscribes first, so this setup runs only once per window even if Loaded fires again.
		/// </summary>
		private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			Loaded -= onLoaded;

			//********************************

			try
			{
				//***********************************************

				cbCsatolo.ItemsSource = DataSources.Instance.Felhasznalo.ListCsatolo.OC;

				//***********************************************

				if (DataSources.Instance.Felhasznalo.ListCsatolo.Count == 1)
				{
					// With exactly one entry it is preselected and both the label and the combo
					// box are hidden; save's check skips a hidden combo box and relies on this
					// preselection. With zero entries the combo box stays visible and empty, and
					// save then reports the missing selection.
					cbCsatolo.SelectedItem = DataSources.Instance.Felhasznalo.ListCsatolo.OC[0];
					lCsatolo.Visibility = Visibility.Collapsed;
					cbCsatolo.Visibility = Visibility.Collapsed;
				}

				//**********************

				if (_isEditing)
				{

					//*********************

					foreach (DBCsatolo c in cbCsatolo.ItemsSource)
					{
						// Matches by Id rather than by reference. If Entity or its Csatolo is null
						// this throws, and the catch below logs it, shows a message and closes the
						// window.
						if (c.Id == Entity.Csatolo.Id)
						{
							cbCsatolo.SelectedItem = c;
							break;
						}
					}
				}

			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
				//*****************
				Close();
			}
		}

		/// <summary>
		/// These delegates have the repository methods' signatures, so those methods can run
		/// through BeginInvoke and EndInvoke.
		/// </summary>
		public delegate EntityDBOperationResponse AsyncMentesDelegate(DBCeg rekord);

		public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBCeg originalRekord, DBCeg rekord);

		private void save_OnClick(object sender, RoutedEventArgs e)
		{

			try
			{

				//********************************

				string problem = null;

				// The checks run in order and only the first problem is shown; for example, an
				// empty name with no selected unit reports only the name.
				if (String.IsNullOrEmpty(Entity.Nev))
					problem = "Kérem adjon meg nevet!";
				//******************
				else if (cbCsatolo.Visibility == Visibility.Visible && cbCsatolo.SelectedItem == null)
					problem = "Kérem válasszon logikai egységet!";

				//******************

				if (!String.IsNullOrEmpty(problem))
				{
					MessageBoxWindow.Show(problem, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}//if

				//******************

				Entity.Csatolo = (cbCsatolo.SelectedItem as DBCsatolo).Copy();

				#region Frissítés

				if (IsEditing)
				{
					try
					{

						FrissitesAsync(OriginalEntity, Entity);

						// An Error above zero counts as failure: the response message is shown and
						// the window stays open.
						if (_r.Error > 0)
						{
							MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
							e.Handled = false;
							return;
						}
						else
						{
							// On success, the full entity text and the user Id are logged, then
							// DialogResult true closes the dialog as a success.
							Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} mentése: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
							//******************                           
							DialogResult = true;
						}
					}
					catch (Exception ex)
					{
						e.Handled = false;
						Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
					}
				}//if
				#endregion
				else
				{
					try
					{
						MentesAsync(Entity);

						// On success, the key from the response is narrowed to Int16 and stored in
						// Entity.Id before logging.
						if (_r.Error > 0)
						{
							MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
							e.Handled = false;
							return;
						}
						else
						{
							//******************
							Entity.Id = (Int16)_r.Id;
							//******************
							Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} felvétele: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
							//******************                           
							DialogResult = true;
						}
					}
					catch (Exception ex)
					{
						e.Handled = false;
						Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
					}
				}//else
			}
			catch (Exception ex)
			{
				e.Handled = false;
				Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
			}
		}

		/// <summary>
		/// Closes the dialog and reports false to the ShowDialog caller.
		/// </summary>
		private void cancel_OnClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void delete_OnClick(object sender, RoutedEventArgs e)
		{
			// Deletion goes ahead only on Yes; any other answer leaves the window as it is.
			MessageBoxResult result = MessageBoxWindow.Show("Biztos törölni szeretné a Céget?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				try
				{
					// Runs synchronously on the UI thread, so _r already holds this call's
					// response when it is checked below.
					_r = _repoCeg.CegTorles(Entity);
					// On success, Entity.IsDeleted is set, the deletion is logged, and
					// DialogResult true closes the dialog.
					if (_r.Error > 0)
					{
						MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
						e.Handled = false;
						return;
					}
					else
					{
						//******************
						Entity.IsDeleted = true;
						//******************
						Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} törlése: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
						//******************
						DialogResult = true;
					}
				}
				catch (Exception ex)
				{
					e.Handled = false;
					Program.LogExceptionAndMessageBox(ex, "delete_OnClick", String.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
				}
			}//if
		}

		#endregion

		#region MentesAsync

		/// <summary>
		/// Starts CegRegisztracio on a thread-pool thread through the delegate's BeginInvoke. It
		/// passes the delegate itself as state, so the callback can call EndInvoke on it. It then
		/// shows the progress bar, which the callback closes.
		/// </summary>
		private void MentesAsync(DBCeg rekord)
		{
			AsyncMentesDelegate worker = new AsyncMentesDelegate(_repoCeg.CegRegisztracio);
			worker.BeginInvoke(rekord, MentesCallbackMethod, worker);
			Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Runs on the worker thread; Send blocks that thread until the UI thread has run cb.
		/// </summary>
		private void MentesCallbackMethod(IAsyncResult ar)
		{
			SendOrPostCallback cb;
			cb = delegate (object o)
			{
				try
				{
					IAsyncResult returnValue = (IAsyncResult)o;
					AsyncMentesDelegate del = (AsyncMentesDelegate)returnValue.AsyncState;
					// EndInvoke returns the repository response or rethrows the exception from the
					// repository call. An exception is only logged, so _r then keeps its previous
					// value.
					_r = del.EndInvoke(returnValue);
				}
				catch (Exception ex)
				{
					Program.LogException(ex, "MentesCallbackMethod", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
				}
				finally
				{
					// In finally, so the progress bar closes whether the call succeeded or failed.
					Program.CloseProgressBar();
				}
			};

			_context.Send(cb, ar);
		}

		#endregion

		#region FrissitesAsync

		/// <summary>
		/// Same pattern as MentesAsync, but it runs CegFrissites with both the original and the
		/// edited record.
		/// </summary>
		private void FrissitesAsync(DBCeg originalRekord, DBCeg rekord)
		{
			AsyncFrissitesDelegate worker = new AsyncFrissitesDelegate(_repoCeg.CegFrissites);
			worker.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, worker);
			Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		private void FrissitesCallbackMethod(IAsyncResult ar)
		{
			SendOrPostCallback cb;
			cb = delegate (object o)
			{
				try
				{
					IAsyncResult returnValue = (IAsyncResult)o;
					AsyncFrissitesDelegate del = (AsyncFrissitesDelegate)returnValue.AsyncState;
					// As in MentesCallbackMethod, a rethrown failure is logged and _r is left
					// unchanged.
					_r = del.EndInvoke(returnValue);
				}
				catch (Exception ex)
				{
					Program.LogException(ex, "MentesCallbackMethod", String.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
				}
				finally
				{
					Program.CloseProgressBar();
				}
			};

			_context.Send(cb, ar);
		}

		#endregion
	}//Window
}
