/*
 * List item for one measuring module (DBMeroModul) that is expected as its DataContext. Left and
 * right mouse presses are passed on as ClickEvent and RightClickEvent, with the control itself as
 * sender. Its context menu opens the analog threshold dialog or stores a software-update command
 * for the module's device. Errors in both menu actions are logged and shown in a message box.
 */
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Interaction logic for UCMeroModulItem.xaml
    /// </summary>
    public partial class UCMeroModulItem : UserControl
    {
        public UCMeroModulItem()
        {
            InitializeComponent();
        }

        public delegate void ClickEventHandler(object sender);
        public event ClickEventHandler ClickEvent;
        private void RaiseClickEvent(System.Object sender)
        {
            if (ClickEvent != null)
                ClickEvent(sender);
        }

        public delegate void RightClickEventHandler(object sender);
        public event RightClickEventHandler RightClickEvent;
        private void RaiseRightClickEvent(System.Object sender)
        {
            if (RightClickEvent != null)
                RightClickEvent(sender);
        }

        private void uc_MouseLeftButtonDownClick(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The control, not the original sender, is passed on, so listeners can read its
            // DataContext.
            this.RaiseClickEvent(this);
        }

        private void uc_MouseRightButtonDownClick(System.Object sender, RoutedEventArgs e)
        {
            this.RaiseRightClickEvent(this);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the DataContext is not a DBMeroModul, the dialog receives null.
                Babilon.Display.Windows.WindowMeroModulAnalogKuszobBeallitas w = new Windows.WindowMeroModulAnalogKuszobBeallitas(DataContext as DBMeroModul);
                w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Modal: the menu handler returns only after the dialog closes.
                w.ShowDialog();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "MenuItem_Click", "Hiba a mérő modul analóg küszöb beállításakor!");
            }
        }

        private void MenuItemSzoftverfrissites_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A DataContext that is not a DBMeroModul leaves this null, and the following
                // lines then throw; the catch reports that.
                DBMeroModul mMod = DataContext as DBMeroModul;
                var repo = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                // The command data is the serial number's bytes in BitConverter order (the
                // machine's byte order, little-endian on usual hardware) written as hex, followed
                // by the literal "01" and "00".
                string s = string.Format("{0}{1}{2}", Packets.GetHexStringFromByteArray(BitConverter.GetBytes(mMod.GyariSzam)), "01", "00");
                // Only stores the command through the repository for the module's device; this
                // handler does not send anything itself.
                repo.InsertParancs(mMod.Eszkoz, TalsaTix.Devices.Command.SEND_MERO_MODUL_SZOFTVERFRISSITES, s, 0);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "MenuItemSzoftverfrissites_Click", "Hiba a mérő modul szoftverfrissítésekor!");
            }
        }
    }
}
