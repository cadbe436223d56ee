/*
 * Byte-backed enum with two explicit codes, 1 and 2.
 */
namespace TalsaTix.Devices.TotemOszlop
{
    public enum TotemOszlopParameterName : byte
    {
        MODULOK_SZAMA_X = 1,
        MODULOK_SZAMA_Y = 2,
    }
}
