namespace TalsaTix.Communications
{
    /// <summary>
    /// Interpreter-ek típusa ezt a típust az IInterpreter.Name tulajdonságban kapod meg visa
    /// </summary>
    public enum InterpreterTypes
    {
        /// <summary>
        /// Ismeretlen modul
        /// </summary>
        UNKOWN,

        /// <summary>
        /// Daxe modulok hálózati címekkel, xbee packettel
        /// </summary>
        SLDAXE,

        /// <summary>
        /// Daxe modulok hálózati címekkel, "natív" packettel
        /// </summary>
        SL2DAXE,

        /// <summary>
        /// Bármelyik modulnak megfelelő interpreter, minden csomagot elfogad
        /// </summary>
        ANY = 10
    }
}
