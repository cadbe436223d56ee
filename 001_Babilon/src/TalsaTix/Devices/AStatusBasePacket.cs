using TalsaTix.Communications;
using TalsaTix.Classes;

namespace TalsaTix.Devices
{
	/// <summary>
	/// Az AStatusBasePacket absztrakt osztály a lekérdezett állapot stuktúrák alapstruktúáját adja.
	/// Ebből származik a lekérdezett állapot packetek. Pl.: AllapotPacketSengento
	/// Alapból tartalmaz egy error leteszteléséhez szolgáló mezőt.
	 /// </summary>
	public abstract partial class AStatusBasePacket : EntityBase, IPacket
	{
		protected uint _error;			// 0 ha nincs hiba. Egyébként benne van a status packet hibaüzenete.
		protected string _errorString;		// Lekérdezés közben timeout vagy packet hiba, vagy a puffer olvasásakori error még 0 volt.
	
		public AStatusBasePacket()
		{
            _error = 0;	
			_errorString = "";
		}

        /// <summary>
        /// A mérőpacketek statusbyteja. 0 -Ha nincs hiba
        /// </summary>
		public virtual uint Error
		{
			get { return _error; }
			set
			{
				if ( _error != value )
				{
					// IsError is derived from the error code, so its change is raised here too.
					_error = value;
					OnPropertyChanged( "Error" );
					OnPropertyChanged( "IsError" );
				}
			}
		}
		
		/// <summary>
		/// Ha a Error nem 0
		/// </summary>
		public virtual bool IsError
		{
			// Any nonzero code counts as an error.
			get { return _error == 0 ? false : true; }
		}

        /// <summary>
        /// A Error statusbyte lekérdezés utáni check eredményét tartalmazó string. Nem állítja be a Error-t !!!
        /// </summary>
		public virtual string ErrorString
		{
			get { return _errorString; }
            set
            {
                if (_errorString != value)
                {
                    // Setting the text leaves Error and IsError untouched.
                    _errorString = value;
                    OnPropertyChanged("ErrorString");
                }
            }
		}
		
        /// <summary>
        /// Reads the error code from the packet's own content.
        /// </summary>
        public abstract uint GetError();

		public abstract int GetSize( );
		public abstract int GetSizeFromBytes( );
		public abstract byte[] ToBytes( );
		public abstract void FromBytes( byte[] data );
    }
}
