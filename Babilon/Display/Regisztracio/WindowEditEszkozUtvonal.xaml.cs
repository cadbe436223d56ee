/*
 * Dialog for creating, editing or deleting a route (DBEszkozUtvonal) built from an ordered list of
 * nodes: one start node, any number of inner nodes and one end node. onLoaded fills the start, end
 * and all-node lists from DBEszkozUtvonalCsomopontProvider. When editing, it also loads the stored
 * route into Entity and preselects the combo boxes. The user builds
 * OCUtvonalBelsoEszkozUtvonalCsomopont with the move buttons, and save_OnClick numbers every node
 * into Entity and hands it to the repository on a delegate worker. The save and update results
 * come back into _r on the UI thread through the captured SynchronizationContext.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for WindowEditEszkozUtvonal.xaml
    /// </summary>
    public partial class WindowEditEszkozUtvonal
    {
        /// <summary>
        /// Used as the subject in every message box text, progress bar caption and log entry of
        /// this window.
        /// </summary>
        private const string WINDOW_NAME = "útvonal csomópont";

        #region Delegates

        /// <summary>
        /// Signatures match the repository methods, so BeginInvoke can run them on a thread-pool
        /// thread and EndInvoke can collect the result in the callbacks.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBEszkozUtvonal originalRekord, DBEszkozUtvonal rekord);
        public delegate void AsyncLekerdezesDelegate(DBEszkozUtvonal rekord);
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBEszkozUtvonal rekord);

        #endregion Delegates

        #region Field Members
        private bool _isEditing;
        /// <summary>
        /// Last repository response, shared by save, update and delete. It is overwritten by each
        /// callback and by the delete call.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// Captured in the constructor, so the window must be created on the UI thread for the
        /// callbacks' Send to marshal back to it.
        /// </summary>
        private System.Threading.SynchronizationContext _context;
        private EszkozUtvonalRepository _repoEszkozUtvonal;

        #endregion Field Members

        #region Static Property Members

        #region EntityProperty
        
        /// <summary>
        /// Defaults to null. onLoaded and save_OnClick dereference Entity without a check, so the
        /// caller must set it before the window loads.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(DBEszkozUtvonal), typeof(WindowEditEszkozUtvonal), new PropertyMetadata(null));
        
        public DBEszkozUtvonal Entity
        {
            get { return (DBEszkozUtvonal)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        #endregion EntityProperty

        #endregion Static Property Members

        #region Property Members

        #region OriginalRekord
        
        /// <summary>
        /// In edit mode it is cleared of nodes and refreshed from the repository, then copied into
        /// Entity. It is also passed to the update as the original state.
        /// </summary>
        public DBEszkozUtvonal OriginalEntity
        {
            get;
            set;
        }

        #endregion OriginalRekord

        #region ODStartEszkozUtvonalCsomopont

        /// <summary>
        /// Start-node candidates, keyed by node Id, from the provider's free-node query plus, when
        /// editing, the route's current start node.
        /// </summary>
        public ObservableDictionary<int, DBEszkozUtvonalCsomopont> ODStartEszkozUtvonalCsomopont
        {
            get;
            private set;
        }
            
        #endregion ODStartEszkozUtvonalCsomopont

        #region OsszesEszkozUtvonalCsomopont

        /// <summary>
        /// Pool of selectable nodes. The start combo returns its deselected node here and removes
        /// its newly selected one.
        /// </summary>
        public ObservableDictionary<int, DBEszkozUtvonalCsomopont> OsszesEszkozUtvonalCsomopont
        {
            get;
            private set;
        }

        #endregion

        #region OCUtvonalBelsoEszkozUtvonalCsomopont

        /// <summary>
        /// Inner nodes in route order. This order sets the Sorszam values written on save.
        /// </summary>
        public ObservableCollection<DBEszkozUtvonalCsomopont> OCUtvonalBelsoEszkozUtvonalCsomopont
        {
            get;
            private set;
        }
            
        #endregion OCUtvonalBelsoEszkozUtvonalCsomopont

        #region ODVegEszkozUtvonalCsomopont

        /// <summary>
        /// End-node candidates. They start as the same non-start nodes as
        /// OsszesEszkozUtvonalCsomopont and gain the current start node when editing.
        /// </summary>
        public ObservableDictionary<int, DBEszkozUtvonalCsomopont> ODVegEszkozUtvonalCsomopont
        {
            get;
            private set;
        }

        #endregion ODVegEszkozUtvonalCsomopont

        #region IsEditing

        /// <summary>
        /// Fixed at construction. It decides the title, the load path in onLoaded and whether save
        /// updates or inserts.
        /// </summary>
        public bool IsEditing
        {
            get { return _isEditing; }
        }
        #endregion IsEditing

        #endregion Property Members

        #region Constructor

        /// <summary>
        /// Shared setup run before InitializeComponent through the public constructor's this()
        /// call, so the collections exist before XAML bindings read them.
        /// </summary>
        private WindowEditEszkozUtvonal()
        {
            DesiredWidth = 843;
            DesiredHeight = 620;
            InitSize();

            _context = System.Threading.SynchronizationContext.Current;
            Loaded += onLoaded;
            OriginalEntity = new DBEszkozUtvonal();

            ODStartEszkozUtvonalCsomopont = new ObservableDictionary<int, DBEszkozUtvonalCsomopont>();
            OsszesEszkozUtvonalCsomopont = new ObservableDictionary<int, DBEszkozUtvonalCsomopont>();
            OCUtvonalBelsoEszkozUtvonalCsomopont = new ObservableCollection<DBEszkozUtvonalCsomopont>();
            ODVegEszkozUtvonalCsomopont = new ObservableDictionary<int, DBEszkozUtvonalCsomopont>();


            // Until a callback replaces it, _r stays in the state set by SetCommunicationError.
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();

            _repoEszkozUtvonal = new EszkozUtvonalRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        public WindowEditEszkozUtvonal(bool isEditing)
            :this()
        {       
            _isEditing = isEditing;
            InitializeComponent();

            // Selecting a navigation tree item switches the matching tab.
            tviAltalanos.Selected += tviAltalanos_Selected;
            tviCsomopont.Selected += tviCsomopont_Selected;
            
            if (IsEditing)
                Title = "Útvonal adatainak szerkesztése";
            else
                Title = "Új útvonal felvétele";

        }

        #endregion Constructor
        
        #region Event Subscribing Methods

        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            tiAltalanos.IsSelected = true;
        }

        private void tviCsomopont_Selected(object sender, RoutedEventArgs e)
        {
            tiCsomopont.IsSelected = true;
        }

        /// <summary>
        /// Runs once because it unsubscribes itself first. Any exception is logged and shown, and
        /// then the window closes.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Loaded -= onLoaded;

            try
            {
                cbCsatolo.ItemsSource = DataSources.Instance.Felhasznalo.ListCsatolo.OC;
                // With exactly one attachment unit there is nothing to choose. It is preselected
                // and its controls are hidden, which is why save only requires a choice while the
                // combo is visible.
                if (DataSources.Instance.Felhasznalo.ListCsatolo.Count == 1)
                {
                    cbCsatolo.SelectedItem = DataSources.Instance.Felhasznalo.ListCsatolo.OC[0];
                    lCsatolo.Visibility = Visibility.Collapsed;
                    cbCsatolo.Visibility = Visibility.Collapsed;
                    lCsatoloKotelezo.Visibility = Visibility.Collapsed;
                }
                foreach (DBEszkozUtvonalCsomopont rekord in DBEszkozUtvonalCsomopontProvider.Instance.SzabadLekerdezesAsync().Values)
                {
                    ODStartEszkozUtvonalCsomopont.Add(rekord.Id, rekord);
                }

                // The same non-start records go into both the all-node pool and the end-node list,
                // so one instance is shared by the two dictionaries.
                foreach (DBEszkozUtvonalCsomopont rekord in DBEszkozUtvonalCsomopontProvider.Instance.NemStartLekerdezesAsync().Values)
                {
                    OsszesEszkozUtvonalCsomopont.Add(rekord.Id, rekord);
                    ODVegEszkozUtvonalCsomopont.Add(rekord.Id, rekord);
                }

                if (IsEditing)
                {
                    // Both node lists are emptied before the reload, so the query and the Refresh
                    // into Entity do not add to stale nodes.
                    OriginalEntity.OCEszkozUtvonalCsomopont.Clear();
                    Entity.OCEszkozUtvonalCsomopont.Clear();
                    LekerdezesAsync(OriginalEntity);

                    Entity.Refresh(OriginalEntity);

                    // The deadline is shown in whole minutes. For example, 1 hour 30 minutes gives
                    // 90, and seconds are dropped by the int cast.
                    nbHatarido.Value = (int)Entity.Hatarido.TotalMinutes;

                    // The current start node is rebuilt from only its Id and name and added to
                    // both lists, so the stored start can be shown and reselected.
                    DBEszkozUtvonalCsomopont vanStart = new DBEszkozUtvonalCsomopont() { Id = Entity.StartUtvonalCsomopontId, Nev = Entity.StartUtvonalCsomopontNev};
                    ODStartEszkozUtvonalCsomopont.Add(vanStart.Id, vanStart);
                    ODVegEszkozUtvonalCsomopont.Add(vanStart.Id, vanStart);

                    // Items are matched by Id rather than by reference, because the list's
                    // instances differ from those inside Entity.
                    foreach (DBCsatolo rekord in cbCsatolo.ItemsSource)
                    {
                        if (rekord.Id == Entity.CsatoloId)
                        {
                            cbCsatolo.SelectedItem = rekord;
                            break;
                        }
                    }

                    foreach (DBEszkozUtvonalCsomopont rekord in Entity.GetBelsoUtvonalCsomopont())
                    {
                        OCUtvonalBelsoEszkozUtvonalCsomopont.Add(rekord);
                    }

                    // ItemsSource is set before selecting, because the selection loops enumerate
                    // the combo items.
                    cbStartUtvonalCsomopont.ItemsSource = ODStartEszkozUtvonalCsomopont.Values;
                    cbVegUtvonalCsomopont.ItemsSource = ODVegEszkozUtvonalCsomopont.Values;

                    foreach (DBEszkozUtvonalCsomopont rekord in (cbStartUtvonalCsomopont.ItemsSource))
                    {
                        if (rekord.Id == Entity.StartUtvonalCsomopontId)
                        {
                            cbStartUtvonalCsomopont.SelectedItem = rekord;
                            break;
                        }
                    }

                    // If the route has no end node, the end combo is left empty and save will ask
                    // for one.
                    DBEszkozUtvonalCsomopont rekordvegpont = Entity.GetVegUtvonalCsomopont();
                    if (rekordvegpont != null)
                    {
                        foreach (DBEszkozUtvonalCsomopont rekord in (cbVegUtvonalCsomopont.ItemsSource))
                        {
                            if (rekord.Id == rekordvegpont.Id)
                            {
                                cbVegUtvonalCsomopont.SelectedItem = rekord;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    cbStartUtvonalCsomopont.ItemsSource = ODStartEszkozUtvonalCsomopont.Values;
                    cbVegUtvonalCsomopont.ItemsSource = ODVegEszkozUtvonalCsomopont.Values;
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        #endregion Event Subscribing Methods

        #region Event Handling Methods

        /// <summary>
        /// Validation stops at the first failure. For example, the name "A" passes the empty check
        /// and fails the length check. Only then is Entity rebuilt and sent to the repository.
        /// </summary>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            #region Ellenorzesek

            string nev = nevTB.Text.Trim();
            string hiba = null;

            if (String.IsNullOrEmpty(nev)) hiba = "Kérem írjon be nevet!";
            else if (nev.Length < 2) hiba = "A névnek legalább kettő karakter hosszúnak kell lennie!";
            else if (cbCsatolo.Visibility == Visibility.Visible && cbCsatolo.SelectedItem == null) hiba = "Kérem válasszon logikai egységet!";
            else if (cbStartUtvonalCsomopont.SelectedItem == null) hiba = "Kérem válasszon kezdő ellenörzőpontot!";
            else if (cbVegUtvonalCsomopont.SelectedItem == null) hiba = "Kérem válasszon vég ellenörzőpontot!";

            #endregion Ellenorzesek

            if (!String.IsNullOrEmpty(hiba))
            {
                MessageBoxWindow.Show(hiba, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            DBEszkozUtvonalCsomopont vanKiindulasi = cbStartUtvonalCsomopont.SelectedItem as DBEszkozUtvonalCsomopont;
            DBEszkozUtvonalCsomopont vanCel = cbVegUtvonalCsomopont.SelectedItem as DBEszkozUtvonalCsomopont;

            // When the attachment combo is hidden, its single item was preselected in onLoaded, so
            // SelectedItem is not null here.
            Entity.CsatoloId = (cbCsatolo.SelectedItem as DBCsatolo).Id;
            Entity.StartUtvonalCsomopontId = vanKiindulasi.Id;
            Entity.StartUtvonalCsomopontNev = vanKiindulasi.Nev;
            Entity.Hatarido = TimeSpan.FromMinutes(nbHatarido.Value);
            // The node list is rebuilt from scratch on every save attempt, so a failed attempt
            // leaves no duplicates.
            Entity.OCEszkozUtvonalCsomopont.Clear();

            // Sorszam is assigned in route order. With two inner nodes, start gets 1, the inner
            // nodes get 2 and 3, and the end gets 4. The numbers are written on the combo and list
            // items, and copies are added.
            int i = 1;
            vanKiindulasi.Sorszam = i++;
            Entity.OCEszkozUtvonalCsomopont.Add(vanKiindulasi.Copy());

            foreach (DBEszkozUtvonalCsomopont rekord in OCUtvonalBelsoEszkozUtvonalCsomopont)
            {
                rekord.Sorszam = i++;
                Entity.OCEszkozUtvonalCsomopont.Add(rekord.Copy());
            }

            vanCel.Sorszam = i;
            Entity.OCEszkozUtvonalCsomopont.Add(vanCel.Copy());

            // In edit mode Entity.Nev is not taken from nevTB here, unlike in the insert branch
            // below.
            if (IsEditing)
            {
                try
                {
                    FrissitesAsync(OriginalEntity, Entity);

                    // A positive Error shows the repository message and keeps the dialog open.
                    // Otherwise the change is logged and DialogResult true closes the dialog.
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} mentése. Név: {1}, FelhasználóID: {2}",
                            WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
            }
            else
            {
                try
                {
                    Entity.Nev = nevTB.Text.Trim();

                    MentesAsync(Entity);

                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // On success the new record's key comes back in _r.Id and is copied into
                        // Entity for the caller.
                        Entity.Id = (int)_r.Id;

                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} felvétele. Név: {1}, FelhasználóID: {2}",
                            WINDOW_NAME, nev, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
            }
        }

        /// <summary>
        /// Closes the dialog with a false result and does not change the stored route.
        /// </summary>
        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Deletion runs synchronously after a Yes answer. On success Entity.IsDeleted is set so
        /// the caller can tell the route was removed.
        /// </summary>
        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxWindow.Show("Biztos törölni szeretné az útvonalat?",
                Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    _r = _repoEszkozUtvonal.EszkozUtvonalTorles(Entity);

                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        Entity.IsDeleted = true;

                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} törlése. Id: {1}; FelhasznaloID: {2}",
                            WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "delete_OnClick", String.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
                }
            }
        }

        /// <summary>
        /// Keeps the pool and inner list consistent with the start choice. The previously selected
        /// start returns to the pool, and the new start is removed from the inner route and from
        /// the pool. Exceptions are logged and shown.
        /// </summary>
        private void cbStartUtvonalCsomopont_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MyComboBox currenntlySelectedCB = sender as MyComboBox;
                DBEszkozUtvonalCsomopont currenntlySelectedComboBoxRekord = currenntlySelectedCB.SelectedItem as DBEszkozUtvonalCsomopont;
                if (e.RemovedItems != null)
                {
                    foreach (DBEszkozUtvonalCsomopont rekord in e.RemovedItems)
                    {
                        OsszesEszkozUtvonalCsomopont.Add(rekord.Id, rekord);
                    }
                }

                if (currenntlySelectedComboBoxRekord != null)
                {

                    // Matches are gathered first and removed afterwards, because removing from the
                    // collection while enumerating it would throw.
                    List<DBEszkozUtvonalCsomopont> tmpRekords = new List<DBEszkozUtvonalCsomopont>();
                    foreach (DBEszkozUtvonalCsomopont rekord in OCUtvonalBelsoEszkozUtvonalCsomopont)
                    {
                        if (rekord.Id == currenntlySelectedComboBoxRekord.Id)
                            tmpRekords.Add(rekord);

                    }
                    foreach (DBEszkozUtvonalCsomopont rekord in tmpRekords)
                    {
                        OCUtvonalBelsoEszkozUtvonalCsomopont.Remove(rekord);
                    }

                    tmpRekords.Clear();


                    if (OsszesEszkozUtvonalCsomopont.ContainsKey(currenntlySelectedComboBoxRekord.Id))
                        OsszesEszkozUtvonalCsomopont.Remove(currenntlySelectedComboBoxRekord.Id);
                }               
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "cbStartUtvonalCsomopont_SelectionChanged", String.Format("Hiba az ellenőrzőpont kiválasztásakor!"));
            }

        }

        /// <summary>
        /// Copies of the selected nodes are appended, so a node can appear in the route more than
        /// once. Later Sorszam changes also do not touch the source list's items.
        /// </summary>
        private void moveToRight_OnClick(object sender, RoutedEventArgs e)
        {
            List<DBEszkozUtvonalCsomopont> deepcopyRekords = new List<DBEszkozUtvonalCsomopont>();
            foreach (DBEszkozUtvonalCsomopont rekord in listBox1.SelectedItems)
            {
                deepcopyRekords.Add(rekord.Copy());
            }

            foreach (DBEszkozUtvonalCsomopont rekord in deepcopyRekords)
            {
                OCUtvonalBelsoEszkozUtvonalCsomopont.Add(rekord);
            }            
        }

        /// <summary>
        /// The selected items are snapshotted first, because removing them changes
        /// listBox2.SelectedItems during the loop.
        /// </summary>
        private void moveToLeft_OnClick(object sender, RoutedEventArgs e)
        {
            List<DBEszkozUtvonalCsomopont> CopyOrRecords = new List<DBEszkozUtvonalCsomopont>();
            foreach (DBEszkozUtvonalCsomopont rekord in listBox2.SelectedItems)
            {
                CopyOrRecords.Add(rekord);
            }

            foreach (DBEszkozUtvonalCsomopont rekord in CopyOrRecords)
            {
                OCUtvonalBelsoEszkozUtvonalCsomopont.Remove(rekord);
            }            
        }

        private void moveAllToRight_OnClick(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Empties the inner route. Start and end selections are not affected.
        /// </summary>
        private void moveAllToLeft_OnClick(object sender, RoutedEventArgs e)
        {
            OCUtvonalBelsoEszkozUtvonalCsomopont.Clear();
        }
        
        /// <summary>
        /// Marks the bubbling SelectionChanged event as handled so it does not reach handlers on
        /// ancestor elements.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }


        #endregion Event Handling Methods

        #region Private Methods

        /// <summary>
        /// Sets a default error message, starts the insert on a worker thread and then shows the
        /// progress bar. The callback stores the repository's response in _r.
        /// </summary>
        private void MentesAsync(DBEszkozUtvonal rekord)
        {
            _r.Message = String.Format("Hiba az {0} mentésekor!", WINDOW_NAME);
            AsyncMentesDelegate worker = new AsyncMentesDelegate(_repoEszkozUtvonal.EszkozUtvonalRegisztracio);
            worker.BeginInvoke(rekord, MentesCallbackMethod, worker);
            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME),100,false);
        }

        /// <summary>
        /// Runs on the worker thread and uses Send to finish on the UI thread. An exception from
        /// EndInvoke is only logged, so _r keeps its earlier value, and the progress bar is closed
        /// either way.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            _context.Send(delegate(Object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncMentesDelegate del = (AsyncMentesDelegate)iar.AsyncState;
                    _r = del.EndInvoke(iar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "MentesCallbackMethod", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            }, ar);
        }

        /// <summary>
        /// Same pattern as MentesAsync, but it passes both the original and the edited route to the
        /// repository's update.
        /// </summary>
        private void FrissitesAsync(DBEszkozUtvonal originalRekord, DBEszkozUtvonal rekord)
        {
            _r.Message = String.Format("Hiba a {0} frissítésekor!", WINDOW_NAME);
            AsyncFrissitesDelegate worker = new AsyncFrissitesDelegate(_repoEszkozUtvonal.EszkozUtvonalFrissites);
            worker.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, worker);
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME));
        }

        /// <summary>
        /// On an exception _r is left unchanged, and the progress bar is always closed on the UI
        /// thread.
        /// </summary>
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            _context.Send(delegate(Object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncFrissitesDelegate del = (AsyncFrissitesDelegate)iar.AsyncState;
                    _r = del.EndInvoke(iar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "FrissitesCallbackMethod", String.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            }, ar);
        }

        /// <summary>
        /// Runs _lekerdezes on a worker thread. The record passed in is refreshed in place there,
        /// and no response goes to _r.
        /// </summary>
        private void LekerdezesAsync(DBEszkozUtvonal rekord)
        {
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(_lekerdezes);
            worker.BeginInvoke(rekord, LekerdezesCallbackMethod, worker);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME));
        }

        /// <summary>
        /// An exception from the query is caught and logged on the UI thread through Send, and the
        /// progress bar is closed.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            _context.Send(delegate(Object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)iar.AsyncState;
                    del.EndInvoke(iar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            }, ar);
        }

        /// <summary>
        /// Queries with a copy of the record, then copies the result back into the given instance,
        /// so callers keep holding the same object.
        /// </summary>
        private void _lekerdezes(DBEszkozUtvonal rekord)
        {
            DBEszkozUtvonal tmpRekord = _repoEszkozUtvonal.EszkozUtvonalLekerdezes(rekord.Copy());
            rekord.Refresh(tmpRekord);
        }

#endregion Private Methods
    }
}
