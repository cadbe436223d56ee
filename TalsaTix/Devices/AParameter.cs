using System;
using System.Collections.Generic;
using System.ComponentModel;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Xml;

namespace TalsaTix.Devices
{
    /// <summary>
    /// A paraméter részleteit és funkióit tartalmazó osztály.
    /// </summary>
    public abstract class AParameter : EntityBase, IPacket
    {
        /// <summary>
        /// Defaults to "Nem"/"Igen", so a ComboBox parameter without its own list shows a two-item
        /// no/yes choice.
        /// </summary>
        public List<string> ComboBoxItems;

        /// <summary>
        /// Az XML megfelelő elemének neve.
        /// </summary>
        public const string XML_NODE_NAME = "PARAMETER";



        /// <summary>
        /// Konstruktor 
        /// </summary>
        /// <param name="name">Paraméter neve</param>
        /// <param name="index">Azonosítószáma, amelyet az EDIT csomagból vesz, hogy milyen paraméter(ek) változatlan(ok) maradjon(nak)</param>
        /// <param name="value">Paraméter értéke</param>
        /// <param name="labelName">Paraméter megjelenített neve</param>
        /// <param name="tooltip">Paraméter marsó szövege</param>
        /// <param name="vt"></param>
        /// <param name="isVisible">Megjelenik a parméter vagy nem</param>
        public AParameter(string name, byte index, string value, string labelName, string tooltip, VisualType vt, bool isVisible)
        {
            DBName = name;
            ToolTip = tooltip;
            Index = index;
            // Starts equal to Index; it is a separate settable property so the device position can
            // later differ from the logical index.
            IndexOnDevice = index;
            // Value is abstract and set here from the base constructor, before the subclass
            // constructor body has run, so a subclass setter must cope with Size still being 0.
            Value = value;
            // The constructor value also becomes the default used by tooltips and as the XML
            // fallback.
            DefaultValue = value;
            LabelName = labelName;
            VisualType = vt;
            IsVisible = isVisible;
            ComboBoxItems = new List<string>() { "Nem", "Igen" };

            IsDefault = true;
            // Every parameter starts in the general group unless changed after construction.
            ParameterGroup = ParameterGroups.Altalanos;

            IsEnabled = true;
            IsEditable = true;

        }

        public AParameter(string name, byte index, string value, string labelName, string tooltip, VisualType vt, bool isVisible, List<string> comboboxItems)
            : this(name, index, value, labelName, tooltip, vt, isVisible)
        {
            ComboBoxItems = comboboxItems;
        }


        /// <summary>
        /// Paraméter neve
        /// </summary>
        public string DBName {
            get;
            set;
        }

        /// <summary>
        /// Paraméter marsó szövege
        /// </summary>
        public string ToolTip {
            get;
            private set;
        }

        /// <summary>
        /// Azonosítószáma, amelyet az EDIT csomagból vesz, hogy le lehesen tudni, hogy milyen paraméter(ek) nem változnak mindig a benne szereplő módon.
        /// </summary>
        public byte Index {
            get;
            set;
        }

        public byte IndexOnDevice {
            get;
            set;
        }

        /// <summary>
        /// Paraméter alapértéke
        /// </summary>
        public string DefaultValue {
            get;
            set;
        }

        /// <summary>
        /// Paraméter megjelenített neve
        /// </summary>
        public string LabelName {
            get;
            set;
        }

        /// <summary>
        /// Megjleölési típus
        /// </summary>
        public VisualType VisualType {
            get;
            set;
        }

        /// <summary>
        /// Megjelenik-e a paraméter
        /// </summary>
        public bool IsVisible {
            get;
            set;
        }

        /// <summary>
        /// Verzió
        /// </summary>
        public long Verzio { get; set; }

        /// <summary>
        /// Inaktív-e
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Alapértékű-e
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Modul Id
        /// </summary>
        public int ProgramModulId { get; set; }

        /// <summary>
        /// Paraméter csoport
        /// </summary>
        public int ParameterGroup { get; set; }

        /// <summary>
        /// Engedélyezett
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Módosítható és importálható
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Hossz byte-ban
        /// </summary>
        public int Size
        {
            get;
            set;
        }

        /// <summary>
        /// Paraméter informatív szövege
        /// </summary>
        public virtual string ValueToolTip
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Paraméter értékének megjelenítése
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("Nev: {0}; Index: {1}, Érték: {2}", DBName, Index, Value);
        }

        /// <summary>
        /// Az érték megváltozásakor kivátódó esemény
        /// </summary>
        public event ValueChangedEventHandler ValueChangedEvent;
        /// <summary>
        /// Raised with the parameter itself as sender whenever a subclass setter accepts a new
        /// value.
        /// </summary>
        public delegate void ValueChangedEventHandler(object sender);

        protected void RaiseValueChangedEvent(object sender)
        {
            if (this.ValueChangedEvent != null)
                this.ValueChangedEvent(sender);
        }

        #region Abstract members

        /// <summary>
        /// Paraméter értéke string formátumban
        /// </summary>
        public abstract string Value
        {
            get;
            set;
        }

        /// <summary>
        /// Implementations must copy the flags and default too, since the constructor would reset
        /// them.
        /// </summary>
        public abstract AParameter Copy();

        #region IPacket Members
        public abstract int GetSize();

        public abstract int GetSizeFromBytes();

        public abstract byte[] ToBytes();

        public abstract void FromBytes(byte[] data);

        #endregion
        #endregion

        /// <summary>
        /// Parameter beolvasása expXml fájlból
        /// </summary>
        /// <param name="element"></param>
        public abstract void LoadFromXml(XmlExtendedElement element);

        /// <summary>
        /// Paraméter mentése expXml fájlba
        /// </summary>
        /// <param name="parent"></param>
        public abstract void SaveToXml(XmlExtendedElement parent);
    }
}
