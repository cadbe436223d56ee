/*
 * Dialog for creating or viewing a property record (DBTulajdonsag) that the opener supplies
 * through Entity. In new mode save validates the trimmed text of nevTB, writes it to Entity.Nev
 * and closes with DialogResult true, while in edit mode save only closes, as the data is shown but
 * not changed. Delete asks for confirmation, then only sets Entity.IsDeleted, logs the record Id
 * and closes. The save and delete handlers make no repository call themselves, so the outcome is
 * left on Entity and DialogResult.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display.Regisztracio
{
	/// <summary>
	/// Interaction logic for WindowEditTulajdonsag.xaml
	/// </summary>
	public partial class WindowEditTulajdonsag
	{

		#region Class variables

		/// <summary>
		/// Set once by the public constructor; it picks the title and whether save validates and
		/// writes the name or only closes.
		/// </summary>
		private bool _isEditing;
		private const string WINDOW_NAME = "tulajdonság";

		

		protected TulajdonsagRepository _repoTulajdonsag;
		private EntityDBOperationResponse _r;
		private SynchronizationContext _context;
		#endregion

		/// <summary>
		/// Reachable only through this() from the public constructor; the size values are set
		/// before InitSize is called.
		/// </summary>
		private WindowEditTulajdonsag()
		{
			DesiredWidth = 620;
			DesiredHeight = 207;
			InitSize();

			_context = SynchronizationContext.Current;
			Loaded += onLoaded;

			OriginalEntity = new DBTulajdonsag();

			_r = new EntityDBOperationResponse();
			_r.SetCommunicationError();
			_repoTulajdonsag = new TulajdonsagRepository(DataSources.Instance.CreateRepositoryInfo());

		}

		/// <summary>
		/// _isEditing must be set before the title is chosen below, because IsEditing reads it.
		/// </summary>
		public WindowEditTulajdonsag(bool isEditing)
			: this()
		{
			_isEditing = isEditing;
			InitializeComponent();

			if (IsEditing)
				this.Title = "Tulajdonság adatainak szerkesztése";
			else
				this.Title = "Új tulajdonság felvétele";
		}

		#region DEPENDENCY PROPERTIES

		/// <summary>
		/// Defaults to null, so the opener must set Entity before save in new mode or delete, since
		/// both write to it.
		/// </summary>
		public static readonly DependencyProperty EntityProperty =
			DependencyProperty.Register("Entity",
			typeof(DBTulajdonsag),
			typeof(WindowEditTulajdonsag),
			new PropertyMetadata(null)
		);

		// KELL, hogy tudjunk olvasni binding-gal másik úrealmából
		public DBTulajdonsag Entity
		{
			get { return (DBTulajdonsag)GetValue(EntityProperty); }
			set { SetValue(EntityProperty, value); }
		}

		/// <summary>
		/// Default value only; the public setter lets the opener replace it.
		/// </summary>
		public DBTulajdonsag OriginalEntity { get; set; }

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

		void onLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			Loaded -= onLoaded;
			try
			{
				if (_isEditing)
				{
				}
				else
				{
					//Nem jelenitek meg semmit, csak a DataContext-el beállított default tulajdonságokat rakjuk btáb!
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
		/// In edit mode it only closes with DialogResult true, because nothing on the form is meant
		/// to be changed there.
		/// </summary>
		private void save_OnClick(object sender, RoutedEventArgs e)
		{
			if (IsEditing)
			{
				try
				{
					// megjelenítve csak. adatok nem módosíthatóak szerkesztésnél

					DialogResult = true;
				}
				catch (Exception ex)
				{
					e.Handled = false;
					Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
				}

			}
			else
			{
				// The text is trimmed before checking, so "   " gives the missing-name message and
				// " a " becomes "a" of length 1, which gives the two-character message.
				string nev = nevTB.Text.Trim();

				string hibaUzenet = null;

   
				if (string.IsNullOrEmpty(nev)) hibaUzenet = "Kérem írjon be nevet!";
				else if (nev.Length < 2) hibaUzenet = "A névnek legalább kettő karakter hosszúnak kell lennie!";
				

				// Any validation message keeps the dialog open, so the user can correct the name.
				if (!string.IsNullOrEmpty(hibaUzenet))
				{
					MessageBoxWindow.Show(hibaUzenet, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return; //Nem zárjuk be a mentés és mégse gomb esetén sem...
				}

				try
				{
					// The trimmed text, not the raw box contents, is stored on the entity, and
					// DialogResult true then closes the dialog.
					Entity.Nev = nevTB.Text.Trim();

					DialogResult = true;
				}
				catch (Exception ex)
				{
					e.Handled = false;
					Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
				}
			}

		}

		/// <summary>
		/// Setting DialogResult to false closes the dialog and leaves Entity unchanged.
		/// </summary>
		private void cancel_OnClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		/// <summary>
		/// After a Yes answer it only marks Entity as deleted and logs its Id with the current
		/// user's Id; the record is not removed here, and any exception keeps the dialog open with
		/// a message.
		/// </summary>
		private void delete_OnClick(object sender, RoutedEventArgs e)
		{
			MessageBoxResult deleteMessageBoxResult = MessageBoxWindow.Show(@"Biztos törölni szeretné a tulajdonságot?", Program.ProgramName + @" - Törlés megerősítés", MessageBoxButton.YesNo,
																			 MessageBoxImage.Question);
			if (deleteMessageBoxResult == MessageBoxResult.Yes)
			{
				try
				{
					Entity.IsDeleted = true;

					Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format(@"{0} törlése. Id: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));
					DialogResult = true;
				}
				catch (Exception ex)
				{
					e.Handled = false;
					Program.LogExceptionAndMessageBox(ex, "delete_OnClick", string.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
				}

			}
		}
		#endregion UI EVENT HANDLERS

		#region THREADING

		public delegate EntityDBOperationResponse AsyncMentesDelegate(DBTulajdonsag rekord);
		private void MentesAsync(DBTulajdonsag rekord)
		{
			var caller = new AsyncMentesDelegate(_repoTulajdonsag.TulajdonsagRegisztracio);
			caller.BeginInvoke(rekord, MentesCallbackMethod, caller);
			Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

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


		public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBTulajdonsag originalRekord, DBTulajdonsag rekord);
		private void FrissitesAsync(DBTulajdonsag originalRekord, DBTulajdonsag rekord)
		{
			var caller = new AsyncFrissitesDelegate(_repoTulajdonsag.TulajdonsagFrissites);
			caller.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, caller);
			Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
		}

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
					Program.LogException(ex, "FrissitesCallbackMethod", string.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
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
