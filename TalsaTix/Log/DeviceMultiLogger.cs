/*
 * Tags log entries with a device id and passes them to a shared MultiFileLoggerThread. The
 * constructor registers the id with that logger together with a log file name. Every overload
 * forwards to AddLogBase with the id, and overloads without a category send an empty one.
 */
using System;
using TalsaTix.Collections;

namespace TalsaTix.Log
{
    public class DeviceMultiLogger : ILogger
    {
        private UInt32 _DeviceId;

        private MultiFileLoggerThread _Logger;

        /// <summary>
        /// The file name is the id in decimal, so id 42 registers "42".
        /// </summary>
        public DeviceMultiLogger(UInt32 deviceId, MultiFileLoggerThread logger)
        {
            _DeviceId = deviceId;
            string logFileName = deviceId.ToString();
            _Logger = logger;
            logger.Register(_DeviceId, logFileName);
        }

        /// <summary>
        /// The file name joins the three values with underscores: hardver "X1", gyariSzam 123 and
        /// id 7 give "X1_123_7".
        /// </summary>
        public DeviceMultiLogger(UInt32 deviceId, string hardver, UInt32 gyariSzam, MultiFileLoggerThread logger)
        {
            _DeviceId = deviceId;
            string logFileName = string.Format("{0}_{1}_{2}", hardver, gyariSzam, deviceId);
            _Logger = logger;
            logger.Register(_DeviceId, logFileName);
        }

        /// <summary>
        /// Entries given without a level are logged as Information.
        /// </summary>
        public void AddLog(string Text)
        {
            _Logger.AddLogBase(_DeviceId, "", LogLevel.Information, Text);
        }

        public void AddLog(LogLevel Level, string Text)
        {
            _Logger.AddLogBase(_DeviceId, "", Level, Text);
        }

        /// <summary>
        /// Text.ToString() runs here, so a null Text throws before anything reaches the shared
        /// logger.
        /// </summary>
        public void AddLog(LogLevel Level, object Text)
        {
            _Logger.AddLogBase(_DeviceId, "", Level, Text.ToString());
        }

        public void AddLog(LogLevel Level, string TextFormat, params object[] args)
        {
            _Logger.AddLogBase(_DeviceId, "", Level, string.Format(TextFormat, args));
        }

        public void AddLog(string category, LogLevel Level, string Text)
        {
            _Logger.AddLogBase(_DeviceId, category, Level, Text);
        }

        public void AddLog(string category, LogLevel Level, object Text)
        {
            _Logger.AddLogBase(_DeviceId, category, Level, Text.ToString());
        }

        public void AddLog(string category, LogLevel Level, string TextFormat, params object[] args)
        {
            _Logger.AddLogBase(_DeviceId, category, Level, string.Format(TextFormat, args));
        }

        public string Prefix { get; set; }

        public string Suffix { get; set; }

        public bool IsEnabled { get; set; }

        public SynchronizedList<LogLevel> LevelHighLimit { get; set; }
    }
}
