/*
 * Logger contract with six AddLog overloads. Each overload pairs a LogLevel with a string, an
 * object, or a format plus arguments, with or without a leading category. It also carries Prefix,
 * Suffix, a synchronized LogLevel list and an enable switch.
 */
using System;

namespace TalsaTix.Log
{
    public interface ILogger
    //Alap Logger interface;
    {
        void AddLog(LogLevel Level, String Text);
        void AddLog(LogLevel Level, Object Text);
        void AddLog(LogLevel Level, String TextFormat, params Object[] args);
        void AddLog(String category, LogLevel Level, String Text);
        void AddLog(String category, LogLevel Level, Object Text);
        void AddLog(String category, LogLevel Level, String TextFormat, params Object[] args);
        String Prefix { get; set; }
        String Suffix { get; set; }
        Collections.SynchronizedList<LogLevel> LevelHighLimit { get; set; }
        Boolean IsEnabled { get; set; }
    }
}
