using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Log codes that NaploRepository writes into a device's ESZKOZ_NAPLO_{id} table for events the server
    /// detects itself; the values are the server-side codes of LogType.
    /// </summary>
    public static class NaploState
    {
        public enum NaploRekordLogtipusKod
        {
            Teruletelhagyas = LogType.HIBA_TERULET_PC,
            TeruletreVisszateres = LogType.HIBA_TERULET_PC_OK,
            KartyaAzonositas = LogType.KARTYA_AZONOITAS_PC,
            UtvonalCsomopontAzonositas = LogType.UTVONAL_CSOMOPONT_AZONOSITAS_PC,
            UtvonalStart = LogType.UTVONAL_START_PC,
        }
    }
}
