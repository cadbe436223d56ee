/*
 * A WPF window that lets the user issue device commands, either to one device or to a list of
 * devices that share the first device's type. Construction builds one grid row per command
 * returned by Command.GetCommandList, and each row's send button carries its DBParancs as
 * DataContext. Click handlers store commands through ParancsRepository, either directly or through
 * delegate BeginInvoke helpers whose callbacks marshal back to the UI thread through the
 * SynchronizationContext captured in the constructor. In single-device mode the function tabs are
 * swapped for the uccs control after a command is issued, while list mode confirms with a message
 * box. Loaded reads settings and fetches code and parameter lists in the background, and Closed
 * writes the server port back and stops uccs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Elvelor.Display.Controls;
using TalsaTix.Devices;
using TalsaTix.Devices.ZonaVezerlo;
using Newtonsoft.Json;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using TalsaTix.Communications;
using Babilon.Display.Controls;

namespace Babilon.Display.Windows
{
    public partial class WindowDeviceCommand : MyToolScaleWindow, INotifyPropertyChanged
    {
        //private members
        private System.Threading.SynchronizationContext _context;
        /// <summary>
        /// In list mode this is the first entry of _listDI; its device type decides which special
        /// rows _init builds.
        /// </summary>
        private DeviceInformation _deviceInformation;
        /// <summary>
        /// Key into DataSources.Instance.DictEszkozTipusSzoftverVerzio when filling the firmware
        /// version combo.
        /// </summary>
        private int _eszkozTipus;
        /// <summary>
        /// Chosen by the constructor: true for the single DeviceInformation overload, false for the
        /// list overload.
        /// </summary>
        private bool _isSingle;
        /// <summary>
        /// Set only by the list constructor and stays null in single mode, so _getListDBDevice is
        /// called only on the list-mode branches.
        /// </summary>
        private List<DeviceInformation> _listDI;
        /// <summary>
        /// These three combos are created by _init only when a matching command row exists, so they
        /// stay null otherwise; the click handlers read them only on branches guarded by the same
        /// command code checks.
        /// </summary>
        private ComboBox _cbFirmwareVersion;
        private ComboBox _cbMeroModul;
        private ComboBox _cbMeroModulInstanceId;
        private BeallitasokRepository _repoBeallitasok;
        private ParancsRepository _repoParancs;
        /// <summary>
        /// Null until Loaded assigns empty lists; the background query then replaces them through
        /// the properties so bindings are notified.
        /// </summary>
        private List<String> _listKod = null;
        private List<String> _listParameterek = null;
        /// <summary>
        /// Assigned in Loaded from DBFelhasznaloBeallitasok; _saveSettings writes the port back
        /// into this same object on Closed.
        /// </summary>
        private SettingsWindowEszkozFunkcio _settings;
        /// <summary>
        /// Written only by MentesCallbackMethod, with the DBParancs that InsertParancs returned
        /// once the background insert has finished.
        /// </summary>
        private DBParancs _actParancs;
        /// <summary>
        /// Used only in progress bar and log text for the background query.
        /// </summary>
        private const String WINDOW_NAME = "Parancsok";

        //public properties
        public List<String> ListKod
        {
            get { return _listKod; }

            // Raises PropertyChanged only when a different list reference is assigned; filling the
            // existing list in place would not notify the bindings.
            set
            {
                if (_listKod != value)
                {
                    _listKod = value;
                    OnPropertyChanged("ListKod");
                }
            }
        }
        public List<String> ListParameterek
        {
            get { return _listParameterek; }

            // Same reference check as ListKod; _lekerdezes assigns a fresh list here on the UI
            // thread.
            set
            {
                if (_listParameterek != value)
                {
                    _listParameterek = value;
                    OnPropertyChanged("ListParameterek");
                }
            }
        }

        //INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies bindings; the window is its own DataContext, so the XAML binds directly to
        /// these property names.
        /// </summary>
        protected void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(name)); }
        }

        //behívás
        private WindowDeviceCommand()
        {
            // The size values are set before InitSize runs and before InitializeComponent builds
            // the XAML content.
            DesiredWidth = 460;
            DesiredHeight = 425;
            InitSize();
            InitializeComponent();

            // The constructor runs on the UI thread, so this context is the one later callbacks
            // must post back to.
            _context = System.Threading.SynchronizationContext.Current;

            // Each handler removes itself when it runs, so each runs at most once for this window.
            Loaded += WindowDeviceCommand_Loaded;
            Closing += WindowDeviceCommand_Closing;
            Closed += WindowDeviceCommand_Closed;

            // Lets XAML bindings reach ListKod and ListParameterek on this instance.
            DataContext = this;

            // Both repositories get their own repository info from DataSources and are kept for
            // the window's lifetime.
            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoParancs = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
        }
        /// <summary>
        /// The list must contain at least one entry: listDI[0] on an empty list throws
        /// ArgumentOutOfRangeException. The command set and device type come from the first entry
        /// only, and uccs receives no device information in this mode.
        /// </summary>
        public WindowDeviceCommand(List<DeviceInformation> listDI, String header = "Összes Eszköz") : this()
        {
            _listDI = listDI;
            _deviceInformation = listDI[0];
            _eszkozTipus = listDI[0].DBDevice.EszkozTipus.Id;
            _isSingle = false;
            Title = String.Format("Eszköz funkciók - {0}", header);
            _init(Command.GetCommandList(listDI[0].DBDevice.EszkozTipus.Id));
        }
        /// <summary>
        /// Single mode also hands the device to uccs, which _startCommandStatus later starts.
        /// </summary>
        public WindowDeviceCommand(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            _eszkozTipus = di.DBDevice.EszkozTipus.Id;
            uccs.DeviceInformation = di;
            _isSingle = true;
            Title = String.Format("Eszköz funkciók - Eszköz: {0}", di.DBDevice.Nev);
            _init(Command.GetCommandList(di.DBDevice.EszkozTipus.Id));
        }

        //private methods
        private void _loadSettings()
        {
            // Fills the port box from the settings loaded in WindowDeviceCommand_Loaded.
            tbSzerverPort.Text = _settings.SzerverPort.ToString();
            
        }
        private void _saveSettings()
        {
            // TryParse leaves data at 0 when the text is not a valid integer, so an invalid port
            // box is saved as 0.
            int data = 0;
            Int32.TryParse(tbSzerverPort.Text, out data);
            _settings.SzerverPort = data;
        }
        /// <summary>
        /// Adds one auto-height row per command plus one final star row that takes the remaining
        /// space. For example, 3 commands give rows 0 to 2 sized to content and row 3 filling the
        /// rest. Column 0 holds the label or control panel and column 1 the send button.
        /// </summary>
        private void _init(List<DBParancs> listParancs)
        {
            // grid sorok 
            for (int i = 0; i < listParancs.Count; i++)
            {
                gFunkciok.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            }

            // utolsó sor
            gFunkciok.RowDefinitions.Add(new RowDefinition());

            int j = 0;
            foreach (DBParancs item in listParancs)
            {
                // Overwrites each command's device type with this window's type, which is what
                // b_Click later compares against ZonaVezerloDeviceType.ID.
                item.Eszkoz.EszkozTipus.Id = _deviceInformation.DBDevice.EszkozTipus.Id;

                // The boot loader row gets a firmware version combo next to its label; b_Click
                // reads its selection.
                if (item.Kod == Command.BOOT_LOADER)
                {
                    //# stack panel
                    StackPanel stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Horizontal;
                    stackPanel.SetValue(Grid.RowProperty, j);
                    gFunkciok.Children.Add(stackPanel);

                    Label lNev = new Label();
                    lNev.Content = item.Nev;
                    lNev.FontSize = 16;
                    stackPanel.Children.Add(lNev);

                    _cbFirmwareVersion = new ComboBox();
                    _cbFirmwareVersion.Margin = new Thickness(1);
                    _cbFirmwareVersion.VerticalContentAlignment = VerticalAlignment.Center;
                    _cbFirmwareVersion.Height = 20;
                    _cbFirmwareVersion.Width = 40;
                    _cbFirmwareVersion.IsEditable = false;
                    // When the device type has no entry in the dictionary the combo stays empty,
                    // and b_Click then rejects the send because nothing is selected.
                    if (DataSources.Instance.DictEszkozTipusSzoftverVerzio.ContainsKey(_eszkozTipus))
                        _cbFirmwareVersion.ItemsSource = DataSources.Instance.DictEszkozTipusSzoftverVerzio[_eszkozTipus];

                    stackPanel.Children.Add(_cbFirmwareVersion);
                }
                #region zona megjelenító

                else if (_deviceInformation.DBDevice.EszkozTipus.Id == ZonaVezerloDeviceType.ID && item.Kod == Command.SET_MERO_MODUL)
                {
                    // The measuring-module row for a ZonaVezerlo device lists the modules stored
                    // for this device, plus one extra entry built from the device's settings.
                    MeroModulRepository repoMeroModul = new MeroModulRepository(DataSources.Instance.CreateRepositoryInfo());
                    List<DBMeroModul> listMeroModul = repoMeroModul.MeroModulLekerdezesEszkozhoz(_deviceInformation.DBDevice.Id);

                    // The as cast yields null when the returned settings are not
                    // ZonaVezerloParameters, and then no extra entry is added.
                    ZonaVezerloParameters vezerloActParam = _repoBeallitasok.BeallitasokLekerdezes(_deviceInformation.DBDevice) as ZonaVezerloParameters;
                    if (vezerloActParam != null)
                    {
                        // UInt32.Parse throws if the stored KIJELZO_GYARI_SZAM text is not a
                        // decimal number within UInt32 range; nothing in _init catches it.
                        DBMeroModul mm = new DBMeroModul() { GyariSzam = UInt32.Parse(vezerloActParam[ZonaVezerloParameterName.KIJELZO_GYARI_SZAM].Value) };
                        listMeroModul.Add(mm);
                    }

                    //# stack panel
                    StackPanel stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Horizontal;
                    stackPanel.SetValue(Grid.RowProperty, j);
                    gFunkciok.Children.Add(stackPanel);

                    Label lNev = new Label();
                    lNev.Content = item.Nev;
                    lNev.FontSize = 16;
                    stackPanel.Children.Add(lNev);

                    _cbMeroModul = new ComboBox();
                    _cbMeroModul.Margin = new Thickness(1);
                    _cbMeroModul.VerticalContentAlignment = VerticalAlignment.Center;
                    _cbMeroModul.Height = 20;
                    _cbMeroModul.Width = 60;
                    _cbMeroModul.IsEditable = false;
                    // The combo shows each module's GyariSzam, and b_Click casts SelectedItem back
                    // to DBMeroModul to read it.
                    _cbMeroModul.DisplayMemberPath = "GyariSzam";
                    _cbMeroModul.ItemsSource = listMeroModul;
                    _cbMeroModul.ToolTip = "Mérő modul gyári száma";
                    stackPanel.Children.Add(_cbMeroModul);

                    _cbMeroModulInstanceId = new ComboBox();
                    _cbMeroModulInstanceId.Margin = new Thickness(1);
                    _cbMeroModulInstanceId.VerticalContentAlignment = VerticalAlignment.Center;
                    _cbMeroModulInstanceId.Height = 20;
                    _cbMeroModulInstanceId.Width = 40;
                    _cbMeroModulInstanceId.IsEditable = false;
                    // The instance id choices are 0, 1, 2 and 4. Index 0 is preselected, so
                    // b_Click can read SelectedItem here without a null check.
                    _cbMeroModulInstanceId.ItemsSource = new List<Int32>() { 0, 1, 2, 4 };
                    _cbMeroModulInstanceId.SelectedIndex = 0;
                    _cbMeroModulInstanceId.ToolTip = "Instance Id";
                    stackPanel.Children.Add(_cbMeroModulInstanceId);

                    // The Stop button carries the same command as the send button, so bStop_Click
                    // issues that code with an all-zero payload.
                    Button bStop = new Button()
                    {
                        ToolTip = "Stop",
                        Content = "Stop"
                    };
                    bStop.DataContext = item;
                    bStop.Click += bStop_Click;
                    stackPanel.Children.Add(bStop);
                }
                #endregion
                else
                {
                    // Every other command gets only a label in column 0 of its row.
                    Label lNev = new Label();
                    lNev.Content = item.Nev;
                    lNev.FontSize = 16;
                    lNev.SetValue(Grid.RowProperty, j);
                    gFunkciok.Children.Add(lNev);
                }


                // Every row, special or not, gets a send button in column 1 that routes to
                // b_Click.
                Button b = new Button() { Width = 40, ToolTip = "Küldés" };

                //## Image
                Image image = new Image
                {
                    Stretch = System.Windows.Media.Stretch.Fill,
                    Width = 36,
                    Height = 22,
                };
                // The image path is resolved against the main window's base URI, so
                // Application.Current.MainWindow must be set when this window is built.
                image.Source = new System.Windows.Media.Imaging.BitmapImage
                    (new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/WindowCommand/SendCommand.png"));

                b.Content = image;

                b.Margin = new Thickness(2);
                b.SetValue(Grid.RowProperty, j);
                b.SetValue(Grid.ColumnProperty, 1);
                // b_Click reads the command back from the button's DataContext.
                b.DataContext = item;
                b.Click += b_Click;
                gFunkciok.Children.Add(b);

                j++;
            }
        }
        /// <summary>
        /// Projects _listDI to its DBDevice entries; valid only in list mode, where _listDI is set.
        /// </summary>
        private List<DBDevice> _getListDBDevice()
        {
            List<DBDevice> list = new List<DBDevice>();
            foreach (DeviceInformation item in _listDI)
            {
                list.Add(item.DBDevice);
            }
            return list;
        }

        //event handlers
        private void bStop_Click(object sender, RoutedEventArgs e)
        {
            // The command comes from the Stop button's DataContext. The insert here is
            // synchronous, unlike the MentesAsync path in b_Click.
            Button btn = sender as Button;
            DBParancs dbP = btn.DataContext as DBParancs;

            try
            {
                // Twelve '0' characters, which is six zero bytes if read as hex pairs.
                String para = "000000000000";

                // single
                if (_isSingle)
                {
                    // Single mode stores the returned command as the active one before uccs is
                    // started to show its status.
                    DataSources.Instance.DBParancsAct = _repoParancs.InsertParancs(_deviceInformation.DBDevice, dbP.Kod, para, 0);
                    _startCommandStatus(dbP.Nev);
                }
                //multi
                else
                {
                    // List mode inserts one command per device and confirms with a message box
                    // instead of the status view.
                    _repoParancs.InsertParancsEszkozLista(_getListDBDevice(), dbP.Kod, para, 0);

                    MessageBoxWindow.Show(String.Format("{0} parancs kiadva!", dbP.Nev), Program.ProgramName + " - Információ",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Logged under the name "b_Click" together with the command name.
                Program.LogExceptionAndMessageBox(ex, "b_Click", String.Format("Hiba a {0} parancs kiadásakor!", dbP.Nev), null);
            }
        }
        /// <summary>
        /// Branches first on single or list mode, then on the command code: boot loader, the
        /// ZonaVezerlo measuring-module command, or any other command using its stored parameters.
        /// </summary>
        private void b_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DBParancs dbP = btn.DataContext as DBParancs;

            try
            {
                // single
                if (_isSingle)
                {
                    #region set software version
                    // The selected version is parsed as a Byte and written as two uppercase hex
                    // digits, for example 12 becomes "0C"; values above 255 make Byte.Parse throw
                    // into the catch below.
                    if (dbP.Kod == Command.BOOT_LOADER)
                    {
                        if (_cbFirmwareVersion.SelectedItem == null)
                        {
                            MessageBoxWindow.Show("Nincs szoftver verzió kiválasztva!", Program.ProgramName + " - Hiba",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // MentesAsync only queues the insert, so this box appears before the
                        // insert finishes; a failed insert is only logged by MentesCallbackMethod.
                        MentesAsync(_deviceInformation.DBDevice, dbP.Kod, Byte.Parse(_cbFirmwareVersion.SelectedItem.ToString()).ToString("X2"), 0);
                        MessageBoxWindow.Show("Szoftver verzió beállítva!", Program.ProgramName + " - Információ",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    #endregion

                    #region zona megjelenító
                    else if (dbP.Eszkoz.EszkozTipus.Id == ZonaVezerloDeviceType.ID && dbP.Kod == Command.SET_MERO_MODUL)
                    {
                        if (_cbMeroModul.SelectedItem == null)
                        {
                            MessageBoxWindow.Show("Nincs mérő modul kiválasztva!", Program.ProgramName + " - Hiba",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // The payload is the module's GyariSzam bytes in BitConverter order, then
                        // a status of "01", then the instance id as two hex digits. On
                        // little-endian hardware, GyariSzam 0x01020304 contributes bytes 04 03 02
                        // 01, and instance 4 contributes "04".
                        MentesAsync(_deviceInformation.DBDevice, dbP.Kod,
                            String.Format("{0}{1}{2}", Packets.GetHexStringFromByteArray(BitConverter.GetBytes((_cbMeroModul.SelectedItem as DBMeroModul).GyariSzam)),
                            "01", //status
                            Byte.Parse(_cbMeroModulInstanceId.SelectedItem.ToString()).ToString("X2")), //instance id
                            0);

                        // _actParancs is written only by MentesCallbackMethod once the queued
                        // insert completes.
                        DataSources.Instance.DBParancsAct = _actParancs;
                        _startCommandStatus(dbP.Nev);
                    }
                    #endregion

                    else
                    {
                        // Any other command is sent with the parameter hex string stored on the
                        // command itself.
                        MentesAsync(_deviceInformation.DBDevice, dbP.Kod, dbP.ParameterekString, 0);

                        DataSources.Instance.DBParancsAct = _actParancs;
                        _startCommandStatus(dbP.Nev);
                    }

                }
                // multi
                else
                {
                    #region set software version
                    // List mode mirrors the single branches but inserts for every device through
                    // MentesEszkozListaAsync and confirms with a message box.
                    if (dbP.Kod == Command.BOOT_LOADER)
                    {
                        if (_cbFirmwareVersion.SelectedItem == null)
                        {
                            MessageBoxWindow.Show("Nincs szoftver verzió kiválasztva!", Program.ProgramName + " - Hiba",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        MentesEszkozListaAsync(_getListDBDevice(), dbP.Kod, Byte.Parse(_cbFirmwareVersion.SelectedItem.ToString()).ToString("X2"), 0);
                        MessageBoxWindow.Show("Szoftver verzió beállítva!", Program.ProgramName + " - Információ",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    #endregion


                    #region zona megjelenító
                    else if (dbP.Eszkoz.EszkozTipus.Id == ZonaVezerloDeviceType.ID && dbP.Kod == Command.SET_MERO_MODUL)
                    {
                        // Same selection check as in single mode; the instance id combo always has
                        // a selection, so only the module combo is checked.
                        if (_cbMeroModul.SelectedItem == null)
                        {
                            MessageBoxWindow.Show("Nincs mérő modul kiválasztva!", Program.ProgramName + " - Hiba",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // Same payload layout as in single mode: serial bytes, status "01",
                        // instance id.
                        MentesEszkozListaAsync(_getListDBDevice(), dbP.Kod,
                            String.Format("{0}{1}{2}", Packets.GetHexStringFromByteArray(BitConverter.GetBytes((_cbMeroModul.SelectedItem as DBMeroModul).GyariSzam)),
                            "01",
                            Byte.Parse(_cbMeroModulInstanceId.SelectedItem.ToString()).ToString("X2")),
                            0);
                        MessageBoxWindow.Show(String.Format("{0} parancs kiadva!", dbP.Nev), Program.ProgramName + " - Információ",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    #endregion

                    else
                    {
                        // Uses the command's stored parameters for every device in the list.
                        MentesEszkozListaAsync(_getListDBDevice(), dbP.Kod, dbP.ParameterekString, 0);
                        MessageBoxWindow.Show(String.Format("{0} parancs kiadva!", dbP.Nev), Program.ProgramName + " - Információ",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the branches, including parse failures, is logged and shown
                // with the command name.
                Program.LogExceptionAndMessageBox(ex, "b_Click", String.Format("Hiba a {0} parancs kiadásakor!", dbP.Nev), null);
            }
        }

        //event handlers
        private void WindowDeviceCommand_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // Unsubscribing first keeps this setup to a single run.
                Loaded -= WindowDeviceCommand_Loaded;

                // Settings come from DBFelhasznaloBeallitasok and must be in place before
                // _loadSettings reads the port.
                _settings = DBFelhasznaloBeallitasok.SettingsWindowEszkozFunkcio;
                _loadSettings();

                // These are set through the fields, so no change notification fires; the later
                // assignment in _lekerdezes goes through the properties and notifies.
                _listKod = new List<string>();
                _listParameterek = new List<string>();

                // Returns at once; the codes and parameters arrive later through _lekerdezes.
                LekerdezesAsync();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "WindowDeviceCommand_Loaded",
                    "Hiba a funkció ablak megnyitásakor!", null);
                // A failure during setup closes the window, which still runs the Closed handler.
                Close();
            }
        }
        private void WindowDeviceCommand_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Returns focus to the owner window, if there is one, as this window closes.
            Closing -= WindowDeviceCommand_Closing;

            if (Owner != null)
                Owner.Focus();
        }
        private void WindowDeviceCommand_Closed(object sender, EventArgs e)
        {
            // The port is saved on close regardless of how the window was closed, and uccs is
            // stopped.
            _saveSettings();
            uccs.Stop();
            Closed -= WindowDeviceCommand_Closed;
        }
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Validation appends every problem to one message and shows them together, so the user
        /// sees all errors at once.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String message = "";

                String parameterek = cbParameterek.Text;
                Int32 kodInt = 0;

                // The code is read as hex, for example "1A" gives 26.
                if (String.IsNullOrEmpty(cbKod.Text))
                    message += "A kód mező nem lehet üres!\n";
                else if (!Int32.TryParse(cbKod.Text, NumberStyles.HexNumber, null, out kodInt))
                    message += " A kód mezőbe hex formátumú max 4 byte-os számot kell írni! (00 - FF)";

                Byte cim = 0;
                // The address is optional and defaults to 0; when given it must be one hex byte,
                // for example "FF" gives 255.
                if (!String.IsNullOrEmpty(tbCim.Text))
                    if (!Byte.TryParse(tbCim.Text, NumberStyles.HexNumber, null, out cim))
                        message += " A cím mezőbe hex formátumú 1 byte-os számot kell írni! (00 - FF)";

                if (!String.IsNullOrEmpty(parameterek))
                {
                    // In hex mode the text is only checked: an empty byte array from
                    // GetByteArrayFromHexText is treated as invalid, and the text itself is stored
                    // as typed.
                    if (rbHexString.IsChecked == true)
                    {
                        byte[] p = Packets.GetByteArrayFromHexText(parameterek);
                        if (p.Length == 0)
                            message += " Ha a HexString tipus van kiválasztva, akkor a paraméterek mezőbe hex formátumú számokat kell írni! (pl: 10 FF 12)";
                    }
                    else
                    {
                        // In text mode the string, with an optional trailing '\0', is converted to
                        // bytes and then to hex text, so the repository receives hex in both
                        // modes.
                        if (cbParameterek.Text.Length > 1000)
                            message += " A paraméterek hossza nem lehet nagyobb mint 1000 karakter!";
                        else
                        {
                            if (cbLezaroNulla.IsChecked == true)
                                parameterek += '\0';

                            byte[] p = Packets.GetBytesFromString(parameterek);
                            parameterek = Packets.GetHexStringFromByteArray(p);
                        }
                    }
                }
                // Nothing is inserted while any validation message is pending.
                if (!String.IsNullOrEmpty(message))
                {
                    MessageBoxWindow.Show(message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // single
                if (_isSingle)
                {
                    // The (uint) cast is unchecked, so a hex code such as "FFFFFFFF", which parses
                    // to -1, is stored as 4294967295.
                    DataSources.Instance.DBParancsAct = _repoParancs.InsertParancs(_deviceInformation.DBDevice, (uint)kodInt, parameterek, cim);
                    // The true flag is passed to uccs.Start only from this handler and from
                    // bOKRouter_Click.
                    _startCommandStatus("Tetszőleges parancs", true);

                }
                // multi
                else
                {
                    // List mode inserts synchronously for every device and confirms with a message
                    // box.
                    _repoParancs.InsertParancsEszkozLista(_getListDBDevice(), (uint)kodInt, parameterek, cim);

                    MessageBoxWindow.Show("Tetszőleges parancs kiadva!", Program.ProgramName + " - Információ",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba a parancs kiadásakor!", null);
            }
        }
        /// <summary>
        /// Builds a RouterUtaniEszkozPacket from the three numeric boxes and sends its bytes as hex
        /// text with address 0.
        /// </summary>
        private void bOKRouter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String para = "";
                Byte cim = 0;

                RouterUtaniEszkozPacket ruep = new RouterUtaniEszkozPacket();
                ruep.EszkozTipus = (UInt16)nbEszkozTipus.Value;
                ruep.GyariSzam = (UInt32)nbGyariSzam.Value;
                ruep.SzoftverVerzio = (Byte)nbSzoftverVerzio.Value;

                // ToBytes serialises the packet, and the hex string of those bytes becomes the
                // command parameter.
                para = Packets.GetHexStringFromByteArray(ruep.ToBytes());

                // single
                if (_isSingle)
                {
                    // Uses the fixed ROUTER_UTANI_SZOFTVERFRISSITES code rather than a code from
                    // the grid.
                    DataSources.Instance.DBParancsAct = _repoParancs.InsertParancs(_deviceInformation.DBDevice, Command.ROUTER_UTANI_SZOFTVERFRISSITES, para, cim);
                    _startCommandStatus("Tetszőleges parancs", true);

                }
                // multi
                else
                {
                    _repoParancs.InsertParancsEszkozLista(_getListDBDevice(), Command.ROUTER_UTANI_SZOFTVERFRISSITES, para, cim);
                    MessageBoxWindow.Show("Parancs kiadva!", Program.ProgramName + " - Információ",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOKRouter_Click", "Hiba a parancs kiadásakor!", null);
            }
        }

        /// <summary>
        /// This handler and the next two do the same thing: restore the function tabs and close the
        /// window, after which Closed stops uccs and saves settings.
        /// </summary>
        private void bBackground_Event(object sender, RoutedEventArgs e)
        {
            _stopCommandStatus();
            Close();
        }
        private void bOk_Event(object sender, RoutedEventArgs e)
        {
            _stopCommandStatus();
            Close();
        }
        private void bCancel_Event(object sender, RoutedEventArgs e)
        {
            _stopCommandStatus();
            Close();
        }
        /// <summary>
        /// Starts uccs for the named command, then hides the function tabs so that only the status
        /// view is visible.
        /// </summary>
        private void _startCommandStatus(String parancs, Boolean isValasz = false)
        {
            uccs.Start(parancs, isValasz);

            tcFunctions.Visibility = System.Windows.Visibility.Hidden;
            uccs.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Undoes _startCommandStatus by swapping visibility back; uccs is stopped only in the
        /// Closed handler.
        /// </summary>
        private void _stopCommandStatus()
        {
            uccs.Visibility = System.Windows.Visibility.Hidden;
            tcFunctions.Visibility = System.Windows.Visibility.Visible;
        }

        #region LekerdezesAsync

        /// <summary>
        /// Matches _lekerdezes, which takes no arguments and returns nothing.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();

        /// <summary>
        /// BeginInvoke runs _lekerdezes on a thread-pool thread. The delegate is passed as state so
        /// the callback can call EndInvoke on it. The progress bar is closed by the callback.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate d = _lekerdezes;
            d.BeginInvoke(LekerdezesCallbackMethod, d);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", WINDOW_NAME), 100);
        }
        /// <summary>
        /// Runs on the worker thread after _lekerdezes ends. Send blocks that thread until the UI
        /// thread has run the callback. EndInvoke rethrows any exception from _lekerdezes, which is
        /// logged here rather than shown.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback wpfCallBack = delegate(Object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate d = (AsyncLekerdezesDelegate)iar.AsyncState;
                    d.EndInvoke(iar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(wpfCallBack, ar);
        }
        /// <summary>
        /// Both queries run on the worker thread; the results are then assigned through the
        /// properties on the UI thread, because the bindings observe them.
        /// </summary>
        private void _lekerdezes()
        {
            List<String> listKod = _repoParancs.ParancsKodLekerdezes();
            List<String> listParameterek = _repoParancs.ParancsParameterLekerdezes();

            SendOrPostCallback wpfCallBack = delegate(Object o)
            {
                try
                {
                    ListKod = listKod;
                    ListParameterek = listParameterek;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };
            // Send blocks until the assignment has run on the UI thread, so the lists are set
            // before LekerdezesCallbackMethod closes the progress bar.
            _context.Send(wpfCallBack, null);
        }
        #endregion

        #region MentesAsync

        /// <summary>
        /// Signature matches ParancsRepository.InsertParancs, so the insert can be run through
        /// BeginInvoke and its DBParancs result collected.
        /// </summary>
        public delegate DBParancs AsyncMentesDelegate(DBDevice eszkoz, UInt32 kod, String parameterek, Byte cim);

        /// <summary>
        /// Queues the insert on a thread-pool thread and returns immediately; the result reaches
        /// _actParancs only in MentesCallbackMethod.
        /// </summary>
        private void MentesAsync(DBDevice eszkoz, UInt32 kod, String parameterek, Byte cim)
        {
            AsyncMentesDelegate d = _repoParancs.InsertParancs;
            d.BeginInvoke(eszkoz, kod, parameterek, cim, MentesCallbackMethod, d);
            Program.ShowProgressBar(String.Format("Parancs kiadása..."), 100);
        }
        /// <summary>
        /// EndInvoke returns the inserted DBParancs, or rethrows the insert's exception, which is
        /// logged while _actParancs keeps its previous value.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback wpfCallBack = delegate(Object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncMentesDelegate d = (AsyncMentesDelegate)iar.AsyncState;
                    _actParancs = d.EndInvoke(iar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "MentesCallbackMethod", "Hiba a parancs kiadásakor!");
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(wpfCallBack, ar);
        }
        #endregion

        #region MentesEszkozListaAsync

        /// <summary>
        /// Matches InsertParancsEszkozLista, which returns nothing, so its callback only collects
        /// errors.
        /// </summary>
        public delegate void AsyncMentesEszkozListaDelegate(List<DBDevice> eszkozLista, UInt32 kod, String parameterek, Byte cim);

        /// <summary>
        /// Same pattern as MentesAsync, but for the whole device list.
        /// </summary>
        private void MentesEszkozListaAsync(List<DBDevice> eszkozLista, UInt32 kod, String parameterek, Byte cim)
        {
            AsyncMentesEszkozListaDelegate d = _repoParancs.InsertParancsEszkozLista;
            d.BeginInvoke(eszkozLista, kod, parameterek, cim, MentesEszkozListaCallbackMethod, d);
            Program.ShowProgressBar(String.Format("Parancs kiadása..."), 100);
        }
        /// <summary>
        /// Only completes the call and closes the progress bar; insert errors are logged, not
        /// shown.
        /// </summary>
        private void MentesEszkozListaCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback wpfCallBack = delegate(Object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncMentesEszkozListaDelegate d = (AsyncMentesEszkozListaDelegate)iar.AsyncState;
                    d.EndInvoke(iar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "MentesEszkozListaCallbackMethod", "Hiba a parancs kiadásakor!");
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(wpfCallBack, ar);
        }
        #endregion
        /// <summary>
        /// The command is built locally rather than taken from a button, so the catch block can
        /// still read dbP.Nev.
        /// </summary>
        void bAtkuldesMasikSzerverre_Click(object sender, RoutedEventArgs e)
        {
            
            DBParancs dbP = new DBParancs();

            try
            {
                // An empty port box is rejected before parsing.
                if (String.IsNullOrEmpty(tbSzerverPort.Text))
                {
                    Program.ShowWarningMessageBox("Nincs megadva Port!", "Figyelmeztetés");
                    return;
                }

                Int32 port = 0;
                UInt16 portDB;
                // UInt16 parsing limits the port to 0 through 65535.
                if (!UInt16.TryParse(tbSzerverPort.Text, out portDB))
                {
                    Program.ShowWarningMessageBox("A portnak egész számnak kell lennie!", "Figyelmeztetés");
                    return;
                }
                // Widening to Int32 makes BitConverter.GetBytes produce four bytes. For example,
                // port 8080 (0x1F90) becomes 90 1F 00 00 on little-endian hardware.
                port = portDB;

                dbP.Kod = Command.ATKULDES_MASIK_SZERVERRE;
                // The display name comes from Command.GetName for this code and is used in the
                // status view and messages.
                dbP.Nev = Command.GetName(dbP.Kod);
                dbP.ParameterekString = Packets.GetHexStringFromByteArray(BitConverter.GetBytes(port));


                // single
                if (_isSingle)
                {
                    // Same single-mode flow as b_Click: a queued insert, then the active command
                    // is taken from _actParancs.
                    MentesAsync(_deviceInformation.DBDevice, dbP.Kod, dbP.ParameterekString, 0);

                    DataSources.Instance.DBParancsAct = _actParancs;
                    _startCommandStatus(dbP.Nev);
                }
                // multi
                else
                {
                    // List mode queues the insert for every device and confirms at once.
                    MentesEszkozListaAsync(_getListDBDevice(), dbP.Kod, dbP.ParameterekString, 0);
                    MessageBoxWindow.Show(String.Format("{0} parancs kiadva!", dbP.Nev), Program.ProgramName + " - Információ",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "b_Click", String.Format("Hiba a {0} parancs kiadásakor!", dbP.Nev), null);
            }
        }
    }
}
