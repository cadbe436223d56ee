namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// ESZKOZ_TIPUS ids of the device families whose log files the file report unpacks (values as
    /// in Parser and EszkozTipus). The six RFIDReader4 variants are 34-39 and the six RFIDReader4Pin
    /// variants 88-93; which variant has which id within a family is not known, and the report
    /// treats a family alike.
    /// </summary>
    public static class DBDeviceType
    {
        public const int RFIDReader = 1;
        public const int Kullancs = 2;
        public const int MultiRFIDReader = 9;
        public const int Patrol = 13;
        public const int Kullancs3NS = 17;
        public const int Infopult = 24;
        public const int Kullancs3 = 25;
        public const int RTKSentinelRemoteCan = 26;
        public const int Karpersely = 145;

        public const int SzimRFIDReader4 = 34;
        public const int KvikLockRFIDReader4 = 35;
        public const int HuzagolasRFIDReader4 = 36;
        public const int MagnetesRFIDReader4 = 37;
        public const int TurnstileRFIDReader4 = 38;
        public const int RFIDReader3 = 39;

        public const int SzimRFIDReader4Pin = 88;
        public const int KvikLockRFIDReader4Pin = 89;
        public const int HuzagolasRFIDReader4Pin = 90;
        public const int MagnetesRFIDReader4Pin = 91;
        public const int TurnstileRFIDReader4Pin = 92;
        public const int RFIDReader3Pin = 93;
    }
}
