/*
 * Element type produced by XmlExtendedDocument, adding path-based creation, schema-ordered
 * insertion and structural comparison. Each element locates itself by a relative XPath from the
 * root element's name. It uses that path to query the owner document's sample (NullXml) for the
 * child element names, attribute names and attribute defaults the schema allows, and
 * GeneratePossibleNodes caches these per element. AddNodeWithPath walks a slash-separated path,
 * creating missing elements through AppendChildBySchema so they land in the sample's order. The
 * owner document must be an XmlExtendedDocument and parents must be XmlExtendedElement, as several
 * members cast them.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace TalsaTix.Xml
{
    public class XmlExtendedElement : XmlElement
    {
        /// <summary>
        /// Per-element caches filled together by GeneratePossibleNodes, in the sample document's
        /// order; null until first use.
        /// </summary>
        IEnumerable<string> _PossibleSubElementNames = null;
        IEnumerable<string> _PossibleSubAttributeNames = null;
        /// <summary>
        /// Maps each attribute name found in the sample to the value it has there.
        /// </summary>
        Dictionary<string, string> _AttributeDefaultValues = null;

        protected internal XmlExtendedElement(string prefix, string localName, string namespaceURI, XmlDocument doc)
            : base(prefix, localName, namespaceURI, doc)
        {

        }

        public override XmlNode ParentNode
        {
            get
            {
                return base.ParentNode;
            }
        }

        /// <summary>
        /// Builds the path by recursing to the parent until the parent is the document or null, so
        /// the result starts with the top element's name and has no leading slash. With indexes
        /// each step carries its 1-based position among same-named siblings: under &lt;r&gt; with
        /// children a, b, a, the last a gives "r/a[2]"; without indexes it gives "r/a".
        /// </summary>
        public string XPath(bool WithIndexes)
        {
            if (ParentNode == null || ParentNode == OwnerDocument)
                return Name; //Ez az aktuális gyökér elem xpathja.Így, hogy a relatív utat kívánjuk.
            XmlExtendedElement parent = (XmlExtendedElement)ParentNode;
            if (WithIndexes)
            {
                int i = 0;
                foreach (XmlNode node in parent.ChildNodes)
                {
                    // Counting before the identity check makes the current node's own position
                    // part of the count.
                    if (node.Name == Name)
                        i++;
                    if (node == this)
                        return parent.XPath(WithIndexes) + "/" + Name + "[" + i.ToString() + "]";
                }
                // Reached only if this element is not among its parent's children.
                throw new Exception("XmlExtendedElement.XPath algoritmus hiba. Parent: " + parent.XPath(WithIndexes) + ", ElementName: " + Name);
            }
            else
                return parent.XPath(WithIndexes) + "/" + Name;

        }

        /// <summary>
        /// When the element carries no validated schema type, looks up the first element at the
        /// same unindexed path in the sample document and returns its schema info; any failure
        /// there, including no match, gives null.
        /// </summary>
        public override System.Xml.Schema.IXmlSchemaInfo SchemaInfo
        {
            get
            {
                if (base.SchemaInfo == null || base.SchemaInfo.SchemaType == null)
                {
                    if (((XmlExtendedDocument)OwnerDocument).NullXml != null)
                    {
                        try
                        {
                            XmlNode node = ((XmlExtendedDocument)OwnerDocument).NullXml.SelectSingleNode(XPath(false));
                            return node.SchemaInfo;
                        }
                        catch { }
                    }
                    return null;
                }
                return base.SchemaInfo;
            }
        }


        /// <summary>
        /// Rebuilds all three caches from the sample nodes at this element's unindexed path, so
        /// same-named elements at the same path get the same lists, then refreshes each child
        /// element. The queues keep the sample's document order, which AddPossibleNodes and
        /// AppendChildBySchema treat as the schema order.
        /// </summary>
        public void GeneratePossibleNodes()
        {
            _PossibleSubElementNames = new System.Collections.Generic.Queue<string>();
            _PossibleSubAttributeNames = new System.Collections.Generic.Queue<string>();
            _AttributeDefaultValues = new Dictionary<string, string>();
            // Sample paths start at the root element's name, which matches XPath(false) evaluated
            // from the sample document node.
            XmlNodeList nodelist = ((XmlExtendedDocument)OwnerDocument).NullXml.SelectNodes(XPath(false) + "/*");
            foreach (XmlNode node in nodelist)
                if (node is XmlElement)
                    ((System.Collections.Generic.Queue<string>)PossibleSubElementNames).Enqueue(node.Name);
            nodelist = ((XmlExtendedDocument)OwnerDocument).NullXml.SelectNodes(XPath(false) + "/@*");
            foreach (XmlNode node in nodelist)
                if (node is XmlAttribute)
                {
                    ((System.Collections.Generic.Queue<string>)PossibleSubAttributeNames).Enqueue(node.Name);
                    // The sample's own attribute value is kept as the default for that name.
                    AttributeDefaultValues.Add(node.Name, node.Value);
                }


            foreach (XmlNode node in this.ChildNodes)
            {
                if (node is XmlExtendedElement)
                    ((XmlExtendedElement)node).GeneratePossibleNodes();
            }


        }

        /// <summary>
        /// Each of these three getters fills all three caches on first read.
        /// </summary>
        public IEnumerable<string> PossibleSubElementNames
        {
            get
            {
                if (_PossibleSubElementNames == null)
                    GeneratePossibleNodes();
                return _PossibleSubElementNames;
            }
        }

        public IEnumerable<string> PossibleSubAttributeNames
        {
            get
            {
                if (_PossibleSubAttributeNames == null)
                    GeneratePossibleNodes();
                return _PossibleSubAttributeNames;
            }
        }

        public Dictionary<string, string> AttributeDefaultValues
        {
            get
            {
                if (_AttributeDefaultValues == null)
                    GeneratePossibleNodes();
                return _AttributeDefaultValues;
            }
        }

        public void AddPossibleNodes(bool Deep)
        {
            AddPossibleNodes(Deep, false);
        }

        /// <summary>
        /// Adds every missing attribute with an empty value and every missing child element,
        /// placing each new element after the last existing instance of the name before it in
        /// sample order; with Deep it repeats this for each child. Example: with a, b, c expected
        /// and only b present, a goes first because InsertAfter with a null reference inserts at
        /// the start, then c goes after the last b.
        /// </summary>
        public void AddPossibleNodes(bool Deep, bool WithDefaultValues)
        {
            if (PossibleSubElementNames == null)
                GeneratePossibleNodes();
            //ElsőElementnek null equivalens spetiálist adok meg, 
            XmlNode LastNode = null;
            XmlAttribute attr;
            foreach (string item in PossibleSubAttributeNames)
                if (Attributes[item] == null)
                {
                    attr = OwnerDocument.CreateAttribute(item);
                    Attributes.Append(attr);
                }

            foreach (string item in PossibleSubElementNames)
            {
                if (this[item] == null)
                {
                    this.InsertAfter(OwnerDocument.CreateElement(item), LastNode);
                }
                // Tracks the last element of this name, existing or just inserted, as the anchor
                // for the next name.
                LastNode = this.SelectSingleNode(item + "[last()]");
            }

            if (!Deep)
                return;
            foreach (XmlNode node in this.ChildNodes)
                if (node is XmlExtendedElement)
                    ((XmlExtendedElement)node).AddPossibleNodes(Deep, WithDefaultValues);
        }

        /// <summary>
        /// Sémahelyesen hozzáfűzi a nodot
        /// </summary>
        /// <param name="newChild"></param>
        /// <returns></returns>
        public XmlNode AppendChildBySchema(XmlNode newChild)
        {
            // Places newChild after the last existing element of its own name. If there is none,
            // it goes after the last existing element of any name listed before it in sample
            // order, or at the start. A name not in the list, or an element without schema info,
            // is simply appended. Example: list a, b, c, children a and c, new b: LastNode becomes
            // a and b lands between a and c.
            if (this.SchemaInfo != null)
            {
                XmlNode LastNode = null;
                foreach (string item in PossibleSubElementNames)
                {
                    if (item == newChild.Name)
                    {
                        if (this[item] == null)
                            return this.InsertAfter(newChild, LastNode);
                        else
                            return this.InsertAfter(newChild, this.SelectSingleNode(item + "[last()]"));
                    }
                    else
                        LastNode = this.SelectSingleNode(item + "[last()]") ?? LastNode;
                }

            }

            return this.AppendChild(newChild);


        }

        /// <summary>
        /// Removes, bottom up, empty attributes and child elements that report themselves empty.
        /// When every attribute and child is empty it removes nothing and returns true, letting the
        /// caller remove this element. Text and other non-element children are never queued, so an
        /// element holding text always survives, while one with no children and no attributes
        /// returns true. Removals are queued because changing ChildNodes or Attributes during
        /// foreach breaks enumeration.
        /// </summary>
        public bool DeleteEmptyNodes()
        {
            System.Collections.Generic.Queue<XmlNode> qnodes = new System.Collections.Generic.Queue<XmlNode>();
            foreach (XmlNode node in ChildNodes)
            {
                if (node is XmlExtendedElement && ((XmlExtendedElement)node).DeleteEmptyNodes())
                {
                    qnodes.Enqueue(node);
                }
            }
            foreach (XmlAttribute node in Attributes)
            {
                if (node.Value == "")
                {
                    qnodes.Enqueue(node);
                }
            }
            // Example: one empty attribute and one empty child give 2 == 2, so the whole element
            // is reported empty.
            if (ChildNodes.Count + Attributes.Count == qnodes.Count)
                return true;
            foreach (XmlNode node in qnodes)
            {
                if (node is XmlAttribute)
                    Attributes.Remove((XmlAttribute)node);
                else
                    RemoveChild(node);
            }
            return false;

        }

        public XmlNode AddNodeWithPath(string SubPath)
        {
            return AddNodeWithPath(SubPath, "");
        }

        public XmlNode AddNodeWithPath(string SubPath, object Value)
        {
            if (SubPath.Length == 0)
                return this;
            XmlNode HeadNode = this;
            string p;
            //Szálaknézek
            foreach (string threadpath in SubPath.Split(new Char[] { '/' }))
            {
                p = threadpath.Trim();
                if (p.StartsWith("@"))
                {
                    XmlAttribute attr = HeadNode.Attributes[p.Substring(1)];
                    if (attr == null)
                    {
                        attr = this.OwnerDocument.CreateAttribute(p.Substring(1));
                        HeadNode.Attributes.Append(attr);
                    }
                    attr.Value = Value.ToString();
                    return attr;
                }

                XmlElement newnode;

                string name = p;
                string index = "";
                bool isnew = false;
                // Splits "row[3]" into name "row", used for creation, and index "3"; p keeps the
                // full step for selection.
                if (p.Contains("["))
                {
                    string rest = p.Substring(p.IndexOf('[') + 1);
                    index = rest.Remove(rest.IndexOf(']'));
                    name = p.Remove(p.IndexOf('['));
                }
                if (index.ToUpper().Trim() == "NEW()")
                {
                    isnew = true;
                    p = name + "[last()]";
                }
                // The non-short-circuit | evaluates both sides; isnew forces at least one append
                // and is then cleared, so the loop ends as soon as the step matches.
                while (HeadNode.SelectSingleNode(p) == null | isnew)
                {
                    newnode = this.OwnerDocument.CreateElement(name);

                    ((XmlExtendedElement)HeadNode).AppendChildBySchema(newnode);
                    isnew = false;
                }

                HeadNode = HeadNode.SelectSingleNode(p);

            }
            return HeadNode;
        }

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
        /// Instance form of XmlExtendedDocument.CheckAttribute.
        /// </summary>
        public string CheckAttribute(string attribute_name, string default_value)
        {
            return XmlExtendedDocument.CheckAttribute(this, attribute_name, default_value);
        }

        public void CopyTo(XmlNode TargetNode)
        {
            CopyTo(TargetNode, true);
        }

        /// <summary>
        /// Clears all children and attributes of TargetNode first, so with Deep false the target
        /// ends with only this element's attributes. With Deep the children are copied by
        /// serialising InnerXml and reparsing it in the target's document. Attributes are recreated
        /// by name in the target's owner document.
        /// </summary>
        public void CopyTo(XmlNode TargetNode, bool Deep)
        {
            TargetNode.RemoveAll();
            if (Deep) TargetNode.InnerXml = this.InnerXml;

            XmlDocument OwnerDoc = TargetNode.OwnerDocument;

            XmlAttribute attr;
            foreach (XmlAttribute sAttr in this.Attributes)
            {
                attr = OwnerDoc.CreateAttribute(sAttr.Name);
                attr.Value = sAttr.Value;
                TargetNode.Attributes.Append(attr);
            }
        }

        /// <summary> Összehasonlítja a jelenlegi NODOT a paraméter NODE-al, a child nodokat is.
        /// Az összehasonlítás egy node-ra (jelenlegi, paraméter) vonatkozik.
        /// </summary>
        /// <param name="Node">A node, amivel összevetjük.</param>
        /// <returns></returns>
        public bool CompareWith(XmlNode Node)
        {
            // Compares name, attributes and children regardless of order. Attribute counts must
            // match, and each of Node's attributes must have the same value here. Each child here
            // must match a distinct unused child of Node, taking the first match: elements by
            // recursive CompareWith among Node's same-named elements, other nodes by equal type
            // and Value. Finally every child of Node must have been used, so <a><b/><c/></a>
            // equals <a><c/><b/></a> but not <a><b/></a>.
            if (!(Node is XmlElement))
                return false;
            if (Node.Name != Name)
                return false;
            if (Node.Attributes.Count != Attributes.Count)
                return false;

            foreach (XmlNode Attr in Node.Attributes)
                if (Attr.Value != GetAttributeValue("@" + Attr.Name))
                    return false;

            // Holds Node's children already matched, so repeated children here need as many
            // matching repeats in Node.
            List<XmlNode> CompareNodes = new List<XmlNode>();

            foreach (XmlNode Element in ChildNodes)
            {
                XmlNode CompareResult = null;
                XmlNodeList Candidates = Element is XmlExtendedElement ? Node.SelectNodes(Element.Name) : Node.ChildNodes;
                foreach (XmlNode FNode in Candidates)
                    if (!CompareNodes.Contains(FNode) && (Element is XmlExtendedElement ? ((XmlExtendedElement)Element).CompareWith(FNode) : (FNode.NodeType == Element.NodeType && FNode.Value == Element.Value)))
                    {
                        CompareResult = FNode;
                        break;
                    }
                if (CompareResult != null)
                    CompareNodes.Add(CompareResult);
                else
                    return false;
            }

            foreach (XmlNode Element in Node.ChildNodes)
                if (!CompareNodes.Contains(Element))
                    return false;

            return true;

        }

        /// <summary>
        /// Visszaadja az összehasonlítás eredményét xml-recordok egy XmlNodeList-el.
        /// </summary>
        /// <param name="NodeList">Az összehasonlítása sor elemek, amiből keressutn.</param>
        /// <returns></returns>
        private XmlNode CompareWithList(XmlNodeList NodeList)
        {
            foreach (XmlNode FNode in NodeList)
                if (CompareWith(FNode))
                    return FNode;
            return null;
        }
    }
}
