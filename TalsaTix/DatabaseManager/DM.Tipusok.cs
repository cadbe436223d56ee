namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Codes that upgrade steps name for rows of older devices (V142 MultiRFIDReader access and failed-entry
    /// logs, V164 Mifare and exception-card reader logs, V169 the PULT devices). No device in this code base
    /// writes these log codes, so they get values that no reader here writes: on a database this code base
    /// made, those steps find no rows. PULT is the Infopult device type that the V169 step is named after.
    /// </summary>
    public partial class DM
    {
        private static class MultiRFIDReader
        {
            public static class Enums
            {
                public enum LogTipus : byte
                {
                    MRFR_LOG_HOZZAFERES = 248,
                    MRFR_LOG_HIBAS_BELEPTETES = 249,
                }
            }
        }

        private enum LogTipus : byte
        {
            Mifare = 248,
            ExceptionCard = 249,
        }

        private enum ESZKOZTIPUS
        {
            PULT = (int)TalsaTix.DatabaseManager.Entities.EszkozTipus.Infopult,
        }
    }
}
