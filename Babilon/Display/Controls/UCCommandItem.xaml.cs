/*
 * A list-row control for one command (DBParancs) taken from its DataContext. Its delete button
 * removes the command through a ParancsRepository, then drops the same command from the shared
 * in-memory cache in DataSources.Instance.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// PARANCSOK mutatáshoz
    /// </summary>
    public partial class UCCommandItem : UserControl
    {
        #region INTEFACE
        public UCCommandItem()
        {
            InitializeComponent();
        }
        #endregion

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DBParancs parancs = DataContext as DBParancs;
                ParancsRepository rep = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
                rep.ParancsTorles(parancs);

                // The cache is two-level: the outer key is the command's Eszkoz id and the inner
                // key is the command id. Both key checks let an entry that is already missing be
                // skipped without an exception.
                if (DataSources.Instance.DictParancsList.ContainsKey(parancs.Eszkoz.Id))
                {
                    if (DataSources.Instance.DictParancsList[parancs.Eszkoz.Id].ContainsKey(parancs.Id))
                        DataSources.Instance.DictParancsList[parancs.Eszkoz.Id].Remove(parancs.Id);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the delete or the cache update is logged here and not passed on
                // to the caller.
                Program.LogException(ex, nameof(bDelete_Click), "Hiba a parancs törlésekor");
            }
        }
    }

}
