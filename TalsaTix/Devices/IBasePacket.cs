/*
 * Extends IPacket with command, address and packet id, each a settable byte.
 */
using TalsaTix.Communications;

namespace TalsaTix.Devices
{
    public interface IBasePacket : IPacket
    {
        byte Command { get; set; }
        byte Address { get; set; }
        byte PacketID { get; set; }
    }
}
