/*
 * Contract for a control that holds DeviceInformation items in an observable dictionary keyed by
 * UInt32 id, with refresh, remove and clear.
 */
using System;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display
{
    public interface IDeviceInfoControl
    {
        ObservableDictionary<UInt32, DeviceInformation> ODDeviceInformation { get; }

        void RefreshDeviceInfoItem(DeviceInformation di);

        void RemoveDeviceInfoItem(UInt32 id);

        void ClearAllDeviceInfoItem();
    }
}
