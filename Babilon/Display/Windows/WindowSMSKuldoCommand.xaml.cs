/*
 * A dialog for composing a command for a chosen device and queuing it, as an SMS, through the SMS
 * sender device passed to the constructor. Choosing a device fills in its phone number, loads its
 * settings and the command list for its device type. Choosing a command writes that command's SMS
 * text into tbUzenet and decides whether a parameter chooser and value editor appear. Each edit of
 * the chosen parameter rebuilds the message from the first six characters, the parameter's index
 * and its value bytes; the APN and port combos overwrite the message with their own hex text. The
 * OK button checks the inputs, packs target device id, phone number and message into a packet,
 * stores it as an SMS_KULDES command for the sender device, and switches the window to the status
 * panel.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;
using TalsaTix.Communications;
using System.Reflection;
using System.ServiceModel;
using TalsaTix.DatabaseManager;
using TalsaTix.Devices;
using TalsaTix.WPF.Controls;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowSMSKuldoCommand.xaml
    /// </summary>
    public partial class WindowSMSKuldoCommand : MyScaleWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Settings of the chosen device, replaced through the Parameters property each time a
        /// device is picked.
        /// </summary>
        IParameters _parameters = null;
        /// <summary>
        /// Commands offered for the chosen device's type, replaced through ListCommands on each
        /// device pick.
        /// </summary>
        List<DBParancs> _listCommands = null;
        DeviceInformation _deviceInformation = null;
        /// <summary>
        /// The parameter whose ValueChangedEvent is currently subscribed; at most one is subscribed
        /// at a time.
        /// </summary>
        AParameter _actualParameter = null;
        /// <summary>
        /// Last device picked, kept so the next pick can compare device types.
        /// </summary>
        DBDevice _actualDevice = null;
        /// <summary>
        /// Command currently chosen; its Kod decides whether value bytes are added to the message.
        /// </summary>
        DBParancs _selectedCommand = null;
        /// <summary>
        /// Repository used to query the settings of each picked device.
        /// </summary>
        BeallitasokRepository _repoBeallitasok;

        /// <summary>
        /// Stores the sender device, hooks Loaded and Closing, and creates the settings repository;
        /// the device list itself is only filled once the window has loaded.
        /// </summary>
        public WindowSMSKuldoCommand(DeviceInformation di)
          : base()
        {
            DesiredWidth = 520;
            DesiredHeight = 440;
            InitSize();
            InitializeComponent();
            _deviceInformation = di;
            // The status panel follows this SMS sender, which the command goes to.
            uccs.DeviceInformation = di;
            Loaded += WindowSMSKuldoCommand_Loaded;
            Closing += WindowSMSKuldoCommand_Closing;
            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Delegates all setup to the single-argument constructor.
        /// </summary>
        public WindowSMSKuldoCommand(DeviceInformation di, IParameters parameters, ParametersPC parametersPC = null)
          : this(di)
        {
        }

        /// <summary>
        /// Unhooks itself and gives keyboard focus back to the owner window, if there is one.
        /// </summary>
        private void WindowSMSKuldoCommand_Closing(object sender, CancelEventArgs e)
        {
            Closing -= WindowSMSKuldoCommand_Closing;
            if (Owner != null) Owner.Focus();
        }

        private void WindowSMSKuldoCommand_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unhooking first means the device list is loaded only on the first Loaded event.
                Loaded -= WindowSMSKuldoCommand_Loaded;
                // The SMS goes to the phone number of the chosen device: the user's own devices with GSM.
                cbEszkoz.ItemsSource = DataSources.Instance.GetIGSMSajatEszkozok();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a beállítások betöltésekor!");
            }
        }

        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given property name; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The setter notifies only when a different object is assigned, so assigning the same
        /// reference again raises no event.
        /// </summary>
        public IParameters Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                if (value != _parameters)
                {
                    _parameters = value;
                    OnPropertyChanged("Parameters");
                }
            }
        }

        /// <summary>
        /// Same rule as Parameters: only a new list reference raises PropertyChanged.
        /// </summary>
        public List<DBParancs> ListCommands
        {
            get
            {
                return _listCommands;
            }
            set
            {
                if (value != _listCommands)
                {
                    _listCommands = value;
                    OnPropertyChanged("ListCommands");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds one editor control for ap, places it in column 1 of gParameterErtek at row count,
        /// and binds it two-way to ap.Value. Returns false and adds nothing for an invisible
        /// parameter; an unlisted VisualType adds nothing but still returns true.
        /// </summary>
        private bool _addParameter(AParameter ap, int count = 0)
        {
            if (!ap.IsVisible) return false;
            switch (ap.VisualType)
            {
                case VisualType.TextBox:
                    TextBox tb = new TextBox();
                    tb.Width = 400;
                    tb.Margin = new Thickness(1);
                    tb.SetValue(Grid.RowProperty, count);
                    tb.SetValue(Grid.ColumnProperty, 1);
                    Binding bTB1 = new Binding("Value");
                    // Writing back on every keystroke makes each typed character raise the
                    // parameter's change and refresh the message at once.
                    bTB1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    bTB1.Source = ap;
                    tb.SetBinding(TextBox.TextProperty, bTB1);
                    gParameterErtek.Children.Add(tb);
                    if (!String.IsNullOrEmpty(ap.ToolTip)) tb.ToolTip = ap.ToolTip;
                    // ShowDuration is in milliseconds, so tooltips stay up for 30 seconds.
                    tb.SetValue(ToolTipService.ShowDurationProperty, 30 * 1000);
                    tb.IsEnabled = ap.IsEditable;
                    break;

                case VisualType.NumBox:
                    NumBox nb = new NumBox();
                    nb.Min = 0;
                    nb.Width = 400;
                    nb.Margin = new Thickness(1);
                    nb.SetValue(Grid.RowProperty, count);
                    nb.SetValue(Grid.ColumnProperty, 1);
                    // Upper bounds by type, e.g. 255 for Byte and 65535 for UInt16, with 1000 for
                    // other types.
                    if (ap is ParameterNumber)
                        switch (((ParameterNumber)ap).ParameterType)
                        {
                            case ParameterType.Byte: nb.Max = byte.MaxValue; break;
                            case ParameterType.UInt16: nb.Max = ushort.MaxValue; break;
                            case ParameterType.UInt32: nb.Max = uint.MaxValue; break;
                            default: nb.Max = 1000; break;
                        }
                    Binding b4 = new Binding("Value");
                    b4.Source = ap;
                    nb.SetBinding(NumBox.ValueProperty, b4);
                    gParameterErtek.Children.Add(nb);
                    // These lines run after the type-based bounds, so the parameter's own MaxValue
                    // and MinValue are the limits that end up on the box and in its tooltip.
                    nb.Max = ((ParameterNumber)ap).MaxValue;
                    nb.Min = ((ParameterNumber)ap).MinValue;
                    if (!String.IsNullOrEmpty(ap.ToolTip))
                        nb.ToolTip = String.Format("{0} (Min: {1}, Max: {2})", ap.ToolTip, nb.Min, nb.Max);
                    else
                        nb.ToolTip = String.Format("(Min: {0}, Max: {1})", nb.Min, nb.Max);

                    nb.SetValue(ToolTipService.ShowDurationProperty, 30 * 1000);
                    nb.IsEnabled = ap.IsEditable;
                    break;
                case VisualType.ComboBox:
                    ComboBox cb = new ComboBox();
                    cb.Margin = new Thickness(1);
                    cb.SetValue(Grid.RowProperty, count);
                    cb.SetValue(Grid.ColumnProperty, 1);
                    cb.VerticalContentAlignment = VerticalAlignment.Center;
                    foreach (string s in ap.ComboBoxItems)
                    {
                        cb.Items.Add(s);
                    }
                    Binding b3 = new Binding("Value");
                    b3.Source = ap;
                    // The combo's selected index, not its text, is written into Value, so the
                    // parameter holds the position of the chosen item.
                    cb.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, b3);
                    gParameterErtek.Children.Add(cb);
                    if (!String.IsNullOrEmpty(ap.ToolTip)) cb.ToolTip = ap.ToolTip;
                    cb.SetValue(ToolTipService.ShowDurationProperty, 30 * 1000);
                    cb.IsEnabled = ap.IsEditable;
                    break;
                case VisualType.CheckBox:
                    CheckBox cbx = new CheckBox();
                    cbx.VerticalAlignment = VerticalAlignment.Center;
                    cbx.Margin = new Thickness(1);
                    cbx.SetValue(Grid.RowProperty, count);
                    cbx.SetValue(Grid.ColumnProperty, 1);
                    Binding b5 = new Binding("Value");
                    b5.Source = ap;
                    // The check box state goes through ConverterLongToBoolean rather than binding
                    // the value directly.
                    b5.Converter = new TalsaTix.WPF.Converters.ConverterLongToBoolean();
                    cbx.SetBinding(CheckBox.IsCheckedProperty, b5);
                    gParameterErtek.Children.Add(cbx);
                    if (!String.IsNullOrEmpty(ap.ToolTip)) cbx.ToolTip = ap.ToolTip;
                    cbx.SetValue(ToolTipService.ShowDurationProperty, 30 * 1000);
                    cbx.IsEnabled = ap.IsEditable;
                    break;
            }
            return true;
        }

        #endregion

        #region Event handler
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string hibaUzenet = "";
                // Checks run in order and only the first failing one is reported: device, then
                // phone number, then message text.
                if (cbEszkoz.SelectedItem as DBDevice == null)
                    hibaUzenet = "Kérem válasszon eszközt!";
                else if (String.IsNullOrEmpty(tbTelefonszam.Text))
                    hibaUzenet = "A kiválasztott eszköznek nincs megadva telefonszám!";
                else if (String.IsNullOrEmpty(tbUzenet.Text))
                    hibaUzenet = "Nincs megadva üzenet!";

                if (!String.IsNullOrEmpty(hibaUzenet))
                {
                    Program.ShowWarningMessageBox(hibaUzenet, "Figyelmeztetés");
                    return;
                }

                // The target device's id, phone number and the typed message become the payload of
                // the SMS send packet.
                uint eszkozId = (cbEszkoz.SelectedItem as DBDevice).Id;
                string telefonszam = tbTelefonszam.Text;
                string uzenet = tbUzenet.Text;

                TalsaTix.Devices.SMSKuldo.SendSMSEszkozPacket packet = new TalsaTix.Devices.SMSKuldo.SendSMSEszkozPacket();
                packet.EszkozId = eszkozId;
                packet.Telefonszam = telefonszam;
                packet.Uzenet = uzenet;

                // The command is addressed to the SMS sender from the constructor, not to the
                // picked device; the payload travels as a hex string of the packet bytes, and the
                // inserted command is kept on the shared DataSources instance.
                DataSources.Instance.DBParancsAct = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo())
                    .InsertParancs(_deviceInformation.DBDevice, Command.SMS_KULDES, Packets.GetHexStringFromByteArray(packet.ToBytes()));

                // Hides the input grid and starts the status panel for the stored command, with
                // the reply flag set.
                _startCommandStatus("Parancs küldése", true);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba az sms parancs kiadásakor!");
                // Any failure while building or storing the command closes the dialog after the
                // message box.
                Close();
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void cbEszkoz_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MyComboBox cb = (MyComboBox)sender;
                DBDevice b = (DBDevice)cb.SelectedItem;
                int parancsIndex = -1;
                int parameterIndex = -1;
                // On the very first pick there is no earlier device, so both saved indices stay -1
                // and nothing is restored.
                if (_actualDevice != null)
                {
                    // A different device type has a different command set, so choices and message
                    // text are cleared; for the same type the current indices are saved to be put
                    // back after the lists are replaced.
                    if (b.EszkozTipus.Id != _actualDevice.EszkozTipus.Id)
                    {
                        cbParameter.SelectedIndex = -1;
                        cbParancs.SelectedIndex = -1;
                        tbUzenet.Text = "";
                    }
                    else
                    {
                        parancsIndex = cbParancs.SelectedIndex;
                        parameterIndex = cbParameter.SelectedIndex;
                    }
                }
                _actualDevice = b;
                tbTelefonszam.Text = b.Telefonszam;
                // Replacing Parameters and ListCommands raises PropertyChanged for both lists.
                Parameters = _repoBeallitasok.BeallitasokLekerdezes(b);
                ListCommands = TalsaTix.Devices.Command.GetCommandListForSMSSender(b.EszkozTipus.Id);

                // Restores the saved choices only when the new device has the same type as the
                // previous one.
                if (parancsIndex > -1) cbParancs.SelectedIndex = parancsIndex;
                if (parameterIndex > -1) cbParameter.SelectedIndex = parameterIndex;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba az eszköz kiválasztásakor!");
            }
        }

        private void cbParameter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MyComboBox cb = (MyComboBox)sender;

                // Unsubscribing the old parameter stops it from rewriting the message after
                // another one is chosen.
                if (_actualParameter != null)
                {
                    _actualParameter.ValueChangedEvent -= _actualParameter_ValueChangedEvent;
                    _actualParameter = null;
                }
                // The value grid holds only the editor of the current parameter, so it is emptied
                // before a new one is added.
                gParameterErtek.Children.Clear();
                if (cb.SelectedItem is AParameter)
                {
                    _actualParameter = cb.SelectedItem as AParameter;
                    _actualParameter.ValueChangedEvent += _actualParameter_ValueChangedEvent;
                    _addParameter(_actualParameter, 0);
                    // Called once by hand so the message shows the new parameter's index and value
                    // without waiting for an edit.
                    _actualParameter_ValueChangedEvent(_actualParameter);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a paraméter kiválasztásakor!");
            }
        }


        private void _actualParameter_ValueChangedEvent(object sender)
        {
            try
            {
                AParameter ap = sender as AParameter;
                // Keeps only the first six characters of the message, the start put there from the
                // command's SMS text; if the message is shorter, Substring throws and the catch
                // below logs it.
                string s = tbUzenet.Text.Substring(0, 6);
                tbUzenet.Text = s;
                // The parameter's device index is added as two hex digits, e.g. index 5 adds "05".
                tbUzenet.Text += ap.IndexOnDevice.ToString("X2");
                // Only for SET_SETTING is the value appended; other commands send just the prefix
                // and the index.
                if (_selectedCommand.Kod == Command.SET_SETTING)
                {
                    // String parameters are sent as their encoded bytes in hex, requested with one
                    // byte more than the string length.
                    if (ap is ParameterString)
                        tbUzenet.Text += Packets.GetHexStringFromByteArray(Packets.GetBytesEncoding1250(ap.Value, ap.Value.Length + 1));
                    else
                    {
                        ParameterNumber pn = ap as ParameterNumber;
                        long val = pn.GetValue();
                        // Starts with all eight bytes of the long; the switch narrows this to the
                        // width of the parameter type, and types not listed keep the eight bytes.
                        byte[] b = BitConverter.GetBytes(val);
                        // Byte order is that of BitConverter; on a little-endian machine a UInt16
                        // value of 300 (0x012C) gives bytes 2C 01 and appends "2C01".
                        switch (pn.ParameterType)
                        {
                            case ParameterType.Byte:
                            case ParameterType.SByte: b = new byte[] { (byte)val }; break;
                            case ParameterType.Int16: b = BitConverter.GetBytes((Int16)val); break;
                            case ParameterType.Int32: b = BitConverter.GetBytes((Int32)val); break;
                            case ParameterType.Int64: b = BitConverter.GetBytes(val); break;
                            case ParameterType.UInt16: b = BitConverter.GetBytes((UInt16)val); break;
                            case ParameterType.UInt32: b = BitConverter.GetBytes((UInt32)val); break;
                        }
                        string s1 = "";
                        foreach (byte bb in b)
                            s1 += bb.ToString("X2");
                        tbUzenet.Text += s1;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba az üzenet frissítésekor!");
            }
        }

        private void cbParancs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MyComboBox cb = (MyComboBox)sender;
                var parancs = (cb.SelectedItem as DBParancs);
                var eszkoz = (cbEszkoz.SelectedItem as DBDevice);
                // Stored before the null check, so clearing the command combo also clears
                // _selectedCommand.
                _selectedCommand = parancs;
                if (parancs != null && eszkoz != null)
                {
                    // Looks up the code of this command for the device's type; that code picks
                    // which parameter controls are shown.
                    byte pk = TalsaTix.Devices.Command.GetCommand(parancs.Kod, eszkoz.EszkozTipus.Id);
                    // Replaces the whole message with the command's SMS text, dropping any earlier
                    // parameter bytes.
                    tbUzenet.Text = parancs.SMSParancs;
                        // Code 64 shows both the parameter chooser and the value editor, code 66
                        // only the chooser, and any other code hides both.
                        if (pk == 64)
                        {
                            lParameter.Visibility = Visibility.Visible;
                            cbParameter.Visibility = Visibility.Visible;
                            lParameterErtek.Visibility = Visibility.Visible;
                            gParameterErtek.Visibility = Visibility.Visible;
                            // Rebuilds the editor and the message for the parameter already
                            // chosen, since the command text has just overwritten the message.
                            cbParameter_SelectionChanged(cbParameter, null);
                        }
                        else if (pk == 66)
                        {
                            lParameter.Visibility = Visibility.Visible;
                            cbParameter.Visibility = Visibility.Visible;
                            lParameterErtek.Visibility = Visibility.Collapsed;
                            gParameterErtek.Visibility = Visibility.Collapsed;
                            cbParameter_SelectionChanged(cbParameter, null);
                        }
                        else
                        {
                            lParameter.Visibility = Visibility.Collapsed;
                            cbParameter.Visibility = Visibility.Collapsed;
                            lParameterErtek.Visibility = Visibility.Collapsed;
                            gParameterErtek.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a parancs kiválasztásakor!");
            }
        }

        /// <summary>
        /// Writes the fixed "40FF0104" prefix followed by the hex of the chosen APN text, requested
        /// with one byte more than its length.
        /// </summary>
        private void cbAPN_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MyComboBox cb = (MyComboBox)sender;
                var item = cb.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    tbUzenet.Text = String.Format("40FF0104");
                    tbUzenet.Text += Packets.GetHexStringFromByteArray(Packets.GetBytesEncoding1250(item.Content.ToString(), item.Content.ToString().Length + 1));
                }

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba az apn kiválasztásakor kiválasztásakor!");
            }
        }

        /// <summary>
        /// Same message as a chosen APN, but built from whatever text is typed, on every change,
        /// including empty text.
        /// </summary>
        private void cbAPN_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs args)
        {
            try
            {
                MyComboBox cb = (MyComboBox)sender;
                {
                    tbUzenet.Text = String.Format("40FF0104");
                    tbUzenet.Text += Packets.GetHexStringFromByteArray(Packets.GetBytesEncoding1250(cb.Text.ToString(), cb.Text.ToString().Length + 1));
                }

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba az APN megadásakor!");
            }
        }

        /// <summary>
        /// Writes the fixed "40FF0102" prefix plus the port as two bytes; on a little-endian
        /// machine port 8080 (0x1F90) gives "40FF0102901F". Parse throws on non-numeric content,
        /// and the catch reports it.
        /// </summary>
        private void cbPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MyComboBox cb = (MyComboBox)sender;
                var item = cb.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    tbUzenet.Text = String.Format("40FF0102");
                    byte[] b = BitConverter.GetBytes(ushort.Parse(item.Content.ToString()));
                    string s = "";
                    foreach (byte bb in b)
                        s += bb.ToString("X2");
                    tbUzenet.Text += s;
                }

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a port kiválasztásakor!");
            }
        }
        private void cbPort_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs args)
        {
            try
            {
                MyComboBox cb = (MyComboBox)sender;
                UInt16 val = 0;
                // Text that is not a number from 0 to 65535 is ignored, leaving the previous
                // message in place.
                if (UInt16.TryParse(cb.Text.ToString(), out val))
                {
                    tbUzenet.Text = String.Format("40FF0102");
                    byte[] b = BitConverter.GetBytes(val);
                    string s = "";
                    foreach (byte bb in b)
                        s += bb.ToString("X2");
                    tbUzenet.Text += s;
                }

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, MethodInfo.GetCurrentMethod().Name, "Hiba a port megadásakor!");
            }
        }

        /// <summary>
        /// This handler and the two below all do the same thing: switch back from the status panel
        /// to the input grid and close the window.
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

        #endregion

        #region Command

        /// <summary>
        /// Starts the status panel with the given label and reply flag, then shows it in place of
        /// the main grid.
        /// </summary>
        private void _startCommandStatus(string parancs, bool isValasz = false)
        {
            uccs.Start(parancs, isValasz);
            gMain.Visibility = Visibility.Hidden;
            uccs.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Only swaps the visibility back; nothing is sent to the status panel to stop it.
        /// </summary>
        private void _stopCommandStatus()
        {
            uccs.Visibility = Visibility.Hidden;
            gMain.Visibility = Visibility.Visible;
        }

        #endregion
    }
}
