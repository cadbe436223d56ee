/*
 * Shows one RFID reader device as a list item. A constructor puts the DeviceInformation in
 * DataContext, and the first Loaded event copies it into the inherited _deviceInformation field
 * and binds lParancsCount to the device's entry in DataSources.Instance.DictParancsList.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;

#endregion

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCRFIDReaderDeviceInfoItem.xaml
    /// </summary>
    public partial class UCRFIDReaderDeviceInfoItem : DeviceInfoItem2
    {
        public UCRFIDReaderDeviceInfoItem()
            : base()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UCDeviceInfoItem_Loaded);
        }

        public UCRFIDReaderDeviceInfoItem(DeviceInformation di)
            : this()
        {
            this.DataContext = di;
        }

        /// <summary>
        /// Object initialization func after Loaded event
        /// </summary>
        private void UCDeviceInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs only on the first load. DataContext must by then be a DeviceInformation
            // whose DBDevice.Id is a key in DictParancsList.
            this.Loaded -= new RoutedEventHandler(UCDeviceInfoItem_Loaded);
            DeviceInformation di = this.DataContext as DeviceInformation;
            _deviceInformation = di;

            // Command Label DataContext
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;

        }
    }
}
