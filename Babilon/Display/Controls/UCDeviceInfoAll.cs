using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Device tab of the devices page: lists the devices that Filter lets through, each by its own
    /// tile (a type without a tile by its name); a double click opens the device's info window.
    /// DisplayProjectDevice feeds it through RefreshDeviceInfoItem whenever a device-information
    /// packet arrives, so a device moves between the tabs as its state changes.
    /// </summary>
    public class UCDeviceInfoAll : UCDeviceInfoBase
    {
        public UCDeviceInfoAll()
            : base()
        {
            wpUCDeviceInfoItem.ItemsSource = ODDeviceInformation.OC;
            wpUCDeviceInfoItem.ItemTemplateSelector = new DeviceInfoItemTemplateSelector();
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
                if (!benne)
                {
                    // The tiles bind their command counter to the device's entry on Loaded; a
                    // device without a command yet gets an empty one.
                    if (!DataSources.Instance.DictParancsList.ContainsKey(di.DBDevice.Id))
                        DataSources.Instance.DictParancsList.Add(di.DBDevice.Id, new ObservableDictionary<UInt32, DBParancs>());
                    ODDeviceInformation.Add(di.DBDevice.Id, di);
                }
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

    /// <summary>
    /// The template of a device in a tab: its tile, which takes the DeviceInformation as its
    /// DataContext, or its name when its type has no tile.
    /// </summary>
    public class DeviceInfoItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DeviceInformation di = item as DeviceInformation;
            Type tipus = di == null ? null : Windows.WindowDeviceInfoItem.GetInfoItemTipus(di);
            FrameworkElementFactory fef = new FrameworkElementFactory(tipus ?? typeof(TextBlock));
            if (tipus == null) fef.SetBinding(TextBlock.TextProperty, new Binding("DBDevice.Nev"));
            return new DataTemplate { VisualTree = fef };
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
