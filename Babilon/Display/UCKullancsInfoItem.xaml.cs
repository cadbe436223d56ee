namespace Babilon.Display {
    using TalsaTix.Devices;
    using TalsaTix.Devices.Kullancs;
    using System;
    using System.Windows;
    using System.Windows.Input;

    public partial class UCKullancsInfoItem : DeviceInfoItem2 {
        /// <summary>
        /// Initializes a new instance of the <see cref="UCKullancsInfoItem" /> class.
        /// </summary>
        public UCKullancsInfoItem() {
            // Must run before named elements such as lParancsCount are used.
            InitializeComponent();

            // The DataContext may only be available once the card is loaded, not in the
            // constructor.
            Loaded += new RoutedEventHandler(UCKullancsInfoItem_Loaded);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UCKullancsInfoItem" /> class.
        /// </summary>
        /// <param name="di">The di.</param>
        public UCKullancsInfoItem(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
            : this() {
            DataContext = di;
        }

        /// <summary>
        /// Handles the Loaded event of the UCKullancsInfoItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        void UCKullancsInfoItem_Loaded(object sender, RoutedEventArgs e) {
            // Unsubscribes first so the lookup runs only once, even if the card is loaded again.
            Loaded -= UCKullancsInfoItem_Loaded;
            _deviceInformation = DataContext as TalsaTix.DatabaseManager.Entities.DeviceInformation;

            // Throws if the DataContext is not a DeviceInformation, or if its device id has no
            // entry in DictParancsList.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[_deviceInformation.DBDevice.Id].OC;
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonDown event of the eAkkuStackPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        private void eAkkuStackPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                // Opens the report filtered to the electric battery. The window is modeless, so
                // repeated clicks open more windows.
                Windows.WindowEszkozKimutatas akku = new Windows.WindowEszkozKimutatas(_deviceInformation, Babilon.Display.Windows.EszkozKimutatasTipus.ElektromosAkku) {
                    Owner = Application.Current.MainWindow,
                    ShowInTaskbar = false
                };
                akku.Show();
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "eAkkuStackPanel_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }

    }
}
