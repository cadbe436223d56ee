/*
 * A WPF card for a device that only shows its command count: it receives a DeviceInformation as
 * its DataContext and, on its first Loaded event, stores it in _deviceInformation and binds
 * lParancsCount to that device's OC entry in DataSources.Instance.DictParancsList.
 */
using System.Windows;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCAtfolyasmeroInfoItem.xaml
    /// </summary>
    public partial class UCAtfolyasMeroInfoItem : DeviceInfoItem2
    {
        public UCAtfolyasMeroInfoItem()
            : base()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(InfoItem_Loaded);
        }

        public UCAtfolyasMeroInfoItem(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
            : this()
        {
            this.DataContext = di;
        }

        void InfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(InfoItem_Loaded);
            // A DataContext that is not a DeviceInformation, or a device Id missing from
            // DictParancsList, makes the next lines throw.
            TalsaTix.DatabaseManager.Entities.DeviceInformation dev = this.DataContext as TalsaTix.DatabaseManager.Entities.DeviceInformation;
            _deviceInformation = dev;

            lParancsCount.DataContext = DataSources.Instance.DictParancsList[dev.DBDevice.Id].OC;
        }
    }
}
