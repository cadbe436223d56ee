/*
 * Base WPF control that keeps device information keyed by 32-bit id in an observable dictionary
 * and sets itself as its own binding source, so its XAML can bind to ODDeviceInformation.
 * Assigning a different dictionary raises PropertyChanged, while ClearAllDeviceInfoItem empties
 * the current one in place. The remove and refresh hooks are virtual and empty here, so derived
 * controls decide what they do.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using System.ComponentModel;
using TalsaTix.Classes;
using Newtonsoft.Json.Bson;

namespace Babilon.Display
{
    public partial class UCDeviceInfoBase : UserControl, IDeviceInfoControl, INotifyPropertyChanged
    {
        public UCDeviceInfoBase()
        {
            InitializeComponent();
            ODDeviceInformation = new ObservableDictionary<UInt32, DeviceInformation>();
            // Bindings in this control's XAML resolve against its own properties, not against a
            // DataContext inherited from the parent.
            this.DataContext = this;
            this.Loaded += new RoutedEventHandler(UCDeviceInfoBase_Loaded);
        }


        public ObservableDictionary<UInt32, DeviceInformation> ODDeviceInformation
        {
            get { return _odDeviceInformation; }
            set 
            {
                // Reassigning the same instance raises no notification.
                if (_odDeviceInformation != value)
                {
                    _odDeviceInformation = value;
                    OnPropertyChanged("ODDeviceInformation");
                }
            }
        } ObservableDictionary<UInt32, DeviceInformation> _odDeviceInformation;


        public Dictionary<UInt32, DeviceInformation> DictDeviceInformation
        {
            get
            {
                return ODDeviceInformation.Dict;
            }
        }


        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        private void UCDeviceInfoBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so its body runs only on the first Loaded event.
            this.Loaded -= new RoutedEventHandler(UCDeviceInfoBase_Loaded);
        }

        public virtual void RemoveDeviceInfoItem(UInt32 id)
        {
           
        }


        public virtual void RefreshDeviceInfoItem(DeviceInformation di)
        {

        }

        public void ClearAllDeviceInfoItem()
        {
            // Clears the existing instance rather than replacing it, so no PropertyChanged for
            // ODDeviceInformation is raised here.
            ODDeviceInformation.Clear();
        }
    }
}
