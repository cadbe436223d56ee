using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Szerver
{
    /// <summary>
    /// Factory for the virtual channel: VirtualLowLevelServer keeps one always-connected
    /// ProjectDevice on it, which hosts the virtual devices of the channel.
    /// </summary>
    public class VirtualDeviceImplementation : DeviceImplementation
    {
        public VirtualDeviceImplementation(FormSzerver form, DBCsatorna csatorna)
            : base(form, csatorna)
        {
        }
    }
}
