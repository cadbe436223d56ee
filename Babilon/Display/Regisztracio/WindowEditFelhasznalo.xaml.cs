/*
 * A dialog for creating, editing or deleting one user account. A private constructor prepares the
 * size, the UI synchronization context, the device list (non-virtual devices only) and the
 * repository, and the public constructor adds the edit/new flag and the title. When the window
 * loads it fills the combo boxes and, when editing, loads the user's devices, couplers and device
 * groups on a background delegate. It then builds the coupler tree from copies. The Save, Delete
 * and device-move buttons change Entity. Background work posts its results back through the
 * captured SynchronizationContext into the shared response field _r, which the button handlers
 * then check for Error.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Threading;
using System.ServiceModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using TalsaTix.WPF.Windows;
using System.Collections.Generic;
using TalsaTix.Classes;

using TalsaTix.Log;
namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditFelhasznalo
    {
        /// <summary>
        /// Backing store for the Entity property, registered under the name "Entity" with a null
        /// default, so Entity is null until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty FelhasznaloProperty =
                                                                                  DependencyProperty.Register("Entity",
                                                                                                              typeof(DBFelhasznalo),
                                                                                                              typeof(WindowEditFelhasznalo),
                                                                                                              new PropertyMetadata(null));
        /// <summary>
        /// Used in the progress-bar texts, error messages and as the log source name.
        /// </summary>
        private const string WINDOW_NAME = "Felhasználó";
        private readonly bool _isEditing;

        /// <summary>
        /// The last database response. A positive Error means failure and Message holds the text
        /// shown to the user.
        /// </summary>
        private EntityDBOperationResponse _r;



        /// <summary>
        /// The context of the thread that built the window. The async callbacks use it to run their
        /// UI work on that thread, so the window must be created on the UI thread.
        /// </summary>
        private readonly SynchronizationContext _context;
        /// <summary>
        /// Copies of every coupler, keyed by Id. The tree view shows these, and Save reads their
        /// Jog flags back into Entity.ListCsatolo.
        /// </summary>
        private ObservableDictionary<short, DBCsatolo> _dictCsatolo;

        protected FelhasznaloRepository _repoFelhasznalo;

        private WindowEditFelhasznalo()
        {
            // Sets the wanted size before InitSize, which reads DesiredWidth and DesiredHeight.
            DesiredWidth = 843;
            DesiredHeight = 650;
            InitSize();
            _context = SynchronizationContext.Current;
            Loaded += onLoaded;
            OriginalEntity = new DBFelhasznalo();

            // Holds the devices that can still be assigned (the left list). Virtual device types
            // are filtered out here.
            OsszesEszkoz = new ObservableCollection<DBDevice>();

            foreach (DBDevice device in DataSources.Instance.Eszkozok.Values)
                if (!TalsaTix.Devices.Parser.CheckIsVirtualDevice(device.EszkozTipus.Id))
                    OsszesEszkoz.Add(device);

            _r = new EntityDBOperationResponse();
            // Starts in the communication-error state, so until a callback replaces it, _r reports
            // an error.
            _r.SetCommunicationError();

            _repoFelhasznalo = new FelhasznaloRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// The edit flag is readonly, so only a constructor can set it. InitializeComponent runs
        /// after the shared setup in this().
        /// </summary>
        public WindowEditFelhasznalo(Boolean isEditing)
            : this()
        {
            _isEditing = isEditing;

            InitializeComponent();

            // Selecting a node in the side tree switches the matching tab page.
            tviAltalanos.Selected += tviAltalanos_Selected;

            tviEszkoz.Selected += tviEszkoz_Selected;
            tviLogikaiEgyseg.Selected += tviLogikaiEgyseg_Selected;

            if (IsEditing)
                Title = "Felhasználó adatainak szerkesztése";
            else
                Title = "Új felhasználó felvétele";
        }

        #region Properties

        public DBFelhasznalo Entity
        {
            get { return (DBFelhasznalo)GetValue(FelhasznaloProperty); }
            set { SetValue(FelhasznaloProperty, value); }
        }

        public DBFelhasznalo OriginalEntity { get; set; }

        public ObservableCollection<DBDevice> OsszesEszkoz { get; private set; }

        public Boolean IsEditing
        {
            get { return _isEditing; }
        }

        #endregion

        #region Események

        /// <summary>
        /// Runs once: the handler removes itself first, so reloading the window does not repeat the
        /// setup.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Loaded -= onLoaded;

            try
            {

                // Fills the combo box with the provider's group collection. The edit branch below
                // searches the same collection so that SelectedItem matches an item in
                // ItemsSource.
                cbCsoport.ItemsSource = DBFelhasznaloCsoportProvider.Instance.GetOsszesFelhasznaloCsoport().OC;

                List<DBVendeg> listVendeg = new List<DBVendeg>(DBVendegProvider.Instance.GetOsszesVendeg().Values);
                // A placeholder guest with Id 0 is put first, so saving with it selected stores
                // VendegId 0 and the name "Nincs megadva".
                DBVendeg ures = new DBVendeg { Id = 0, Nev = "Nincs megadva" };
                listVendeg.Insert(0, ures);
                cbVendeg.ItemsSource = listVendeg;


                if (IsEditing)
                {
                    // Starts the background load of the user's devices, couplers and device
                    // groups. The lines below go on at once, without waiting for the load to
                    // finish.
                    LekerdezesAsync(OriginalEntity);

                    Entity.Refresh( OriginalEntity );

                    // Groups and guests are found by Id, because Entity holds different instances
                    // from the ones in the combo boxes.
                    foreach (DBFelhasznaloCsoport fc in DBFelhasznaloCsoportProvider.Instance.GetOsszesFelhasznaloCsoport().OC)
                        if (fc.Id == Entity.FelhasznaloCsoport.Id)
                        {
                            cbCsoport.SelectedItem = fc;
                            break;
                        }

                    foreach (DBVendeg vendeg in listVendeg)
                        if (vendeg.Id == Entity.VendegId)
                        {
                            cbVendeg.SelectedItem = vendeg;
                            break;
                        }
                   


                    // Devices already assigned to the user are taken out of the available list, so
                    // each device shows on only one side.
                    foreach (DBDevice device in DataSources.Instance.Eszkozok.Values)
                        if (Entity.ODEszkozok.ContainsKey(device.Id))
                        {
                            OsszesEszkoz.Remove(device);
                        }

                    // Both password boxes get the stored password, so the match check in Save
                    // passes when nothing is retyped.
                    jelszo2PB.Password = jelszo1PB.Password = Entity.Jelszo;

                    // When users edit their own account, the logical-unit page is hidden.
                    if (Entity.Id == DataSources.Instance.Felhasznalo.Id)
                    {
                        tviLogikaiEgyseg.Visibility = Visibility.Collapsed;

                    }
                }

                _dictCsatolo = new ObservableDictionary<short, DBCsatolo>();

                // Each coupler is copied with Jog cleared, so ticking nodes changes only this
                // window's copies and not the provider's objects.
                foreach (DBCsatolo gyerek in DBCsatoloProvider.Instance.GetOsszesCsatolo().Values)
                {
                    DBCsatolo copy = gyerek.Copy();
                    copy.Jog = false;
                    _dictCsatolo.Add(copy.Id, copy);
                }
                // Links the copies into parent/child lists. The node with key 0 is then used as
                // the root of the tree.
                DBCsatolo.CreateCsatoloTreeView( _dictCsatolo );
                DBCsatolo root = _dictCsatolo[0];

                _createTreeView(tv, root);


            }
            catch (Exception exception)
            {
                // Any failure during setup is logged and shown, and the window is closed.
                Program.LogExceptionAndMessageBox(exception,
                                                  "onLoaded",
                                                  String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }

        }

        /// <summary>
        /// Walks the coupler tree recursively. Only couplers the logged-in user may access get a
        /// TreeViewItem. For a coupler the user may not see, current stays the parent, so its
        /// visible children go up to the nearest shown ancestor. For example, if root 0 is not in
        /// the user's list, its children become top-level items of tv. Jog is set for couplers the
        /// edited user already has.
        /// </summary>
        private void _createTreeView(ItemsControl parent, DBCsatolo cs)
        {
            ItemsControl current = parent;


            if (DataSources.Instance.Felhasznalo.ListCsatolo.ContainsKey(cs.Id))
            {
                if (Entity.ListCsatolo.ContainsKey(cs.Id))
                    cs.Jog = true;

                TreeViewItem tvi = new TreeViewItem();
                tvi.Header = cs;
                tvi.Style = FindResource("TreeViewItemStyleCsatolo") as Style;
                tvi.IsExpanded = true;
                parent.Items.Add(tvi);
                current = tvi;
            }


            foreach (DBCsatolo childI in cs.ListGyerekCsatolo)
            {
                _createTreeView(current, childI);
            }

        }

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            // Name and passwords are trimmed before checking, so "ab " counts as length 2 and is
            // rejected.
            String nev = nevTB.Text.Trim();
            String jelszo1 = jelszo1PB.Password.Trim();
            String jelszo2 = jelszo2PB.Password.Trim();

            String hibaSzoveg = null;

            // The checks run in order and only the first failing rule's message is shown. SMS and
            // email alerts need a phone number or an email address.
            if (String.IsNullOrEmpty(nev))
                hibaSzoveg = "Kérem írjon be nevet!";
            else if (nev.Length < 3)
                hibaSzoveg = "A névnek legalább három karakter hosszúnak kell lennie!";
            else if (String.IsNullOrEmpty(jelszo1))
                hibaSzoveg = "Kérem írjon be jelszót!";
            else if (jelszo1.Length < 3)
                hibaSzoveg = "A jelszónak legalább három karakter hosszúnak kell lennie!";
            else if (!jelszo1.Equals(jelszo2))
                hibaSzoveg = "A beírt jelszó és a megerősítés nem egyező!";
            else if (cbCsoport.SelectedItem == null)
                hibaSzoveg = "Kérem válaszzon felhasználói csoportot!";
            else if (Entity.IsSMSErtesites && String.IsNullOrEmpty( Entity.Telefonszam ) )
                hibaSzoveg = "Ha szeretne sms értesítést kapni, akkor kérem adjon meg telefonszámot!";
            else if (Entity.IsEmailErtesites && String.IsNullOrEmpty(Entity.Email))
                hibaSzoveg = "Ha szeretne email értesítést kapni, kérem adjon meg email címet!";

            if (!String.IsNullOrEmpty(hibaSzoveg))
            {
                MessageBoxWindow.Show(hibaSzoveg, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation, null, false );
                return;
            }
           
            // Rebuilds the user's coupler rights from scratch: only copies whose Jog is set are
            // kept.
            Entity.ListCsatolo.Clear();
            foreach (DBCsatolo item in _dictCsatolo.Values)
            {
                if (item.Jog)
                    Entity.ListCsatolo.Add(item.Id, item);
            }

            // Sets the guest only when a DBVendeg is selected. With no selection, the entity keeps
            // its current guest.
            DBVendeg selectedVendeg = cbVendeg.SelectedItem as DBVendeg;
            if (selectedVendeg != null)
            {
                Entity.VendegId = selectedVendeg.Id;
                Entity.VendegNev = selectedVendeg.Nev;
            }


            if (IsEditing)
            {
                try
                {
                    Entity.Jelszo = jelszo1PB.Password.Trim();
                    // The selected group is copied, so the entity does not share the combo box's
                    // instance.
                    Entity.FelhasznaloCsoport = ((DBFelhasznaloCsoport)cbCsoport.SelectedItem).Copy();

                    // Starts the update on a background delegate. The check below reads _r as it
                    // stands when this call returns.
                    FrissitesAsync(OriginalEntity, Entity);
                    // A positive Error stops the save, shows the response message and keeps the
                    // dialog open.
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null, false );
                        e.Handled = false;
                        return;
                    }

                    Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, "Felhasznalo mentese. Nev: {0}, FelhasznaloID: {1}", Entity.Nev, DataSources.Instance.Felhasznalo.Id);

                    // Setting DialogResult closes the dialog and reports success to the caller.
                    DialogResult = true;
                }
                catch (Exception exception)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exception,
                                             "mentes_OnClick",
                                             String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
            }
            else
            {
                try
                {
                    Entity.Nev = nevTB.Text.Trim();
                    Entity.Jelszo = jelszo1PB.Password.Trim();
                    Entity.FelhasznaloCsoport = ((DBFelhasznaloCsoport)cbCsoport.SelectedItem).Copy();
                    
                    // Starts the insert on a background delegate and then checks _r in the same
                    // way as the update branch.
                    MentesAsync(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null, false );
                        e.Handled = false;
                        return;
                    }

                    // The new record's key comes back in the response and is stored on the entity.
                    Entity.Id = (int)_r.Id;

                    Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, "Felhasznalo felvetele. Nev: {0}, FelhasznaloID: {1}", nev, DataSources.Instance.Felhasznalo.Id);

                    DialogResult = true;
                }
                catch (Exception exception)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exception,
                                             "mentes_OnClick",
                                             String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            // The logged-in user cannot delete their own record, so this check runs before the
            // confirmation prompt.
            if (DataSources.Instance.Felhasznalo.Id == Entity.Id)
            {
                MessageBoxWindow.Show("Bejelentkezett felhasználó nem törölheti saját magát!", Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null, false);
                return;
            }

            MessageBoxResult result = MessageBoxWindow.Show("Biztos törölni szeretné a felhasználót?",
                                                  Program.ProgramName + " - Törlés megerősítés",
                                                  MessageBoxButton.YesNo,
                                                  MessageBoxImage.Question, null, false );
            if (MessageBoxResult.Yes == result)
            {
                try
                {
                    // Unlike save, the delete runs synchronously on the UI thread, and its
                    // response replaces _r directly.
                    _r = _repoFelhasznalo.FelhasznaloTorles(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null, false);
                        e.Handled = false;
                        return;
                    }

                    // Marks the entity as deleted so the caller can tell a deletion from an edit,
                    // since both return DialogResult true.
                    Entity.IsDeleted = true;

                    Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, "Felhasznalo torlese. Felhasznalo: {0}; FelhasznaloID: {1}", Entity.ToString(), DataSources.Instance.Felhasznalo.Id);

                    DialogResult = true;
                }
                catch (Exception exception)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exception,
                                              "delete_OnClick",
                                              String.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
                }
            }
        }

        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            tiAltalanos.IsSelected = true;
        }


        private void tviEszkoz_Selected(object sender, RoutedEventArgs e)
        {
             tiEszkoz.IsSelected = true;
        }

        private void tviLogikaiEgyseg_Selected(object sender, RoutedEventArgs e)
        {
            tiLogikaiEgyseg.IsSelected = true;
        }


        /// <summary>
        /// The selection is copied to a list first, because removing items from OsszesEszkoz
        /// changes SelectedItems and would break a loop over it.
        /// </summary>
        private void moveToRight_OnClick(object sender, RoutedEventArgs e)
        {
            List<DBDevice> tmp = new List<DBDevice>();

            foreach (DBDevice device in listBox1.SelectedItems)
            {
                tmp.Add( device );
            }

            foreach (DBDevice device in tmp)
            {
                // Each selected device moves to the user's devices, keyed by its Id.
                Entity.ODEszkozok.Add(device.Id, device);
                OsszesEszkoz.Remove( device );
            }    
        }

        private void moveToLeft_OnClick(object sender, RoutedEventArgs e)
        {
            // Copies the selection first, for the same reason as moveToRight, then returns each
            // device to the available list.
            List<DBDevice> tmp = new List<DBDevice>();
            foreach (DBDevice device in listBox2.SelectedItems)
            {
                tmp.Add(device);
            }

            foreach (DBDevice device in tmp)
            {
                Entity.ODEszkozok.Remove(device.Id);
                OsszesEszkoz.Add( device );
            }    
        }

        /// <summary>
        /// Copies every listed device to the user, then clears the available list after the loop,
        /// so the collection is not changed while it is being enumerated.
        /// </summary>
        private void moveAllToRight_OnClick(object sender, RoutedEventArgs e)
        {
            foreach (DBDevice device in listBox1.Items)
            {
                Entity.ODEszkozok.Add(device.Id, device);
            }

            OsszesEszkoz.Clear();
        }

        /// <summary>
        /// Returns every assigned device to the available list, then empties the user's device
        /// dictionary.
        /// </summary>
        private void moveAllToLeft_OnClick(object sender, RoutedEventArgs e)
        {
            foreach (DBDevice device in listBox2.Items)
            {
                OsszesEszkoz.Add(device);
            }

            Entity.ODEszkozok.Clear();
        }


        /// <summary>
        /// Marks the list box selection change as handled, so the routed event does not bubble up
        /// to the enclosing selectors, such as the tab control.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        #endregion

        #region Aszinkron rekordok lekérdezése a kapcsolódó táblákból (listák)

        public delegate void AsyncLekerdezesDelegate(DBFelhasznalo rekord);

        /// <summary>
        /// The delegate runs _lekerdezes on a thread-pool thread. The delegate is passed as the
        /// async state so the callback can call EndInvoke on it, and the progress bar is shown
        /// after the work has started.
        /// </summary>
        private void LekerdezesAsync(DBFelhasznalo rekord)
        {
            AsyncLekerdezesDelegate del = _lekerdezes;
            AsyncCallback callback = LekerdezesCallbackMethod;
            del.BeginInvoke(rekord, callback, del);

            Program.ShowProgressBar( String.Format( "{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon" );
        }

        /// <summary>
        /// Called on the worker thread when the load ends. _context.Send runs the EndInvoke and the
        /// progress-bar close on the UI thread, and the worker waits until that has finished.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    // EndInvoke rethrows any exception from _lekerdezes here, on the UI thread.
                    // The exception is only logged, and the finally closes the progress bar.
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    del.EndInvoke(result);
                }
                catch (Exception exception)
                {
                    Program.LogException(exception,
                                         "LekerdezesCallbackMethod",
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
        /// A szinkron lekérdezés, amit majd aszinkron hajtunk végre
        /// </summary>
        private void _lekerdezes(DBFelhasznalo entity)
        {
            // The three repository queries run on the background thread, each with its own
            // repository info.
            ObservableDictionary<uint, DBDevice> odDevices = _repoFelhasznalo.SajatEszkozLekerdezes(entity);

            var repoCsatolo = new CsatoloRepository(DataSources.Instance.CreateRepositoryInfo());
            ObservableDictionary<short, DBCsatolo> odCsatolo = repoCsatolo.CsatoloLekerdezesFelhasznalohoz(entity);

            var repoEszkozCsoport = new SajatEszkozCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
            ObservableDictionary<int, DBSajatEszkozCsoport> odEszkozCsoport = repoEszkozCsoport.SajatEszkozCsoportLekerdezes(entity);

            // The results are assigned through _context.Send, so the entity's properties change on
            // the UI thread, and the worker waits until the assignment is done.
            SendOrPostCallback postAction = delegate
            {
                entity.ODEszkozok = odDevices;
                entity.ListCsatolo = odCsatolo;
                entity.ListEszkozCsoport = odEszkozCsoport;
            };

            _context.Send(postAction, null);
        }

        #endregion

        #region Aszinkron rekordok felvétele a kapcsolódó táblákba

        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBFelhasznalo rekord);

        /// <summary>
        /// Binds the delegate to the repository's registration method. The response it returns
        /// reaches _r through MentesCallbackMethod.
        /// </summary>
        private void MentesAsync(DBFelhasznalo rekord)
        {
            AsyncMentesDelegate del = _repoFelhasznalo.FelhasznaloRegisztracio;
            AsyncCallback callback = MentesCallbackMethod;
            del.BeginInvoke(rekord, callback, del);

            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");

        }

        /// <summary>
        /// Runs on the UI thread through _context: it stores the registration response in _r. If
        /// EndInvoke throws, the exception is logged and _r keeps its previous value. The progress
        /// bar is closed in every case.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncMentesDelegate del = (AsyncMentesDelegate)result.AsyncState;
                    _r = del.EndInvoke(result);
                }
                catch (Exception exception)
                {
                    Program.LogException(exception,
                                         "MentesCallbackMethod",
                                         String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            _context.Send(callback, ar);
        }

        #endregion

        #region Aszinkron rekordok frissítése a kapcsolódó táblába

        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBFelhasznalo originalRekord, DBFelhasznalo rekord);

        /// <summary>
        /// Like MentesAsync, but it passes the original and the edited record so the repository can
        /// compare them.
        /// </summary>
        private void FrissitesAsync(DBFelhasznalo originalRekord, DBFelhasznalo rekord)
        {
            AsyncFrissitesDelegate del = _repoFelhasznalo.FelhasznaloFrissites;
            AsyncCallback callback = FrissitesCallbackMethod;
            del.BeginInvoke(originalRekord, rekord, callback, del);

            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");

        }

        /// <summary>
        /// Marshals to the UI thread, stores the update response in _r, logs any exception and
        /// always closes the progress bar.
        /// </summary>
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncFrissitesDelegate del = (AsyncFrissitesDelegate)result.AsyncState;
                    _r = del.EndInvoke(result);
                }
                catch (Exception exception)
                {
                    Program.LogException(exception,
                                         "MentesCallbackMethod",
                                         String.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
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
