/*
 * A WPF dialog that creates, edits or deletes a device of the Kullancs3 kind: the user picks a
 * template, a name, a channel and, for the device channel, a parent device. Load, save and update
 * work is done by repository calls run on thread-pool threads through delegate BeginInvoke. Each
 * completion is marshalled back with the SynchronizationContext captured in the constructor, where
 * the response lands in _r and the progress bar is closed. The caller sets Entity before showing
 * the window, because the load code (in edit mode) and the save code read it without assigning it.
 * The caller reads the outcome from DialogResult and from Entity.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using TalsaTix.Devices;
using TalsaTix.Devices.Kullancs3;
using Babilon.Display;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace Elvelor.Display.Regisztracio
{
    public partial class WindowEditEszkozKullancs3 : MyScaleWindow
    {
        #region constants

        private const string WINDOW_NAME = "Eszköz";
        #endregion

        #region variables

        /// <summary>
        /// Template stored for the device being edited, read by _lekerdezes; it stays 0 in
        /// new-device mode and is passed to the update as the original template id.
        /// </summary>
        public uint _originalTemplate;
        bool _isEditing;
        /// <summary>
        /// Holds the latest repository response; the constructor starts it in the
        /// communication-error state, and the save, update and delete paths replace it.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// Captured on the thread that builds the window, so worker-thread callbacks can run their
        /// UI work there through Send.
        /// </summary>
        private SynchronizationContext _context;
        protected EszkozRepository _repoEszkoz;
        protected BeallitasokPCRepository _repoBeallitasokPC;
        #endregion

        #region constructors

        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity",typeof(DBDevice),typeof(WindowEditEszkozKullancs3),new PropertyMetadata(null));

        /// <summary>
        /// The shared default value is not used by instances, because the constructor assigns each
        /// window its own dictionary.
        /// </summary>
        public static readonly DependencyProperty CsatornakProperty = DependencyProperty.Register("Csatornak", typeof(ObservableDictionary<Int32, DBCsatorna>), typeof(WindowEditEszkozKullancs3), new PropertyMetadata(new ObservableDictionary<Int32, DBCsatorna>()));
        /// <summary>
        /// Runs before the public constructor's body, so the context, collections, repositories and
        /// event handlers all exist before InitializeComponent.
        /// </summary>
        private WindowEditEszkozKullancs3()
        {
            DesiredWidth = 620;
            DesiredHeight = 417;

            InitSize();

            this._context = SynchronizationContext.Current;
            Loaded += onLoaded;
            Closed += WindowEditEszkoz_Closed;

            OriginalEntity = new DBDevice();
            // A snapshot of the cached devices; _lekerdezes later removes entries from this
            // collection, and the cache itself is not changed.
            OsszesEszkoz = new ObservableCollection<DBDevice>(DataSources.Instance.Eszkozok.Values);
            Csatornak = new ObservableDictionary<Int32, DBCsatorna>();
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();

            _repoEszkoz = new EszkozRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        public WindowEditEszkozKullancs3(bool isEditing)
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

        #region public properties

        public DBDevice Entity
        {
            get { return (DBDevice)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        public ObservableDictionary<Int32, DBCsatorna> Csatornak
        {
            get { return (ObservableDictionary<Int32, DBCsatorna>)GetValue(CsatornakProperty); }
            set { SetValue(CsatornakProperty, value); }
        }

        public DBDevice OriginalEntity { get; set; }
        public ObservableCollection<DBDevice> OsszesEszkoz { get; private set; }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Fills the template list and the channel dictionary; in edit mode it also restores the
        /// channel and parent selections and starts the background query.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing first makes the setup run once, even if WPF raises Loaded again for
            // the same window.
            Loaded -= onLoaded;

            try
            {
                cbTemplate.ItemsSource = Kullancs3Template.GetKullancs3TemplateLista();

                foreach (DBCsatorna csatorna in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
                {
                    // The RENDSZER channel is left out of Csatornak, so it is not among the
                    // channels stored there.
                    if (csatorna.Id == DBCsatorna.RENDSZER.Id)
                        continue;

                    Csatornak.Add(csatorna.Id, csatorna);
                }

                if (IsEditing)
                {
                    foreach (DBCsatorna csatorna in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
                    {
                        // The match is made by Id because Entity.Csatorna need not be the same
                        // instance as the provider's entries.
                        if (csatorna.Id == Entity.Csatorna.Id)
                        {
                            cbCsatorna.SelectedItem = csatorna;
                            break;
                        }
                    }

                    // A non-zero ApaId means the device hangs under another device; the loop picks
                    // that parent out of OsszesEszkoz by Id.
                    if (Entity.ApaId != 0)
                    {
                        // This overrides the channel chosen by the loop above with the first
                        // channel entry.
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

                    // In edit mode the template is selected later, when the query's UI callback
                    // runs; a new device gets index 0 right away.
                    LekerdezesAsync(Entity);

                }
                else
                    cbTemplate.SelectedIndex = 0;


            }
            catch (Exception e)
            {
                Program.LogExceptionAndMessageBox(e, "onLoaded", string.Format("Hiba az {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                // If setup fails, the window closes after the error is logged and shown.
                Close();
            }
          

        }

      

        private void WindowEditEszkoz_Closed(object sender, EventArgs e)
        {
            Closed -= WindowEditEszkoz_Closed;
            // Detaching the channel handler here stops gEszkozok updates after the window has
            // closed.
            cbCsatorna.SelectionChanged -= cbCsatorna_SelectionChanged;
        }


        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            string message = null;

            // Checks run in a fixed order (template, name, channel, then parent device only for
            // the ESZKOZ channel), and only the first missing item is reported.
            if (cbTemplate.SelectedItem == null)
                message = "Kérem válasszon templatet!";

            if (String.IsNullOrEmpty(message))
            {
                if (String.IsNullOrEmpty(tbNev.Text))
                    message = "Kérem írjon be eszköz nevet!";

                else if (cbCsatorna.SelectedItem == null)
                    message = "Kérem válasszon csatornát!";

                else if ((cbCsatorna.SelectedItem as DBCsatorna).Id == DBCsatorna.ESZKOZ.Id)
                {
                    if (cbEszkoz.SelectedItem == null)
                        message = "Kérem válasszon eszközt!";

                }
            }
            
            if (!String.IsNullOrEmpty(message))
            {
                MessageBoxWindow.Show(message, "Hiányzó adat!",  MessageBoxButton.OK,  MessageBoxImage.Exclamation);
                return;
            }


            if (IsEditing)
            {
               
                try
                {
                    // The object assigned to Entity.Csatorna is the result of Copy(), not the
                    // combo box's own item.
                    DBCsatorna csatorna = ((DBCsatorna)cbCsatorna.SelectedItem).Copy();
                    // The ESZKOZ channel means "attached to a device": the channel id is set to 0
                    // and ApaId gets the chosen parent's Id. Any other channel clears ApaId.
                    if (csatorna.Id == DBCsatorna.ESZKOZ.Id)
                    {
                        var eszkoz = (DBDevice)cbEszkoz.SelectedItem;
                        Entity.Csatorna.Id = 0;
                        Entity.ApaId = eszkoz.Id;
                    }
                    else
                    {
                        Entity.Csatorna = csatorna;
                        Entity.ApaId = 0;
                    }
                    // Passes both the original and the edited entity, along with the old and new
                    // template ids, so the repository receives the before and after state.
                    FrissitesAsync(OriginalEntity, Entity, _originalTemplate, ((Kullancs3Template) cbTemplate.SelectedItem).Id);

                    // _r is read right after the asynchronous call is started, and holds whatever
                    // response it has at this moment.
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                        return;
                    }
                    Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} mentese. Nev: {1}, FelhasznaloID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                    DialogResult = true;
                }
                catch (Exception exception)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exception, "mentes_OnClick", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
                }
            }
            else
            {
                try
                {
                    DBCsatorna csatorna = ((DBCsatorna)cbCsatorna.SelectedItem).Copy();
                    if (csatorna.Id == DBCsatorna.ESZKOZ.Id)
                    {
                        var eszkoz = (DBDevice)cbEszkoz.SelectedItem;
                        Entity.Csatorna.Id = 0;
                        Entity.ApaId = eszkoz.Id;
                    }
                    else
                    {
                        Entity.Csatorna = csatorna;
                        Entity.ApaId = 0;
                    }
                    MentesAsync(Entity, ((Kullancs3Template)cbTemplate.SelectedItem).Id);

                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                        return;
                    }

                    // In new-device mode the Id returned in the response is written back into
                    // Entity, so the caller gets the stored device with its key.
                    Entity.Id = (uint)_r.Id;

                    Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} felvetele. Nev: {1}, FelhasznaloID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                    DialogResult = true;
                }
                catch (Exception exception)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exception, "mentes_OnClick", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
                }
            }

        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult res = MessageBoxWindow.Show("Biztos törölni szeretné az eszközt?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (res == MessageBoxResult.Yes)
            {
               
                try
                {
                    // Deletion runs synchronously on the UI thread, unlike save and update.
                    _r = _repoEszkoz.EszkozTorles(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba",   MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // Save and delete both close with DialogResult true; IsDeleted is what
                        // lets the caller tell the two apart.
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, String.Format("{0} törlése. Felhasznalo: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.ToString(), DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception exception)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(exception, "delete_OnClick", String.Format("Hiba az {0} törlésekor!", WINDOW_NAME));
                }
            }
        }

        private void cbCsatorna_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cs = cbCsatorna.SelectedItem as DBCsatorna;
            // The parent-device panel is shown only while the ESZKOZ channel is selected, matching
            // the check in save_OnClick.
            if (cs.Id == DBCsatorna.ESZKOZ.Id)
            {
                gEszkozok.Visibility=Visibility.Visible;
            }
            else
            {
                gEszkozok.Visibility = Visibility.Collapsed;
            }
        }

        private void MentesAsync(DBDevice eszkoz, uint templateId)
        {
            // The delegate is passed as the AsyncState, so the callback can call EndInvoke on that
            // same instance.
            AsyncMentesDelegate del = _repoEszkoz.EszkozKullancs3Regisztracio;
            del.BeginInvoke(eszkoz, templateId, MentesCallbackMethod, del);
            // The progress bar is shown after BeginInvoke returns; this method runs on the UI
            // thread.
            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }
        /// <summary>
        /// Runs on a thread-pool thread once the repository call ends, and hands the work to the UI
        /// thread.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = o =>
            {
                try
                {
                    var result = (IAsyncResult)o;
                    AsyncMentesDelegate del = ((AsyncMentesDelegate)result.AsyncState);
                    // EndInvoke rethrows any exception raised by the repository call; here it is
                    // only logged, with no message box, and _r keeps its previous value.
                    _r = del.EndInvoke(result);
                }
                catch (Exception e)
                {
                    Program.LogException(e, "MentesCallbackMethod", String.Format("Hiba az {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    // The progress bar is closed on both success and failure.
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the UI thread has run the callback.
            this._context.Send(callback, ar);
        }
        /// <summary>
        /// Its signature matches EszkozKullancs3Regisztracio, so that method can be bound and
        /// invoked with BeginInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBDevice eszkoz, uint templateId);

        private void FrissitesAsync(DBDevice originalEszkoz, DBDevice eszkoz, uint originalTemplateId, uint templateId)
        {
            AsyncEszkozFrissitesDelegate del = _repoEszkoz.EszkozKullancs3Frissites;
            del.BeginInvoke(originalEszkoz, eszkoz, originalTemplateId, templateId, FrissitesCallbackMethod, del);
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }
        /// <summary>
        /// Its signature matches EszkozKullancs3Frissites, with the original and new device and
        /// template arguments in that order.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncEszkozFrissitesDelegate(DBDevice originalEszkoz, DBDevice eszkoz, uint originalTemplateId, uint templateId);

        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = o =>
            {
                try
                {
                    var result = (IAsyncResult)o;
                    AsyncEszkozFrissitesDelegate del = ((AsyncEszkozFrissitesDelegate)result.AsyncState);
                    // The update response replaces _r only when EndInvoke succeeds.
                    _r = del.EndInvoke(result);
                }
                catch (Exception e)
                {
                    Program.LogException(e, "FrissitesCallbackMethod", String.Format("Hiba az {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            this._context.Send(callback, ar);
        }

        private void LekerdezesAsync(DBDevice entity)
        {
            // The worker runs _lekerdezes, which closes the progress bar itself when it completes
            // normally.
            AsyncLekerdezesDelegate del = _lekerdezes;
            del.BeginInvoke(entity, LekerdezesCallbackMethod, del);
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }
        public delegate void AsyncLekerdezesDelegate(DBDevice entity);

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = o =>
            {
                var result = (IAsyncResult)o;
                // EndInvoke rethrows any exception _lekerdezes threw on the worker thread. Here
                // that happens on the UI thread, where it is caught and the progress bar closed.
                try
                {
                    AsyncLekerdezesDelegate del = ((AsyncLekerdezesDelegate)ar.AsyncState);
                    // The lambda ignores its state argument and uses the captured ar, which is why
                    // Send is given null below.
                    del.EndInvoke(ar);
                }
                catch (Exception e)
                {
                    // The bar is closed here only on failure; on success, _lekerdezes has already
                    // closed it in its own callback.
                    Program.CloseProgressBar();
                    Program.LogExceptionAndMessageBox(e, "LekerdezesCallbackMethod", String.Format("Hiba az eszköz alá tartozó eszközök lekérdezésekor!"));
                }
            };

            this._context.Send(callback, null);
        }

        /// <summary>
        /// Runs on a thread-pool thread: both repository queries run there, then the UI changes are
        /// sent to the UI thread.
        /// </summary>
        private void _lekerdezes(DBDevice ent)
        {
            // Returns the ids of the devices under ent; the Contains check below tests
            // OsszesEszkoz entries against it.
            var gyerekek = _repoEszkoz.EszkozGyerekLekerdezes(ent.Id);
            var p = _repoBeallitasokPC.BeallitasokPCLekerdezes(ent);

            SendOrPostCallback cb;
            cb = (o) =>
            {
                try
                {
                    List<DBDevice> tmp = new List<DBDevice>();
                    // Matches are gathered into tmp first, because removing items from an
                    // ObservableCollection while iterating it with foreach throws
                    // InvalidOperationException.
                    foreach (var osszesEszkoz in OsszesEszkoz)
                    {
                        if(gyerekek.Contains(osszesEszkoz.Id))
                        {
                            tmp.Add(osszesEszkoz);
                        }
                    }
                    foreach (var dbDevice in tmp)
                    {
                        // Each device whose Id is among the children is removed from OsszesEszkoz.
                        OsszesEszkoz.Remove(dbDevice);
                    }

                    // The K3_TEMPLATE entry is cast to ParameterNumber and its value converted to
                    // uint. For example, a stored value of 2 gives _originalTemplate 2.
                    _originalTemplate = (uint)((ParameterNumber)p[ParameterNamePC.K3_TEMPLATE]).GetValue();
                    // The stored value is used as a position in cbTemplate's list, so value 2
                    // selects the third template.
                    cbTemplate.SelectedIndex = (int) _originalTemplate;
                }
                catch (Exception e)
                {
                    Program.LogExceptionAndMessageBox(e, "_lekerdezes", String.Format("Hiba az eszköz alá tartozó eszközök lekérdezésekor!"));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            // The worker thread waits here until the UI update and progress bar closing have
            // finished.
            _context.Send(cb, null);

        }
        #endregion
    }
}
