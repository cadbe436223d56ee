using System;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Device tab of the devices page: lists the devices that Filter lets through, each by name;
    /// a double click opens the device's info window. DisplayProjectDevice feeds it through
    /// RefreshDeviceInfoItem whenever a device-information packet arrives, so a device moves
    /// between the tabs as its state changes.
    /// </summary>
    public class UCDeviceInfoAll : UCDeviceInfoBase
    {
        public UCDeviceInfoAll()
            : base()
        {
            wpUCDeviceInfoItem.ItemsSource = ODDeviceInformation.OC;
            wpUCDeviceInfoItem.DisplayMemberPath = "DBDevice.Nev";
            wpUCDeviceInfoItem.MouseDoubleClick += delegate (object sender, MouseButtonEventArgs e)
            {
                System.Windows.FrameworkElement fe = e.OriginalSource as System.Windows.FrameworkElement;
                DeviceInformation di = fe == null ? null : fe.DataContext as DeviceInformation;
                if (di != null) new Windows.WindowDeviceInfoItem(di) { Owner = System.Windows.Application.Current.MainWindow }.Show();
            };
        }

        protected virtual bool Filter(DeviceInformation di)
        {
            return true;
        }

        public override void RefreshDeviceInfoItem(DeviceInformation di)
        {
            bool benne = ODDeviceInformation.ContainsKey(di.DBDevice.Id);
            if (Filter(di))
            {
                if (!benne) ODDeviceInformation.Add(di.DBDevice.Id, di);
            }
            else if (benne)
            {
                ODDeviceInformation.Remove(di.DBDevice.Id);
            }
        }

        public override void RemoveDeviceInfoItem(UInt32 id)
        {
            if (ODDeviceInformation.ContainsKey(id)) ODDeviceInformation.Remove(id);
        }
    }

    public class UCDeviceInfoOnline : UCDeviceInfoAll
    {
        protected override bool Filter(DeviceInformation di)
        {
            return di.DBCsatlakozas != null && di.DBCsatlakozas.IsOnline;
        }
    }

    public class UCDeviceInfoOffline : UCDeviceInfoAll
    {
        protected override bool Filter(DeviceInformation di)
        {
            return di.DBCsatlakozas == null || !di.DBCsatlakozas.IsOnline;
        }
    }

    public class UCDeviceInfoError : UCDeviceInfoAll
    {
        protected override bool Filter(DeviceInformation di)
        {
            return di.AllapotPacket != null && di.AllapotPacket.StatusBasePacket != null && di.AllapotPacket.StatusBasePacket.IsError;
        }
    }

    /// <summary>
    /// Tab of one of the user's own device groups: the devices of the group.
    /// </summary>
    public class UCDeviceInfoSajat : UCDeviceInfoAll
    {
        public UCDeviceInfoSajat(DBSajatEszkozCsoport eszkozCsoport)
            : base()
        {
            EszkozCsoport = eszkozCsoport;
        }

        public DBSajatEszkozCsoport EszkozCsoport { get; private set; }

        protected override bool Filter(DeviceInformation di)
        {
            return EszkozCsoport.ODEszkozok.ContainsKey(di.DBDevice.Id);
        }
    }
}
