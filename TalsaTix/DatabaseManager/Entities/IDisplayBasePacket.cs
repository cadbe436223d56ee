/*
 * Extends IPacket with a settable command byte and a 32-bit device id.
 */
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public interface IDisplayBasePacket : IPacket
    {
        byte Command { get; set; }
        uint DeviceId { get; set; }
    }
}
