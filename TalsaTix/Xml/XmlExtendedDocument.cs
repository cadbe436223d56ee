/*
 * Extends XmlDocument so that every element it creates is an XmlExtendedElement, then uses the
 * document's attached schemas to drive editing. From those schemas it lazily builds a sample
 * document (NullXml), which supplies fallback schema info and the child names each element may
 * hold. Elements query that sample by their unindexed XPath. Paths like "root/a[2]/@x" are created
 * on demand through AddNodeWithPath, which the cloning and language routines use to write values.
 * A document built with signUp set subscribes to a static language event, so
 * RaiseChangeLanguageEvent rewrites text in every such document until that document is disposed.
 */
using System;
using System.Xml;

namespace TalsaTix.Xml
{
    public class XmlExtendedDocument : XmlDocument, IDisposable
    {

        /// <summary>
        /// Cache for the sample document generated from Schemas; it is filled on the first NullXml
        /// access that produces a document.
        /// </summary>
        private XmlDocument _NullXml = null;
        /// <summary>
        /// Names of the top-level elements of the sample document, in sample order; built by
        /// GeneratePossibleNodes.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> _PossibleSubElementNames = null;

        /// <summary>
        /// When signUp is true the instance subscribes to ChangeLanguageEvent; the other two
        /// constructors call Initialize without it and never subscribe.
        /// </summary>
        public XmlExtendedDocument(bool signUp = false)
            : base(new XmlExtendedImplementation())
        {
            Initialize(signUp);
        }

        protected internal XmlExtendedDocument(XmlExtendedImplementation imp)
            : base(imp)
        {
            Initialize();
        }

        public XmlExtendedDocument(XmlNameTable nt)
            : base(new XmlExtendedImplementation(nt))
        {
            Initialize();
        }

        /// <summary>
        /// Reads the attribute through GetAttributeValue only when the attribute exists, so an
        /// attribute that is present but empty yields an empty string, not default_value.
        /// </summary>
        public static string CheckAttribute(XmlExtendedElement element, string attribute_name, string default_value)
        {
            if (element.Attributes[attribute_name] != null)
                return element.GetAttributeValue("@" + attribute_name);
            else
                return default_value;
        }



        /// <summary>
        /// Subscribing makes the static event hold a reference to this document until Dispose
        /// removes the handler; calling this twice with true subscribes the handler twice.
        /// </summary>
        public void Initialize(bool signUp = false)
        {
            if (signUp)
                ChangeLanguageEvent += ChangeLanguage;
        }

        /// <summary>
        /// Static, so one raise reaches every document subscribed at that moment, across the whole
        /// process.
        /// </summary>
        public static event Action<string> ChangeLanguageEvent;
        public static void RaiseChangeLanguageEvent(string langKey)
        {
            // With no subscribed documents the event is null and nothing happens.
            if (ChangeLanguageEvent != null)
                ChangeLanguageEvent(langKey);
        }

        private void XmlExtendedDocument_NodeChanged(object sender, XmlNodeChangedEventArgs e)
        {
            if (e.Node.NodeType == XmlNodeType.Text && e.OldParent != null && e.OldParent.NodeType == XmlNodeType.Attribute)
            {
                XmlAttribute attr = (XmlAttribute)e.OldParent;
                XmlElement node = attr.OwnerElement;

                node.RemoveAttribute(attr.Name);
                node.Attributes.Append(attr);

            }
        }

