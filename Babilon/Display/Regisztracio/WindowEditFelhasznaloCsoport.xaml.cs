/*
 * A WPF dialog for creating, editing or deleting a user group and choosing which program functions
 * belong to it. The private constructor prepares shared state, and onLoaded then fills the
 * attachment combo box and builds a tree of functions from either the stored group or the
 * logged-in user's rights. save_OnClick validates the input and then starts a repository call on a
 * background thread; the callbacks marshal the EntityDBOperationResponse back onto the UI thread
 * through the captured SynchronizationContext. The buttons report their outcome through
 * DialogResult, and the window unsubscribes its handlers when it closes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Babilon.Display.Controls;
using TalsaTix;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;
using MyScaleWindow = TalsaTix.WPF.Controls.MyScaleWindow;

namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditFelhasznaloCsoport : MyScaleWindow
    {
        private const string WINDOW_NAME = "Felhasználó csoport";
        /// <summary>
        /// Registered under the name "Entity" and read back through the Entity wrapper. Its default
        /// is null, so in create mode the caller must set Entity before the window loads, because
        /// onLoaded clears its FunctionList.
        /// </summary>
        public static readonly DependencyProperty FelhasznaloCsoportProperty = DependencyProperty.Register(
            "Entity",
            typeof(DBFelhasznaloCsoport),
            typeof(WindowEditFelhasznaloCsoport),
            new PropertyMetadata(null));

        /// <summary>
        /// Fixed by the public constructor; it selects the window title, the load branch and the
        /// repository call used on save.
        /// </summary>
        private readonly bool _isEditing;

        /// <summary>
        /// Last repository response. It starts as a communication error and is replaced by the
        /// delete call or by the async callbacks. save_OnClick and delete_OnClick read its Error
        /// and Message fields.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// Captured in the constructor so the worker-thread callbacks can run their bodies on the
        /// thread that created the window.
        /// </summary>
        private readonly SynchronizationContext _context;

        protected FelhasznaloCsoportRepository _repoFelhasznaloCsoport;

        /// <summary>
        /// Sets the size before InitializeComponent runs in the public constructor. OriginalEntity
        /// gets an empty group that a caller in edit mode is expected to replace before the window
        /// loads.
        /// </summary>
        private WindowEditFelhasznaloCsoport()
        {
            DesiredWidth = 620;
            DesiredHeight = 670;

            InitSize();

            _context = SynchronizationContext.Current;

            Loaded += onLoaded;
            Closed += WindowEditFelhasznaloCsoport_Closed;

            OriginalEntity = new DBFelhasznaloCsoport();

            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();

            _repoFelhasznaloCsoport = new FelhasznaloCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        public WindowEditFelhasznaloCsoport(bool isEditing)
            : this()
        {
            // Assigned before InitializeComponent so the title choice below already sees the mode.
            _isEditing = isEditing;
            InitializeComponent();

            if (IsEditing)
                Title = "Felhasználó csoport adatainak szerkesztése";
            else
                Title = "Új felhasználó csoport felvétele";
        }

        public DBFelhasznaloCsoport Entity
        {
            get { return (DBFelhasznaloCsoport)GetValue(FelhasznaloCsoportProperty); }
            set { SetValue(FelhasznaloCsoportProperty, value); }
        }

        public DBFelhasznaloCsoport OriginalEntity { get; set; }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribes at once so the setup runs only on the first Loaded event.
            Loaded -= onLoaded;

            try
            {
                cbCsatolo.ItemsSource = DataSources.Instance.Felhasznalo.ListCsatolo.OC;
                // When there is exactly one attachment it is preselected and hidden. Save
                // validation only demands a selection while the combo box is visible.
                if (DataSources.Instance.Felhasznalo.ListCsatolo.Count == 1)
                {
                    cbCsatolo.SelectedItem = DataSources.Instance.Felhasznalo.ListCsatolo.OC[0];

                    lCsatolo.Visibility = Visibility.Collapsed;
                    cbCsatolo.Visibility = Visibility.Collapsed;
                }

                if (IsEditing)
                {
                    // Reloads the group's functions from the repository and then edits a copy, so
                    // OriginalEntity keeps the pre-edit state that FrissitesAsync passes on as the
                    // original record.
                    OriginalEntity.FunctionList.Clear();
                    OriginalEntity.FunctionList = _repoFelhasznaloCsoport.FelhasznaloCsoportProgramFunkcioLekerdezes(OriginalEntity, DataSources.Instance.Felhasznalo);
                    Entity = OriginalEntity.Copy();

                    // Matches by Id rather than by reference because Entity holds a copy whose
                    // Csatolo is not one of the list instances.
                    foreach (DBCsatolo csatolo in cbCsatolo.ItemsSource)
                    {
                        if (csatolo.Id == Entity.Csatolo.Id)
                        {
                            cbCsatolo.SelectedItem = csatolo;
                            break;
                        }
                    }
                }
                else
                {
                    Entity.FunctionList.Clear();
                    // A new group starts with only the functions whose Jog is true in the
                    // logged-in user's own group. Each ProgramFunkcio is copied so edits do not
                    // reach that group.
                    foreach (var pf in DataSources.Instance.Felhasznalo.FelhasznaloCsoport.FunctionList.Values)
                    {
                        if (pf.Jog)
                        {
                            DBFelhasznaloCsoportProgramFunkcio f = new DBFelhasznaloCsoportProgramFunkcio();
                            f.ProgramFunkcio = pf.ProgramFunkcio.Copy();
                            Entity.FunctionList.Add(f.ProgramFunkcio.Id, f);
                        }
                    }
                }

                // Builds the tree from the children of the PROGRAM root; the root itself gets no
                // node.
                foreach (DBProgramFunkcio programfunkcio in DBProgramFunkcio.PROGRAM.ListGyerekProgramFunkcio)
                {
                    _createTreeView(tv, programfunkcio, Entity.FunctionList);
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading is logged and shown, and the window closes without a
                // DialogResult.
                Program.LogExceptionAndMessageBox(ex, "onLoaded", string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        private void WindowEditFelhasznaloCsoport_Closed(object sender, EventArgs e)
        {
            // Removes the handlers so the closed window no longer receives the buttons' events or
            // wheel scrolls.
            Closed -= WindowEditFelhasznaloCsoport_Closed;
            sv.PreviewMouseWheel -= ScrollViewer_PreviewMouseWheel;

            ucWEB.DeleteEvent -= delete_OnClick;
            ucWEB.SaveEvent -= save_OnClick;
            ucWEB.CancelEvent -= cancel_OnClick;
        }

        /// <summary>
        /// Recursively adds one TreeViewItem for pf and then one for each child under it. The
        /// header is a DBFelhasznaloCsoportProgramFunkcio displayed through the TreeViewItemStyle1
        /// resource.
        /// </summary>
        private void _createTreeView(ItemsControl parent, DBProgramFunkcio pf, Dictionary<int, DBFelhasznaloCsoportProgramFunkcio> entityFunctionList)
        {
            // A function already in the group uses the dictionary entry itself as header, so
            // changes made through the item act on Entity's list.
            if (entityFunctionList.ContainsKey(pf.Id))
            {
                TreeViewItem item = new TreeViewItem();
                item.Header = entityFunctionList[pf.Id];
                item.Style = FindResource("TreeViewItemStyle1") as Style;

                parent.Items.Add(item);

                foreach (DBProgramFunkcio gyerekpf in pf.ListGyerekProgramFunkcio)
                {
                    _createTreeView(item, gyerekpf, Entity.FunctionList);
                }
            }
            else
            {
                // A function missing from the group whose Id is below PROGRAM's Id is skipped
                // together with its whole subtree. For example, with PROGRAM.Id 100, a missing
                // function with Id 40 adds nothing.
                if (pf.Id < DBProgramFunkcio.PROGRAM.Id) return;

                TreeViewItem item = new TreeViewItem();
                // The missing function gets a new record with Jog set to true, used only as the
                // node header. It is not added to entityFunctionList.
                DBFelhasznaloCsoportProgramFunkcio pcpf = new DBFelhasznaloCsoportProgramFunkcio();
                pcpf.ProgramFunkcio = pf;
                pcpf.Jog = true;
                item.Header = pcpf;
                item.Style = FindResource("TreeViewItemStyle1") as Style;

                parent.Items.Add(item);

                foreach (DBProgramFunkcio gyerekpf in pf.ListGyerekProgramFunkcio)
                {
                    _createTreeView(item, gyerekpf, Entity.FunctionList);
                }
            }
        }

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Trimmed before checking, so the input " a " becomes "a" and fails the
                // two-character rule with the second message.
                var nev = nevTB.Text.Trim();

                #region Adat ellenőrzés

                string s = null;
                if (string.IsNullOrEmpty(nev))
                    s = "Kérem írjon be nevet!";
                else if (nev.Length < 2)
                    s = "A névnek legalább kettő karakter hosszúnak kell lennie!";
                else if (cbCsatolo.Visibility == Visibility.Visible && cbCsatolo.SelectedItem == null)
                    s = "Kérem válasszon logikai egységet!";

                if (!string.IsNullOrEmpty(s))
                {
                    MessageBoxWindow.Show(s, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Warning, null);
                    return;
                }

                #endregion

                #region Rekord frissitese

                // Both branches below save this attachment. The cast relies on validation; when
                // the combo box is hidden, the single attachment was preselected in onLoaded.
                Entity.Csatolo = (cbCsatolo.SelectedItem as DBCsatolo).Copy();

                #endregion

                #region Mentés

                if (IsEditing)
                {
                    //Szerkesztése
                    try
                    {
                        #region Adatok mentése

                        // Stops the logged-in user from changing their own group; the window stays
                        // open.
                        if (Entity.Id == DataSources.Instance.Felhasznalo.FelhasznaloCsoport.Id)
                        {
                            MessageBoxWindow.Show("Bejelentkezett felhasználó nem szerkesztheti a saját csoportját!", "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning, null);
                            return;
                        }

                        // Starts the update on a worker thread and shows the progress bar.
                        // FrissitesCallbackMethod stores the repository's answer in _r.
                        FrissitesAsync(OriginalEntity, Entity);

                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null);
                            e.Handled = false;
                        }
                        else
                        {
                            #region Log

                            Program.Logger.AddLog(
                                WINDOW_NAME,
                                TalsaTix.Log.LogLevel.Information,
                                string.Format("{0} mentése. Név: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));

                            #endregion

                            // Setting DialogResult closes the modal window with a success result.
                            DialogResult = true;
                        }

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                    }
                }
                else
                {
                    //Létrehozás
                    try
                    {
                        #region Adatok mentése

                        Entity.Nev = nevTB.Text.Trim();


                        MentesAsync(Entity);

                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null);
                            e.Handled = false;
                        }
                        else
                        {
                            // On success the response carries the new record's key, cast to the
                            // entity's int Id.
                            Entity.Id = (int)_r.Id;

                            #region Log

                            Program.Logger.AddLog(
                                WINDOW_NAME,
                                TalsaTix.Log.LogLevel.Information,
                                string.Format("{0} felvetele. Nev: {1}, FelhasznaloID: {2}", WINDOW_NAME, nev, DataSources.Instance.Felhasznalo.Id));

                            #endregion

                            DialogResult = true;
                        }

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the modal window with a false result, and nothing is saved.
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            // Deleting one's own group is refused, with a different message than the edit case.
            if (Entity.Id == DataSources.Instance.Felhasznalo.FelhasznaloCsoport.Id)
            {
                MessageBoxWindow.Show("Bejelentkezett felhasználó nem törölhet a saját csoportját!", "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning, null);
            }
            else
            {
                MessageBoxResult mbr = MessageBoxWindow.Show(
                        "Biztos törölni szeretné a felhasználó csoportot?",
                        Program.ProgramName + " - Törlés megerősítés",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question, null);

                if (mbr == MessageBoxResult.Yes)
                {
                    try
                    {
                        // Runs synchronously on the UI thread, unlike save, and shows no progress
                        // bar.
                        _r = _repoFelhasznaloCsoport.FelhasznaloCsoportTorles(Entity);

                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error, null);
                            e.Handled = false;
                        }
                        else
                        {
                            // Both delete and save end with DialogResult true, so this flag is
                            // what lets the caller tell a deletion apart.
                            Entity.IsDeleted = true;

                            #region Log

                            Program.Logger.AddLog(
                                WINDOW_NAME,
                                TalsaTix.Log.LogLevel.Information,
                                string.Format("{0} törlése. FelhasznaloCsoportId: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));

                            #endregion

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
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            // Moves the offset opposite to the wheel delta: a delta of +120 (wheel up) lowers
            // VerticalOffset by 120. Marking the event handled prevents the default scroll from
            // also running.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Its signature matches FelhasznaloCsoportRegisztracio, so the repository method can be
        /// wrapped and run with BeginInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBFelhasznaloCsoport felhasznalo);

        private void MentesAsync(DBFelhasznaloCsoport felhasznalo)
        {
            try
            {
                AsyncMentesDelegate dlgt = _repoFelhasznaloCsoport.FelhasznaloCsoportRegisztracio;
                // BeginInvoke runs the registration on a thread-pool thread. The delegate is
                // passed as AsyncState so the callback can call EndInvoke on the same instance.
                dlgt.BeginInvoke(felhasznalo, MentesCallbackMethod, dlgt);

                Program.ShowProgressBar(string.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "MentesAsync", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Runs on the worker thread after the registration finishes; all of its work is pushed to
        /// the UI thread.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate
            {
                try
                {
                    try
                    {
                        //átvesszük az adatokat
                        var result = ar;
                        var dlgt = (AsyncMentesDelegate)result.AsyncState;
                        // EndInvoke returns the repository's response, or rethrows any exception
                        // the repository raised. In that case the exception is only logged and _r
                        // keeps its previous value.
                        _r = dlgt.EndInvoke(result);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "MentesCallbackMethod", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                    }
                }
                finally
                {
                    // In finally, so the progress bar closes even when EndInvoke throws.
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the UI thread has run the callback.
            _context.Send(callback, ar);
        }

        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBFelhasznaloCsoport originalRekord, DBFelhasznaloCsoport rekord);

        /// <summary>
        /// Has no try/catch of its own, so an exception from BeginInvoke reaches the inner catch in
        /// save_OnClick.
        /// </summary>
        private void FrissitesAsync(DBFelhasznaloCsoport originalRekord, DBFelhasznaloCsoport rekord)
        {
            AsyncFrissitesDelegate dlgt = _repoFelhasznaloCsoport.FelhasznaloCsoportFrissites;
            dlgt.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, dlgt);

            Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate
            {
                try
                {
                    try
                    {
                        //átvesszük az adatokat
                        var result = ar;
                        var dlgt = (AsyncFrissitesDelegate)result.AsyncState;
                        // As with registration, a rethrown exception is only logged and leaves _r
                        // unchanged.
                        _r = dlgt.EndInvoke(result);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "FrissitesCallbackMethod", string.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                    }
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            _context.Send(callback, ar);
        }
    }
}
