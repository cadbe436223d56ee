using TalsaTix.Xml;
using System;

namespace TalsaTix.Interfaces
{
    /// <summary>
    /// Implementers round-trip their state through XmlExtendedElement; load and save must agree on
    /// the element layout.
    /// </summary>
    public interface IXmlStore
    {
        /// <summary>
        /// Felveendő xml elem neve.
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// Konfig xml-ből object létrehozása.
        /// </summary>
        /// <param name="element">xml elem</param>
        void LoadFromXml(XmlExtendedElement element);

        /// <summary>
        /// Konfigurációs Xml előállítás
        /// </summary>
        /// <param name="parent">parent xml csomóppont</param>
        void SaveToXml(XmlExtendedElement parent);
    }
}
