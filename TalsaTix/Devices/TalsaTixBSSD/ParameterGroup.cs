namespace TalsaTix.Devices
{
    /// <summary>
    /// Parameter groups as the TalsaTixBSSD, TalsaTixWeatherStationBazis and RFIDTerminal settings
    /// name them; the numbers are those of ParameterGroups, which holds the tab titles.
    /// </summary>
    public static class ParameterGroup
    {
        public const int Altalanos = ParameterGroups.Altalanos;
        public const int Kommunikacio = ParameterGroups.Kommunikacio;
        public const int Menedzsment = ParameterGroups.Menedzsment;
        public const int Log = ParameterGroups.Log;
        public const int Meroszenzorok = ParameterGroups.Meroszenzorok;
        public const int EMC = ParameterGroups.EMC;
        public const int IdleStateGroup = ParameterGroups.IdleStateGroup;
        public const int NetGroup = ParameterGroups.NetGroup;
        public const int Biometria = ParameterGroups.Biometria;
    }
}
