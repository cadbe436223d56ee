/*
 * Four implicitly numbered states, 0 to 3; default is StartPlusInc.
 */
namespace Microsoft.Xml.XMLGen
{
    internal enum AddSubtractState
    {
        StartPlusInc,
        StartMinusInc,
        MaxMinusInc,
        MinPlusInc
    }
}
