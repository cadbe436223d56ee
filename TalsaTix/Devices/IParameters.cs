using System.Collections.Generic;
using TalsaTix.Xml;

namespace TalsaTix.Devices
{
    /// <summary>
    /// IDevice inheritor ea-ből származó paraméter kezeléséhez, amelyikből van egy inheritor.
    /// </summary>
    public interface IParameters
    {
        /// <summary>
        /// Parameters keyed by name; the string indexer reads and writes the same set.
        /// </summary>
        Dictionary<string, AParameter> DictParameters { get; }
        // Paraméterek csoportosítására szolgáló lista. Az azonos értékű paraméterek közöl a legelső legelöl található (ő lesz a kijelzett störning).
        List<AParameter> ListAzonosErtekuParameterek { get; }

        AParameter this[string s] { get; set; }

        /// <summary>
        /// Copy returns an IParameters, so edits can be made on the copy without touching the
        /// device's current set.
        /// </summary>
        IParameters Copy();
        void LoadFromXml(XmlExtendedElement element);
        void SaveToXml(XmlExtendedElement parent);
        /// <summary>
        /// Returns only the parameters belonging to the given group number.
        /// </summary>
        Dictionary<string, AParameter> GetParameterGroup(int parameterGroup);
    }
}
