/*
 * A WPF dialog that creates, edits or deletes one device record (DBDevice). The user picks a
 * channel, or, under the device channel, a parent device. The private constructor captures the UI
 * SynchronizationContext and prepares the channel map, the device list and the repository; the
 * public constructor adds edit mode and the XAML. On load the channel combo is filled, and in edit
 * mode the current selections are restored and a background query removes the device's children
 * from the parent choices. Registration and update run through delegate BeginInvoke, and their
 * callbacks use _context.Send to write the shared _r field that the save handler reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Regisztracio
{
    public partial class WindowEditEszkozKullancs2 : MyScaleWindow
    {
        /// <summary>
        /// Used in the title, in log entries and in every error message.
        /// </summary>
        private const string WINDOW_NAME = "Eszköz";

        /// <summary>
        /// The device the form edits; the caller must set it before the window loads, because
        /// onLoaded reads Entity.EszkozTipus.Nev and otherwise falls into its catch, which closes
        /// the window.
        /// </summary>
        public static readonly DependencyProperty EntityProperty       = DependencyProperty.Register("Entity", typeof(DBDevice), typeof(WindowEditEszkozKullancs2));
        /// <summary>
        /// Channels keyed by their Id, excluding the system channel, filled in onLoaded.
        /// </summary>
        public static readonly DependencyProperty CsatornakProperty    = DependencyProperty.Register("Csatornak", typeof(ObservableDictionary<int, DBCsatorna>), typeof(WindowEditEszkozKullancs2), new PropertyMetadata(new ObservableDictionary<int, DBCsatorna>()));

        /// <summary>
        /// Fixed at construction; chooses the title, the load-time preselection and whether save
        /// registers or updates.
        /// </summary>
        private readonly bool _isEditing;

        /// <summary>
        /// Last repository response. The save handler reads it after the async calls; the callbacks
        /// and delete_OnClick overwrite it.
        /// </summary>
        private EntityDBOperationResponse _r;

        /// <summary>
        /// Captured in the constructor, so the window must be built on the UI thread; every
        /// callback marshals back through it.
        /// </summary>
        private readonly SynchronizationContext _context;

        protected EszkozRepository _repoEszkoz;

        private WindowEditEszkozKullancs2()
        {
            DesiredWidth  = 620;
            DesiredHeight = 387;

            InitSize();

            // Current here is the dispatcher context of the creating thread; the worker-thread
            // callbacks need it to reach the controls.
            _context = SynchronizationContext.Current;
            // Both handlers unsubscribe themselves when they run.
            Loaded += onLoaded;
            Closed += WindowEditEszkoz_Closed;

            // Sent unchanged to EszkozFrissites as the before-state in edit mode unless the caller
            // replaces it.
            OriginalEntity  = new DBDevice();
            // A fresh dictionary per window, because the metadata default is one instance shared
            // by every window; without this the Add calls in onLoaded would collect in that shared
            // default.
            Csatornak       = new ObservableDictionary<int, DBCsatorna>();
            // A new collection over the values of DataSources.Instance.Eszkozok, so removing
            // children later changes only this window's parent choices, not the source dictionary.
            OsszesEszkoz = new ObservableCollection<DBDevice>(DataSources.Instance.Eszkozok.Values);

            // az eredmenyt eloszor hibara allitjuk, ha az sikeres lefutas lesz, akkor erteket adunk neki
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();

            _repoEszkoz = new EszkozRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Runs the shared private setup first, so Csatornak and OsszesEszkoz already exist when
        /// InitializeComponent attaches bindings.
        /// </summary>
        public WindowEditEszkozKullancs2(bool isEditing) : this()
        {
            _isEditing = isEditing;
            InitializeComponent();

            if( IsEditing )
                Title = "Eszköz adatainak szerkesztése";
            else
                Title = "Új eszköz felvétele";
        }

        public DBDevice Entity
        {
            get { return (DBDevice)GetValue( EntityProperty ); }
            set { SetValue( EntityProperty, value ); }
        }

        public ObservableDictionary<int, DBCsatorna> Csatornak
        {
            get { return (ObservableDictionary<int, DBCsatorna>)GetValue( CsatornakProperty ); }
            set { SetValue( CsatornakProperty, value ); }
        }

        public DBDevice                 OriginalEntity  { get; set; }
        public ObservableCollection<DBDevice> OsszesEszkoz { get; private set; }
        
        public bool IsEditing { get { return _isEditing; } }

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Detached at once so the setup runs only on the first Loaded.
            Loaded -= onLoaded;

            try
            {
                Title += string.Format( " - {0}", Entity.EszkozTipus.Nev);
                // Every channel except the system one is added; the same provider list is walked
                // again below for the preselection.
                foreach (DBCsatorna csatorna in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
                {
                    if (csatorna.Id != DBCsatorna.RENDSZER.Id)
                    {
                        Csatornak.Add(csatorna.Id, csatorna);
                    }
                }

                if( IsEditing )
                {
                    // Preselects the entity's current channel by Id and stops at the first match.
                    foreach (DBCsatorna csatorna in DBCsatornaProvider.Instance.GetOsszesCsatorna().OC)
                    {
                        if ((csatorna).Id == Entity.Csatorna.Id)
                        {
                            cbCsatorna.SelectedItem = csatorna;
                            break;
                        }
                    }
                    // A nonzero ApaId marks a device that hangs under a parent. The channel combo
                    // is forced to its first item, and the parent with that Id is selected in
                    // cbEszkoz.
                    if (Entity.ApaId != 0)
                    {
                        cbCsatorna.SelectedIndex = 0;
                        foreach (DBDevice eszk in OsszesEszkoz)
                        {
                            if (eszk.Id == Entity.ApaId)
                            {
                                cbEszkoz.SelectedItem = eszk;
                                break;
                            }
                        }
                    }
                    // Starts the child query; it removes from OsszesEszkoz every device whose Id
                    // the repository returns for this device. If device 5 has children 7 and 9,
                    // those two disappear from the parent list.
                    LekerdezesAsync(Entity);
                }
            }
            catch( Exception ex )
            {
                Program.LogExceptionAndMessageBox( ex, "onLoaded", string.Format( "Hiba az {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME ) );
                Close();
            }
        }

        /// <summary>
        /// Undoes the subscriptions so no handler runs on a closed window.
        /// </summary>
        private void WindowEditEszkoz_Closed(object sender, EventArgs e)
        {
            Closed -= WindowEditEszkoz_Closed;
            cbCsatorna.SelectionChanged -= cbCsatorna_SelectionChanged;
        }

        /// <summary>
        /// Validates, normalizes the phone number, maps the channel choice onto the entity, then
        /// registers or updates. On success it closes with DialogResult true; on failure it shows
        /// or logs the error and leaves the dialog open.
        /// </summary>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string ret = null;

                // The checks run in order and only the first failure is shown: an empty name
                // together with a 40-character phone reports only the name. A null Telefonszam
                // throws here and reaches the outer catch.
                if (string.IsNullOrEmpty(tbNev.Text))
                    ret = "Kérem írjon be eszköz nevet!";

                else if (Entity.Telefonszam.Length > 32)
                    ret = "A telefonszám nem lehet hosszabb mint 32 karakter!";

                else if (cbCsatorna.SelectedItem == null)
                    ret = "Kérem válasszon csatornát!";

                else if ((cbCsatorna.SelectedItem as DBCsatorna).Id == DBCsatorna.ESZKOZ.Id)
                {
                    // A parent device is required only when the device channel is chosen.
                    if (cbEszkoz.SelectedItem == null)
                        ret = "Kérem válasszon eszközt!";
                }

                if (!string.IsNullOrEmpty(ret))
                {
                    MessageBoxWindow.Show(ret, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The length check above counts the raw text; stripping comes after. For example,
                // "06-1 234 5678" is stored as "0612345678".
                Entity.Telefonszam = Entity.Telefonszam.Replace("\\", "");
                Entity.Telefonszam = Entity.Telefonszam.Replace("-", "");
                Entity.Telefonszam = Entity.Telefonszam.Replace(" ", "");

                if (IsEditing == false)
                {
                    try
                    {
                        // Under the device channel the entity keeps its Csatorna object with Id 0
                        // and stores the parent in ApaId. Any other channel is assigned from
                        // Copy() and ApaId is reset to 0, so after this step a nonzero ApaId means
                        // a child device.
                        var cs = ((DBCsatorna) cbCsatorna.SelectedItem).Copy();
                        if (cs.Id == DBCsatorna.ESZKOZ.Id)
                        {
                            var ad = (DBDevice) cbEszkoz.SelectedItem;
                            Entity.Csatorna.Id = 0;
                            Entity.ApaId = ad.Id;
                        }
                        else
                        {
                            Entity.Csatorna = cs;
                            Entity.ApaId = 0;
                        }

                        // Afterwards _r holds the response the callback stored, or the
                        // communication error set in the constructor if none has been stored;
                        // Error > 0 means failure.
                        MentesAsync( Entity );
                        if( _r.Error > 0 )
                        {
                            MessageBoxWindow.Show( _r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error );
                            e.Handled = false;
                        }
                        else
                        {
                            // The registration response carries the new record Id, which is
                            // narrowed to the entity's uint Id.
                            Entity.Id = (uint) _r.Id;
                            Program.Logger.AddLog( WINDOW_NAME, LogLevel.Information, string.Format( "{0} felvetele. ID: {1}; Nev: {2}, FelhasznaloID: {3}", WINDOW_NAME, Entity.Id, Entity.Nev, DataSources.Instance.Felhasznalo.Id ) );
                            // Setting DialogResult closes the dialog and returns true to the
                            // caller.
                            DialogResult = true;
                        }
                    }
                    catch( Exception ex )
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox( ex, "mentes_OnClick", string.Format( "Hiba az {0} mentésekor!", WINDOW_NAME ) );
                    }
                }
                else
                {
                    try
                    {
                        // The same channel and parent mapping as in the create path.
                        var cs = ((DBCsatorna)cbCsatorna.SelectedItem).Copy();
                        if (cs.Id == DBCsatorna.ESZKOZ.Id)
                        {
                            var ad = (DBDevice)cbEszkoz.SelectedItem;
                            Entity.Csatorna.Id = 0;
                            Entity.ApaId = ad.Id;
                        }
                        else
                        {
                            Entity.Csatorna = cs;
                            Entity.ApaId = 0;
                        }
                        // The repository receives both the before-state and the edited entity.
                        FrissitesAsync( OriginalEntity, Entity );
                        if( _r.Error > 0 )
                        {
                            MessageBoxWindow.Show( _r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error );
                            e.Handled = false;
                        }
                        else
                        {
                            Program.Logger.AddLog( WINDOW_NAME, LogLevel.Information, string.Format( "{0} mentese. Nev: {1}, FelhasznaloID: {2}", WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id ) );
                            DialogResult = true;
                        }
                    }
                    catch( Exception ex )
                    {
                        e.Handled = false;
                        Program.LogExceptionAndMessageBox( ex, "mentes_OnClick", string.Format( "Hiba az {0} mentésekor!", WINDOW_NAME ) );
                    }
                }
            }
            catch( Exception ex )
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox( ex, "mentes_OnClick", string.Format( "Hiba az {0} mentésekor!", WINDOW_NAME ) );
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Asks for confirmation, then deletes synchronously. On success the entity is flagged
        /// IsDeleted and the dialog returns true, so the caller can tell a deletion from a save.
        /// </summary>
        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxWindow.Show( "Biztos törölni szeretné az eszközt?", Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question );
            if( result == MessageBoxResult.Yes )
            {
                try
                {
                    _r = _repoEszkoz.EszkozTorles( Entity );
                    if( _r.Error > 0 )
                    {
                        MessageBoxWindow.Show( _r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error );
                        e.Handled = false;
                    }
                    else
                    {
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog( WINDOW_NAME, LogLevel.Information, string.Format( "{0} törlése. Felhasznalo: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.ToString(), DataSources.Instance.Felhasznalo.Id ) );
                        DialogResult = true;
                    }
                }
                catch( Exception ex )
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox( ex, "delete_OnClick", string.Format( "Hiba az {0} törlésekor!", WINDOW_NAME ) );
                }
            }
        }

        /// <summary>
        /// The parent-device panel is shown only while the device channel is selected.
        /// </summary>
        private void cbCsatorna_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DBCsatorna cs = cbCsatorna.SelectedItem as DBCsatorna;
            if (cs.Id == DBCsatorna.ESZKOZ.Id)
            {
                gEszkozok.Visibility = Visibility.Visible;
            }
            else
            {
                gEszkozok.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Matches EszkozRegisztracio, so that method can run through BeginInvoke on a pool thread.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncMentesDelegate   ( DBDevice eszkoz );

        /// <summary>
        /// The delegate itself is passed as the async state so the callback can call EndInvoke on
        /// the same instance. The progress bar opens after the work starts and is closed by the
        /// callback.
        /// </summary>
        private void MentesAsync( DBDevice eszkoz )
        {
            AsyncMentesDelegate del = _repoEszkoz.EszkozRegisztracio;
            del.BeginInvoke( eszkoz, MentesCallbackMethod, del );
            Program.ShowProgressBar( string.Format( "{0} mentése...", WINDOW_NAME ), 100 );
        }

        /// <summary>
        /// Runs on the worker thread. Send blocks it until the UI thread has stored the result in
        /// _r, logged it and closed the progress bar. EndInvoke rethrows any repository exception,
        /// which is logged without a message box.
        /// </summary>
        private void MentesCallbackMethod( IAsyncResult ar )
        {
            var act = new SendOrPostCallback( o =>
            {
                try
                {
                    var a = (IAsyncResult) o;
                    AsyncMentesDelegate del = (AsyncMentesDelegate) a.AsyncState;
                    _r = del.EndInvoke( a );
                    Program.LogInformation( _r.ToStringAll() );
                }
                catch( Exception ex )
                {
                    Program.LogException( ex, "MentesCallbackMethod", string.Format( "Hiba az {0} mentésekor!", WINDOW_NAME ) );
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            } );
            // bemegyunk a durva lock-ba
            _context.Send( act, ar );
        }

        /// <summary>
        /// Matches EszkozFrissites (old and new device) for asynchronous invocation.
        /// </summary>
        public delegate EntityDBOperationResponse AsyncEszkozFrissitesDelegate  ( DBDevice originalEszkoz, DBDevice eszkoz );

        /// <summary>
        /// Same pattern as MentesAsync: the delegate is the async state and the callback closes the
        /// progress bar.
        /// </summary>
        private void FrissitesAsync( DBDevice originalEszkoz, DBDevice eszkoz )
        {
            AsyncEszkozFrissitesDelegate del = _repoEszkoz.EszkozFrissites;
            del.BeginInvoke( originalEszkoz, eszkoz, FrissitesCallbackMethod, del );
            Program.ShowProgressBar( string.Format( "{0} frissítése...", WINDOW_NAME ), 100 );
        }

        /// <summary>
        /// Same as MentesCallbackMethod, except the successful response is not written to the
        /// information log.
        /// </summary>
        private void FrissitesCallbackMethod( IAsyncResult ar )
        {
            var act = new SendOrPostCallback( o =>
            {
                try
                {
                    var a = (IAsyncResult) o;
                    AsyncEszkozFrissitesDelegate del = (AsyncEszkozFrissitesDelegate) a.AsyncState;
                    _r = del.EndInvoke( a );
                }
                catch( Exception ex )
                {
                    Program.LogException( ex, "FrissitesCallbackMethod", string.Format( "Hiba az {0} frissítésekor!", WINDOW_NAME ) );
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            } );
            // bemegyunk a durva lock-ba
            _context.Send( act, ar );
        }

        public delegate void AsyncLekerdezesDelegate(DBDevice entity);
        /// <summary>
        /// Runs _lekerdezes on a pool thread. Only a failure to start is caught here; query errors
        /// surface in the callback.
        /// </summary>
        private void LekerdezesAsync(DBDevice entity)
        {
            try
            {
                AsyncLekerdezesDelegate del = _lekerdezes;
                del.BeginInvoke(entity, LekerdezesCallbackMethod, del);
                Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME), 100);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "FrissitesAsync", string.Format("Hiba az {0} alá tartozó eszközök lekérdezésekor!", WINDOW_NAME));
            }
        }

        /// <summary>
        /// Here the progress bar is closed only on error, because a successful _lekerdezes has
        /// already closed it. The lambda takes the result from the closure, so null is sent as
        /// state.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            var act = new SendOrPostCallback(o =>
            {
                try
                {
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)ar.AsyncState;
                    del.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Program.CloseProgressBar();
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} alá tartozó eszközök lekérdezésekor!", WINDOW_NAME));
                }
            });
            // bemegyunk a durva lock-ba
            _context.Send(act, null);
        }

        /// <summary>
        /// Fetches the child Ids on the worker thread, then edits OsszesEszkoz on the UI thread,
        /// since the collection belongs to the window.
        /// </summary>
        private void _lekerdezes(DBDevice ent)
        {
            List<uint> gyerekek = _repoEszkoz.EszkozGyerekLekerdezes(ent.Id);

            var act = new SendOrPostCallback(o =>
            {
                try
                {
                    // The matches are collected first and removed in a second pass, because
                    // removing inside the first foreach would invalidate its enumerator.
                    List<DBDevice> de = new List<DBDevice>();
                    foreach (var eszk in OsszesEszkoz)
                    {
                        if (gyerekek.Contains(eszk.Id))
                        {
                            de.Add(eszk);
                        }
                    }
                    foreach (var eszk in de)
                    {
                        OsszesEszkoz.Remove(eszk);
                    }
                }
                catch(Exception ex)
                {
                    Program.LogExceptionAndMessageBox( ex, "_lekerdezes", string.Format( "Hiba az eszköz alá tartozó eszközök lekérdezésekor!") );
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            });
            // Send blocks the worker until the removal and the progress-bar close have run.
            _context.Send(act, null);
        }
    }
}
