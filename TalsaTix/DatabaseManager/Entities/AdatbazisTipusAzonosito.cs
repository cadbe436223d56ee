/*
 * Numbers the value types storable in the database, from CHAR at 1 through D_FLOAT at 10, so zero
 * is not among them.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Az adatbázisban tárolható felsorolási típusok.
    /// </summary>
    public enum AdatbazisTipusAzonosito : int
    {
        CHAR = 1,
        STRING_32 = 2,
        STRING_250 = 3,
        BYTE = 4,
        UINT16 = 5,
        INT32 = 6,
        UINT32 = 7,
        DOUBLE_PRECISION = 8,
        DATETIME = 9,
        D_FLOAT = 10,
    }
}
