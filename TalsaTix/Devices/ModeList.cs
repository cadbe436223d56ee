/*
 * Keeps an ordered list of Mode entries, where position is what ties an entry to its counterpart
 * in another list. A full XML load appends modes, while the structure form writes and reads back
 * only each mode's measured flag by index, so a structure load needs the list already filled. Copy
 * and Refresh build separate copies of every mode, and Clone and CloneStructure update only the
 * shared leading positions in place. IsEqual compares all three values, and IsDeviceEqual leaves
 * out the measured flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TalsaTix.Classes;
using TalsaTix.Xml;

namespace TalsaTix.Devices
{
    public class ModeList
    {
        public ModeList()
        {
            DictModes = new List<Mode>();
        }

        /// <summary>
        /// The given list is kept, not copied, so later changes through either reference show in
        /// both.
        /// </summary>
        public ModeList(List<Mode> modeList)
        {
            DictModes = modeList;
        }

        public ModeList(XmlExtendedElement xml)
            : this()
        {
            LoadFromXml(xml);
        }

        /// <summary>
        /// Appends to whatever is already in the list, so calling it twice doubles the entries. A
        /// missing MODES child leaves the list unchanged.
        /// </summary>
        public void LoadFromXml(XmlExtendedElement xml)
        {
            if (xml == null)
                return;

            XmlExtendedElement modes = xml.SelectSingleNode("MODES") as XmlExtendedElement;

            if (modes != null)
            {
                XmlNodeList nodeList = modes.SelectNodes("MODE");

                if (nodeList != null)
                {
                    foreach (XmlExtendedElement mode in nodeList)
                    {
                        Mode entity = new Mode(mode);

                        DictModes.Add(entity);
                    }
                }
            }
        }

        public void LoadFromStructureXml(XmlExtendedElement xml)
        {
            XmlExtendedElement modes = xml.SelectSingleNode("MODES") as XmlExtendedElement;

            if (modes != null)
            {
                XmlNodeList nodeList = modes.SelectNodes("MODE");

                if (nodeList != null)
                {
                    // Entries are matched by index, so the list must already hold at least as many
                    // modes as there are MODE nodes or the indexer throws. Existing modes beyond
                    // that count keep their flags.
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        XmlExtendedElement modeElement = nodeList[i] as XmlExtendedElement;

                        DictModes[i].IsMeasured = XmlExtendedDocument.CheckAttribute(modeElement, "IS_MEASURED", "0") == "1";
                    }
                }
            }
        }

        public void SaveToXml(XmlExtendedElement item)
        {
            if (item == null)
                return;

            XmlExtendedElement modeElement = (XmlExtendedElement)item.AddNodeWithPath("MODES");

            for (int i = 0; i < DataCount; i++)
            {
                DictModes[i].SaveToXml(modeElement);
            }
        }

        public void SaveToStructureXml(XmlExtendedElement item)
        {
            XmlExtendedElement modeElement = (XmlExtendedElement)item.AddNodeWithPath("MODES");

            for (int i = 0; i < DataCount; i++)
            {
                DictModes[i].SaveToStructureXml(modeElement);
            }
        }

        /// <summary>
        /// Only grows the list up to count and never shrinks it. For example, with 2 entries, count
        /// 4 and a 3-item source, it appends a copy of modes[2] and then a new empty-named Mode.
        /// </summary>
        public void SetModes(List<Mode> modes, int count)
        {
            if (count <= DataCount)
                return;

            for (int i = DataCount; i < count; i++)
            {
                if(i < modes.Count)
                    DictModes.Add(modes[i].Copy());
                else
                    DictModes.Add(new Mode() { OriginalName = "" });
            }
        }

        public int DataCount
        {
            get
            {
                return DictModes.Count;
            }
        }

        public List<Mode> DictModes { get; private set; }

        public void Refresh(ModeList d)
        {
            // Clearing first and copying each mode leaves this list holding its own instances, so
            // later edits to d do not reach it.
            DictModes.Clear();

            for (int i = 0; i < d.DictModes.Count; i++)
            {
                DictModes.Add(d.DictModes[i].Copy());
            }
        }

        public ModeList Copy()
        {
            ModeList m = new ModeList();
            m.Refresh(this);

            return m;
        }

        public void Clone(ModeList d)
        {
            // Only the first min(DataCount, d.DataCount) positions are refreshed. With 3 entries
            // here and 5 in d, positions 0 to 2 change and the length stays 3.
            int count = DataCount;

            if (d.DataCount < count)
                count = d.DataCount;

            for (int i = 0; i < count; i++)
            {
                this[i].Refresh(d[i]);
            }
        }

        public void CloneStructure(ModeList d)
        {
            int count = DataCount;

            if (d.DataCount < count)
                count = d.DataCount;

            for (int i = 0; i < count; i++)
            {
                this[i].CloneStructure(d[i]);
            }
        }

        public Mode this[int i]
        {
            get
            {
                return DictModes[i];
            }

            set
            {
                DictModes[i] = value;
            }
        }

        public bool IsEqual(ModeList dl)
        {
            if (DataCount != dl.DataCount)
                return false;

            for (int i = 0; i < DataCount; i++)
            {
                if (DictModes[i].OriginalName != dl.DictModes[i].OriginalName ||
                    DictModes[i].IsMeasureable != dl.DictModes[i].IsMeasureable ||
                    DictModes[i].IsMeasured != dl.DictModes[i].IsMeasured)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Works like IsEqual but ignores IsMeasured, so two lists with the same modes but
        /// different selections count as equal.
        /// </summary>
        public bool IsDeviceEqual(ModeList dl)
        {
            if (DataCount != dl.DataCount)
                return false;

            for (int i = 0; i < DataCount; i++)
            {
                if (DictModes[i].OriginalName != dl.DictModes[i].OriginalName ||
                    DictModes[i].IsMeasureable != dl.DictModes[i].IsMeasureable)
                    return false;
            }

            return true;
        }
    }
}
