/*
 * Dialog for creating or editing a DBEszkozUtvonalCsomopont record through
 * EszkozUtvonalCsomopontRepository. Entity must be set before the window loads. onLoaded copies
 * its values into the controls, and the buttons validate input and call the repository. Save hands
 * registration or update to a delegate started with BeginInvoke and shows a progress bar. A
 * callback then marshals back through the captured SynchronizationContext and stores the response
 * in the shared _r field, which the click handler reads. Delete calls the repository directly.
 * Success sets DialogResult to true, marks Entity.IsDeleted after a delete, and writes the new Id
 * onto Entity after a registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using TalsaTix.Classes;
using TalsaTix.Log;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditEszkozUtvonalCsomopont
    {
        /// <summary>
        /// Entity is a WPF dependency property with a null default, so it must be assigned before
        /// the window loads; onLoaded and save_OnClick dereference it without a null check.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(DBEszkozUtvonalCsomopont), typeof(WindowEditEszkozUtvonalCsomopont), new PropertyMetadata(null));
        /// <summary>
        /// These delegate signatures match the repository's update and registration methods, so
        /// those methods can be started with BeginInvoke and completed with EndInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBEszkozUtvonalCsomopont originalRekord, DBEszkozUtvonalCsomopont rekord);
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBEszkozUtvonalCsomopont rekord);

        private const string WINDOW_NAME = "útvonal csomópont";
        /// <summary>
        /// Card standard options are read once in the constructor from the values of
        /// DBKartya.GetKartyaSzabvanyList, exposed through KartyaSzabvanyok and matched by Tipus in
        /// onLoaded.
        /// </summary>
        private List<EnumEntity> _kartyaSzabvanyok;

        private readonly bool _isEditing;

        /// <summary>
        /// Result of the last repository call, shared between the click handlers and the async
        /// callbacks; it starts as a communication error, so a result that was never written reads
        /// as a failure.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// Context of the thread that constructs the window; the callbacks Send through it so that
        /// _r and the progress bar are touched on that thread.
        /// </summary>
        private SynchronizationContext _context;
        private EszkozUtvonalCsomopontRepository _repoEszkozUtvonalCsomopont;

        /// <summary>
        /// Common setup for the public constructor; it runs before InitializeComponent, so it
        /// touches no named controls.
        /// </summary>
        private WindowEditEszkozUtvonalCsomopont()
        {
            DesiredWidth = 620;
            DesiredHeight = 480;
            this.InitSize(); //Ablak alap méret
            _kartyaSzabvanyok = DBKartya.GetKartyaSzabvanyList().Values.ToList();

            _context = SynchronizationContext.Current;
            // Filling the controls waits for Loaded, by which time InitializeComponent has created
            // them and the caller can have assigned Entity.
            Loaded += onLoaded;

            OriginalEntity = new DBEszkozUtvonalCsomopont();
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();

            _repoEszkozUtvonalCsomopont = new EszkozUtvonalCsomopontRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// isEditing chooses between update and registration in save_OnClick, and decides whether
        /// onLoaded copies the card number and coupler from Entity.
        /// </summary>
        public WindowEditEszkozUtvonalCsomopont(bool isEditing)
            : this()
        {
            _isEditing = isEditing;
            InitializeComponent();
            if (IsEditing)
                Title = "Útvonal csomópont adatainak szerkesztése";
            else
                Title = "Új útvonal csomópont felvétele";
        }

        public DBEszkozUtvonalCsomopont Entity
        {
            get { return (DBEszkozUtvonalCsomopont)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        public DBEszkozUtvonalCsomopont OriginalEntity { get; set; }
        public List<EnumEntity> KartyaSzabvanyok {
            get { return _kartyaSzabvanyok;}  
        }
        public bool IsEditing
        {
            get { return _isEditing; }
        }

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing makes the initialisation run only once, even if Loaded fires again.
            Loaded -= onLoaded;

            try
            {
                cbCsatolo.ItemsSource = DataSources.Instance.Felhasznalo.ListCsatolo.OC;

                // With exactly one coupler there is nothing to choose, so it is preselected and
                // its label, combo box and required marker are hidden; the hidden combo box also
                // skips the coupler check in save_OnClick.
                if (DataSources.Instance.Felhasznalo.ListCsatolo.Count == 1)
                {
                    cbCsatolo.SelectedItem = DataSources.Instance.Felhasznalo.ListCsatolo.OC[0];
                    lCsatolo.Visibility = Visibility.Collapsed;
                    cbCsatolo.Visibility = Visibility.Collapsed;
                    lCsatoloKotelezo.Visibility = Visibility.Collapsed; 
                }

                if (IsEditing)
                {
                    tbKartyaSzam.Text = this.Entity.Szam.ToString();
                    // Selects the coupler whose Id equals Entity.CsatoloId; if none matches, the
                    // combo box keeps its earlier selection, which is the single preselected item
                    // or none.
                    foreach (DBCsatolo item in cbCsatolo.ItemsSource)
                    {
                        if (item.Id == Entity.CsatoloId)
                        {
                            cbCsatolo.SelectedItem = item;
                            break;
                        }
                    }
                }

                // This also runs for new records, so a Szabvany already set on a new Entity
                // preselects its standard; when no Tipus matches, nothing is selected and saving
                // warns until the user picks one.
                foreach (var item in KartyaSzabvanyok)
                {
                    if (item.Tipus == Entity.Szabvany)
                    {
                        cbKartyaSzabvany.SelectedItem = item;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including a null Entity, is logged and shown, and then the
                // window closes instead of staying open half-filled.
                Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME), null);
                Close();
            }
        }
        /// <summary>
        /// Mentés button-ra kattintásakor fut le
        /// </summary>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            string nev = nevTB.Text.Trim();
            string figyelmeztetes = null;
            // TryParse fills kartyaszam during validation, and the same value is written to
            // Entity.Szam below.
            long kartyaszam = 0;

            //Figyelmeztetés ha nincs név és 2 karakterrel rövidebb név kerül megadásara
            if (string.IsNullOrEmpty(nev))
                figyelmeztetes = "Kérem írjon be nevet!";
            else if (nev.Length < 2)
                figyelmeztetes = "A névnek legalább kettő karakter hosszúnak kell lennie!";
            else if (string.IsNullOrEmpty(tbKartyaSzam.Text))
                figyelmeztetes = "Kérem adjon meg kártyaszámot!";
            else if (!long.TryParse(tbKartyaSzam.Text, out kartyaszam) || kartyaszam < 1 || kartyaszam > 72057594037927935)
                figyelmeztetes = "A kártyaszámnak 1 és 72057594037927935 között kell lennie!";
            else if (cbKartyaSzabvany.SelectedItem == null)
                figyelmeztetes = "Kérem válasszon kártya szabványt!";
            else if (cbCsatolo.Visibility == Visibility.Visible && cbCsatolo.SelectedItem == null)
                figyelmeztetes = "Kérem válasszon logikai egységet!";

            // Only the first failed check produces a message. For example, the name "A" gives the
            // length warning even if the card number is empty too. The card numbers "0", "abc" and
            // "72057594037927936" all fail the range check; the last parses as a long but exceeds
            // the upper bound.
            if (!string.IsNullOrEmpty(figyelmeztetes))
            {
                MessageBoxWindow.Show(figyelmeztetes, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // When the coupler combo box is hidden, the item preselected in onLoaded supplies
                // the Id; otherwise validation has already required a selection.
                Entity.CsatoloId = ((DBCsatolo)cbCsatolo.SelectedItem).Id;

                if (_isEditing)
                {
                    try
                    {
                        Entity.Nev = nevTB.Text.Trim();
                        Entity.Szam = kartyaszam;
                        Entity.Szabvany = ((EnumEntity)cbKartyaSzabvany.SelectedItem).Tipus;
                        // The outcome is read from _r, which FrissitesCallbackMethod sets from the
                        // repository's response; an Error above zero shows the message and keeps
                        // the window open.
                        FrissitesAsync(OriginalEntity, Entity);
                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                            e.Handled = false;
                            return;
                        }
                        else
                        {
                            Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} mentése. Név: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                            // Setting DialogResult closes the window and reports success to the
                            // caller, which sees the edited values on Entity.
                            DialogResult = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME), null);
                    }
                }
                else
                {
                    try
                    {
                        Entity.Nev = nevTB.Text.Trim();
                        Entity.Szam = kartyaszam;
                        Entity.Szabvany = ((EnumEntity)cbKartyaSzabvany.SelectedItem).Tipus;
                        // The registration outcome also arrives through _r, set by
                        // MentesCallbackMethod.
                        MentesAsync(Entity);
                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                            e.Handled = false;
                            return;
                        }
                        else
                        {
                            // A successful registration returns the new record's key in _r.Id;
                            // converting it to int and writing it back lets the caller's Entity
                            // identify the stored row.
                            Entity.Id = Convert.ToInt32(_r.Id);
                            Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} felvétele. Név: {1}, FelhasználóID: {2}", WINDOW_NAME, nevTB.Text.Trim(), DataSources.Instance.Felhasznalo.Id));
                            DialogResult = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME), null);
                    }
                }
            }
        }

        /// <summary>
        /// Mégsem gomb megnyomására fut le
        /// </summary>
        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Entity fields are only assigned in save_OnClick after validation passes, so
            // cancelling without saving leaves them as the caller passed them.
            DialogResult = false;
        }

        /// <summary>
        /// Törlés gomb megnyomása - Adatbázis rekord törlése
        /// </summary>
        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            var result = MessageBoxWindow.Show("Biztos törölni szeretné az útvonal ellenörzőpontot?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // Deletion runs synchronously on the calling thread without a progress bar,
                    // and its response replaces _r.
                    _r = _repoEszkozUtvonalCsomopont.EszkozUtvonalCsomopontTorles(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                        return;
                    }
                    else
                    {
                        // IsDeleted tells the caller, together with DialogResult true, that the
                        // record was removed rather than saved.
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} törlése. Id: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "delete_OnClick", String.Format("Hiba a {0} törlésekor!", WINDOW_NAME), null);
                    return;
                }
            }
        }

        private void tbKartyaSzam_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Starts EszkozUtvonalCsomopontRegisztracio on a thread-pool thread through the delegate's
        /// BeginInvoke. The delegate itself is passed as AsyncState so the callback can call
        /// EndInvoke on it. The progress bar is shown once the call has started.
        /// </summary>
        private void MentesAsync(DBEszkozUtvonalCsomopont rekord)
        {
            var saveRekord = new AsyncMentesDelegate(_repoEszkozUtvonalCsomopont.EszkozUtvonalCsomopontRegisztracio);
            saveRekord.BeginInvoke(rekord, MentesCallbackMethod, saveRekord);
            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void MentesCallbackMethod(IAsyncResult ar)
        {
            // Send blocks the worker thread until this delegate has run on the captured context.
            // EndInvoke returns the response, or rethrows the repository's exception, which is
            // then logged. The progress bar is closed in either case.
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    var result = (IAsyncResult)o;
                    var caller = (AsyncMentesDelegate)result.AsyncState;
                    _r = caller.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "FrissitesCallbackMethod", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            this._context.Send(method, ar);
        }

        /// <summary>
        /// Same pattern as MentesAsync, but it passes both the original and the edited record to
        /// EszkozUtvonalCsomopontFrissites.
        /// </summary>
        private void FrissitesAsync(DBEszkozUtvonalCsomopont originalRekord, DBEszkozUtvonalCsomopont rekord)
        {
            var updateRekord = new AsyncFrissitesDelegate(_repoEszkozUtvonalCsomopont.EszkozUtvonalCsomopontFrissites);
            updateRekord.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, updateRekord);
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            // Mirrors MentesCallbackMethod for updates: on an exception _r keeps its previous
            // value and the progress bar still closes.
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    var result = (IAsyncResult)o;
                    var caller = (AsyncFrissitesDelegate)result.AsyncState;
                    _r = caller.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "FrissitesCallbackMethod", String.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            this._context.Send(method, ar);
        }
    }
}
