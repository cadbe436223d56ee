/*
 * Shows one DeviceInformation as a tile built on DeviceInfoItem2. On first load it stores the
 * bound device in _deviceInformation and binds lParancsCount to the command collection kept under
 * the device's database id. The tbSmart toggle and popUpSmart are kept in step with each other,
 * and the settings button opens a window that does not block and is owned by the main window.
 */
using Babilon.Display.Windows;
using TalsaTix.Devices.MunkaidoTerminal;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Windows.Input;

namespace Babilon.Display
{
  /// <summary>
  /// UCMunkaidoTerminalInfoItem.xaml interakciós logikája
  /// </summary>
  public partial class UCMunkaidoTerminalInfoItem : DeviceInfoItem2
  {

    public UCMunkaidoTerminalInfoItem()
    {
      InitializeComponent();
      // Setup waits for Loaded because it reads DataContext, which the second constructor sets
      // only after this one returns.
      Loaded += UCInfoItem_Loaded;

    }


    public UCMunkaidoTerminalInfoItem(DeviceInformation di)
      : this()
    {
      DataContext = di;
    }

    private void UCInfoItem_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // Unsubscribing makes the setup run once even if the control is loaded again.
      Loaded -= UCInfoItem_Loaded;
      DeviceInformation di = DataContext as DeviceInformation;
      _deviceInformation = di;
      // Throws if DataContext is not a DeviceInformation, or if DictParancsList has no entry for
      // the device id.
      lParancsCount.DataContext = DataSources.Instance.DictParancsList[di.DBDevice.Id].OC;
    }

    protected override void bNaplo_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      base.bNaplo_Click(sender, e);
      // Closes the popup after the base log action so it does not stay open over it.
      popUpSmart.IsOpen = false;
    }
    protected void bEgyszeruBeallitasok_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      try
      {
        WindowMunkaidoTerminalBeallitas wmtb = new WindowMunkaidoTerminalBeallitas(_deviceInformation) { Owner = System.Windows.Application.Current.MainWindow, ShowInTaskbar = false };
        wmtb.Show();
      }
      catch (Exception ex)
      {
        Program.LogExceptionAndMessageBox(ex, "bEgyszeruBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
      }
    }


    private void popUpSmart_Closed(object sender, EventArgs e)
    {


      // When the pointer is over the toggle, the click that closed the popup goes on to reach the
      // toggle itself, so resetting IsChecked here too would let that click check it again and
      // reopen the popup.
      if (!tbSmart.IsMouseOver)
        tbSmart.IsChecked = false;

    }

    private void tbSmart_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
      popUpSmart.IsOpen = true;

    }

    private void tbSmart_Unchecked(object sender, System.Windows.RoutedEventArgs e)
    {
      popUpSmart.IsOpen = false;
    }

    private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Marks the click handled so it does not bubble up to parent elements.
      e.Handled = true;
    }




  }
}
