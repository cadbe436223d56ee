/*
 * Shows and edits the settings of one RFID terminal: device timing and mode values, per-PC header
 * texts, a camera address, sixteen movement-reason slots and the current user's SMS/e-mail
 * notification flags. On Loaded, LekerdezesAsync starts a background query (_lekerdezes), which
 * hands the fetched parameter sets back to the UI context through _context.Send. The Loaded
 * handler then copies the originals into editable Parameters and ParametersPC and fills the
 * controls from them. bOK_Click reads the controls back into those copies and writes them through
 * the two settings repositories. It then queues a device command and closes the window whatever
 * the outcome.
 */
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// Interaction logic for WindowRFIDTerminalBeallitas.xaml
    /// </summary>
    public partial class WindowRFIDTerminalBeallitas : MyScaleWindow
    {
        #region Definíciók
        /// <summary>
        /// Text inserted into the progress-bar caption and the error message of the query, for
        /// example "beállítások lekérdezése...".
        /// </summary>
        private const string WINDOW_NAME = "beállítások";

        /// <summary>
        /// Signature of _lekerdezes, so it can be run with BeginInvoke and finished with EndInvoke
        /// in LekerdezesCallbackMethod.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();

        /// <summary>
        /// Context captured on the thread that constructs the window; the query results and the
        /// query's completion are marshalled back through it with Send.
        /// </summary>
        protected System.Threading.SynchronizationContext _context;

        /// <summary>
        /// Device whose settings are shown; its DBDevice is passed to every repository query and
        /// save call.
        /// </summary>
        private DeviceInformation _deviceInformation;

        /// <summary>
        /// Stored notification records of the current user for this device, keyed by
        /// ErtesitesTipus; not created here but assigned from the query result in _lekerdezes.
        /// </summary>
        private ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites;

        /// <summary>
        /// Movement reasons keyed by Id; its OC collection is the shared ItemsSource of all sixteen
        /// reason combo boxes.
        /// </summary>
        private ObservableDictionary<short, DBMozgasJogcim> _odMozgasJogcim;

        /// <summary>
        /// Reads and writes the device-side parameters (RFIDTerminalParameters).
        /// </summary>
        private BeallitasokRepository _repoBeallitasok;

        /// <summary>
        /// Reads and writes the PC-side parameters and the per-user notification settings.
        /// </summary>
        private BeallitasokPCRepository _repoBeallitasokPC;
        #endregion

        /// <summary>
        /// Only reachable through the public constructor, which chains to it before storing the
        /// device.
        /// </summary>
        private WindowRFIDTerminalBeallitas ()
        {
            // Desired size is set before InitSize so the scaling base class sizes the window from
            // these values.
            DesiredWidth  = 760;
            DesiredHeight = 430;
            InitSize();

            // Controls are created here, so the event subscriptions on tviAltalanos and
            // tviMozgasJogcim below must come after this call.
            InitializeComponent();

            // Created empty here and filled in the Loaded handler; _odErtesites, by contrast, is
            // only set by the query.
            _odMozgasJogcim = new ObservableDictionary<short, DBMozgasJogcim>();

            // Captured in the constructor because LekerdezesCallbackMethod and _lekerdezes run on
            // a thread-pool thread, where the current context is not the window's.
            _context = System.Threading.SynchronizationContext.Current;

            // Loading work runs on Loaded rather than in the constructor, and the handler detaches
            // itself on first run so it executes once.
            this.Loaded += WindowEszkozKimutatas_Loaded;
            this.Closing += WindowRFIDTerminalBeallitas_Closing;
            tviAltalanos.Selected += tviAltalanos_Selected;
            tviMozgasJogcim.Selected += tviMozgasJogcim_Selected;


            // Each repository gets its own repository info object from the DataSources singleton.
            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Public entry point; the device must be set before Loaded fires, since the query
        /// dereferences _deviceInformation.DBDevice.
        /// </summary>
        public WindowRFIDTerminalBeallitas(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            this.Title = "Eszköz beállítás";
        }

        /// <summary>
        /// Values as read from the database; the comparison in bOK_Click uses OriginalParametersPC
        /// to detect notification changes.
        /// </summary>
        public RFIDTerminalParameters OriginalParameters { get; private set; }

        /// <summary>
        /// Editable copy of OriginalParameters made in the Loaded handler; bOK_Click writes control
        /// values into it and saves it.
        /// </summary>
        public RFIDTerminalParameters Parameters { get; private set; }

        /// <summary>
        /// PC-side values as read from the database, refreshed with the user's notification records
        /// before being copied.
        /// </summary>
        public ParametersPC OriginalParametersPC { get; private set; }

        /// <summary>
        /// Editable copy of OriginalParametersPC; it is what bOK_Click saves.
        /// </summary>
        public ParametersPC ParametersPC { get; private set; }

        #region Eseménykezelés
        /// <summary>
        /// Any exception while filling the controls (a missing key, a failed cast or a non-numeric
        /// value to Parse) is logged, shown and closes the window.
        /// </summary>
        private void WindowEszkozKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
                       
            try
            {
                // Unsubscribing first makes the handler run only once even if the window is loaded
                // again.
                this.Loaded -= WindowEszkozKimutatas_Loaded;

                // Starts the background query that assigns OriginalParameters,
                // OriginalParametersPC and _odErtesites; the code below reads all three.
                LekerdezesAsync();

                // Copies the provider's reasons into the local dictionary, skipping Ids already
                // present so a second run adds no duplicates.
                foreach (DBMozgasJogcim mj in DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim().Values)
                {
                    if (!_odMozgasJogcim.ContainsKey(mj.Id))
                        _odMozgasJogcim.Add(mj.Id, mj);
                }

                // Group 2 holds ParameterErtesites values; each of their user notification records
                // whose type exists in the stored records is refreshed from it. SMSChanged and
                // EmailChanged are raised after each refresh. This happens on the originals before
                // the Copy calls, so the editable copies are made from refreshed data.
                foreach (ParameterErtesites pe in this.OriginalParametersPC.GetParameterGroup(2).Values)
                {                   
                    foreach (DBEszkozFelhasznaloErtesites efe in pe.DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (_odErtesites.ContainsKey(efe.ErtesitesTipus))
                        {
                            efe.Refresh(_odErtesites[efe.ErtesitesTipus]);
                            pe.SMSChanged();
                            pe.EmailChanged();
                        }
                    }
                }

                // The as-casts give null if Copy returns another type, and every later access to
                // Parameters or ParametersPC would then throw into the catch.
                this.Parameters = this.OriginalParameters.Copy() as RFIDTerminalParameters;
                this.ParametersPC = this.OriginalParametersPC.Copy() as ParametersPC;

                // Each number box takes its value from the stored string and its range from the
                // ParameterNumber's MinValue and MaxValue, so the box cannot offer values outside
                // the parameter's own limits.
                nbReleMeghuzas.Value = int.Parse(this.Parameters[RFIDTerminalParameterName.RELE_IDO].Value);
                nbReleMeghuzas.Min = (this.Parameters[RFIDTerminalParameterName.RELE_IDO] as ParameterNumber).MinValue;
                nbReleMeghuzas.Max = (this.Parameters[RFIDTerminalParameterName.RELE_IDO] as ParameterNumber).MaxValue;

                nbHangjelzesIdotartmaElfogadas.Value = int.Parse(this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_OK].Value);
                nbHangjelzesIdotartmaElfogadas.Min = (this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_OK] as ParameterNumber).MinValue;
                nbHangjelzesIdotartmaElfogadas.Max = (this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_OK] as ParameterNumber).MaxValue;

                nbHangjelzesIdotartmaElutasitas.Value = int.Parse(this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_HIBA].Value);
                nbHangjelzesIdotartmaElutasitas.Min = (this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_HIBA] as ParameterNumber).MinValue;
                nbHangjelzesIdotartmaElutasitas.Max = (this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_HIBA] as ParameterNumber).MaxValue;

                nbErvenyesKepernyoIdeje.Value = int.Parse(this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_OK].Value);
                nbErvenyesKepernyoIdeje.Min = (this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_OK] as ParameterNumber).MinValue;
                nbErvenyesKepernyoIdeje.Max = (this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_OK] as ParameterNumber).MaxValue;

                nbErvenytelenKepernyoIdeje.Value = int.Parse(this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_HIBA].Value);
                nbErvenytelenKepernyoIdeje.Min = (this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_HIBA] as ParameterNumber).MinValue;
                nbErvenytelenKepernyoIdeje.Max = (this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_HIBA] as ParameterNumber).MaxValue;

                // For these four settings the stored value is an index into ComboBoxItems: a Value
                // of "2" selects the third item, and bOK_Click writes SelectedIndex back as the
                // same string.
                cbSorosPortiSebesseg.ItemsSource = (this.Parameters[RFIDTerminalParameterName.SOROS_PORT_SEBESSEG] as ParameterNumber).ComboBoxItems;
                cbSorosPortiSebesseg.SelectedIndex = int.Parse(this.Parameters[RFIDTerminalParameterName.SOROS_PORT_SEBESSEG].Value);

                cbUzemmod.ItemsSource = (this.Parameters[RFIDTerminalParameterName.UZEMMOD] as ParameterNumber).ComboBoxItems;
                cbUzemmod.SelectedIndex = int.Parse(this.Parameters[RFIDTerminalParameterName.UZEMMOD].Value);

                cbSzinkronizalas.ItemsSource = (this.Parameters[RFIDTerminalParameterName.SZINKRONIZALAS] as ParameterNumber).ComboBoxItems;
                cbSzinkronizalas.SelectedIndex = int.Parse(this.Parameters[RFIDTerminalParameterName.SZINKRONIZALAS].Value);

                cbReleInvertalas.ItemsSource = (this.Parameters[RFIDTerminalParameterName.RELE_INVERTALAS] as ParameterNumber).ComboBoxItems;
                cbReleInvertalas.SelectedIndex = int.Parse(this.Parameters[RFIDTerminalParameterName.RELE_INVERTALAS].Value);

                // The int result is narrowed to ushort unchecked, so out-of-range text wraps:
                // "70000" becomes 4464 and "-1" becomes 65535.
                nbKepernyoHatterfenyBekapcsolasiIdo.Value = (ushort)int.Parse(this.Parameters[RFIDTerminalParameterName.VILAGITAS_IDO].Value);
                nbKepernyoHatterfenyBekapcsolasiIdo.Min = (this.Parameters[RFIDTerminalParameterName.VILAGITAS_IDO] as ParameterNumber).MinValue;
                nbKepernyoHatterfenyBekapcsolasiIdo.Max = (this.Parameters[RFIDTerminalParameterName.VILAGITAS_IDO] as ParameterNumber).MaxValue;

                nbMenuMegjelenesHatarido.Value = (ushort)int.Parse(this.Parameters[RFIDTerminalParameterName.MENU_IDO].Value);
                nbMenuMegjelenesHatarido.Min = (this.Parameters[RFIDTerminalParameterName.MENU_IDO] as ParameterNumber).MinValue;
                nbMenuMegjelenesHatarido.Max = (this.Parameters[RFIDTerminalParameterName.MENU_IDO] as ParameterNumber).MaxValue;

                // The camera address and the two header texts are shown as stored, with no
                // parsing.
                tbKameraIP.Text = this.ParametersPC[ParameterNamePC.KAMERA_IP].Value;

                tbFejlec1.Text = this.ParametersPC[ParameterNamePC.TEXT_1_H1].Value;
                tbFejlec2.Text = this.ParametersPC[ParameterNamePC.TEXT_2_H1].Value;
                // All sixteen combo boxes share one collection, so each offers the same list of
                // reasons.
                cb1.ItemsSource = this._odMozgasJogcim.OC;
                cb2.ItemsSource = this._odMozgasJogcim.OC;
                cb3.ItemsSource = this._odMozgasJogcim.OC;
                cb4.ItemsSource = this._odMozgasJogcim.OC;
                cb5.ItemsSource = this._odMozgasJogcim.OC;
                cb6.ItemsSource = this._odMozgasJogcim.OC;
                cb7.ItemsSource = this._odMozgasJogcim.OC;
                cb8.ItemsSource = this._odMozgasJogcim.OC;
                cb9.ItemsSource = this._odMozgasJogcim.OC;
                cb10.ItemsSource = this._odMozgasJogcim.OC;
                cb11.ItemsSource = this._odMozgasJogcim.OC;
                cb12.ItemsSource = this._odMozgasJogcim.OC;
                cb13.ItemsSource = this._odMozgasJogcim.OC;
                cb14.ItemsSource = this._odMozgasJogcim.OC;
                cb15.ItemsSource = this._odMozgasJogcim.OC;
                cb16.ItemsSource = this._odMozgasJogcim.OC;

                short id;

                // For each of the sixteen slots the stored reason Id is parsed and selected. An Id
                // not in the dictionary, for example 7 when no reason 7 was loaded, selects the
                // NINCS_JOGCIM entry instead. That fallback needs NINCS_JOGCIM.Id to be among the
                // loaded reasons, or the indexer throws into the catch.
                id =short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_1].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb1.SelectedItem = _odMozgasJogcim[id];
                else
                    cb1.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_2].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb2.SelectedItem = _odMozgasJogcim[id];
                else
                    cb2.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_3].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb3.SelectedItem = _odMozgasJogcim[id];
                else
                    cb3.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_4].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb4.SelectedItem = _odMozgasJogcim[id];
                else
                    cb4.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_5].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb5.SelectedItem = _odMozgasJogcim[id];
                else
                    cb5.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_6].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb6.SelectedItem = _odMozgasJogcim[id];
                else
                    cb6.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_7].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb7.SelectedItem = _odMozgasJogcim[id];
                else
                    cb7.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_8].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb8.SelectedItem = _odMozgasJogcim[id];
                else
                    cb8.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_9].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb9.SelectedItem = _odMozgasJogcim[id];
                else
                    cb9.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_10].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb10.SelectedItem = _odMozgasJogcim[id];
                else
                    cb10.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_11].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb11.SelectedItem = _odMozgasJogcim[id];
                else
                    cb11.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_12].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb12.SelectedItem = _odMozgasJogcim[id];
                else
                    cb12.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_13].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb13.SelectedItem = _odMozgasJogcim[id];
                else
                    cb13.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_14].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb14.SelectedItem = _odMozgasJogcim[id];
                else
                    cb14.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_15].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb15.SelectedItem = _odMozgasJogcim[id];
                else
                    cb15.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                id = short.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_16].Value);
                if (_odMozgasJogcim.ContainsKey(id))
                    cb16.SelectedItem = _odMozgasJogcim[id];
                else
                    cb16.SelectedItem = _odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];


            }
            catch (Exception ex)
            {
                // Closing on failure keeps a half-filled form from being saved with missing
                // selections.
                Program.LogExceptionAndMessageBox(ex, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!");
                this.Close();
            }
        }

        /// <summary>
        /// Detaches itself so the handler cannot run twice for the same window.
        /// </summary>
        private void WindowRFIDTerminalBeallitas_Closing (object sender, CancelEventArgs e)
        {
            this.Closing -= WindowRFIDTerminalBeallitas_Closing;
            // Returns focus to the owning window when there is one; a window without an owner
            // skips this.
            if (this.Owner != null)
                this.Owner.Focus();
        }

        /// <summary>
        /// Saves in four steps in a fixed order: changed notification flags, then device
        /// parameters, then PC parameters, then a queued device command. An exception at any step
        /// stops the later ones, is logged and shown, and the window still closes through the
        /// finally block.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collects only notification parameters whose SMS or e-mail flag differs from the
                // original. For example, a parameter with IsSMS false originally and true now is
                // added, while one with both flags unchanged is left out.
                List<AParameter> lP = new List<AParameter>();
                if (this.ParametersPC != null)
                {
                    foreach (AParameter pp in this.ParametersPC.DictParameters.Values)
                    {
                        if (pp.ParameterGroup == ParameterGroups.Ertesites)
                        {
                            // The original is looked up by DBName, so each edited parameter is
                            // compared with the entry of the same name in OriginalParametersPC.
                            if ((pp as ParameterErtesites).IsSMS != (this.OriginalParametersPC[pp.DBName] as ParameterErtesites).IsSMS || (pp as ParameterErtesites).IsEmail != (this.OriginalParametersPC[pp.DBName] as ParameterErtesites).IsEmail)
                                lP.Add(pp);
                        }
                    }
                }

                
                // The notification save is skipped when nothing changed; it is stored for the
                // current user and this device.
                if (lP.Count > 0)
                {                           
                   _repoBeallitasokPC.ErtesitesBeallitasokSet(_deviceInformation.DBDevice.Id, DBFelhasznaloProvider.Instance.Felhasznalo.Id, lP);
                }

                // The control values are written into the editable copy first, then the same
                // eleven entries are gathered and sent in one call.
                List<AParameter> Param = new List<AParameter>();

                // Number boxes are stored as their numeric value in text form.
                this.Parameters[RFIDTerminalParameterName.RELE_IDO].Value = nbReleMeghuzas.Value.ToString();
                this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_OK].Value = nbHangjelzesIdotartmaElfogadas.Value.ToString();
                this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_HIBA].Value = nbHangjelzesIdotartmaElutasitas.Value.ToString();
                this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_OK].Value = nbErvenyesKepernyoIdeje.Value.ToString();
                this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_HIBA].Value = nbErvenytelenKepernyoIdeje.Value.ToString();                
                
                // Combo boxes are stored as their selected index, matching how the Loaded handler
                // selects them.
                this.Parameters[RFIDTerminalParameterName.SOROS_PORT_SEBESSEG].Value = cbSorosPortiSebesseg.SelectedIndex.ToString();
                this.Parameters[RFIDTerminalParameterName.UZEMMOD].Value = cbUzemmod.SelectedIndex.ToString();
                this.Parameters[RFIDTerminalParameterName.SZINKRONIZALAS].Value = cbSzinkronizalas.SelectedIndex.ToString();
                this.Parameters[RFIDTerminalParameterName.RELE_INVERTALAS].Value = cbReleInvertalas.SelectedIndex.ToString();               
                this.Parameters[RFIDTerminalParameterName.VILAGITAS_IDO].Value = nbKepernyoHatterfenyBekapcsolasiIdo.Value.ToString();
                this.Parameters[RFIDTerminalParameterName.MENU_IDO].Value = nbMenuMegjelenesHatarido.Value.ToString();

                // Exactly the eleven parameters shown on the form are sent; any other entry of
                // Parameters is not included in this save.
                Param.Add(this.Parameters[RFIDTerminalParameterName.RELE_IDO]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_OK]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.ZUMMER_IDO_HIBA]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_OK]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.KEPERNYO_IDO_HIBA]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.SOROS_PORT_SEBESSEG]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.UZEMMOD]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.SZINKRONIZALAS]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.RELE_INVERTALAS]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.VILAGITAS_IDO]);
                Param.Add(this.Parameters[RFIDTerminalParameterName.MENU_IDO]);

                if (Param.Count>0)
                    _repoBeallitasok.BeallitasokSet(_deviceInformation.DBDevice.Id, Param);

                // The camera address is written into ParametersPC here and added to lBPC below.
                this.ParametersPC[ParameterNamePC.KAMERA_IP].Value = tbKameraIP.Text;

                this.ParametersPC[ParameterNamePC.TEXT_1_H1].Value = tbFejlec1.Text;
                this.ParametersPC[ParameterNamePC.TEXT_2_H1].Value = tbFejlec2.Text;
                // Each slot stores the Id of the selected reason as text. A slot with no selection
                // makes the as-cast yield null, which throws into the catch and stops the
                // remaining saves.
                this.ParametersPC[ParameterNamePC.JOGCIM_1].Value = (cb1.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_2].Value = (cb2.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_3].Value = (cb3.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_4].Value = (cb4.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_5].Value = (cb5.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_6].Value = (cb6.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_7].Value = (cb7.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_8].Value = (cb8.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_9].Value = (cb9.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_10].Value = (cb10.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_11].Value = (cb11.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_12].Value = (cb12.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_13].Value = (cb13.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_14].Value = (cb14.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_15].Value = (cb15.SelectedItem as DBMozgasJogcim).Id.ToString();
                this.ParametersPC[ParameterNamePC.JOGCIM_16].Value = (cb16.SelectedItem as DBMozgasJogcim).Id.ToString();

                // Gathers the two header texts, the sixteen reason slots and the camera address
                // into one PC-side save for this device.
                List<AParameter> lBPC = new List<AParameter>();
                lBPC.Add(this.ParametersPC[ParameterNamePC.TEXT_1_H1]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.TEXT_2_H1]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_1]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_2]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_3]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_4]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_5]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_6]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_7]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_8]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_9]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_10]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_11]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_12]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_13]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_14]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_15]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.JOGCIM_16]);
                lBPC.Add(this.ParametersPC[ParameterNamePC.KAMERA_IP]);

                if(lBPC.Count > 0 ) 
                _repoBeallitasokPC.BeallitasokPCSet(_deviceInformation.DBDevice.Id, lBPC);

                // After the settings are written, a SEND_MOZGAS_JOGCIM command is inserted for the
                // device with an empty text argument and 0.
                ParancsRepository dcr = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                dcr.InsertParancs(_deviceInformation.DBDevice, Command.SEND_MOZGAS_JOGCIM, "", 0);
            }
            catch (Exception ex)
            {
                // The window closes after this message too, because of the finally block, so the
                // form is not left open for another try.
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!");
            }
            finally
            {
                // Close runs on success and on failure alike.
                this.Close();
            }
        }

        /// <summary>
        /// Leaves without saving; the editable copies are simply discarded with the window.
        /// </summary>
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Selecting the tree item switches the tab control to the matching page.
        /// </summary>
        void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            tiDefault.IsSelected = true;
        }

        /// <summary>
        /// Same pairing as above, for the movement-reason page.
        /// </summary>
        void tviMozgasJogcim_Selected(object sender, RoutedEventArgs e)
        {
            tiMozgasJogcimek.IsSelected = true;
        }
        #endregion

        #region Adatkezelés
        #region Lekérdezés
        /// <summary>
        /// Runs _lekerdezes on a thread-pool thread and returns at once. The delegate itself is
        /// passed as the async state so the callback can call EndInvoke on it.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate d = new AsyncLekerdezesDelegate(_lekerdezes);
            d.BeginInvoke(LekerdezesCallbackMethod, d);

            // The progress bar is shown after the query starts and is closed in
            // LekerdezesCallbackMethod once the query finishes.
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Invoked on the worker thread when _lekerdezes completes; all of its work is pushed onto
        /// the UI context.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // EndInvoke rethrows any exception raised inside _lekerdezes, so query failures
            // surface here and are logged and shown in the catch.
            SendOrPostCallback d = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    IAsyncResult result = o as IAsyncResult;
                    AsyncLekerdezesDelegate x = (AsyncLekerdezesDelegate)result.AsyncState;
                    x.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    // The progress bar is closed whether the query succeeded or failed.
                    Program.CloseProgressBar();
                }
            });
            // Send blocks the worker thread until the delegate has run on the captured context.
            _context.Send(d, ar);
        }

        /// <summary>
        /// Runs on the worker thread. It performs the three database queries there and then assigns
        /// the results on the UI context.
        /// </summary>
        private void _lekerdezes()
        {
            // Device parameters, PC parameters and the current user's notification records are all
            // fetched for the same DBDevice.
            AParameters pB = _repoBeallitasok.BeallitasokLekerdezes(_deviceInformation.DBDevice);
            ParametersPC pBPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(_deviceInformation.DBDevice);
            ObservableDictionary<int, DBEszkozFelhasznaloErtesites> odGEA = _repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(_deviceInformation.DBDevice, DBFelhasznaloProvider.Instance.Felhasznalo);

            // Assignment is done through the context so the fields read by the Loaded handler are
            // written on the UI thread.
            SendOrPostCallback d = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    // The as-cast yields null if the repository returns a parameter set of another
                    // type.
                    this.OriginalParameters = pB as RFIDTerminalParameters;
                    this.OriginalParametersPC = pBPC;
                    this._odErtesites = odGEA;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            });
            // Send is synchronous, so _lekerdezes, and with it the BeginInvoke operation,
            // completes only after the fields are assigned.
            _context.Send(d, null);
        }
        #endregion
        #endregion
    }
}
