/*
 * Shows one process-monitor device as a list item. A constructor puts the DeviceInformation in
 * DataContext, and the first Loaded event copies it into the inherited _deviceInformation field
 * and binds lParancsCount to that device's entry in DataSources.Instance.DictParancsList.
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
    /// Interaction logic for UCProcesszFigyeloInfoItem.xaml
    /// </summary>
    public partial class UCProcesszFigyeloInfoItem : DeviceInfoItem2
    {
        public UCProcesszFigyeloInfoItem()
            : base()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UCProcesszFigyeloInfoItem_Loaded);
        }

        public UCProcesszFigyeloInfoItem(DeviceInformation di)
            : this()
        {
            this.DataContext = di;
        }

        /// <summary>
        /// Object initialization func after Loaded event
        /// </summary>
        private void UCProcesszFigyeloInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // When Loaded fires, DataContext must hold a DeviceInformation whose DBDevice.Id is a
            // key in DictParancsList. Detaching the handler keeps this from running again on later
            // loads.
            this.Loaded -= new RoutedEventHandler(UCProcesszFigyeloInfoItem_Loaded);
            DeviceInformation di = this.DataContext as DeviceInformation;
            _deviceInformation = di;

            // Command Label DataContext
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;

        }

      
    }
}
