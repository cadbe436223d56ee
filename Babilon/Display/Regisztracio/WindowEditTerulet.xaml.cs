/*
 * Backs a WPF dialog that creates a new area record, or edits and deletes an existing one and
 * attaches a picture to it, working on the DBTerulet held in the Entity dependency property. The
 * mode is fixed at construction. In edit mode the Loaded handler fetches the stored image bytes on
 * a thread-pool thread and builds the image on the UI thread. Saving validates the trimmed name,
 * turns the bitmap into bytes, then starts a repository insert or update through delegate
 * BeginInvoke. The save and update callbacks marshal back through the captured
 * SynchronizationContext, store the response in _r and close the progress bar. Deletion calls the
 * repository directly, and a successful save or delete logs the user's id and closes the dialog
 * with DialogResult true.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;
using TalsaTix.Classes;
using TalsaTix.WPF.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.Log;
using TalsaTix.WPF;
using DataSources = Babilon.Display.DataSources;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for WindowEditTerulet.xaml
    /// </summary>
    public partial class WindowEditTerulet : MyScaleWindow
    {

        /// <summary>
        /// Name of the edited item, inserted into this window's log entries and error message
        /// texts.
        /// </summary>
        private const string WINDOW_NAME = "terület";
        private const int IMAGE_WIDTH = 200;
        private const int IMAGE_HEIGHT = 200;

        /// <summary>
        /// Set only by the public constructor and exposed read-only through IsEditing, so a window
        /// instance never switches between insert and edit mode.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Last repository response, read by the click handlers through Error, Message and Id. It
        /// starts in the communication-error state set by the private constructor and is replaced
        /// by the delete call and by the save and update callbacks.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// UI-thread context that the async callbacks and _lekerdezes use with Send, so their
        /// follow-up work runs on the thread that owns the window.
        /// </summary>
        private System.Threading.SynchronizationContext _context;

        /// <summary>
        /// Repository built from DataSources.Instance.CreateRepositoryInfo(); it serves the image
        /// fetch, insert, update and delete.
        /// </summary>
        protected TeruletRepository _repoTerulet;

        #region DEPENDENCY PROPERTYS

        /// <summary>
        /// The default value is null, so the caller has to assign Entity before the window loads or
        /// any button is used, because the handlers dereference it directly.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity",
            typeof(DBTerulet), typeof(WindowEditTerulet), new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// Az ablak non-paraméteres konstruktora
        /// </summary>
        private WindowEditTerulet()
        {
            // The size is set before InitSize is called.
            DesiredWidth = 620;
            DesiredHeight = 670;
            InitSize();

            // Captured here because the constructor runs on the creating thread, while the
            // callbacks later run on worker threads where Current would not be this context.
            _context = System.Threading.SynchronizationContext.Current;
            Loaded += onLoaded;

            #region ALAPÉRTELMEZETT ÉRTÉKEK BEÁLLÍTÁSA (A CONTROLOKNAK IS)

            // Placeholder original record. Callers can replace it through the public setter, and
            // in edit mode it is passed as the original record to TeruletFrissites.
            OriginalEntity = new DBTerulet();

            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();

            #endregion

            _repoTerulet = new TeruletRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Az ablak paraméteres konstruktora.
        /// </summary>
        /// <param name="isEditing">Ha <c>true</c>, akkor a megnyitott ablakban lehet módosítani a meglévő adatokat.<para/> Ha <c>false</c>, akkor lehetőség van egy új adat felvételére.</param>
        public WindowEditTerulet(Boolean isEditing)
            : this()
        {
            _isEditing = isEditing;
            // Controls such as nevTB and image exist only after this call.
            InitializeComponent();

            if (IsEditing)
                Title = "Terület adatainak szerkesztése";
            else
                Title = "Új terület felvétele";
        }

        #region ELLENŐRZÖTT TULAJDONSÁG

        public DBTerulet Entity
        {
            get { return (DBTerulet)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        #endregion

        public DBTerulet OriginalEntity { get; set; }

        public Boolean IsEditing
        {
            get { return _isEditing; }
        }

        #region ESEMÉNYKEZELŐK

        private void onLoaded(Object sender, RoutedEventArgs routedEventArgs)
        {
            // The handler detaches itself, so a later Loaded event does not start a second image
            // fetch.
            Loaded -= onLoaded;

            try
            {
                if (IsEditing)
                {
                    // Only edit mode fetches, because a new record has no stored picture yet.
                    LekerdezesAsync(Entity);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "onLoaded",
                    string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        /// <summary>
        /// Checks the trimmed name first. Empty or whitespace-only input gets the first message,
        /// and input such as " a " trims to "a" (length 1) and gets the second. Either message
        /// stops the save.
        /// </summary>
        private void save_OnClick(Object sender, RoutedEventArgs e)
        {
            var name = nevTB.Text.Trim();
            String validationMessage = null;

            if (String.IsNullOrEmpty(name))
                validationMessage = "Kérem írjon be nevet!";
            else if (name.Length < 2)
                validationMessage = "A névnek legalább kettő karakter hosszúnak kell lennie!";

            if (!String.IsNullOrEmpty(validationMessage))
            {
                MessageBoxWindow.Show(validationMessage, "Hiányzó adat!", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return;
            }

            if (IsEditing)
            {
                try
                {
                    // Converts the current bitmap into KepBytes so the repository receives the
                    // picture in byte form.
                    Entity.SetKepBytesFromKepBitmap();
                    FrissitesAsync(OriginalEntity, Entity);
                    // An Error above zero in _r shows its Message and leaves the dialog open;
                    // otherwise the save is logged and the dialog closes.
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                        // Leaves the routed Click event unhandled so it keeps bubbling, and the
                        // window stays open because DialogResult is not set.
                        e.Handled = false;
                    }
                    else
                    {
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                            String.Format("{0} mentése. Név: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                        // Setting DialogResult on a window opened with ShowDialog closes it and
                        // returns this value to the caller.
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                        String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
            }
            else
            {
                try
                {
                    /* insert */
                    Entity.Nev = nevTB.Text.Trim();
                    // Only the insert branch copies the trimmed textbox value into Entity.Nev; the
                    // edit branch sends Entity.Nev as it already is.
                    Entity.SetKepBytesFromKepBitmap();
                    MentesAsync(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // Copies the identifier from the repository response into the entity, so
                        // the caller receives the stored record's key.
                        Entity.Id = (Int32)_r.Id;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                        String.Format("{0} felvétele. Név: {1}, FelhasználóID: {2}", WINDOW_NAME, name, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                        String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
            }
        }

        private void cancel_OnClick(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void delete_OnClick(Object sender, RoutedEventArgs e)
        {
            // Only a Yes answer reaches the repository; No leaves the dialog open with nothing
            // changed.
            var res = MessageBoxWindow.Show("Biztos törölni szeretné a területet?",
              Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (res == MessageBoxResult.Yes)
            {
                try
                {
                    // Called synchronously, so _r holds this delete's response when it is checked
                    // below.
                    _r = _repoTerulet.TeruletTorles(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // Both save and delete return DialogResult true, so this flag lets code
                        // holding the same object tell a deletion apart from a save.
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information,
                        String.Format("{0} törlése. Id: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "delete_OnClick",
                        String.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
                }
            }
        }
        #endregion
        private void listBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so marking it handled keeps list selections from reaching
            // handlers on ancestor elements.
            e.Handled = true;
        }

        /// <summary>
        /// Uses a Windows Forms file dialog with no filter. A file that is not a readable image
        /// makes the Bitmap constructor throw, and the error is logged and shown.
        /// </summary>
        private void _openImage()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            System.Windows.Forms.DialogResult dialogResult = openFileDialog1.ShowDialog();
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                try
                {

                    var bitmap = new System.Drawing.Bitmap(openFileDialog1.FileName);
                    Entity.KepBitmap = bitmap;
                    // The image control takes the bitmap's pixel dimensions; a 640×480 picture
                    // sets Width 640 and Height 480.
                    image.Width = bitmap.Width;
                    image.Height = bitmap.Height;

                    // Entity.Kep gets a PNG-encoded BitmapImage built from the bitmap, while
                    // KepBitmap keeps the source for later byte conversion and the full view.
                    Entity.Kep = ImageProcessing.ConvertBitmapToBitmapImage(Entity.KepBitmap,
                        System.Drawing.Imaging.ImageFormat.Png);

                    Program.Logger.AddLog(LogLevel.Debug, "Kép megnyitás sikeres");
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "_openImage", "Hiba a kép megnyitásakor! ");
                }
            }
        }

        private void MyLabel_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Uses the tunnelling Preview event, so the label opens the picker before any child
            // element handles the click.
            _openImage();
        }

        private void KepTorlese_OnClick(object sender, RoutedEventArgs e)
        {
            // Clears all three forms of the picture. KepBytes becomes an empty array, the same "no
            // picture" value that _lekerdezes checks with Length.
            Entity.Kep = null;
            Entity.KepBitmap = null;
            Entity.KepBytes = new byte[0];
        }

        private void KepFullView_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds the large view from KepBitmap, so a picture that exists only as Kep or
                // KepBytes gets the warning instead.
                if (Entity.KepBitmap != null)
                {
                    MyWindow win = new MyWindow()
                    {
                        Title = "Terület kép",
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        WindowState = WindowState.Maximized,
                    };
                    //scroll kép nézéthez
                    MyScrollViewer scroll = new MyScrollViewer()
                    {
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                    };
                    //a scrollview tartalmazza a képet
                    MyImage imageNagyitott = new MyImage()
                    {
                        Source = ImageProcessing.ConvertBitmapToBitmapImage(Entity.KepBitmap,
                        System.Drawing.Imaging.ImageFormat.Png),
                    };
                    scroll.Content = imageNagyitott;
                    win.Content = scroll;
                    win.ShowDialog();
                }
                else
                {
                    MessageBoxWindow.Show("Nincs kép felvéve a területhez!", "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "KepFullView_OnClick", "Hiba a kép megnyitásakor! ");
            }
        }



        /// <summary>
        /// Delegate type wrapping _lekerdezes so it can be started with BeginInvoke on a
        /// thread-pool thread.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate(DBTerulet rekord);

        private void LekerdezesAsync(DBTerulet rekord)
        {
            try
            {
                AsyncLekerdezesDelegate dlgt = _lekerdezes;
                // The delegate itself is passed as AsyncState so the callback can call EndInvoke
                // on the same instance.
                dlgt.BeginInvoke(rekord, LekerdezesCallbackMethod, dlgt);

                // Shown after the work is started; LekerdezesCallbackMethod closes it.
                Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME),
                    100, false, "Kérem várjon");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "LekerdezesAsync",
                    String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Runs on the worker thread when the fetch ends. Send blocks that thread until the lambda
        /// has run on the UI thread, where EndInvoke rethrows any exception from _lekerdezes so it
        /// is logged and shown. The finally block closes the progress bar whether or not it failed.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = o =>
            {
                try
                {
                    try
                    {
                        IAsyncResult result = (IAsyncResult)o;
                        var del = (AsyncLekerdezesDelegate)result.AsyncState;
                        del.EndInvoke(result);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                            String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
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
        /// Worker-thread body. In edit mode it reads the image bytes from the repository into
        /// rekord.KepBytes, then builds the image on the UI thread. Conversion errors are caught
        /// there and never reach EndInvoke.
        /// </summary>
        private void _lekerdezes(DBTerulet rekord)
        {
            if (_isEditing)
            {
            byte[] buffer = _repoTerulet.TeruletKepLekerdezes(rekord);
            rekord.KepBytes = buffer;
            }

            SendOrPostCallback method = (o) =>
            {
                try
                {
                    // An empty array means no stored picture, so no conversion is attempted.
                    if (rekord.KepBytes.Length != 0) rekord.SetKepFromKepBytes();
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "_lekerdezes",
                        String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };
            // Send, unlike Post, makes the worker wait for the conversion, so the completion
            // callback runs only after the image is built.
            _context.Send(method, null);
        }
        /// <summary>
        /// Signature matching TeruletRegisztracio, so the repository insert can be bound to it and
        /// started with BeginInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBTerulet rekord);

        /// <summary>
        /// Has no try block, so a failure to start the insert reaches the catch in save_OnClick.
        /// </summary>
        private void MentesAsync(DBTerulet rekord)
        {
            AsyncMentesDelegate dlgt = _repoTerulet.TeruletRegisztracio;
            dlgt.BeginInvoke(rekord, MentesCallbackMethod, dlgt);

            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME),
                100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs EndInvoke on the UI thread and stores the insert response in _r. An exception is
        /// only logged, without a message box, and _r keeps its previous value.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = o =>
            {
                try
                {
                    try
                    {
                        IAsyncResult result = (IAsyncResult)o;
                        var del = (AsyncMentesDelegate)result.AsyncState;
                        _r = del.EndInvoke(result);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "MentesCallbackMethod",
                            String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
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
        /// Signature matching TeruletFrissites, which takes both the original and the edited
        /// record.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBTerulet originalRekord, DBTerulet rekord);

        /// <summary>
        /// Works like MentesAsync, but starts the update with both records; a start failure also
        /// reaches save_OnClick's catch.
        /// </summary>
        private void FrissitesAsync(DBTerulet originalRekord, DBTerulet rekord)
        {
            AsyncFrissitesDelegate dlgt = _repoTerulet.TeruletFrissites;
            dlgt.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, dlgt);

            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME),
                100, false, "Kérem várjon");
        }

        /// <summary>
        /// Like MentesCallbackMethod: it stores the update response in _r or only logs the
        /// exception, and it always closes the progress bar.
        /// </summary>
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = o =>
            {
                try
                {
                    try
                    {
                        IAsyncResult result = (IAsyncResult)o;
                        var del = (AsyncFrissitesDelegate)result.AsyncState;
                        _r = del.EndInvoke(result);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "FrissitesCallbackMethod",
                            String.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                    }
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(method, ar);
        }
    }
}
