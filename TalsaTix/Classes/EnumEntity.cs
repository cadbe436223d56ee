/*
 * Pairs an int code with a display name so enum-like values can be bound to lists and combo boxes,
 * with change notification inherited from EntityBase.
 */
namespace TalsaTix.Classes
{
    /// <summary>
    /// A code and its name, for the lists and combo boxes of enum-like values.
    /// </summary>
    public class EnumEntity : EntityBase
    {
        #region #### CONSTRUCTORS ##############################################
        /// <summary>
        /// Goes through the property setters; the fields start at 0 and null, so only values that
        /// differ from those raise PropertyChanged, and nothing is subscribed yet at construction.
        /// </summary>
        public EnumEntity(int tipus, string nev)
        {
            Tipus = tipus;
            Nev = nev;
        }
        #endregion ################################################# CONSTRUCTORS #

        #region #### PUBLIC PROPERTIES ##########################################
        private int _tipus;     public int Tipus {      get { return _tipus; }      set { if (_tipus != value) { _tipus = value; OnPropertyChanged("Tipus"); } } }
        private string _nev;    public string Nev {     get { return _nev; }        set { if (_nev != value) { _nev = value; OnPropertyChanged("Nev"); } } }
        #endregion ############################################# PUBLIC PROPERTIES #

        /// <summary>
        /// Returns Nev, so controls that fall back on ToString display the name and not the type
        /// name.
        /// </summary>
        public override string ToString()
        {
            return Nev;
        }
    }
}
