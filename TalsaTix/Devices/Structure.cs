/*
 * Describes one structure: an index, a name, a time period, and a list of data items and a list of
 * modes, each item carrying a measured flag. The XML form uses each list's structure form, which
 * carries the flags by position, so the lists must already hold their entries before loading.
 * ToBytes and FromBytes turn the mode flags, the time period and the data flags into a packet and
 * back. That packet is two UInt16 values followed by one bit per data item. SortDataList builds a
 * separate reordered view of the data list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaTix.Classes;
using System.Xml.Serialization;
using TalsaTix.Xml;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices
{
    public class Structure : EntityBase, IPacket
    {
        /// <summary>
        /// These are the bytes ahead of the data bits: a UInt16 mode mask followed by the UInt16
        /// TimePeriod.
        /// </summary>
        public const int BASE_SIZE = 4;

        private string _name;
        private UInt16 _timePeriod;

        /// <summary>
        /// Filled only by SortDataList, and it holds the same AData objects as DataList, not
        /// copies.
        /// </summary>
        public DataList SortedDataList;

        public Structure()
        {
            DataList = new DataList();
            ModeList = new ModeList();
            SortedDataList = new DataList();
        }

        public Structure(DataList dataList, ModeList modeList)
        {
            DataList = dataList;
            ModeList = modeList;
            SortedDataList = new DataList();
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public UInt16 TimePeriod
        {
            get
            {
                return _timePeriod;
            }
            set
            {
                if (_timePeriod != value)
                {
                    _timePeriod = value;
                    OnPropertyChanged("TimePeriod");
                }
            }
        }

        public int Index { get; set; }

        public DataList DataList { get; private set; }

        public ModeList ModeList { get; private set; }

        public void LoadFromXml(XmlExtendedElement xml)
        {
            if (xml == null)
                return;

            // The values go through int.Parse and UInt16.Parse, which throw if the text is not a
            // number in range.
            Index = int.Parse(XmlExtendedDocument.CheckAttribute(xml, "INDEX", "0"));
            Name = XmlExtendedDocument.CheckAttribute(xml, "NAME", "STRUKTÚRA");
            TimePeriod = UInt16.Parse(XmlExtendedDocument.CheckAttribute(xml, "TIME_PERIOD", "10"));

            DataList.LoadFromStructureXml(xml);
            // ModeList's structure load only updates the measured flags of modes already present,
            // matched by position.
            ModeList.LoadFromStructureXml(xml);
        }

        public void SaveToXml(XmlExtendedElement item)
        {
            if (item == null)
                return;

            XmlExtendedElement dataElement = (XmlExtendedElement)item.AddNodeWithPath("STRUCTURE[new()]");
            dataElement.AddNodeWithPath("@INDEX", Index);
            dataElement.AddNodeWithPath("@NAME", Name);
            dataElement.AddNodeWithPath("@TIME_PERIOD", TimePeriod);

            DataList.SaveToStructureXml(dataElement);
            ModeList.SaveToStructureXml(dataElement);
        }

        public void SortDataList()
        {
            List<AData> tempBitDataList = new List<AData>();
            SortedDataList.DictDatas.Clear();

            foreach (AData data in DataList.DictDatas)
            {
                // Entries whose DataCommunicationType is 4 or 5 are moved to the end, and both
                // groups keep their relative order. For types 1, 4, 2, 5 the result is 1, 2, 4, 5.
                if (data.DataCommunicationType == 4 || data.DataCommunicationType == 5)
                    tempBitDataList.Add(data);
                else
                    SortedDataList.DictDatas.Add(data);
            }

            foreach (AData data in tempBitDataList)
            {
                SortedDataList.DictDatas.Add(data);
            }
        }

        public void Refresh(Structure s)
        {
            Index = s.Index;
            Name = s.Name;
            TimePeriod = s.TimePeriod;
            // The lists are replaced with fresh copies, so an outside reference to the old
            // DataList or ModeList no longer follows this structure.
            DataList = s.DataList.Copy();
            ModeList = s.ModeList.Copy();
            SortedDataList = s.SortedDataList.Copy();
        }

        public Structure Copy()
        {
            Structure structure = new Structure();
            structure.Refresh(this);

            return structure;
        }

        public void CloneStructure(Structure s)
        {
            Index = s.Index;
            Name = s.Name;
            TimePeriod = s.TimePeriod;
            // Unlike Refresh, this updates the existing lists in place and leaves SortedDataList
            // as it was.
            DataList.CloneStructure(s.DataList);
            ModeList.CloneStructure(s.ModeList);
        }

        public void Clone(Structure s)
        {
            Index = s.Index;
            Name = s.Name;
            TimePeriod = s.TimePeriod;
            DataList.Clone(s.DataList);
            ModeList.Clone(s.ModeList);
        }

        public bool IsEqual(Structure s)
        {
            if (Index != s.Index)
                return false;

            if (Name != s.Name)
                return false;

            if (TimePeriod != s.TimePeriod)
                return false;

            if (!DataList.IsEqual(s.DataList))
                return false;

            if (!ModeList.IsEqual(s.ModeList))
                return false;

            // SortedDataList is not part of the comparison.
            return true;
        }

        public int GetSize()
        {
            // byteSize is DataCount / 8 rounded up. Any fractional part is a multiple of 0.125, so
            // maradek is at least 1 whenever there is a remainder. For 10 items, eredmeny is 1.25,
            // maradek is 2 and byteSize is 2, giving 6; for 16 items the division is exactly 2,
            // also giving 6.
            double eredmeny = DataList.DataCount / 8.0;
            int maradek = (int)((eredmeny - (int)eredmeny) * 10);
            int byteSize = (int)eredmeny;

            if(maradek > 0)
                byteSize += 1;

            return BASE_SIZE + byteSize;
        }

        public int GetSizeFromBytes()
        {
            // Gives the same result as GetSize, and FromBytes uses it as the minimum packet length
            // for the current DataList size.
            double eredmeny = DataList.DataCount / 8.0;
            int maradek = (int)((eredmeny - (int)eredmeny) * 10);
            int byteSize = (int)eredmeny;

            if (maradek > 0)
                byteSize += 1;

            //2 idő + üzemmódok + adatok
            return BASE_SIZE + byteSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);
                UInt16 modes = 0;
                UInt16 modesMask = (UInt16)1;
                // Bit i of the mask is mode i's measured flag, and modes past the sixteenth are
                // not sent.
                int max = Math.Min(16, ModeList.DataCount);

                for (int i = 0; i < max; i++)
                {
                    if (ModeList.DictModes[i].IsMeasured)
                        modes |= modesMask;

                    modesMask <<= 1;
                }

                writer.Write(modes);
                writer.Write(TimePeriod);

                byte by = (byte)0;
                int mask = 1;

                for (int i = 0; i < DataList.DataCount; i++)
                {
                    // Once the mask has passed bit 7, the finished byte is written and a new one
                    // is started. With 10 items, items 0 to 7 fill the first byte and items 8 and
                    // 9 fill the low bits of the second.
                    if (mask > 128)
                    {
                        writer.Write(by);
                        by = (byte)0;
                        mask = (byte)1;
                    }

                    if (DataList[i].IsMeasured)
                        by |= (byte)mask;

                    mask <<= 1;
                }
                
                // The last byte is still pending after the loop, and with no data items nothing is
                // written here.
                if(DataList.DataCount > 0)
                    writer.Write(by);

                writer.Flush();

                // The stream was created with GetSize() capacity, which equals the number of bytes
                // written, so the returned buffer holds exactly the packet.
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Reads the layout ToBytes writes into the existing ModeList and DataList.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The length check uses the current DataList count, so the lists must already be sized
            // to match the sender.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                UInt16 modes = reader.ReadUInt16();
                // Only as many mode bits as this ModeList holds, up to 16, are applied, and the
                // rest of the mask is ignored.
                int max = Math.Min(16, ModeList.DataCount);
                for (int i = 0; i < max; i++)
                    ModeList.DictModes[i].IsMeasured = (modes & (1 << i)) != 0;

                TimePeriod = reader.ReadUInt16();

                byte by = 0;
                for (int i = 0; i < DataList.DataCount; i++)
                {
                    // A new byte is read every eighth item, mirroring ToBytes: item i is bit i % 8
                    // of data byte i / 8.
                    if (i % 8 == 0)
                        by = reader.ReadByte();
                    DataList[i].IsMeasured = (by & (1 << (i % 8))) != 0;
                }
            }
        }
    }
}
