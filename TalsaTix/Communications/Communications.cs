/*
 * Defines the event-argument carriers that move a request and its answer between communication
 * components, plus the exception type for communication failures. CommunicationPacket pairs a
 * request object and its PacketType with a response slot, a response type and a success flag,
 * which a handler fills in. MessagePacket does the same for plain text messages. Both start in the
 * unsuccessful state, so a handler that returns without setting the flag leaves the exchange
 * marked as failed.
 */
using System;

namespace TalsaTix.Communications
{
    /// <summary>
    /// Request and response are untyped objects, and the PacketType fields tell a receiver what to
    /// cast them to.
    /// </summary>
    public class CommunicationPacket : System.EventArgs
    {
        private object _sender;

        private object _requestPacket;
        private PacketType _requestPacketType;

        private object _responsePacket;
        private PacketType _responsePacketType;

        private bool _isCommunicationSucces;

        public CommunicationPacket(object sender, PacketType requestPacketType)
        {
            _sender = sender;
            // Request and response start as fresh placeholder objects rather than null, so reading
            // them before a real packet is assigned does not give null. This constructor leaves
            // the response type at its enum default.
            _requestPacket = new object();
            _requestPacketType = requestPacketType;
            _responsePacket = new object();
            _isCommunicationSucces = false;
        }

        public CommunicationPacket(object sender, object requestPacket, PacketType requestPacketType)
        {
            _sender = sender;

            _requestPacket = requestPacket;
            _requestPacketType = requestPacketType;

            _responsePacket = new object();
            _isCommunicationSucces = false;
        }

        /// <summary>
        /// Built from raw bytes with no sender, so Sender returns null for packets made this way,
        /// and RequestPacket holds the byte array itself.
        /// </summary>
        public CommunicationPacket(byte[] data, PacketType requestPacketType)
        {
            _sender = null;

            _requestPacket = data;
            _requestPacketType = requestPacketType;

            _responsePacket = new object();
            _isCommunicationSucces = false;
        }

        public object Sender
        {
            get { return _sender; }
        }

        public object RequestPacket
        {
            get
            {
                return _requestPacket;
            }
            set
            {
                _requestPacket = value;
            }
        }

        public PacketType RequestPacketType
        {
            get
            {
                return _requestPacketType;
            }
            set
            {
                _requestPacketType = value;
            }
        }

        public object ResponsePacket
        {
            get
            {
                return _responsePacket;
            }
            set
            {
                _responsePacket = value;
            }
        }

        public PacketType ResponsePacketType
        {
            get
            {
                return _responsePacketType;
            }
            set
            {
                _responsePacketType = value;
            }
        }

        /// <summary>
        /// Stays false until a handler sets it, because none of the constructors mark success.
        /// </summary>
        public bool IsCommunicationSucces
        {
            get
            {
                return _isCommunicationSucces;
            }
            set
            {
                _isCommunicationSucces = value;
            }
        }
    }

    /// <summary>
    /// Üzenetek továbbítására használt Packet.
    /// </summary>
    public class MessagePacket : System.EventArgs
    {
        object _Sender;

        string _RequestMessage;
        string _ResponseMessage;

        bool _IsSuccess;

        public MessagePacket(object sender, string message)
            : base()
        {
            _Sender = sender;

            _RequestMessage = message;
            // The response starts as an empty string, not null.
            _ResponseMessage = "";

            _IsSuccess = false;
        }

        public object Sender
        {
            get
            {
                return _Sender;
            }
            set
            {
                _Sender = value;
            }
        }

        public string RequestMessage
        {
            get
            {
                return _RequestMessage;
            }
            set
            {
                _RequestMessage = value;
            }
        }

        public string ResponseMessage
        {
            get
            {
                return _ResponseMessage;
            }
            set
            {
                _ResponseMessage = value;
            }
        }

        public bool IsSuccess
        {
            get
            {
                return _IsSuccess;
            }
            set
            {
                _IsSuccess = value;
            }
        }


    }

    public class CommunicationException : Exception
    {
        public CommunicationException()
            : base() { }

        public CommunicationException(string message)
            : base(message) { }

        /// <summary>
        /// Wraps another exception, reusing its message and keeping it as InnerException.
        /// </summary>
        public CommunicationException(Exception ex)
            : base(ex.Message, ex) { }
    }

}
