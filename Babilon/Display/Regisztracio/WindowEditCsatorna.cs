/*
 * Edits or creates one communication channel record (DBCsatorna) in a WPF dialog that has no view
 * model. The caller picks edit or new mode through the public constructor, sets Entity, and shows
 * the window. On load, edit mode copies the entity's type, interpreter and serial settings into
 * the combo boxes, or locks the form for a system channel. Saving checks the controls, writes
 * their values back into Entity and builds its Nev, then starts a CsatornaRepository call on a
 * background thread. That call's callback returns to the UI thread through the captured
 * SynchronizationContext and stores the response in _r. Deleting calls the repository directly,
 * and a successful save or delete ends the dialog with DialogResult true.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Controls;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Windows;

#endregion

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Csatorna Szerkesztő Ablak ViewModel nélkül
    /// </summary>
    public partial class WindowEditCsatorna
    {
        /// <summary>
        /// Used in the title, the log entries, and the progress and error texts, so all of them
        /// name the same dialog.
        /// </summary>
        private const string WINDOW_NAME = "Kommunikáció tipus";

        /// <summary>
        /// Built once per window from DataSources; save, update and delete all go through this one
        /// repository.
        /// </summary>
        protected CsatornaRepository _repoCsatorna;

        /// <summary>
        /// Set only by the public constructor; it decides whether onLoaded fills the controls and
        /// whether saving updates or inserts.
        /// </summary>
        private bool _IsEditing;
        /// <summary>
        /// Holds the last repository response and starts as a communication-error response. Delete
        /// replaces it directly and the async callbacks replace it later; its Error and Message
        /// then decide which message box appears.
        /// </summary>
        private EntityDBOperationResponse _r;
        private SynchronizationContext _context;


        #region Konstruktorok

        private WindowEditCsatorna()
        {
            DesiredWidth = 620;
            DesiredHeight = 357;
            InitSize();

            // This assumes the window is constructed on the UI thread, where WPF installs a
            // context; both callbacks call Send on this value.
            _context = SynchronizationContext.Current;
            Loaded += onLoaded;
            Closed += WindowEditCsatorna_Closed;
            // Empty starting values so bindings and the update call have non-null objects before
            // the caller supplies its own.
            SzabadEszkozok = new ObservableCollection<DBDevice>();
            OriginalEntity = new DBCsatorna();
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();

            _repoCsatorna = new CsatornaRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Csatorna Szerkesztése
        /// </summary>
        /// <param name="isEditing">True: a Csatorna szerkesztése opció akkor adjuk át ha már létezik a rendszerben a keresett entitás
        /// False: ha nem létezik és újat szeretnénk felvenni.</param>
        public WindowEditCsatorna(bool isEditing) : this()
        {
            // Stored before InitializeComponent and before the title is chosen below.
            _IsEditing = isEditing;
            InitializeComponent();

            // For example, edit mode gives "Kommunikáció tipus szerkesztése" and new mode gives
            // "Új Kommunikáció tipus felvétele".
            if (IsEditing)
                Title = string.Format("{0} szerkesztése", WINDOW_NAME);
            else
                Title = string.Format("Új {0} felvétele", WINDOW_NAME);
        }

        #endregion

        #region Property

        /// <summary>
        /// Csatorna Entity
        /// </summary>
        public DBCsatorna Entity
        {
            // Null by default; the caller must assign it before the window loads in edit mode and
            // before any save, because both read its members.
            get { return (DBCsatorna)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        /// <summary>
        /// Csatorna Entity DepedencyProperty
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register(
                "Entity", typeof(DBCsatorna), typeof(WindowEditCsatorna), new PropertyMetadata(null));


        /// <summary>
        /// Értelmező típusok lehetséges listája
        /// </summary>
        public List<string> InterpreterTypeList
        {
            get { return (List<string>)GetValue(InterpreterTypeListProperty); }
            set { SetValue(InterpreterTypeListProperty, value); }
        }

        /// <summary>
        /// Értelmező típusok lehetséges listája DepedencyProperty
        /// </summary>
        public static readonly DependencyProperty InterpreterTypeListProperty = DependencyProperty.Register(
                "InterpreterTypeList", typeof(List<string>), typeof(WindowEditCsatorna), new PropertyMetadata(Interpreter.GetInterpreterTypes()));


        /// <summary>
        /// Eredeti entitás mentése a mentéskor, majd kompatibilitás ellenőrzéshez
        /// </summary>
        public DBCsatorna OriginalEntity { get; set; }

        /// <summary>
        /// Elérhető eszközök, amik közül választani lehet
        /// </summary>
        public ObservableCollection<DBDevice> SzabadEszkozok { get; private set; }

        /// <summary>
        /// Igaz, ha meglévő adatot szerkesztünk
        /// </summary>
        public bool IsEditing
        {
            get { return _IsEditing; }
        }

        #endregion

        #region Események

        /// <summary>
        /// Ablak betöltődött
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Detaching here makes the setup run only on the first Loaded event.
            Loaded -= onLoaded;
            try
            {
                if (IsEditing)
                {
                    // A system channel is shown read-only. The combo box is made editable so it
                    // can display a type name that is not among its items, the data grid is
                    // disabled, and the save and delete buttons are hidden.
                    if (Entity.IsSystem)
                    {
                        cbTipus.IsEditable = true;
                        cbTipus.Text = CsatornaTipus.Rendszer.ToString();
                        gData.IsEnabled = false;
                        ucWindowEditButtons.IsSaveVisible = false;
                        ucWindowEditButtons.IsDeleteVisible = false;
                    }
                    else
                    {
                        // The combo order is serial port, TCP/IP, then fixed TCP/IP, and
                        // save_OnClick relies on the same order. Any other type leaves nothing
                        // selected.
                        switch (Entity.Tipus)
                        {
                            case CsatornaTipus.SorosPort:
                                cbTipus.SelectedIndex = 0;
                                break;
                            case CsatornaTipus.TCP_IP:
                                cbTipus.SelectedIndex = 1;
                                break;
                            case CsatornaTipus.FIX_TCP_IP:
                                cbTipus.SelectedIndex = 2;
                                break;
                        }

                        // Only these two interpreter types map to items. Any other value leaves
                        // the combo box empty, which save then rejects for every channel type.
                        switch (Entity.ErtelmezoTipus)
                        {
                            case InterpreterTypes.SLDAXE:
                                cbInterpreterType.SelectedIndex = 0;
                                break;
                            case InterpreterTypes.SL2DAXE:
                                cbInterpreterType.SelectedIndex = 1;
                                break;
                        }
                    }

                    // Serial name and speed are restored for every channel in edit mode, not only
                    // serial ones. If no item matches the stored name, the text stays unchanged.
                    foreach (string s in cbSorosPortNev.Items)
                    {
                        if (Entity.SorosPortNev == s)
                        {
                            cbSorosPortNev.Text = s;
                            break;
                        }
                    }

                    // Each speed item is a ComboBoxItem whose content must parse as an integer,
                    // such as "9600". A non-numeric item throws, and the catch below closes the
                    // window.
                    foreach (ComboBoxItem cbi in cbSorosPortSebesseg.Items)
                    {
                        if (Entity.SorosPortSebesseg == int.Parse(cbi.Content.ToString()))
                        {
                            cbSorosPortSebesseg.SelectedItem = cbi;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure during setup is logged and shown, and the window is closed instead
                // of being left half-filled.
                Program.LogExceptionAndMessageBox(e, "onLoaded", string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        /// <summary>
        /// Ablak bezárult
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WindowEditCsatorna_Closed(object sender, EventArgs e)
        {
            // Both handlers are removed on close so the window keeps no event subscriptions
            // afterwards.
            Closed -= WindowEditCsatorna_Closed;
            cbTipus.SelectionChanged -= cbTipus_SelectionChanged;
        }

        /// <summary>
        /// "Mentés" entitást gomb Click eseménye
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            #region Adatok ellenőrzése

            // Null means the input is valid. Each failed check overwrites the text, so when both
            // the port name and the speed are missing, only the speed message is shown.
            string hianyzoAdat = null;

            if (cbTipus.SelectedItem == null)
                hianyzoAdat = "Kérem válasszon Csatorna tipust!";
            else
            {
                // Entity.Tipus is written before the checks finish, so even a rejected save has
                // already changed the entity. The cast treats each enum value as one above its
                // combo index, the same pairing onLoaded uses; for example, index 1 gives the
                // value onLoaded shows as TCP_IP.
                Entity.Tipus = (CsatornaTipus)(cbTipus.SelectedIndex + 1);

                // Serial channels need an interpreter, a port name and a speed; TCP types need an
                // interpreter and an IP text, and their port numbers are not checked.
                if (Entity.Tipus == CsatornaTipus.SorosPort)
                {
                    if (cbInterpreterType.SelectedItem == null)
                        hianyzoAdat = "Kérem válasszon értelmező tipust!";
                    if (string.IsNullOrEmpty(cbSorosPortNev.Text))
                        hianyzoAdat = "Kérem adjon meg Soros Port nevet!";
                    if (cbSorosPortSebesseg.SelectedItem == null)
                        hianyzoAdat = "Kérem válasszon Soros Port sebességet!";
                }
                else if (Entity.Tipus == CsatornaTipus.TCP_IP || Entity.Tipus == CsatornaTipus.FIX_TCP_IP)
                {
                    if (cbInterpreterType.SelectedItem == null)
                        hianyzoAdat = "Kérem válasszon értelmező tipust!";
                    if (string.IsNullOrEmpty(tbIPCim.Text))
                        hianyzoAdat = "Kérem adjon meg IP címet!";
                }
            }

            // On a failed check the dialog stays open and the repository is not called.
            if (!string.IsNullOrEmpty(hianyzoAdat))
            {
                MessageBoxWindow.Show(hianyzoAdat, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            #endregion                
            else if (IsEditing)
            {
                try
                {
                    // Only the fields of the active channel kind are overwritten; values stored
                    // for the other kind stay on the entity.
                    if (Entity.Tipus == CsatornaTipus.SorosPort)
                    {
                        Entity.SorosPortNev = cbSorosPortNev.Text;
                        // For serial channels the display name is just the port name.
                        Entity.Nev = Entity.SorosPortNev;
                        Entity.SorosPortSebesseg = int.Parse(((ComboBoxItem)cbSorosPortSebesseg.SelectedItem).Content.ToString());
                    }
                    else
                    {
                        Entity.IPCim = tbIPCim.Text;
                        Entity.IPPort = ((int)nbIPPort.Value);
                        Entity.KulsoPort = (int)nbKulsoPort.Value;
                        // For example, IPCim "gateway" with ports 5000 and 6000 gives "IP:
                        // gateway, Port: 5000, Külső Port: 6000".
                        Entity.Nev = string.Format("IP: {0}, Port: {1}, Külső Port: {2}", Entity.IPCim, Entity.IPPort, Entity.KulsoPort);
                    }

                    // Index 0 and index 1 map to the interpreter types in the same order onLoaded
                    // uses. Validation has already required a selection.
                    if (cbInterpreterType.SelectedIndex == 0)
                        Entity.ErtelmezoTipus = InterpreterTypes.SLDAXE;
                    else if (cbInterpreterType.SelectedIndex == 1)
                        Entity.ErtelmezoTipus = InterpreterTypes.SL2DAXE;

                    // The original copy is passed together with the edited entity, as
                    // CsatornaFrissites takes both.
                    FrissitesAsync(OriginalEntity, Entity);

                    // The result is read from _r, which holds whatever response was stored last.
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        // The dialog stays open because DialogResult is not set on this path.
                        e.Handled = false;
                    }
                    else
                    {
                        // The log entry records the channel Id and the current user's Id.
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                            string.Format("{0} mentese. Id: {1}, FelhasznaloID: {2}",
                            WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));
                        // Setting DialogResult closes the dialog and returns true to the code that
                        // showed it.
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
            }
            else //új felvétele
            {
                try
                {
                    // The new-record path repeats the field copying of the edit path, so the two
                    // must be kept in step when fields change.
                    if (Entity.Tipus == CsatornaTipus.SorosPort)
                    {
                        Entity.SorosPortNev = cbSorosPortNev.Text;
                        Entity.Nev = Entity.SorosPortNev;
                        Entity.SorosPortSebesseg = int.Parse(((ComboBoxItem)cbSorosPortSebesseg.SelectedItem).Content.ToString());
                    }
                    else
                    {
                        Entity.IPCim = tbIPCim.Text;
                        Entity.IPPort = (int)nbIPPort.Value;
                        Entity.KulsoPort = (int)nbKulsoPort.Value;
                        Entity.Nev = string.Format("IP: {0}, Port: {1}, Külső Port: {2}", Entity.IPCim, Entity.IPPort, Entity.KulsoPort);
                    }

                    if (cbInterpreterType.SelectedIndex == 0)
                        Entity.ErtelmezoTipus = InterpreterTypes.SLDAXE;
                    else if (cbInterpreterType.SelectedIndex == 1)
                        Entity.ErtelmezoTipus = InterpreterTypes.SL2DAXE;

                    // The insert runs through CsatornaRegistracio, and the new key comes back in
                    // the response.
                    MentesAsync(Entity);

                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // The response Id is cast to int and written back so the caller gets the
                        // stored key with the entity.
                        Entity.Id = (int)_r.Id;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                            string.Format("{0} felvetele. Tipus: {1}", WINDOW_NAME, Entity.Tipus));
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

        /// <summary>
        /// Mégsem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with false. Entity may already have been changed by an earlier
            // save that was rejected or failed.
            DialogResult = false;
        }

        /// <summary>
        /// Törlés
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            // Answering No leaves the entity and the database untouched.
            MessageBoxResult res = MessageBoxWindow.Show("Biztos törölni szeretné az csatornát?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (res == MessageBoxResult.Yes)
            {
                try
                {
                    // Unlike save and update, this runs on the UI thread and replaces _r directly
                    // with its response.
                    _r = _repoCsatorna.CsatornaTorles(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // This flag lets the caller tell a delete from a save, since both end the
                        // dialog with DialogResult true.
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                        string.Format("{0} törlése. Id: {1}, FelhasznaloID: {2}",
                        WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));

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
        /// Csatorna típus kiválasztása
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbTipus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 shows the serial group; 1 and 2 show the TCP/IP group. Any other index,
            // including -1 for no selection, leaves visibility as it was.
            ComboBox cb = (sender as ComboBox);
            switch (cb.SelectedIndex)
            {
                case 0: //SorosPort
                    gSorosPort.Visibility = Visibility.Visible;
                    gTCPIP.Visibility = Visibility.Collapsed;
                    break;
                case 1: //TCP/IP
                case 2: //Fix TCP/IP
                    gSorosPort.Visibility = Visibility.Collapsed;
                    gTCPIP.Visibility = Visibility.Visible;
                    break;
            }
        }

        #endregion

        #region Adatbázis

        #region Db Mentés

        /// <summary>
        /// Delegate a Mentés metódushoz
        /// </summary>
        public delegate EntityDBOperationResponse MentesDelegate(DBCsatorna rekord);

        private void MentesAsync(DBCsatorna rekord)
        {
            // The repository method is bound as a delegate. BeginInvoke runs it on a thread-pool
            // thread and passes the delegate itself as state, so the callback can call EndInvoke
            // on it.
            MentesDelegate driver = _repoCsatorna.CsatornaRegisztracio;
            driver.BeginInvoke(rekord, new AsyncCallback(MentesCallbackMethod), driver);
            // The progress bar is shown after the work has been queued; the callback closes it in
            // its finally block.
            Program.ShowProgressBar(string.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on a thread-pool thread once the repository call has completed.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object state)
            {
                try
                {
                    IAsyncResult asyncResult = (IAsyncResult)state;
                    MentesDelegate driver = (MentesDelegate)asyncResult.AsyncState;
                    // EndInvoke returns the response or rethrows the repository's exception; if it
                    // throws, _r keeps its previous value and the error is only logged.
                    _r = driver.EndInvoke(asyncResult);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "MentesCallbackMethod", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    // Closed on every outcome, which pairs it with the ShowProgressBar call in
                    // MentesAsync.
                    Program.CloseProgressBar();
                }
            };
            // Send blocks the pool thread until the UI thread has run the callback, so _r and the
            // progress bar are only touched on the UI thread.
            _context.Send(callback, ar);
        }

        #endregion

        #region Db Frissitesés

        /// <summary>
        /// Delegate a Frissítés metódushoz
        /// </summary>
        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBCsatorna originalRekord, DBCsatorna rekord);

        private void FrissitesAsync(DBCsatorna originalRekord, DBCsatorna rekord)
        {
            // Uses the same pattern as MentesAsync, but CsatornaFrissites takes the original and
            // the edited record.
            AsyncFrissitesDelegate driver = _repoCsatorna.CsatornaFrissites;
            driver.BeginInvoke(originalRekord, rekord, new AsyncCallback(FrissitesCallbackMethod), driver);
            Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object state)
            {
                try
                {
                    IAsyncResult asyncResult = (IAsyncResult)state;
                    AsyncFrissitesDelegate driver = (AsyncFrissitesDelegate)asyncResult.AsyncState;
                    // If EndInvoke rethrows the repository's exception, _r keeps its previous
                    // value.
                    _r = driver.EndInvoke(asyncResult);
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
            // Marshals the result handling to the UI thread synchronously, just like
            // MentesCallbackMethod.
            _context.Send(callback, ar);
        }

        #endregion

        #endregion
    }
}
