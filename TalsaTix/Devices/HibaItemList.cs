/*
 * Keeps HibaItem entries in a dictionary keyed by Tipus and loads, saves, compares and deep-copies
 * them as a group. XML passes through a HIBA_ITEMS element holding HIBA_ITEM children, and
 * HibaItem reads or writes each child itself.
 */
using TalsaTix.Xml;
using System.Collections.Generic;
using System.Xml;

namespace TalsaTix.Devices
{
    public class HibaItemList
    {
        public HibaItemList()
        {
            DictHibaItem = new Dictionary<int, HibaItem>();
        }

        public HibaItemList(XmlExtendedElement xml): this()
        {
            LoadFromXml(xml);
        }

        public int DataCount
        {
            get {
                return DictHibaItem.Count;
            }
        }

        public Dictionary<int, HibaItem> DictHibaItem { get; private set; }

        /// <summary>
        /// Adds to whatever the dictionary already holds without clearing it. A missing HIBA_ITEMS
        /// element adds nothing. Two HIBA_ITEM elements with the same TIPUS make Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        public void LoadFromXml(XmlExtendedElement xml)
        {
            if (xml == null)
                return;
            XmlExtendedElement list = xml.SelectSingleNode("HIBA_ITEMS") as XmlExtendedElement;
            if (list != null)
            {
                XmlNodeList items = list.SelectNodes("HIBA_ITEM");
                if (items != null)
                {
                    foreach (XmlExtendedElement item in items)
                    {
                        HibaItem data = new HibaItem(item);
                        DictHibaItem.Add(data.Tipus, data);
                    }
                }
            }
        }

        public void SaveToXml(XmlExtendedElement item)
        {
            XmlExtendedElement list = item.AddNodeWithPath(string.Format("{0}", "HIBA_ITEMS")) as XmlExtendedElement;
            foreach (HibaItem data in DictHibaItem.Values)
            {
                data.SaveToXml(list);
            }
        }

        /// <summary>
        /// Equal counts, together with every key here being found in dl with an equal item, mean
        /// that both lists hold the same set of keys. Entry order plays no part.
        /// </summary>
        public bool IsEqual(HibaItemList dl)
        {
            if (DataCount != dl.DataCount)
                return false;
            foreach (int tipus in DictHibaItem.Keys)
            {
                HibaItem other;
                if (!dl.DictHibaItem.TryGetValue(tipus, out other) || !DictHibaItem[tipus].IsEqual(other))
                    return false;
            }
            return true;
        }

        public HibaItemList Copy()
        {
            HibaItemList result = new HibaItemList();
            result.Refresh(this);
            return result;
        }

        /// <summary>
        /// Clears first, then stores a copy of each item. Later edits to the items in d therefore
        /// do not reach this list.
        /// </summary>
        public void Refresh(HibaItemList d)
        {
            DictHibaItem.Clear();
            foreach (HibaItem item in d.DictHibaItem.Values)
            {
                HibaItem data = item.Copy();
                DictHibaItem.Add(data.Tipus, data);
            }
        }

        /// <summary>
        /// The setter stores value under s exactly as given. LoadFromXml and Refresh, by contrast,
        /// key entries by Tipus.
        /// </summary>
        public HibaItem this[int s]
        {
            get { return DictHibaItem[s]; }
            set { DictHibaItem[s] = value; }
        }
    }
}
