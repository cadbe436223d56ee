/*
 * Bus addresses: 0 broadcast, 1 router, StartAddress 32, 255 addressing.
 */
namespace TalsaTix.Devices
{
    public enum Address
    {
        Broadcast = 0,
        Router = 1,
        StartAddress = 32,
        Addressing = 255,
    }
}
