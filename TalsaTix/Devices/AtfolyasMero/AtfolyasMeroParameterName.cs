/*
 * Names five byte-valued parameter codes, 0x01 to 0x05, in declaration order without gaps.
 */
namespace TalsaTix.Devices.AtfolyasMero
{
    public enum AtfolyasMeroParameterName : byte
    {
        TANKOLAS_HATARIDO = 0x01,
        IMPULZUS_EGYSEG = 0x02,
        NYELV = 0x03,
        IMPULZUS_SZABALYTALAN = 0x04,
        SZABALYTALAN_TIUMEOUT = 0x05
    };
}
