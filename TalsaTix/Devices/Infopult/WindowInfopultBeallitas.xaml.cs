/*
 * Edits one device's configuration in a dialog: the device-side parameters, the PC-side parameters
 * and the current user's notification choices for that device. The public constructor stores the
 * device. The Loaded handler starts a background query that fills OriginalParameters,
 * OriginalParametersPC and the notification map through the captured UI SynchronizationContext,
 * then copies the originals and pushes the values into the controls. The OK handler reads the
 * controls back into the copies, writes changed notifications, device parameters and PC parameters
 * through the repositories, and queues a SEND_DATAS command for the device. Import and export
 * buttons move liter conversion tables between CSV files and hex-encoded PC parameters, and tree
 * view items switch the visible tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.Classes;
using System.Threading;
using TalsaTix.Communications;
using System.IO;
using Babilon.Display;
using Babilon.Display.Utils;
using System.Text;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// Interaction logic for WindowInfopultBeallitas.xaml
    /// </summary>
    public partial class WindowInfopultBeallitas : MyScaleWindow
    {
        /// <summary>
        /// Used in the progress bar text and in the query error messages so they name this window.
        /// </summary>
        private const String WINDOW_NAME = "beállítások";

        #region Private tagok

        /// <summary>
        /// Captured in the constructor, so it is the context of the thread that creates the window;
        /// both query callbacks Send through it so that their results and errors are handled on
        /// that thread.
        /// </summary>
        protected SynchronizationContext _context = null;
        /// <summary>
        /// Set only by the public constructor; its DBDevice identifies the device for every query,
        /// every save and the queued command.
        /// </summary>
        private DeviceInformation _deviceInformation = null;
        /// <summary>
        /// Notification records of the current user for this device, keyed by notification type;
        /// assigned by _lekerdezes and read once in the Loaded handler to overwrite the matching
        /// entries of OriginalParametersPC.
        /// </summary>
        private ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites = null;
        /// <summary>
        /// Reads and writes the device-side parameters; each repository gets its own RepositoryInfo
        /// from DataSources in the constructor.
        /// </summary>
        private BeallitasokRepository _repoBeallitasok = null;
        /// <summary>
        /// Reads and writes the PC-side parameters and the per-user notification settings.
        /// </summary>
        private BeallitasokPCRepository _repoBeallitasokPC = null;

        #endregion Private tagok

        #region Konstruktor

        /// <summary>
        /// Reachable only by chaining from the public constructor: it sizes the window, loads the
        /// XAML, captures the context and wires the handlers, but loads no data; loading waits for
        /// Loaded.
        /// </summary>
        private WindowInfopultBeallitas()
        {
			DesiredWidth = 760;
            DesiredHeight = 430;
            InitSize();

            InitializeComponent();

            // On a thread without an installed context this is null, and the later Send calls
            // depend on it being set.
            _context = SynchronizationContext.Current;

            Loaded += WindowEszkozKimutatas_Loaded;
            Closing += WindowInfopultBeallitas_Closing;

            // Tree View Item eseménykezelők
            tviAltalanos.Selected += tviAltalanos_Selected;
            // Each tree view item only selects its matching tab item, so the tree works as the
            // navigation for the tab control.
            tviTexts1.Selected += tviTexts1_Selected;
            tviTexts2.Selected += tviTexts2_Selected;
            tviLiter.Selected += tviLiter_Selected;
            tviFek.Selected += tviFek_Selected;
            tviFotartalyNapiTartaly.Selected += tviFotartalyNapiTartaly_Selected;
            tviUzemanyagEsFordulatszam.Selected += tviUzemanyagEsFordulatszam_Selected;
            tviKepernyok.Selected += tviKepernyok_Selected;

            // Both repositories exist before Loaded runs, because the query started there uses
            // them.
            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Title and device are set after the private constructor has built the window; the device
        /// must be set before the window is shown, since Loaded queries with it.
        /// </summary>
        public WindowInfopultBeallitas(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            this.Title = "Eszköz beállítás";
        }

        #endregion Konstruktor

        #region Public tagok

        /// <summary>
        /// Filled by the background query and left as the unedited baseline; Parameters is the copy
        /// that the controls fill and the OK handler saves.
        /// </summary>
        public InfopultParameters OriginalParameters { get; private set; }
        public InfopultParameters Parameters { get; private set; }

        /// <summary>
        /// The baseline against which the OK handler detects changed SMS and email flags;
        /// ParametersPC is the edited copy.
        /// </summary>
        public ParametersPC OriginalParametersPC { get; private set; }
        public ParametersPC ParametersPC { get; private set; }
        #endregion Public tagok

        #region EventHandler

        /// <summary>
        /// Loads the data and fills every control; any exception in parsing or casting ends in the
        /// catch, which logs it and closes the window.
        /// </summary>
        private void WindowEszkozKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire more than once for a WPF window, so the handler detaches itself
                // to run the loading only once.
                Loaded -= WindowEszkozKimutatas_Loaded;

                // Starts the query and returns after showing the progress bar; the fields read
                // below are the ones _lekerdezes assigns through the UI context.
                LekerdezesAsync();
                #region ErtesitesBeallitasok
                // For every notification parameter in group 2 of the originals, each entry whose
                // type appears in the user's records is refreshed from that record, and SMSChanged
                // and EmailChanged are called so the parameter re-derives its flags.
                foreach (ParameterErtesites pe in OriginalParametersPC.GetParameterGroup(2).Values)
                {
                    foreach (DBEszkozFelhasznaloErtesites de in pe.DictEszkozFelhasznaloErtesites.Values)
                    {
                        if (_odErtesites.ContainsKey(de.ErtesitesTipus))
                        {
                            de.Refresh(_odErtesites[de.ErtesitesTipus]);
                            pe.SMSChanged();
                            pe.EmailChanged();
                        }
                    }
                }
                #endregion

                // The copies are taken after the notification refresh, so the OK handler compares
                // the user's edits against the refreshed originals rather than against the raw
                // query result.
                Parameters = OriginalParameters.Copy() as InfopultParameters;
                ParametersPC = OriginalParametersPC.Copy() as ParametersPC;
                #region Általános beállítások
                // Each numeric box takes its value from the parameter's string and its range from
                // the same parameter read as ParameterNumber; a non-numeric string or a parameter
                // of another type throws and closes the window.
                nbLogFile.Value = (Byte)int.Parse(Parameters[InfopultParameterName.LOG_MAX_COUNT].Value);
                nbLogFile.Min = ((ParameterNumber)Parameters[InfopultParameterName.LOG_MAX_COUNT]).MinValue;
                nbLogFile.Max = ((ParameterNumber)Parameters[InfopultParameterName.LOG_MAX_COUNT]).MaxValue;
                nbLogFileClose.Value = (UInt16)int.Parse(Parameters[InfopultParameterName.LOG_CLOSE_PERIOD_TIME].Value);
                nbLogFileClose.Min = ((ParameterNumber)Parameters[InfopultParameterName.LOG_CLOSE_PERIOD_TIME]).MinValue;
                nbLogFileClose.Max = ((ParameterNumber)Parameters[InfopultParameterName.LOG_CLOSE_PERIOD_TIME]).MaxValue;
                nbStatusz.Value = (UInt16)int.Parse(Parameters[InfopultParameterName.LOG_STATUSZ_PERIOD_TIME].Value);
                nbStatusz.Min = ((ParameterNumber)Parameters[InfopultParameterName.LOG_STATUSZ_PERIOD_TIME]).MinValue;
                nbStatusz.Max = ((ParameterNumber)Parameters[InfopultParameterName.LOG_STATUSZ_PERIOD_TIME]).MaxValue;
                nbCmdAlertTime.Value = (UInt16)int.Parse(Parameters[InfopultParameterName.CMD_ALERT_TIME].Value);
                nbCmdAlertTime.Min = ((ParameterNumber)Parameters[InfopultParameterName.CMD_ALERT_TIME]).MinValue;
                nbCmdAlertTime.Max = ((ParameterNumber)Parameters[InfopultParameterName.CMD_ALERT_TIME]).MaxValue;
                lCmdAlertTime.Content = Parameters[InfopultParameterName.CMD_ALERT_TIME].LabelName;
                // Any stored value above zero shows as checked; the OK handler writes back only
                // "1" or "0".
                cbStateSave.IsChecked = (int.Parse(Parameters[InfopultParameterName.STATE_SAVE].Value) > 0? true : false);
                lStateSave.Content = Parameters[InfopultParameterName.STATE_SAVE].LabelName;
                nbCardKeepTime.Value = (UInt16)int.Parse(Parameters[InfopultParameterName.CARD_KEEP_TIME].Value);
                nbCardKeepTime.Min = ((ParameterNumber)Parameters[InfopultParameterName.CARD_KEEP_TIME]).MinValue;
                nbCardKeepTime.Max = ((ParameterNumber)Parameters[InfopultParameterName.CARD_KEEP_TIME]).MaxValue;
                lCardKeepTime.Content = Parameters[InfopultParameterName.CARD_KEEP_TIME].LabelName;
                nbZummerTime.Value = (UInt16)int.Parse(Parameters[InfopultParameterName.ZUMMER_TIME].Value);
                nbZummerTime.Min = ((ParameterNumber)Parameters[InfopultParameterName.ZUMMER_TIME]).MinValue;
                nbZummerTime.Max = ((ParameterNumber)Parameters[InfopultParameterName.ZUMMER_TIME]).MaxValue;
                lZummerTime.Content = Parameters[InfopultParameterName.ZUMMER_TIME].LabelName;
                // The four MM identifiers are parsed as UInt32, unlike the UInt16 fields above.
                nbMM1.Value = UInt32.Parse(Parameters[InfopultParameterName.MM_ID_0].Value);
                nbMM1.Min = ((ParameterNumber)Parameters[InfopultParameterName.MM_ID_0]).MinValue;
                nbMM1.Max = ((ParameterNumber)Parameters[InfopultParameterName.MM_ID_0]).MaxValue;
                nbMM2.Value = UInt32.Parse(Parameters[InfopultParameterName.MM_ID_1].Value);
                nbMM2.Min = ((ParameterNumber)Parameters[InfopultParameterName.MM_ID_1]).MinValue;
                nbMM2.Max = ((ParameterNumber)Parameters[InfopultParameterName.MM_ID_1]).MaxValue;
                nbMM3.Value = UInt32.Parse(Parameters[InfopultParameterName.MM_ID_2].Value);
                nbMM3.Min = ((ParameterNumber)Parameters[InfopultParameterName.MM_ID_2]).MinValue;
                nbMM3.Max = ((ParameterNumber)Parameters[InfopultParameterName.MM_ID_2]).MaxValue;
                nbMM4.Value = UInt32.Parse(Parameters[InfopultParameterName.MM_ID_3].Value);
                nbMM4.Min = ((ParameterNumber)Parameters[InfopultParameterName.MM_ID_3]).MinValue;
                nbMM4.Max = ((ParameterNumber)Parameters[InfopultParameterName.MM_ID_3]).MaxValue;
                #endregion

                #region 1es szöveg
                // The two text blocks are copied one to one into the text boxes and read back
                // unchanged in the OK handler.
                tbH11.Text = ParametersPC[ParameterNamePC.TEXT_1_H1].Value;
                tbB11.Text = ParametersPC[ParameterNamePC.TEXT_1_B1].Value;
                tbB12.Text = ParametersPC[ParameterNamePC.TEXT_1_B2].Value;
                tbB13.Text = ParametersPC[ParameterNamePC.TEXT_1_B3].Value;
                tbB14.Text = ParametersPC[ParameterNamePC.TEXT_1_B4].Value;
                tbJ11.Text = ParametersPC[ParameterNamePC.TEXT_1_J1].Value;
                tbJ12.Text = ParametersPC[ParameterNamePC.TEXT_1_J2].Value;
                tbJ13.Text = ParametersPC[ParameterNamePC.TEXT_1_J3].Value;
                tbJ14.Text = ParametersPC[ParameterNamePC.TEXT_1_J4].Value;

                #endregion
                #region 2es szöveg
                tbH21.Text = ParametersPC[ParameterNamePC.TEXT_2_H1].Value;
                tbB21.Text = ParametersPC[ParameterNamePC.TEXT_2_B1].Value;
                tbB22.Text = ParametersPC[ParameterNamePC.TEXT_2_B2].Value;
                tbB23.Text = ParametersPC[ParameterNamePC.TEXT_2_B3].Value;
                tbB24.Text = ParametersPC[ParameterNamePC.TEXT_2_B4].Value;
                tbJ21.Text = ParametersPC[ParameterNamePC.TEXT_2_J1].Value;
                tbJ22.Text = ParametersPC[ParameterNamePC.TEXT_2_J2].Value;
                tbJ23.Text = ParametersPC[ParameterNamePC.TEXT_2_J3].Value;
                tbJ24.Text = ParametersPC[ParameterNamePC.TEXT_2_J4].Value;
                #endregion
                #region Liter

                tbMozdony.Text = ParametersPC[ParameterNamePC.MOZDONY_ID].Value;
                // The text box limit follows the parameter's Size, so the box cannot take more
                // characters than the parameter allows.
                tbMozdony.MaxLength = ParametersPC[ParameterNamePC.MOZDONY_ID].Size;

                // Each MM setting packs two combo indexes into one number: bits 0–1 hold the
                // multiport index and bits 2–3 the meter module index. For example 9 (binary 1001)
                // selects multiport 1 and meter module 2.
                int iMM_7178_1 = Int32.Parse(ParametersPC[ParameterNamePC.MM_LITER_1].Value);
                int iTemp = iMM_7178_1 & 3;
                cbLiter1Multiport.SelectedIndex = iTemp;
                iTemp = (iMM_7178_1 & 12) >> 2;
                cbLiter1MeroModul.SelectedIndex = iTemp;

                int iMM_7178_2 = Int32.Parse(ParametersPC[ParameterNamePC.MM_LITER_2].Value);
                iTemp = iMM_7178_2 & 3;
                cbLiter2Multiport.SelectedIndex = iTemp;
                iTemp = (iMM_7178_2 & 12) >> 2;
                cbLiter2MeroModul.SelectedIndex = iTemp;

                int iMM_7178_3 = Int32.Parse(ParametersPC[ParameterNamePC.MM_LITER_3].Value);
                iTemp = iMM_7178_3 & 3;
                cbLiter3Multiport.SelectedIndex = iTemp;
                iTemp = (iMM_7178_3 & 12) >> 2;
                cbLiter3MeroModul.SelectedIndex = iTemp;
                #endregion

                #region Fordulatszam
                int iMM_7178_f = Int32.Parse(ParametersPC[ParameterNamePC.MM_FORDULATSZAM].Value);
                iTemp = iMM_7178_f & 3;
                cbFordulatszamMultiport.SelectedIndex = iTemp;
                iTemp = (iMM_7178_f & 12) >> 2;
                cbFordulatszamMeroModul.SelectedIndex = iTemp;

                // The multiplier keeps its range from the PC parameter, the same way the general
                // numeric boxes do.
                nbFordulatszamSzorzo.Value = (UInt16)Int32.Parse(ParametersPC[ParameterNamePC.FORDULATSZAM_SZORZO].Value);
                nbFordulatszamSzorzo.Min = ((ParameterNumber)ParametersPC[ParameterNamePC.FORDULATSZAM_SZORZO]).MinValue;
                nbFordulatszamSzorzo.Max = ((ParameterNumber)ParametersPC[ParameterNamePC.FORDULATSZAM_SZORZO]).MaxValue;

                #endregion
                #region Fek
                int iMM_7178_rpm = Int32.Parse(ParametersPC[ParameterNamePC.MM_FEK_RPM].Value);
                iTemp = iMM_7178_rpm & 3;
                cbFekRPMMultiport.SelectedIndex = iTemp;
                iTemp = (iMM_7178_rpm & 12) >> 2;
                cbFekRPMMeroModul.SelectedIndex = iTemp;

                int iMM_7178_in = Int32.Parse(ParametersPC[ParameterNamePC.MM_FEK_INPUT].Value);
                iTemp = iMM_7178_in & 3;
                cbFekInputMultiport.SelectedIndex = iTemp;
                iTemp = (iMM_7178_in & 12) >> 2;
                cbFekInputMeroModul.SelectedIndex = iTemp;

                // Polarity is a flag: any value above zero checks the box.
                int iPol = Int32.Parse(ParametersPC[ParameterNamePC.MM_FEK_INPUT_POL].Value);
                if (iPol > 0)
                    cbFekInputPon.IsChecked = true;
                else
                    cbFekInputPon.IsChecked = false;

                // iTemp is reused here as the plain limit value; the UInt16 cast is applied before
                // it is assigned to the int.
                iTemp = (UInt16)Int32.Parse(ParametersPC[ParameterNamePC.MM_FEK_RPM_LIMIT].Value);
                nbFekRPMLimit.Value = iTemp;
                nbFekRPMLimit.Min = ((ParameterNumber)ParametersPC[ParameterNamePC.MM_FEK_RPM_LIMIT]).MinValue;
                nbFekRPMLimit.Max = ((ParameterNumber)ParametersPC[ParameterNamePC.MM_FEK_RPM_LIMIT]).MaxValue;
                #endregion
                #region Képernyők
                // The screens parameter is a hex string whose first byte holds one enable bit per
                // screen, 0x01 to 0x20; an empty byte array leaves all six boxes as the XAML set
                // them.
                String sKepernyo = Parameters[InfopultParameterName.KEPERNYO].Value;
                byte[] byKepernyo = Packets.GetByteArrayFromHexText(sKepernyo);
                if (byKepernyo.Length > 0)
                {
                    // For example a first byte of 0x05 checks menu texts 1 and liter and leaves
                    // the other four unchecked.
                    cbMenuSzovegek1.IsChecked = ((byKepernyo[0] & 0x01) > 0);
                    cbMenuSzovegek2.IsChecked = ((byKepernyo[0] & 0x02) > 0);
                    cbLiter.IsChecked = ((byKepernyo[0] & 0x04) > 0);
                    cbFek.IsChecked = ((byKepernyo[0] & 0x08) > 0);
                    cbFotartalyEsNapiTartaly.IsChecked = ((byKepernyo[0] & 0x10) > 0);
                    cbUzemanyagEsFordulatszam.IsChecked = ((byKepernyo[0] & 0x20) > 0);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A window that failed to load is closed instead of being left half filled.
                Program.LogExceptionAndMessageBox(ex, "WindowEszkozKimutatas_Loaded", "Hiba a kimutatások ablak megnyitásakor!");
                Close();
            }
        }

        /// <summary>
        /// Detaches itself and hands focus back to the owner window, if there is one, as the dialog
        /// goes away.
        /// </summary>
        private void WindowInfopultBeallitas_Closing(object sender, CancelEventArgs e)
        {
            Closing -= WindowInfopultBeallitas_Closing;

            if (Owner != null)
                Owner.Focus();
        }
        #endregion EventHandler

        #region Eseménykezelők

        /// <summary>
        /// Saves in a fixed order: changed notifications, then device parameters, then PC
        /// parameters, then the SEND_DATAS command. Each step is a separate repository call, so an
        /// exception after one step leaves the earlier writes in place; the window closes in every
        /// case.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Ertesitesek

                // Collects only the notification parameters whose SMS or email flag differs from
                // the original with the same DBName, so unchanged notifications are not written.
                List<AParameter> lErtesites = new List<AParameter>();
                if (ParametersPC != null)
                {
                    foreach (AParameter ap in ParametersPC.DictParameters.Values)
                    {
                        if (ap.ParameterGroup == ParameterGroups.Ertesites)
                        {
                            if (((ParameterErtesites)ap).IsSMS != ((ParameterErtesites)OriginalParametersPC[ap.DBName]).IsSMS ||
                                ((ParameterErtesites)ap).IsEmail != ((ParameterErtesites)OriginalParametersPC[ap.DBName]).IsEmail)
                                lErtesites.Add(ap as AParameter);
                        }
                    }
                }
                if (lErtesites.Count > 0)
                {
                    // Notification settings are stored per device and per logged-in user, so the
                    // current user's id goes with the device id.
                    _repoBeallitasokPC.ErtesitesBeallitasokSet(_deviceInformation.DBDevice.Id, DBFelhasznaloProvider.Instance.Felhasznalo.Id, lErtesites);
                }
                #endregion Ertesitesek

                // The device parameters are always sent as the same list of twelve, whether or not
                // they changed.
                List<AParameter> lparam = new List<AParameter>();
                #region Általános
                Parameters[InfopultParameterName.LOG_MAX_COUNT].Value = nbLogFile.Value.ToString();
                Parameters[InfopultParameterName.LOG_CLOSE_PERIOD_TIME].Value = nbLogFileClose.Value.ToString();
                Parameters[InfopultParameterName.LOG_STATUSZ_PERIOD_TIME].Value = nbStatusz.Value.ToString();
                Parameters[InfopultParameterName.CMD_ALERT_TIME].Value = nbCmdAlertTime.Value.ToString();
                // The checkbox is stored as "1" or "0"; an indeterminate state counts as "0".
                Parameters[InfopultParameterName.STATE_SAVE].Value = (cbStateSave.IsChecked == true ? "1" : "0");
                Parameters[InfopultParameterName.CARD_KEEP_TIME].Value = nbCardKeepTime.Value.ToString();
                Parameters[InfopultParameterName.ZUMMER_TIME].Value = nbZummerTime.Value.ToString();
                Parameters[InfopultParameterName.MM_ID_0].Value = nbMM1.Value.ToString();
                Parameters[InfopultParameterName.MM_ID_1].Value = nbMM2.Value.ToString();
                Parameters[InfopultParameterName.MM_ID_2].Value = nbMM3.Value.ToString();
                Parameters[InfopultParameterName.MM_ID_3].Value = nbMM4.Value.ToString();

                // The screens byte is rebuilt from the stored value rather than from zero, so that
                // bits outside the six checkboxes survive.
                String sKepernyo = Parameters[InfopultParameterName.KEPERNYO].Value;
                byte[] byKepernyo = Packets.GetByteArrayFromHexText(sKepernyo);
                if (byKepernyo.Length > 0)
                {
                    // Masking with 0xC0 clears the six screen bits and keeps the top two. For
                    // example a stored 0xC5 with the liter and brake boxes checked becomes 0xC0 |
                    // 0x04 | 0x08 = 0xCC.
                    byKepernyo[0] = (byte)(byKepernyo[0] & 0xC0);

                    if (cbMenuSzovegek1.IsChecked == true)
                        byKepernyo[0] |= 0x01;
                    if (cbMenuSzovegek2.IsChecked == true)
                        byKepernyo[0] |= 0x02;
                    if (cbLiter.IsChecked == true)
                        byKepernyo[0] |= 0x04;
                    if (cbFek.IsChecked == true)
                        byKepernyo[0] |= 0x08;
                    if (cbFotartalyEsNapiTartaly.IsChecked == true)
                        byKepernyo[0] |= 0x10;
                    if (cbUzemanyagEsFordulatszam.IsChecked == true)
                        byKepernyo[0] |= 0x20;

                    // Only the first byte is changed; any further bytes are written back as they
                    // were read.
                    Parameters[InfopultParameterName.KEPERNYO].Value = Packets.GetHexStringFromByteArray(byKepernyo);
                }

                lparam.Add(Parameters[InfopultParameterName.LOG_MAX_COUNT]);
                lparam.Add(Parameters[InfopultParameterName.LOG_CLOSE_PERIOD_TIME]);
                lparam.Add(Parameters[InfopultParameterName.LOG_STATUSZ_PERIOD_TIME]);
                lparam.Add(Parameters[InfopultParameterName.CMD_ALERT_TIME]);
                lparam.Add(Parameters[InfopultParameterName.STATE_SAVE]);
                lparam.Add(Parameters[InfopultParameterName.CARD_KEEP_TIME]);
                lparam.Add(Parameters[InfopultParameterName.ZUMMER_TIME]);
                lparam.Add(Parameters[InfopultParameterName.MM_ID_0]);
                lparam.Add(Parameters[InfopultParameterName.MM_ID_1]);
                lparam.Add(Parameters[InfopultParameterName.MM_ID_2]);
                lparam.Add(Parameters[InfopultParameterName.MM_ID_3]);
                lparam.Add(Parameters[InfopultParameterName.KEPERNYO]);
                #endregion

                if (lparam.Count > 0)
                {
                    // Saved under the device id; the list is never empty here, since all twelve
                    // parameters were added above.
                    _repoBeallitasok.BeallitasokSet(_deviceInformation.DBDevice.Id, lparam);
                }

                #region Beállítások

                // PC-side settings are written after the device parameters and before the command
                // is queued.
                List<AParameter> lBeallitasok = new List<AParameter>();

                #region 1es szöveg
                ParametersPC[ParameterNamePC.TEXT_1_H1].Value = tbH11.Text;
                ParametersPC[ParameterNamePC.TEXT_1_B1].Value = tbB11.Text;
                ParametersPC[ParameterNamePC.TEXT_1_B2].Value = tbB12.Text;
                ParametersPC[ParameterNamePC.TEXT_1_B3].Value = tbB13.Text;
                ParametersPC[ParameterNamePC.TEXT_1_B4].Value = tbB14.Text;
                ParametersPC[ParameterNamePC.TEXT_1_J1].Value = tbJ11.Text;
                ParametersPC[ParameterNamePC.TEXT_1_J2].Value = tbJ12.Text;
                ParametersPC[ParameterNamePC.TEXT_1_J3].Value = tbJ13.Text;
                ParametersPC[ParameterNamePC.TEXT_1_J4].Value = tbJ14.Text;

                #endregion
                #region 2es szöveg
                ParametersPC[ParameterNamePC.TEXT_2_H1].Value = tbH21.Text;
                ParametersPC[ParameterNamePC.TEXT_2_B1].Value = tbB21.Text;
                ParametersPC[ParameterNamePC.TEXT_2_B2].Value = tbB22.Text;
                ParametersPC[ParameterNamePC.TEXT_2_B3].Value = tbB23.Text;
                ParametersPC[ParameterNamePC.TEXT_2_B4].Value = tbB24.Text;
                ParametersPC[ParameterNamePC.TEXT_2_J1].Value = tbJ21.Text;
                ParametersPC[ParameterNamePC.TEXT_2_J2].Value = tbJ22.Text;
                ParametersPC[ParameterNamePC.TEXT_2_J3].Value = tbJ23.Text;
                ParametersPC[ParameterNamePC.TEXT_2_J4].Value = tbJ24.Text;
                #endregion
                #region Liter

                // The locomotive id is copied as typed; its length is already capped by MaxLength
                // set on load.
                ParametersPC[ParameterNamePC.MOZDONY_ID].Value = tbMozdony.Text;

                // Packs each multiport/meter module pair back into one byte: multiport index plus
                // meter module index shifted left by 2. For example multiport 1 and module 2 give
                // 1 + 8 = 9, the same value the load code unpacks. The packing round-trips only
                // for indexes 0 to 3.
                Byte bTemp = 0;
                Byte bTemp1 = (Byte)cbLiter1Multiport.SelectedIndex;
                bTemp = bTemp1;
                bTemp1 = (Byte)cbLiter1MeroModul.SelectedIndex;
                bTemp1 <<= 2;
                bTemp += bTemp1;
                ParametersPC[ParameterNamePC.MM_LITER_1].Value = bTemp.ToString();

                Byte bTemp2 = (Byte)cbLiter2Multiport.SelectedIndex;
                bTemp = bTemp2;
                bTemp2 = (Byte)cbLiter2MeroModul.SelectedIndex;
                bTemp2 <<= 2;
                bTemp += bTemp2;
                ParametersPC[ParameterNamePC.MM_LITER_2].Value = bTemp.ToString();

                bTemp = 0;
                Byte bTemp3 = (Byte)cbLiter3Multiport.SelectedIndex;
                bTemp = bTemp3;
                bTemp3 = (Byte)cbLiter3MeroModul.SelectedIndex;
                bTemp3 <<= 2;
                bTemp += bTemp3;
                ParametersPC[ParameterNamePC.MM_LITER_3].Value = bTemp.ToString();
                #endregion
                #region Fordulatszam
                bTemp = 0;
                Byte bTempf1 = (Byte)cbFordulatszamMultiport.SelectedIndex;
                bTemp = bTempf1;
                bTempf1 = (Byte)cbFordulatszamMeroModul.SelectedIndex;
                bTempf1 <<= 2;
                bTemp += bTempf1;
                ParametersPC[ParameterNamePC.MM_FORDULATSZAM].Value = bTemp.ToString();
                // The multiplier box value is cast to UInt16 before being turned into text.
                UInt16 tmp = (UInt16)nbFordulatszamSzorzo.Value;
                ParametersPC[ParameterNamePC.FORDULATSZAM_SZORZO].Value = tmp.ToString();
                #endregion
                #region Fek
                bTemp = 0;
                Byte bTempfek1 = (Byte)cbFekRPMMultiport.SelectedIndex;
                bTemp = bTempfek1;
                bTempfek1 = (Byte)cbFekRPMMeroModul.SelectedIndex;
                bTempfek1 <<= 2;
                bTemp += bTempfek1;
                ParametersPC[ParameterNamePC.MM_FEK_RPM].Value = bTemp.ToString();

                bTemp = 0;
                Byte bTempfekInput1 = (Byte)cbFekInputMultiport.SelectedIndex;
                bTemp = bTempfekInput1;
                bTempfekInput1 = (Byte)cbFekInputMeroModul.SelectedIndex;
                bTempfekInput1 <<= 2;
                bTemp += bTempfekInput1;
                ParametersPC[ParameterNamePC.MM_FEK_INPUT].Value = bTemp.ToString();

                // Polarity is stored as 1 when the box is checked and 0 otherwise.
                bTemp = (byte)((cbFekInputPon.IsChecked == true) ? 1 : 0);
                ParametersPC[ParameterNamePC.MM_FEK_INPUT_POL].Value = bTemp.ToString();

                tmp = (UInt16)nbFekRPMLimit.Value;
                ParametersPC[ParameterNamePC.MM_FEK_RPM_LIMIT].Value = tmp.ToString();
                #endregion
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_1_H1]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_1_B1]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_1_B2]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_1_B3]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_1_B4]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_1_J1]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_1_J2]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_1_J3]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_1_J4]);

                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_2_H1]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_2_B1]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_2_B2]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_2_B3]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_2_B4]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_2_J1]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_2_J2]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_2_J3]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.TEXT_2_J4]);

                // The three conversion tables are set only by the import handlers; if none ran,
                // the loaded hex values are saved back unchanged.
                lBeallitasok.Add(ParametersPC[ParameterNamePC.LITER_KONVERZIO_1]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.LITER_KONVERZIO_2]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.LITER_KONVERZIO_3]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.MOZDONY_ID]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.MM_LITER_1]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.MM_LITER_2]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.MM_LITER_3]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.MM_FORDULATSZAM]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.FORDULATSZAM_SZORZO]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.MM_FEK_RPM]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.MM_FEK_INPUT]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.MM_FEK_INPUT_POL]);
                lBeallitasok.Add(ParametersPC[ParameterNamePC.MM_FEK_RPM_LIMIT]);

                if (lBeallitasok.Count > 0)
                {
                    // Saves the PC-side parameters for the device.
                    _repoBeallitasokPC.BeallitasokPCSet(_deviceInformation.DBDevice.Id, lBeallitasok);
                }
                // Queues a SEND_DATAS command for the device with an empty text and 0 as its last
                // argument, after all settings have been written.
                ParancsRepository pr = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                pr.InsertParancs(_deviceInformation.DBDevice, (uint)Command.SEND_DATAS, "", 0);
                #endregion Beállítások
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba az eszköz beállítások mentésekor!");
            }
            finally
            {
                // Closes on success and on failure alike, so a failed save still ends the dialog
                // once the error has been shown.
                Close();
            }
        }

        /// <summary>
        /// Closes without writing anything; the edited copies are discarded with the window.
        /// </summary>
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Selecting the general item shows the default tab.
        /// </summary>
        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            tiDefault.IsSelected = true;
        }

        private void tviTexts1_Selected(object sender, RoutedEventArgs e)
        {
            tiTexts1.IsSelected = true;
        }

        private void tviTexts2_Selected(object sender, RoutedEventArgs e)
        {
            tiTexts2.IsSelected = true;
        }

        private void tviLiter_Selected(object sender, RoutedEventArgs e)
        {
            tiLiter.IsSelected = true;
        }

        private void tviFek_Selected(object sender, RoutedEventArgs e)
        {
            tiFek.IsSelected = true;
        }

        private void tviFotartalyNapiTartaly_Selected(object sender, RoutedEventArgs e)
        {
            tiFotartalyNapiTartaly.IsSelected = true;
        }

        private void tviUzemanyagEsFordulatszam_Selected(object sender, RoutedEventArgs e)
        {
            tiUzemanyagEsFordulatszam.IsSelected = true;
        }        

        private void tviKepernyok_Selected(object sender, RoutedEventArgs e)
        {
            tiKepernyok.IsSelected = true;
        }

        /// <summary>
        /// Imports a CSV table for liter conversion 1 and stores it as the hex string of its DB
        /// byte form; a cancelled or rejected import leaves the parameter unchanged. The other two
        /// import handlers differ only in the target parameter and the log name.
        /// </summary>
        private void bLiter1KonverzioImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<LiterConvItem> lList = _import();
                if(lList!=null)
                {
                    LiterConvPacket packet = new LiterConvPacket();
                    packet.List = lList;
                    Byte[] bData = packet.ToBytesDB();
                    // The new table is held only in ParametersPC until OK saves it; Cancel
                    // discards it.
                    ParametersPC[ParameterNamePC.LITER_KONVERZIO_1].Value = Packets.GetHexStringFromByteArray(bData);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bLiter1KonverzioImport_Click", "Hiba a liter konverziós tábla importálásakor!");
            }
        }

        private void bLiter2KonverzioImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<LiterConvItem> lList = _import();
                if (lList != null)
                {
                    LiterConvPacket packet = new LiterConvPacket();
                    packet.List = lList;
                    Byte[] bData = packet.ToBytesDB();
                    ParametersPC[ParameterNamePC.LITER_KONVERZIO_2].Value = Packets.GetHexStringFromByteArray(bData);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bLiter2KonverzioImport_Click", "Hiba a liter konverziós tábla importálásakor!");
            }
        }

        private void bLiter3KonverzioImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<LiterConvItem> lList = _import();
                if (lList != null)
                {
                    LiterConvPacket packet = new LiterConvPacket();
                    packet.List = lList;
                    Byte[] bData = packet.ToBytesDB();
                    ParametersPC[ParameterNamePC.LITER_KONVERZIO_3].Value = Packets.GetHexStringFromByteArray(bData);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bLiter3KonverzioImport_Click", "Hiba a liter konverziós tábla importálásakor!");
            }
        }

        /// <summary>
        /// Asks for a CSV file and turns it into a validated conversion table, or returns null
        /// after showing a message. Accepted rows: 2 to 50 lines, each with exactly two
        /// ';'-separated unsigned 16-bit numbers, first column strictly increasing, starting at 0
        /// and ending at 1023. For example "0;0", "512;300", "1023;600" is accepted, and "0;0",
        /// "0;5" is rejected.
        /// </summary>
        private List<LiterConvItem> _import()
        {
            List<LiterConvItem> lList = new List<LiterConvItem>();
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "CSV File (.csv)|*.csv";
            dlg.DefaultExt = ".csv";
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Read with code page 1250; every line counts, so a header line or a blank line
                // fails the checks below.
                String[] sRows = System.IO.File.ReadAllLines(dlg.FileName, System.Text.Encoding.GetEncoding(1250));
                // The row count is checked before any parsing, so a file of one line or more than
                // 50 lines is rejected at once.
                if (sRows.Length <2)
                {
                    Program.ShowErrorMessageBox("Nincs importálandó adat!");
                    return null;
                }
                if (sRows.Length > 50)
                {
                    Program.ShowErrorMessageBox("Maximum 50 adatsor lehet!");
                    return null;
                }
                // One-based row number used only in the error messages.
                int iRow = 1;
                LiterConvItem prev = null;
                foreach (String row in sRows)
                {
                    // A semicolon separator is required; a line with a comma separator gives one
                    // cell and is rejected.
                    String[] cells = row.Split(';');
                    if (cells.Length != 2)
                    {
                        Program.ShowErrorMessageBox(String.Format("A(z) {0}. sor nem 2 cellát tartalmaz!",iRow));
                        return null;
                    }

                    UInt16 ADC = 0;
                    UInt16 Liter = 0;

                    // Double and single quotes are removed anywhere in the cells, so quoted
                    // spreadsheet exports still parse.
                    cells[0] = cells[0].Replace("\"", "");
                    cells[0] = cells[0].Replace("'", "");
                    cells[1] = cells[1].Replace("\"", "");
                    cells[1] = cells[1].Replace("'", "");

                    // Values must fit in UInt16, 0 to 65535; a negative number, a decimal or text
                    // is rejected with the row number and the bad cell.
                    if (!UInt16.TryParse(cells[0], out ADC))
                    {
                        Program.ShowErrorMessageBox(String.Format("A(z) {0}. sorban a(z) '{1}' érték nem megfelelő!", iRow, cells[0]));
                        return null;
                    }
                    if (!UInt16.TryParse(cells[1], out Liter))
                    {
                        Program.ShowErrorMessageBox(String.Format("A(z) {0}. sorban a(z) '{1}' érték nem megfelelő!", iRow, cells[1]));
                        return null;
                    }

                    // Each ADC value must be greater than the previous one; an equal value counts
                    // as a failure.
                    if(prev!=null)
                    {
                        if(prev.ADC >= ADC)
                        {
                            Program.ShowErrorMessageBox(String.Format("A táblázatnak az első oszlopa szerint szigorúan növekvőnek kell lennie!"));
                            return null;
                        }
                    }

                    prev = new LiterConvItem() { ADC = ADC, Liter = Liter };
                    lList.Add(prev);
                    ++iRow;
                }
                // The endpoint checks run after all rows are parsed, so the row errors above are
                // reported first.
                if(lList[0].ADC!=0)
                {
                    Program.ShowErrorMessageBox(String.Format("Az első sorban 0 AD értéknek kell szereplnie!"));
                    return null;
                }
                if (lList[lList.Count-1].ADC != 1023)
                {
                    Program.ShowErrorMessageBox(String.Format("Az utolsó sorban 1023 AD értéknek kell szereplnie!"));
                    return null;
                }
            }
            // When the dialog is cancelled the list stays empty, so the caller also gets null and
            // changes nothing.
            return lList.Count > 0 ? lList : null;
        }

        /// <summary>
        /// Decodes the stored hex string of conversion table 1 and hands its items to the CSV
        /// export with an empty header list; a stored value that cannot be decoded is logged and
        /// shown. The other two export handlers differ only in the table.
        /// </summary>
        private void bLiter1KonverzioExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LiterConvPacket konverziosTabla = new LiterConvPacket(ParametersPC[ParameterNamePC.LITER_KONVERZIO_1].Value);
                Babilon.Display.Utils.Utils.ExportCVS(new List<String>(), konverziosTabla.List);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bLiter1KonverzioExport_Click", "Hiba a liter konverziós tábla exportálásakor!");
            }
        }

        private void bLiter2KonverzioExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LiterConvPacket konverziosTabla = new LiterConvPacket(ParametersPC[ParameterNamePC.LITER_KONVERZIO_2].Value);
                Babilon.Display.Utils.Utils.ExportCVS(new List<String>(), konverziosTabla.List);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bLiter2KonverzioExport_Click", "Hiba a liter konverziós tábla exportálásakor!");
            }
        }

        private void bLiter3KonverzioExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LiterConvPacket konverziosTabla = new LiterConvPacket(ParametersPC[ParameterNamePC.LITER_KONVERZIO_3].Value);
                Babilon.Display.Utils.Utils.ExportCVS(new List<String>(), konverziosTabla.List);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bLiter3KonverzioExport_Click", "Hiba a liter konverziós tábla exportálásakor!");
            }
        }
        #endregion Eseménykezelők

        #region Lekérdezés

        /// <summary>
        /// Signature of _lekerdezes, so it can be started with BeginInvoke and finished with
        /// EndInvoke.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();
        /// <summary>
        /// Runs _lekerdezes on a pool thread and shows a progress bar; the callback closes the bar
        /// once the query has finished or failed.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate delAsync = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate itself is passed as the async state so that the callback can get it
            // back and call EndInvoke on it.
            delAsync.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), delAsync);
            // Shown after BeginInvoke, so the query is already running when the bar appears.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// This runs on the worker thread and uses Send to marshal onto the captured UI context.
        /// EndInvoke there rethrows any exception from the query, which is logged and shown to the
        /// user, and the progress bar is closed.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = delegate(object o)
            {
                try
                {
                    IAsyncResult iRes = (IAsyncResult)o;
                    AsyncLekerdezesDelegate delAsync = (AsyncLekerdezesDelegate)iRes.AsyncState;
                    // EndInvoke is needed to observe the query's outcome; without it an exception
                    // thrown in _lekerdezes would not reach this handler.
                    delAsync.EndInvoke(iRes);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            _context.Send(cb, ar);
        }

        /// <summary>
        /// Runs on the worker thread: the three queries run there, and only the assignment of their
        /// results is moved onto the UI thread.
        /// </summary>
        private void _lekerdezes()
        {
            AParameters parameters = _repoBeallitasok.BeallitasokLekerdezes(_deviceInformation.DBDevice);
            ParametersPC parametersPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(_deviceInformation.DBDevice);
            // The notification settings are read for the logged-in user, matching the user id used
            // when they are saved.
            ObservableDictionary<int, DBEszkozFelhasznaloErtesites> odErtesites = _repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(_deviceInformation.DBDevice, DBFelhasznaloProvider.Instance.Felhasznalo); 

            SendOrPostCallback cb = delegate(object o)
            {
                try
                {
                    // The as-cast gives null if the repository returns a parameter set of another
                    // type.
                    OriginalParameters = parameters as InfopultParameters;
                    OriginalParametersPC = parametersPC;
                    _odErtesites = odErtesites;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };

            // Send is synchronous, so the worker waits until the UI thread has assigned the
            // fields; the results are therefore in place before the completion callback runs.
            _context.Send(cb, null);
        }

        #endregion Lekérdezés        
    }
}
