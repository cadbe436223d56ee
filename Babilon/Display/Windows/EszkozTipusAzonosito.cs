namespace Babilon.Display.Windows
{
    /// <summary>
    /// ESZKOZ_TIPUS ids the device report window branches on; the values are those of EszkozTipus
    /// and the Parser switches. The old trackers (RadioTrax, RMKDisplay, RMKReader) are the types
    /// whose old log report ParserDisplay serves (2, 145, 4). RadioTimer has no id anywhere in the
    /// code or data; -1 matches no type, and its case adds no report, as for an unlisted type.
    /// </summary>
    public static class EszkozTipusAzonosito
    {
        public const int RFIDReader_Id = 1;
        public const int RadioTrax_Id = 2;
        public const int RMKReader_Id = 4;
        public const int ZonaVezerlo_Id = 6;
        public const int MultiRFIDReader_Id = 9;
        public const int AtfolyasMero_Id = 11;
        public const int GsmAtjelzo_Id = 12;
        public const int Patrol_Id = 13;
        public const int Kullancs3NS_Id = 17;
        public const int GSM_Atjelzo_Atado_Id = 22;
        public const int Infopult_Id = 24;
        public const int Kullancs3_Id = 25;
        public const int RTKSentinelRemoteCan_Id = 26;
        public const int RFIDReaderWithTerminal_Id = 30;
        public const int RFIDReader4_Id = 34;
        public const int RFIDReader4_Id_2 = 35;
        public const int RFIDReader4_Id_3 = 36;
        public const int RFIDReader4_Id_4 = 37;
        public const int RFIDReader4_Id_5 = 38;
        public const int RFIDReader4_Id_6 = 39;
        public const int WeatherStation_Id = 46;
        public const int TalsaTix_WeatherStation = 54;
        public const int MunkaidoTerminal_Id = 63;
        public const int FireControlStationCommon_Id = 70;
        public const int SimpleWeatherControlStation_Id = 71;
        public const int TalsaTix_WeatherStation2 = 72;
        public const int TalsaTix_WeatherStation_Common = 73;
        public const int RFIDReader4Pin_Id = 88;
        public const int RFIDReader4Pin_Id_2 = 89;
        public const int RFIDReader4Pin_Id_3 = 90;
        public const int RFIDReader4Pin_Id_4 = 91;
        public const int RFIDReader4Pin_Id_5 = 92;
        public const int RFIDReader4Pin_Id_6 = 93;
        public const int KombinaltMeteorologiaSimpleWeatherStation_Id = 96;
        public const int RMKDisplay_Id = 145;
        public const int BouletteStatistikaSzellemutca_Id = 150;
        public const int RadioTimer_Id = -1;
    }
}
