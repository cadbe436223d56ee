using System;
using TalsaTix.Communications;
using TalsaTix.Classes;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Eszközök státusz packetinek ősosztálya. Bármilyen packettípust leszármaztattak
    /// innentől csak implementálni kell.
    /// </summary>
    public abstract class AStatusBasePacket : EntityBase, IPacket
    {
        protected uint _error;
        protected String _errorString;

        public AStatusBasePacket()
        {
            // ErrorString starts empty rather than null, so readers can use it without a null
            // check.
            _error = 0; _errorString = "";
        }

        /// <summary>
        /// Hibakód visszaadása
        /// </summary>
        public virtual uint Error
        {
            get { return _error; }
            // Both Error and IsError are raised because IsError is derived from _error and has no
            // setter of its own; dropping the second call leaves bound views showing a stale
            // IsError. Equal values raise nothing.
            set { if (_error != value) { _error = value; OnPropertyChanged("Error"); OnPropertyChanged("IsError"); } }
        }

        /// <summary>
        /// Ha hibakód van akkor igaz, egyébként hamis
        /// </summary>
        public virtual Boolean IsError
        {
            // Any nonzero code counts as an error, so zero is the only "no error" value.
            get { return (_error > 0) ? true : false; }
        }

        /// <summary>
        /// Hibaüzenet
        /// </summary>
        public virtual String ErrorString
        {
            get { return _errorString; }
            // This compares by string value, so assigning equal text raises no notification.
            set { if (_errorString != value) { _errorString = value; OnPropertyChanged("ErrorString"); } }
        }

        /// <summary>
        /// Minden leszármazott packetnek implementáltnak kell lennie ugyanis
        /// a leszármazottak csak erre támaszkodnak.
        /// </summary>
        public abstract uint GetError();

        /// <summary>
        /// Frissíti a saját adatait egy másik AStatusBasePacket leszármazottból
        /// </summary>
        /// <param name="ap">AStatusBasePacket leszármazott</param>
        public abstract void Refresh(AStatusBasePacket ap);

        /// <summary>
        /// Teljes objektum másolatának létrehozása
        /// </summary>
        public abstract AStatusBasePacket Copy();

        //Packet implementációk

        public abstract int GetSize();
        public abstract int GetSizeFromBytes();
        public abstract byte[] ToBytes();
        public abstract void FromBytes(byte[] data);
    }
}
