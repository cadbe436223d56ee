/*
 * Packet whose content is exposed as a raw byte array.
 */
using TalsaTix.Communications;

namespace TalsaTix.Devices
{
    public interface ILog : IPacket
    {
        byte[] Adat { get; }
    }
}
