/*
 * Exception type for database-layer errors. The Exception overload reuses the inner exception's
 * message and keeps that exception as InnerException.
 */
using System;

namespace TalsaTix.DatabaseManager
{
    public class DBException : Exception
    {
        public DBException()
        {

        }

        public DBException(string message)
            : base(message)
        {

        }

        public DBException(Exception ex)
            : base(ex.Message, ex)
        {

        }
    }
}
