namespace TalsaTix.Devices.Kullancs2
{
    /// <summary>
    /// Display of a one-bit Kullancs2 value, stored in AData.DataValueType (the DataValueTypes
    /// codes; the plain 0 the same list writes is LogicalTrueFalse).
    /// </summary>
    public enum Kullancs2DigitalDataType
    {
        LogicalTrueFalse = 0,
        LogicalOnOff = 1,
        PULSE = 2,
    }

    /// <summary>
    /// Display of an analog Kullancs2 value, stored in AData.DataValueType.
    /// </summary>
    public enum Kullancs2AnalogDataType
    {
        FloatDigit = 0,
    }

    /// <summary>
    /// PARANCS.ALLAPOT the Kullancs2 server logic sets once a command is carried out.
    /// </summary>
    public enum DBParancsAllapotTipus
    {
        VegrehajtvaParameterekElter = TalsaTix.DatabaseManager.Entities.DBParancsAllapot.Elvegezve,
    }
}
