/*
 * Dialog for creating or editing a DBCsatolo record, whose parent is chosen through ApaId from the
 * current user's ListCsatolo. onLoaded fills cbApa from a copy of that list, leaves out the record
 * being edited, and reselects its current parent. Saving checks the trimmed name and the parent
 * and writes them into Entity. It then runs CsatoloRegisztracio or CsatoloFrissites on a
 * thread-pool delegate, whose callback stores the response in _r on the captured UI context. The
 * constructor order and the callback flow match the DBCeg editor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Collections.Generic;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Windows;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Regisztracio
{
	/// <summary>
	/// Interaction logic for WindowEditCsatolo.xaml
	/// </summary>

	public partial class WindowEditCsatolo : MyScaleWindow
	{
		#region Fields

		/// <summary>
		/// Used as the log entry title and inside the error and progress texts.
		/// </summary>
		const string WINDOW_NAME = "logikai egység";

		/// <summary>
		/// Entity is read and written through this registration, so XAML bindings can target the
		/// edited record.
		/// </summary>
		public static readonly DependencyProperty EntityProperty =
			DependencyProperty.Register("Entity", typeof(DBCsatolo), typeof(WindowEditCsatolo));

		//**********************************

		private bool _isEditing;
		/// <summary>
		/// Latest repository response, starting as a communication error; the callbacks write it on
		/// the UI thread and save_OnClick reads it.
		/// </summary>
		private EntityDBOperationResponse _r;
		/// <summary>
		/// Captured in the constructor, so the window must be built on the UI thread for Send to
		/// marshal back to it.
		/// </summary>
		private SynchronizationContext _context;
		private CsatoloRepository _repoCsatolo;

		#endregion

		#region Construtor

		/// <summary>
		/// Common setup, run before InitializeComponent in the public constructor.
		/// </summary>
		private WindowEditCsatolo()
		{
			//*********************
			DesiredWidth = 620.0;
			DesiredHeight = 237.0;
			InitSize();

			//**********************

			_context = SynchronizationContext.Current;

			//**********************

			Loaded += onLoaded;

			//**********************

			OriginalEntity = new DBCsatolo();

			//*******************

			_r = new EntityDBOperationResponse();
			_r.SetCommunicationError();

			//*******************

			_repoCsatolo = new CsatoloRepository(DataSources.Instance.CreateRepositoryInfo());
		}

		/// <summary>
		/// isEditing sets the title here and later decides between CsatoloFrissites and
		/// CsatoloRegisztracio.
		/// </summary>
		public WindowEditCsatolo(bool isEditing) : this()
		{
			_isEditing = isEditing;

			InitializeComponent();
			if (IsEditing)
				Title = "Logikai egység adatainak szerkesztése";
			else
				Title = "Új logikai egység felvétele";
		}

		#endregion	

		#region Properites

		public DBCsatolo Entity
		{
			get
			{
				return (DBCsatolo)GetValue(EntityProperty);
			}
			set
			{
				SetValue(EntityProperty, value);
			}
		}

		//********************************

		public DBCsatolo OriginalEntity { get; set; }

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

		private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// Unsubscribes first, so the list is built only once per window.
			Loaded -= onLoaded;

			//********************************

			try
			{
				// ToList makes a new list, so removing the edited record below changes only the
				// combo box's items, not the user's ListCsatolo.
				var t = DataSources.Instance.Felhasznalo.ListCsatolo.OC.ToList();

				//*************************

				if (IsEditing)
				{
					// Leaves the record itself out so it cannot be picked as its own parent; for
					// example, items with Id 1, 2 and 3 while editing Id 2 leave 1 and 3.
					DBCsatolo find = null;
					foreach (DBCsatolo r in t)
					{
						if (Entity.Id == r.Id)
						{
							find = r;
							break;
						}
					}

					if (find != null)
						t.Remove(find);

					//*************************                   

					cbApa.ItemsSource = t;

					//*************************

					foreach (DBCsatolo r in cbApa.ItemsSource)
					{
						// Preselects the item whose Id equals Entity.ApaId. If none matches,
						// nothing is selected and save asks for a parent.
						if (Entity.ApaId == r.Id)
						{
							cbApa.SelectedItem = r;
							break;
						}
					}
				}//if
				else
					cbApa.ItemsSource = t;

			}
			catch (Exception ex)
			{
				Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
				//*****************
				Close();
			}
		}

		/// <summary>
		/// Registration also takes the user; MentesAsync passes DataSources.Instance.Felhasznalo.
		/// </summary>
		public delegate EntityDBOperationResponse AsyncMentesDelegate(DBCsatolo rekord, DBFelhasznalo felhasznalo);

		public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBCsatolo originalRekord, DBCsatolo rekord);

		private void save_OnClick(object sender, RoutedEventArgs e)
		{

			try
			{

				//********************************

				string problem = null;

				// The name comes straight from the text box and is trimmed, so " a " becomes "a",
				// length 1, and fails the two-character rule.
				string nev = nevTB.Text.Trim();

				// Only the first problem is shown; unlike the DBCeg editor, a parent is required
				// here even when the list has one entry.
				if (String.IsNullOrEmpty(nev))
					problem = "Kérem írjon be nevet!";
				else if (nev.Length < 2)
					problem = "A névnek legalább kettő karakter hosszúnak kell lennie!";
				//******************
				else if (cbApa.SelectedItem == null)
					problem = "Kérem válasszon őst!";

				//******************
				if (!String.IsNullOrEmpty(problem))
				{
					MessageBoxWindow.Show(problem, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}//if


				//************************

				Entity.Nev = nev;
				//**********************
				Entity.ApaId=(cbApa.SelectedItem as DBCsatolo).Id;

				#region Frissítés

				// The name and ApaId were written into Entity above, so both branches send them.
				if (IsEditing)
				{

					try
					{

						FrissitesAsync(OriginalEntity, Entity);

						// An Error above zero shows the response message and keeps the window
						// open.
						if (_r.Error > 0)
						{
							MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
							e.Handled = false;
							return;
						}
						else
						{
							// The update log records only the name and the user Id, not the whole
							// entity.
							Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} mentése. Név: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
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

						// On success, the new key is narrowed to Int16 into Entity.Id, and the log
						// entry uses the trimmed name.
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
							Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} felvétele. Név: {1}, FelhasználóID: {2}", WINDOW_NAME, nev, DataSources.Instance.Felhasznalo.Id));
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

		private void cancel_OnClick(object sender, RoutedEventArgs e)
		{
			// Closes the dialog and reports false to the ShowDialog caller.
			DialogResult = false;
		}

		private void delete_OnClick(object sender, RoutedEventArgs e)
		{


		}

		#endregion

		#region MentesAsync

		/// <summary>
		/// Starts CsatoloRegisztracio on a thread-pool thread with the record and the current user,
		/// passing the delegate as state for EndInvoke, then shows the progress bar.
		/// </summary>
		private void MentesAsync(DBCsatolo rekord)
		{
			AsyncMentesDelegate worker = new AsyncMentesDelegate(_repoCsatolo.CsatoloRegisztracio);
			worker.BeginInvoke(rekord, DataSources.Instance.Felhasznalo, MentesCallbackMethod, worker);
			Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

		/// <summary>
		/// Runs on the worker thread; Send blocks it until the UI thread has stored the result.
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
					// EndInvoke returns the response or rethrows the repository's exception. An
					// exception is only logged, and _r is left as it was.
					_r = del.EndInvoke(returnValue);
				}
				catch (Exception ex)
				{
					Program.LogException(ex, "FrissitesCallbackMethod", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
				}
				finally
				{
					// Closes the progress bar on both success and failure.
					Program.CloseProgressBar();
				}
			};

			_context.Send(cb, ar);
		}

		#endregion

		#region FrissitesAsync

		/// <summary>
		/// Same pattern as MentesAsync, but it runs CsatoloFrissites with the original and the
		/// edited record.
		/// </summary>
		private void FrissitesAsync(DBCsatolo originalRekord, DBCsatolo rekord)
		{
			AsyncFrissitesDelegate worker = new AsyncFrissitesDelegate(_repoCsatolo.CsatoloFrissites);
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
					// A rethrown failure is logged and leaves _r unchanged.
					_r = del.EndInvoke(returnValue);
				}
				catch (Exception ex)
				{
					Program.LogException(ex, "FrissitesCallbackMethod", String.Format("Hiba az {0} frissítésekor!", WINDOW_NAME));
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
