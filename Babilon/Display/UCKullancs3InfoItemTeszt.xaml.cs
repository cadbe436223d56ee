namespace Babilon.Display {
    using TalsaTix.Devices;
    using TalsaTix.Devices.Kullancs3;
    using TalsaTix.WPF.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public partial class UCKullancs3InfoItemTeszt : DeviceInfoItem2 {
        /// <summary>
        /// Initializes a new instance of the <see cref="UCKullancs3InfoItemTeszt"/> class.
        /// </summary>
        public UCKullancs3InfoItemTeszt() {
            // Must run before anything else touches named elements such as lParancsCount or
            // popUpSmart.
            InitializeComponent();

            // The card's data is read on Loaded because the DataContext may be set after
            // construction or inherited from the parent.
            Loaded += new RoutedEventHandler(UCInfoItem_Loaded);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UCKullancs3InfoItemTeszt"/> class.
        /// </summary>
        /// <param name="di">The di.</param>
        public UCKullancs3InfoItemTeszt(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
            : this() {
            DataContext = di;
        }

        /// <summary>
        /// Handles the Loaded event of the UCInfoItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void UCInfoItem_Loaded(object sender, RoutedEventArgs e) {
            // Unsubscribes first so the lookup runs only once, even if the card is unloaded and
            // loaded again.
            Loaded -= UCInfoItem_Loaded;
            _deviceInformation = DataContext as TalsaTix.DatabaseManager.Entities.DeviceInformation;

            // Throws if the DataContext is not a DeviceInformation, or if its device id has no
            // entry in DictParancsList. The label binds to the collection's Count.
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[_deviceInformation.DBDevice.Id].OC;
        }

        /// <summary>
        /// Gets popup smart.
        /// </summary>
        /// <returns></returns>
        protected override Popup GetPopupSmart() {
            return popUpSmart;
        }

        /// <summary>
        /// Handles the Click event of the bEgyszeruBeallitasok control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e) {
            try {
                // This opens the Nyomkoveto settings window for this card, not the Router one.
                // Show is modeless, so repeated clicks open more windows.
                WindowKullancs3BeallitasNyomkoveto sbw = new WindowKullancs3BeallitasNyomkoveto(_deviceInformation) {
                    Owner = Application.Current.MainWindow,
                    ShowInTaskbar = false
                };
                sbw.Show();
            }
            catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }

        #region Event Handlers
        /// <summary>
        /// Handles the Closed event of the popUpSmart control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void popUpSmart_Closed(object sender, EventArgs e) {
            // A click on tbSmart closes the popup first. Leaving the button checked then lets that
            // same click uncheck it, so the popup does not reopen.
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
            // Any click on the popup background clears all four quick-menu toggles.
            tbMikorVoltBekapcsolva.IsChecked = false;
            tbMikorMozgott.IsChecked = false;
            tbMerreJart.IsChecked = false;
            tbMikorVoltTapon.IsChecked = false;

            // Keeps the click from bubbling up to the card's handlers.
            e.Handled = true;
        }

        #endregion
    }
}
