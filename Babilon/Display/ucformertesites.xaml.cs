/*
 * Form with three actions on the logged-in user's notifications: delete all, mark all as read, and
 * delete all read ones. Each handler reads shared state from DataSources.Instance, builds a new
 * repository from CreateRepositoryInfo for its database call, and passes any exception to
 * Program.LogExceptionAndMessageBox. Both delete actions ask for OK confirmation first. Marking as
 * read also queues an ALERT_ACKNOWLEDGE command through ParancsRepository for notifications whose
 * device type id is 150.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using TalsaTix.WPF.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.WPF.Windows;
using Microsoft.Win32;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.TalsaTixBSSD;


namespace Babilon.Display
{
    public partial class UCFormErtesites : UCForm
    {
        public UCFormErtesites()
        {
            InitializeComponent();
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The emptiness check uses the in-memory collection, not the database; with
                // nothing loaded it only shows a message.
                if (DataSources.Instance.Ertesitesek.Count == 0)
                {
                    MessageBoxWindow.Show("Nincs értesítés!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                MessageBoxResult mr = MessageBoxWindow.Show("Biztosan törölni szeretné az összes értesítést?", Program.ProgramName + " - Értesítések törlése", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);

                // Any result other than OK, including closing the dialog, cancels the deletion.
                if (mr != MessageBoxResult.OK)
                    return;

                ErtesitesRepository er = new ErtesitesRepository(DataSources.Instance.CreateRepositoryInfo());
                // Deletes by user id in the repository; this handler does not change the local
                // Ertesitesek collection.
                er.FelhasznaloOsszesErtesitesTorlese(DataSources.Instance.Felhasznalo.Id);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bDeleteAll_Click", "Hiba az értesítések törlésekor");
            }
        }

        private void bReadAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (DBErtesites item in DataSources.Instance.Ertesitesek.Values)
                {
                    // Only unread items are handled, so already read notifications cause no
                    // database write and no device command.
                    if (!item.IsOlvasva)
                    {
                        // The local flag is set before the database call; an exception ends the
                        // whole loop, leaving later items unprocessed.
                        item.IsOlvasva = true;
                        ErtesitesRepository er = new ErtesitesRepository(DataSources.Instance.CreateRepositoryInfo());
                        er.ErtesitesOlvasva(item.FelhasznaloErtesitesId, DataSources.Instance.Felhasznalo.Id);

                        // ha BSSD-vel van dolga, akkor az eszköznek küldeni kell BSSD acknowledge-t
                        if(DataSources.Instance.Eszkozok[item.Eszkoz.Id].EszkozTipus.Id == 150)
                        {
                            // The acknowledge packet is filled from the alert type, serialized to
                            // bytes, then turned into a hex string that is stored as the command
                            // parameter for the device.
                            ParancsRepository pr = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                            TalsaTix.Devices.TalsaTixBSSD.AcknowledgePacket ap = new AcknowledgePacket();
                            ap.SetParameterFromAlert(item.Tipus);
                            var packetStream = ap.ToBytes();
                            var paramData = TalsaTix.Communications.Packets.GetHexStringFromByteArray(packetStream);
                            pr.InsertParancs(item.Eszkoz, Command.ALERT_ACKNOWLEDGE, paramData);
                        }
                        
                       
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bDeleteAll_Click", "Hiba az értesítések olvasottnak jelölésekor");
            }
        }

        private void bDeleteAllReaded_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Counts all notifications, read or unread, so the confirmation appears even when
                // none have been read.
                if (DataSources.Instance.Ertesitesek.Count == 0)
                {
                    MessageBoxWindow.Show("Nincs hiba!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                MessageBoxResult mr = MessageBoxWindow.Show("Biztosan törölni szeretné az összes olvasott értesítést?", Program.ProgramName + " - Olvasott értesítések törlése", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);

                if (mr != MessageBoxResult.OK)
                    return;

                ErtesitesRepository er = new ErtesitesRepository(DataSources.Instance.CreateRepositoryInfo());
                // Removes only the read notifications of the current user, matched by user id in
                // the repository.
                er.OlvasottErtesitesTorleseFelhasznalo(DataSources.Instance.Felhasznalo.Id);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bDeleteAll_Click", "Hiba az olvasott értesítések törlésekor");
            }
        }
    }
}
