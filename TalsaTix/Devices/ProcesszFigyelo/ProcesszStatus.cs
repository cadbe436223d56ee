/*
 * Ok is 0, so a default-initialized ProcesszStatus reads as Ok.
 */
namespace TalsaTix.Devices.ProcesszFigyelo
{
    public enum ProcesszStatus
    {
        Ok = 0,
        NotRunning,
        CPUHiba,
        MemoriaHiba,
    }
}
