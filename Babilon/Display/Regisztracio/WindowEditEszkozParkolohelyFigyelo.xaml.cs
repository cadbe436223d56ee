/*
 * Backs a dialog that creates or edits a parking-spot monitor device. On load it fills the totem
 * column and area pickers. When editing, it also reads the device's stored parameters to preselect
 * the totem column, the area and the zone controllers shown in the right-hand list. Saving
 * validates the form, turns the right-hand list into twelve zone controller parameters, and runs
 * the repository call on a worker thread through a delegate's BeginInvoke. Each callback marshals
 * back through the SynchronizationContext captured in the constructor and stores the response in
 * _r, which the save and delete paths read to decide whether to close.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using TalsaTix.Devices;
using TalsaTix.Devices.ParkolohelyFigyelo;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for WindowEditEszkozParkolohelyFigyelo.xaml
    /// </summary>
    public partial class WindowEditEszkozParkolohelyFigyelo
    {
        /// <summary>
        /// Used as the window name in log entries, progress bar captions and error messages.
        /// </summary>
        private const string WINDOW_NAME = "Eszköz";
        /// <summary>
        /// The number of zone controller slots on the device, matching ZONA_VEZERLO_1 to
        /// ZONA_VEZERLO_12.
        /// </summary>
        private const int ZonaVezerloCount = 12;

        /// <summary>
        /// Backing store for Entity, defaulting to null; the caller must set it before the window
        /// loads, because onLoaded reads its device type, and a null Entity ends in the catch
        /// there, which closes the window.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register(
            "Entity", typeof (DBDevice), typeof (WindowEditEszkozParkolohelyFigyelo), new PropertyMetadata(null));

        private bool _isEditing;
        /// <summary>
        /// Last repository response; it starts in the communication-error state set by
        /// SetCommunicationError and is replaced by each callback or by the delete call.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// UI thread context captured at construction; the async callbacks Send their work through
        /// it so _r and the progress bar are handled on that thread.
        /// </summary>
        private System.Threading.SynchronizationContext _context;

        /// <summary>
        /// Totem column and area ids read from the stored parameters when editing; zero means none
        /// is set, and then no combo item is preselected.
        /// </summary>
        private UInt32 _totemOszlopId;
        private UInt32 _teruletId;

        /// <summary>
        /// Both repositories are built from DataSources in the constructor; _repoEszkoz handles
        /// insert, update, delete and the serial number lookup, while _repoBeallitasok reads the
        /// device's stored parameters.
        /// </summary>
        protected TalsaTix.DatabaseManager.EszkozRepository _repoEszkoz;
        protected TalsaTix.DatabaseManager.BeallitasokRepository _repoBeallitasok;

        #region Constructor, Destructor

        private WindowEditEszkozParkolohelyFigyelo()
        {
            DesiredHeight = 697;
            DesiredWidth = 680;
            InitSize();
            // Must run on the UI thread, since the callbacks later Send to whatever context is
            // current here.
            this._context = System.Threading.SynchronizationContext.Current;
            this.Loaded += new RoutedEventHandler(onLoaded);
            this.Closed += new EventHandler(WindowEditEszkoz_Closed);

            this.OriginalEntity = new DBDevice();
            // The left-hand list starts with every zone controller; onLoaded later moves the ones
            // stored for this device into ZonaVezerlokKivalasztott.
            this.ZonaVezerlok = new ObservableCollection<DBDevice>(DataSources.Instance.GetAzonosTipusuEszkozok(DBEszkozTipus.ZONA_VEZERLO.Id));
            this.ZonaVezerlokKivalasztott = new ObservableCollection<DBDevice>();
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();
            _repoEszkoz = new TalsaTix.DatabaseManager.EszkozRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasok  = new TalsaTix.DatabaseManager.BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Chains to the private constructor for collections and repositories, then builds the XAML
        /// tree; isEditing decides between loading stored parameters and assigning a new serial
        /// number in onLoaded, and between update and insert in save_OnClick.
        /// </summary>
        public WindowEditEszkozParkolohelyFigyelo(bool isEditing)
            : this()
        {
            _isEditing = isEditing;
            InitializeComponent();
            if (IsEditing) Title = "Eszköz adatainak szerkesztése";
            else Title = "Új eszköz felvétele";
        }

        #endregion

        #region Properties

        public DBDevice Entity
        {
            get { return (DBDevice) GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        public DBDevice OriginalEntity { get; set; }

        public ObservableCollection<DBDevice> ZonaVezerlok { get; private set; }
        public ObservableCollection<DBDevice> ZonaVezerlokKivalasztott { get; private set; }

        public Boolean IsEditing
        {
            get { return _isEditing; }
        }

        #endregion

        #region Methods

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribes first so this setup runs only once, even if Loaded is raised again.
            Loaded -= new RoutedEventHandler(onLoaded);

            try
            {
                Title += String.Format(" - {0}", Entity.EszkozTipus.Nev);
                cbTotemOszlop.ItemsSource = DataSources.Instance.GetAzonosTipusuEszkozok(DBEszkozTipus.TOTEM_OSZLOP.Id);
                cbTerulet.ItemsSource = DBTeruletProvider.Instance.GetOsszesTerulet().OC;

                //Zona vezérlők feltöltése
                ObservableCollection<DBDevice> list = DataSources.Instance.GetAzonosTipusuEszkozok(DBEszkozTipus.ZONA_VEZERLO.Id);
                
                //Ha szerkesztés, akkor ez alapján állítjuk be az értéket
                if (_isEditing)
                {
                    // The settings result is cast with as, so a result of another type becomes
                    // null and the indexer below throws, ending in the catch that closes the
                    // window.
                    ParkolohelyFigyeloParameters param = _repoBeallitasok.BeallitasokLekerdezes(Entity) as ParkolohelyFigyeloParameters;
                    _totemOszlopId = (UInt32)((ParameterNumber)param[ParkolohelyFigyeloParameterName.TOTEM_OSZLOP_ID]).GetValue();
                    _teruletId = (UInt32)((ParameterNumber)param[ParkolohelyFigyeloParameterName.TERULET_ID]).GetValue();
                    //Tömb képzése a beállított zóna vezérlő id-kból
                    List<UInt32> list_rlId = new List<UInt32>();
                    // Reads the twelve consecutive zone controller slots. The loop relies on
                    // ZONA_VEZERLO_1 to ZONA_VEZERLO_12 being contiguous numbers that fit in
                    // a byte.
                    for (int i = (int)ParkolohelyFigyeloParameterName.ZONA_VEZERLO_1; i <= (int)ParkolohelyFigyeloParameterName.ZONA_VEZERLO_12; i++)
                    {
                        // The twelve ids are collected in slot order; empty slots hold the "0"
                        // that save_OnClick writes for them.
                        list_rlId.Add((UInt32)((ParameterNumber)param[(ParkolohelyFigyeloParameterName)((Byte)i)]).GetValue());
                    }
                    //Totem Oszlop kiválasztása
                    if (_totemOszlopId != 0)
                    {
                        // Linear search of the combo's items for the stored id; if none matches,
                        // nothing is selected and saving will ask for a totem column.
                        foreach (DBDevice to in cbTotemOszlop.ItemsSource)
                        {
                            if (to.Id == _totemOszlopId)
                            {
                                cbTotemOszlop.SelectedItem = to;
                                break;
                            }
                        }
                    }
                    //Terület kiválasztása
                    if (_teruletId != 0)
                    {
                        // Same search for the area; an unmatched id leaves the area unselected.
                        foreach (DBTerulet to in cbTerulet.ItemsSource)
                        {
                            if (to.Id == _teruletId)
                            {
                                cbTerulet.SelectedItem = to;
                                break;
                            }
                        }
                    }
                    //Zóna vezérlők jobb oldali listába
                    foreach (DBDevice d in list)
                    {
                        // Devices whose id appears in any slot move to the right list in the order
                        // of list, not slot order, so the next save renumbers the slots in that
                        // order.
                        if(list_rlId.Contains(d.Id))
                        {
                            ZonaVezerlok.Remove(d);
                            ZonaVezerlokKivalasztott.Add(d);
                        }
                    }
                }
                else
                {
                    //Gyári szám maximum alapján
                    Entity.GyariSzam = _repoEszkoz.MaxGyariSzamLekerdezesEszkozTipushoz(DBEszkozTipus.PARKOLOHELY_FIGYELO.Id) + 1;
                }
            }
            catch (Exception ex)
            {
                // Logs and shows the error, then closes, so a window that fails during setup is
                // not left open half-filled.
                Program.LogExceptionAndMessageBox(ex, "onLoaded",
                    String.Format("Hiba az {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME), null);
                Close();
            }
        }

        private void WindowEditEszkoz_Closed(object sender, EventArgs e)
        {
            this.Closed -= new EventHandler(WindowEditEszkoz_Closed);
        }
        #endregion

        #region Events

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            string err = null;
            // Checks run in order and only the first failure is reported; for example, an empty
            // name with no area selected shows only the name message.
            if (string.IsNullOrEmpty(tbNev.Text))
                err = "Kérem írjon be eszköz nevet!";
            else if (cbTotemOszlop.SelectedItem == null)
                err = "Kérem válasszon Totem oszlopot!";
            else if (cbTerulet.SelectedItem == null)
                err = "Kérem válasszon területet!";
            else if (listBox2.Items.Count > ZonaVezerloCount)
                err = String.Format("Legfeljebb {0} Zóna vezérlő választható ki!", ZonaVezerloCount);

            if (!string.IsNullOrEmpty(err))
            {
                MessageBoxWindow.Show(err, "Hibás adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Validation above guarantees both selections are non-null here; each Id is widened to
            // Int64 for the repository call.
            Int64 totemOszlopId = (cbTotemOszlop.SelectedItem as DBDevice).Id;
            Int64 teruletId = (cbTerulet.SelectedItem as DBTerulet).Id;
            // lp stays empty when no zone controller is selected, so no zone slot parameters are
            // passed at all in that case.
            List<AParameter> lp = new List<AParameter>();
            //Zóna vezérlők paramétereinek beállítása
            if (ZonaVezerlokKivalasztott.Count > 0)
            {
                // A fresh parameter set supplies one AParameter per slot, which is filled in and
                // collected below.
                ParkolohelyFigyeloParameters param = new ParkolohelyFigyeloParameters();
                for (int i = (int)ParkolohelyFigyeloParameterName.ZONA_VEZERLO_1; i <= (int)ParkolohelyFigyeloParameterName.ZONA_VEZERLO_12; i++)
                {
                    AParameter p = param[(ParkolohelyFigyeloParameterName)((Byte)i)];
                    p.Value = "0";
                    // Slot i takes the selected controller at index i - 2, and a slot without one
                    // keeps "0"; for example, with three selected, enum value 4 writes index 2,
                    // and at value 5 the count 3 is not above 3, so "0" is written.
                    if(ZonaVezerlokKivalasztott.Count > i-2)
                        p.Value = ZonaVezerlokKivalasztott[i - 2].Id.ToString();
                    lp.Add(p);
                }
            }

            if (IsEditing)
            {
                try
                {
                    //Berakjuk, hogy Virtuális maradjon, mivel később tehetjük csak bele
                    Entity.Csatorna = DBCsatorna.VIRTUALIS.Copy();
                    // Both update and insert store the device on the virtual channel with parent
                    // id 0, whatever values it held before.
                    Entity.ApaId = 0;
                    // Starts the update on a worker thread and returns at once; the response
                    // reaches _r through FrissitesCallbackMethod.
                    FrissitesAsync(OriginalEntity, Entity, totemOszlopId, teruletId, lp);
                    // An Error above zero shows the message and keeps the dialog open; otherwise
                    // the save is logged and setting DialogResult to true closes it.
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                        return;
                    }
                    else
                    {
                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} mentese. Nev: {1}, FelhasznaloID: {2}",
                            WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                        String.Format("Hiba az {0} mentésekor!", WINDOW_NAME), null);
                }
            }
            else
            {
                try
                {
                    //Berakjuk, hogy Virtuális maradjon, mivel később tehetjük csak bele
                    Entity.Csatorna = DBCsatorna.VIRTUALIS.Copy();
                    Entity.ApaId = 0;
                    // Starts the insert on a worker thread; the response reaches _r through
                    // MentesCallbackMethod.
                    MentesAsync (Entity, totemOszlopId, teruletId, lp);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                        return;
                    }
                    else
                    {
                        // The new record's id is taken from the response and narrowed to uint.
                        Entity.Id = (uint)_r.Id;
                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} felvetele. Nev: {1}, FelhasznaloID: {2}",
                            WINDOW_NAME, Entity.Nev, DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                        String.Format("Hiba az {0} mentésekor!", WINDOW_NAME), null);
                }
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Closing with false tells the caller that nothing was saved.
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult res = MessageBoxWindow.Show("Biztos törölni szeretné az eszközt?", Program.ProgramName + " - Törlés megerősítés",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                try
                {
                    // Unlike save, deletion runs synchronously on the UI thread, and its response
                    // replaces _r.
                    _r = _repoEszkoz.EszkozTorles(Entity);
                    if (_r.Error > 0) {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                        return;
                    }
                    else {
                        // The in-memory entity is flagged as deleted; the dialog returns true just
                        // as after a save, so IsDeleted is what separates the two outcomes.
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information, String.Format("{0} törlése. Felhasznalo: {1}; FelhasznaloID: {2}",
                            WINDOW_NAME, Entity.ToString(), DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "delete_OnClick",
                        String.Format("Hiba az {0} törlésekor!", WINDOW_NAME), null);
                }
            }
        }

        private void moveToRight_OnClick(object sender, RoutedEventArgs e)
        {
            // The selection is copied into temp before anything moves, so the loop below does not
            // enumerate SelectedItems while the collections change.
            List<DBDevice> temp = new List<DBDevice>();
            //A kiválasztottakat masoljuk le
            foreach (DBDevice d in listBox1.SelectedItems)
            {
                temp.Add(d);
            }
            //Áttesszük őket jobb oldalra
            foreach (DBDevice d in temp)
            {
                ZonaVezerlokKivalasztott.Add(d);
                ZonaVezerlok.Remove(d);
            }
        }

        private void moveToLeft_OnClick(object sender, RoutedEventArgs e)
        {
            // Same snapshot as in moveToRight_OnClick, taken before the right-hand collection is
            // modified.
            List<DBDevice> temp = new List<DBDevice>();
            //A kiválasztottakat masoljuk le
            foreach (DBDevice d in listBox2.SelectedItems)
            {
                temp.Add(d);
            }
            //Áttesszük őket bal oldalra
            foreach (DBDevice d in temp)
            {
                ZonaVezerlokKivalasztott.Remove(d);
                ZonaVezerlok.Add(d);
            }
        }

        private void moveAllToRight_OnClick(object sender, RoutedEventArgs e)
        {
            //Az összeset áttesszük jobb oldalra
            foreach (DBDevice d in listBox1.Items)
            {
                // Items are added in list order, and the source is cleared in one step after the
                // loop rather than item by item inside it, so the enumerated items do not change
                // mid-loop.
                ZonaVezerlokKivalasztott.Add(d);
            }
            ZonaVezerlok.Clear();
        }

        private void moveAllToLeft_OnClick(object sender, RoutedEventArgs e)
        {
            //Az összeset áttesszük bal oldalra
            foreach (DBDevice d in listBox2.Items)
            {
                // Mirrors moveAllToRight_OnClick, with the right-hand collection cleared after the
                // loop.
                ZonaVezerlok.Add(d);
            }
            ZonaVezerlokKivalasztott.Clear();
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the routed SelectionChanged event as handled so it stops bubbling to parent
            // elements.
            e.Handled = true;
        }

        #region Aszinkron Mentes metódushoz

        /// <summary>
        /// Signature matches EszkozParkolohelyFigyeloRegisztracio, so that method can be bound and
        /// run through BeginInvoke.
        /// </summary>
        public delegate EntityDBOperationResponse
            AsyncMentesDelegate(DBDevice eszkoz, Int64 totemOszlopId, Int64 teruletId, List<AParameter> lp);

        private void MentesAsync(DBDevice eszkoz, Int64 totemOszlopId, Int64 teruletId, List<AParameter> lp)
        {
            AsyncMentesDelegate dlg = _repoEszkoz.EszkozParkolohelyFigyeloRegisztracio;
            // Runs the insert on a thread-pool thread and passes the delegate as state so the
            // callback can call EndInvoke on it; delegate BeginInvoke is available only on .NET
            // Framework.
            dlg.BeginInvoke(eszkoz, totemOszlopId, teruletId, lp, MentesCallbackMethod, dlg);
            // The progress bar is shown after the call is queued and is closed in the callback's
            // finally block.
            Program.ShowProgressBar(String.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void MentesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback method = delegate
            {
                try
                {
                    IAsyncResult res = ar;
                    AsyncMentesDelegate dlg = (AsyncMentesDelegate) res.AsyncState;
                    // EndInvoke returns the repository response or rethrows its exception; after
                    // an exception, _r keeps its previous value.
                    _r = dlg.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "MentesCallbackMethod", String.Format("Hiba az {0} mentésekor!",
                        WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the UI thread has run the block above.
            _context.Send(method, ar);
        }

        #endregion

        #region Aszinkron FrissitesAsync metódushoz

        public delegate EntityDBOperationResponse AsyncEszkozFrissitesDelegate(DBDevice originalEszkoz, DBDevice eszkoz, Int64 totemOszlopId, Int64 teruletId, List<AParameter> lp);

        private void FrissitesAsync(DBDevice originalEszkoz, DBDevice eszkoz, Int64 totemOszlopId, Int64 teruletId, List<AParameter> lp)
        {
            // Same pattern as MentesAsync, bound to the update method, which also receives the
            // original entity.
            AsyncEszkozFrissitesDelegate dlg = _repoEszkoz.EszkozParkolohelyFigyeloFrissites;
            dlg.BeginInvoke(originalEszkoz, eszkoz, totemOszlopId, teruletId, lp, FrissitesCallbackMethod, dlg);
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback method = delegate
            {
                try
                {
                    IAsyncResult res = ar;
                    AsyncEszkozFrissitesDelegate dlg = (AsyncEszkozFrissitesDelegate) res.AsyncState;
                    // As in MentesCallbackMethod, a rethrown exception is only logged and leaves
                    // _r unchanged.
                    _r = dlg.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "FrissitesCallbackMethod", String.Format("Hiba az {0} frissítésekor!",
                        WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            _context.Send(method, ar);
        }

        #endregion

        #region Aszinkron Lekerdezes metódushoz

        /// <summary>
        /// Returns nothing: the work, and closing the progress bar on success, happen inside
        /// _lekerdezes.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate(DBDevice entity);

        private void LekerdezesAsync(DBDevice entity)
        {
            AsyncLekerdezesDelegate dlg = _lekerdezes;
            // The delegate is passed as state so LekerdezesCallbackMethod can call EndInvoke on
            // it.
            dlg.BeginInvoke(entity, LekerdezesCallbackMethod, dlg);
            Program.ShowProgressBar(String.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback method = delegate
            {
                // Any exception from _lekerdezes is rethrown here on the UI thread; the progress bar
                // it would have closed is closed here.
                try
                {
                    AsyncLekerdezesDelegate dlg = (AsyncLekerdezesDelegate) ar.AsyncState;
                    dlg.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Program.CloseProgressBar();
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} alá tartozó eszközök lekérdezésekor!", WINDOW_NAME));
                }
            };

            // No state is passed, because the block reads ar from the closure.
            _context.Send(method, null);
        }

        private void _lekerdezes(DBDevice ent)
        {
            // The child query runs on the worker thread and its result is not kept; on success,
            // the progress bar is then closed through the UI context.
            _repoEszkoz.EszkozGyerekLekerdezes(ent.Id);

            System.Threading.SendOrPostCallback method = delegate
            {
                Program.CloseProgressBar();
            };

            _context.Send(method, null);
        }

        #endregion

        #endregion

    }
}
