/*
 * WPF code-behind for a control that shows one device and lets the user open its settings window
 * or send it two commands. The DeviceInformation passed to the constructor becomes the
 * DataContext, and the one-time Loaded handler copies it into _deviceInformation and binds
 * lParancsCount. The button handlers read _deviceInformation, so they rely on Loaded having run.
 * The tbSmart toggle and popUpSmart are kept in step by three handlers.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using Babilon.Display;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Babilon.Display;

namespace Elvelor.Display
{
    /// <summary>
    /// Interaction logic for UCTalsaTixWeatherStationBazisInfoItem.xaml
    /// </summary>
    public partial class UCTalsaTixWeatherStationBazisInfoItem : DeviceInfoItem2
    {
        public UCTalsaTixWeatherStationBazisInfoItem()
        {
            InitializeComponent();
            this.Loaded += UCInfoItem_Loaded;
        }
        public UCTalsaTixWeatherStationBazisInfoItem(DeviceInformation di)
            : this()
        {
            this.DataContext = di;
        }

        /// <summary>
        /// Unsubscribing first limits this to one run, because WPF raises Loaded again each time
        /// the control re-enters the visual tree. A DataContext that is not a DeviceInformation
        /// becomes null here, and reading DBDevice then throws.
        /// </summary>
        void UCInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= UCInfoItem_Loaded;

            var deviceInformation = this.DataContext as DeviceInformation;
            _deviceInformation = deviceInformation;

            lParancsCount.DataContext = DataSources.Instance.DictParancsList[deviceInformation.DBDevice.Id].OC;
        }

        protected override Popup GetPopupSmart()
        {
            return this.popUpSmart;
        }
        /// <summary>
        /// ParserDisplay chooses the settings window for this device. Setting the main window as
        /// owner keeps the new window above it. Show returns at once, so the window is modeless.
        /// Any failure is logged and reported rather than escaping the click.
        /// </summary>
        protected void bEgyszeruBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Window w = ParserDisplay.GetWindowEszkozBeallitas(_deviceInformation);
                w.Owner = System.Windows.Application.Current.MainWindow;
                w.ShowInTaskbar = false;
                w.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// The toggle is left alone while the pointer is over it, so that the toggle's own click
        /// sets its state. Otherwise it is unchecked to match the closed popup.
        /// </summary>
        private void popUpSmart_Closed(object sender, EventArgs e)
        {
            if (!tbSmart.IsMouseOver)
                tbSmart.IsChecked = false;
        }
        private void tbSmart_Checked(object sender, RoutedEventArgs e)
        {
            this.popUpSmart.IsOpen = true;
        }
        private void tbSmart_Unchecked(object sender, RoutedEventArgs e)
        {
            this.popUpSmart.IsOpen = false;
        }
        /// <summary>
        /// Marking the press handled stops it from bubbling past this grid to the control's
        /// ancestors.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }


        /// <summary>
        /// Inserts an ONTOZES_BE command for this device with its default parameter string from
        /// Command.DictParancs, and stores the result in DataSources.Instance.DBParancsAct. The
        /// confirmation is shown only after the insert returns. A failed lookup or insert is logged
        /// and shown instead.
        /// </summary>
        protected virtual void bOntozesBe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSources.Instance.DBParancsAct = new TalsaTix.DatabaseManager.ParancsRepository(DataSources.Instance.CreateRepositoryInfo()).InsertParancs(this._deviceInformation.DBDevice, (uint)Command.ONTOZES_BE, Command.DictParancs[(uint)Command.ONTOZES_BE].ParameterekString);
                Program.ShowInformationMessageBox("Öntözés parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOntozesBe_Click", "Hiba az Öntözés parancs kiadásakor!");
            }
        }
        /// <summary>
        /// Follows the same steps as bOntozesBe_Click but uses the ONTOZES_KI code, so it also
        /// overwrites DBParancsAct.
        /// </summary>
        protected virtual void bOntozesKi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSources.Instance.DBParancsAct = new TalsaTix.DatabaseManager.ParancsRepository(DataSources.Instance.CreateRepositoryInfo()).InsertParancs(this._deviceInformation.DBDevice, (uint)Command.ONTOZES_KI, Command.DictParancs[(uint)Command.ONTOZES_KI].ParameterekString);
                Program.ShowInformationMessageBox("Öntözés kikapcsolás kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOntozesKi_Click", "Hiba az Öntözés kikapcsolásakor!");
            }
        }
    }
}
