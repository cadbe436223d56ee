namespace Babilon.Display {
    using TalsaTix.Devices;
    using TalsaTix.Devices.Kullancs3;
    using TalsaTix.WPF.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public partial class UCKullancs3InfoItemRouter : DeviceInfoItem2 {
        /// <summary>
        /// Initializes a new instance of the <see cref="UCKullancs3InfoItemRouter"/> class.
        /// </summary>
        public UCKullancs3InfoItemRouter() {
            // Must run before anything else touches named elements such as lParancsCount or
            // popUpSmart, since the generated fields stay null until the markup is loaded.
            InitializeComponent();

            // The card's data is read on Loaded rather than in the constructor, because the
            // DataContext may be set after construction or inherited from the parent.
            Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UCKullancs3InfoItemRouter"/> class.
        /// </summary>
        /// <param name="di">The di.</param>
        public UCKullancs3InfoItemRouter(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
            : this() {
            // This DataContext is read on Loaded to pick the device and its command list, so it
            // has to be a DeviceInformation by then.
            DataContext = di;
        }

        /// <summary>
        /// Handles the Loaded event of the UCInfoItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void UCInfoItem_Loaded(object sender, RoutedEventArgs e) {
            // Unsubscribes first so the lookup runs only once, even if the card is unloaded and
            // loaded again when it moves around the dashboard.
            Loaded -= UCInfoItem_Loaded;
            // The "as" cast gives null when the DataContext is not a DeviceInformation, and the
            // next line then throws.
            _deviceInformation = DataContext as TalsaTix.DatabaseManager.Entities.DeviceInformation;

            // The indexer throws KeyNotFoundException if the device has no entry in
            // DictParancsList, so the entry must exist before the card loads. The label binds to
            // Count, so its value follows the collection as commands are added or removed.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[_deviceInformation.DBDevice.Id].OC;
        }


        /// <summary>
        /// Handles the Click event of the bEgyszeruBeallitasok control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e) {
            try {
                WindowKullancs3BeallitasRouter sbw = new WindowKullancs3BeallitasRouter(_deviceInformation) {
                    Owner = Application.Current.MainWindow,
                    ShowInTaskbar = false
                };
                // Show is modeless, so every click opens another settings window. Owner keeps the
                // window above the main window, and ShowInTaskbar false keeps it out of the
                // taskbar.
                sbw.Show();
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Gets popup smart.
        /// </summary>
        /// <returns></returns>
        protected override Popup GetPopupSmart() {
            return popUpSmart;
        }

        #region Event Handlers
        /// <summary>
        /// Handles the Closed event of the popUpSmart control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void popUpSmart_Closed(object sender, EventArgs e) {
            // StaysOpen False closes the popup on any outside click, including a click on tbSmart
            // itself. Leaving it checked while the mouse is over tbSmart lets that click uncheck
            // the button, so the popup is not reopened straight away.
            if (!tbSmart.IsMouseOver)
                tbSmart.IsChecked = false;
        }

        /// <summary>
        /// Handles the Checked event of the tbSmart control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void tbSmart_Checked(object sender, RoutedEventArgs e) {
            popUpSmart.IsOpen = true;
        }

        /// <summary>
        /// Handles the Unchecked event of the tbSmart control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void tbSmart_Unchecked(object sender, RoutedEventArgs e) {
            popUpSmart.IsOpen = false;
        }

        /// <summary>
        /// A kártyát tartalmazó gridden történő kattintást illetve érintést kezeli le, ha erre kerülne sor.
        /// </summary>
        /// <param name="sender">Az eseményt közvetlenül kiváltó object.</param>
        /// <param name="e">Az eseményhez tartozó argumentumok.</param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Marks the click handled so it does not bubble up to the card's own mouse handlers.
            e.Handled = true;
        }

        #endregion
    }
}
