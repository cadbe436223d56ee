using System;
using TalsaTix.Classes;

namespace TalsaTix.Devices
{
	/// <summary>
	///  Absztrakt klassz melynek a lekérdezett állapot packetjek filéssáv osztályai a menetesek .
	/// </summary>
	public abstract partial class AAllapotPacket : EntityBase
	{
		/// <summary>
		/// A mérés végének dátuma DateTime-ban
		/// </summary>
		public DateTime DTDatumIdo
		{
			get { return _dtDatumIdo; }
			set
			{
				// The text is refreshed on every set, even when the date is unchanged, and before
				// the date itself is stored.
				DTDatumIdoString = value.ToString( "G" );
				if ( _dtDatumIdo != value )
				{
					_dtDatumIdo = value;
					OnPropertyChanged( "DTDatumIdo" );
				}
			}
		}
		
		/// <summary>
		/// A mérés végének dátuma DateTime-ban (string)
		/// </summary>
		public string DTDatumIdoString
		{
			get { return _dtDatumIdoString; }
			set
			{
				// Raises the change only for a new value, so repeated refreshes with the same time
				// do not redraw the display.
				if ( _dtDatumIdoString != value )
				{
					_dtDatumIdoString = value;
          OnPropertyChanged("DTDatumIdoString");
				}
			}
		}

        /// <summary>
        /// Az utolsó mérés óta eltelt idő. Időtartamok olvasáshoz
        /// </summary>
        public string UtolsoAllapottolElteltIdoString
        {
            get
            {
                // Measured against the shared server clock, not the local machine time.
                TimeSpan ts = DateTimeServer.Instance.DTNow - DTDatumIdo;
                // Under one hour shows minutes and seconds, e.g. 125 s gives "02:05"; under a day
                // shows hours and minutes, e.g. 7500 s gives "02ó05p".
                if (ts.TotalSeconds < 3600)
                    return string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
                else if (ts.TotalSeconds < 86400)
                    return string.Format("{0:00}ó{1:00}p", ts.Hours, ts.Minutes);
                else if (ts.TotalSeconds < (86400 * 100)) // 100 nap alatt ..
                    return string.Format("{0:00}n{1:00}ó", ts.Days, ts.Hours);
                // Also reached for 100 days or more, including an unset MinValue date.
                return "  ∞  ";
            }
        }
	}
}
