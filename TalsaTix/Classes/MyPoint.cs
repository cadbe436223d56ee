/*
 * Integer point whose X and Y setters call OnPropertyChanged only when the value actually changes.
 * It reads and writes itself as the X and Y attributes of an XML element. Refresh assigns new
 * values into the existing instance, while Copy creates an independent one.
 */
using TalsaTix.Xml;

namespace TalsaTix.Classes
{
    /// <summary>
    /// Értékadás:
    /// MyPoint p1=new MyPoint();
    /// p1.Refresh(p2);
    /// </summary>
    public class MyPoint : EntityBase
    {
        #region #### CONSTRUCTORS ##############################################
        public MyPoint()
            : this(0, 0)
        { }

        public MyPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
        #endregion ################################################# CONSTRUCTORS #

        #region #### PUBLIC PROPERTIES ##########################################

        /// <summary>
        /// Setting the same value again raises no notification.
        /// </summary>
        private int _x;	    public int X {      get { return _x; }                set { if (_x != value) { _x = value; OnPropertyChanged("X");} } }
        private int _y;	    public int Y {      get { return _y; }                set { if (_y != value) { _y = value; OnPropertyChanged("Y");} } }

        #endregion ############################################# PUBLIC PROPERTIES #

        #region #### XML OBJECT ####################################
        public void LoadFromXml(XmlExtendedElement element)
        {
            // A null element leaves the current values unchanged. A missing attribute reads as
            // "0", and a non-integer value makes int.Parse throw.
            if (element == null)
                return;
            X = int.Parse(XmlExtendedDocument.CheckAttribute(element, "X", "0"));
            Y = int.Parse(XmlExtendedDocument.CheckAttribute(element, "Y", "0"));
        }

        public void SaveToXml(XmlExtendedElement element)
        {
            // These attribute names must match the ones LoadFromXml reads, or the values won't
            // survive a save and reload.
            element.AddNodeWithPath("@X", X);
            element.AddNodeWithPath("@Y", Y);
        }
        #endregion ################################################## XML OBJECT #

        #region #### SPECIAL METHODS ##########################################
        /// <summary>
        /// e must not be null. Each coordinate notifies separately, so listeners may briefly see
        /// the new X together with the old Y.
        /// </summary>
        public void Refresh(MyPoint e)
        {
            X = e.X;
            Y = e.Y;
        }

        public MyPoint Copy()
        {
            MyPoint ret = new MyPoint();
            ret.Refresh(this);
            return ret;
        }

        public string ToStringAll()
        {
            return string.Format(
                "X: {0}; Y: {1}; ",
                X,
                Y
            );
        }
        #endregion ############################################ SPECIAL METHODS #
    }
}
