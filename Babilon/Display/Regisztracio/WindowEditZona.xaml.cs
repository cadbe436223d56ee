/*
 * Provides the WPF dialog that creates, updates or deletes a zone record (DBZona) through
 * ZonaRepository. The constructor flag picks create or edit mode, and the caller supplies Entity
 * and, for edits, OriginalEntity. In create mode the trimmed name is validated and written into
 * Entity before the registration call. In edit mode Entity and OriginalEntity go to the update
 * call as they are. Both calls start with a delegate's BeginInvoke, and their callbacks marshal
 * back through the captured SynchronizationContext to store the response in _r, which the click
 * handler checks before showing an error or closing with DialogResult true.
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
    public partial class WindowEditZona
    {
        #region ===== Static

        #region --- Fields

        /// <summary>
        /// Has no default value, so the caller must assign Entity before saving or deleting, since
        /// those paths dereference it.
        /// </summary>
        public static readonly DependencyProperty EntityProperty =
            DependencyProperty.Register("Entity", typeof(DBZona), typeof(WindowEditZona));

        #endregion

        #endregion

        #region ===== Constructors

        /// <summary>
        /// Shared setup run before InitializeComponent in the public constructor; this dialog is
        /// given a shorter height than the card group dialog.
        /// </summary>
        private WindowEditZona()
        {
            DesiredWidth = 620;
            DesiredHeight = 267;
            InitSize();

            // Must be captured on the UI thread, because the callbacks send their result handling
            // through this context.
            _context = SynchronizationContext.Current;

            Loaded += onLoaded;

            OriginalEntity = new DBZona();
            // Starts as a communication error, so reading _r before any callback has run yields
            // Error greater than zero.
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();
            _repozona = new ZonaRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// IsEditing is fixed here for the window's lifetime and selects both the title and the
        /// save branch.
        /// </summary>
        public WindowEditZona(bool isEditing): this()
        {
            _isEditing = isEditing;
            InitializeComponent();

            Title = IsEditing
                        ? "Zóna adatainak szerkesztése"
                        : "Új zóna felvétele";
        }

        #endregion

        #region ===== Public properties

        public DBZona Entity
        {
            get { return (DBZona)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        /// <summary>
        /// Given to the update call as the first record; the constructor sets an empty DBZona and
        /// the caller replaces it for edits.
        /// </summary>
        public DBZona OriginalEntity { get; set; }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        #endregion

        #region ===== Event handling methods

        /// <summary>
        /// Unsubscribes at once, so this handler runs for the first Loaded event only.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // csak egyszer fusson le
            Loaded -= onLoaded;

            try
            {
            }
            catch(Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        #endregion

        #region ===== [Ablak név] szerkesztése ablak eseménykezelő metódusai

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            // Edit mode has no validation step: Entity and OriginalEntity are sent to the update
            // call as bound.
            if(IsEditing)
            {
                // szerkesztés
                try
                {
                    // mentés
                    // ablak becsukása, ha a mentés sikeres volt
                    FrissitesAsync(OriginalEntity, Entity);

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
                // The trimmed text is checked in order: "" gives the enter-a-name message, "Z"
                // gives the two-character message, and "ZA" passes.
                String missingParam = null;
                if(String.IsNullOrEmpty(nev))
                    missingParam = "Kérem írjon be nevet!";
                else if(nev.Length < 2)
                    missingParam = "A névnek legalább kettő karakter hosszúnak kell lennie!";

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

                    MentesAsync(Entity);
                    
                    // Only a positive Error is treated as failure, and the window then stays open;
                    // _r is the value last stored by a callback, or the constructor's
                    // communication error.
                    if(_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // The key from the registration response is cast to int and stored, so the
                        // caller sees the new zone's Id.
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
        /// Deletion waits for a Yes answer and then calls the repository directly on the UI thread.
        /// </summary>
        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageResult = MessageBoxWindow.Show("Biztos törölni szeretné a zónát?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if(messageResult == MessageBoxResult.Yes)
            {
                try
                {
                    EntityDBOperationResponse eDBResponse = _repozona.ZonaTorles(Entity);

                    if(eDBResponse.Error > 0)
                    {
                        MessageBoxWindow.Show(eDBResponse.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // Set only after a successful delete, so the caller can drop the record
                        // when the dialog returns true.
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
        /// Hands ZonaRegistracio to a delegate, starts it with BeginInvoke, and passes the delegate
        /// itself as state for the later EndInvoke.
        /// </summary>
        private void MentesAsync(DBZona rekord)
        {
            AsyncMentesDelegate del = _repozona.ZonaRegisztracio;
            del.BeginInvoke(rekord, MentesCallbackMethod, del);
            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Invoked on the background thread; Send waits until the UI thread has stored the response
        /// and closed the progress bar.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(Object o)
            {
                try
                {
                    var asyncResult = (IAsyncResult)o;
                    var del = (AsyncMentesDelegate)asyncResult.AsyncState;
                    // An exception from the repository call resurfaces here; it is logged, and _r
                    // keeps its previous value.
                    _r = del.EndInvoke(asyncResult);
                }
                catch(Exception ex)
                {
                    Program.LogException(ex, "MentesCallbackMethod", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    // Runs whether or not EndInvoke succeeded, so the progress bar opened in
                    // MentesAsync is always closed.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        #endregion

        #region --- Módosítás

        /// <summary>
        /// Uses the same BeginInvoke-and-callback flow as MentesAsync, but the update call takes
        /// both the original and the edited record.
        /// </summary>
        private void FrissitesAsync(DBZona originalRekord, DBZona rekord)
        {
            AsyncFrissitesDelegate del = _repozona.ZonaFrissites;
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
        /// Matches ZonaRegistracio and ZonaFrissites so they can run asynchronously through
        /// BeginInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBZona rekord);

        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBZona originalRekord, DBZona rekord);

        #endregion

        #region ===== Private and protected fields

        private const string WINDOW_NAME = "zóna";

        private Boolean _isEditing;

        /// <summary>
        /// Written by the callbacks and read by save_OnClick right after it starts an asynchronous
        /// call.
        /// </summary>
        private EntityDBOperationResponse _r;
        private SynchronizationContext _context;

        protected ZonaRepository _repozona;

        #endregion
    }
}
