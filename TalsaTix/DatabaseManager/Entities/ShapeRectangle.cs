/*
 * Rectangle shape whose position and size notify on change and round-trip through XML attributes.
 * A new instance starts at -100, -100 with a 100 by 100 size. IsValid rejects that default,
 * because it needs non-negative X and Y and a width and height of at least 1. Copy builds a fresh
 * instance filled through Refresh.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using TalsaTix.Xml;
    using TalsaTix.Interfaces;
    public class ShapeRectangle : AShape, IXmlStore
    {
        #region Properties
        /// <summary>
        /// Shadows AShape.XML_NODE_NAME, and SaveToXml names its node with this value.
        /// </summary>
        public const string XML_NODE_NAME = "SHAPE_RECTANGLE";

        private string _name = "";

        public ShapeRectangle()
        {
            X = -100;
            Y = -100;
            Width = 100;
            Height = 100;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so a null element leaves the default geometry.
        /// </summary>
        public ShapeRectangle(XmlExtendedElement element)
            : this()
        {
            LoadFromXml(element);
        }

        private double _x;
        public double X { get { return _x; } set { if (_x != value) { _x = value; OnPropertyChanged("X"); } } }

        private double _y;
        public double Y { get { return _y; } set { if (_y != value) { _y = value; OnPropertyChanged("Y"); } } }

        private double _width;
        public double Width { get { return _width; } set { if (_width != value) { _width = value; OnPropertyChanged("Width"); } } }

        private double _height;
        public double Height { get { return _height; } set { if (_height != value) { _height = value; OnPropertyChanged("Height"); } } }

        /// <summary>
        /// Unlike the geometry properties, Name raises no PropertyChanged.
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }

        public bool IsValid
        {
            get
            {
                // Example: X=0, Y=0, Width=1, Height=1 passes, while the default X of -100 or a
                // Width of 0.5 fails.
                return (X >= 0) && (Y >= 0) && (Width >= 1) && (Height >= 1);
            }
        }
        #endregion

        public void Refresh(ShapeRectangle sr)
        {
            X = sr.X;
            Y = sr.Y;
            Width = sr.Width;
            Height = sr.Height;
            Name = sr.Name;
        }

        public ShapeRectangle Copy()
        {
            var temp = new ShapeRectangle();
            temp.Refresh(this);
            return temp;
        }

        #region IXmlStore Members

        public void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null)
                return;

            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            // Missing attributes fall back to the constructor defaults. double.Parse and the
            // fallback's ToString both use the current culture, so the defaults parse back. A
            // malformed value throws FormatException.
            X = double.Parse(XmlExtendedDocument.CheckAttribute(element, "X", (-100.0).ToString()));
            Y = double.Parse(XmlExtendedDocument.CheckAttribute(element, "Y", (-100.0).ToString()));
            Width = double.Parse(XmlExtendedDocument.CheckAttribute(element, "WIDTH", (100.0).ToString()));
            Height = double.Parse(XmlExtendedDocument.CheckAttribute(element, "HEIGHT", (100.0).ToString()));
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            // Adds a node named SHAPE_RECTANGLE under parent and writes the five values as the
            // attributes LoadFromXml reads.
            var lXmlNode = (XmlExtendedElement)parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME));
            lXmlNode.AddNodeWithPath("@NAME", Name);
            lXmlNode.AddNodeWithPath("@X", X);
            lXmlNode.AddNodeWithPath("@Y", Y);
            lXmlNode.AddNodeWithPath("@WIDTH", Width);
            lXmlNode.AddNodeWithPath("@HEIGHT", Height);

        }
        #endregion

    }
}
