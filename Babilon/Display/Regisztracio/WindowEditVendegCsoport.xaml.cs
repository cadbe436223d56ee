/*
 * Creates or edits a guest group in a WPF dialog, together with the properties assigned to it and,
 * unless card-level rights are switched on, one access flag per device group. The two constructors
 * set up size, the UI synchronization context, a default response and the repository. The Loaded
 * handler then fills the combo boxes, builds the rights rows and, when editing, reloads stored
 * properties and rights. Save, update and rights queries run on a worker thread through delegate
 * BeginInvoke, and their callbacks marshal the result back to the UI thread into _r or
 * _odKapuJogok; deletion calls the repository directly. Entity must be set before the window
 * loads, because onLoaded reads its Id.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for WindowEditVendegCSoport.xaml
    /// </summary>
    public partial class WindowEditVendegCsoport
    {
        #region Konstans, Property, Mezo

        /// <summary>
        /// The record being edited. Its default is null, so if the caller never assigns it,
        /// onLoaded throws on Entity.Id, the catch logs the error and the window closes.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity",
            typeof(DBVendegCsoport), typeof(WindowEditVendegCsoport),
            new PropertyMetadata(null));

        /// <summary>
        /// The default collection given in PropertyMetadata is one instance shared by every window
        /// of this class that never sets the property. The Clear calls in onLoaded and on Closed
        /// empty it, so rows from one window do not show up in the next.
        /// </summary>
        public static readonly DependencyProperty VendegCsoportTulajdonsagokProperty =
            DependencyProperty.Register("VendegCsoportTulajdonsagok",
                typeof(ObservableCollection<DBVendegCsoportTulajdonsag>), typeof(WindowEditVendegCsoport),
                new PropertyMetadata(new ObservableCollection<DBVendegCsoportTulajdonsag>()));

        /// <summary>
        /// Label inserted into every log entry, progress text and error message of this window.
        /// </summary>
        private const string WINDOW_NAME = "személy csoport";
        private bool _isEditing;
        /// <summary>
        /// Last repository response. It starts in the communication-error state and is overwritten
        /// by the save and update callbacks and by delete. Callers treat Error &gt; 0 as failure.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// Captured on the thread that constructs the window. The worker callbacks use Send on it,
        /// so the window must be created on the UI thread; otherwise this is null.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Rights fetched for the group, keyed by int. Each query clears it first, and the query
        /// callback replaces the whole object.
        /// </summary>
        private ObservableDictionary<int, VWJogEszkozCsoportVendegCsoport> _odKapuJogok = new ObservableDictionary<int, VWJogEszkozCsoportVendegCsoport>();
        /// <summary>
        /// One rights row per device group, built in onLoaded and bound to icJogList. The bulk
        /// checkbox handlers set Jog on these rows, and the list is passed to save or update as
        /// listJog.
        /// </summary>
        private List<VWJogEszkozCsoportVendegCsoport> _listVWJogEszkozCsoportVendegCSoport;
        /// <summary>
        /// Used synchronously by delete_OnClick and from the worker thread by _mentes and
        /// _frissites.
        /// </summary>
        protected VendegCsoportRepository _repoVendegCsoport;
        /// <summary>
        /// Filled only by ucKezelesTulajdonsagEdit_OnClick and sent to the repository as the torolt
        /// argument.
        /// </summary>
        public List<DBTulajdonsag> _listToroltTulajdonsag = new List<DBTulajdonsag>();//Mező azokról a tulajdonságokról amelyek a szerkesztés sor. kerültek törlésre
        /// <summary>
        /// The three delegate types match the signatures of _frissites, _lekerdezes and _mentes, so
        /// BeginInvoke can run those methods on a thread-pool thread.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBVendegCsoport originalRekord, DBVendegCsoport rekord, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag>torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, Boolean isCsoportosJog);
        public delegate ObservableDictionary<int, VWJogEszkozCsoportVendegCsoport> AsyncLekerdezesDelegate(DBVendegCsoport rekord);
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBVendegCsoport rekord, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag> torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, Boolean isCsoportosJog);

        public DBVendegCsoport Entity
        {
            get { return (DBVendegCsoport)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }
        public ObservableCollection<DBVendegCsoportTulajdonsag> VendegCsoportTulajdonsagok
        {
            get { return (ObservableCollection<DBVendegCsoportTulajdonsag>)GetValue(VendegCsoportTulajdonsagokProperty); }
            set { SetValue(VendegCsoportTulajdonsagokProperty, value); }
        }

        /// <summary>
        /// In edit mode, stored properties and the work-time template are reloaded into this
        /// record, and Entity.Refresh then takes them from it. The update call receives it as the
        /// pre-edit record. It defaults to an empty record.
        /// </summary>
        public DBVendegCsoport OriginalEntity { get; set; }

        /// <summary>
        /// Read-only; its value is fixed by the public constructor.
        /// </summary>
        public Boolean IsEditing
        {
            get { return _isEditing; }
        }

        /// <summary>
        /// Program setting read in onLoaded. When true, the rights tab is collapsed, no rights are
        /// queried, and save and update receive isCsoportosJog as false.
        /// </summary>
        private Boolean _isKartyankentiJogAllitas;
        #endregion

        #region Konstruktor

        /// <summary>
        /// Runs before the public constructor's body. InitSize comes after the desired size is set,
        /// and the response starts as a communication error until a real one arrives.
        /// </summary>
        private WindowEditVendegCsoport()
        {
            DesiredWidth = 720;
            DesiredHeight = 670;
            InitSize();
            _context = SynchronizationContext.Current;
            Loaded += onLoaded;
            Closed += WindowEditVendegCsoport_Closed;
            OriginalEntity = new DBVendegCsoport();
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();
            _repoVendegCsoport = new VendegCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Chaining through this() runs the shared setup first. InitializeComponent must precede
        /// the Selected subscriptions, because the tree items are created there.
        /// </summary>
        public WindowEditVendegCsoport(bool isEditing)
            : this()
        {
            _isEditing = isEditing;
            InitializeComponent();
            tviAltalanos.Selected += tviAltalanos_Selected;
            tviKapuJog.Selected += tviKapuJog_Selected;
            if (IsEditing)
                Title = "Személy csoport adatainak szerkesztése";
            else
                Title = "Új személy csoport felvétele";
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Empties the property collection, which is shared when it was never replaced.
        /// </summary>
        private void WindowEditVendegCsoport_Closed(object sender, EventArgs e)
        {
            VendegCsoportTulajdonsagok.Clear();
        }

        /// <summary>
        /// Unsubscribing first makes the body run once even if Loaded fires again.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Loaded -= onLoaded;
            try
            {
                VendegCsoportTulajdonsagok.Clear();
                cbCsatolo.ItemsSource = DataSources.Instance.Felhasznalo.ListCsatolo.OC;
                cbMunkaidoSablon.ItemsSource = DBMunkaidoSablonProvider.Instance.GetOsszesMunkaidoSablon().OC;

                //Eszközcsoportok lekérdezése majd a jogosultsághoz hozzáadás csak itt van beállítva
                ObservableDictionary<int, DBEszkozCsoport> listaEszkozCsoport = DBEszkozCsoportProvider.Instance.GetOsszesEszkozCsoport();
                // Each row carries the device group's Id and Entity.Id. The merge loop below
                // compares these same two ids against the fetched rights.
                _listVWJogEszkozCsoportVendegCSoport = new List<VWJogEszkozCsoportVendegCsoport>();
                foreach (DBEszkozCsoport obj in listaEszkozCsoport.Values)
                {
                    VWJogEszkozCsoportVendegCsoport uj = new VWJogEszkozCsoportVendegCsoport();
                    uj.EszkozCsoport = obj.Copy();
                    uj.JogEszkozCsoportVendegCsoport.EszkozCsoportId = uj.EszkozCsoport.Id;
                    uj.JogEszkozCsoportVendegCsoport.VendegCsoportId = this.Entity.Id;
                    _listVWJogEszkozCsoportVendegCSoport.Add(uj);
                }

                // With exactly one unit available, it is preselected and the fourth grid row gets
                // zero height. The combo box stays Visible, so save validation still passes
                // through this selection.
                if (DataSources.Instance.Felhasznalo.ListCsatolo.Count == 1)
                {
                    cbCsatolo.SelectedItem = DataSources.Instance.Felhasznalo.ListCsatolo.OC[0];
                    gCenter.RowDefinitions[3].Height = new GridLength(0);
                }

                // Refreshes the provider first, so the card-level setting is read from current
                // data.
                DBProgramBeallitasProvider.Instance.Refresh();
                _isKartyankentiJogAllitas = DBProgramBeallitasProvider.Instance.Entity.IsKartyankentiJogAllitas;
                if (!_isKartyankentiJogAllitas)
                    tviKapuJog.Visibility = Visibility.Visible;
                else
                    tviKapuJog.Visibility = Visibility.Collapsed;

                if (IsEditing)
                {
                    // Selects the list's own instance whose Id matches, rather than Entity.Csatolo
                    // itself. SelectedItem must be one of the ItemsSource objects for the combo
                    // box to show it.
                    foreach (DBCsatolo csatolo in cbCsatolo.ItemsSource)
                    {
                        if (csatolo.Id == this.Entity.Csatolo.Id)
                        {
                            cbCsatolo.SelectedItem = csatolo;
                            break;
                        }
                    }

                    // Reloads properties and the work-time template into OriginalEntity, then
                    // brings them onto Entity before its property list is read.
                    DBVendegCsoportProvider.Instance.RefreshTulajdonsag(this.OriginalEntity);
                    DBVendegCsoportProvider.Instance.RefreshMunkaidoSablon(this.OriginalEntity);
                    this.Entity.Refresh(this.OriginalEntity);

                    // Assigned properties are added first. The later loop skips any property id
                    // already present in Entity.TulajdonsagList, so each property appears once.
                    foreach (DBVendegCsoportTulajdonsag tulajdonsag in this.Entity.TulajdonsagList.Values)
                    {
                        VendegCsoportTulajdonsagok.Add(tulajdonsag.Copy());
                    }

                    // Same Id match as for the unit. If no template matches, the combo box stays
                    // empty.
                    foreach (DBMunkaidoSablon munkasablon in cbMunkaidoSablon.ItemsSource)
                    {
                        if (munkasablon.Id == this.Entity.MunkaidoSablonId)
                        {
                            cbMunkaidoSablon.SelectedItem = munkasablon;
                            break;
                        }
                    }

                    // Copies Jog from each fetched right onto the row with the same device group
                    // and group ids, stopping at the first match. Example: a fetched right for
                    // device group 5 with Jog true checks that row. Fetched rights without a row
                    // are ignored, and rows without a fetched right keep their initial Jog.
                    if (!_isKartyankentiJogAllitas)
                    {
                        LekerdezesAsync(this.Entity);
                        //Listában benne lévő alapértelmezett eszközcsoport és kártyák jogosultságának összerendelése
                        foreach (VWJogEszkozCsoportVendegCsoport jog in _odKapuJogok.Values)
                        {
                            foreach (VWJogEszkozCsoportVendegCsoport listavendegtagjog in _listVWJogEszkozCsoportVendegCSoport)
                            {
                                if (listavendegtagjog.JogEszkozCsoportVendegCsoport.EszkozCsoportId == jog.JogEszkozCsoportVendegCsoport.EszkozCsoportId && listavendegtagjog.JogEszkozCsoportVendegCsoport.VendegCsoportId == jog.JogEszkozCsoportVendegCsoport.VendegCsoportId)
                                {
                                    listavendegtagjog.JogEszkozCsoportVendegCsoport.Jog = jog.JogEszkozCsoportVendegCsoport.Jog;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For a new group the property list is emptied, so the loop below adds every
                    // known property as an unassigned row.
                    Entity.TulajdonsagList.Clear();
                }

                //A tulajdonság listába berakja azokat a tulajdonságokat amelyek nincsenek felvéve a vendégcsoport tulajdonsághozz
                foreach (DBTulajdonsag item in DBTulajdonsagProvider.Instance.GetOsszesTulajdonsag().OC)
                {
                    // Example: properties 1, 2 and 3 exist and only 2 is assigned. Row 2 came from
                    // the edit loop above, and rows 1 and 3 are added here as new entries with
                    // only Tulajdonsag set.
                    if (!Entity.TulajdonsagList.ContainsKey(item.Id))
                    {
                        DBVendegCsoportTulajdonsag TulajdonsagCsak = new DBVendegCsoportTulajdonsag();
                        TulajdonsagCsak.Tulajdonsag = item.Copy();
                        VendegCsoportTulajdonsagok.Add(TulajdonsagCsak);
                    }
                }
                // Bound last, after the rights values have been merged into the rows.
                icJogList.ItemsSource = _listVWJogEszkozCsoportVendegCSoport;

            }
            catch (Exception ex)
            {
                // Any failure during loading is logged and shown, and the window closes.
                Program.LogExceptionAndMessageBox(ex, "onLoaded", string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        /// <summary>
        /// The tree items on the left act as navigation: selecting one selects the matching tab.
        /// </summary>
        private void tviAltalanos_Selected(Object sender, RoutedEventArgs e)
        {
            tiAltalanos.IsSelected = true;
        }
        private void tviKapuJog_Selected(Object sender, RoutedEventArgs e)
        {
            tiKapuJog.IsSelected = true;
        }

        /// <summary>
        /// Validates in this order: empty name, name shorter than 2, then a visible unit box with
        /// no selection. Example: "  A " trims to "A", length 1, so only the length message is
        /// shown. On any message the method returns before touching Entity.
        /// </summary>
        private void save_OnClick(Object sender, RoutedEventArgs e)
        {
            try
            {
                String nev = nevTB.Text.Trim();
                String message = null;
                if (String.IsNullOrEmpty(nev))
                    message = "Kérem írjon be nevet!";
                else if (nev.Length < 2)
                    message = "A névnek legalább kettő karakter hosszúnak kell lennie!";
                else if (cbCsatolo.Visibility == Visibility.Visible && cbCsatolo.SelectedItem == null)
                    message = "Kérem válasszon logikai egységet!";

                if (!String.IsNullOrEmpty(message))
                {
                    MessageBoxWindow.Show(message, "Hiányzó adat!",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Validation above ensures a selection whenever the unit box is Visible.
                Entity.Csatolo = (cbCsatolo.SelectedItem as DBCsatolo).Copy();

                // The work-time template is optional; without a selection, Entity keeps its
                // previous MunkaidoSablonId.
                if (cbMunkaidoSablon.SelectedItem != null)
                    Entity.MunkaidoSablonId = (cbMunkaidoSablon.SelectedItem as DBMunkaidoSablon).Id;

                if (IsEditing)
                {
                    try
                    {
                        // Snapshot of the bound collection handed to the worker thread, so the
                        // worker iterates its own list instead of the UI-bound one.
                        List<DBVendegCsoportTulajdonsag> tulajdonsagok = new List<DBVendegCsoportTulajdonsag>(VendegCsoportTulajdonsagok);

                        // isCsoportosJog is true exactly when card-level rights are off, which is
                        // the case where the rights tab is shown.
                        FrissitesAsync(this.OriginalEntity, this.Entity, tulajdonsagok, _listToroltTulajdonsag, _listVWJogEszkozCsoportVendegCSoport, !_isKartyankentiJogAllitas);

                        // On a reported error the message is shown and DialogResult stays unset,
                        // so the dialog remains open.
                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            e.Handled = false;
                        }
                        else
                        {
                            Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                                 string.Format("{0} mentése. Név: {1}, FelhasználóID: {2}",
                                    WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                            // Setting DialogResult to true closes the modal dialog and returns
                            // true from ShowDialog.
                            DialogResult = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                            string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                    }
                }
                else
                {
                    try
                    {
                        // The name is written onto Entity only in this insert branch.
                        Entity.Nev = nevTB.Text.Trim();
                        List<DBVendegCsoportTulajdonsag> tulajdonsagok = new List<DBVendegCsoportTulajdonsag>(VendegCsoportTulajdonsagok);

                        MentesAsync(Entity, tulajdonsagok, _listToroltTulajdonsag, _listVWJogEszkozCsoportVendegCSoport, !_isKartyankentiJogAllitas);

                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            e.Handled = false;
                        }
                        else
                        {
                            // The response's Id becomes the new record's key, so the caller
                            // receives the stored identity.
                            this.Entity.Id = (Int32)_r.Id;
                            Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                                string.Format("{0} felvétele. Név: {1}, FelhasználóID: {2}",
                                    WINDOW_NAME, nev, DataSources.Instance.Felhasznalo.Id));
                            DialogResult = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                            string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                    }
                }
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                    string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
            }
        }

        private void cancel_OnClick(Object sender, RoutedEventArgs e)
        {
            // Closes the dialog with a false result; nothing is written.
            DialogResult = false;
        }

        /// <summary>
        /// Asks for confirmation, then deletes through the repository on the UI thread without a
        /// progress bar. On success Entity.IsDeleted is set, so the caller can tell deletion from
        /// an ordinary save once the dialog returns true.
        /// </summary>
        private void delete_OnClick(Object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxWindow.Show("Biztos törölni szeretné a vendég csoportot?",
                Program.ProgramName + " - Törlés megerősítés",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    _r = _repoVendegCsoport.VendegCsoportTorles(this.Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        this.Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                            string.Format("{0} törlése. Id: {1}; FelhasznaloID: {2}",
                                WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "delete_OnClick",
                        string.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens the property editor on a blank property. If it returns true, the property is added
        /// as a row with Jog true, i.e. assigned to this group. If the dialog is cancelled, nothing
        /// changes.
        /// </summary>
        private void ucKezelesTulajdonsagNew_OnClick(object sender, RoutedEventArgs e)
        {
            WindowEditTulajdonsag window = new WindowEditTulajdonsag(false);
            window.Entity = new DBTulajdonsag();
            window.Owner = Application.Current.MainWindow;
            Boolean? res = window.ShowDialog();
            if (res == true)
            {
                DBVendegCsoportTulajdonsag vendegCsoportTulajdonsag = new DBVendegCsoportTulajdonsag();
                vendegCsoportTulajdonsag.Tulajdonsag = window.Entity.Copy();
                vendegCsoportTulajdonsag.Jog = true;
                VendegCsoportTulajdonsagok.Add(vendegCsoportTulajdonsag);
            }
        }

        /// <summary>
        /// The button's Tag carries the row it belongs to. The editor works on copies, and only
        /// after a true result are its values written back into the row's own property object.
        /// </summary>
        private void ucKezelesTulajdonsagEdit_OnClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DBVendegCsoportTulajdonsag csoportTulajdonsag = btn.Tag as DBVendegCsoportTulajdonsag;
            DBTulajdonsag tulajdonsag = csoportTulajdonsag.Tulajdonsag;

            if (tulajdonsag == null)
            {
                MessageBoxWindow.Show("Nincs kijelölt tulajdonság!", Program.ProgramName,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                WindowEditTulajdonsag window = new WindowEditTulajdonsag(true);
                window.OriginalEntity = tulajdonsag.Copy();
                window.Entity = tulajdonsag.Copy();
                window.Owner = Application.Current.MainWindow;
                Boolean? res = window.ShowDialog();
                if (res == true)
                {
                    tulajdonsag.Refresh(window.Entity);
                    // A property deleted in the editor leaves the grid and is recorded for the
                    // repository as deleted.
                    if (tulajdonsag.IsDeleted)
                    {
                        if (VendegCsoportTulajdonsagok.Contains(csoportTulajdonsag))
                            VendegCsoportTulajdonsagok.Remove(csoportTulajdonsag);
                        _listToroltTulajdonsag.Add(tulajdonsag);
                    }
                }
            }
        }

        /// <summary>
        /// Sets Jog to true on every rights row currently in the list; errors are only logged.
        /// </summary>
        private void cbMind_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (VWJogEszkozCsoportVendegCsoport jog in icJogList.Items)
                {
                    jog.JogEszkozCsoportVendegCsoport.Jog = true;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "cbMind_Checked",
                    string.Format("Hiba az Összes checkbox megnyomásakor!"));
            }
        }

        /// <summary>
        /// Mirror of the check handler: clears Jog on every rights row.
        /// </summary>
        private void cbMind_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (VWJogEszkozCsoportVendegCsoport jog in icJogList.Items)
                {
                    jog.JogEszkozCsoportVendegCsoport.Jog = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "cbMind_Unchecked",
                    string.Format("Hiba az Összes checkbox megnyomásakor!"));
            }
        }

        #region AsyncMethods

        /// <summary>
        /// Starts the rights query and returns at once. The delegate is passed as the async state,
        /// so the callback can call EndInvoke on it. The progress bar opens after the work has
        /// started and is closed by the callback.
        /// </summary>
        private void LekerdezesAsync(DBVendegCsoport rekord)
        {
            try
            {
                _odKapuJogok.Clear();
                AsyncLekerdezesDelegate dlgt = _lekerdezes;
                dlgt.BeginInvoke(rekord, LekerdezesCallbackMethod, dlgt);
                Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false,
                    "Kérem várjon");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "LekerdezesAsync",
                    string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
            }
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // EndInvoke and the field write run on the UI thread through _context.Send, which also
            // waits until they finish. An exception is logged and shown, and the progress bar is
            // always closed.
            SendOrPostCallback callback = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    // AsyncState is the delegate given as the last BeginInvoke argument. EndInvoke
                    // returns its result, or rethrows here whatever the worker threw.
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    ObservableDictionary<int, VWJogEszkozCsoportVendegCsoport> odKapuJogok = del.EndInvoke(result);
                    _odKapuJogok = odKapuJogok;
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                        String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        /// <summary>
        /// Runs on the worker thread with a repository created for this call only, and fetches the
        /// rights stored for the group's Id.
        /// </summary>
        private ObservableDictionary<int, VWJogEszkozCsoportVendegCsoport> _lekerdezes(DBVendegCsoport rekord)
        {
            VWJogEszkozCsoportVendegCsoportRepository repo = new VWJogEszkozCsoportVendegCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
            return repo.VWJogEszkozCsoportVendegCsoportLekerdezesVendegCsoporthoz(rekord.Id);
        }

        /// <summary>
        /// Starts the insert on a worker thread and returns without waiting. The result reaches _r
        /// only through MentesCallbackMethod.
        /// </summary>
        private void MentesAsync(DBVendegCsoport rekord, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag> torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, Boolean isCsoportosJog)
        {
            try
            {
                AsyncMentesDelegate dlgt = _mentes;
                dlgt.BeginInvoke(rekord, tulajdonsagok, torolt, listJog, isCsoportosJog, MentesCallbackMethod, dlgt);
                Program.ShowProgressBar(string.Format("{0} mentése...", WINDOW_NAME), 100, false,
                    "Kérem várjon");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "MentesAsync",
                    string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Recovers the save delegate from the async state and stores its response in _r on the UI
        /// thread. Worker exceptions, rethrown by EndInvoke, are logged and leave _r unchanged. The
        /// progress bar closes in every case.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncMentesDelegate del = (AsyncMentesDelegate)result.AsyncState;
                    _r = del.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "MentesCallbackMethod",
                        String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        /// <summary>
        /// Runs on the worker thread. It inserts the group, then reloads its property list from the
        /// repository into rekord.TulajdonsagList, whatever the response reported.
        /// </summary>
        private EntityDBOperationResponse _mentes(DBVendegCsoport rekord, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag> torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, Boolean isCsoportosJog)
        {
            EntityDBOperationResponse response = _repoVendegCsoport.VendegCsoportRegisztracio(rekord, tulajdonsagok, torolt, listJog, isCsoportosJog);
            Dictionary<int, DBVendegCsoportTulajdonsag> tulLekerdezes = _repoVendegCsoport.VendegCsoportTulajdonsagLekerdezes(rekord);
            rekord.TulajdonsagList = tulLekerdezes;
            return response;
        }

        /// <summary>
        /// Starts the update on a worker thread and returns without waiting. The result reaches _r
        /// only through FrissitesCallbackMethod.
        /// </summary>
        private void FrissitesAsync(DBVendegCsoport originalRekord, DBVendegCsoport rekord, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag> torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, Boolean isCsoportosJog)
        {
            try
            {
                AsyncFrissitesDelegate dlgt = _frissites;
                dlgt.BeginInvoke(originalRekord, rekord, tulajdonsagok, torolt, listJog, isCsoportosJog, FrissitesCallbackMethod, dlgt);
                Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME), 100, false,
                    "Kérem várjon");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "FrissitesAsync",
                    string.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Same marshalling as the save callback, for the update delegate. The response lands in
        /// _r, or an update-specific error is logged and shown.
        /// </summary>
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncFrissitesDelegate del = (AsyncFrissitesDelegate)result.AsyncState;
                    _r = del.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "FrissitesCallbackMethod",
                        String.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        /// <summary>
        /// Runs on the worker thread. It sends both the pre-edit and the edited record to the
        /// repository, then reloads the stored properties into rekord.TulajdonsagList.
        /// </summary>
        private EntityDBOperationResponse _frissites(DBVendegCsoport originalRekord, DBVendegCsoport rekord, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag> torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, Boolean isCsoportosJog)
        {
            EntityDBOperationResponse response = _repoVendegCsoport.VendegCsoportFrissites(originalRekord, rekord, tulajdonsagok, torolt, listJog, isCsoportosJog);
            Dictionary<int, DBVendegCsoportTulajdonsag> tulLekerdezes = _repoVendegCsoport.VendegCsoportTulajdonsagLekerdezes(rekord);
            rekord.TulajdonsagList = tulLekerdezes;
            return response;
        }

        #endregion

    }
}
