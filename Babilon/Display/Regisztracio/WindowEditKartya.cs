/*
 * Provides a WPF dialog that creates a new card record or edits an existing one: its number,
 * optional PIN, owning person, card group, card standard and per-device access rights. The public
 * constructor fixes the mode, and the Loaded handler fills the controls from OriginalEntity or
 * Entity, builds and filters the rights list, and subscribes to the RFID reader so a presented
 * card can fill the number box. Saving validates the form, copies the control values into Entity
 * and hands it to KartyaRepository through a delegate started with BeginInvoke. Each completion
 * callback marshals back through the captured synchronization context to store the result in _r
 * and close the progress bar. The file also holds a value converter that shows a decimal card
 * number as hexadecimal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditKartya
    {
        /// <summary>
        /// Backing store for Entity, the working copy that the form edits and saves. It is
        /// registered without metadata, so Entity is null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty EntityProperty =
            DependencyProperty.Register("Entity", typeof(DBKartya), typeof(WindowEditKartya));

        /// <summary>
        /// The three delegate types give the repository calls and the query a fixed signature, so
        /// that they can be started with BeginInvoke and completed with EndInvoke in the callbacks
        /// below.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBKartya rekord);
        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBKartya originalRekord, DBKartya rekord);
        public delegate void AsyncLekerdezesDelegate(DBKartya rekord);

        private const string WINDOW_NAME = "kártya";
        /// <summary>
        /// Set only by the public constructor. It picks between edit mode (update OriginalEntity
        /// against Entity) and new mode (register Entity) in both onLoaded and save_OnClick.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Filled once from the values of DBKartya.GetKartyaSzabvanyList(). It is searched by Tipus
        /// to preselect the entity's standard on load.
        /// </summary>
        private List<EnumEntity> _kartyaSzabvanyok;
        /// <summary>
        /// Last repository response. It starts as a communication error, is replaced by the save
        /// and update callbacks or by the delete call, and its Error, Message and Id fields drive
        /// the result handling in save_OnClick and delete_OnClick.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// Captured in the constructor so that the async callbacks, which run on a worker thread,
        /// can send their work back to the thread that created the window.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Loaded from program settings in onLoaded. When false, the rights list and the select-all
        /// box are disabled and a warning label is shown.
        /// </summary>
        private bool _isKartyankentiJogAllitas = false;

        protected KartyaRepository _repoKartya;

        /// <summary>
        /// Default constructor
        /// </summary>
        private WindowEditKartya()
        {
            // The desired size must be set before InitSize applies it.
            this.DesiredWidth = 720;
            this.DesiredHeight = 670;
            this.InitSize();

            _kartyaSzabvanyok = DBKartya.GetKartyaSzabvanyList().Values.ToList();
            _context = SynchronizationContext.Current;

            this.Loaded += onLoaded;
            this.Closing += WindowEditKartya_Closing;

            // A placeholder only. Edit mode reads its JogList, Szam and related fields on load, so
            // the caller replaces it with the record being edited.
            this.OriginalEntity = new DBKartya();

            _r = new EntityDBOperationResponse();
            // Until a repository call stores its response, _r reports a communication error, so an
            // unfinished or failed call is not read as success.
            _r.SetCommunicationError();

            _repoKartya = new KartyaRepository(DataSources.Instance.CreateRepositoryInfo());

        }

        /// <summary>
        /// Constructor setting the mode of the window
        /// </summary>
        /// <param name="isEditing">Is the window in editing mode or new entity mode</param>
        public WindowEditKartya(bool isEditing)
            : this()
        {
            _isEditing = isEditing;

            // InitializeComponent has to run before the tree view items below can be wired,
            // because it creates the named controls.
            InitializeComponent();

            // Selecting an item in the side tree view switches the matching tab, so the tree view
            // acts as the tab navigation.
            tviAltalanos.Selected += new RoutedEventHandler(tviAltalanos_Selected);
            tviEszkozJog.Selected += new RoutedEventHandler(tviEszkozJog_Selected);

            if (this.IsEditing)
                this.Title = "Kártya adatainak szerkesztése";
            else
                this.Title = "Új kártya felvétele";
        }

        #region Properties
        public DBKartya Entity
        {
            get { return (DBKartya)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }
        public DBKartya OriginalEntity { get; set; }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        public List<EnumEntity> KartyaSzabvanyok
        {
            get { return _kartyaSzabvanyok; }
        }

        #endregion

        /// <summary>
        /// Replaces the person list with all persons from the provider and selects the one whose Id
        /// matches. Matching is by Id, not by reference, because the list holds the provider's own
        /// instances. If no Id matches, the selection is left unchanged.
        /// </summary>
        public void SetVendeg(DBVendeg vendeg)
        {
            cbVendeg.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().OC;
            foreach (DBVendeg baseVendeg in cbVendeg.Items)
            {
                if (baseVendeg.Id == vendeg.Id)
                {
                    cbVendeg.SelectedItem = baseVendeg;
                    break;
                }
            }
        }

        /// <summary>
        /// Loading data into controls when the window is loaded
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Detaches itself so that a repeated Loaded event does not reload the controls or
            // subscribe to the reader again.
            this.Loaded -= onLoaded;
            try
            {
                //Auto selecting comboboxes
                if (cbKartyaSzabvany.Items.Count > 0)
                    cbKartyaSzabvany.SelectedIndex = 0;
                if (cbKartyaCsoport.Items.Count > 0)
                    cbKartyaCsoport.SelectedIndex = 0;

                // The provider is refreshed before binding, so the person list reflects the
                // current database state rather than an earlier cached copy.
                DBVendegProvider.Instance.RefreshOsszesVendeg();
                cbVendeg.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().OC;

                DBProgramBeallitasProvider.Instance.Refresh();
                _isKartyankentiJogAllitas = DBProgramBeallitasProvider.Instance.Entity.IsKartyankentiJogAllitas;

                if (!_isKartyankentiJogAllitas)
                {
                    lKartyaJogFigyelmeztetes.Visibility = Visibility.Visible;
                    icJogList.IsEnabled = false;
                    cbMind.IsEnabled = false;
                }

                if (this.IsEditing)
                {
                    // The rights are cleared first and then reloaded by _lekerdezes on a worker
                    // thread, which replaces OriginalEntity.JogList with the repository's
                    // dictionary. Entity is the copy made from OriginalEntity on the next lines.
                    OriginalEntity.JogList.Clear();
                    LekerdezesAsync(OriginalEntity);
                    Entity = OriginalEntity.Copy();

                    tbKartyaSzam.Text = Entity.Szam.ToString();
                    if (Entity.Pin.HasValue)
                        tbPin.Text = Entity.Pin.Value.ToString();

                    // Selection is found by Id among the provider's instances, since Entity.Vendeg
                    // is a separate object and would not match by reference. The card group is
                    // matched the same way below.
                    foreach (DBVendeg baseVendeg in cbVendeg.ItemsSource)
                    {
                        if (baseVendeg.Id == Entity.Vendeg.Id)
                        {
                            cbVendeg.SelectedItem = baseVendeg;
                            break;
                        }
                    }

                    foreach (DBKartyaCsoport baseKartyaCsoport in DataSources.Instance.KartyaCsoportok.Values)
                    {
                        if (baseKartyaCsoport.Id == Entity.KartyaCsoport.Id)
                        {
                            cbKartyaCsoport.SelectedItem = baseKartyaCsoport;
                            break;
                        }
                    }

                    // With only one card group there is nothing to choose, so the label, the
                    // required marker and the combo box are hidden.
                    if(DataSources.Instance.KartyaCsoportok.Count == 1)
                    {
                        lKartyaCsoport.Visibility = Visibility.Collapsed;
                        lKartyaCsoportKotelezo.Visibility = Visibility.Collapsed;
                        cbKartyaCsoport.Visibility = Visibility.Collapsed;
                    }

                    // IDs are collected first and removed after the loop, because removing keys
                    // from JogList while enumerating its Keys would invalidate the enumerator. An
                    // ID that fails both checks is added twice; the second Remove finds no key and
                    // does nothing.
                    List<int> _torlendo = new List<int>();

                    ObservableCollection<DBDevice> kartyaErkezettEszkozok = DataSources.Instance.GetIKartyaErkezettSajatEszkozok();
                    // A right is kept only if its device is one of the program's own devices and
                    // also appears among the devices returned by GetIKartyaErkezettSajatEszkozok.
                    // For example, with keys {3, 7}, where device 3 is own but not in that list
                    // and device 7 is in both, only 7 remains. The removal is applied to both
                    // OriginalEntity and Entity so that the update compares like with like.
                    foreach (int baseEszkozID in Entity.JogList.Keys)
                    {
                        // ha nem sajat eszkoz
                        if (!DataSources.Instance.SajatEszkozok.ContainsKey((uint)baseEszkozID))
                            _torlendo.Add(baseEszkozID);

                        // ha nem fogadja vendeg kartya
                        bool tarolvaVan = false;
                        foreach (DBDevice baseEszkoz in kartyaErkezettEszkozok)
                        {
                            if (baseEszkoz.Id == baseEszkozID)
                            {
                                tarolvaVan = true;
                                break;
                            }
                        }
                        if (!tarolvaVan)
                            _torlendo.Add(baseEszkozID);
                        
                    }

                    foreach (int baseTörlendoID in _torlendo)
                    {
                        OriginalEntity.JogList.Remove(baseTörlendoID);
                        Entity.JogList.Remove(baseTörlendoID);
                    }
                }
                else
                {
                    tbKartyaSzam.Focus();
                    // New mode uses the Entity assigned by the caller and rebuilds its rights from
                    // scratch. It gets one DBEszkozKartya per listed device, keyed by the device
                    // Id cast to int, with Jog left at its default.
                    Entity.JogList.Clear();
                    foreach (DBDevice eszkoz in DataSources.Instance.GetIKartyaErkezettSajatEszkozok())
                    {
                        DBEszkozKartya batchEszkozKartya = new DBEszkozKartya();
                        batchEszkozKartya.Eszkoz = eszkoz;
                        Entity.JogList.Add((int)eszkoz.Id, batchEszkozKartya);
                    }


                    if (DataSources.Instance.KartyaCsoportok.Count == 1)
                    {
                        // Selecting index 0 here makes the single group the value that is saved,
                        // even though its controls are hidden.
                        cbKartyaCsoport.SelectedIndex = 0;
                        lKartyaCsoport.Visibility = Visibility.Collapsed;
                        lKartyaCsoportKotelezo.Visibility = Visibility.Collapsed;
                        cbKartyaCsoport.Visibility = Visibility.Collapsed;
                    }
                }

                // Preselects the standard whose Tipus equals Entity.Szabvany, which replaces the
                // index 0 chosen above. If none matches, the first item stays selected.
                foreach (EnumEntity baseKartyaSzabvany in this.KartyaSzabvanyok)
                {
                    if (baseKartyaSzabvany.Tipus == Entity.Szabvany)
                    {
                        cbKartyaSzabvany.SelectedItem = baseKartyaSzabvany;
                        break;
                    }
                }

                // The rights are shown sorted by device name. The list holds the same
                // DBEszkozKartya objects as Entity.JogList, so ticking a checkbox changes the
                // entity directly.
                List<DBEszkozKartya> jogListAbc = Entity.JogList.Values.OrderBy(a => a.Eszkoz.Nev).ToList();
                icJogList.ItemsSource = jogListAbc;

                // Subscribed last, so a load that throws before this point never listens to the
                // reader. The Closing handler removes the subscription.
                DataSources.Instance.RFIDReaderWatcher.KartyaErkezettEvent +=new RFIDReaderWatcher.KartyaErkezettEventHandler(RFIDReaderWatcher_KartyaErkezettEvent);

            }
            catch (Exception exc)
            {
                // Any failure while loading is logged and shown, and the window closes instead of
                // showing a half-filled form.
                Program.LogExceptionAndMessageBox(exc, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                this.Close();
            }
            
        }

        private void WindowEditKartya_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A new delegate instance removes the earlier subscription, because delegate equality
            // compares target and method. If load failed before subscribing, this removal does
            // nothing.
            DataSources.Instance.RFIDReaderWatcher.KartyaErkezettEvent -=new RFIDReaderWatcher.KartyaErkezettEventHandler(RFIDReaderWatcher_KartyaErkezettEvent);
        }

        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            tiAltalanos.IsSelected = true;
        }

        private void tviEszkozJog_Selected(object sender, RoutedEventArgs e)
        {
            tiEszkozJog.IsSelected = true;
        }

        private void RFIDReaderWatcher_KartyaErkezettEvent(object sender, UInt32 kartya)
        {
            // A card read only fills the number while this window has keyboard focus and the box
            // is enabled. The number is zero-padded to ten digits, so a read of 12345 becomes
            // 0000012345.
            if (this.IsKeyboardFocusWithin)
            {
                if(tbKartyaSzam.IsEnabled)
                    tbKartyaSzam.Text = kartya.ToString("0000000000");
            }
        }

        /// <summary>
        /// Saving the persistent entity
        /// </summary>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            // Checks are evaluated in order and only the first failing one is reported. The PIN is
            // optional; a non-numeric PIN parses to 0 and is then rejected by the 1000–9999 range
            // check, for example "12ab" gives pin 0 and the PIN message.
            string message = null;

            long kartyaszam = 0;
            long pin = 0;

            long.TryParse(tbPin.Text, out pin);

            if (string.IsNullOrEmpty(tbKartyaSzam.Text))
                message = "Kérem adjon meg kártyaszámot!";
            else if (!long.TryParse(tbKartyaSzam.Text, out kartyaszam))
                message = "A kártyaszámnak 1 és 72057594037927935 között kell lennie!";
            else if (cbVendeg.SelectedItem == null)
                message = "Kérem válasszon személyt!";
            else if (cbKartyaCsoport.SelectedItem == null)
                message = "Kérem válasszon kártya csoportot!";
            else if (cbKartyaSzabvany.SelectedItem == null)
                message = "Kérem válasszon kártya szabványt!";
            else if (!string.IsNullOrEmpty(tbPin.Text) && (pin < 1000 || pin > 9999))
                message = "A pin kódnak 1000 és 9999 között kell lennie!";

            if(!string.IsNullOrEmpty(message))
            {
                MessageBoxWindow.Show(message, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            EnumEntity kartyaszabvany = cbKartyaSzabvany.SelectedItem as EnumEntity;
            if (kartyaszabvany != null)
            {
                // Standard 254 has no PIN; the PIN field is also hidden for it. Clearing the text
                // here means no PIN is saved below.
                if (kartyaszabvany.Tipus == DBKartya.PIN.Tipus)
                {
                    tbPin.Text = "";
                }
            }

            // Both branches copy the form into Entity, start the repository call and then act on
            // _r. Person and group are stored as copies, so Entity does not share the combo box
            // instances.
            if (IsEditing)
            {
                #region Editing
                try
                {
                    Entity.Szam = kartyaszam;

                    // An empty PIN box clears the stored PIN in edit mode.
                    if (!string.IsNullOrEmpty(tbPin.Text))
                        Entity.Pin = pin;
                    else
                        Entity.Pin = null;

                    Entity.Vendeg = ((DBVendeg)cbVendeg.SelectedItem).Copy();
                    Entity.KartyaCsoport = ((DBKartyaCsoport)cbKartyaCsoport.SelectedItem).Copy();
                    Entity.Szabvany = ((EnumEntity)cbKartyaSzabvany.SelectedItem).Tipus;

                    // The repository receives both the original and the edited record, and
                    // OriginalEntity keeps the values from load time.
                    FrissitesAsync(OriginalEntity, Entity);

                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} mentése. Kártya szám: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.Szam, DataSources.Instance.Felhasznalo.Id));
                        // Setting DialogResult to true closes the dialog and reports success to
                        // the caller.
                        DialogResult = true;
                    }
                }
                catch (Exception exc)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exc, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                #endregion
            }
            else
            {
                #region New
                try
                {
                    Entity.Szam = kartyaszam;

                    // Here an empty PIN box leaves Entity.Pin as it was, because no else branch
                    // sets it to null.
                    if (!string.IsNullOrEmpty(tbPin.Text))
                        Entity.Pin = pin;

                    Entity.Vendeg = ((DBVendeg)cbVendeg.SelectedItem).Copy();
                    Entity.KartyaCsoport = ((DBKartyaCsoport)cbKartyaCsoport.SelectedItem).Copy();
                    Entity.Szabvany = ((EnumEntity)cbKartyaSzabvany.SelectedItem).Tipus;

                    MentesAsync(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // On success the response carries the new record's database Id, which is
                        // written back so that the caller gets the stored identity.
                        Entity.Id = (int)_r.Id;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} felvétele. Kártya szám: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.Szam, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception exc)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exc, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                #endregion
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result;
            result = MessageBoxWindow.Show("Biztos törölni szeretné a kártyát?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // Deletion calls the repository synchronously, with no progress bar. On
                    // success IsDeleted is set, so the caller can tell a delete apart from a save,
                    // since both close with DialogResult true.
                    _r = _repoKartya.KartyaTorles(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} törlése. Id: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception exc)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exc, "delete_OnClick", String.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
                }
            }
        }

        private void cbMind_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets Jog on every row currently bound to the rights list. These are the entity's
                // own DBEszkozKartya objects, so the change reaches Entity.JogList.
                foreach (DBEszkozKartya eszkozkartya in icJogList.Items)
                {
                    eszkozkartya.Jog = true;
                }
            }
            catch (Exception exc)
            {
                Program.LogException(exc, "cbMind_Checked", String.Format("Hiba az Összes checkbox megnyomásakor!"));
            }

        }

        private void cbMind_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (DBEszkozKartya eszkozkartya in icJogList.Items)
                {
                    eszkozkartya.Jog = false;
                }
            }
            catch (Exception exc)
            {
                Program.LogException(exc, "cbMind_Unchecked", String.Format("Hiba az Összes checkbox megnyomásakor!"));
            }

        }

        /// <summary>
        /// On Enter, every non-digit character is replaced with '0' while the length stays the
        /// same. Remove followed by Insert at the same index keeps positions aligned with the
        /// original text, so "12a4" becomes "1204".
        /// </summary>
        private void tbKartyaSzam_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                int i = 0;
                TextBox item = sender as TextBox;
                string s = item.Text;
                foreach (char c in item.Text)
                {
                    if (!(c == '0'
                        || c == '1'
                        || c == '2'
                        || c == '3'
                        || c == '4'
                        || c == '5'
                        || c == '6'
                        || c == '7'
                        || c == '8'
                        || c == '9'
                        ))
                    {
                        s = s.Remove(i, 1);
                        s = s.Insert(i, "0");
                    }
                    i++;
                }
                item.Text = s;
            }
        }


        /// <summary>
        /// Applies the same Enter-key digit normalisation to the PIN box as the card number box,
        /// for example "9x99" becomes "9099".
        /// </summary>
        private void tbPin_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                int i = 0;
                TextBox item = sender as TextBox;
                string s = item.Text;
                foreach (char c in item.Text)
                {
                    if (!(c == '0'
                        || c == '1'
                        || c == '2'
                        || c == '3'
                        || c == '4'
                        || c == '5'
                        || c == '6'
                        || c == '7'
                        || c == '8'
                        || c == '9'
                        ))
                    {
                        s = s.Remove(i, 1);
                        s = s.Insert(i, "0");
                    }
                    i++;
                }
                item.Text = s;
            }
        }

        /// <summary>
        /// Shown when the person combo box refuses to open its drop-down. The message asks the user
        /// to type part of a name to get a filtered list.
        /// </summary>
        private void vendegCB_CanNotOpen(object sender)
        {
            MessageBoxWindow.Show("Túl sok személy van! Kezdje el begépelni a személy nevét, hogy megjelenjen a személylista!",
                Program.ProgramName + " Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        #region Async methods

        /// <summary>
        /// Showing or hiding the pin field by the selected card standard
        /// </summary>
        private void cbKartyaSzabvany_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EnumEntity kartyaszabvany = cbKartyaSzabvany.SelectedItem as EnumEntity;
            if (kartyaszabvany != null)
            {
                // Hides both the PIN label and the box for the standard matching
                // DBKartya.PIN.Tipus and shows them for any other. A null selection leaves the
                // visibility unchanged.
                if(kartyaszabvany.Tipus == DBKartya.PIN.Tipus)
                {
                    lPin.Visibility = System.Windows.Visibility.Collapsed;
                    tbPin.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    lPin.Visibility = System.Windows.Visibility.Visible;
                    tbPin.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }


        /// <summary>
        /// Creating the async delegate and starting the async method call
        /// </summary>
        private void LekerdezesAsync(DBKartya rekord)
        {
            // BeginInvoke runs _lekerdezes on a thread-pool thread and returns at once, passing
            // the delegate as the state so the callback can end the call. The progress bar is
            // opened after the start and closed by the callback.
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);
            del.BeginInvoke(rekord, new AsyncCallback(LekerdezesCallbackMethod), del);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// The method called after async method has finished
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // The completion callback runs on the worker thread. Its work is wrapped in a
            // SendOrPostCallback and run through _context.Send, which blocks the worker until the
            // UI thread has run it, so the progress bar is closed on the thread that owns it.
            SendOrPostCallback callback =
                delegate(Object arg)
                {
                    try
                    {
                        // The AsyncResult cast gives access to the delegate, and EndInvoke
                        // rethrows any exception from the worker thread. Here that exception is
                        // logged, and the progress bar is still closed.
                        System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)arg;
                        AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncDelegate;
                        del.EndInvoke(result);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                    }
                    finally
                    {
                        Program.CloseProgressBar();
                    }
                };

            _context.Send(callback, ar);
        }

        /// <summary>
        /// Async method for selecting the persistent entity
        /// </summary>
        private void _lekerdezes(DBKartya rekord)
        {
            // Runs on the worker thread and replaces the record's JogList with a new dictionary
            // from the repository instead of filling the old one.
            System.Collections.Generic.Dictionary<int, DBEszkozKartya> jogList = _repoKartya.KartyaEszkozJogLekerdezes(rekord);
            rekord.JogList = jogList;
        }

        /// <summary>
        /// Creating the async delegate and starting the async method call
        /// </summary>
        private void MentesAsync(DBKartya rekord)
        {
            // The delegate is bound directly to the repository's registration method, whose
            // signature must match AsyncMentesDelegate. That method does the insert on the worker
            // thread.
            AsyncMentesDelegate del = _repoKartya.KartyaRegisztracio;
            del.BeginInvoke(rekord, new AsyncCallback(MentesCallbackMethod), del);
            Program.ShowProgressBar(string.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// The method called after async method has finished
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback =
                delegate(Object arg)
                {
                    try
                    {
                        System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)arg;
                        AsyncMentesDelegate del = (AsyncMentesDelegate)result.AsyncDelegate;
                        // EndInvoke returns the repository response, which becomes _r. If it
                        // throws, _r keeps its earlier value and the exception is only logged.
                        _r = del.EndInvoke(result);
                    }
                    catch (Exception ex)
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

        /// <summary>
        /// Creating the async delegate and starting the async method call
        /// </summary>
        private void FrissitesAsync(DBKartya originalRekord, DBKartya rekord)
        {
            // The update call is started the same way as the save. It passes both records to the
            // repository's update method on a worker thread.
            AsyncFrissitesDelegate del = _repoKartya.KartyaFrissites;
            del.BeginInvoke(originalRekord, rekord, new AsyncCallback(FrissitesCallbackMethod), del);
            Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// The method called after async method has finished
        /// </summary>
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback =
                delegate(Object arg)
                {
                    try
                    {
                        System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)arg;
                        AsyncFrissitesDelegate del = (AsyncFrissitesDelegate)result.AsyncDelegate;
                        // Stores the update response in _r on the UI thread, as the save callback
                        // does. An exception leaves _r unchanged and is logged.
                        _r = del.EndInvoke(result);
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

            _context.Send(callback, ar);
        }
        #endregion

    }

    /// <summary>
    /// Shows a card number string as uppercase hexadecimal. It is one-way, and ConvertBack always
    /// throws.
    /// </summary>
    public class ConverterKartyaSzamHex : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A non-string value makes the cast throw, and the catch turns that into an empty
                // string. A null string fails TryParse and also gives "".
                string kartyaszam = (string)value;
                ulong kartyaszam_converted = 0;

                if (ulong.TryParse(kartyaszam, out kartyaszam_converted))
                {
                    // "X2" means uppercase hex with at least two digits, so "10" gives "0A" and
                    // "255" gives "FF", while larger values use as many digits as needed.
                    return kartyaszam_converted.ToString("X2");
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
