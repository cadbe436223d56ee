/*
 * Handles the delete and mark-read actions of one notification item whose DataContext is a
 * DBErtesites. Each action checks and sets a flag on the entity before calling ErtesitesRepository
 * for the current user, so repeated clicks send nothing more. Reading a notification of a device
 * whose type Id is 150 also queues an ALERT_ACKNOWLEDGE command built from the notification's
 * Tipus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;
using TalsaTix.Devices;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Interaction logic for UCHibaListaItem.xaml
    /// </summary>
    public partial class UCHibaListaItem : UserControl
    {
        public UCHibaListaItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks the notification deleted and deletes it in the repository for the current user. It
        /// is also dropped from DataSources.Instance.Ertesitesek when that collection holds its
        /// FelhasznaloErtesitesId.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DBErtesites dBErtesites = this.DataContext as DBErtesites;
                // The flag is set before the repository call, and items already flagged are
                // skipped, so the delete is sent at most once per item.
                if (!dBErtesites.IsDeleted)
                {
                    dBErtesites.IsDeleted = true;
                    ErtesitesRepository rep = new ErtesitesRepository(DataSources.Instance.CreateRepositoryInfo());
                    rep.FelhasznaloErtesitesTorlese(dBErtesites.FelhasznaloErtesitesId, DataSources.Instance.Felhasznalo.Id);
                    if(DataSources.Instance.Ertesitesek.ContainsKey(dBErtesites.FelhasznaloErtesitesId)) DataSources.Instance.Ertesitesek.Remove(dBErtesites.FelhasznaloErtesitesId);
                }
            }
            catch (System.Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bDelete_Click", "Hiba az értesítés törlésekor!");
            }
        }

        /// <summary>
        /// Clicking the text marks the notification read once per item, in the same
        /// flag-then-repository order as the delete.
        /// </summary>
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DBErtesites dBErtesites = this.DataContext as DBErtesites;
                if (!dBErtesites.IsOlvasva)
                {
                    dBErtesites.IsOlvasva = true;
                    ErtesitesRepository rep = new ErtesitesRepository(DataSources.Instance.CreateRepositoryInfo());
                    rep.ErtesitesOlvasva(dBErtesites.FelhasznaloErtesitesId, DataSources.Instance.Felhasznalo.Id);
                    // The device type is looked up in DataSources.Instance.Eszkozok by the
                    // notification's Eszkoz.Id, and only type Id 150 gets an acknowledgement
                    // command.
                    if (DataSources.Instance.Eszkozok[dBErtesites.Eszkoz.Id].EszkozTipus.Id == 150)
                    {
                        ParancsRepository repP = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                        // The packet is set up from the alert type, turned into bytes and then a
                        // hex string, and stored with the ALERT_ACKNOWLEDGE command code through
                        // ParancsRepository.InsertParancs.
                        TalsaTix.Devices.TalsaTixBSSD.AcknowledgePacket acknowledgePacket = new TalsaTix.Devices.TalsaTixBSSD.AcknowledgePacket();
                        acknowledgePacket.SetParameterFromAlert(dBErtesites.Tipus);
                        byte[] ba = acknowledgePacket.ToBytes();
                        string hexString = TalsaTix.Communications.Packets.GetHexStringFromByteArray(ba);
                        repP.InsertParancs(dBErtesites.Eszkoz, (uint)Command.ALERT_ACKNOWLEDGE, hexString,0);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "TextBlock_PreviewMouseLeftButtonDown", "Hiba az értesítés olvasottnak jelölésekor!");
            }
        }
    }
}
