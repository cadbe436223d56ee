/*
 * Lets the user pick a connected device by name and send it ID or status queries or a raw hex
 * command, then logs the outgoing bytes and the device's answers in a read-only text box. The
 * device list comes from the parent FormSzerver's DeviceDictionary. The form subscribes to
 * AnswerReceived on the selected device only, and unsubscribes on every change of selection, on
 * disconnect and on close. Answers are marshalled to the captured SynchronizationContext before
 * they touch any control. Only packets whose Sender is this form are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using System.Threading;

using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.Log;

namespace Babilon.Szerver
{
    public partial class CommunicationForm : Form
    {
        #region Konstansok

        /// <summary>
        /// Maximálisan kiírt sorszám
        /// </summary>
        private const int MaxLineCount = 1000;

        #endregion

        #region Változók

        /// <summary>
        /// Source of DeviceDictionary, which every device lookup reads; the parameterless
        /// constructor leaves it null, so device handling needs the FormSzerver constructor.
        /// </summary>
        private FormSzerver _Parent;

        /// <summary>
        /// Device currently subscribed to; null means no device is selected, and every command
        /// button checks this first.
        /// </summary>
        private ProjectDevice _ChoosedDevice;

        /// <summary>
        /// Context that answer handling is posted to, so the text box is only written on the thread
        /// that built the form.
        /// </summary>
        private SynchronizationContext _Context;

        #endregion

        #region Konstruktorok

        public CommunicationForm()
        {
            InitializeComponent();

            // Read after InitializeComponent, once the form's controls exist on the current
            // thread.
            _Context = SynchronizationContext.Current;
            // Closing must drop the AnswerReceived subscription, otherwise the device would keep
            // posting answers to a closed form.
            FormClosed += CommunicationForm_FormClosed;
        }


        public CommunicationForm(FormSzerver parent) : this()
        {
            _Parent = parent;
        }
        #endregion

        #region Metódusok

        /// <summary>
        /// Esemény feliratkozás törlése
        /// </summary>
        /// <param name="sender">CommunicationForm</param>
        /// <param name="e">FormClosedEventArgs</param>
        private void CommunicationForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unsubscribes from the selected device, if one is set.
            WriteOffEvent();
        }

        /// <summary>
        /// Eszköz kommunikációs hiba
        /// </summary>
        /// <param name="name">Eszköz neve</param>
        public void DeviceDisconnected(string name)
        {
            // Matches by the displayed name; a disconnect of any other device leaves the selection
            // untouched.
            if (_CBDevice.SelectedItem !=null && _CBDevice.SelectedItem.ToString() == name)
            {
                // Must run before _ChoosedDevice is cleared, because WriteOffEvent needs the
                // device reference to detach the handler.
                WriteOffEvent();
                _ChoosedDevice = null;
                _CBDevice.SelectedItem = null;
                _CBDevice.Text = "";
            }
        }

        /// <summary>
        /// Eszközök frissítése
        /// </summary>
        private void RefreshDevices()
        {
            // Remembers the selection by name, since the item list is rebuilt from scratch below.
            String selectedDevice = "";

            //Van azonosítás, hogy melyik eszközt választottam...
            if (_CBDevice.SelectedItem != null)
                selectedDevice = _CBDevice.SelectedItem.ToString();

            //Nincs rá garancia, hogy a választott eszköz benne lesz megint a listában...
            _CBDevice.Items.Clear();

            // Keys of the parent's dictionary are the names shown in the list.
            foreach (string device in _Parent.DeviceDictionary.Keys)
            {
                _CBDevice.Items.Add(device);
            }

            // When the selection is restored, the combo box selects the item again and raises
            // SelectedIndexChanged; that handler unsubscribes before it resubscribes, so the
            // handler is never attached twice.
            if (!string.IsNullOrEmpty(selectedDevice))
            {
                if (_CBDevice.Items.Contains(selectedDevice))
                    _CBDevice.Text = selectedDevice;
            }
        }

        /// <summary>
        /// Eszközök frissítése
        /// </summary>
        /// <param name="sender">_CBDevice</param>
        /// <param name="e">EventArgs</param>
        private void _CBDevice_Click(object sender, EventArgs e)
        {
            // The list is rebuilt on every click, so devices added or removed since the last click
            // show up before the drop-down is used.
            RefreshDevices();
        }

        /// <summary>
        /// Eszköz választás lehetősége, felsorolás
        /// </summary>
        /// <param name="sender">_CBDevice</param>
        /// <param name="e">EventArgs</param>
        private void _CBDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox ID = (ComboBox)sender;

            // A null selection, as after Items.Clear or a disconnect, is ignored and leaves the
            // current subscription as it is.
            if (ID.SelectedItem != null)
            {
                // Detaches from the previous device first, so only one device feeds this form at a
                // time.
                if (_ChoosedDevice != null)
                {
                    WriteOffEvent();
                    _ChoosedDevice = null;
                }

                String name = (String)ID.SelectedItem;

                if (_Parent.DeviceDictionary.ContainsKey(name)) //Ekkor van hozzá device is...
                {
                    _ChoosedDevice = (ProjectDevice)_Parent.DeviceDictionary[name];
                    WriteOnEvent();
                }
                else //Ebben az esetben legjobb, ha frissítek...
                {
                    // The name is stale, so the list is rebuilt; the stale name is no longer an
                    // item and is not selected again.
                    RefreshDevices();
                }
            }
        }

        /// <summary>
        /// Esemény Feliratkozás
        /// </summary>
        private void WriteOnEvent()
        {
            if (_ChoosedDevice != null)
                _ChoosedDevice.AnswerReceived += _ChoosedDevice_AnswerReceived;

        }

        /// <summary>
        /// Esemény feliratkozás törlése
        /// </summary>
        private void WriteOffEvent()
        {
            if (_ChoosedDevice != null)
                _ChoosedDevice.AnswerReceived -= _ChoosedDevice_AnswerReceived;
        }

        /// <summary>
        /// Válasz megérkezett
        /// </summary>
        /// <param name="sender">CommunicationForm</param>
        /// <param name="e">CommunicationPacket</param>
        private void _ChoosedDevice_AnswerReceived(object sender, CommunicationPacket e)
        {
            // Runs on the captured context; the packet is passed through Post as the state object.
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    CommunicationPacket packet = (CommunicationPacket)o;
                    // Answers to requests from other senders on the same device are skipped.
                    if (packet.Sender == this)
                    {
                        // The request is dumped from ToBytes when it is an IPacket and directly
                        // when it is a byte array; any other request type prints no outgoing line.
                        if (packet.RequestPacket is IPacket)
                            WriteText
                                (
                                    String.Format("Kimeno: {0}" 
                                    ,Packets.ByteDump(((IPacket)packet.RequestPacket).ToBytes()))
                                );
                        else if (packet.RequestPacket is byte[])
                            WriteText
                                (
                                    String.Format("Kimeno: {0}", Packets.ByteDump((byte[])packet.RequestPacket))
                                );

                        if (packet.IsCommunicationSucces)
                        {
                            WriteText("Parancs végrehajtás sikeres! \r\n");
                            // Custom data answers arrive as List<byte>, while the other answer
                            // types arrive as BasePacketWithData; request packet types print only
                            // the success line.
                            switch (packet.ResponsePacketType)
                            {
                                case PacketType.IDResponsePacket:
                                    BasePacketWithData id = (BasePacketWithData)packet.ResponsePacket;
                                    WriteText(Packets.ByteDump(id.ToBytes()));
                                    break;
                                case PacketType.StatusResponsePacket:
                                    BasePacketWithData status = (BasePacketWithData)packet.ResponsePacket;
                                    WriteText(Packets.ByteDump(status.ToBytes()));
                                    break;
                                case PacketType.SendCustomDataResponsePacket:
                                    List<byte> answer = (List<byte>)packet.ResponsePacket;
                                    WriteText(Packets.ByteDump(answer.ToArray()));
                                    break;
                                case PacketType.ResetResponsePacket:
                                    BasePacketWithData reset = (BasePacketWithData)packet.ResponsePacket;
                                    WriteText(Packets.ByteDump(reset.ToBytes()));
                                    break;
                                case PacketType.GyariAllapotResponsePacket:
                                    BasePacketWithData gyariallapot = (BasePacketWithData)packet.ResponsePacket;
                                    WriteText(Packets.ByteDump(gyariallapot.ToBytes()));
                                    break;
                                case PacketType.StatusRequestPacket:                                    
                                    break;
                                case PacketType.ResetRequestPacket:                                    
                                    break;
                                case PacketType.GyariAllapotRequestPacket:
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            WriteText("Parancs végrehajtás sikertelen! \r\n");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and not rethrown, so a malformed answer cannot escape
                    // from the posted callback.
                    Program.Logger.AddLog(LogLevel.Error, String.Format("Hiba a válsz feldolgozásakor!"));
                    Program.Logger.AddLog(LogLevel.Debug, String.Format("HIBA: {0}; HELYE: {1}", ex.Message, ex.StackTrace));
                }
            };
            // Post is asynchronous, so the device's event returns without waiting for the text box
            // update.
            _Context.Post(method, e);
        }

        /// <summary>
        /// Szöveg írása
        /// </summary>
        /// <param name="text">Szöveg</param>
        private void WriteText(string text)
        {
            tbCommunication.AppendText(text);

            // Once the box reaches MaxLineCount lines, the oldest lines are cut off so that
            // MaxLineCount - 1 remain.
            if (tbCommunication.Lines.Length >= MaxLineCount)
            {
                if (tbCommunication.Lines.Length !=0)
                {
                    // For example, 1005 lines give row = 6, so six lines are removed and 999 are
                    // left.
                    int row = (tbCommunication.Lines.Length - MaxLineCount)+1;

                    // Each removed line counts its length plus 2 for the CR LF separator, so the
                    // Substring starts at the first kept line.
                    int trimLength = 0;
                    for (int i = 0; i < row; i++)
                        trimLength += tbCommunication.Lines[i].Length + 2;

                    tbCommunication.Text = tbCommunication.Text.Substring(trimLength);
                }
            }   
        }

        /// <summary>
        /// Eszköz kiválasztásához szükséges ellenőrzések
        /// </summary>
        /// <returns>True ha kiválasztott, false ha nincs kiválasztva.</returns>
        private bool CheckChoosedDeviceIsNotNull()
        {
            if (_ChoosedDevice != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Eszköz még létezik?
        /// </summary>
        /// <returns>True ha létezik, false ha nem.</returns>
        private bool CheckChoosedDeviceIsConnected()
        {
            // A device that has left the dictionary is treated as gone; the list is rebuilt so the
            // user sees the current devices.
            if (!_Parent.DeviceDictionary.ContainsValue(_ChoosedDevice))
            {
                RefreshDevices();
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Azonosító lekérdezésének kommnrikációja
        /// </summary>
        /// <param name="sender">_BID</param>
        /// <param name="e">EventArgs</param>
        private void _BID_Click(object sender, EventArgs e)
        {
            // The && short-circuit keeps the dictionary check from running when nothing is
            // selected.
            if (CheckChoosedDeviceIsNotNull() && CheckChoosedDeviceIsConnected())
            {
                // This form is passed as the sender, and the answer handler matches on it to show
                // the reply.
                _ChoosedDevice.GetID(this);
            }

        }

        /// <summary>
        /// Állapot lekérdezése
        /// </summary>
        /// <param name="sender">_BStatus</param>
        /// <param name="e">EventArgs</param>
        private void _BStatus_Click(object sender, EventArgs e)
        {
            if (CheckChoosedDeviceIsNotNull() && CheckChoosedDeviceIsConnected())
            {
                _ChoosedDevice.GetStatus(this);
            }
        }

        /// <summary>
        /// Reset gomb kezelése
        /// </summary>
        /// <param name="sender">bReset</param>
        /// <param name="e">EventArgs</param>
        private void _BReset_Click(object sender, EventArgs e)
        {
            if (CheckChoosedDeviceIsNotNull() && CheckChoosedDeviceIsConnected())
            { 
            }
        }

        private void _BGyariAllapot_Click(object sender, EventArgs e)
        {
            if (CheckChoosedDeviceIsNotNull() && CheckChoosedDeviceIsConnected())
            {
            }
        }

        /// <summary>
        /// Tetszőleges parancs küldése
        /// </summary>
        /// <param name="sender">_BSendCustomCommand</param>
        /// <param name="e">EventARgs</param>
        private void _BSendCustomCommand_Click(object sender, EventArgs e)
        {
            if (CheckChoosedDeviceIsNotNull() && CheckChoosedDeviceIsConnected())
            {
                // Empty text sends nothing; otherwise the text is parsed as hex into the bytes
                // that are sent.
                if (_TBCustomCommand.Text.Length > 0)
                    _ChoosedDevice.SendCustomData(this, Packets.GetByteArrayFromHexText(_TBCustomCommand.Text));
            }
        }
 
        #endregion
    }
}
