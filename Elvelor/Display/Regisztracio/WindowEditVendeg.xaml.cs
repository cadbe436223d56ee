/*
 * A WPF dialog that creates, edits or deletes a guest (DBVendeg) record: its name, its guest
 * group, an optional picture attachment and the per-group property values shown in a list. On load
 * it selects the entity's group and starts a background query that loads the attachment (only when
 * editing) and the property values. Background work runs through delegate BeginInvoke on pool
 * threads. Results and UI updates are marshalled back with the SynchronizationContext captured in
 * the constructor. Save and delete go through VendegRepository, and their outcome is read from the
 * shared _r response field. DialogResult tells the caller whether anything changed.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Babilon.Display;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Windows;
using MessageBox = TalsaTix.WPF.Windows.MessageBoxWindow;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Elvelor.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for WindowEditVendeg.xaml
    /// </summary>
    public partial class WindowEditVendeg
    {
        /// <summary>
        /// Used in titles, log entries and error texts so they all name the same object kind.
        /// </summary>
        private const string WINDOW_NAME = "személy";
        /// <summary>
        /// Target picture height in pixels; the width is scaled from it to keep the aspect ratio
        /// (see _openImage).
        /// </summary>
        private const int IMAGE_WIDTH = 200;
        private const int IMAGE_HEIGHT = 200;

        /// <summary>
        /// Backing dependency property for Entity, so XAML bindings can target the edited record
        /// and be notified when it is replaced.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = 
            DependencyProperty.Register("Entity", typeof(DBVendeg), typeof(WindowEditVendeg));

        /// <summary>
        /// Fixed at construction; chooses between update and insert in save_OnClick and whether an
        /// attachment is queried in _lekerdezes.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// UI-thread context; every callback and worker step uses Send on it to touch controls or
        /// Entity from the UI thread.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Last database response, overwritten by the save, update and delete paths and read by
        /// save_OnClick and delete_OnClick to decide success (Error &gt; 0 means failure).
        /// </summary>
        private EntityDBOperationResponse _r;
        protected VendegRepository _repoVendeg;

        /// <summary>
        /// Shared setup for the public constructor; it must run on the UI thread, because
        /// SynchronizationContext.Current captured here is what all background work later posts
        /// back to.
        /// </summary>
        private WindowEditVendeg()
        {
            // Size values are assigned before InitSize, which presumably applies them.
            DesiredWidth = 610;
            DesiredHeight = 620;

            InitSize();
            _context = SynchronizationContext.Current;
            Loaded += onLoaded;
            // Default original record; callers editing an existing guest can replace it, and it is
            // passed to VendegFrissites as the before-state.
            OriginalEntity = new DBVendeg();
            _r = new EntityDBOperationResponse();
            // The response starts in an error state, so a check of _r before any operation has
            // completed does not read as success.
            _r.SetCommunicationError();
            _repoVendeg = new VendegRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Chains to the private constructor first, so the context and repository exist before the
        /// XAML is built and the title is chosen.
        /// </summary>
        public WindowEditVendeg(bool isEditing) : this()
        {
            _isEditing = isEditing;

            InitializeComponent();

            if (IsEditing) Title = "Személy adatainak szerkesztése";
            else Title = "Új személy felvétele";
        }

        public DBVendeg Entity
        {
            get { return (DBVendeg) GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        public DBVendeg OriginalEntity { get; set; }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing makes the initialisation run only once, even if the window is loaded
            // again.
            Loaded -= onLoaded;

            try
            {
                // Fills the group combo box from the provider's shared collection; the selection
                // below must be an item of this same collection for the combo box to show it.
                cbVendegCsoport.ItemsSource = DBVendegCsoportProvider.Instance.GetOsszesVendegCsoport().OC;

                // Szerkesztés
                if (IsEditing)
                {
                    // Vendóg csoport lekérdezése és kiválasztása
                    Entity.ODTulajdonsag.Clear();
                    // Finds the group in the list whose Id matches the entity's current group, so
                    // the selected item and Entity.VendegCsoport are the same instance as the
                    // combo box item rather than the entity's own copy.
                    foreach (var vc in DBVendegCsoportProvider.Instance.GetOsszesVendegCsoport().OC)
                    {
                        if (vc.Id == Entity.VendegCsoport.Id)
                        {
                            cbVendegCsoport.SelectedItem = vc;

                            // Vendég csoport tulajdonságainak lekérdezése
                            DBVendegCsoportProvider.Instance.RefreshTulajdonsag(vc);
                            // The group's property definitions were just refreshed on this
                            // instance; assigning it lets _lekerdezesTulajdonsag read the current
                            // TulajdonsagList.
                            Entity.VendegCsoport = vc;
                            break;
                        }
                    }
                }

                // Starts the background load; it returns at once, and the progress bar stays up
                // until LekerdezesCallbackMethod closes it.
                LekerdezesAsync(Entity);

                // Subscribed only after the initial selection, so setting SelectedItem above does
                // not trigger a second property query through cbVendegCsoport_SelectionChanged.
                cbVendegCsoport.SelectionChanged += cbVendegCsoport_SelectionChanged;            
            }
            catch (Exception ex)
            {
                // Any failure while preparing the window is logged and shown, then the dialog
                // closes, because it cannot be used half-initialised.
                Program.LogExceptionAndMessageBox(ex, "onLoaded", 
                    string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        /// <summary>
        /// Validates the inputs, copies the selected group onto Entity, converts the picture bitmap
        /// into the attachment, then updates (editing) or inserts (new) through the repository and
        /// closes with DialogResult true on success.
        /// </summary>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            // Szerkesztés
            if (IsEditing)
            {
                try
                {
                    // The name is trimmed before checking, so "  a " becomes "a" with length 1 and
                    // is rejected by the two-character rule.
                    var nev = nevTB.Text.Trim();

                    // Ellenőrzések
                    string s = null;
                    // The checks run in order and only the first failing rule's message is shown:
                    // empty name, then a name shorter than 2 characters, then no group selected.
                    if (string.IsNullOrEmpty(nev)) s = "Kérem írjon be nevet!";
                    else if (nev.Length < 2) s = "A névnek legalább kettő karakter hosszúnak kell lennie!";
                    else if (cbVendegCsoport.SelectedItem == null) s = "Kérem válasszon vendég csoportot!";
                    if (!string.IsNullOrEmpty(s))
                    {
                        MessageBox.Show(s, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        // Returning leaves the dialog open so the user can correct the input.
                        return;
                    }

                    // A copy is stored, so later edits to the entity's group do not change the
                    // shared item that the combo box lists.
                    Entity.VendegCsoport = ((DBVendegCsoport) cbVendegCsoport.SelectedItem).Copy();
                    // Builds the byte attachment from the current bitmap, so a picture chosen or
                    // cleared in the dialog is what gets saved.
                    Entity.SetCsatolmanyFromCsatlomanyBitmap();

                    // Személy mentése az adatbázisba
                    FrissitesAsync(OriginalEntity, Entity);
                    
                    // Hiba elfogása
                    if (_r.Error > 0)
                    {
                        // _r is assigned by FrissitesCallbackMethod on the UI thread through
                        // _context.Send; a non-zero Error carries the message shown here.
                        MessageBox.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        e.Handled = false;
                    }
                        
                    // Mentés sikeres
                    else
                    {
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                            string.Format("{0} mentése. Név: {1}, FelhasználóID: {2}",
                                WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));

                        // Setting DialogResult closes the dialog and reports success to the
                        // caller.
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
            // Új felvétel
            else
            {
                // Same validation as the editing branch, but here the name is also written into
                // Entity.Nev before inserting.
                var nev = nevTB.Text.Trim();
                
                // Ellenőrzések
                string s = null;
                if (string.IsNullOrEmpty(nev)) s = "Kérem írjon be nevet!";
                else if (nev.Length < 2) s = "A névnek legalább kettő karakter hosszúnak kell lennie!";
                else if (cbVendegCsoport.SelectedItem == null) s = "Kérem válasszon vendég csoportot!";
                if (!string.IsNullOrEmpty(s))
                {
                    MessageBox.Show(s, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    try
                    {
                        Entity.Nev = nevTB.Text.Trim();
                        Entity.VendegCsoport = ((DBVendegCsoport)cbVendegCsoport.SelectedItem).Copy();
                        Entity.SetCsatolmanyFromCsatlomanyBitmap();

                        // Inserts through VendegRegisztracio; MentesCallbackMethod stores the
                        // returned response in _r.
                        MentesAsync(Entity);

                        // Hiba elfogása
                        if (_r.Error > 0)
                        {
                            MessageBox.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            e.Handled = false;
                        }

                        // Mentés sikeres
                        else
                        {
                            // The response carries the database-assigned key, which is written
                            // back so the caller gets the new guest with its Id.
                            Entity.Id = (int) _r.Id;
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
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the dialog reporting that nothing was changed.
            DialogResult = false;
        }

        /// <summary>
        /// Deletes the current entity after confirmation; on success it marks Entity.IsDeleted so
        /// the caller can drop it from its own lists.
        /// </summary>
        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            // Biztos törlés?
            var rw = MessageBox.Show("Biztos törölni szeretné a személyt?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Any answer other than Yes, including closing the box, cancels the deletion.
            if (rw != MessageBoxResult.Yes) return;

            try
            {
                // Runs synchronously on the UI thread, unlike save, and replaces _r with the
                // delete response.
                _r = _repoVendeg.VendegTorles(Entity);

                // Hiba elfogása
                if (_r.Error > 0)
                {
                    MessageBox.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Handled = false;                    
                }

                // Törlés sikeres
                else
                {
                    Entity.IsDeleted = true;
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

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the routed SelectionChanged event handled stops it from bubbling up to
            // ancestor elements.
            e.Handled = true;
        }

        // Vendég csoport változása
        private void cbVendegCsoport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var vc = (DBVendegCsoport) cbVendegCsoport.SelectedItem;
                // A null selection (for example a cleared combo box) leaves the current group and
                // properties untouched.
                if (vc == null) return;
                Entity.ODTulajdonsag.Clear();
                Entity.VendegCsoport = vc;
                // Vendég csoport tulajdonságainak lekérdezése
                DBVendegCsoportProvider.Instance.RefreshTulajdonsag(vc);
                
                // Returns at once; the list is refilled later on the UI thread by
                // _lekerdezesTulajdonsag.
                LekerdezesTulajdonsagAsync(Entity);

            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "cbVendegCsoport_SelectionChanged",
                    string.Format("Hiba a {0} csoporthoz tartozó tulajdonságok lekérdezésekor!", WINDOW_NAME));                
            }
        }
        
        /// <summary>
        /// Lets the user pick an image file, scales it to IMAGE_HEIGHT pixels high and stores both
        /// the bitmap and a WPF image of it on the entity; the byte attachment is only built when
        /// saving.
        /// </summary>
        private void _openImage()
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            // Show open file dialog box
            var showDialog = dlg.ShowDialog();

            // Cancelling the file dialog changes nothing.
            if (showDialog == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    var bitmap = new System.Drawing.Bitmap(dlg.FileName);
                    // Width is scaled by the aspect ratio; e.g. a 400x200 image gives scale 2.0
                    // and is resized to 400x200, while a 100x200 image gives 0.5 and becomes
                    // 100x200.
                    double scale = (double) bitmap.Width/bitmap.Height;
                    Entity.CsatolmanyBitmap = TalsaTix.Classes.ImageProcessing.ResizeBitmap(bitmap, (int)(IMAGE_WIDTH * scale), IMAGE_HEIGHT);
                    Entity.CsatolmanyKep = 
                        TalsaTix.Classes.ImageProcessing.ConvertBitmapToBitmapImage(Entity.CsatolmanyBitmap, System.Drawing.Imaging.ImageFormat.Png);
                    Program.Logger.AddLog(LogLevel.Debug, "Kép megnyitás sikeres");
                }
                catch (Exception exception)
                {
                    // Unreadable or non-image files end here, and the entity's existing picture is
                    // kept.
                    Program.LogExceptionAndMessageBox(exception, "_openImage",
                        "Hiba a kép megnyitásakor! ");
                }                
            }
        }

        private void MyLabel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _openImage();
        }

        /// <summary>
        /// Clears all three picture representations; the attachment becomes an empty array, which
        /// is what _lekerdezes uses for "no picture" (it checks Length rather than null).
        /// </summary>
        private void KepTorlese_OnClick(object sender, RoutedEventArgs e)
        {
            Entity.CsatolmanyKep = null;
            Entity.CsatolmanyBitmap = null;
            Entity.Csatolmany = new byte[0];
        }

        /// <summary>
        /// Starts _lekerdezes on a pool thread and shows a progress bar; LekerdezesCallbackMethod
        /// finishes the call and closes the bar.
        /// </summary>
        private void LekerdezesAsync(DBVendeg rekord)
        {
            try
            {
                var asyncDel = new AsyncLekerdezesDelegate(_lekerdezes);
                // The delegate itself is passed as the async state so the callback can retrieve it
                // and call EndInvoke.
                asyncDel.BeginInvoke(rekord, LekerdezesCallbackMethod, asyncDel);
                Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false);
            }
            catch (Exception exception)
            {
                Program.LogExceptionAndMessageBox(exception, "LekerdezesAsync",
                    string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Delegátum, mely lekérdezi a személy csatolmányát és tulajdonságait
        /// </summary>
        public delegate void AsyncLekerdezesDelegate(DBVendeg rekord);

        /// <summary>
        /// Runs on the pool thread when _lekerdezes finishes, and uses Send to finish the call on
        /// the UI thread.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    try
                    {
                        var ar1 = (IAsyncResult)o;
                        // Delegate példány beolvasása a visszatérési értékből
                        var ad = (AsyncLekerdezesDelegate)ar1.AsyncState;
                        // Delegate által reprezentált metódus visszatérési értékének beolvasása
                        ad.EndInvoke(ar1);
                    }
                    catch (Exception exception)
                    {
                        Program.LogExceptionAndMessageBox(exception, "LekerdezesCallbackMethod",
                            string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                    }
                }
                finally
                {
                    // In finally, so the progress bar is closed whether or not the load failed.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(method, ar);
        }

        /// <summary>
        /// Runs on a pool thread: it reads the attachment (an empty array for new guests), then
        /// loads the property values synchronously on the same thread, then converts the attachment
        /// to an image on the UI thread.
        /// </summary>
        private void _lekerdezes(DBVendeg rekord)
        {
            byte[] csatolmany = new byte[0];
            if (_isEditing) csatolmany = _repoVendeg.VendegCsatolmanyLekerdezes(rekord);
            rekord.Csatolmany = csatolmany;
            // Called directly, not through LekerdezesTulajdonsagAsync, so this load needs only one
            // progress bar and one callback.
            _lekerdezesTulajdonsag(rekord);
            
            SendOrPostCallback method = delegate
            {
                try
                {
                    // The image is built only when attachment bytes exist; conversion runs on the
                    // UI thread because the resulting image is UI-bound.
                    if (rekord.Csatolmany.Length > 0) rekord.SetCsatolmanyKepFromCsatlomany();
                }
                catch (Exception exception)
                {
                    Program.LogExceptionAndMessageBox(exception, "_lekerdezes",
                        string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };

            // Send blocks this worker until the UI thread has run the conversion, so the worker's
            // completion callback comes after it.
            _context.Send(method, null);
        }

        /// <summary>
        /// Background variant used when the group changes; it shows its own progress bar, which
        /// LekerdezesTulajdonsagCallbackMethod closes.
        /// </summary>
        private void LekerdezesTulajdonsagAsync(DBVendeg rekord)
        {
            try
            {
                var asyncDel = new AsyncLekerdezesTulajdonsagDelegate(_lekerdezesTulajdonsag);
                asyncDel.BeginInvoke(rekord, LekerdezesTulajdonsagCallbackMethod, asyncDel);
                Program.ShowProgressBar(string.Format("{0} tulajdonságainak lekérdezése...", WINDOW_NAME), 100, false);
            }
            catch (Exception exception)
            {
                Program.LogExceptionAndMessageBox(exception, "LekerdezesAsync",
                    string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Delegátum, mely lekérdezi a vendég tulajdonságait a vendég csoporthoz leírt tulajdonságok alapján
        /// </summary>
        public delegate void AsyncLekerdezesTulajdonsagDelegate(DBVendeg rekord);

        /// <summary>
        /// Mirrors LekerdezesCallbackMethod: finishes the property query on the UI thread, logs any
        /// failure and always closes the progress bar.
        /// </summary>
        private void LekerdezesTulajdonsagCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    try
                    {
                        var ar1 = (IAsyncResult)o;
                        // Delegate példány beolvasása a visszatérési értékből
                        var ad = (AsyncLekerdezesTulajdonsagDelegate)ar1.AsyncState;
                        // Delegate által reprezentált metódus visszatérési értékének beolvasása
                        ad.EndInvoke(ar1);
                    }
                    catch (Exception exception)
                    {
                        Program.LogExceptionAndMessageBox(exception, "LekerdezesTulajdonsagCallbackMethod",
                            string.Format("Hiba a {0} tulajdonságainak lekérdezésekor!", WINDOW_NAME));
                    }
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(method, ar);
        }

        /// <summary>
        /// Queries the guest's stored property values on the calling (worker) thread, then rebuilds
        /// Entity.ODTulajdonsag on the UI thread from the group's property definitions.
        /// </summary>
        private void _lekerdezesTulajdonsag(DBVendeg rekord)
        {
            // Vendéghez tartozó tulajdonságok lekérdezése
            var res = _repoVendeg.VendegTulajdonsagLekerdezes(rekord);
           
            // The list update runs through the UI context because ODTulajdonsag is bound to the
            // list shown in the dialog.
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    // Listview elemeinek kitakarítása
                    Entity.ODTulajdonsag.Clear();

                    // Végig mennek a vendég csoporthoz tartozó tulajdonságokon. Statikus lista összeállítása
                    foreach (var ct in Entity.VendegCsoport.TulajdonsagList.Values)
                    {
                        // Ha a kiválasztott vendéghez tartozik ilyen tulajdonság, akkor azt betesszük az listába
                        if (res.ContainsKey(ct.Tulajdonsag.Id) && ct.Jog)
                        {
                            // Only properties whose Jog flag is set are listed; e.g. with group
                            // properties 3 and 5 (Jog true) and 7 (Jog false), and stored values
                            // for 3 and 7, the list gets a copy of the value for 3, an empty entry
                            // for 5 and nothing for 7.
                            var vt = res[ct.Tulajdonsag.Id];
                            // A copy is added, so editing in the list does not alter the query
                            // result object.
                            Entity.ODTulajdonsag.Add(vt.Tulajdonsag.Id, vt.Copy());
                        }

                        // Mivel ez tulajdonság szerkesztő úgy gondoltam, hogy minden megadható tulajdonságot meg kell mutatni
                        // Ha viszont nem tartozik a vendéghez csak a leírás, akkor jelezzük, hogy ilyen tulajdonságot beállítani nem kötelező
                        else if (ct.Jog && !Entity.ODTulajdonsag.ContainsKey(ct.Tulajdonsag.Id))
                        {
                            // An empty value holding only the property definition, so every
                            // settable property appears in the editor even when the guest has no
                            // value for it.
                            var vt = new DBVendegTulajdonsag();
                            vt.Tulajdonsag = ct.Tulajdonsag;
                            Entity.ODTulajdonsag.Add(vt.Tulajdonsag.Id, vt.Copy());
                        }
                    }
                }
                catch (Exception exception)
                {
                    Program.LogExceptionAndMessageBox(exception, "_lekerdezesTulajdonsag",
                        string.Format("Hiba a {0} tulajdonságainak lekérdezésekor!", WINDOW_NAME));
                }
            };

            _context.Send(method, null);
        }

        /// <summary>
        /// Inserts the new guest on a pool thread by wrapping the repository's VendegRegisztracio;
        /// the response reaches _r through MentesCallbackMethod.
        /// </summary>
        private void MentesAsync(DBVendeg rekord)
        {
            var asyncDel = new AsyncMentesDelegate(_repoVendeg.VendegRegisztracio);
            asyncDel.BeginInvoke(rekord, MentesCallbackMethod, asyncDel);
            Program.ShowProgressBar(string.Format("{0} mentése...", WINDOW_NAME), 100, false);
        }


        /// <summary>
        /// Delegátum, mely elmenti az új személyt az adatbázisba
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBVendeg rekord);
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    try
                    {
                        var ar1 = (IAsyncResult)o;
                        // Delegate példány beolvasása a visszatérési értékből
                        var ad = (AsyncMentesDelegate)ar1.AsyncState;
                        // Delegate által reprezentált metódus visszatérési értékének beolvasása
                        _r = ad.EndInvoke(ar1);
                    }
                    catch (Exception exception)
                    {
                        // Only logged, not shown; the user-facing error comes from _r.Message in
                        // save_OnClick.
                        Program.LogException(exception, "MentesCallbackMethod",
                            string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                    }
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(method, ar);
        }

        /// <summary>
        /// Runs VendegFrissites on a pool thread with the original and edited records;
        /// FrissitesCallbackMethod stores its response in _r.
        /// </summary>
        private void FrissitesAsync(DBVendeg originalRekord, DBVendeg rekord)
        {
            var asyncDel = new AsyncFrissitesDelegate(_repoVendeg.VendegFrissites);
            asyncDel.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, asyncDel);
            Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME), 100, false);
        }

        /// <summary>
        /// Delegátum, mely frissíti a személy adatait az adatbázisban
        /// </summary>
        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBVendeg originalRekord, DBVendeg rekord);
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    try
                    {
                        var ar1 = (IAsyncResult)o;
                        // Delegate példány beolvasása a visszatérési értékből
                        var ad = (AsyncFrissitesDelegate)ar1.AsyncState;
                        // Delegate által reprezentált metódus visszatérési értékének beolvasása
                        _r = ad.EndInvoke(ar1);
                    }
                    catch (Exception exception)
                    {
                        Program.LogException(exception, "FrissitesCallbackMethod",
                            string.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                    }
                }
                finally
                {
                    // Closes the progress bar opened in FrissitesAsync in every case, including a
                    // failed update.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(method, ar);
        }
    }
}
