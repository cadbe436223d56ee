/*
 * Shows a device as a list item with less behaviour than the tracker items: once loaded, it only
 * stores the DeviceInformation from DataContext and binds the command counter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TalsaTix.DatabaseManager.Entities;
using System.Timers;
using TalsaTix.Devices.Kullancs3;
using System.Windows.Threading;
using TalsaTix.WPF.Controls;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCKullancs3NSInfoItem.xaml
    /// </summary>
    public partial class UCKullancs3NSInfoItem : DeviceInfoItem2
    {
        public UCKullancs3NSInfoItem()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(UCPatrolInfoItem_Loaded);
        }

        public UCKullancs3NSInfoItem(DeviceInformation di)
            : this()
        {
            this.DataContext = di;
        }

        void UCPatrolInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching keeps this from rerunning when Loaded fires again after re-attachment.
            Loaded -= UCPatrolInfoItem_Loaded;
            DeviceInformation di = DataContext as DeviceInformation;
            _deviceInformation = di;
            // DataContext must be a DeviceInformation, or di is null and this line throws.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
        }
    }
}
