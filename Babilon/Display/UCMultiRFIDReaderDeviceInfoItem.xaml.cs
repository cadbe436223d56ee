namespace Babilon.Display {
    using TalsaTix.Devices;
    using TalsaTix.Devices.MultiRFIDReader;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    public partial class UCMultiRFIDReaderDeviceInfoItem : DeviceInfoItem2 {
        /// <summary>
        /// Initializes a new instance of the <see cref="UCMultiRFIDReaderDeviceInfoItem" /> class.
        /// </summary>
        public UCMultiRFIDReaderDeviceInfoItem() {
            // Must run before lParancsCount is used.
            InitializeComponent();

            // The DataContext may only be available once the card is loaded, not in the
            // constructor.
            Loaded += new RoutedEventHandler(UCDeviceInfoItem_Loaded);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UCMultiRFIDReaderDeviceInfoItem" /> class.
        /// </summary>
        /// <param name="di">The di.</param>
        public UCMultiRFIDReaderDeviceInfoItem(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
            : this() {
            DataContext = di;
        }

        /// <summary>
        /// Handles the Loaded event of the UCDeviceInfoItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        void UCDeviceInfoItem_Loaded(object sender, RoutedEventArgs e) {
            // Unsubscribes first so the lookup runs only once.
            Loaded -= UCDeviceInfoItem_Loaded;
            _deviceInformation = DataContext as TalsaTix.DatabaseManager.Entities.DeviceInformation;

            // Throws if the DataContext is not a DeviceInformation, or if its device id has no
            // entry in DictParancsList. The label binds to the collection's Count.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[_deviceInformation.DBDevice.Id].OC;
        }
    }
}
