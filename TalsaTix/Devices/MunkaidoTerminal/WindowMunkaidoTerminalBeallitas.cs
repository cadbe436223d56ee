/*
 * A WPF settings dialog for one device. It loads the device's stored parameters, a second set of
 * PC-side parameters and the current user's notification choices for that device, shows them in
 * numeric boxes, combo boxes and text boxes, and writes them back on OK. The constructor captures
 * the UI thread's SynchronizationContext. On Loaded, LekerdezesAsync starts _lekerdezes on a
 * worker thread, which queries the repositories and uses Send to marshal the results into
 * OriginalParameters, OriginalParametersPC and _odErtesites; LekerdezesCallbackMethod then
 * completes the call and closes the progress bar. The Loaded handler edits copies of those
 * originals, and bOK_Click compares the copies' notification flags with the originals, saves
 * through the two settings repositories and queues a command for the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    /// <summary>
    /// Interaction logic for WindowMunkaidoTerminalBeallitas.xaml
    /// </summary>
    public partial class WindowMunkaidoTerminalBeallitas : MyScaleWindow
    {
        /// <summary>
        /// Inserted into the progress bar text and into the error messages on the query path.
        /// </summary>
        private const string WINDOW_NAME = "beállítások";

        /// <summary>
        /// Signature of _lekerdezes, so that it can be started with BeginInvoke and completed with
        /// EndInvoke; delegate BeginInvoke/EndInvoke is available on .NET Framework only.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();
        //Variables
        protected SynchronizationContext _context;
        /// <summary>
        /// The device whose settings are edited; its DBDevice supplies the id for every query and
        /// every save.
        /// </summary>
        private DeviceInformation _deviceInformation;
        /// <summary>
        /// The current user's notification entries for this device, keyed by notification type;
        /// _lekerdezes sets it on the UI thread, and the Loaded handler merges it into the group 2
        /// parameters.
        /// </summary>
        private ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites;
        /// <summary>
        /// Every movement entry from DBMozgasJogcimProvider, keyed by id; its OC collection is the
        /// shared ItemsSource of the sixteen combo boxes cb1 to cb16.
        /// </summary>
        private ObservableDictionary<Int16, DBMozgasJogcim> _odMozgasJogcim;
        /// <summary>
        /// Handles the parameters written to the device itself (OriginalParameters and Parameters);
        /// _repoBeallitasokPC handles the PC-side parameters and the notification settings.
        /// </summary>
        private BeallitasokRepository _repoBeallitasok;
        private BeallitasokPCRepository _repoBeallitasokPC;
        //Constructor
        private WindowMunkaidoTerminalBeallitas()
        {
            this.DesiredWidth = 760;
            this.DesiredHeight = 430;
            InitSize();
            InitializeComponent();
            // Created before Loaded fills it, so the combo boxes can bind to its collection.
            _odMozgasJogcim = new ObservableDictionary<short, DBMozgasJogcim>();
            // The constructor runs on the UI thread, so this is the context that
            // LekerdezesCallbackMethod and _lekerdezes use to Send work back. Constructing the
            // window on a thread without a context leaves this null, and those Send calls would
            // throw.
            this._context = SynchronizationContext.Current;
            // Loading waits for the Loaded event, so the repository queries start only once the
            // window is shown.
            this.Loaded+=WindowEszkozKimutatas_Loaded;
            this.Closing += WindowMunkaidoTerminalBeallitas_Closing;
            // The tree view items act as navigation: selecting one selects the matching tab.
            this.tviAltalanos.Selected += tviAltalanos_Selected;

            this.tviMozgasJogcim.Selected += tviMozgasJogcim_Selected;

			// Each repository gets its own RepositoryInfo from DataSources.
			this._repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
			this._repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Public entry point: the private constructor builds the window, and this one records the
        /// device that Loaded needs.
        /// </summary>
        public WindowMunkaidoTerminalBeallitas(DeviceInformation di) : this()
        {
            this._deviceInformation = di;
            this.Title = "Eszköz beállítás";
        }

        /// <summary>
        /// OriginalParameters holds the loaded device parameters; Parameters is the copy made in
        /// the Loaded handler, edited and then written back in bOK_Click.
        /// </summary>
        public MunkaidoTerminalParameters OriginalParameters { get; private set; }
        public MunkaidoTerminalParameters Parameters { get; private set; }
        /// <summary>
        /// OriginalParametersPC keeps the loaded PC-side values, including the merged user
        /// notification flags, and is the baseline bOK_Click compares against; ParametersPC is the
        /// edited copy.
        /// </summary>
        public ParametersPC OriginalParametersPC { get; private set; }
        public ParametersPC ParametersPC { get; private set; }
        #region Event handlers
        private void WindowEszkozKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribed first, so the load runs only once per window.
                Loaded -= WindowEszkozKimutatas_Loaded;
                // Starts the repository queries on a worker thread. OriginalParametersPC,
                // OriginalParameters and _odErtesites, which the rest of this handler reads, are
                // assigned only by _lekerdezes's Send callback on this UI thread. An exception
                // caused by a value that is still missing lands in the catch below, which logs it
                // and closes the window.
                LekerdezesAsync();
                // The ContainsKey check skips ids already present, so Add never sees a duplicate
                // key and the first entry for an id is kept.
                foreach (var mozgasJogcim in DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim().Values)
                {
                    if (!_odMozgasJogcim.ContainsKey(mozgasJogcim.Id))
                        _odMozgasJogcim.Add(mozgasJogcim.Id, mozgasJogcim);
                }

                // Group 2 is walked with ParameterErtesites as the loop type, so each of its
                // values is cast to it, and a value of any other type throws InvalidCastException.
                var dictGroup2 = OriginalParametersPC.GetParameterGroup(2);
                foreach (ParameterErtesites parameter in dictGroup2.Values)
                {
                    foreach (DBEszkozFelhasznaloErtesites eszkozFelhasznaloErtesites in parameter.DictEszkozFelhasznaloErtesites.Values)
                    {
                        // Only notification types the current user has an entry for are refreshed,
                        // and SMSChanged and EmailChanged are raised after each refresh. Because
                        // the merge happens in the originals before the copies below are made,
                        // bOK_Click counts the user's stored choices, not the device defaults, as
                        // unchanged.
                        if (_odErtesites.ContainsKey(eszkozFelhasznaloErtesites.ErtesitesTipus))
                        {
                            eszkozFelhasznaloErtesites.Refresh(_odErtesites[eszkozFelhasznaloErtesites.ErtesitesTipus]);
                            parameter.SMSChanged();
                            parameter.EmailChanged();
                        }
                    }
                }

                // Edits go to copies so the originals remain the comparison baseline. If Copy
                // returns another type, the as cast gives null and the next line throws into the
                // catch.
                this.Parameters = this.OriginalParameters.Copy() as MunkaidoTerminalParameters;
                this.ParametersPC = this.OriginalParametersPC.Copy() as ParametersPC;
                // Each numeric box parses its value from the stored string and takes its range
                // from the ParameterNumber; a non-numeric value makes Int32.Parse throw, and the
                // window closes.
                this.nbReleMeghuzas.Value = Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.RELE_IDO].Value);
                this.nbReleMeghuzas.Min = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.RELE_IDO]).MinValue;
                this.nbReleMeghuzas.Max = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.RELE_IDO]).MaxValue;
                this.nbHangjelzesIdotartmaElfogadas.Value = Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_OK].Value);
                this.nbHangjelzesIdotartmaElfogadas.Min = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_OK]).MinValue;
                this.nbHangjelzesIdotartmaElfogadas.Max = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_OK]).MaxValue;
                this.nbHangjelzesIdotartmaElutasitas.Value = Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_HIBA].Value);
                this.nbHangjelzesIdotartmaElutasitas.Min = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_HIBA]).MinValue;
                this.nbHangjelzesIdotartmaElutasitas.Max = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_HIBA]).MaxValue;
                this.nbErvenyesKepernyoIdeje.Value = Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_OK].Value);
                this.nbErvenyesKepernyoIdeje.Min = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_OK]).MinValue;
                this.nbErvenyesKepernyoIdeje.Max = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_OK]).MaxValue;
                this.nbErvenytelenKepernyoIdeje.Value = Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_HIBA].Value);
                this.nbErvenytelenKepernyoIdeje.Min = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_HIBA]).MinValue;
                this.nbErvenytelenKepernyoIdeje.Max = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_HIBA]).MaxValue;
                // For these four combo boxes the stored value is an index into ComboBoxItems. A
                // stored "2" selects the third item, and bOK_Click writes SelectedIndex back as a
                // string.
                this.cbSorosPortiSebesseg.ItemsSource = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.SOROS_PORT_SEBESSEG]).ComboBoxItems;
                this.cbSorosPortiSebesseg.SelectedIndex = Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.SOROS_PORT_SEBESSEG].Value);
                this.cbUzemmod.ItemsSource = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.UZEMMOD]).ComboBoxItems;
                this.cbUzemmod.SelectedIndex = Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.UZEMMOD].Value);
                this.cbSzinkronizalas.ItemsSource = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.SZINKRONIZALAS]).ComboBoxItems;
                this.cbSzinkronizalas.SelectedIndex = Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.SZINKRONIZALAS].Value);
                this.cbReleInvertalas.ItemsSource = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.RELE_INVERTALAS]).ComboBoxItems;
                this.cbReleInvertalas.SelectedIndex = Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.RELE_INVERTALAS].Value); ;
                // The parsed value is narrowed to UInt16; in an unchecked context 65536 becomes 0
                // and -1 becomes 65535.
                this.nbKepernyoHatterfenyBekapcsolasiIdo.Value = (UInt16)Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.VILAGITAS_IDO].Value);
                this.nbKepernyoHatterfenyBekapcsolasiIdo.Min = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.VILAGITAS_IDO]).MinValue;
                this.nbKepernyoHatterfenyBekapcsolasiIdo.Max = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.VILAGITAS_IDO]).MaxValue;
                this.nbMenuMegjelenesHatarido.Value = (UInt16)Int32.Parse(this.Parameters[MunkaidoTerminalParameterName.MENU_IDO].Value);
                this.nbMenuMegjelenesHatarido.Min = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.MENU_IDO]).MinValue;
                this.nbMenuMegjelenesHatarido.Max = ((ParameterNumber)this.Parameters[MunkaidoTerminalParameterName.MENU_IDO]).MaxValue;
                // The camera IP and the two header texts are plain strings, shown and saved as
                // typed.
                this.tbKameraIP.Text = this.ParametersPC[ParameterNamePC.KAMERA_IP].Value;
                this.tbFejlec1.Text = this.ParametersPC[ParameterNamePC.TEXT_1_H1].Value;
                this.tbFejlec2.Text = this.ParametersPC[ParameterNamePC.TEXT_2_H1].Value;
                // All sixteen combo boxes share one collection, so they list the same entries.
                this.cb1.ItemsSource = this._odMozgasJogcim.OC;
                this.cb2.ItemsSource = this._odMozgasJogcim.OC;
                this.cb3.ItemsSource = this._odMozgasJogcim.OC;
                this.cb4.ItemsSource = this._odMozgasJogcim.OC;
                this.cb5.ItemsSource = this._odMozgasJogcim.OC;
                this.cb6.ItemsSource = this._odMozgasJogcim.OC;
                this.cb7.ItemsSource = this._odMozgasJogcim.OC;
                this.cb8.ItemsSource = this._odMozgasJogcim.OC;
                this.cb9.ItemsSource = this._odMozgasJogcim.OC;
                this.cb10.ItemsSource = this._odMozgasJogcim.OC;
                this.cb11.ItemsSource = this._odMozgasJogcim.OC;
                this.cb12.ItemsSource = this._odMozgasJogcim.OC;
                this.cb13.ItemsSource = this._odMozgasJogcim.OC;
                this.cb14.ItemsSource = this._odMozgasJogcim.OC;
                this.cb15.ItemsSource = this._odMozgasJogcim.OC;
                this.cb16.ItemsSource = this._odMozgasJogcim.OC;

                // Each slot's stored id is parsed as Int16 and selects the matching entry. An
                // unknown id falls back to the NINCS_JOGCIM entry, which therefore has to be in
                // the provider's list. The same pattern repeats for slots 2 to 16.
                Int16 id1 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_1].Value);
                if (this._odMozgasJogcim.ContainsKey(id1))
                    this.cb1.SelectedItem = this._odMozgasJogcim[id1];
                else
                    this.cb1.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id2 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_2].Value);
                if (this._odMozgasJogcim.ContainsKey(id2))
                    this.cb2.SelectedItem = this._odMozgasJogcim[id2];
                else
                    this.cb2.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id3 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_3].Value);
                if (this._odMozgasJogcim.ContainsKey(id3))
                    this.cb3.SelectedItem = this._odMozgasJogcim[id3];
                else
                    this.cb3.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id4 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_4].Value);
                if (this._odMozgasJogcim.ContainsKey(id4))
                    this.cb4.SelectedItem = this._odMozgasJogcim[id4];
                else
                    this.cb4.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                Int16 id5 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_5].Value);
                if (this._odMozgasJogcim.ContainsKey(id5))
                    this.cb5.SelectedItem = this._odMozgasJogcim[id5];
                else
                    this.cb5.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id6 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_6].Value);
                if (this._odMozgasJogcim.ContainsKey(id6))
                    this.cb6.SelectedItem = this._odMozgasJogcim[id6];
                else
                    this.cb6.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id7 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_7].Value);
                if (this._odMozgasJogcim.ContainsKey(id7))
                    this.cb7.SelectedItem = this._odMozgasJogcim[id7];
                else
                    this.cb7.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id8 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_8].Value);
                if (this._odMozgasJogcim.ContainsKey(id8))
                    this.cb8.SelectedItem = this._odMozgasJogcim[id8];
                else
                    this.cb8.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                Int16 id9 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_9].Value);
                if (this._odMozgasJogcim.ContainsKey(id9))
                    this.cb9.SelectedItem = this._odMozgasJogcim[id9];
                else
                    this.cb9.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id10 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_10].Value);
                if (this._odMozgasJogcim.ContainsKey(id10))
                    this.cb10.SelectedItem = this._odMozgasJogcim[id10];
                else
                    this.cb10.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id11 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_11].Value);
                if (this._odMozgasJogcim.ContainsKey(id11))
                    this.cb11.SelectedItem = this._odMozgasJogcim[id11];
                else
                    this.cb11.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id12 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_12].Value);
                if (this._odMozgasJogcim.ContainsKey(id12))
                    this.cb12.SelectedItem = this._odMozgasJogcim[id12];
                else
                    this.cb12.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];

                Int16 id13 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_13].Value);
                if (this._odMozgasJogcim.ContainsKey(id13))
                    this.cb13.SelectedItem = this._odMozgasJogcim[id13];
                else
                    this.cb13.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id14 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_14].Value);
                if (this._odMozgasJogcim.ContainsKey(id14))
                    this.cb14.SelectedItem = this._odMozgasJogcim[id14];
                else
                    this.cb14.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id15 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_15].Value);
                if (this._odMozgasJogcim.ContainsKey(id15))
                    this.cb15.SelectedItem = this._odMozgasJogcim[id15];
                else
                    this.cb15.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
                Int16 id16 = Int16.Parse(this.ParametersPC[ParameterNamePC.JOGCIM_16].Value);
                if (this._odMozgasJogcim.ContainsKey(id16))
                    this.cb16.SelectedItem = this._odMozgasJogcim[id16];
                else
                    this.cb16.SelectedItem = this._odMozgasJogcim[DBMozgasJogcim.NINCS_JOGCIM.Id];
            }
            catch (Exception ex)
            {
                // Any load failure is logged and shown, and then the window closes rather than
                // staying open with partly filled controls.
                Program.LogExceptionAndMessageBox(ex, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!", null);
                this.Close();
            }
        }
        void WindowMunkaidoTerminalBeallitas_Closing(object sender, CancelEventArgs e)
        {
            // The handler removes itself, then returns focus to the owner window as this one
            // closes.
            this.Closing -= WindowMunkaidoTerminalBeallitas_Closing;
            if (this.Owner != null)
                this.Owner.Focus();
        }
        private void bOK_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Collects only the notification parameters whose SMS or e-mail flag differs from
				// the original with the same DBName. For example, IsSMS loaded as true and
				// unticked to false adds that parameter, while unchanged ones are not sent.
				var ertesitesekMentendo = new List<AParameter>();
				if (ParametersPC != null)
				{
					foreach (var parameter in ParametersPC.DictParameters.Values)
					{
						if (parameter.ParameterGroup == ParameterGroups.Ertesites)
						{
							if (((ParameterErtesites)parameter).IsSMS != ((ParameterErtesites)OriginalParametersPC[parameter.DBName]).IsSMS || ((ParameterErtesites)parameter).IsEmail != ((ParameterErtesites)OriginalParametersPC[parameter.DBName]).IsEmail)
								ertesitesekMentendo.Add(parameter);
						}
					}
				}

				if (ertesitesekMentendo.Count > 0)
				{
					// Notification changes are stored per device and per current user, in a
					// separate call made before the device parameters are saved.
					_repoBeallitasokPC.ErtesitesBeallitasokSet(_deviceInformation.DBDevice.Id, DBFelhasznaloProvider.Instance.Felhasznalo.Id, ertesitesekMentendo);
				}

				var paramsToSave = new List<AParameter>();

				// Control values are copied into the edited parameter set as strings: numeric
				// boxes as their number, combo boxes as their selected index.
				Parameters[MunkaidoTerminalParameterName.RELE_IDO].Value = nbReleMeghuzas.Value.ToString();
				Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_OK].Value = nbHangjelzesIdotartmaElfogadas.Value.ToString();
				Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_HIBA].Value = nbHangjelzesIdotartmaElutasitas.Value.ToString();
				Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_OK].Value = nbErvenyesKepernyoIdeje.Value.ToString();
				Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_HIBA].Value = nbErvenytelenKepernyoIdeje.Value.ToString();
				Parameters[MunkaidoTerminalParameterName.SOROS_PORT_SEBESSEG].Value = cbSorosPortiSebesseg.SelectedIndex.ToString();
				Parameters[MunkaidoTerminalParameterName.UZEMMOD].Value = cbUzemmod.SelectedIndex.ToString();
				Parameters[MunkaidoTerminalParameterName.SZINKRONIZALAS].Value = cbSzinkronizalas.SelectedIndex.ToString();
				Parameters[MunkaidoTerminalParameterName.RELE_INVERTALAS].Value = cbReleInvertalas.SelectedIndex.ToString();
				Parameters[MunkaidoTerminalParameterName.VILAGITAS_IDO].Value = this.nbKepernyoHatterfenyBekapcsolasiIdo.Value.ToString();
				Parameters[MunkaidoTerminalParameterName.MENU_IDO].Value = this.nbMenuMegjelenesHatarido.Value.ToString();

				// All eleven device parameters are saved whether or not they changed, so the Count
				// check below is true here.
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.RELE_IDO]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_OK]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.ZUMMER_IDO_HIBA]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_OK]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.KEPERNYO_IDO_HIBA]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.SOROS_PORT_SEBESSEG]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.UZEMMOD]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.SZINKRONIZALAS]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.RELE_INVERTALAS]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.VILAGITAS_IDO]);
				paramsToSave.Add(Parameters[MunkaidoTerminalParameterName.MENU_IDO]);

				if (paramsToSave.Count > 0)
				{
					_repoBeallitasok.BeallitasokSet(_deviceInformation.DBDevice.Id, paramsToSave);
				}
				// PC-side values are written after the device save. The saves are separate calls,
				// so an exception from here on leaves the earlier saves in place.
				this.ParametersPC[ParameterNamePC.KAMERA_IP].Value = this.tbKameraIP.Text;
				this.ParametersPC[ParameterNamePC.TEXT_1_H1].Value = this.tbFejlec1.Text;
				this.ParametersPC[ParameterNamePC.TEXT_2_H1].Value = this.tbFejlec2.Text;
				// A combo box with no selection gives null from the as cast, and the Id access
				// then throws into the catch.
				this.ParametersPC[ParameterNamePC.JOGCIM_1].Value = (this.cb1.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_2].Value = (this.cb2.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_3].Value = (this.cb3.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_4].Value = (this.cb4.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_5].Value = (this.cb5.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_6].Value = (this.cb6.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_7].Value = (this.cb7.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_8].Value = (this.cb8.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_9].Value = (this.cb9.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_10].Value = (this.cb10.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_11].Value = (this.cb11.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_12].Value = (this.cb12.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_13].Value = (this.cb13.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_14].Value = (this.cb14.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_15].Value = (this.cb15.SelectedItem as DBMozgasJogcim).Id.ToString();
				this.ParametersPC[ParameterNamePC.JOGCIM_16].Value = (this.cb16.SelectedItem as DBMozgasJogcim).Id.ToString();
				// Nineteen PC-side parameters are saved together: the two header texts, the
				// sixteen slots and the camera IP.
				var paramsPCToSave = new List<AParameter>();
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.TEXT_1_H1]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.TEXT_2_H1]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_1]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_2]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_3]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_4]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_5]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_6]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_7]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_8]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_9]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_10]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_11]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_12]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_13]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_14]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_15]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.JOGCIM_16]);
				paramsPCToSave.Add(this.ParametersPC[ParameterNamePC.KAMERA_IP]);
				if (paramsPCToSave.Count > 0)
				{
					_repoBeallitasokPC.BeallitasokPCSet(_deviceInformation.DBDevice.Id, paramsPCToSave);
				}
				// After saving, a SEND_MOZGAS_JOGCIM command is queued for the device through a
				// new ParancsRepository, with an empty text argument and 0.
				new ParancsRepository(DataSources.Instance.CreateRepositoryInfo()).InsertParancs(_deviceInformation.DBDevice, Command.SEND_MOZGAS_JOGCIM, "", 0);
			}
			catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!", null);
            }
            finally
            {
                // The window closes whether the save succeeded or failed, after any error message
                // has been shown.
                this.Close();
            }
        }
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Selecting the general tree item shows the default tab.
        /// </summary>
        void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            this.tiDefault.IsSelected = true;
        }

        /// <summary>
        /// Selecting the movement tree item shows the movement tab.
        /// </summary>
        void tviMozgasJogcim_Selected(object sender, RoutedEventArgs e)
        {
            this.tiMozgasJogcimek.IsSelected = true;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Runs _lekerdezes asynchronously and shows the progress bar; LekerdezesCallbackMethod
        /// closes the bar when the call completes.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate d = this._lekerdezes;
            // The delegate itself is passed as the state, so the callback can call EndInvoke on
            // the same instance.
            d.BeginInvoke(LekerdezesCallbackMethod, d);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Called on the worker thread when _lekerdezes finishes. It moves to the UI thread with a
        /// blocking Send, where EndInvoke rethrows any exception from the query, so the message box
        /// appears on the UI thread.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = o =>
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate d = (AsyncLekerdezesDelegate)iar.AsyncState;
                    d.EndInvoke(iar);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME), null);
                }
                finally
                {
                    // The progress bar closes on success and on error.
                    Program.CloseProgressBar();
                }
            };
            this._context.Send(cb, ar);
        }
        #endregion
        #region DB projektek

        /// <summary>
        /// Runs on the worker thread: the three repository queries run there, and only the field
        /// assignments are sent to the UI thread, so UI-thread code sees the three fields set
        /// together.
        /// </summary>
        private void _lekerdezes()
        {
            var beallitasok = this._repoBeallitasok.BeallitasokLekerdezes(this._deviceInformation.DBDevice);
            var beallitasokPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this._deviceInformation.DBDevice);
            var odErtesites = this._repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(this._deviceInformation.DBDevice, DBFelhasznaloProvider.Instance.Felhasznalo);
            SendOrPostCallback cb = o =>
            {
                try
                {
                    // If the repository returns a type other than MunkaidoTerminalParameters, the
                    // as cast stores null, and the Loaded handler fails when it copies it.
                    OriginalParameters = beallitasok as MunkaidoTerminalParameters;
                    OriginalParametersPC = beallitasokPC;
                    _odErtesites = odErtesites;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };
            // Send blocks until the UI thread has run the assignments, so _lekerdezes returns, and
            // LekerdezesCallbackMethod runs, only after the fields are set.
            this._context.Send(cb, null);
        }
        #endregion

    }

}
