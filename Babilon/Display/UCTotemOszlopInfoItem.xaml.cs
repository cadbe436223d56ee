/*
 * Shows one device from a DeviceInformation and, on first load, binds lParancsCount to that
 * device's OC entry in DataSources.Instance.DictParancsList.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

using TalsaTix.Devices.TotemOszlop;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCTotemOszlopInfoItem.xaml
    /// </summary>
    public partial class UCTotemOszlopInfoItem
    {
        #region KONSTRUKTOROK

        public UCTotemOszlopInfoItem()
        {
            InitializeComponent();
            Loaded += UCTotemOszlopInfoItem_Loaded;
        }

        public UCTotemOszlopInfoItem(DeviceInformation di)
            : this()
        {
            DataContext = di;
        }

        #endregion

        #region VEZÉRLŐ ESEMÉNYEK

        private void UCTotemOszlopInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes this run once despite repeated Loaded events. If DataContext is
            // not a DeviceInformation, di is null and di.DBDevice throws. An Id absent from
            // DictParancsList also throws.
            Loaded -= UCTotemOszlopInfoItem_Loaded;
            DeviceInformation di = DataContext as DeviceInformation;
            _deviceInformation = di;
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }

        #endregion
    }
}
