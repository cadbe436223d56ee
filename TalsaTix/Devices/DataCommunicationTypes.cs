/*
 * Four enums, each starting at 0, describe a data value: how it is carried in communication, which
 * database type holds it, which conversion applies to it and which kind of value it is.
 */
using System;

namespace TalsaTix.Devices
{
    public enum DataCommunicationTypes
    {
        Byte = 0,
        SByte = 1,
        UInt16 = 2,
        Int16 = 3,
        BitPonalt = 4,
        BitNegalt = 5,
        UInt32 = 6,
        Int32 = 7,
        Int64 = 8,
        GPSKoordinata = 9,
        Analog1Byte = 10,
        Analog2Byte = 11,
        Frekvencia2Byte = 12,
        Frekvencia1Byte = 13,
        Time = 14,
        Bool = 15,
    }
    public enum DataDatabaseTypes
    {
        Smallint = 0,
        Integer = 1,
        Bigint = 2,
        Double = 3,    
        String_32 = 4,
        String_250 = 5,
    }
    public enum DataConversionTypes
    {
        Nincs = 0,
        GPSSebesseg = 1,
        GSMTerero = 2,
        Kullancs2Akku = 3,
        Szorzas = 4,
        Osztas = 5,
        Osztas16Szorzas10 = 6,
    }
    public enum DataValueTypes
    {
        IgenNem = 0,
        VanNincs = 1,
        MagasAlacsony = 2,
        ErvenyesErvenytelen = 3,
        // Kullancs
        Bool = IgenNem,
        Normal = 4,
        Place6 = 5,
    }

}
