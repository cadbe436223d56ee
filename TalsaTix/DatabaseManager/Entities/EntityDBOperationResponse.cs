/*
 * Maps operation error codes to display text and carries an operation's result as an Id, an error
 * code and a message. Each of these raises OnPropertyChanged only on a real change. Refresh copies
 * another response into this one through those setters, and Copy and IsEqual work on the same
 * three fields.
 */
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
    public static class EntityDBOperationResponseError
    {
        public const int JogError = 1000;
        public static string GetJogErrorString()
        {
            return GetErrorString(JogError);
        }    
        public static string GetErrorString(int error)
        {
            switch (error)
            {
                // Only JogError has its own text. Every other code, including the 9999 set by
                // SetCommunicationError, returns the unknown-error text.
                case JogError: return "Nincs jog!";
            }
            return "Ismeretlen hiba!";
        }    

    }
    public class EntityDBOperationResponse : EntityBase
    {
        private long _id;
        private int _error;
        private string _message;

        public EntityDBOperationResponse()
            : base()
        {
            Message = "";
        }

 
        public long Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        public int Error
        {
            get { return _error; }
            set
            {
                if (_error != value)
                {
                    _error = value;
                    OnPropertyChanged("Error");
                }
            }
        }
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public bool IsError
        {
            get
            {
                // Zero means success, and negative codes also count as no error.
                return (Error > 0);
            }
        }

        public void SetCommunicationError()
        {
            Error = 9999;
            Message = "Kommunikációs hiba!";
        }

        public void Refresh(EntityDBOperationResponse e)
        {
            Id = e.Id;
            Error = e.Error;
            Message = e.Message;
        }


        /// <summary>
        /// The copy is filled through Refresh, so later changes to either instance do not affect
        /// the other.
        /// </summary>
        public EntityDBOperationResponse Copy()
        {
            EntityDBOperationResponse res = new EntityDBOperationResponse();
            res.Refresh(this);
            return res;
        }

        /// <summary>
        /// e must not be null. All three fields must match, and Message is compared by string
        /// value.
        /// </summary>
        public bool IsEqual(EntityDBOperationResponse e)
        {
            if (Id != e.Id ||
                Error != e.Error ||
                Message != e.Message)
                return false;
            return true;
        }

        public string ToStringAll()
        {
            return string.Format("Id: {0}, Error:{1}, Message:{2}", Id, Error, Message);
        }
    }
}
