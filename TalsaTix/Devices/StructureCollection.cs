/*
 * Holds the template DataList and ModeList together with two lists of Structure layouts: numbered
 * ones in StructureList and log-type ones in LogTypeStructureList. Layouts are created from copies
 * of the templates, so the templates must be filled before Init, SetStructureCount,
 * SetLogTypeStructureCount or the layout part of LoadFromXml run, and later template changes reach
 * only layouts created afterwards. The collection is saved to and loaded from one XML document
 * with the parameter list first and then both layout sections. For device packets, each layout is
 * packed by its own ToBytes, and per-data-point parameter arrays are built in DataList order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaTix.Classes;
using TalsaTix.Xml;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Holds the shared data and mode templates together with two sets of layouts, the numbered
    /// ones and the log-type ones, each built from copies of those templates.
    /// </summary>
    public class StructureCollection
    {
        /// <summary>
        /// Every other member assumes the four lists are non-null, so this constructor always
        /// creates empty ones.
        /// </summary>
        public StructureCollection()
        {
            DataList = new DataList();
            ModeList = new ModeList();

            StructureList = new List<Structure>();
            LogTypeStructureList = new List<Structure>();
        }

        /// <summary>
        /// Chaining to this() creates the layout lists; the given templates then replace the empty
        /// ones and are kept by reference, not copied.
        /// </summary>
        public StructureCollection(DataList dataList, ModeList modeList)
            : this()
        {
            DataList = dataList;
            ModeList = modeList;
        }

        /// <summary>
        /// The template data points with their parameters; each layout works on its own copy taken
        /// when the layout is created.
        /// </summary>
        public DataList DataList { get; private set; }

        public ModeList ModeList { get; private set; }

        public List<Structure> StructureList { get; private set; }

        public List<Structure> LogTypeStructureList { get; private set; }

        /// <summary>
        /// The templates are replaced by new copies, but both layout lists are cleared and refilled
        /// in place, so outside references to StructureList and LogTypeStructureList stay valid.
        /// Each layout is deep-copied through Structure.Copy.
        /// </summary>
        public void Refresh(StructureCollection sc)
        {
            DataList = sc.DataList.Copy();
            ModeList = sc.ModeList.Copy();

            StructureList.Clear();
            for (int i = 0; i < sc.StructureList.Count; i++)
            {
                StructureList.Add(sc.StructureList[i].Copy());
            }

            LogTypeStructureList.Clear();
            for (int i = 0; i < sc.LogTypeStructureList.Count; i++)
            {
                LogTypeStructureList.Add(sc.LogTypeStructureList[i].Copy());
            }
        }

        public StructureCollection Copy()
        {
            StructureCollection collection = new StructureCollection();
            collection.Refresh(this);

            return collection;
        }

        /// <summary>
        /// Only positions present in both collections are updated; no layouts are added or removed.
        /// </summary>
        public void Clone(StructureCollection sc)
        {
            // Unlike Refresh, the templates are updated in place through their own Clone rather
            // than replaced.
            DataList.Clone(sc.DataList);
            ModeList.Clone(sc.ModeList);

            // The loop runs over the shorter list. Example: 3 layouts here and 5 in sc give count
            // 3, and the last 2 layouts of sc are ignored.
            int count = StructureList.Count;

            if (sc.StructureList.Count < count)
                count = sc.StructureList.Count;

            for (int i = 0; i < count; i++)
            {
                StructureList[i].Clone(sc.StructureList[i]);
            }

            count = LogTypeStructureList.Count;

            if (sc.LogTypeStructureList.Count < count)
                count = sc.LogTypeStructureList.Count;

            for (int i = 0; i < count; i++)
            {
                LogTypeStructureList[i].Clone(sc.LogTypeStructureList[i]);
            }
        }

        /// <summary>
        /// Layouts are appended without clearing the list, and Index restarts at 0 on every call;
        /// the first layout is named "1. Struktúra".
        /// </summary>
        public void Init(int structureCount)
        {
            for (int i = 0; i < structureCount; i++)
            {
                // Each layout gets its own copies of the templates, so a change to one layout does
                // not affect the others or the templates.
                Structure structure = new Structure(DataList.Copy(), ModeList.Copy());
                structure.Index = i;
                structure.Name = string.Format("{0}. Struktúra", i + 1);
                StructureList.Add(structure);
            }
        }

        public void SetStructureCount(int structureCount)
        {
            // This only grows the list; asking for a smaller count leaves it unchanged.
            if (structureCount <= StructureList.Count)
                return;

            // Numbering continues from the current count. Example: with 3 layouts, asking for 5
            // adds Index 3 and 4, named "4. Struktúra" and "5. Struktúra".
            for (int i = StructureList.Count; i < structureCount; i++)
            {
                Structure structure = new Structure(DataList.Copy(), ModeList.Copy());
                structure.Index = i;
                structure.Name = string.Format("{0}. Struktúra", i + 1);
                StructureList.Add(structure);
            }
        }

        public void SetLogTypeStructureCount(Dictionary<byte, string> dictLogType)
        {
            // Returns early when the dictionary has no more entries than there are layouts, even
            // if some keys have no layout yet.
            if (dictLogType.Count <= LogTypeStructureList.Count)
                return;

            // Each key is looked up by a linear scan over the layouts, and keys that already have
            // a layout are skipped. New layouts are appended in the dictionary's enumeration
            // order.
            foreach (KeyValuePair<byte, string> kvp in dictLogType)
            {
                bool structureFound = false;

                foreach (Structure s in LogTypeStructureList)
                {
                    if (s.Index == kvp.Key)
                    {
                        structureFound = true;
                        break;
                    }
                }

                if (!structureFound)
                {
                    // Log-type layouts start with an empty mode list, so they record no modes, and
                    // they are matched by Index, which holds the log-type key.
                    Structure structure = new Structure(DataList.Copy(), new ModeList());
                    structure.Index = kvp.Key;
                    // Example: the entry with key 3 and value "Alarm" gives the name "Alarm (3)".
                    structure.Name = string.Format("{0} ({1})", kvp.Value, kvp.Key);
                    LogTypeStructureList.Add(structure);
                }
            }
        }

        /// <summary>
        /// Loads into the current lists without clearing them, so loading twice adds the layouts
        /// again.
        /// </summary>
        public void LoadFromXml(XmlExtendedDocument xml)
        {
            if (xml == null)
                return;

            // Nothing is loaded unless the root element is an XmlExtendedElement.
            XmlExtendedElement na = xml.DocumentElement as XmlExtendedElement;

            if (na == null)
                return;

            // The parameter list must be loaded first, because every layout below is built from a
            // copy of it.
            DataList.LoadFromStructureParameterXml(na);

            // The STRUCTURES and LOG_TYPE_STRUCTURES sections are read independently, and a
            // missing section is skipped without error.
            XmlExtendedElement structures = na.SelectSingleNode("STRUCTURES") as XmlExtendedElement;

            if (structures != null)
            {
                XmlNodeList nodeList = structures.SelectNodes("STRUCTURE");

                if (nodeList != null)
                {
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        XmlExtendedElement structure = nodeList[i] as XmlExtendedElement;

                        // Log-type layouts loaded here get a copy of ModeList, while
                        // SetLogTypeStructureCount gives new ones an empty list.
                        Structure s = new Structure(DataList.Copy(), ModeList.Copy());
                        // Structure.LoadFromXml sets the measured flags by position on this
                        // layout's copied lists, so the copies must already hold every entry.
                        s.LoadFromXml(structure);
                        StructureList.Add(s);
                    }
                }
            }

            XmlExtendedElement logTypeStructures = na.SelectSingleNode("LOG_TYPE_STRUCTURES") as XmlExtendedElement;

            if (logTypeStructures != null)
            {
                XmlNodeList nodeList = logTypeStructures.SelectNodes("STRUCTURE");

                if (nodeList != null)
                {
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        XmlExtendedElement structure = nodeList[i] as XmlExtendedElement;

                        Structure s = new Structure(DataList.Copy(), ModeList.Copy());
                        s.LoadFromXml(structure);
                        LogTypeStructureList.Add(s);
                    }
                }
            }
        }

        public XmlExtendedDocument SaveToXml()
        {
            // Builds a new document on each call. The parameter list is written before both layout
            // sections, in the order LoadFromXml reads them, and both sections are written even
            // when empty.
            XmlExtendedDocument xmlDocument = new XmlExtendedDocument(false);

            XmlExtendedElement xml = (XmlExtendedElement)xmlDocument.AddNodeWithPath("XML");

            DataList.SaveToStructureParameterXml(xml);

            XmlExtendedElement structuresElement = (XmlExtendedElement)xml.AddNodeWithPath("STRUCTURES");

            for (int i = 0; i < StructureList.Count; i++)
            {
                Structure s = StructureList[i];
                s.SaveToXml(structuresElement);
            }

            XmlExtendedElement logTypeStructuresElement = (XmlExtendedElement)xml.AddNodeWithPath("LOG_TYPE_STRUCTURES");

            for (int i = 0; i < LogTypeStructureList.Count; i++)
            {
                Structure s = LogTypeStructureList[i];
                s.SaveToXml(logTypeStructuresElement);
            }

            return xmlDocument;
        }

        /// <summary>
        /// Must be called again after the layouts' data lists or flags change, because
        /// SortedDataList is only rebuilt here. The templates themselves are not sorted.
        /// </summary>
        public void SortStructureDataList()
        {
            foreach (Structure structure in StructureList)
            {
                structure.SortDataList();
            }

            foreach (Structure structure in LogTypeStructureList)
            {
                structure.SortDataList();
            }
        }

        /// <summary>
        /// Only index, name, period and measured flags of the log-type layouts are copied, position
        /// by position over the shorter list. The templates and the numbered layouts are left
        /// alone.
        /// </summary>
        public void CloneLogStructure(StructureCollection sc)
        {
            int count = LogTypeStructureList.Count;

            if (sc.LogTypeStructureList.Count < count)
                count = sc.LogTypeStructureList.Count;

            for (int i = 0; i < count; i++)
            {
                LogTypeStructureList[i].CloneStructure(sc.LogTypeStructureList[i]);
            }
        }

        /// <summary>
        /// Same position-by-position copy as CloneLogStructure, but for the numbered layouts only.
        /// </summary>
        public void CloneStructure(StructureCollection sc)
        {
            int count = StructureList.Count;

            if (sc.StructureList.Count < count)
                count = sc.StructureList.Count;

            for (int i = 0; i < count; i++)
            {
                StructureList[i].CloneStructure(sc.StructureList[i]);
            }
        }

        /// <summary>
        /// Only the template DataList is updated, point by point over the shorter list. The data
        /// lists the layouts already copied keep their old parameters.
        /// </summary>
        public void CloneStructureParameter(StructureCollection sc)
        {
            int count = DataList.DataCount;

            if (sc.DataList.DataCount < count)
                count = sc.DataList.DataCount;

            for (int i = 0; i < count; i++)
            {
                DataList[i].CloneStructureParameter(sc.DataList[i]);
            }
        }

        /// <summary>
        /// Stops at the first difference, comparing the templates first and then both layout lists.
        /// </summary>
        public bool IsEqual(StructureCollection sc)
        {
            if (!DataList.IsEqual(sc.DataList))
                return false;

            if (!ModeList.IsEqual(sc.ModeList))
                return false;

            if (!IsStructureEqual(sc))
                return false;

            if (!IsLogTypeStructureEqual(sc))
                return false;

            return true;
        }

        /// <summary>
        /// The comparison is by position, so the same layouts in a different order compare unequal.
        /// </summary>
        public bool IsStructureEqual(StructureCollection sc)
        {
            if (StructureList.Count != sc.StructureList.Count)
                return false;

            for (int i = 0; i < StructureList.Count; i++)
            {
                if (!StructureList[i].IsEqual(sc.StructureList[i]))
                    return false;
            }

            return true;
        }

        public bool IsLogTypeStructureEqual(StructureCollection sc)
        {
            if (LogTypeStructureList.Count != sc.LogTypeStructureList.Count)
                return false;

            for (int i = 0; i < LogTypeStructureList.Count; i++)
            {
                if (!LogTypeStructureList[i].IsEqual(sc.LogTypeStructureList[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Compares only the parameters of the template data points, ignoring modes, layouts and
        /// measured flags.
        /// </summary>
        public bool IsStructureParameterEqual(StructureCollection sc)
        {
            if (!DataList.IsStructureParameterEqual(sc.DataList))
                return false;

            return true;
        }

        /// <summary>
        /// Returns 0 when there are no layouts. The byte cast holds because GetSize is at least 4,
        /// and 240/4 = 60.
        /// </summary>
        public byte GetStructureCountInOnePacket()
        {
            byte structureCount = 0;
            if (StructureList.Count > 0)
            {
                int structureSize = StructureList[0].GetSize();
                // The number of layouts that fit in a 240-byte packet, assuming they are all the
                // size of the first one. Example: 20 data points give 4+3 = 7 bytes, and 240/7 =
                // 34.
                structureCount = (byte)((4 * 60) / structureSize);
            }

            return structureCount;
        }

        public byte[] ToStructureBytes()
        {
            // The sum of the sizes is only the initial capacity. ToArray below returns exactly the
            // written bytes, and an empty list gives an empty array.
            int size = 0;

            foreach (Structure s in StructureList)
            {
                size += s.GetSize();
            }

            using (MemoryStream stream = new MemoryStream(size))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                foreach (Structure s in StructureList)
                {
                    // ToBytes returns the whole internal buffer, so only the layout's own bytes
                    // are written here.
                    writer.Write(s.ToBytes(), 0, s.GetSize());
                }

                writer.Flush();

                return stream.ToArray();
            }
        }

        public byte[] ToLogTypeStructureBytes()
        {
            int size = 0;

            foreach (Structure s in LogTypeStructureList)
            {
                size += s.GetSize();
            }

            using (MemoryStream stream = new MemoryStream(size))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                foreach (Structure s in LogTypeStructureList)
                {
                    writer.Write(s.ToBytes(), 0, s.GetSize());
                }

                writer.Flush();

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes one byte per data point. The result comes from GetBuffer, which returns the
        /// stream's internal buffer rather than a trimmed copy as ToArray does.
        /// </summary>
        public byte[] ToStructureParameterTypeBytes()
        {
            int size = DataList.DataCount;
            using (MemoryStream stream = new MemoryStream(size))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                foreach (AData data in DataList.DictDatas)
                {
                    // One byte per data point in list order, which does not follow the order of
                    // SortedDataList.
                    writer.Write((byte)data.DataCommunicationType);
                }

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Offset is written through the BinaryWriter overload that matches its type, so the bytes
        /// per entry follow that type, and size is only the initial capacity.
        /// </summary>
        public byte[] ToStructureParameterOffsetBytes()
        {
            int size = DataList.DataCount;

            using (MemoryStream stream = new MemoryStream(size))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                foreach (AData data in DataList.DictDatas)
                {
                    writer.Write(data.Offset);
                }

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Same layout as the offset array, with each point's Divider written through the overload
        /// that matches its type.
        /// </summary>
        public byte[] ToStructureParameterDividerBytes()
        {
            int size = DataList.DataCount;

            using (MemoryStream stream = new MemoryStream(size))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                foreach (AData data in DataList.DictDatas)
                {
                    writer.Write(data.Divider);
                }

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Each byte is the point's communication-type length with a flag in bit 7. Example: a
        /// type-4 point of length 2 gives 2 | 128 = 130.
        /// </summary>
        public byte[] ToStructureParameterTypeLengthBytes()
        {
            int size = DataList.DataCount;

            using (MemoryStream stream = new MemoryStream(size))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                foreach (AData data in DataList.DictDatas)
                {
                    byte length = data.GetDataCommunicationTypeLength();

                    // Bit 7 marks data points of type 4 or 5, the same types that SortDataList
                    // moves to the end.
                    if (data.DataCommunicationType == 4 ||
                        data.DataCommunicationType == 5)
                        length |= 128;

                    writer.Write(length);
                }

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public byte[] ToStructureParameterDataOffsetBytes()
        {
            int size = DataList.DataCount;

            using (MemoryStream stream = new MemoryStream(size))
            {
                BinaryWriter writer = new BinaryWriter(stream);
                // The running offset is a byte, so it wraps once the total length goes past 255.
                // Each entry is the sum of the lengths of the points before it, for example
                // lengths 2, 4, 1 give 0, 2, 6.
                byte offset = 0;

                foreach (AData data in DataList.DictDatas)
                {
                    // The offset is written before the point's own length is added, so the first
                    // entry is always 0.
                    writer.Write(offset);

                    offset += data.GetDataCommunicationTypeLength();
                }

                writer.Flush();

                return stream.GetBuffer();
            }
        }
    }
}
