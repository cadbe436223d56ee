/*
 * Shows one device's tile in its own window. The constructor asks GetInfoItemTipus for a tile type
 * based on the device's type id. It then builds that tile with the DeviceInformation as its only
 * constructor argument and adds it to the grid. The window's DataContext is set to the same
 * DeviceInformation, so the window and the tile both read the same device. The lookup is a plain
 * switch in which several ids can share one tile.
 */
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Elvelor.Display;
using TalsaTix.Devices.Kullancs3;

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
      // The device's own tile, the one its device tab shows; a type without a tile leaves the
      // grid empty.
      System.Type tipus = GetInfoItemTipus(di);
      if (tipus != null)
        gMain.Children.Add((UIElement)System.Activator.CreateInstance(tipus, di));
      #endregion

      // The tile already holds di through its constructor; this makes the window's own bindings
      // resolve against the same object.
      DataContext = di;
    }

    /// <summary>
    /// The tile (UC...InfoItem) of a device by its type id: its device tab and this window show
    /// the same one. A Kullancs3 has one per template, read from its status. Null for a type that
    /// has no tile.
    /// </summary>
    public static System.Type GetInfoItemTipus(DeviceInformation di)
    {
      // di.DBDevice and its EszkozTipus are dereferenced without checks, so both must be present.
      // Grouped cases map several ids to one tile, e.g. 2 and 145 both give UCKullancsInfoItem.
      switch (di.DBDevice.EszkozTipus.Id)
      {
        case 1:
          return typeof(UCRFIDReaderDeviceInfoItem);
        case 2:
        case 145:
          return typeof(UCKullancsInfoItem);
        case 4:
          return typeof(UCKullancs2InfoItem);
        case 5:
          return typeof(UCProcesszFigyeloInfoItem);
        case 6:
          return typeof(UCZonaVezerloInfoItem);
        case 7:
          return typeof(UCParkolohelyFigyeloInfoItem);
        case 8:
          return typeof(UCTotemOszlopInfoItem);
        case 9:
          return typeof(UCMultiRFIDReaderDeviceInfoItem);
        case 11:
          return typeof(UCAtfolyasMeroInfoItem);
        case 12:
          return typeof(UCGSMAtjelzoInfoItem);
        case 13:
          return typeof(UCPatrolInfoItem);
        case 14:
        case 22:
          return typeof(UCSMSKuldoInfoItem);
        case 17:
          return typeof(UCKullancs3NSInfoItem);
        case 24:
          return typeof(UCInfopultInfoItem);
        case 25:
          {
            // A missing status, or a status packet of a different type, leaves sbp null. The
            // template is then 0, e.g. AllapotPacket null → 0 → UCKullancs3InfoItemTeszt, the same
            // tile as any unlisted template.
            Kullancs3DisplayStatusBasePacket sbp = di.AllapotPacket == null ? null : di.AllapotPacket.StatusBasePacket as Kullancs3DisplayStatusBasePacket;
            switch (sbp == null ? 0 : sbp.Template)
            {
              case 1:
                return typeof(UCKullancs3InfoItemNyomkoveto);
              case 2:
                return typeof(UCKullancs3InfoItemNyomkovetoHomeroSzintjel);
              case 3:
                return typeof(UCKullancs3InfoItemRouter);
              case 4:
                return typeof(UCKullancs3InfoItemNyomkovetoRFID);
              default:
                return typeof(UCKullancs3InfoItemTeszt);
            }
          }
        case 26:
          return typeof(UCRTKSentinelRemoteCanInfoItem);
        case 30:
          return typeof(UCRFIDTerminalInfoItem);
        case 34:
        case 35:
        case 36:
        case 37:
        case 38:
        case 39:
          // The six ids 34–39 share this tile, as 88–93 share the pin variant below.
          return typeof(UCRFIDReader4InfoItem);
        case 46:
          return typeof(UCWeatherStationInfoItem);
        case 54:
          return typeof(UCTalsaTixWeatherStationInfoItem);
        case 63:
          return typeof(UCMunkaidoTerminalInfoItem);
        case 70:
          return typeof(UCTalsaTixWeatherStationRTKBazisInfoItem);
        case 71:
          return typeof(UCTalsaTixWeatherStationKisNodeInfoItem);
        case 72:
          return typeof(UCTalsaTixWeatherStationNagyNodeInfoItem);
        case 73:
          return typeof(UCTalsaTixWeatherStationBazisInfoItem);
        case 77:
          return typeof(UCAdagoloInfoItem);
        case 88:
        case 89:
        case 90:
        case 91:
        case 92:
        case 93:
          return typeof(UCRFIDReader4PinInfoItem);
        case 96:
          return typeof(UCOVFMeteorologiaInfoItem);
        case 150:
          return typeof(UCTalsaTixBSSDInfoItem);
      }
      // Any id not listed, e.g. 3 or 10, ends here, and the constructor then adds no tile.
      return null;
    }
  }
}
