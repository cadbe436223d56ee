/*
 * Defines two exception types, one for packet errors and one for alerts, each with an empty
 * constructor and a message constructor.
 */
using System;

namespace TalsaTix.Communications
{
    public class PacketException : Exception
    {
        public PacketException() { }
        public PacketException(string message) : base(message) { }
    }

    public class AlertException : Exception
    {
        public AlertException() { }
        public AlertException(string message) : base(message) { }
    }
}