        /// <summary>
        /// Builds one instance document from the schema set with XmlSampleGenerator and reloads it
        /// from memory into a plain XmlDocument. It then validates the sample against the same
        /// schemas so its nodes carry schema info. Returns null when there are no schemas; a
        /// validation failure is rethrown as a plain Exception carrying the original message.
        /// </summary>
        private XmlDocument GenerateSampleXml(System.Xml.Schema.XmlSchemaSet schemas)
        {
            if (schemas == null || schemas.Count == 0)
                return null;

            System.IO.MemoryStream OutputStream = new System.IO.MemoryStream();
            System.Xml.XmlTextWriter SampleXmlFileWriter = new System.Xml.XmlTextWriter(OutputStream, null);
            SampleXmlFileWriter.Formatting = System.Xml.Formatting.Indented;

            Microsoft.Xml.XMLGen.XmlSampleGenerator sampleGen = new Microsoft.Xml.XMLGen.XmlSampleGenerator(schemas, new System.Xml.XmlQualifiedName());

            // Set the number of repeated list items of complex types
            sampleGen.ListLength = 1;

            // Set the dept of expanding child elements
            sampleGen.MaxThreshold = 1;

            sampleGen.WriteXml(SampleXmlFileWriter);
            SampleXmlFileWriter.Flush();

            XmlDocument nullDoc = new XmlDocument();
            // Rewind, because the writer left the stream position at the end of the written
            // sample.
            OutputStream.Seek(0, System.IO.SeekOrigin.Begin);
            nullDoc.Load(OutputStream);

            // Validation needs the schemas attached; it fills SchemaInfo on the sample's nodes,
            // which the SchemaInfo fallbacks of the document and its elements read.
            nullDoc.Schemas.Add(schemas);
            try
            {
                nullDoc.Validate(null); //Technikailag, elvileg itt nem történhet hiba...
            }
            catch (Exception ex)
            {
                throw new Exception("Minta xml generálási hiba: " + ex.Message);
            }
            return nullDoc;
        }

        /// <summary>
        /// A null result, as with no schemas, is not cached, so generation is tried again on the
        /// next access; schemas added after a successful build are not reflected.
        /// </summary>
        internal XmlDocument NullXml
        {
            get
            {
                if (_NullXml != null)
                    return _NullXml;
                _NullXml = GenerateSampleXml(this.Schemas);
                return _NullXml;

            }
        }

        private void DeleteValues(XmlNode node)
        {
            if (node == null)
                return;
            foreach (XmlAttribute item in node.Attributes)
                item.Value = "";
            foreach (XmlNode item in node.ChildNodes)
                DeleteValues(item);
        }


        /// <summary>
        /// Rebuilds the name list from the sample's top-level elements, then regenerates each child
        /// element's own lists recursively, replacing earlier results.
        /// </summary>
        public void GeneratePossibleNodes()
        {

            _PossibleSubElementNames = new System.Collections.Generic.Queue<string>();
            // The property read inside the loop returns the queue just assigned, so it does not
            // trigger another regeneration.
            foreach (XmlNode node in NullXml.SelectNodes("*"))
                if (node is XmlElement)
                    ((System.Collections.Generic.Queue<string>)PossibleSubElementNames).Enqueue(node.Name);

            foreach (XmlNode node in this.ChildNodes)
            {
                if (node is XmlExtendedElement)
                    ((XmlExtendedElement)node).GeneratePossibleNodes();
            }
        }



        /// <summary>
        /// Lazy: the first read runs GeneratePossibleNodes.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> PossibleSubElementNames
        {
            get
            {
                if (_PossibleSubElementNames == null)
                    GeneratePossibleNodes();
                return _PossibleSubElementNames;
            }
        }


        /// <summary>
        /// Appends an empty element for each expected top-level name that has no child of that name
        /// yet; with Deep it continues into each child element so each fills in its own attributes
        /// and children.
        /// </summary>
        public void AddPossibleNodes(bool Deep)
        {
            if (PossibleSubElementNames == null)
                GeneratePossibleNodes();

            foreach (string item in PossibleSubElementNames)
                if (this[item] == null)
                    this.AppendChild(CreateElement(item));
            if (!Deep)
                return;
            foreach (XmlNode node in this.ChildNodes)
                if (node is XmlExtendedElement)
                    ((XmlExtendedElement)node).AddPossibleNodes(Deep);
        }



        /// <summary>
        /// Asks each child element to prune itself and removes those that report being completely
        /// empty; non-element children stay.
        /// </summary>
        public void DeleteEmptyNodes()
        {
            for (int i = 0; i < this.ChildNodes.Count; i++)
            {
                if (this.ChildNodes[i] is XmlExtendedElement)
                {
                    XmlExtendedElement node = (XmlExtendedElement)this.ChildNodes[i];
                    if (node.DeleteEmptyNodes())
                    {
                        this.RemoveChild(node);
                        // The live list shifted left after the removal, so stepping i back keeps
                        // the next node from being skipped.
                        i--;
                    }
                }
            }
        }





