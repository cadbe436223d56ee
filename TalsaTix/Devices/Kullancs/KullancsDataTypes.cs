namespace TalsaTix.Localization
{
    /// <summary>
    /// Wire layout of a Kullancs status field, stored in AData.DataCommunicationType. Byte and
    /// Short are the shared DataCommunicationTypes codes; the rest are Kullancs-only conversions.
    /// </summary>
    public enum DataDatabaseCommunicationType
    {
        Byte = 0,
        Short = 3,
        BoolFromInt = 16,
        Szorzo100000 = 17,
        Szorzo0_1 = 18,
    }

    /// <summary>
    /// Column type of a Kullancs status field, stored in AData.DataDatabaseType: the
    /// DataDatabaseTypes codes, with GPS coordinates in a double column.
    /// </summary>
    public enum DataDatabaseSQLType
    {
        Smallint = 0,
        Lat = 3,
    }
}
