/*
 * XML Schema facet flags as distinct powers of two that combine with |, e.g. MinLength|MaxLength
 * is 0x6, and zero means none.
 */
using System;

namespace Microsoft.Xml.XMLGen
{
    [Flags]
    internal enum RestrictionFlags
    {
        Length = 0x1,
        MinLength = 0x2,
        MaxLength = 0x4,
        Pattern = 0x8,
        Enumeration = 0x10,
        WhiteSpace = 0x20,
        MaxInclusive = 0x40,
        MaxExclusive = 0x80,
        MinInclusive = 0x100,
        MinExclusive = 0x200,
        TotalDigits = 0x400,
        FractionDigits = 0x800
    }
}