        /// <summary>
        /// XmlDocument's other CreateElement overloads funnel into this one, so elements made by
        /// this document, including during Load, are XmlExtendedElement; the casts here and in
        /// XmlExtendedElement depend on that.
        /// </summary>
        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            return new XmlExtendedElement(prefix, localName, namespaceURI, this);
        }

        /// <summary>
        /// Same routing for attributes, which become XmlExtendedAttribute.
        /// </summary>
        public override XmlAttribute CreateAttribute(string prefix, string localName, string namespaceURI)
        {
            return new XmlExtendedAttribute(prefix, localName, namespaceURI, this);
        }

        /// <summary>
        /// Element and attribute requests go to the overrides above; every other node type is built
        /// by the base class.
        /// </summary>
        public override XmlNode CreateNode(XmlNodeType type, string prefix, string name, string namespaceURI)
        {
            if (type == XmlNodeType.Element)
                return CreateElement(prefix, name, namespaceURI);
            switch (type)
            {
                case XmlNodeType.Attribute:
                    return CreateAttribute(prefix, name, namespaceURI);
                case XmlNodeType.Element:
                    return CreateElement(prefix, name, namespaceURI);
            }
            return base.CreateNode(type, prefix, name, namespaceURI);
        }

        /// <summary>
        /// Falls back to the sample document's schema info when this document has not been
        /// validated to a schema type, and only if a sample can be built.
        /// </summary>
        public override System.Xml.Schema.IXmlSchemaInfo SchemaInfo
        {
            get
            {
                if (base.SchemaInfo == null || base.SchemaInfo.SchemaType == null)
                {
                    if (NullXml != null)
                        return NullXml.SchemaInfo;
                }
                return base.SchemaInfo;
            }
        }

