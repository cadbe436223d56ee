/*
 * Writes log lines to standard output, filtered by IsEnabled and the LevelHighLimit list. Every
 * shorter overload routes to the category overload, using an empty category when none is given.
 */
using System;
using TalsaTix.Collections;

namespace TalsaTix.Log
{
    public class ConsoleLogger : ILogger
    {
        public ConsoleLogger()
        {
            IsEnabled = true;
            Prefix = "";
            Suffix = "";
            CheckConsole();
        }

        private bool CheckConsole()
        {
            return true;
        }

        public void AddLog(LogLevel Level, string Text)
        {
            AddLog("", Level, Text);
        }

        public void AddLog(LogLevel Level, object Text)
        {
            AddLog("", Level, Text.ToString());
        }

        public void AddLog(LogLevel Level, string TextFormat, params object[] args)
        {
            AddLog("", Level, string.Format(TextFormat, args));
        }

        public void AddLog(string category, LogLevel Level, string Text)
        {
            // The constructor doesn't set LevelHighLimit, so nothing is printed until a list
            // containing the level is assigned.
            if (!IsEnabled || !CheckConsole() || LevelHighLimit == null || !LevelHighLimit.Contains(Level))
                return;

            try
            {
                // With category "Net", Prefix ">" and Suffix "<", this prints
                // "[14:05:09](Error)Net: >timeout<"; Level appears by its enum name.
                Console.WriteLine(string.Format("[{0}]({5}){1}: {2}{3}{4}", DateTime.Now.ToString("HH:mm:ss"), category, Prefix, Text, Suffix, Level));
            }
            catch
            {
                // Any console write failure turns the logger off until IsEnabled is set again.
                IsEnabled = false;
            }
        }

        public void AddLog(string category, LogLevel Level, object Text)
        {
            AddLog(category, Level, Text.ToString());
        }

        public void AddLog(string category, LogLevel Level, string TextFormat, params object[] args)
        {
            AddLog(category, Level, string.Format(TextFormat, args));
        }

        public string Prefix { get; set; }

        public string Suffix { get; set; }

        public bool IsEnabled { get; set; }

        public SynchronizedList<LogLevel> LevelHighLimit { get; set; }
    }
}
