/*
 * Abstract base for a timestamped state packet that holds the timestamp, a display string of it
 * and a short elapsed-time text. Setting DTDatumIdo also updates DTDatumIdoString, and each
 * property raises OnPropertyChanged with its own name when its value changes. Subclasses supply
 * copying, refreshing and the conversion to and from bytes.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using System;

namespace TalsaTix.Devices
{
    public abstract class AAllapotPacket : EntityBase, IPacket
    {
        #region Members
        protected DateTime _dtDatumIdo = DateTime.MinValue;
        protected String _dtDatumIdoString = "";
        #endregion

        #region Constructor(s)
        public AAllapotPacket() { }
        #endregion

        #region Properties
        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set
            {
                // The string is updated before the equality check, so assigning the same time
                // still refreshes DTDatumIdoString, using the general "G" format of the current
                // culture.
                DTDatumIdoString = value.ToString("G");
                if (_dtDatumIdo != value)
                {
                    _dtDatumIdo = value;
                    OnPropertyChanged("DTDatumIdo");
                }
            }
        }
        public String DTDatumIdoString
        {
            get { return _dtDatumIdoString; }
            set
            {
                if (_dtDatumIdoString != value)
                {
                    _dtDatumIdoString = value;
                    OnPropertyChanged("DTDatumIdoString");
                }
            }
        }
        /// <summary>
        /// Formats the time elapsed from DTDatumIdo to DateTimeServer.Instance.DTNow by its size:
        /// under an hour as minutes:seconds, under a day as hours ó minutes p, under 100 days as
        /// days n hours ó, and otherwise as an infinity sign. Example: 3 h 5 min gives "03ó05p".
        /// With the default DateTime.MinValue, the result is the infinity sign.
        /// </summary>
        public string UtolsoAllapottolElteltIdoString
        {
            get
            {
                TimeSpan elteltIdo = DateTimeServer.Instance.DTNow - DTDatumIdo;
                if (elteltIdo.TotalSeconds < 1 * 60 * 60)
                {
                    return String.Format("{0:00}:{1:00}", elteltIdo.Minutes, elteltIdo.Seconds);
                }
                else if (elteltIdo.TotalSeconds < 1 * 60 * 60 * 24)
                {
                    return String.Format("{0:00}ó{1:00}p", elteltIdo.Hours, elteltIdo.Minutes);
                }
                else if (elteltIdo.TotalSeconds < 1 * 60 * 60 * 24 * 100)
                {
                    return String.Format("{0:00}n{1:00}ó", elteltIdo.Days, elteltIdo.Hours);
                }
                else return "  ∞  ";
            }
        }

        public AStatusBasePacket StatusBasePacket { get; set; }
        #endregion

        #region Methods
        public abstract void Refresh(AAllapotPacket ap);
        public abstract AAllapotPacket Copy();
        
        public abstract Int32 GetSize();
        public abstract Int32 GetSizeFromBytes();
        public abstract Byte[] ToBytes();
        public abstract void FromBytes(Byte[] data);       
        #endregion
    }
}
