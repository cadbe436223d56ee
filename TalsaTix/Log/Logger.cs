/*
 * Subclasses give a name and a sink, and every entry goes to that sink tagged with Name; an
 * exception is written as two entries.
 */
using System;

namespace TalsaTix.Log
{
    /// <summary>
    /// Névvel ellátott naplózó ős: a bejegyzéseket a megadott ILogger-be írja, a Name kategóriával.
    /// </summary>
    public abstract class Logger
    {
        private ILogger _logger;

        protected Logger(string name, ILogger logger)
        {
            Name = name;
            _logger = logger;
        }

        public string Name { get; private set; }

        public void LogDebug(string message)
        {
            _logger.AddLog(Name, LogLevel.Debug, message);
        }

        public void LogException(Exception ex, string function, string message = "")
        {
            _logger.AddLog(Name, LogLevel.Error, message);
            // The Error entry holds only the caller's message, which is empty by default. The
            // function name and the full exception text go in this second entry, at Debug level.
            _logger.AddLog(Name, LogLevel.Debug, String.Format("{0} >> HIBA: {1}", function, ex.ToString()));
        }
    }
}
