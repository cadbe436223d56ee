/*
 * Logging contract with Info, Debug, Sql, SqlDebug, Error and ErrorForDeveloper, each taking a
 * message and params arguments. Three Exception overloads can add a function name and a message.
 */
using System;

namespace TalsaTix.DatabaseManager
{
    public interface ILog2
    {
        void Info(string message, params object[] args);

        void Debug(string message, params object[] args);

        void Sql(string message, params object[] args);


        void SqlDebug(string message, params object[] args);

        void Error(string message, params object[] args);

        void ErrorForDeveloper(string message, params object[] args);

        void Exception(Exception ex);

        void Exception(Exception ex, string function);

        void Exception(Exception ex, string function, string message);
    }
 
}
