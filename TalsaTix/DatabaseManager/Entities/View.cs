/*
 * Holds an ordered list of ColumnHeaderItem objects and moves it to and from XML under a VIEW
 * node. LoadFromXml and SetDataCount only ever add entries. Refresh replaces the list with copies
 * from another View, and Copy builds a new View through Refresh.
 */
using System.Collections.Generic;
using TalsaTix.Xml;
using System.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class View
    {
        public View()
        {
            ListViewItem = new List<ColumnHeaderItem>();
        }

        public View(XmlExtendedElement xml)
            : this()
        {
            LoadFromXml(xml);
        }

        /// <summary>
        /// Derived from the list, so it always equals ListViewItem.Count.
        /// </summary>
        public int DataCount { get { return ListViewItem.Count; } }

        public List<ColumnHeaderItem> ListViewItem { get; set; }

        #region Xml

        public const string XML_NODE_NAME = "VIEW";

        public void LoadFromXml(XmlExtendedElement xml)
        {
            if (xml == null)
                return;

            // Looks for a VIEW child of the given element; without one, nothing is loaded.
            var viewsElement = xml.SelectSingleNode(View.XML_NODE_NAME) as XmlExtendedElement;

            if (viewsElement != null)
            {
                var columnHeaderItemElements = viewsElement.SelectNodes("COLUMN_HEADER_ITEM");
                if (columnHeaderItemElements != null)
                {
                    // Appends to the current entries without clearing them, so loading twice keeps
                    // both sets.
                    foreach (XmlExtendedElement item in columnHeaderItemElements)
                    {
                        var columnHIType = new ColumnHeaderItem(item);

                        ListViewItem.Add(columnHIType);
                    }
                }
            }
        }

        /// <summary>
        /// Grows only. With 2 items, SetDataCount(5) adds 3 new items, while SetDataCount(1)
        /// changes nothing.
        /// </summary>
        public void SetDataCount(int dataCount)
        {
            if (dataCount <= DataCount)
                return;

            for (int i = DataCount; i < dataCount; i++)
            {
                ListViewItem.Add(new ColumnHeaderItem());
            }
        }

        public void SaveToXml(XmlExtendedElement item)
        {
            var views = item.AddNodeWithPath(View.XML_NODE_NAME) as XmlExtendedElement;

            for (int i = 0; i < DataCount; i++)
            {
                // Each item writes itself under the new VIEW node, in list order.
                this.ListViewItem[i].SaveToXml(views);
            }
        }

        #endregion

        public void Refresh(View current)
        {

            this.ListViewItem.Clear();

            for (int i = 0; i < current.ListViewItem.Count; i++)
            {
                // Adds each item's Copy() result rather than the instance itself.
                this.ListViewItem.Add(current.ListViewItem[i].Copy());
            }
        }

        public View Copy()
        {
            var result = new View();
            result.Refresh(this);
            return result;
        }

        public ColumnHeaderItem this[int index]
        {
            get { return this.ListViewItem[index]; }
            set { this.ListViewItem[index] = value; }
        }

    }
}
