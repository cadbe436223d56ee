/*
 * A dialog for creating or editing a device record that has a name, a phone number, a channel and
 * an optional parent device. The constructor sets up shared state, and onLoaded fills the channel
 * list and, when editing, preselects the stored values. save_OnClick validates the input,
 * normalises the phone number and maps the channel choice onto the entity. It then starts a
 * repository update or insert through a delegate's BeginInvoke. The callback sends EndInvoke's
 * response back to the captured SynchronizationContext, where it is stored in _r. Deletion calls
 * the repository synchronously from its button handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditEszkozSMSKuldo
    {
        /// <summary>
        /// Used as the log source and inserted into every progress and error message.
        /// </summary>
        private const string WINDOW_NAME = "Eszköz";

        /// <summary>
        /// Set only by the public constructor; it picks the update path or the insert path in
        /// save_OnClick and the extra loading in onLoaded.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Holds the latest repository response: the save and update callbacks write it, and the
        /// delete handler assigns it directly.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// The context of the thread that built the window; all three callbacks marshal their work
        /// through it with Send.
        /// </summary>
        private SynchronizationContext _context;
        protected EszkozRepository _repoEszkoz;

        /// <summary>
        /// Runs before the public constructor through this(), so InitializeComponent happens after
        /// this setup.
        /// </summary>
        private WindowEditEszkozSMSKuldo()
        {
            // DesiredWidth and DesiredHeight must be assigned before InitSize, which runs right
            // after them.
            DesiredWidth = 620;
            DesiredHeight = 387;
            InitSize();

            // The window must be constructed on the UI thread, or the callbacks would marshal to
            // some other context (or to null).
            _context = SynchronizationContext.Current;
            
            Loaded += onLoaded;
            Closed += WindowEditEszkoz_Closed;

            // Starts as an empty device; callers can replace it with the pre-edit copy, which
            // FrissitesAsync passes to the repository alongside Entity.
            OriginalEntity = new DBDevice();

            // Gives each window its own dictionary, because the default value in
            // CsatornakProperty's metadata is a single instance shared by every window.
            Csatornak = new ObservableDictionary<int, DBCsatorna>();
            // A snapshot of the cached devices, offered as parent candidates; when editing,
            // _lekerdezes removes the entity's own children from it.
            OsszesEszkoz = new ObservableCollection<DBDevice>(DataSources.Instance.Eszkozok.Values);

            // Starts in the communication-error state, so any check of _r.Error before a
            // repository reply arrives sees that state rather than a success.
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();

            this._repoEszkoz = new EszkozRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// isEditing is fixed for the window's lifetime and also chooses the title text.
        /// </summary>
        public WindowEditEszkozSMSKuldo(bool isEditing) : this()
        {
            this._isEditing = isEditing;
            InitializeComponent();
            if (IsEditing) Title = "Eszköz adatainak szerkesztése";
            else Title = "Új eszköz felvétele";
        }

        #region Properties

        /// <summary>
        /// Entity defaults to null, and onLoaded and save_OnClick dereference it, so the caller
        /// must set it before the window is shown.
        /// </summary>
        public static readonly DependencyProperty EntityProperty =
            DependencyProperty.Register("Entity", typeof(DBDevice), typeof(WindowEditEszkozSMSKuldo), new PropertyMetadata(null));

        public DBDevice Entity
        {
            get { return (DBDevice)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        public static readonly DependencyProperty CsatornakProperty =
            DependencyProperty.Register("Csatornak", typeof(ObservableDictionary<int, DBCsatorna>), typeof(WindowEditEszkozSMSKuldo),
            new PropertyMetadata(new ObservableDictionary<int, DBCsatorna>()));

        public ObservableDictionary<int, DBCsatorna> Csatornak
        {
            get { return (ObservableDictionary<int, DBCsatorna>)GetValue(CsatornakProperty); }
            set { SetValue(CsatornakProperty, value); }
        }

        /// <summary>
        /// Never read by this window except when it is passed as the first argument of the update
        /// call.
        /// </summary>
        public DBDevice OriginalEntity { get; set; }

        public ObservableCollection<DBDevice> OsszesEszkoz { get; private set; }
        public bool IsEditing { get { return _isEditing; } }

        #endregion Properties

        #region Events

        /// <summary>
        /// Fills the channel dictionary and, in edit mode, restores the saved channel and parent
        /// selection before starting the child-device query.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing first makes the setup run only once, even if Loaded fires again.
            Loaded -= onLoaded;

            try
            {
                // Requires Entity.EszkozTipus to be set; a null there lands in the catch block,
                // which closes the window.
                Title += String.Format(" - {0}", Entity.EszkozTipus.Nev);

                foreach (DBCsatorna csatorna in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
                {
                    // The RENDSZER channel is never offered; every other channel is keyed by its
                    // Id.
                    if (csatorna.Id == DBCsatorna.RENDSZER.Id)
                        continue;

                    Csatornak.Add(csatorna.Id, csatorna);
                }

                if (IsEditing)
                {
                    // Searches the provider's list again rather than Csatornak, stopping at the
                    // first channel whose Id equals the entity's.
                    foreach (DBCsatorna csatorna in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
                    {
                        if (csatorna.Id == Entity.Csatorna.Id)
                        {
                            cbCsatorna.SelectedItem = csatorna;
                            break;
                        }
                    }

                    // A non-zero ApaId means the device hangs under a parent; the first channel
                    // entry is selected and the parent is then looked up in OsszesEszkoz by Id.
                    if (Entity.ApaId != 0)
                    {
                        cbCsatorna.SelectedIndex = 0;
                        foreach (DBDevice device in OsszesEszkoz)
                        {
                            if (device.Id == Entity.ApaId)
                            {
                                cbEszkoz.SelectedItem = device;
                                break;
                            }
                        }
                    }

                    // Runs in the background and returns at once, leaving the progress bar open
                    // until _lekerdezes's UI-thread block closes it.
                    LekerdezesAsync(Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "onLoaded",
                    string.Format("Hiba az {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        /// <summary>
        /// Detaches both handlers so the closed window no longer reacts to channel selection
        /// changes.
        /// </summary>
        private void WindowEditEszkoz_Closed(object sender, EventArgs e)
        {
            Closed -= WindowEditEszkoz_Closed;
            cbCsatorna.SelectionChanged -= cbCsatorna_SelectionChanged;
        }

        #endregion Events

        #region Button Methods

        /// <summary>
        /// Validates, normalises and stores the device, then sets DialogResult to true when _r
        /// reports no error.
        /// </summary>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the first failing check is reported. For example, with an empty name and an
                // empty phone only the name message appears.
                String hibak = null;
                if (String.IsNullOrEmpty(tbNev.Text))
                    hibak = "Kérem írjon be eszköz nevet!";
                else if (String.IsNullOrEmpty(Entity.Telefonszam))
                    hibak = "Kérem írja be az eszköz telefonszámát!";
                else if (Entity.Telefonszam.Length > 32)
                    hibak = "A telefonszám nem lehet hosszabb mint 32 karakter!";
                else if (cbCsatorna.SelectedItem == null)
                    hibak = "Kérem válasszon csatornát!";
                else if ((cbCsatorna.SelectedItem as DBCsatorna).Id == DBCsatorna.ESZKOZ.Id)
                {
                    if (cbEszkoz.SelectedItem == null)
                        hibak = "Kérem válasszon eszközt!";
                }

                if (!String.IsNullOrEmpty(hibak))
                {
                    MessageBoxWindow.Show(hibak, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Strips backslashes, hyphens and spaces, so "+36 30-123 4567" becomes
                // "+36301234567"; the 32-character limit was checked before this stripping.
                Entity.Telefonszam = Entity.Telefonszam.Replace("\\","");
                Entity.Telefonszam = Entity.Telefonszam.Replace("-", "");
                Entity.Telefonszam = Entity.Telefonszam.Replace(" ", "");

                if (IsEditing)
                {
                    try
                    {
                        // A copy is taken so the entity does not share the channel object shown in
                        // the combo box.
                        DBCsatorna csatorna = ((DBCsatorna) cbCsatorna.SelectedItem).Copy();
                        // With the ESZKOZ channel, the entity keeps its channel object with Id
                        // reset to 0 and records the selected device as parent; any other channel
                        // replaces the channel and clears ApaId to 0.
                        if (csatorna.Id == DBCsatorna.ESZKOZ.Id)
                        {
                            DBDevice device = (DBDevice)(cbEszkoz.SelectedItem);

                            Entity.Csatorna.Id = 0;
                            Entity.ApaId = device.Id;
                        }
                        else
                        {
                            Entity.Csatorna = csatorna;
                            Entity.ApaId = 0;
                        }

                        // Starts the repository update on a worker thread; FrissitesCallbackMethod
                        // later stores the response in _r.
                        FrissitesAsync(OriginalEntity, Entity);

                        // An Error above zero counts as failure: its Message is shown and the
                        // dialog stays open.
                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                                              MessageBoxImage.Error);
                            e.Handled = false;
                        }
                        else
                        {
                            Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                                                  String.Format("{0} mentese. Nev: {1}, FelhasznaloID: {2}",
                                                                WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                            DialogResult = true;
                        }
                    }
                    catch (Exception exception)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(exception, "mentes_OnClick",
                                                          String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
                    }
                }
                else
                {
                    try
                    {
                        DBCsatorna csatorna = ((DBCsatorna) cbCsatorna.SelectedItem).Copy();
                        if (csatorna.Id == DBCsatorna.ESZKOZ.Id)
                        {
                            DBDevice device = (DBDevice)(cbEszkoz.SelectedItem);

                            Entity.Csatorna.Id = 0;
                            Entity.ApaId = device.Id;
                        }
                        else
                        {
                            Entity.Csatorna = csatorna;
                            Entity.ApaId = 0;
                        }

                        // The insert goes ahead only when this count is 0; any other count shows
                        // the message that an SMS sender device is already registered.
                        int db = new EszkozRepository(DataSources.Instance.CreateRepositoryInfo()).EszkozTipusDarabLekerdezes(22);
                        if (db == 0)
                        {
                            MentesAsync(Entity);

                            if (_r.Error > 0)
                            {
                                MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                                                  MessageBoxImage.Error);
                                e.Handled = false;
                            }
                            else
                            {
                                // On success the response's Id becomes the new entity's Id, cast
                                // to uint.
                                Entity.Id = (uint)_r.Id;
                                Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                                                      String.Format("{0} felvetele. Nev: {1}, FelhasznaloID: {2}",
                                                                    WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                                DialogResult = true;
                            }
                        }
                        else
                        {
                            MessageBoxWindow.Show("Már van felvéve SMS küldő eszköz a rendszerbe!", Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                                                  MessageBoxImage.Error);
                            e.Handled = false;
                        }

                    }
                    catch (Exception exception)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(exception, "mentes_OnClick",
                                                          String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
                    }
                }
            }
            catch (Exception exception)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(exception, "mentes_OnClick",
                                                  String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Closes the dialog with a false result, without saving anything.
        /// </summary>
        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the user answers Yes.
            MessageBoxResult mbr = MessageBoxWindow.Show("Biztos törölni szeretné az eszközt?",
                                                         Program.ProgramName + " - Törlés megerősítés",
                                                         MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (mbr == MessageBoxResult.Yes)
            {
                try
                {
                    // Runs synchronously on the UI thread, unlike save and update, and replaces _r
                    // directly.
                    _r = _repoEszkoz.EszkozTorles(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                                              MessageBoxImage.Error);
                        e.Handled = false;

                    }
                    else
                    {
                        // Sets the flag on the entity so that the caller, which gets DialogResult
                        // true, can tell a deletion from a save.
                        Entity.IsDeleted = true;

                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                                              String.Format("{0} törlése. Felhasznalo: {1}; FelhasznaloID: {2}",
                                                            WINDOW_NAME, Entity.ToString(), DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception exception)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exception, "delete_OnClick",
                                                      String.Format("Hiba az {0} törlésekor!", WINDOW_NAME));
                }
            }
        }

        /// <summary>
        /// Shows the parent-device panel only while the ESZKOZ channel is selected; it is hidden,
        /// not collapsed, so the layout keeps its space.
        /// </summary>
        private void cbCsatorna_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DBCsatorna csatorna = cbCsatorna.SelectedItem as DBCsatorna;

            if (csatorna.Id == DBCsatorna.ESZKOZ.Id)
            {
                gEszkozok.Visibility = Visibility.Visible;
            }
            else
            {
                gEszkozok.Visibility = Visibility.Hidden;
            }
        }

        #endregion Button Methods

        #region Methods

        /// <summary>
        /// Runs EszkozRegisztracio through the delegate's BeginInvoke and opens a progress bar that
        /// the callback closes.
        /// </summary>
        private void MentesAsync(DBDevice eszkoz)
        {
            AsyncMentesDelegate del = _repoEszkoz.EszkozRegisztracio;
            // The delegate itself is passed as the async state so the callback can call EndInvoke
            // on the same instance.
            del.BeginInvoke(eszkoz, MentesCallbackMethod, del);
            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false);
        }
        //Call Back
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBDevice eszkoz);
        /// <summary>
        /// Runs on the worker thread when the insert finishes and hands EndInvoke to the UI
        /// context.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = delegate(Object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncMentesDelegate del = (AsyncMentesDelegate)result.AsyncState;
                    // EndInvoke rethrows any exception thrown by the repository; it is only
                    // logged, and _r then keeps its previous value.
                    _r = del.EndInvoke(result);
                }
                catch (Exception exception)
                {
                    Program.LogException(exception, "MentesCallbackMethod",
                                         String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    // Runs whether the call succeeded or failed, so the progress bar opened in
                    // MentesAsync always closes.
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the UI thread has run the block, so _r is
            // written on the UI thread.
            _context.Send(method, ar);
        }

        /// <summary>
        /// Same pattern as MentesAsync, calling EszkozFrissites with the original and the edited
        /// entity.
        /// </summary>
        private void FrissitesAsync(DBDevice originalEszkoz, DBDevice eszkoz)
        {
            AsyncEszkozFrissitesDelegate del = _repoEszkoz.EszkozFrissites;
            del.BeginInvoke(originalEszkoz, eszkoz, FrissitesCallbackMethod, del);
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false);
        }
        //Call Back
        public delegate EntityDBOperationResponse AsyncEszkozFrissitesDelegate(DBDevice originalEszkoz, DBDevice eszkoz);
        /// <summary>
        /// The update counterpart of MentesCallbackMethod; it stores EndInvoke's response in _r on
        /// the UI thread.
        /// </summary>
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = delegate(Object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncEszkozFrissitesDelegate del = (AsyncEszkozFrissitesDelegate)result.AsyncState;
                    _r = del.EndInvoke(result);
                }
                catch (Exception exception)
                {
                    Program.LogException(exception, "FrissitesCallbackMethod",
                                         String.Format("Hiba az {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            _context.Send(method, ar);
        }


        /// <summary>
        /// Runs _lekerdezes on a worker thread; only an error while starting it is caught here.
        /// </summary>
        private void LekerdezesAsync(DBDevice entity)
        {
            try
            {
                AsyncLekerdezesDelegate del = _lekerdezes;
                del.BeginInvoke(entity, LekerdezesCallbackMethod, del);
                Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false);
            }
            catch (Exception exception)
            {
                Program.LogExceptionAndMessageBox(exception, "FrissitesAsync",
                                                  String.Format(
                                                      "Hiba az {0} alá tartozó eszközök lekérdezésekor!",
                                                      WINDOW_NAME));
            }
        }

        public delegate void AsyncLekerdezesDelegate(DBDevice entity);

        /// <summary>
        /// Completes the background query by calling EndInvoke on the UI context; the IAsyncResult
        /// is taken from the closure, not from the Send argument.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = delegate(Object o)
            {
                AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)ar.AsyncState;
                del.EndInvoke(ar);
            };

            _context.Send(method, null);
        }

        /// <summary>
        /// Runs on a worker thread: it fetches the child device ids there, then does the UI work
        /// through _context.
        /// </summary>
        private void _lekerdezes(DBDevice ent)
        {
            List<uint> gyerekek = new List<uint>();
            Exception hiba = null;
            try
            {
                // A failure is captured instead of thrown so it can be reported on the UI thread
                // below.
                gyerekek = _repoEszkoz.EszkozGyerekLekerdezes(ent.Id);
            }
            catch (Exception exception)
            {
                hiba = exception;
            }

            // Runs on the UI thread because OsszesEszkoz is changed here; it also closes the
            // progress bar opened by LekerdezesAsync.
            SendOrPostCallback method = delegate(Object o)
            {
                try
                {
                    if (hiba != null)
                    {
                        Program.LogExceptionAndMessageBox(hiba, "_lekerdezes",
                                                          String.Format(
                                                             "Hiba az eszköz alá tartozó eszközök lekérdezésekor!"));
                        return;
                    }

                    // Matches are collected first and removed in a second loop, because removing
                    // items while enumerating OsszesEszkoz would throw.
                    List<DBDevice> beallitandok = new List<DBDevice>();
                    foreach (DBDevice device in OsszesEszkoz)
                    {
                        if (gyerekek.Contains(device.Id))
                        {
                            beallitandok.Add(device);
                        }
                    }

                    // For example, with child ids [5, 9], devices 5 and 9 leave OsszesEszkoz, and
                    // ids that match no device are ignored.
                    foreach (DBDevice device in beallitandok)
                    {
                        OsszesEszkoz.Remove(device);
                    }
                }
                catch (Exception exception)
                {
                    Program.LogExceptionAndMessageBox(exception, "_lekerdezes",
                                                      String.Format(
                                                         "Hiba az eszköz alá tartozó eszközök lekérdezésekor!"));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            _context.Send(method, null);
        }
        #endregion Methods
    }
}