        /// <summary>
        /// Evaluates Xpath against the document and returns the matched node's Value. An element
        /// match gives null, because XmlElement.Value is null. No match gives an empty string, and
        /// an invalid expression is swallowed into an empty string.
        /// </summary>
        public string GetAttributeValue(string Xpath)
        {
            try
            {
                XmlNode node = this.SelectSingleNode(Xpath);
                if (node != null)
                    return node.Value;
                return string.Empty;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Value defaults to an empty string, which only matters when the path ends in an
        /// attribute.
        /// </summary>
        public XmlNode AddNodeWithPath(string SubPath)
        {
            return AddNodeWithPath(SubPath, "");
        }

        public XmlNode AddNodeWithPath(string SubPath, object Value)
        {
            if (SubPath.Length == 0)
                return this;
            var pathParts = SubPath.Split(new Char[] { '/' });
            if (pathParts.Length == 0)
                return this;
            XmlExtendedElement newelement;
            if (this[pathParts[0]] == null)
            {
                newelement = CreateElement(pathParts[0]) as XmlExtendedElement;
                this.AppendChild(newelement);
            }
            else
            {
                newelement = this[pathParts[0]] as XmlExtendedElement;
            }
            if (pathParts.Length > 1)
            {
                // The remainder is everything after the first '/', e.g. "a[2]/@x" for
                // "root/a[2]/@x".
                return newelement.AddNodeWithPath(SubPath.Substring(SubPath.IndexOf('/') + 1), Value.ToString());
            }
            else
            {
                return newelement;
            }
        }

        #region Clone

        /// <summary>
        /// Copies every attribute and text value below srcDoc's document element into desDoc by
        /// rebuilding indexed paths, so desDoc ends up with the same positions filled. Elements
        /// with no attributes and no text anywhere below them are not recreated. Each child of
        /// srcDoc's document element must be an XmlExtendedElement, since the foreach casts every
        /// node.
        /// </summary>
        public static void CloneDocument(XmlExtendedDocument srcDoc, XmlExtendedDocument desDoc)
        {
            foreach (XmlExtendedElement element in srcDoc.DocumentElement.ChildNodes)
                cloneDocument(element, desDoc);
        }

        /// <summary>
        /// XPath(true) gives an indexed path starting at the root element's name, e.g.
        /// "root/item[2]/name[1]". AddNodeWithPath on desDoc creates missing siblings until that
        /// index exists, so item[1] is created empty if it is absent.
        /// </summary>
        private static void cloneDocument(XmlExtendedElement srcElement, XmlExtendedDocument desDoc)
        {
            foreach (XmlAttribute attr in srcElement.Attributes)
            {
                string str = string.Format("{0}/@{1}", srcElement.XPath(true), attr.Name);
                desDoc.AddNodeWithPath(str, attr.Value);
            }

            foreach (XmlNode node in srcElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Text)
                {
                    // Each source text node becomes a new text node appended under the element at
                    // the same indexed path, so several text nodes yield several appended nodes.
                    XmlNode temp = desDoc.AddNodeWithPath(srcElement.XPath(true));
                    XmlText value = desDoc.CreateTextNode(node.Name);
                    value.InnerText = node.InnerText;
                    temp.AppendChild(value);
                }
                else if (node is XmlExtendedElement)
                    cloneDocument((XmlExtendedElement)node, desDoc);
            }
        }


        /// <summary>
        /// Copies srcElement under desElement as its (index+1)-th same-named child, creating
        /// earlier siblings as needed, then copies its attributes and recurses into child elements.
        /// Text and other non-element children are not copied. Example: index 1 for "row" resolves
        /// the path "row[2]".
        /// </summary>
        public static void CloneElement(XmlExtendedElement srcElement, XmlExtendedElement desElement, int index = 0)
        {
            string str = string.Format("{0}[{1}]", srcElement.Name, index + 1);
            XmlExtendedElement tempElement = (desElement.AddNodeWithPath(str) as XmlExtendedElement);
            foreach (XmlAttribute attr in srcElement.Attributes)
            {
                string attrStr = string.Format("@{0}", attr.Name);
                tempElement.AddNodeWithPath(attrStr, attr.Value);
            }

            for (int i = 0; i < srcElement.ChildNodes.Count; i++)
            {
                XmlExtendedElement childElement = (srcElement.ChildNodes[i] as XmlExtendedElement);
                if (childElement == null)
                    continue;
                // ji counts same-named sibling elements that come before this child, which gives
                // its position for the recursive copy.
                XmlNodeList nodeList = srcElement.ChildNodes;

                int ji = 0;
                foreach (XmlNode node in nodeList)
                {
                    if (node == childElement)
                    {
                        break;
                    }
                    if (node.Name == childElement.Name)
                        ji++;
                }
                CloneElement(childElement, tempElement, ji);
            }
        }



        /// <summary>
        /// Applies langKey to every __language__ block under the document element; each child of
        /// the document element must be an XmlExtendedElement, as the foreach casts it.
        /// </summary>
        public void ChangeLanguage(string langKey)
        {
            foreach (XmlExtendedElement xml in DocumentElement.ChildNodes)
                changeLanguage(xml, langKey);
        }
        private static void changeLanguage(XmlExtendedElement actualNode, string langKey)
        {
            if (actualNode.Name.Equals("__language__"))
            {
                XmlExtendedElement paretElement = actualNode.ParentNode as XmlExtendedElement;

                foreach (XmlExtendedElement element in actualNode.ChildNodes)
                {
                    string xpath = element.Attributes["xpath"].Value;
                    // If several children share the key, each is written in turn and the last one
                    // stays.
                    foreach (XmlExtendedElement language in element.ChildNodes)
                    {
                        string key = language.Attributes["key"].Value;
                        if (key.Equals(langKey))
                        {
                            string value = language.Attributes["value"].Value;
                            paretElement.AddNodeWithPath(xpath, value);

                        }
                    }
                }
            }
            else
            {
                foreach (XmlNode element in actualNode.ChildNodes)
                    if (element is XmlExtendedElement)
                        changeLanguage((XmlExtendedElement)element, langKey);
            }

        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Removes this document's handler from the static event; removing a handler that was never
        /// added does nothing, so documents built without signUp can be disposed too.
        /// </summary>
        public void Dispose()
        {
            ChangeLanguageEvent -= ChangeLanguage;
        }

        #endregion
    }
}
