/*
 * Combines a device's bus address, record id and DBDevice entry with settable boolean change and
 * connection flags and with processing entry points. Init receives an ILowLevelDevice, and
 * received packets are handed over one ReceivedPacket per call.
 */
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Xml;

namespace TalsaTix.Devices
{
    public interface IDevice
    {
        #region Properties of device
        byte DeviceAddress { get; set; }
        uint EszkozRekordId { get; }
        bool IsUjBeallitas { get; set; }
        bool IsUjBeallitasPC { get; set; }
        bool IsUjDinamikusBeallitas { get; set; }
        bool IsUjParancs { get; set; }
        bool IsDBDeviceRefreshed { get; set; }
        bool IsUjStruktura { get; set; }
        bool IsConnected { get; set; }
        DBDevice DBDevice { get; }
        #endregion

        #region Process functions
        void Init(ILowLevelDevice device);
        void StartProcessBase();
        void MainProcess();
        void EndProcessBase();
        void DeviceReceivedPacketListProcessBase(ReceivedPacket rp);
        #endregion
    }
}
