/*
 * Holds a named rectangle's position and size, and reports coordinate changes through
 * OnPropertyChanged only when a value actually differs. New instances start at X=-100, Y=-100, 100
 * by 100, so IsValid stays false until real coordinates are set. LoadFromXml reads the NAME, X, Y,
 * WIDTH and HEIGHT attributes and falls back to those same start values, while SaveToXml writes
 * them out under a SHAPE_RECTANGLE node. Copy builds a default instance and then fills it through
 * Refresh.
 */
using System;
using System.Xml.XPath;
using System.Linq.Expressions;

namespace TalsaTix.Classes
{
    public class ShapeRectangle : EntityBase, TalsaTix.Interfaces.IXmlStore
    {
        public const string XML_NODE_NAME = "SHAPE_RECTANGLE";

        /// <summary>
        /// The negative X and Y put a fresh rectangle outside the valid range checked by IsValid.
        /// </summary>
        public ShapeRectangle() 
        {
            X = -100.0;
            Y = -100.0;
            Width = 100.0;
            Height = 100.0;
        }


        /// <summary>
        /// Chaining to this() keeps the defaults in place when element is null, because LoadFromXml
        /// returns early in that case.
        /// </summary>
        public ShapeRectangle(TalsaTix.Xml.XmlExtendedElement element) : this()
        {
            LoadFromXml(element);
        }

        private double _x;
        public double X
        {
            get { return _x; }
            set
            {
                // Setting X to 5 twice raises only one notification, because the second assignment
                // matches the stored value.
                if (_x != value)
                {
                    _x = value;
                    OnPropertyChanged("X");
                }
            }
        }

        private double _y;
        public double Y
        {
            get { return _y; }
            set
            {
                if (_y != value)
                {
                    _y = value;
                    OnPropertyChanged("Y");
                }
            }
        }

        private double _width;
        public double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        private double _height;
        public double Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        private string _name = "";
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool IsValid
        {
            get
            {
                // The defaults fail because X is -100. X=0, Y=0, Width=1, Height=1 passes, while
                // Width=0.5 fails.
                return X >= 0.0 && Y >= 0.0 && Width >= 1.0 && Height >= 1.0;
            }
        }

        /// <summary>
        /// Goes through the setters, so each coordinate that differs raises its own notification.
        /// Name is assigned last and raises none.
        /// </summary>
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
            ShapeRectangle ret = new ShapeRectangle();
            ret.Refresh(this);
            return ret;
        }

        #region IXmlStore Members

        /// <summary>
        /// Object betöltése XML-ből.
        /// </summary>
        /// <param name="element">XMLExtendedDocument element object.</param>
        public void LoadFromXml(TalsaTix.Xml.XmlExtendedElement element)
        {       
            if (element == null)
                return;
            Name = TalsaTix.Xml.XmlExtendedDocument.CheckAttribute(element, "NAME", "");
            // The fallback text comes from ToString under the current culture, which is the same
            // culture double.Parse reads with.
            X = double.Parse(TalsaTix.Xml.XmlExtendedDocument.CheckAttribute(element, "X", (-100.0).ToString()));
            Y = double.Parse(TalsaTix.Xml.XmlExtendedDocument.CheckAttribute(element, "Y", (-100.0).ToString()));
            Width = double.Parse(TalsaTix.Xml.XmlExtendedDocument.CheckAttribute(element, "WIDTH", (100.0).ToString()));
            Height = double.Parse(TalsaTix.Xml.XmlExtendedDocument.CheckAttribute(element, "HEIGHT", (100.0).ToString()));
        }

        /// <summary>
        /// Object Mentése XML-be.
        /// </summary>
        /// <param name="parent">XMLExtendedDocument element object.</param>
        public void SaveToXml(TalsaTix.Xml.XmlExtendedElement parent)
        {
            TalsaTix.Xml.XmlExtendedElement node = (TalsaTix.Xml.XmlExtendedElement)parent.AddNodeWithPath(String.Format("{0}[new()]", XML_NODE_NAME));
            // These attribute names match the ones LoadFromXml reads, so a saved rectangle loads
            // back with the same values.
            node.AddNodeWithPath("@NAME", Name);
            node.AddNodeWithPath("@X", X);
            node.AddNodeWithPath("@Y", Y);
            node.AddNodeWithPath("@WIDTH", Width);
            node.AddNodeWithPath("@HEIGHT", Height);
        }

        #endregion
    }

}
