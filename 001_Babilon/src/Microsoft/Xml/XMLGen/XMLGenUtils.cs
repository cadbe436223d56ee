/*
 * Enumerations for the XML generator: bit-flag restriction facets, a four-state add/subtract
 * selector, and the three XML Schema whiteSpace handling modes.
 */
namespace Microsoft.Xml.XMLGen
{
    /// <summary>
    /// Each value is a distinct power of two, so facets combine with bitwise OR; for example Length
    /// | Pattern is 9.
    /// </summary>
    internal enum RestrictionFlags
    {
        Length = 1,
        MinLength = 2,
        MaxLength = 4,
        Pattern = 8,
        Enumeration = 0x10,
        WhiteSpace = 0x20,
        MaxInclusive = 0x40,
        MaxExclusive = 0x80,
        MinInclusive = 0x100,
        MinExclusive = 0x200,
        TotalDigits = 0x400,
        FractionDigits = 0x800,
    }

    internal enum AddSubtractState
    {
        StartPlusInc,
        StartMinusInc,
        MaxMinusInc,
        MinPlusInc,
    }

    /// <summary>
    /// Values match the XSD whiteSpace facet's preserve, replace and collapse options.
    /// </summary>
    internal enum XmlSchemaWhiteSpace
    {
        Preserve,
        Replace,
        Collapse,
    }
}
