/*
 * A WPF dialog that edits one device's stored settings: device parameters, PC-side parameters
 * (measuring-module input selectors and three liter conversion tables) and the current user's
 * SMS/email notification choices. On first load it runs the repository queries on a worker thread
 * and hands the results back through the SynchronizationContext captured in the constructor. It
 * then makes working copies and fills the controls from them. Conversion tables can be imported
 * from CSV into the working copy or exported from it, and nothing from the dialog is written until
 * OK. OK writes changed notification settings, then the device and PC parameter lists, and queues
 * a SEND_DATAS command for the device; the window closes afterwards in every case.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using System.CodeDom.Compiler;
using System.IO;
using System.ComponentModel;
using TalsaTix.Interfaces;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Reflection;

namespace TalsaTix.Devices.Adagolo
{
    /// <summary>
    /// Interaction logic for WindowAdagoloBeallitas.xaml
    /// </summary>
    public partial class WindowAdagoloBeallitas : MyScaleWindow
    {
        /// <summary>
        /// Signature of _lekerdezes, so that method can be started with BeginInvoke and finished
        /// with EndInvoke.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();

        /// <summary>
        /// Inserted into the progress-bar text and the log messages of the query.
        /// </summary>
        private const string WINDOW_NAME = "beállítások";

        /// <summary>
        /// Captured in the constructor on the UI thread; the worker thread uses it to run field
        /// assignments and the end-of-query handling back on that thread.
        /// </summary>
        protected SynchronizationContext _context;

        /// <summary>
        /// Supplied by the public constructor; its DBDevice is the target of every query, save and
        /// command in this window.
        /// </summary>
        DeviceInformation _deviceInformation = null;

        /// <summary>
        /// The current user's notification settings for this device, keyed by notification type;
        /// set by _lekerdezes and matched against ErtesitesTipus in the Loaded handler.
        /// </summary>
        ObservableDictionary<int, DBEszkozFelhasznaloErtesites> _odErtesites = null;

        /// <summary>
        /// Repositories for device parameters and for PC-side parameters and notifications; each is
        /// built from its own repository info.
        /// </summary>
        BeallitasokRepository _repoBeallitasok;
        BeallitasokPCRepository _repoBeallitasokPC;

        /// <summary>
        /// Private, so callers must use the constructor that takes a DeviceInformation.
        /// </summary>
        private WindowAdagoloBeallitas()
            : base()
        {
            this.DesiredWidth = 760;
            this.DesiredHeight = 430;
            InitSize();

            // InitializeComponent creates the named XAML elements such as tviAltalanos and
            // tviLiter, so the event subscriptions below must come after it.
            InitializeComponent();

            // Must run on the UI thread; _lekerdezes and LekerdezesCallbackMethod post back
            // through this context.
            _context = SynchronizationContext.Current;

            // The handler unsubscribes itself, so the query and control filling run only on the
            // first load.
            this.Loaded += new RoutedEventHandler(WindowEszkozKimutatas_Loaded);

            this.Closing += new System.ComponentModel.CancelEventHandler(WindowAdagoloBeallitas_Closing);

            tviAltalanos.Selected += new RoutedEventHandler(tviAltalanos_Selected);

            tviLiter.Selected += new RoutedEventHandler(tviLiter_Selected);

            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Public entry point; it chains to the private constructor for sizing, events and
        /// repositories, then records the device.
        /// </summary>
        public WindowAdagoloBeallitas(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;

            this.Title = "Eszköz beállítás";
        }

        /// <summary>
        /// Parameters as loaded from the database, kept as the reference values.
        /// </summary>
        public AdagoloParameters OriginalParameters { get; private set; }

        /// <summary>
        /// Working copy that takes the control values and is written back on OK.
        /// </summary>
        public AdagoloParameters Parameters { get; private set; }

        /// <summary>
        /// PC-side parameters as loaded; bOK_Click compares notification flags against these to
        /// find changed entries.
        /// </summary>
        public ParametersPC OriginalParametersPC { get; private set; }

        /// <summary>
        /// Working copy of the PC-side parameters; conversion-table imports and the selector
        /// controls write into it.
        /// </summary>
        public ParametersPC ParametersPC { get; private set; }

        #region Events
        void WindowEszkozKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try {
                // Removing with a new delegate instance works because delegates compare equal by
                // target and method.
                this.Loaded -= new RoutedEventHandler(WindowEszkozKimutatas_Loaded);

                // Starts the repository queries on a worker thread. The code below reads
                // OriginalParameters, OriginalParametersPC and _odErtesites, which _lekerdezes
                // assigns through _context.Send.
                LekerdezesAsync();

                // Group 2 holds ParameterErtesites entries. Each user entry whose notification
                // type appears in the queried settings is refreshed from them, and
                // SMSChanged/EmailChanged are then raised on its parameter.
                foreach (var parameter in OriginalParametersPC.GetParameterGroup(2).Values)
                {
                    foreach (var felErt in (parameter as ParameterErtesites).DictEszkozFelhasznaloErtesites.Values)
                    {
                        if(_odErtesites.ContainsKey(felErt.ErtesitesTipus))
                        {
                            felErt.Refresh(_odErtesites[felErt.ErtesitesTipus]);

                            (parameter as ParameterErtesites).SMSChanged();
                            (parameter as ParameterErtesites).EmailChanged();
                        }
                    }
                }

                // The working copies are taken after the notification refresh, so the comparison
                // in bOK_Click starts from matching flags.
                Parameters = OriginalParameters.Copy() as AdagoloParameters;
                this.ParametersPC = this.OriginalParametersPC.Copy() as ParametersPC;
                
                // Each numeric box gets its stored value and the parameter's MinValue/MaxValue.
                // uint.Parse throws on a non-numeric value, which ends in the catch below and
                // closes the window.
                nbMM1.Value = uint.Parse(Parameters[AdagoloParameterName.MM_ID_0].Value);
                nbMM1.Min = (Parameters[AdagoloParameterName.MM_ID_0] as ParameterNumber).MinValue;
                nbMM1.Max = (Parameters[AdagoloParameterName.MM_ID_0] as ParameterNumber).MaxValue;

                nbMM2.Value = uint.Parse(Parameters[AdagoloParameterName.MM_ID_1].Value);
                nbMM2.Min = (Parameters[AdagoloParameterName.MM_ID_1] as ParameterNumber).MinValue;
                nbMM2.Max = (Parameters[AdagoloParameterName.MM_ID_1] as ParameterNumber).MaxValue;

                nbDivRAte.Value = uint.Parse(Parameters[AdagoloParameterName.DIV_RATE].Value);
                nbDivRAte.Min = (Parameters[AdagoloParameterName.DIV_RATE] as ParameterNumber).MinValue;
                nbDivRAte.Max = (Parameters[AdagoloParameterName.DIV_RATE] as ParameterNumber).MaxValue;

                nbFuelingPerTime.Value = uint.Parse(Parameters[AdagoloParameterName.FUELING_PER_TIME].Value);
                nbFuelingPerTime.Min = (Parameters[AdagoloParameterName.FUELING_PER_TIME] as ParameterNumber).MinValue;
                nbFuelingPerTime.Max = (Parameters[AdagoloParameterName.FUELING_PER_TIME] as ParameterNumber).MaxValue;

                nbFuelingMinTime.Value = uint.Parse(Parameters[AdagoloParameterName.FUELING_MIN_TIME].Value);
                nbFuelingMinTime.Min = (Parameters[AdagoloParameterName.FUELING_MIN_TIME] as ParameterNumber).MinValue;
                nbFuelingMinTime.Max = (Parameters[AdagoloParameterName.FUELING_MIN_TIME] as ParameterNumber).MaxValue;

                nbMM3.Value = uint.Parse(Parameters[AdagoloParameterName.MM_ID_2].Value);
                nbMM3.Min = (Parameters[AdagoloParameterName.MM_ID_2] as ParameterNumber).MinValue;
                nbMM3.Max = (Parameters[AdagoloParameterName.MM_ID_2] as ParameterNumber).MaxValue;

                nbFuelingMinFreq.Value = uint.Parse(Parameters[AdagoloParameterName.FUELING_MIN_FREQ].Value);
                nbFuelingMinFreq.Min = (Parameters[AdagoloParameterName.FUELING_MIN_FREQ] as ParameterNumber).MinValue;
                nbFuelingMinFreq.Max = (Parameters[AdagoloParameterName.FUELING_MIN_FREQ] as ParameterNumber).MaxValue;

                // Timer register converted for display as (65536 - T) * 16 / 1000 using integer
                // division. For example, T = 3036 gives 62500 * 16 / 1000 = 1000. bOK_Click
                // applies the inverse.
                var tmr1 = (uint)((65536 - int.Parse(Parameters[AdagoloParameterName.TIMER_VALUE].Value)) * 4 * 4 / 1000);
                // With these bounds, the inverse in bOK_Click yields 65474 for 1 and 3036 for
                // 1000.
                nbTMR1.Min = 1;
                nbTMR1.Max = 1000;
                nbTMR1.Value = tmr1;

                // Packed selector: bits 0-1 hold the multiport index and bits 2-3 the
                // measuring-module index. For example, 9 (binary 1001) selects multiport 1 and
                // module 2. The next two values use the same layout.
                var multiports = int.Parse(ParametersPC[ParameterNamePC.MM_LITER_1].Value);
                var mp = multiports & 0x03;
                this.cbLiter1Multiport.SelectedIndex = mp;
                mp = (multiports & 0x0c) >> 2;
                this.cbLiter1MeroModul.SelectedIndex = mp;

                multiports = int.Parse(ParametersPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT].Value);
                mp = multiports & 0x03;
                this.cbTankolasJelzoMultiport.SelectedIndex = mp;
                mp = (multiports & 0x0c) >> 2;
                this.cbTankolasJelzoMeroModul.SelectedIndex = mp;

                multiports = int.Parse(ParametersPC[ParameterNamePC.MM_FREKVENCIA].Value);
                mp = multiports & 0x03;
                this.cbFrekvenciaMultiport.SelectedIndex = mp;
                mp = (multiports & 0x0c) >> 2;
                this.cbFrekvenciaMeroModul.SelectedIndex = mp;

                // Any value above zero ticks the checkbox; bOK_Click writes back 1 or 0.
                var tjPol = int.Parse(ParametersPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT_POL].Value);
                if (tjPol > 0)
                    this.cbTankolasJelzoInputPon.IsChecked = true;
                else
                    this.cbTankolasJelzoInputPon.IsChecked = false;

            } catch (Exception ex) {
                // Any failure while loading (parse, lookup or cast) is logged and shown, and the
                // window closes.
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a kimutatások ablak megnyitásakor!");
                Close();
            }
        }

        void WindowAdagoloBeallitas_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unsubscribes so a repeated close does not run this again, and returns focus to the
            // owner window if there is one.
            Closing -= new System.ComponentModel.CancelEventHandler(WindowAdagoloBeallitas_Closing);
            if (this.Owner != null)
                this.Owner.Focus();
        }

        /// <summary>
        /// Saves in a fixed order: notification changes, device parameters, PC parameters, then a
        /// SEND_DATAS command. The finally block closes the window whether or not saving succeeded.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Értesítések
                List<AParameter> plsErtesites = new List<AParameter>();
                // Only notification parameters whose IsSMS or IsEmail differs from the original
                // are collected, so unchanged entries are not written.
                if (this.ParametersPC != null)
                {
                    foreach (var parameter in ParametersPC.DictParameters.Values)
                    {
                        if (parameter.ParameterGroup == ParameterGroups.Ertesites)
                        {
                            if (!(parameter as ParameterErtesites).IsSMS.Equals((OriginalParametersPC[parameter.DBName] as ParameterErtesites).IsSMS)
                                || !(parameter as ParameterErtesites).IsEmail.Equals((OriginalParametersPC[parameter.DBName] as ParameterErtesites).IsEmail))
                                plsErtesites.Add(parameter);
                        }
                    }
                }

                if (plsErtesites.Count > 0)
                {
                    // Written for this device and the logged-in user only when at least one flag
                    // changed.
                    _repoBeallitasokPC.ErtesitesBeallitasokSet(_deviceInformation.DBDevice.Id, DBFelhasznaloProvider.Instance.Felhasznalo.Id, plsErtesites);
                }

                //Többiek

                List<AParameter> plsBeallitasok = new List<AParameter>();

                // Control values go into the working copy as strings, the same form the Loaded
                // handler parsed.
                Parameters[AdagoloParameterName.MM_ID_0].Value = this.nbMM1.Value.ToString();
                Parameters[AdagoloParameterName.MM_ID_1].Value = this.nbMM2.Value.ToString();
                Parameters[AdagoloParameterName.DIV_RATE].Value = this.nbDivRAte.Value.ToString();
                Parameters[AdagoloParameterName.FUELING_PER_TIME].Value = this.nbFuelingPerTime.Value.ToString();
                Parameters[AdagoloParameterName.FUELING_MIN_TIME].Value = this.nbFuelingMinTime.Value.ToString();
                Parameters[AdagoloParameterName.MM_ID_2].Value = this.nbMM3.Value.ToString();
                Parameters[AdagoloParameterName.FUELING_MIN_FREQ].Value = this.nbFuelingMinFreq.Value.ToString();

                // Inverse of the display conversion: register = 65536 - value * 1000 / 16. For
                // example, 1000 gives 65536 - 62500 = 3036, and 1 gives 65536 - 62 = 65474.
                var tmrv = 65536 - (uint)(this.nbTMR1.Value * 1000 / 4 / 4);
                Parameters[AdagoloParameterName.TIMER_VALUE].Value = tmrv.ToString();

                // All eight device parameters are sent every time, changed or not, so the Count
                // check below always holds.
                plsBeallitasok.Add(Parameters[AdagoloParameterName.MM_ID_0]);
                plsBeallitasok.Add(Parameters[AdagoloParameterName.MM_ID_1]);
                plsBeallitasok.Add(Parameters[AdagoloParameterName.DIV_RATE]);
                plsBeallitasok.Add(Parameters[AdagoloParameterName.FUELING_PER_TIME]);
                plsBeallitasok.Add(Parameters[AdagoloParameterName.FUELING_MIN_TIME]);
                plsBeallitasok.Add(Parameters[AdagoloParameterName.TIMER_VALUE]);
                plsBeallitasok.Add(Parameters[AdagoloParameterName.MM_ID_2]);
                plsBeallitasok.Add(Parameters[AdagoloParameterName.FUELING_MIN_FREQ]);

                if (plsBeallitasok.Count > 0)
                {
                    _repoBeallitasok.BeallitasokSet(_deviceInformation.DBDevice.Id, plsBeallitasok);
                 }

                List<AParameter> plsBeallitasokPC = new List<AParameter>();
                // Rebuilds the packed selector from the multiport index in bits 0-1 plus the
                // module index shifted into bits 2-3. For example, multiport 1 and module 2 give 1
                // + 8 = 9.
                byte mpb = 0;
                byte mps = (byte)this.cbLiter1Multiport.SelectedIndex;
                mpb = mps;
                mps = (byte)this.cbLiter1MeroModul.SelectedIndex;
                mps <<= 2;
                mpb += mps;
                this.ParametersPC[ParameterNamePC.MM_LITER_1].Value = mpb.ToString();

                mpb = 0;
                mps = (byte)this.cbTankolasJelzoMultiport.SelectedIndex;
                mpb = mps;
                mps = (byte)this.cbTankolasJelzoMeroModul.SelectedIndex;
                mps <<= 2;
                mpb += mps;
                this.ParametersPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT].Value = mpb.ToString();

                mpb = 0;
                mps = (byte)this.cbFrekvenciaMultiport.SelectedIndex;
                mpb = mps;
                mps = (byte)this.cbFrekvenciaMeroModul.SelectedIndex;
                mps <<= 2;
                mpb += mps;
                this.ParametersPC[ParameterNamePC.MM_FREKVENCIA].Value = mpb.ToString();

                // IsChecked is a nullable bool; only true stores 1, while false and null store 0.
                mpb = this.cbTankolasJelzoInputPon.IsChecked == true ? (byte)1 : (byte)0;
                this.ParametersPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT_POL].Value = mpb.ToString();

                // Each conversion table goes out as its stored hex string. An import earlier in
                // this session replaced that string; otherwise the loaded value is saved back
                // unchanged.
                plsBeallitasokPC.Add(this.ParametersPC[ParameterNamePC.LITER_KONVERZIO_1]);
                plsBeallitasokPC.Add(this.ParametersPC[ParameterNamePC.LITER_KONVERZIO_2]);
                plsBeallitasokPC.Add(this.ParametersPC[ParameterNamePC.LITER_KONVERZIO_3]);
                // The packed selectors and the polarity follow the three tables, so this list
                // always has seven entries.
                plsBeallitasokPC.Add(this.ParametersPC[ParameterNamePC.MM_LITER_1]);
                plsBeallitasokPC.Add(this.ParametersPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT]);
                plsBeallitasokPC.Add(this.ParametersPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT_POL]);
                plsBeallitasokPC.Add(this.ParametersPC[ParameterNamePC.MM_FREKVENCIA]);

                if (plsBeallitasokPC.Count > 0)
                {
                    _repoBeallitasokPC.BeallitasokPCSet(_deviceInformation.DBDevice.Id, plsBeallitasokPC);
                }

                (new TalsaTix.DatabaseManager.ParancsRepository
                    (DataSources.Instance.CreateRepositoryInfo()))
                    .InsertParancs(_deviceInformation.DBDevice, Command.SEND_DATAS, "", 0);

            } catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba az eszköz beállítások mentésekor!");
            } finally {
                this.Close();
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Tree items act as navigation: selecting one selects the matching tab page.
        /// </summary>
        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            this.tiDefault.IsSelected = true;
        }

        private void tviLiter_Selected(object sender, RoutedEventArgs e)
        {
            this.tiLiter.IsSelected = true;
        }

        /// <summary>
        /// Replaces only the in-memory LITER_KONVERZIO_1 hex string. A cancelled or rejected import
        /// (null list) leaves it as it was, and the new value reaches the database only when OK is
        /// pressed.
        /// </summary>
        private void bLiter1KonverzioImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<LiterConvItem> lst = _import();

                if (lst != null)
                {
                    LiterConvPacket p = new LiterConvPacket();
                    p.List = lst;
                    byte[] barray = p.ToBytesDB();

                    ParametersPC[ParameterNamePC.LITER_KONVERZIO_1].Value = Packets.GetHexStringFromByteArray(barray);
                }


            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a liter konverziós tábla importálásakor!");
            }
        }

        /// <summary>
        /// Same flow as the table 1 import, targeting LITER_KONVERZIO_2.
        /// </summary>
        private void bLiter2KonverzioImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<LiterConvItem> lst = _import();

                if (lst != null)
                {
                    LiterConvPacket p = new LiterConvPacket();
                    p.List = lst;
                    byte[] barray = p.ToBytesDB();

                    ParametersPC[ParameterNamePC.LITER_KONVERZIO_2].Value = Packets.GetHexStringFromByteArray(barray);
                }


            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a liter konverziós tábla importálásakor!");
            }
        }

        /// <summary>
        /// Same flow as the table 1 import, targeting LITER_KONVERZIO_3.
        /// </summary>
        private void bLiter3KonverzioImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<LiterConvItem> lst = _import();

                if (lst != null)
                {
                    LiterConvPacket p = new LiterConvPacket();
                    p.List = lst;
                    byte[] barray = p.ToBytesDB();

                    ParametersPC[ParameterNamePC.LITER_KONVERZIO_3].Value = Packets.GetHexStringFromByteArray(barray);
                }


            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a liter konverziós tábla importálásakor!");
            }
        }

        /// <summary>
        /// Asks for a CSV file and parses it into conversion items. It returns null if the dialog
        /// is cancelled, or after showing a message for the first problem found; otherwise it
        /// returns the full list.
        /// </summary>
        private List<LiterConvItem> _import()
        {
            List<LiterConvItem> frmAxes = new List<LiterConvItem>();

            System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
            fd.Filter = "CSV File (.csv)|*.csv";
            fd.DefaultExt = ".csv";

            System.Windows.Forms.DialogResult dr = fd.ShowDialog();

            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                // Read with code page 1250. Every line, the first included, is treated as a data
                // row, so a header line would fail the numeric check.
                var lines = System.IO.File.ReadAllLines(fd.FileName, System.Text.Encoding.GetEncoding(1250));

                // Between 2 and 50 rows are accepted.
                if (lines.Length < 2) {
                    Program.ShowErrorMessageBox("Nincs importálandó adat!");
                    return null;
                }

                if (lines.Length > 50) {
                    Program.ShowErrorMessageBox("Maximum 50 adatsor lehet!");
                    return null;
                }

                int rowCounter = 1;
                LiterConvItem lastItem = null;
                foreach (var line in lines)
                {
                    // Each row must have exactly two cells, ADC;liter. A trailing semicolon
                    // produces three cells and rejects the row.
                    var datas = line.Split(';');
                    if (datas.Length != 2) {
                        Program.ShowErrorMessageBox(string.Format("A(z) {0}. sor nem 2 cellát tartalmaz!", rowCounter));
                        return null;
                    }

                    UInt16 adc = 0;
                    UInt16 lit = 0;

                    // Double and single quotes are stripped before parsing, so a cell written as
                    // "512" in quotes parses as 512.
                    datas[0] = datas[0].Replace("\"", "");
                    datas[0] = datas[0].Replace("'", "");

                    datas[1] = datas[1].Replace("\"", "");
                    datas[1] = datas[1].Replace("'", "");

                    // Both cells must fit UInt16 (0 to 65535); rowCounter is 1-based for the
                    // messages.
                    if (!UInt16.TryParse(datas[0], out adc)) {
                        Program.ShowErrorMessageBox(string.Format("A(z) {0}. sorban a(z) '{1}' érték nem megfelelő!", rowCounter, datas[0]));
                        return null;
                    }

                    if (!UInt16.TryParse(datas[1], out lit)) {
                        Program.ShowErrorMessageBox(string.Format("A(z) {0}. sorban a(z) '{1}' érték nem megfelelő!", rowCounter, datas[1]));
                        return null;
                    }

                    // ADC must grow strictly: 0, 512, 1023 passes, but 0, 512, 512 fails on the
                    // third row.
                    if ((lastItem != null)) {
                        if (lastItem.ADC >= adc) {
                            Program.ShowErrorMessageBox(string.Format("A táblázatnak az első oszlopa szerint szigorúan növekvőnek kell lennie!"));
                            return null;
                        }
                    }

                    var frmItem = new LiterConvItem() { ADC = adc, Liter = lit };
                    lastItem = frmItem;

                    frmAxes.Add(frmItem);

                    rowCounter++;
                }

                // The list has at least two items here. The first ADC must be 0 and the last 1023,
                // so 0;0 / 512;40 / 1023;80 is a valid table.
                if (frmAxes[0].ADC != 0)
                {
                        Program.ShowErrorMessageBox(string.Format("Az első sorban 0 AD értéknek kell szereplnie!"));
                        return null;
                }

                if (frmAxes[frmAxes.Count - 1].ADC != 1023)
                {
                        Program.ShowErrorMessageBox(string.Format("Az utolsó sorban 1023 AD értéknek kell szereplnie!"));
                        return null;
                }

                
            }
            else
            {
                return null;
            }

            return frmAxes;
        }

        /// <summary>
        /// Decodes the stored hex string of table 1 into a packet and exports its item list with an
        /// empty string list. Any exception from decoding or exporting is logged and shown.
        /// </summary>
        private void bLiter1KonverzioExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LiterConvPacket p = new LiterConvPacket(this.ParametersPC[ParameterNamePC.LITER_KONVERZIO_1].Value);

                Babilon.Display.Utils.Utils.ExportCVS(new List<string>(), p.List);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a liter konverziós tábla exportálásakor!");
            }
        }

        /// <summary>
        /// Same export flow for table 2.
        /// </summary>
        private void bLiter2KonverzioExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LiterConvPacket p = new LiterConvPacket(this.ParametersPC[ParameterNamePC.LITER_KONVERZIO_2].Value);

                Babilon.Display.Utils.Utils.ExportCVS(new List<string>(), p.List);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a liter konverziós tábla exportálásakor!");
            }
        }

        /// <summary>
        /// Same export flow for table 3.
        /// </summary>
        private void bLiter3KonverzioExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LiterConvPacket p = new LiterConvPacket(this.ParametersPC[ParameterNamePC.LITER_KONVERZIO_3].Value);

                Babilon.Display.Utils.Utils.ExportCVS(new List<string>(), p.List);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a liter konverziós tábla exportálásakor!");
            }
        }
        #endregion

        /// <summary>
        /// Runs _lekerdezes on a thread-pool thread through the delegate's BeginInvoke, passing the
        /// delegate as state so the callback can call EndInvoke. The progress bar shown here is
        /// closed by that callback.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate asd = new AsyncLekerdezesDelegate(_lekerdezes);
            asd.BeginInvoke(LekerdezesCallbackMethod, asd);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread and hands EndInvoke to the UI context. Any exception from the
        /// query is logged there, and the progress bar is closed.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback e = delegate(object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate asd = (AsyncLekerdezesDelegate)iar.AsyncState;
                    asd.EndInvoke(iar);

                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the UI thread has run the handler.
            _context.Send(e, ar);
        }

        /// <summary>
        /// Runs on the worker thread, so all three repository queries happen off the UI thread.
        /// </summary>
        private void _lekerdezes()
        {
            AParameters pars = _repoBeallitasok.BeallitasokLekerdezes(_deviceInformation.DBDevice);
            ParametersPC parsPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(_deviceInformation.DBDevice);
            ObservableDictionary<int, DBEszkozFelhasznaloErtesites> odErtesites = _repoBeallitasokPC.FelhasznaloEszkozErtesitesLekerdezes(_deviceInformation.DBDevice, DBFelhasznaloProvider.Instance.Felhasznalo);

            // Only the assignments are marshalled to the UI thread. The "as" cast leaves
            // OriginalParameters null if the result is not AdagoloParameters.
            SendOrPostCallback action = delegate(object o)
            {
                try
                {
                    OriginalParameters = pars as AdagoloParameters;
                    OriginalParametersPC = parsPC;
                    _odErtesites = odErtesites;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };

            // Because Send is synchronous, the fields are set before _lekerdezes returns and
            // before the completion callback runs.
            _context.Send(action, null);
        }
    }
}
