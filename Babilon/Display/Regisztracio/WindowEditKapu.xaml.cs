/*
 * A WPF dialog that creates, edits or deletes one DBEszkozCsoport record, chosen at construction
 * by the isEditing flag. The name in tbNev is length-checked before any database call. Saving runs
 * the repository's registration or update method through a delegate's BeginInvoke while a progress
 * bar is shown. The callback marshals back with Send to the captured SynchronizationContext,
 * stores the repository response in _r and closes the progress bar. The click handlers read _r to
 * choose between an error message and DialogResult true, and deletion calls the repository
 * directly on the calling thread.
 */
using System;
using System.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for WindowEditKapu.xaml
    /// </summary>
    public partial class WindowEditKapu
    {
        private const string WINDOW_NAME = "Kapu";

        /// <summary>
        /// Registered as a dependency property so XAML bindings can target Entity; its default
        /// value is null.
        /// </summary>
        public static readonly DependencyProperty EntityProperty =
            DependencyProperty.Register("Entity",
                                        typeof (DBEszkozCsoport), typeof (WindowEditKapu), new PropertyMetadata(null));

        /// <summary>
        /// Set only by the public constructor; it picks the window title and whether saving updates
        /// or inserts.
        /// </summary>
        private bool _IsEditing;

        /// <summary>
        /// Written by the async callbacks and by deletion, read by the click handlers; each
        /// operation replaces the whole response object.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// Captured on the thread that builds the window and used by both callbacks to run their
        /// work back on that thread.
        /// </summary>
        private System.Threading.SynchronizationContext _context;
        private EszkozCsoportRepository _repoEszkozCsoport;

        /// <summary>
        /// Private, so every instance is built through the public constructor, which chains here
        /// before InitializeComponent runs.
        /// </summary>
        private WindowEditKapu()
        {
            DesiredWidth = 620;
            DesiredHeight = 417;
            InitSize();

            // Send is later called on this value, so the window must be built on a thread whose
            // SynchronizationContext.Current is not null, such as the WPF UI thread.
            _context = System.Threading.SynchronizationContext.Current;
            Loaded += onLoaded;

            OriginalEntity = new DBEszkozCsoport();
            _r = new EntityDBOperationResponse();
            // _r starts in the communication-error state set by SetCommunicationError before any
            // operation has run.
            _r.SetCommunicationError();

            _repoEszkozCsoport = new EszkozCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        public WindowEditKapu(bool isEditing)
            : this()
        {
            _IsEditing = isEditing;
            InitializeComponent();

            if (IsEditing)
                Title = "Kapu szerkesztése";
            else
                Title = "Új kapu felvétele";
        }

        #region Properties

        public DBEszkozCsoport Entity
        {
            get { return (DBEszkozCsoport) GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        /// <summary>
        /// Starts as a new, empty DBEszkozCsoport and is passed as the first, original-record
        /// argument of the update.
        /// </summary>
        public DBEszkozCsoport OriginalEntity { get; set; }

        public bool IsEditing
        {
            get { return _IsEditing; }
        }

        #endregion

        #region Events

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing means this handler runs at most once per window, even if Loaded is
            // raised again.
            Loaded -= onLoaded;

            try
            {
                if (IsEditing)
                {
                }
            }
            catch (Exception ex)
            {
                // Any exception here is logged and shown, and the window is closed.
                Program.LogExceptionAndMessageBox(ex, "onLoaded", string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            string info = null;
            // Only the first failing rule sets info: for example "ab" has length 2 and gets the
            // three-character message, and 251 characters get the 250 limit message.
            if (string.IsNullOrEmpty(tbNev.Text))
                info = "Kérem írjon be nevet!";
            else if (tbNev.Text.Length<3)
                info = "A névnek legalább három karakter hosszúnak kell lennie!";
            else if (tbNev.Text.Length>250)
                info = "A név legfeljebb 250 karakterből állhat!";

            // A non-empty info stops the save before any repository call is made.
            if (!string.IsNullOrEmpty(info))
            {
                MessageBoxWindow.Show(info, @"Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (IsEditing)
            {
                try
                {
                    // FrissitesAsync starts the update on a worker thread and returns after
                    // showing the progress bar; the check below then reads whatever _r holds at
                    // that point.
                    FrissitesAsync(OriginalEntity, Entity);

                    // An Error above zero counts as failure and shows _r.Message; otherwise the
                    // save is logged with the current user's Id and the dialog closes with true.
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, "Eszköz csoport mentese. Nev: {0}, FelhasznaloID: {1}", Entity.Nev, DataSources.Instance.Felhasznalo.Id);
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
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // The response's Id is cast to int and copied into Entity, so the caller
                        // gets the new record's key.
                        Entity.Id = (int) _r.Id;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, "Eszköz csoport felvetele. Nev: {0}", Entity.Nev);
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

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            var result = MessageBoxWindow.Show("Biztos törölni szeretné az eszköz csoportot?",
                                               Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
                return;

            try
            {
                // Unlike saving, deletion calls the repository synchronously and assigns its
                // response straight to _r.
                _r = _repoEszkozCsoport.EszkozCsoportTorles(Entity);

                if (_r.Error > 0)
                {
                    MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                                          MessageBoxImage.Error);
                    e.Handled = false;
                }
                else
                {
                    // Marking the bound entity as deleted lets the caller tell a deletion apart
                    // from a save when DialogResult is true.
                    Entity.IsDeleted = true;
                    Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, "Eszköz csoport torlese. ID: {0}", Entity.Id);
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "delete_OnClick", string.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
            }
        }

        #endregion

        #region Asynchronous

        // Mentes

        public delegate EntityDBOperationResponse MentesDelegate(DBEszkozCsoport rekord);

        /// <summary>
        /// The delegate itself is passed as the async state so the callback can call EndInvoke on
        /// the same instance.
        /// </summary>
        private void MentesAsync(DBEszkozCsoport rekord)
        {
            MentesDelegate d = _repoEszkozCsoport.EszkozCsoportRegisztracio;
            d.BeginInvoke(rekord, MentesCallbackMethod, d);
            Program.ShowProgressBar(string.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }


        /// <summary>
        /// Runs on the thread that completed the async call; Send blocks that thread until the
        /// callback has finished on the captured context.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback callback = delegate(object o)
                {
                    try
                    {
                        var state = (IAsyncResult)o;
                        var d = (MentesDelegate)state.AsyncState;
                        // EndInvoke rethrows any exception raised inside the repository call; it
                        // is only logged, and _r then keeps its previous value.
                        _r = d.EndInvoke(state);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "MentesCallbackMethod", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                    }
                    finally
                    {
                        // Runs on success and failure alike, so the progress bar opened in
                        // MentesAsync is always closed.
                        Program.CloseProgressBar();
                    }
                };
            _context.Send(callback, ar);
        }

        // Frissítés

        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBEszkozCsoport originalRekord, DBEszkozCsoport rekord);

        /// <summary>
        /// Same pattern as MentesAsync, with the original record passed first and the edited record
        /// second.
        /// </summary>
        private void FrissitesAsync(DBEszkozCsoport originalRekord, DBEszkozCsoport rekord)
        {
            AsyncFrissitesDelegate d = _repoEszkozCsoport.EszkozCsoportFrissites;
            d.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, d);
            Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback callback = delegate(object o)
                {
                    try
                    {
                        var state = (IAsyncResult)o;
                        var d = (AsyncFrissitesDelegate)state.AsyncState;
                        // As in MentesCallbackMethod, a failed update is logged but not shown, and
                        // _r is left unchanged.
                        _r = d.EndInvoke(state);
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

        #endregion
    }
}
