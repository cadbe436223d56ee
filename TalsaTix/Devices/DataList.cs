/*
 * Holds an ordered list of AData entries together with a raw byte payload, and keeps the two
 * separate. The list is filled from XML, grown with SetDataCount, compared, copied or refreshed
 * position by position. The byte array is what the IPacket members pass in and out. The three XML
 * flavours (full, structure, structure parameter) each read and write a DATAS node with one DATA
 * child per entry. The structure loaders update entries that already exist rather than creating
 * new ones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Xml;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Az Adatok listájának struktúrája
    /// </summary>
    public class DataList : ILog, IPacket
    {
        #region Konstruktorok

        /// <summary>
        /// 1. konstruktor: egy üres DataList objektum.
        /// </summary>
        public DataList()
        {
            DictDatas = new List<AData>();
            Adat = new byte[0];
        }
        /// <summary>
        /// 2. konstruktor: Egy AData listából gyárt DataListet
        /// </summary>
        public DataList(List<AData> l)
        {
            // The given list is kept by reference, so later changes to it from either side are
            // seen by both.
            DictDatas = l;
            Adat = new byte[0];
        }

        public DataList(XmlExtendedElement xml)
            : this()
        {
            // The entries are appended to the empty list created by the parameterless constructor.
            // A null element leaves the list empty.
            LoadFromXml(xml);
        }
        #endregion Konstruktorok

        #region properties
        public UInt16 Verzio { get; set; }
        public int DataCount
        {
            get { return DictDatas.Count; }
        }
        #endregion properties

        #region getter_setter
        /// <summary>
        /// Szenzorok lista AData típusra módosítva
        /// </summary>
        public List<AData> DictDatas { get; private set; }
        public byte[] Adat { get; set; }
        #endregion getter_setter      


        #region Metódusok
        #region SaveAndLoad
        
        /// <summary>
        /// The entries are appended without clearing first, so calling this on a list that already
        /// has entries adds the XML entries after them.
        /// </summary>
        public void LoadFromXml(XmlExtendedElement xml)
        {
            if (xml == null) return;
            XmlExtendedElement datas = xml.SelectSingleNode("DATAS") as XmlExtendedElement;
            if (datas != null)
            {
                var adatok = datas.SelectNodes("DATA");
                if (adatok != null)
                {
                    foreach (XmlExtendedElement adatok_item in adatok)
                    {
                        AData d = AData.GetAData(adatok_item);
                        DictDatas.Add(d);
                    }
                }
            }
        }

        /// <summary>
        /// The list can only grow here. For example, with 2 entries, dataCount 5 and dl holding 3
        /// entries, position 2 is copied from dl[2], and positions 3 and 4 get new entries with
        /// Index 3 and 4 named "3. adat" and "4. adat".
        /// </summary>
        public void SetDataCount(DataList dl, int dataCount)
        {
            if (dataCount <= DataCount) return;
            for (int i = DataCount; i < dataCount; i++)
            {
                if (i >= dl.DataCount)
                    DictDatas.Add(new AData { Index = (byte)i, OriginalName = String.Format("{0}. adat", i) });
                else
                {
                    DictDatas.Add(dl[i].Copy());
                    // Each new entry is always the last one, so DictDatas[i] refers to the entry
                    // just added. A missing edited name falls back to the original name.
                    if (String.IsNullOrEmpty(DictDatas[i].EditedName))
                        DictDatas[i].EditedName = DictDatas[i].OriginalName;
                }
            }
        }

        /// <summary>
        /// Entries are matched to DATA nodes by position and must already exist, because
        /// DictDatas[i] is indexed for every node found.
        /// </summary>
        public void LoadFromStructureParameterXml(XmlExtendedElement xml)
        {
            XmlExtendedElement datas = xml.SelectSingleNode("DATAS") as XmlExtendedElement;
            if (datas != null)
            {
                var adatok = datas.SelectNodes("DATA");
                if (adatok != null)
                {
                    for (int i = 0; i < adatok.Count; i++)
                    {
                        var item = adatok[i] as XmlExtendedElement;
                        DictDatas[i].LoadFromStructureParameterXml(item);
                    }
                }
            }
        }

        public void LoadFromStructureXml(XmlExtendedElement xml)
        {
            XmlExtendedElement datas = xml.SelectSingleNode("DATAS") as XmlExtendedElement;
            if (datas != null)
            {
                var adatok = datas.SelectNodes("DATA");
                if (adatok != null)
                {
                    for (int i = 0; i < adatok.Count; i++)
                    {
                        var item = adatok[i] as XmlExtendedElement;
                        DictDatas[i].LoadFromStructureXml(item);
                    }
                }
            }
        }

        /// <summary>
        /// Entries are written in list order under the DATAS node, so the positional loaders can
        /// read them back into the same slots.
        /// </summary>
        public void SaveToXml(XmlExtendedElement item)
        {
            XmlExtendedElement datas = item.AddNodeWithPath("DATAS") as XmlExtendedElement;
            for (int i = 0; i < DataCount; i++)
            {
                DictDatas[i].SaveToXml(datas);
            }
        }

        public void SaveToStructureParameterXml(XmlExtendedElement item)
        {
            XmlExtendedElement datas = item.AddNodeWithPath("DATAS") as XmlExtendedElement;
            for (int i = 0; i < DataCount; i++)
            {
                DictDatas[i].SaveToStructureParameterXml(datas);
            }
        }

        public void SaveToStructureXml(XmlExtendedElement item)
        {
            XmlExtendedElement datas = item.AddNodeWithPath("DATAS") as XmlExtendedElement;
            for (int i = 0; i < DataCount; i++)
            {
                DictDatas[i].SaveToStructureXml(datas);
            }
        }
        #endregion

        #region EqueliFunctions
        /// <summary>
        /// Lists of different lengths are never equal. Otherwise the entries are compared pairwise
        /// by position, and the result is false at the first mismatch.
        /// </summary>
        public bool IsEqual(DataList dl)
        {
            if (DataCount != dl.DataCount)
                return false;
            for (int i = 0; i < DataCount; i++)
            {
                if (!DictDatas[i].IsEqual(dl.DictDatas[i]))
                    return false;
            }
            return true;
        }

        public bool IsDeviceEqual(DataList dl)
        {
            if (DataCount != dl.DataCount)
                return false;
            for (int i = 0; i < DataCount; i++)
            {
                if (!DictDatas[i].IsDeviceEqual(dl.DictDatas[i]))
                    return false;
            }
            return true;
        }

        public bool IsStructureParameterEqual(DataList dl)
        {
            if (DataCount != dl.DataCount)
                return false;
            for (int i = 0; i < DataCount; i++)
            {
                if (!DictDatas[i].IsStructureParameterEqual(dl.DictDatas[i]))
                    return false;
            }
            return true;
        }
        #endregion
        #region ICloneable

        /// <summary>
        /// DataList másolása
        /// </summary>
        public void Refresh(DataList d)
        {
            // Clearing first makes this a replacement rather than a merge: the result has exactly
            // d's entries, each made by its own Copy(). Verzio and Adat are not touched.
            DictDatas.Clear();
            for (int i = 0; i < d.DictDatas.Count; i++)
            {
                DictDatas.Add(d.DictDatas[i].Copy());
            }
           
        }

        /// <summary>
        /// The copy carries only the entries. Its Verzio is the default value and its Adat is a new
        /// empty array.
        /// </summary>
        public DataList Copy()
        {
            DataList d = new DataList();
            d.Refresh(this);
            return d;
        }

        public void Clone(DataList d)
        {
            // Only the overlapping positions are refreshed. For example, with 4 entries here and 2
            // in d, entries 0 and 1 are updated and entries 2 and 3 stay as they were.
            int max = DataCount;
            if (d.DataCount < max)
                max = d.DataCount;
            for (int i = 0; i < max; i++)
            {
                this[i].Refresh(d[i]);
            }
        }
     
        public void CloneStructure(DataList d)
        {
            int max = DataCount;
            if (d.DataCount < max)
                max = d.DataCount;
            for (int i = 0; i < max; i++)
            {
                this[i].CloneStructure(d[i]);
            }
        }
        #endregion ICloneable
        #endregion Metódusok

        #region IPacket
        // The raw payload is kept as received; the values are read out by the structure's data types.
        public int GetSize()
        {
            // The size is simply the payload length, so an empty payload gives 0.
            return Adat.Length;
        }

        public int GetSizeFromBytes()
        {
            return Adat.Length;
        }

        public byte[] ToBytes()
        {
            // The stored array itself is returned, so changes made by the caller affect this
            // object's payload.
            return Adat;
        }

        public void FromBytes(byte[] data)
        {
            // The given array is stored by reference without checking its length.
            Adat = data;
        }
        #endregion

        /// <summary>
        /// This accesses entries by list position, not by the entries' own Index value.
        /// </summary>
        public AData this[int s]
        {
            get { return DictDatas[s]; }
            set
            {
                DictDatas[s] = value;
            }
        }

        /// <summary>
        /// The search matches on each entry's Index rather than its position. It returns the first
        /// match, or null when no entry has that Index.
        /// </summary>
        public AData GetDataByIndex(int index)
        {
            foreach (AData data in DictDatas)
            {
                if (data.Index == index)
                    return data;
            }
            return null;
        }
    }
}
