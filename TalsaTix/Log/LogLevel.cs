/*
 * Codes 0–7, where Warning (5) sits numerically above Information (4).
 */
namespace TalsaTix.Log
{
    /// <summary>
    /// Log szintele;
    /// </summary>
    public enum LogLevel
    {
        SOS = 0,
        Error = 1,
        Communication = 2,
        Sql = 3,
        Information = 4,
        Warning = 5,
        Debug = 6,
        ErrorForDeveloper = 7,
    }
}
