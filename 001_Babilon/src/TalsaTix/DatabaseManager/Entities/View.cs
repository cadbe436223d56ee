/*
 * Holds the ordered list of ColumnHeaderItem entries for one view and moves that list to and from
 * an XML element. LoadFromXml appends items read from a VIEW child node, and SaveToXml writes
 * every item back under a VIEW node. Refresh and Copy replace the list with per-item copies taken
 * from another View. DataCount is just the list length, so SetDataCount can only grow it.
 */
using System.Collections.Generic;
using System.Data.Odbc;
using System.Windows.Forms;
using TalsaTix.Xml;
using System.Xml;
using TalsaTix.Monitors;

namespace TalsaTix.DatabaseManager.Entities
{
    #region View

    public class View
    {
        public const string XML_NODE_NAME = "VIEW";

        #region CTOR

        public View()
        {
            // Both constructors start from an empty list, so DataCount is 0 until items are loaded
            // or padded in.
            ListViewItem = new List<ColumnHeaderItem>();
        }

        public View(XmlExtendedElement xml)
            : this()
        {
            this.LoadFromXml(xml);
        }

        #endregion

        #region Properties

        public int DataCount { get { return this.ListViewItem.Count; } }
        public List<ColumnHeaderItem> ListViewItem { get; set; }

        #endregion

        #region Functions

        public void LoadFromXml(XmlExtendedElement xml)
        {
            // Loading appends rather than replaces, so a View that already holds items gets the
            // XML items after them. A null element, or one without a VIEW child, leaves the list
            // unchanged. Every COLUMN_HEADER_ITEM node must be an XmlExtendedElement for the
            // foreach cast to succeed.
            if (xml == null)
                return;
            XmlExtendedElement nodeXmlView = xml.SelectSingleNode(View.XML_NODE_NAME) as XmlExtendedElement;
            if (nodeXmlView != null)
            {
                XmlNodeList nodesXmlColumnHeaderItem = nodeXmlView.SelectNodes("COLUMN_HEADER_ITEM");
                if (nodesXmlColumnHeaderItem != null)
                {
                    foreach (XmlExtendedElement nodeXmlColumnHeaderItem in nodesXmlColumnHeaderItem)
                    {
                        ColumnHeaderItem columnHeaderItem = new ColumnHeaderItem(nodeXmlColumnHeaderItem);
                        ListViewItem.Add(columnHeaderItem);
                    }
                }
            }
        }

        public void SetDataCount(int dataCount)
        {
            // The list only grows, padded with default items. With 3 items, SetDataCount(5) adds
            // 2, while SetDataCount(2) or SetDataCount(3) does nothing.
            if (dataCount <= this.DataCount)
                return;
            for (int i = this.DataCount; i < dataCount; i++)
            {
                this.ListViewItem.Add(new ColumnHeaderItem());
            }
        }

        public void SaveToXml(XmlExtendedElement item)
        {
            XmlExtendedElement nodeXmlView = item.AddNodeWithPath(View.XML_NODE_NAME) as XmlExtendedElement;
            for (int i = 0; i < this.DataCount; i++)
            {
                this.ListViewItem[i].SaveToXml(nodeXmlView);
            }
        }

        public void Refresh(View other)
        {
            // Clearing first makes this a replace; each entry added is the result of the source
            // item's Copy(), not the item itself.
            this.ListViewItem.Clear();
            for (int i = 0; i < other.ListViewItem.Count; i++)
			{
                ListViewItem.Add(other.ListViewItem[i].Copy());
			}
        }

        public View Copy()
        {
            View newEntity = new View();
            newEntity.Refresh(this);
            return newEntity;
        }

        #endregion

        #region Indexer

        public ColumnHeaderItem this[int index]
        {
            get
            {
                return this.ListViewItem[index];
            }
            set
            {
                this.ListViewItem[index] = value;
            }
        }

        #endregion
    }

    #endregion
}
