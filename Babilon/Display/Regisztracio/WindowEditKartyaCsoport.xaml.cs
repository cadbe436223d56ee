/*
 * Provides the WPF dialog that creates or edits a card group record (DBKartyaCsoport), and can
 * delete it, through KartyaCsoportRepository. The constructor flag chooses create or edit mode,
 * and the caller supplies the record through the Entity dependency property and, for edits,
 * through OriginalEntity. Saving validates the name text box and the card-type combo box, then
 * starts the repository call with a delegate's BeginInvoke. The completion callback marshals back
 * through the captured SynchronizationContext and stores the response in the shared _r field. The
 * click handler reads _r to either show an error or close the dialog with DialogResult true.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditKartyaCsoport
    {
        #region ===== Static

        #region --- Fields

        /// <summary>
        /// Registered without metadata, so Entity is null until the caller assigns it, yet the
        /// edit-mode load and both save paths dereference it.
        /// </summary>
        public static readonly DependencyProperty EntityProperty =
            DependencyProperty.Register("Entity", typeof(DBKartyaCsoport), typeof(WindowEditKartyaCsoport));

        #endregion

        #endregion

        #region ===== Constructors

        /// <summary>
        /// Every public constructor chains to this shared setup, so size, context, response and
        /// repository all exist before InitializeComponent runs.
        /// </summary>
        private WindowEditKartyaCsoport()
        {
            DesiredWidth = 620;
            DesiredHeight = 387;
            InitSize();

            // Captured on the constructing thread; both completion callbacks send their work back
            // through it, so the window has to be created on the UI thread.
            _context = SynchronizationContext.Current;

            Loaded += onLoaded;

            OriginalEntity = new DBKartyaCsoport();
            // Until a callback replaces it, _r reports a communication error, so any check of _r
            // before a response arrives takes the error branch.
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();
            // One repository instance per window, built from the shared data source settings and
            // used for create, update and delete.
            _repoKartyaCsoport = new KartyaCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// The flag is stored before InitializeComponent, so IsEditing is already valid when the
        /// title is chosen below.
        /// </summary>
        public WindowEditKartyaCsoport(bool isEditing): this()
        {
            _isEditing = isEditing;
            InitializeComponent();

            Title = IsEditing
                        ? "Kártya csoport adatainak szerkesztése"
                        : "Új kártya csoport felvétele";
        }

        #endregion

        #region ===== Public properties

        /// <summary>
        /// Backed by EntityProperty so XAML bindings see the record being edited.
        /// </summary>
        public DBKartyaCsoport Entity
        {
            get { return (DBKartyaCsoport)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        /// <summary>
        /// Passed as the first argument of the update call alongside Entity; it starts as an empty
        /// record until the caller sets it.
        /// </summary>
        public DBKartyaCsoport OriginalEntity { get; set; }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        #endregion

        #region ===== Event handling methods

        /// <summary>
        /// Detaches itself first so a later Loaded event does not repeat the combo box selection.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // csak egyszer fusson le
            Loaded -= onLoaded;

            try
            {
                if(IsEditing)
                {
                    // Card types from the shared cache are matched to Entity's type by Id, not by
                    // reference; if none matches, the combo box stays empty and saving will ask
                    // for a type.
                    foreach(var kt in DataSources.Instance.KartyaTipusok.Values)
                    {
                        if(kt.Id == Entity.KartyaTipus.Id)
                        {
                            cbKartyaTipus.SelectedItem = kt;
                            break;
                        }
                    }

                }
            }
            catch(Exception ex)
            {
                // Any failure here, for example Entity not being set, is logged and shown, and the
                // dialog is closed.
                Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        #endregion

        #region ===== [Ablak név] szerkesztése ablak eseménykezelő metódusai

        /// <summary>
        /// Both branches run the same checks; edit mode sends OriginalEntity and Entity to the
        /// update call, while create mode writes the name into Entity, calls registration and
        /// stores the returned Id.
        /// </summary>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            if(IsEditing)
            {
                // szerkesztés
                try
                {
                    // adatok összegyűjtése, ellenőrzése
                    String nev = nevTB.Text.Trim();

                    // Only the first failed check is reported: input "  " trims to empty, " A "
                    // trims to "A" of length 1, and only a name of two or more characters reaches
                    // the card-type check.
                    String missingParam = null;
                    if(String.IsNullOrEmpty(nev))
                        missingParam = "Kérem írjon be nevet!";
                    else if(nev.Length < 2)
                        missingParam = "A névnek legalább kettő karakter hosszúnak kell lennie!";
                    else if(cbKartyaTipus.SelectedItem == null)
                        missingParam = "Kérem válasszon kártya tipust!";

                    if(!String.IsNullOrEmpty(missingParam))
                    {
                        MessageBoxWindow.Show(missingParam, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    Entity.KartyaTipus = ((DBKartyaTipus)cbKartyaTipus.SelectedItem).Copy();

                    // ablak becsukása, ha a mentés sikeres volt
                    FrissitesAsync(OriginalEntity, Entity);

                    // An Error greater than zero means failure, and the dialog stays open for a
                    // retry; _r holds whatever the callback last stored, or the constructor's
                    // communication error.
                    if(_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information,
                                              string.Format("{0} mentése. Név: {1}, FelhasználóID: {2}",
                                                            WINDOW_NAME, Entity.Nev,
                                                            DataSources.Instance.Felhasznalo.Id));
                        // Assigning DialogResult closes the window and returns true to the caller
                        // of ShowDialog.
                        DialogResult = true;
                    }
                }
                catch(Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
            }
            else
            {
                // név szöveg ellenőrzése 
                String nev = nevTB.Text.Trim();
                String missingParam = null;
                if(String.IsNullOrEmpty(nev))
                    missingParam = "Kérem írjon be nevet!";
                else if(nev.Length < 2)
                    missingParam = "A névnek legalább kettő karakter hosszúnak kell lennie!";
                else if(cbKartyaTipus.SelectedItem == null)
                    missingParam = "Kérem válasszon kártya tipust!";

                if(!String.IsNullOrEmpty(missingParam))
                {
                    MessageBoxWindow.Show(missingParam, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // egyébként mentés
                try
                {
                    // adatok összegyűjtése, vezérlési változók állítása
                    Entity.Nev = nevTB.Text.Trim();
                    Entity.KartyaTipus = ((DBKartyaTipus)cbKartyaTipus.SelectedItem).Copy();

                    // ablak becsukása, ha a mentés sikeres volt
                    MentesAsync(Entity);

                    if(_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // The response carries the new record's key, which is cast to int and
                        // written back so the caller gets Entity with its Id.
                        Entity.Id = (int)_r.Id;
                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information,
                                              string.Format("{0} felvétele. Név: {1}, FelhasználóID: {2}",
                                                            WINDOW_NAME, nev,
                                                            DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch(Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Runs only when the user answers Yes, and the delete call is synchronous, unlike save and
        /// update.
        /// </summary>
        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageResult = MessageBoxWindow.Show("Biztos törölni szeretné a kártya csoportot?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if(messageResult == MessageBoxResult.Yes)
            {
                try
                {
                    EntityDBOperationResponse eDBResponse = _repoKartyaCsoport.KartyaCsoportTorles(Entity);

                    if(eDBResponse.Error > 0)
                    {
                        MessageBoxWindow.Show(eDBResponse.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // Marks the in-memory record so the caller, on DialogResult true, can tell
                        // it was removed.
                        Entity.IsDeleted = true;

                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} törlése. Id: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch(Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "delete_OnClick", String.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
                }
            }
        }

        #endregion

        #region ===== User methods

        #region --- Mentes

        /// <summary>
        /// Runs the registration on a background thread via BeginInvoke and passes the delegate as
        /// the state, so the callback can call EndInvoke on it.
        /// </summary>
        private void MentesAsync(DBKartyaCsoport rekord)
        {
            AsyncMentesDelegate del = _repoKartyaCsoport.KartyaCsoportRegisztracio;
            del.BeginInvoke(rekord, MentesCallbackMethod, del);
            // Shown after the call is started; the callback's finally block closes it.
            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread when the call finishes; Send blocks that thread until the UI
        /// thread has run the lambda, so _r and the progress bar are only touched on the UI thread.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(Object o)
            {
                try
                {
                    var asyncResult = (IAsyncResult)o;
                    var del = (AsyncMentesDelegate)asyncResult.AsyncState;
                    // EndInvoke returns the repository response or rethrows the call's exception;
                    // an exception is only logged, leaving _r as it was.
                    _r = del.EndInvoke(asyncResult);
                }
                catch(Exception ex)
                {
                    Program.LogException(ex, "MentesCallbackMethod", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        #endregion

        #region --- Módosítás

        /// <summary>
        /// Follows the MentesAsync pattern, but the update call receives both the original and the
        /// edited record.
        /// </summary>
        private void FrissitesAsync(DBKartyaCsoport originalRekord, DBKartyaCsoport rekord)
        {
            AsyncFrissitesDelegate del = _repoKartyaCsoport.KartyaCsoportFrissites;
            del.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, del);
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(Object o)
            {
                try
                {
                    var asyncResult = (IAsyncResult)o;
                    var del = (AsyncFrissitesDelegate)asyncResult.AsyncState;
                    _r = del.EndInvoke(asyncResult);
                }
                catch(Exception ex)
                {
                    Program.LogException(ex, "FrissitesCallbackMethod", String.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        #endregion

        #endregion

        #region ===== Asynchronous delegates

        /// <summary>
        /// These signatures match the repository's registration and update methods, so those
        /// methods can be assigned to the delegates and started with BeginInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBKartyaCsoport rekord);

        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBKartyaCsoport originalRekord, DBKartyaCsoport rekord);

        #endregion

        #region ===== Private and protected fields

        /// <summary>
        /// Inserted into progress texts, log entries and error messages.
        /// </summary>
        private const string WINDOW_NAME = "kártya csoport";

        private Boolean _isEditing;

        /// <summary>
        /// Shared by the click handlers and the callbacks: callbacks write the latest repository
        /// response here, handlers read it.
        /// </summary>
        private EntityDBOperationResponse _r;
        private SynchronizationContext _context;

        protected KartyaCsoportRepository _repoKartyaCsoport;

        #endregion
    }
}
