using System;
using System.IO;

namespace Babilon.Szerver
{
    /// <summary>
    /// Settings of one firmware upgrade through a router device (Device.cs): the firmware file, its
    /// folder, the packet interpreter to switch to (0 SLDAXE, 1 SL2DAXE), the synchronisation
    /// before the upgrade (0 none, 1 byte, 2 address), the forced upgrade flag and the flash
    /// packet size.
    /// </summary>
    public class FirmwareSettings
    {
        public FileInfo FirmwareFile { get; set; }
        public string FirmwareFolderPath { get; set; }
        public int PacketInterpreter { get; set; }
        public int IsByteSync { get; set; }
        public int ForceUpgrade { get; set; }
        public int BootLoaderPacketSize { get; set; }

        public FirmwareSettings()
        {
            FirmwareFolderPath = "";
            PacketInterpreter = 1;
            BootLoaderPacketSize = ConfigSettings.BootLoaderPacketSize;
        }

        public void SetFirmwareSettingsFromFile(FileInfo firmwareFile, string firmwareFolderPath)
        {
            FirmwareFile = firmwareFile;
            FirmwareFolderPath = firmwareFolderPath;
        }

        public string ToStrinAll()
        {
            return String.Format("FirmwareFile: {0}, FirmwareFolderPath: {1}, PacketInterpreter: {2}, IsByteSync: {3}, ForceUpgrade: {4}, BootLoaderPacketSize: {5}",
                FirmwareFile == null ? "" : FirmwareFile.FullName, FirmwareFolderPath, PacketInterpreter, IsByteSync, ForceUpgrade, BootLoaderPacketSize);
        }
    }
}
