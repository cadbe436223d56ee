namespace TalsaTix.Devices
{
    /// <summary>
    /// Bus commands of the firmware upgrade through a router (Device.cs). Values as the device files
    /// send them by number: Clear 0x06, FlashWrite 0x0A and EndOfFlashWrite 0x0C (bootloaders),
    /// SetEszkozCim 24 (ProjectDevice, with PacketDeviceAddressEszkozTipus), KozosSendCommand 14
    /// (Command.K3_ROUTER_UTANI_SZOFTVERFRISSITES_BE/KI).
    /// </summary>
    public enum CommandTypeENUM : byte
    {
        Clear = 0x06,
        FlashWrite = 0x0A,
        EndOfFlashWrite = 0x0C,
        KozosSendCommand = 14,
        SetEszkozCim = 24,
    }
}
