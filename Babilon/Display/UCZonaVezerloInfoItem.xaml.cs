/*
 * A DeviceInfoItem2 control for one DeviceInformation. On the first load it assigns the
 * DataContext to _deviceInformation and binds lParancsCount to the OC collection that
 * DataSources.Instance.DictParancsList holds for the device's database Id.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation; 
using System.Windows.Resources;
using TalsaTix.DatabaseManager.Entities;
namespace Babilon.Display
{
    public partial class UCZonaVezerloInfoItem : DeviceInfoItem2
    {
        public UCZonaVezerloInfoItem()
            : base()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(UCZonaVezerloInfoItem_Loaded);
        } 
        public UCZonaVezerloInfoItem(DeviceInformation di)
            : this()
        {
            this.DataContext = di;
        }
        void UCZonaVezerloInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooking makes the binding happen once, on the first load.
            Loaded -= new RoutedEventHandler(UCZonaVezerloInfoItem_Loaded);
            DeviceInformation di = DataContext as DeviceInformation;
            _deviceInformation = di;
            // di is null when DataContext is not a DeviceInformation, and di.DBDevice then throws.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }
    }
}
