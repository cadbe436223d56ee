/*
 * Edits an existing device record or registers a new one in a dialog, where the user picks a
 * channel or, for the device channel, a parent device. The public constructor's flag fixes edit or
 * create mode. On load the window fills the channel list, and in edit mode it selects the stored
 * channel and parent and starts a background query that drops the device's children from the
 * parent choices. Saving validates the fields, strips separators from the phone number and passes
 * the entity to the repository through a delegate started with BeginInvoke. The save and update
 * callbacks return to the SynchronizationContext captured in the constructor, store the response
 * in _r and close the progress bar opened when the operation started, while deletion calls the
 * repository directly after a confirmation.
 */
using System.Collections.Generic;
using System.Linq;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for WindowEditEszkozInfopult.xaml
    /// </summary>
    public partial class WindowEditEszkozInfopult
    {
        /// <summary>
        /// Used as the log source and inside the error and progress messages.
        /// </summary>
        private const string WINDOW_NAME = "Eszköz";

        #region Dependency properties
        /// <summary>
        /// The device being edited or created; the caller sets it, and onLoaded and save_OnClick
        /// read and change it directly.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register(
            "Entity", typeof(DBDevice), typeof(WindowEditEszkozInfopult), new PropertyMetadata(null));

        /// <summary>
        /// The default dictionary in this metadata is one instance shared by every window, which is
        /// why the constructor gives each window its own.
        /// </summary>
        public static readonly DependencyProperty CsatornakProperty = DependencyProperty.Register(
            "Csatornak", typeof(ObservableDictionary<int, DBCsatorna>), typeof(WindowEditEszkozInfopult), new PropertyMetadata(new ObservableDictionary<int, DBCsatorna>()));
        #endregion

        #region Privates

        /// <summary>
        /// Set once by the public constructor and exposed read-only through IsEditing.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Holds the latest repository response; save_OnClick and delete_OnClick read its Error and
        /// Message.
        /// </summary>
        private EntityDBOperationResponse _r;

        /// <summary>
        /// Captured on the thread that builds the window; every async callback and the child-device
        /// removal use it to run their work on that thread.
        /// </summary>
        private readonly SynchronizationContext _context;
        /// <summary>
        /// Used for registration, update, deletion and the child-device query; one instance per
        /// window.
        /// </summary>
        protected EszkozRepository _repoEszkoz;
        #endregion
        #region Methods

        #region Constructor

        /// <summary>
        /// Shared setup that runs before the public constructor's body; the desired size is set
        /// before InitSize is called.
        /// </summary>
        private WindowEditEszkozInfopult()
        {
            DesiredWidth = 620;
            DesiredHeight = 387;
            InitSize();

            _context = SynchronizationContext.Current;
            Loaded += new RoutedEventHandler(onLoaded);
            Closed += new EventHandler(WindowEditEszkoz_Closed);

            OriginalEntity = new DBDevice();
            Csatornak = new ObservableDictionary<int, DBCsatorna>();
            // A new collection over the current devices, so removing child devices from it leaves
            // DataSources.Instance.Eszkozok unchanged.
            OsszesEszkoz =
                new ObservableCollection<DBDevice>(DataSources.Instance.Eszkozok.Values);

            // _r starts in the state SetCommunicationError gives it, until a callback or the
            // delete handler replaces it with a repository response.
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();
            _repoEszkoz = new EszkozRepository(DataSources.Instance.CreateRepositoryInfo());
        }
        /// <summary>
        /// The mode is stored before InitializeComponent and the title choice below; onLoaded later
        /// appends the device type name to this title.
        /// </summary>
        public WindowEditEszkozInfopult(bool isEditing)
            : this()
        {
            _isEditing = isEditing;
            InitializeComponent();

            if (IsEditing)
                Title = "Eszköz adatainak szerkesztése";
            else
                Title = "Új eszköz felvétele";

        }

        #endregion

        #region Public properties

        public DBDevice Entity
        {
            get { return (DBDevice)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        public ObservableDictionary<int, DBCsatorna> Csatornak
        {
            get { return (ObservableDictionary<int, DBCsatorna>)GetValue(CsatornakProperty); }
            set { SetValue(CsatornakProperty, value); }
        }

        /// <summary>
        /// Passed together with Entity to EszkozFrissites when an edit is saved; the constructor
        /// starts it as an empty DBDevice.
        /// </summary>
        public DBDevice OriginalEntity { get; set; }
        /// <summary>
        /// Candidate parent devices for cbEszkoz; in edit mode the entity's children are removed
        /// from it after loading.
        /// </summary>
        public ObservableCollection<DBDevice> OsszesEszkoz { get; private set; }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        #endregion

        #region Event handling methods

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The handler removes itself, so this setup runs only on the first load.
            Loaded -= new RoutedEventHandler(onLoaded);
            try
            {
                // Entity and its EszkozTipus must be set before the window loads; otherwise the
                // catch below logs the failure and closes the window.
                Title += string.Format(" - {0}", Entity.EszkozTipus.Nev);

                foreach (DBCsatorna csatorna in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
                {
                    // The system channel is never offered as a choice.
                    if (csatorna.Id == DBCsatorna.RENDSZER.Id)
                        continue;

                    Csatornak.Add(csatorna.Id, csatorna);
                }

                if (IsEditing)
                {
                    // The stored channel is matched by Id against a fresh list from the provider,
                    // and the first match becomes the selection.
                    foreach (DBCsatorna item in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
                    {
                        if (item.Id == Entity.Csatorna.Id)
                        {
                            cbCsatorna.SelectedItem = item;
                            break;
                        }
                    }

                    // A stored parent overrides the channel just selected: the box moves to its
                    // first item, then the parent with the matching Id is selected in cbEszkoz.
                    if (Entity.ApaId != 0)
                    {
                        cbCsatorna.SelectedIndex = 0;

                        foreach (DBDevice eszkoz in OsszesEszkoz)
                        {
                            if (eszkoz.Id == Entity.ApaId)
                            {
                                cbEszkoz.SelectedItem = eszkoz;
                                break;
                            }
                        }
                    }
                    // Only edit mode removes the entity's children from the parent choices.
                    LekerdezesAsync(Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "onLoaded", string.Format(@"Hiba az {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        /// <summary>
        /// Detaches the remaining handlers when the window closes; the Loaded handler has already
        /// detached itself.
        /// </summary>
        private void WindowEditEszkoz_Closed(object sender, EventArgs e)
        {
            Closed -= new EventHandler(WindowEditEszkoz_Closed);

            cbCsatorna.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(cbCsatorna_SelectionChanged);
        }

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string message = null;
                // Checks run in order and the first failing one sets the message; only the device
                // channel also requires a parent device.
                if (string.IsNullOrEmpty(tbNev.Text))
                {
                    message = @"Kérem írjon be eszköz nevet!";
                }
                else if (Entity.Telefonszam.Length > 32)
                {
                    // The 32-character limit applies to the raw text, before separators are
                    // stripped below, so a number with spaces or dashes can be rejected even when
                    // its stripped form would fit.
                    message = @"A telefonszám nem lehet hosszabb mint 32 karakter!";
                }
                else if (cbCsatorna.SelectedItem == null)
                {
                    message = @"Kérem válasszon csatornát!";
                }
                else if ((cbCsatorna.SelectedItem as DBCsatorna).Id == DBCsatorna.ESZKOZ.Id)
                {
                    if (cbEszkoz.SelectedItem == null)
                        message = @"Kérem válasszon eszközt!";
                }

                // Any message means missing or invalid data: it is shown as a warning and nothing
                // is saved.
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBoxWindow.Show(message, @"Hiányzó adat!",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Backslashes, dashes and spaces are removed; for example "06-1 234" becomes
                // "061234".
                Entity.Telefonszam = Entity.Telefonszam.Replace("\\","");
                Entity.Telefonszam = Entity.Telefonszam.Replace("-", "");
                Entity.Telefonszam = Entity.Telefonszam.Replace(" ", "");

                // Both branches set channel and parent the same way; edit mode sends
                // OriginalEntity with Entity to the update, while create mode sends only Entity to
                // registration.
                if (IsEditing)
                {
                    try
                    {
                        // The entity receives the result of Copy() rather than the selected item
                        // itself.
                        DBCsatorna csatorna = ((DBCsatorna)cbCsatorna.SelectedItem).Copy();
                        if (csatorna.Id == DBCsatorna.ESZKOZ.Id)
                        {
                            DBDevice eszkoz = (DBDevice)cbEszkoz.SelectedItem;
                            // With the device channel, the channel id is zeroed and ApaId points
                            // at the chosen parent; any other channel is stored and ApaId is
                            // cleared, so a record carries either a parent or a channel.
                            Entity.Csatorna.Id = 0;
                            Entity.ApaId = eszkoz.Id;
                        }
                        else
                        {
                            Entity.Csatorna = csatorna;
                            Entity.ApaId = 0;
                        }
                        FrissitesAsync(OriginalEntity, Entity);
                        // An Error above zero is shown and the dialog stays open; otherwise the
                        // save is logged with the current user's id and the dialog closes with
                        // true.
                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + @" - Hiba",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            e.Handled = false;
                        }
                        else
                        {
                            Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                                String.Format(@"{0} mentese. Nev: {1}, FelhasznaloID: {2}", WINDOW_NAME, Entity.Nev,
                                    DataSources.Instance.Felhasznalo.Id));
                            DialogResult = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                            String.Format(@"Hiba az {0} mentésekor!", WINDOW_NAME));
                    }
                }
                else
                {
                    try
                    {
                        DBCsatorna csatorna = ((DBCsatorna)cbCsatorna.SelectedItem).Copy();
                        if (csatorna.Id == DBCsatorna.ESZKOZ.Id)
                        {
                            DBDevice eszkoz = (DBDevice)cbEszkoz.SelectedItem;
                            Entity.Csatorna.Id = 0;
                            Entity.ApaId = eszkoz.Id;
                        }
                        else
                        {
                            Entity.Csatorna = csatorna;
                            Entity.ApaId = 0;
                        }

                        MentesAsync(Entity);

                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + @" - Hiba",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            e.Handled = false;
                        }
                        else
                        {
                            // The response Id becomes the new device's Id, cast to uint.
                            Entity.Id = (uint)_r.Id;
                            Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                                String.Format(@"{0} felvetele. Nev: {1}, FelhasznaloID: {2}", WINDOW_NAME, Entity.Nev,
                                    DataSources.Instance.Felhasznalo.Id));
                            DialogResult = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                            String.Format(@"Hiba az {0} mentésekor!", WINDOW_NAME));
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers validation and phone normalization, for example a null
                // Telefonszam failing on Length.
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                    String.Format(@"Hiba az {0} mentésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Setting DialogResult closes the dialog with false.
        /// </summary>
        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult eredmeny = MessageBoxWindow.Show(@"Biztos törölni szeretné az eszközt?",
                Program.ProgramName + @" - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);

            // Nothing is deleted unless the user answers Yes.
            if (eredmeny == MessageBoxResult.Yes)
            {
                try
                {
                    // Unlike saving, deletion runs on the UI thread and assigns its response
                    // straight to _r.
                    _r = _repoEszkoz.EszkozTorles(Entity);

                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + @" - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // On success the in-memory entity is flagged IsDeleted, the deletion is
                        // logged with the user's id and the dialog returns true.
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                            String.Format(@"{0} törlése. Felhasznalo: {1}; FelhasznaloID: {2}", WINDOW_NAME,
                                Entity.ToString(), DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "delete_OnClick",
                        String.Format(@"Hiba az {0} törlésekor!", WINDOW_NAME));
                }
            }

        }

        /// <summary>
        /// The parent-device grid is visible only while the device channel is selected, matching
        /// the parent check in save_OnClick.
        /// </summary>
        private void cbCsatorna_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DBCsatorna csatorna = cbCsatorna.SelectedItem as DBCsatorna;
            if (csatorna.Id == DBCsatorna.ESZKOZ.Id)
            {
                gEszkozok.Visibility = Visibility.Visible;
            }
            else
            {
                gEszkozok.Visibility = Visibility.Collapsed;
            }

        }

        #endregion

        #region async mentes

        /// <summary>
        /// Matches EszkozRegisztracio so it can be started with BeginInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBDevice eszkoz);

        private void MentesAsync(DBDevice eszkoz)
        {
            var worker = new AsyncMentesDelegate(_repoEszkoz.EszkozRegisztracio);
            // The delegate is passed as the async state so the callback can take it from
            // AsyncState and call EndInvoke; BeginInvoke runs the registration on a thread-pool
            // thread.
            worker.BeginInvoke(eszkoz, new AsyncCallback(MentesCallbackMethod), worker);
            // The progress bar opens after the work has started; MentesCallbackMethod closes it.
            Program.ShowProgressBar(String.Format(@"{0} mentése...", WINDOW_NAME), 100, false, @"Kérem várjon");
        }

        private void MentesCallbackMethod(IAsyncResult ar)
        {
            // The callback runs on the worker thread, so Send hands the work to the captured UI
            // context and waits for it; EndInvoke returns the response or rethrows the worker's
            // exception, which is only logged here.
            _context.Send(o =>
            {
                try
                {
                    var ret = (IAsyncResult)o;
                    var del = (AsyncMentesDelegate)ret.AsyncState;
                    _r = del.EndInvoke((IAsyncResult) o);
                }
                catch (Exception exception)
                {
                    Program.LogException(exception, @"MentesCallbackMethod",
                        String.Format(@"Hiba az {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    // The bar opened by MentesAsync is closed whether or not EndInvoke throws.
                    Program.CloseProgressBar();
                }
            }, ar);
        }

        #endregion

        #region async frissítés

        /// <summary>
        /// Matches EszkozFrissites, which takes the original and the edited device.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncEszkozFrissitesDelegate(DBDevice originalEszkoz, DBDevice eszkoz);

        private void FrissitesAsync(DBDevice originalEszkoz, DBDevice eszkoz)
        {
            var worker = new AsyncEszkozFrissitesDelegate(_repoEszkoz.EszkozFrissites);
            worker.BeginInvoke(originalEszkoz, eszkoz, new AsyncCallback(FrissitesCallbackMethod), worker);
            Program.ShowProgressBar(String.Format(@"{0} frissítése...", WINDOW_NAME), 100, false, @"Kérem várjon");
        }

        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            _context.Send(o =>
            {
                try
                {
                    var ret = (IAsyncResult)o;
                    var del = (AsyncEszkozFrissitesDelegate)ret.AsyncState;
                    // Same pattern as MentesCallbackMethod: the update response replaces _r, and a
                    // failure is logged without a message box.
                    _r = del.EndInvoke((IAsyncResult)o);
                }
                catch (Exception exception)
                {
                    Program.LogException(exception, @"FrissitesCallbackMethod",
                        String.Format(@"Hiba az {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            }, ar);
        }

        #endregion

        #region async lekérdezsés
        /// <summary>
        /// Wraps _lekerdezes, which returns nothing, so the callback only checks for exceptions.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate(DBDevice entity);

        private void LekerdezesAsync(DBDevice entity)
        {
            var worker = new AsyncLekerdezesDelegate(_lekerdezes);
            worker.BeginInvoke(entity, new AsyncCallback(LekerdezesCallbackMethod), worker);
            // Shown with the same text as the update progress bar.
            Program.ShowProgressBar(String.Format(@"{0} frissítése...", WINDOW_NAME), 100, false, @"Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            _context.Send(o =>
            {
                try
                {
                    var ret = (IAsyncResult)o;
                    // Unlike the other callbacks, ar is read from the closure and Send gets null
                    // as its state; EndInvoke rethrows any exception _lekerdezes let escape.
                    var del = (AsyncLekerdezesDelegate)ar.AsyncState;
                    del.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, @"LekerdezesCallbackMethod",
                                String.Format(@"Hiba az eszköz alá tartozó eszközök lekérdezésekor!"));
                    Program.CloseProgressBar();
                }
            }, null);
        }
        private void _lekerdezes(DBDevice ent)
        {           
            // Runs on the worker thread started by LekerdezesAsync; an exception from this query
            // reaches LekerdezesCallbackMethod through EndInvoke.
            List<uint> gyerekek = _repoEszkoz.EszkozGyerekLekerdezes(ent.Id);

            // OsszesEszkoz is changed only through the captured UI context.
            _context.Send(o =>
            {
                try
                {
                    // Matches are collected first and removed in a second loop, because removing
                    // from the collection while enumerating it throws; for example, child ids 5
                    // and 9 remove devices 5 and 9 from the parent choices.
                    List<DBDevice> remove = new List<DBDevice>();
                    foreach (DBDevice device in OsszesEszkoz)
                    {
                        if (gyerekek.Contains(device.Id))
                        {
                            remove.Add(device);
                        }
                    }

                    foreach (DBDevice device in remove)
                    {
                        OsszesEszkoz.Remove(device);
                    }
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, @"_lekerdezes",
                                String.Format(@"Hiba az eszköz alá tartozó eszközök lekérdezésekor!"));
                }
                finally
                {
                    // This closes the progress bar that LekerdezesAsync opened.
                    // LekerdezesCallbackMethod closes it only when the query throws.
                    Program.CloseProgressBar();
                }
            }, null);
        }

        #endregion

        #endregion
    }
}
