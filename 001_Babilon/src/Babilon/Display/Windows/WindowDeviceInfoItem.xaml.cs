using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Elvelor.Display;

namespace Babilon.Display.Windows
{
  /// <summary>
  /// Interaction logic for WindowDeviceInfoItem.xaml
  /// </summary>
  public partial class WindowDeviceInfoItem : Window
  {
    public WindowDeviceInfoItem(DeviceInformation di)
    {
      InitializeComponent();

      #region Eszközök
      // Picks the detail control by device type id; both 2 and 145 use the same control. Any other
      // id leaves the grid empty.
      switch (di.DBDevice.EszkozTipus.Id)
      {
        case 2:
        case 145:
          {
            var ii = new UCKullancsInfoItem(di);
            gMain.Children.Add(ii);
          }
          break;
        case 4:
          {
            var ii = new UCKullancs2InfoItem(di);
            gMain.Children.Add(ii);
          }
          break;
        case 13:
          {
            var ii = new UCPatrolInfoItem(di);
            gMain.Children.Add(ii);
          }
          break;
        case 17:
          {
            var ii = new UCKullancs3NSInfoItem(di);
            gMain.Children.Add(ii);
          }
          break;
        case 54:
          {
            var ii = new UCTalsaTixWeatherStationInfoItem(di);
            gMain.Children.Add(ii);
          }
          break;
        case 46:
          {
            var ii = new UCWeatherStationInfoItem(di);
            gMain.Children.Add(ii);
          }
          break;
      }
      #endregion

      // Set after the child control is added, so the whole window binds to the same
      // DeviceInformation.
      DataContext = di;
    }
  }
}
