/*
 * A WPF user control that assigns devices to ten node slots of a weather station, checks the
 * choices for duplicates, writes them back into a parameter set and can queue a
 * node-initialisation command for any slot. Init must run first: it stores the station device and
 * the parameter object, fills all ten combo boxes from one list and preselects each slot by the id
 * stored for it. Validate and Save read the current combo selections, and Save writes them into
 * the parameter object given to Init. Each slot's init button sends that slot's current selection
 * to _nodeInit, which encodes the device id and inserts a command row through a repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Babilon.Display;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.TalsaTixWeatherStationBazis
{
    /// <summary>
    /// Interaction logic for UCBeallitasNode.xaml
    /// </summary>
    public partial class UCBeallitasNode : UserControl
    {
        /// <summary>
        /// Parameter set passed to Init, read for preselection and written by Save, so Save before
        /// Init throws a NullReferenceException.
        /// </summary>
        private ParametersPC _ppc;
        /// <summary>
        /// Station device that node-init commands are issued for.
        /// </summary>
        private DBDevice _d;

        public UCBeallitasNode()
        {
            InitializeComponent();
        }

        public void Init(DBDevice d,List<DBDevice> l, ParametersPC ppc)
        {
            _d = d;
            _ppc = ppc;

            // All ten combo boxes share the same list instance, so the same device can be chosen
            // in several slots, which Validate checks for.
            cbNode1.ItemsSource = l;
            cbNode2.ItemsSource = l;
            cbNode3.ItemsSource = l;
            cbNode4.ItemsSource = l;
            cbNode5.ItemsSource = l;
            cbNode6.ItemsSource = l;
            cbNode7.ItemsSource = l;
            cbNode8.ItemsSource = l;
            cbNode9.ItemsSource = l;
            cbNode10.ItemsSource = l;

            
            // For every device, each slot's stored value is parsed and compared with the device
            // id, and a slot matches at most one device. For example, a NODE3 value of "7" selects
            // the device with Id 7 in cbNode3. UInt32.Parse throws on a stored value that is not
            // an unsigned decimal number.
            foreach (var item in l)
            {
                if (UInt32.Parse(ppc[ParameterNamePC.NODE1].Value) == item.Id) cbNode1.SelectedItem = item;
                if (UInt32.Parse(ppc[ParameterNamePC.NODE2].Value) == item.Id) cbNode2.SelectedItem = item;
                if (UInt32.Parse(ppc[ParameterNamePC.NODE3].Value) == item.Id) cbNode3.SelectedItem = item;
                if (UInt32.Parse(ppc[ParameterNamePC.NODE4].Value) == item.Id) cbNode4.SelectedItem = item;
                if (UInt32.Parse(ppc[ParameterNamePC.NODE5].Value) == item.Id) cbNode5.SelectedItem = item;
                if (UInt32.Parse(ppc[ParameterNamePC.NODE6].Value) == item.Id) cbNode6.SelectedItem = item;
                if (UInt32.Parse(ppc[ParameterNamePC.NODE7].Value) == item.Id) cbNode7.SelectedItem = item;
                if (UInt32.Parse(ppc[ParameterNamePC.NODE8].Value) == item.Id) cbNode8.SelectedItem = item;
                if (UInt32.Parse(ppc[ParameterNamePC.NODE9].Value) == item.Id) cbNode9.SelectedItem = item;
                if (UInt32.Parse(ppc[ParameterNamePC.NODE10].Value) == item.Id) cbNode10.SelectedItem = item;
            }

            // Slots whose stored id matched no device fall back to the first list entry.
            if (cbNode1.SelectedItem == null) cbNode1.SelectedIndex = 0;
            if (cbNode2.SelectedItem == null) cbNode2.SelectedIndex = 0;
            if (cbNode3.SelectedItem == null) cbNode3.SelectedIndex = 0;
            if (cbNode4.SelectedItem == null) cbNode4.SelectedIndex = 0;
            if (cbNode5.SelectedItem == null) cbNode5.SelectedIndex = 0;
            if (cbNode6.SelectedItem == null) cbNode6.SelectedIndex = 0;
            if( cbNode7.SelectedItem == null) cbNode7.SelectedIndex = 0;
            if( cbNode8.SelectedItem == null) cbNode8.SelectedIndex = 0;
            if( cbNode9.SelectedItem == null) cbNode9.SelectedIndex = 0;
            if( cbNode10.SelectedItem == null) cbNode10.SelectedIndex = 0;
        }

        public bool Validate(out string message)
        {
            bool rt = true;
            message = "";

            // Selections are gathered in slot order, so a duplicate is reported against the later
            // slot's device.
            List<DBDevice> l = new List<DBDevice>();
            l.Add(cbNode1.SelectedItem as DBDevice);
            l.Add(cbNode2.SelectedItem as DBDevice);
            l.Add(cbNode3.SelectedItem as DBDevice);
            l.Add(cbNode4.SelectedItem as DBDevice);
            l.Add(cbNode5.SelectedItem as DBDevice);
            l.Add(cbNode6.SelectedItem as DBDevice);
            l.Add(cbNode7.SelectedItem as DBDevice);
            l.Add(cbNode8.SelectedItem as DBDevice);
            l.Add(cbNode9.SelectedItem as DBDevice);
            l.Add(cbNode10.SelectedItem as DBDevice);

            List<UInt32> l1 = new List<uint>();

            foreach (var item in l)
            {
                // Id 0 is exempt from the duplicate check, so several slots may hold an Id-0
                // entry. For ids 0, 0, 5, 5 the check fails at the second 5. A slot with no
                // selection makes item.Id throw here.
                if (item.Id > 0 && l1.Contains(item.Id))
                {
                    rt = false;
                    // Only the first duplicate found is named, because the loop stops at it. The
                    // message is built from the device's Nev.
                    message = string.Format("A {0} eszköz többször van kiválasztva!", item.Nev);
                    break;
                }

                l1.Add(item.Id);
            }

            return rt;
        }

        public void Save()
        {
            // Ids are stored as decimal strings, the form Init parses back. Save runs no duplicate
            // check of its own, so that check depends on Validate being called beforehand.
            _ppc[ParameterNamePC.NODE1].Value = (cbNode1.SelectedItem as DBDevice).Id.ToString();
            _ppc[ParameterNamePC.NODE2].Value = (cbNode2.SelectedItem as DBDevice).Id.ToString();
            _ppc[ParameterNamePC.NODE3].Value = (cbNode3.SelectedItem as DBDevice).Id.ToString();
            _ppc[ParameterNamePC.NODE4].Value = (cbNode4.SelectedItem as DBDevice).Id.ToString();
            _ppc[ParameterNamePC.NODE5].Value = (cbNode5.SelectedItem as DBDevice).Id.ToString();
            _ppc[ParameterNamePC.NODE6].Value = (cbNode6.SelectedItem as DBDevice).Id.ToString();
            _ppc[ParameterNamePC.NODE7].Value = (cbNode7.SelectedItem as DBDevice).Id.ToString();
            _ppc[ParameterNamePC.NODE8].Value = (cbNode8.SelectedItem as DBDevice).Id.ToString();
            _ppc[ParameterNamePC.NODE9].Value = (cbNode9.SelectedItem as DBDevice).Id.ToString();
            _ppc[ParameterNamePC.NODE10].Value = (cbNode10.SelectedItem as DBDevice).Id.ToString();
        }

        private void _nodeInit(DBDevice device)
        {
            try
            {
                // A null device comes from a slot whose combo has no selection.
                if (device == null)
                {
                    Program.ShowWarningMessageBox("Nincs node kiválasztva!","Figyelmeztetés", null);
                    return;
                }

                uint addr= device.Id;
                // BitConverter.GetBytes uses the machine's byte order. On a little-endian machine
                // Id 258 gives bytes 02 01 00 00, which becomes the string "02010000" once the
                // dashes are removed.
                byte[] binaryDate = BitConverter.GetBytes(addr);
                string DateString = BitConverter.ToString(binaryDate).Replace("-", "");
                TalsaTix.DatabaseManager.ParancsRepository parancsRepository = new TalsaTix.DatabaseManager.ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                // The command is recorded against the station device _d, and the node's id travels
                // only in the encoded payload string.
                parancsRepository.InsertParancs(_d, Command.WEATHER_STATION_NODE_INIC, DateString, 0);
                        
                Program.ShowInformationMessageBox("Node inicializálás parancs kiadva!", null);
            }
            catch (Exception ex)
            {
                // Any exception, including repository failures, is logged and shown in a message
                // box and does not leave the click handler.
                Program.LogExceptionAndMessageBox(ex, "NodeInic", string.Format("Hiba a Node inicializálás parancs kiadásakor!"), null);
            }

        }

        /// <summary>
        /// Each of the ten handlers passes the selection currently shown in its own slot, even if
        /// that selection has not been saved yet.
        /// </summary>
        private void bNode1Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode1.SelectedItem as DBDevice);
        }

        private void bNode2Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode2.SelectedItem as DBDevice);
        }

        private void bNode3Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode3.SelectedItem as DBDevice);
        }

        private void bNode4Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode4.SelectedItem as DBDevice);
        }

        private void bNode5Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode5.SelectedItem as DBDevice);
        }

        private void bNode6Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode6.SelectedItem as DBDevice);
        }

        private void bNode7Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode7.SelectedItem as DBDevice);
        }

        private void bNode8Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode8.SelectedItem as DBDevice);
        }

        private void bNode9Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode9.SelectedItem as DBDevice);
        }

        private void bNode10Init_Click(object sender, RoutedEventArgs e)
        {
            _nodeInit(cbNode10.SelectedItem as DBDevice);
        }

    }
}
