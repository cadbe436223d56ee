/*
 * Backs a WPF dialog that creates or edits a DBMeroModul bound through Entity. On first load it
 * fills cbZonaVezerlo with the devices returned for DBEszkozTipus.ZONA_VEZERLO's Id and, when
 * editing, preselects the entity's device. Saving checks nbGyariSzam and the selection, copies the
 * chosen device onto Entity, then runs MeroModulFrissites (edit, with OriginalEntity) or
 * MeroModulRegisztracio (add) on a thread-pool thread through delegate BeginInvoke. The matching
 * callback marshals back through the captured SynchronizationContext, stores the response in _r
 * and closes the progress bar, and save_OnClick reads _r to choose between an error box and
 * DialogResult true. Deletion calls the repository directly after a Yes/No confirmation.
 */
using System;
using System.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditMeroModul 
    {
        /// <summary>
        /// Lower-case because it is inserted mid-sentence into log, progress and error texts.
        /// </summary>
        private const string WINDOW_NAME = "mérő modul";
        /// <summary>
        /// These two delegates match MeroModulFrissites and MeroModulRegisztracio, so each can be
        /// run with BeginInvoke/EndInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBMeroModul originalRekord, DBMeroModul rekord, int maxMeroModulSzam);
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBMeroModul rekord, int maxMeroModulSzam);

        #region Fields

        private bool _isEditing;
        protected MeroModulRepository _repoMeroModul;

        #endregion

        #region DependencyProperty

        /// <summary>
        /// No default value: Entity is null until set, and onLoaded, save and delete all
        /// dereference it.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(DBMeroModul), typeof(WindowEditMeroModul));

        #endregion

        #region Inicializálás
        private EntityDBOperationResponse _r;
        private readonly System.Threading.SynchronizationContext _context;
        /// <summary>
        /// Shared setup before the public constructor body: sizing, the captured context, the
        /// one-shot Loaded handler, _r and the repository.
        /// </summary>
        private WindowEditMeroModul()
        {
            this.DesiredWidth = 620;
            this.DesiredHeight = 267;
            InitSize();
            // Context of the constructing thread; both callbacks send their work back to it.
            _context = System.Threading.SynchronizationContext.Current;
            this.Loaded += onLoaded;
            OriginalEntity = new DBMeroModul();
            _r = new EntityDBOperationResponse();
            // Until a callback stores a real response, _r holds the state set by
            // SetCommunicationError.
            _r.SetCommunicationError();
            _repoMeroModul = new MeroModulRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        public WindowEditMeroModul(bool isEditing)
            : this()
        {
            // Set before InitializeComponent, so the markup and onLoaded already see the mode.
            _isEditing = isEditing;
            this.InitializeComponent();
            if (IsEditing) Title = "Mérő modul adatainak szerkesztése";
            else Title = "Új mérő modul felvétele";
        }

        #endregion

        #region Property

        public DBMeroModul Entity
        {
            get { return (DBMeroModul)this.GetValue(EntityProperty); }
            set { this.SetValue(EntityProperty, value); }
        }

        public DBMeroModul OriginalEntity { get; set; }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        #endregion

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribes first so the list is filled only once, even if Loaded is raised again.
            this.Loaded -= onLoaded;
            try
            {
                cbZonaVezerlo.ItemsSource = DataSources.Instance.GetAzonosTipusuEszkozok(TalsaTix.DatabaseManager.Entities.DBEszkozTipus.ZONA_VEZERLO.Id);
                if (_isEditing)
                {
                    // Matches by Id rather than by reference and selects the first hit; if none
                    // matches, nothing is selected and saving will ask for a choice.
                    foreach (DBDevice item in cbZonaVezerlo.ItemsSource)
                    {
                        if (item.Id == Entity.Eszkoz.Id)
                        {
                            cbZonaVezerlo.SelectedItem = item;
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure here, including a null Entity or Eszkoz in edit mode, is reported
                // and closes the window.
                Program.LogExceptionAndMessageBox(ex, "onLoaded", String.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                this.Close();
            }
        }

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            string validationMessage = null;
            // Only the lower bound is tested: any value below 1 is rejected, and this check runs
            // first, so with both problems only its message shows.
            if (nbGyariSzam.Value < 1) validationMessage = "A gyári számnak 1 és 4294967294 között kell lennie!";
            else if (cbZonaVezerlo.SelectedItem == null) validationMessage = "Kérem válasszon zóna vezérlőt!";


            if (!string.IsNullOrEmpty(validationMessage))
            {
                TalsaTix.WPF.Windows.MessageBoxWindow.Show(
                    validationMessage,
                    "Hiányzó adat!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation
                );
            }
            else if (IsEditing)
            {
                #region Update History Serial

                try
                {
                    // Entity gets the result of Copy() on the selected device, not the list item
                    // itself; validation has already required a selection.
                    Entity.Eszkoz = (cbZonaVezerlo.SelectedItem as DBDevice).Copy();
                    // OriginalEntity goes first so the repository receives both the earlier and
                    // the edited record.
                    FrissitesAsync(OriginalEntity, Entity);
                    // _r is read right after the call returns: an Error above zero keeps the
                    // dialog open with the message, anything else logs and closes with
                    // DialogResult true.
                    if (_r.Error > 0)
                    {
                        TalsaTix.WPF.Windows.MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} mentése. Gyári szám: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.GyariSzam, DataSources.Instance.Felhasznalo.Id));
                        this.DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME), null);
                }
                #endregion

            }
            else //Add
            {
                #region Save
                try
                {
                    Entity.Eszkoz = (cbZonaVezerlo.SelectedItem as DBDevice).Copy();
                    MentesAsync(Entity);
                    if (_r.Error > 0)
                    {
                        TalsaTix.WPF.Windows.MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // The new Id comes from the response, cast to uint, and is written only on
                        // success.
                        Entity.Id = (uint)_r.Id;
                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} felvétele. Gyári szám: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.GyariSzam, DataSources.Instance.Felhasznalo.Id));
                        this.DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME), null);
                } 
                #endregion
            }

        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            // Any answer other than Yes leaves the window unchanged.
            MessageBoxResult messageBoxResult = TalsaTix.WPF.Windows.MessageBoxWindow.Show("Biztos törölni szeretné a mérő modult?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                try
                {
                    // Runs synchronously with no progress bar; if it throws, IsDeleted stays unset
                    // and the dialog stays open.
                    _repoMeroModul.MeroModulTorles(Entity);
                    // Set only after MeroModulTorles returned without throwing, before the dialog
                    // closes with true.
                    Entity.IsDeleted = true;
                    Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} törlése. Id: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.Id, DataSources.Instance.Felhasznalo.Id));
                    this.DialogResult = true;
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "delete_OnClick", String.Format("Hiba a {0} törlésekor!", WINDOW_NAME), null);
                }
            }
        }

        #region Serialok
        #region Mentés
        private void MentesAsync(DBMeroModul rekord)
        {
            // Passes 64 as maxMeroModulSzam and the delegate itself as state, so the callback can
            // call EndInvoke on it.
            var worker = new AsyncMentesDelegate(_repoMeroModul.MeroModulRegisztracio);
            var task = worker.BeginInvoke(rekord, 64, MentesCallbackMethod, worker);
            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false);
        }
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            // Called on a thread-pool thread; Send below runs this body on the captured context
            // and waits for it.
            var worker = new System.Threading.SendOrPostCallback(o =>
            {
                try
                {
                    var result = (IAsyncResult)o;
                    var worker2 = (AsyncMentesDelegate)result.AsyncState;
                    // EndInvoke returns the response or rethrows the repository's exception; on an
                    // exception _r keeps its previous value and the error is logged, not shown.
                    var r = worker2.EndInvoke(result);
                    _r = r;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "MentesCallbackMethod", String.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    // In finally so the progress bar opened by MentesAsync closes in every case.
                    Program.CloseProgressBar();
                }
            });

            _context.Send(worker, ar);
        }
        #endregion

        #region Frissítés
        private void FrissitesAsync(DBMeroModul originalRekord, DBMeroModul rekord)
        {
            var worker = new AsyncFrissitesDelegate(_repoMeroModul.MeroModulFrissites);
            // Same pattern as MentesAsync: 64 as maxMeroModulSzam, the delegate as state, and the
            // progress bar opened after the call starts.
            var task = worker.BeginInvoke(originalRekord, rekord, 64, FrissitesCallbackMethod, worker);
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false);
        }
        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            var worker = new System.Threading.SendOrPostCallback(o =>
            {
                try
                {
                    var result = (IAsyncResult)o;
                    var worker2 = (AsyncFrissitesDelegate)result.AsyncState;
                    // _r is overwritten only when EndInvoke succeeds; otherwise the earlier value
                    // remains.
                    _r = worker2.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "FrissitesCallbackMethod", String.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    // Closes the progress bar opened by FrissitesAsync, whether or not EndInvoke
                    // failed.
                    Program.CloseProgressBar();
                }
            });
            // Send waits until the body has run on the captured context before this thread
            // continues.
            _context.Send(worker, ar);
        }
        #endregion
        #endregion

    }
}
