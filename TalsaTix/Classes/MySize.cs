/*
 * Integer width and height with change notification, stored as the WIDTH and HEIGHT attributes of
 * an XML element. It mirrors MyPoint: Refresh assigns into an existing instance, so anything
 * holding that object sees the new values, and Copy produces a separate instance.
 */
using TalsaTix.Xml;

namespace TalsaTix.Classes
{
    /// <summary>
    /// Értékadás:
    /// MySize t1=new MySize();
    /// t1.Refresh(t2);
    /// </summary>
    public class MySize : EntityBase
    {
        #region #### CONSTRUCTORS ##############################################
        public MySize()
            : this(0, 0)
        { }

        public MySize(int width, int height)
        {
            Width = width;
            Height = height;
        }
        #endregion ################################################# CONSTRUCTORS #

        #region #### PUBLIC PROPERTIES ##########################################

        /// <summary>
        /// Each setter compares first, so assigning an unchanged value raises no OnPropertyChanged
        /// call.
        /// </summary>
        private int _width;     public int Width {      get { return _width; }              set { if (_width != value) { _width = value; OnPropertyChanged("Width");} } }
        private int _height;    public int Height {     get { return _height; }             set { if (_height != value) { _height = value; OnPropertyChanged("Height");} } }

        #endregion ############################################# PUBLIC PROPERTIES #

        #region #### XML OBJECT ####################################
        public void LoadFromXml(XmlExtendedElement element)
        {
            // A null element is a no-op. A missing WIDTH or HEIGHT becomes 0, non-numeric text
            // makes int.Parse throw, and negative numbers are accepted as they are.
            if (element == null)
                return;
            Width = int.Parse(XmlExtendedDocument.CheckAttribute(element, "WIDTH", "0"));
            Height = int.Parse(XmlExtendedDocument.CheckAttribute(element, "HEIGHT", "0"));
        }

        public void SaveToXml(XmlExtendedElement element)
        {
            // The uppercase names WIDTH and HEIGHT must match the ones read in LoadFromXml.
            element.AddNodeWithPath("@WIDTH", Width);
            element.AddNodeWithPath("@HEIGHT", Height);
        }
        #endregion ##################################################### XML OBJECT #

        #region #### SPECIAL METHODS ##########################################
        /// <summary>
        /// Width is updated and notified before Height, so for a moment the instance holds the new
        /// width with the old height.
        /// </summary>
        public void Refresh(MySize e)
        {
            Width = e.Width;
            Height = e.Height;
        }

        public MySize Copy()
        {
            MySize ret = new MySize();
            ret.Refresh(this);
            return ret;
        }

        /// <summary>
        /// Example: a 640 by 480 size gives "Width: 640; Height: 480; ", with a trailing space.
        /// </summary>
        public string ToStringAll()
        {
            return string.Format(
                "Width: {0}; Height: {1}; ",
                Width,
                Height
            );
        }
        #endregion ############################################ SPECIAL METHODS #
    }
}
