/*
 * Database-layer exception; the wrapping constructor reuses the inner exception's message and
 * keeps it as InnerException.
 */
using System;

namespace TalsaTix.DatabaseManager
{
    public class DBException : Exception
    {
        public DBException() : base() { }

        public DBException(string message) : base(message) { }

        public DBException(Exception ex) : base(ex.Message, ex) { }
    }
}
