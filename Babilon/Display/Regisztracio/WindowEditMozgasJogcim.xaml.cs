/*
 * Dialog window for adding or editing a DBMozgasJogcim record, whose Entity must be set before the
 * window loads, with OriginalEntity also set when editing. onLoaded fills the colour list and,
 * when editing, preselects the stored colour. The save, cancel and delete handlers end the dialog
 * through DialogResult. Saving checks the name and colour, packs the chosen colour into
 * Entity.Szin, then starts the repository insert or update through a delegate's BeginInvoke while
 * a progress bar is shown. The completion callbacks run back on the SynchronizationContext
 * captured in the constructor, store the repository response in the shared _r field and close the
 * progress bar; the save handler reads _r to choose between an error box and a successful close.
 */
using System;
using System.Windows;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;

using TalsaTix.WPF.Windows;
using MyScaleWindow = TalsaTix.WPF.Controls.MyScaleWindow;
using System.Threading;


namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditMozgasJogcim : MyScaleWindow
    {
        /// <summary>
        /// Backs the Entity property with a default of null, so Entity stays null until it is
        /// assigned.
        /// </summary>
        public new static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(DBMozgasJogcim), typeof(WindowEditMozgasJogcim), new PropertyMetadata(null));

        private const string WINDOW_NAME = "Mozgás jogcím";
        /// <summary>
        /// Created once in the private constructor and used by insert, update and delete alike.
        /// </summary>
        protected MozgasJogcimRepository _repoMozgasJogcim;
        private bool _isEditing;

        /// <summary>
        /// Captured in the constructor and used by both callbacks to run their bodies on the thread
        /// that created the window.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Shared response that the save and delete handlers check; its Error and Message decide
        /// whether an error box is shown.
        /// </summary>
        private EntityDBOperationResponse _r;

        /// <summary>
        /// Signatures that match the repository's insert and update methods, so those methods can
        /// be started with BeginInvoke and finished with EndInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBMozgasJogcim rekord);
        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBMozgasJogcim originalRekord, DBMozgasJogcim rekord);
        /// <summary>
        /// Common setup for the public constructor, which chains to this one before
        /// InitializeComponent runs.
        /// </summary>
        private WindowEditMozgasJogcim()
        {
            DesiredWidth = 630;
            DesiredHeight = 477;
            InitSize();
            // This must run on the creating (UI) thread, because the callbacks later Send back to
            // whatever context is current here.
            _context = SynchronizationContext.Current;
            Loaded += onLoaded;
            OriginalEntity = new DBMozgasJogcim();
            // Starts as a communication error, so _r reports an error until a repository response
            // is assigned to it.
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();
            _repoMozgasJogcim = new MozgasJogcimRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// The flag is fixed for the window's lifetime and selects the title, the colour
        /// preselection, and update versus insert on save.
        /// </summary>
        public WindowEditMozgasJogcim(bool isEditing)
            : this()
        {
            _isEditing = isEditing;
            InitializeComponent();
            if (IsEditing)
                Title = "Mozgás jogcím szerkesztése";
            else
                Title = "Új mozgás jogcím felvétele";
        }

        public DBMozgasJogcim Entity
        {
            get { return (DBMozgasJogcim)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        public DBMozgasJogcim OriginalEntity { get; set; }
        public bool IsEditing
        {
            get { return _isEditing; }
        }

        /// <summary>
        /// Runs once, because the handler unsubscribes itself first; any exception is logged with a
        /// message box and the window closes.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Loaded -= onLoaded;
            try
            {
                cbColorChooser.ItemsSource = ImageProcessing.GetAllBrush();
                if (_isEditing)
                {
                    // System records cannot be deleted from here, so their delete button is
                    // hidden.
                    if (Entity.IsSystem)
                    {
                        ucEditButtons.IsDeleteVisible = false;
                    }

                    var color = ImageProcessing.CreateColorFromARGB(Entity.Szin);
                    // Matches the stored colour against the list by comparing all four ARGB
                    // channels. If no brush matches, nothing is selected, and save will then
                    // require a colour choice.
                    foreach (var brush in cbColorChooser.Items)
                    {
                        if (((System.Windows.Media.SolidColorBrush)brush).Color.A == color.A &&
                            ((System.Windows.Media.SolidColorBrush)brush).Color.R == color.R &&
                            ((System.Windows.Media.SolidColorBrush)brush).Color.G == color.G &&
                            ((System.Windows.Media.SolidColorBrush)brush).Color.B == color.B)
                        {
                            cbColorChooser.SelectedItem = brush;
                            break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "onLoaded", string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                //Kotelezo mezok ellenorzese
                string error = null;
                // Only the first missing field is reported: an empty name takes precedence over a
                // missing colour.
                if (string.IsNullOrEmpty(Entity.Nev))
                    error = "Kérem adjon meg nevet!";
                if (string.IsNullOrEmpty(error) && cbColorChooser.SelectedIndex == -1)
                    error = "Kérem válasszon színt!";

                if (!string.IsNullOrEmpty(error))
                {
                    MessageBoxWindow.Show(error, "Hiányzó adat!", MessageBoxButton.OK,
                                             MessageBoxImage.Exclamation);
                    return;
                }

                var brush = cbColorChooser.SelectedItem as System.Windows.Media.SolidColorBrush;
                var color = brush.Color;
                // The bytes are ordered A, R, G, B, and BitConverter reads them in machine byte
                // order. On a little-endian machine, opaque black (255,0,0,0) therefore becomes
                // the int 255.
                var bytes = new[] {color.A, color.R, color.G, color.B};
                Entity.Szin = BitConverter.ToInt32(bytes, 0);

                if (IsEditing)
                {
                    try
                    {
                        // Starts the update in the background; the callback fills _r once it has
                        // completed.
                        FrissitesAsync(OriginalEntity, Entity);
                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                            // On failure the dialog stays open, so the user can correct the data
                            // and save again.
                            e.Handled = false;
                        }
                        else
                        {
                            // Logs the full record and the current user's Id before closing the
                            // dialog with success.
                            Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, string.Format("{0} mentése: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
                            DialogResult = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                    }
                }
                else
                {
                    try
                    {
                        // Starts the insert in the background; the callback fills _r once it has
                        // completed.
                        MentesAsync(Entity);
                        if (_r.Error > 0)
                        {
                            MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                            e.Handled = false;
                        }
                        else
                        {
                            // Copies the id returned by the repository into the entity, narrowing
                            // it to short.
                            Entity.Id = (short)_r.Id;
                            Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, string.Format("{0} felvétele: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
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
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with a false result, leaving the caller to disregard any edits.
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxWindow.Show("Biztos törölni szeretné a Mozgás jogcímet?",
                                                     Program.ProgramName + " - Törlés megerősítés",
                                                     MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Any answer other than Yes leaves the dialog open with nothing changed.
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // Unlike save, the delete runs synchronously on the calling thread and assigns
                    // its response straight to _r.
                    _r = _repoMozgasJogcim.MozgasJogcimTorles(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // Marks the entity as deleted so the caller can see the outcome once
                        // DialogResult returns true.
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, string.Format("{0} törlése: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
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

        private void MentesAsync(DBMozgasJogcim rekord)
        {
            // The delegate is passed as the async state so the callback can call EndInvoke on the
            // same instance.
            var dlg = new AsyncMentesDelegate(_repoMozgasJogcim.MozgasJogcimRegisztracio);
            dlg.BeginInvoke(rekord, MentesCallbackMethod, dlg);
            Program.ShowProgressBar(string.Format("{0} mentése...", WINDOW_NAME));
        }

        /// <summary>
        /// Called on a worker thread when the insert finishes; the work itself happens through the
        /// context.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback showDelegate = delegate(object o)
            {
                try
                {
                    try
                    {
                        // EndInvoke returns the repository response, or rethrows any exception the
                        // repository raised. In that case the exception is logged without a
                        // message box, and _r keeps its previous value.
                        var ar2 = (IAsyncResult)o;
                        var dlg2 = (AsyncMentesDelegate)ar2.AsyncState;
                        _r = dlg2.EndInvoke(ar2);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "MentesCallbackMethod", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                    }
                }
                finally
                {
                    // Runs whether or not EndInvoke succeeds, so the progress bar opened in
                    // MentesAsync is always closed.
                    Program.CloseProgressBar();
                }
            };
            // Send blocks the worker thread until the delegate has finished running on the
            // captured context.
            _context.Send(showDelegate, ar);
        }

        private void FrissitesAsync(DBMozgasJogcim originalRekord, DBMozgasJogcim rekord)
        {
            // Same pattern as MentesAsync, except that both the original and the edited record are
            // handed to the repository's update method.
            var dlg = new AsyncFrissitesDelegate(_repoMozgasJogcim.MozgasJogcimFrissites);
            dlg.BeginInvoke(originalRekord, rekord, FrissitesCallbackMethod, dlg);
            Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME));
        }

        /// <summary>
        /// Mirrors MentesCallbackMethod for updates: it ends the update call on the captured
        /// context, stores the response in _r, and closes the progress bar in every case.
        /// </summary>
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback showDelegate = delegate(object o)
            {
                try
                {
                    try
                    {
                        var ar2 = (IAsyncResult)o;
                        var dlg2 = (AsyncFrissitesDelegate)ar2.AsyncState;
                        _r = dlg2.EndInvoke(ar2);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "MentesCallbackMethod", string.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                    }
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(showDelegate, ar);
        }

    }
}
