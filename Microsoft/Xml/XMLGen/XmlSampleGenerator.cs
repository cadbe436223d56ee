/*
 * Walks a compiled schema set from one root element and writes a single instance document through
 * an XmlWriter. WriteElement writes an element's attributes and then either a text value from
 * GetValue or its content through WriteParticle, which calls back into WriteElement for each child
 * element. The _expanded map is the only state kept across these calls. It counts how many
 * elements of each complex type are open on the current path, so a type that contains itself stops
 * after MaxThreshold levels.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace Microsoft.Xml.XMLGen
{
    /// <summary>
    /// Writes one sample instance of an element of a schema set (the first global element when the
    /// name is empty): every attribute and child element, ListLength items of each repeated
    /// particle, the first branch of each choice, and a simple value of each type (fixed or
    /// default value, else the first enumeration value, else a value of the built-in type).
    /// </summary>
    public class XmlSampleGenerator
    {
        private XmlSchemaSet _schemaSet;
        private XmlQualifiedName _rootElement;
        /// <summary>
        /// Raised on entering an element of the type and put back on leaving, so it holds the
        /// nesting depth on the current path, not a count for the whole document.
        /// </summary>
        private Dictionary<XmlSchemaType, int> _expanded = new Dictionary<XmlSchemaType, int>();

        public XmlSampleGenerator(XmlSchemaSet schema, XmlQualifiedName rootElement)
        {
            _schemaSet = schema;
            _rootElement = rootElement;
            ListLength = 3;
            MaxThreshold = 5;
        }

        /// <summary>
        /// Number of items written for a particle that may repeat.
        /// </summary>
        public int ListLength { get; set; }

        /// <summary>
        /// How many times a complex type is expanded inside itself.
        /// </summary>
        public int MaxThreshold { get; set; }

        public void WriteXml(XmlWriter writer)
        {
            // GlobalElements, ElementSchemaType, AttributeUses and ContentTypeParticle are filled
            // only by compiling; an invalid schema makes Compile throw here.
            if (!_schemaSet.IsCompiled)
                _schemaSet.Compile();

            XmlSchemaElement root = null;
            // With no name, the first global element the dictionary enumerates becomes the root; a
            // set with no global elements leaves root null, and the exception below is thrown.
            if (_rootElement.IsEmpty)
            {
                foreach (XmlSchemaElement element in _schemaSet.GlobalElements.Values)
                {
                    root = element;
                    break;
                }
            }
            else
                root = _schemaSet.GlobalElements[_rootElement] as XmlSchemaElement;

            if (root == null)
                throw new XmlSchemaException("Nincs ilyen gyökér elem a sémában: " + _rootElement.ToString());

            writer.WriteStartDocument();
            WriteElement(writer, root);
            writer.WriteEndDocument();
        }

        private void WriteElement(XmlWriter writer, XmlSchemaElement element)
        {
            // Only complex types take part in the depth limit; any other element is written as
            // text.
            XmlSchemaComplexType complexType = element.ElementSchemaType as XmlSchemaComplexType;
            int expanded = 0;
            if (complexType != null)
            {
                _expanded.TryGetValue(complexType, out expanded);
                // At the limit the element is left out entirely. With MaxThreshold 5, a
                // self-nesting type is written at depths 1 to 5: the fifth entry finds 4 and
                // writes, while the sixth finds 5 and returns.
                if (expanded >= MaxThreshold)
                    return;
            }

            writer.WriteStartElement(element.QualifiedName.Name, element.QualifiedName.Namespace);
            if (complexType == null)
            {
                writer.WriteString(GetValue(element.ElementSchemaType, element.FixedValue ?? element.DefaultValue));
            }
            else
            {
                // Raised before the attributes and children are written, so nested uses of the
                // same type see the deeper count.
                _expanded[complexType] = expanded + 1;
                foreach (XmlSchemaAttribute attribute in complexType.AttributeUses.Values)
                {
                    if (attribute.Use != XmlSchemaUse.Prohibited)
                        writer.WriteAttributeString(attribute.QualifiedName.Name, attribute.QualifiedName.Namespace,
                            GetValue(attribute.AttributeSchemaType, attribute.FixedValue ?? attribute.DefaultValue));
                }

                // For simple content, GetValue walks the complex type's base types down to its
                // simple type.
                if (complexType.ContentType == XmlSchemaContentType.TextOnly)
                    writer.WriteString(GetValue(complexType, element.FixedValue ?? element.DefaultValue));
                else
                    WriteParticle(writer, complexType.ContentTypeParticle);
                // Restored rather than kept, so sibling elements of the same type start from the
                // same depth.
                _expanded[complexType] = expanded;
            }
            writer.WriteEndElement();
        }

        private void WriteParticle(XmlWriter writer, XmlSchemaParticle particle)
        {
            if (particle == null || particle.MaxOccurs == 0)
                return;

            // A repeatable particle is written ListLength times, raised to MinOccurs and capped by
            // MaxOccurs; any other particle is written once, even when optional. With ListLength
            // 3, unbounded gives 3, MinOccurs 5 with MaxOccurs 10 gives 5, and MaxOccurs 2 gives
            // 2.
            int count = particle.MaxOccurs > 1 ? (int)Math.Max(particle.MinOccurs, Math.Min(particle.MaxOccurs, ListLength)) : 1;
            for (int i = 0; i < count; i++)
            {
                if (particle is XmlSchemaElement)
                    WriteElement(writer, (XmlSchemaElement)particle);
                else if (particle is XmlSchemaChoice)
                {
                    XmlSchemaChoice choice = (XmlSchemaChoice)particle;
                    // Only the first branch is written; an empty choice writes nothing.
                    if (choice.Items.Count > 0)
                        WriteParticle(writer, choice.Items[0] as XmlSchemaParticle);
                }
                else if (particle is XmlSchemaGroupBase)
                {
                    // Sequence and all groups write every item in order. This test must come after
                    // the choice test, because XmlSchemaChoice also derives from
                    // XmlSchemaGroupBase; a wildcard particle matches no branch and writes
                    // nothing.
                    foreach (XmlSchemaObject item in ((XmlSchemaGroupBase)particle).Items)
                        WriteParticle(writer, item as XmlSchemaParticle);
                }
            }
        }

        private string GetValue(XmlSchemaType type, string fixedOrDefault)
        {
            if (fixedOrDefault != null)
                return fixedOrDefault;

            // Simple content of a complex type: its simple base type gives the value.
            while (type != null && !(type is XmlSchemaSimpleType))
                type = type.BaseXmlSchemaType;
            XmlSchemaSimpleType simpleType = type as XmlSchemaSimpleType;
            if (simpleType == null)
                return "";

            // Walks from the type toward its base types. A list yields one item of its item type,
            // a union yields the value of its first member type, and the nearest restriction with
            // an enumeration yields that enumeration's first value.
            for (XmlSchemaSimpleType st = simpleType; st != null; st = st.BaseXmlSchemaType as XmlSchemaSimpleType)
            {
                if (st.Content is XmlSchemaSimpleTypeList)
                    return GetValue(((XmlSchemaSimpleTypeList)st.Content).BaseItemType, null);
                if (st.Content is XmlSchemaSimpleTypeUnion)
                {
                    XmlSchemaSimpleType[] members = ((XmlSchemaSimpleTypeUnion)st.Content).BaseMemberTypes;
                    return members.Length > 0 ? GetValue(members[0], null) : "";
                }
                if (st.Content is XmlSchemaSimpleTypeRestriction)
                {
                    foreach (XmlSchemaObject facet in ((XmlSchemaSimpleTypeRestriction)st.Content).Facets)
                    {
                        if (facet is XmlSchemaEnumerationFacet)
                            return ((XmlSchemaEnumerationFacet)facet).Value;
                    }
                }
            }

            // With no enumeration, the built-in type code picks a fixed literal, such as 1 for the
            // numeric types, 0 for nonPositiveInteger and -1 for negativeInteger.
            switch (simpleType.TypeCode)
            {
                case XmlTypeCode.Boolean: return "true";
                case XmlTypeCode.Decimal:
                case XmlTypeCode.Float:
                case XmlTypeCode.Double:
                case XmlTypeCode.Integer:
                case XmlTypeCode.NonNegativeInteger:
                case XmlTypeCode.PositiveInteger:
                case XmlTypeCode.Long:
                case XmlTypeCode.Int:
                case XmlTypeCode.Short:
                case XmlTypeCode.Byte:
                case XmlTypeCode.UnsignedLong:
                case XmlTypeCode.UnsignedInt:
                case XmlTypeCode.UnsignedShort:
                case XmlTypeCode.UnsignedByte: return "1";
                case XmlTypeCode.NonPositiveInteger: return "0";
                case XmlTypeCode.NegativeInteger: return "-1";
                case XmlTypeCode.DateTime: return "2000-01-01T00:00:00";
                case XmlTypeCode.Date: return "2000-01-01";
                case XmlTypeCode.Time: return "00:00:00";
                case XmlTypeCode.Duration: return "P1D";
                case XmlTypeCode.GYear: return "2000";
                case XmlTypeCode.GYearMonth: return "2000-01";
                case XmlTypeCode.GMonth: return "--01";
                case XmlTypeCode.GMonthDay: return "--01-01";
                case XmlTypeCode.GDay: return "---01";
                case XmlTypeCode.HexBinary: return "00";
                case XmlTypeCode.Base64Binary: return "AA==";
                case XmlTypeCode.AnyUri: return "urn:a";
                case XmlTypeCode.Language: return "en";
            }
            // Any type code not listed, including string, gets the text a.
            return "a";
        }
    }
}
