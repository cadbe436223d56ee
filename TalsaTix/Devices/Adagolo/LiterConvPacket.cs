/*
 * Holds an ADC-to-liter conversion table as LiterConvItem records and serializes it in two forms:
 * a device form that announces 50 entries, and a DB form whose count byte is the real list length.
 * CreateMul derives a slope table from a calibration table. Both parsers read a count byte and
 * then that many 4-byte items, appending them to List. The hex-string constructor parses the DB
 * form.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Interfaces;

namespace TalsaTix.Devices.Adagolo
{
    public class LiterConvPacket : IPacket
    {
        public const int BaseSize = 1;
        public const byte ListCount = 50;
        private List<LiterConvItem> _list;

        #region Constructor
        public LiterConvPacket()
        {
            List = new List<LiterConvItem>();
        }

        public LiterConvPacket(string hexString)
            : this()
        {
            // A null or empty string leaves the list empty instead of failing.
            if (!string.IsNullOrEmpty(hexString))
            {
                byte[] bytes = Packets.GetByteArrayFromHexText(hexString);
                FromBytesDB(bytes);
            }
        }
        #endregion

        #region Properties
        public List<LiterConvItem> List
        {
            get { return _list; }
            set { _list = value; }
        }
        #endregion

        #region ILog Members
        public byte[] Adat { get; private set; }
        #endregion

        /// <summary>
        /// Items are appended to this packet's List, not to l; fewer than two points add nothing,
        /// and n points give n - 1 items. Example: (ADC 100, Liter 2) and (ADC 150, Liter 5) give
        /// d1 = 300, d2 = 50 and a new item with ADC 100 and Liter 6.
        /// </summary>
        public void CreateMul(List<LiterConvItem> l)
        {
            for (int i = 0; i < l.Count - 1; i++)
            {
                LiterConvItem twt1 = l[i];
                LiterConvItem twt2 = l[i + 1];
                // The ushort values become int before multiplying, so even 65535 * 100 fits
                // without overflow.
                double d1 = twt2.Liter * 100 - twt1.Liter * 100;
                double d2 = (twt2.ADC - twt1.ADC);
                double mul = 0;
                // Equal ADC readings leave the slope at 0.
                if (d2 != 0) mul = d1 / d2;
                LiterConvItem newitem = new LiterConvItem();
                newitem.ADC = twt1.ADC;
                // The cast drops the fractional part. For example, 7.9 becomes 7. Through int a
                // negative slope keeps its signed 16-bit form, so -20 goes as 0xFFEC.
                newitem.Liter = (ushort)(int)mul;
                List.Add(newitem);
            }
        }

        #region IPacket Members
        public int GetSize()
        {
            // 1 count byte plus 50 items of 4 bytes gives 201 bytes, whatever List holds.
            return BaseSize + (ListCount * LiterConvItem.BaseSize);
        }

        public int GetSizeFromBytes()
        {
            // Only the count byte is checked up front; the items are checked one by one as they
            // are read.
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // The count byte is always 50; with fewer items in List the rest of the 201-byte
                // buffer returned by GetBuffer stays zero.
                writer.Write(ListCount);
                foreach (LiterConvItem twt in List)
                {
                    writer.Write(twt.ToBytes());
                }

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                byte numberOfItems = 0;
                Packets.ReadFromReader(reader, ref numberOfItems);
                for (int i = 0; i < numberOfItems; i++)
                {
                    LiterConvItem twt = new LiterConvItem();
                    // ReadBytes returns fewer bytes at the end of the stream, so a truncated item
                    // makes LiterConvItem.FromBytes throw PacketException.
                    twt.FromBytes(reader.ReadBytes(LiterConvItem.BaseSize));
                    // Parsed items are added to the existing list, so each parse call adds its
                    // entries to those already there.
                    List.Add(twt);
                }
            }
        }
        #endregion

        #region IPacket Members - DB
        public int GetSizeDB()
        {
            return BaseSize + (List.Count * LiterConvItem.BaseSize);
        }

        public int GetSizeFromBytesDB()
        {
            return BaseSize;
        }

        public byte[] ToBytesDB()
        {
            using (MemoryStream ms = new MemoryStream(GetSizeDB()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // The cast keeps only the low byte of the count; 300 items would be written with a
                // count of 44.
                writer.Write((byte)List.Count);
                foreach (LiterConvItem twt in List)
                {
                    writer.Write(twt.ToBytes());
                }

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytesDB(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytesDB())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                byte numberOfItems = 0;
                Packets.ReadFromReader(reader, ref numberOfItems);
                for (int i = 0; i < numberOfItems; i++)
                {
                    LiterConvItem twt = new LiterConvItem();
                    twt.FromBytes(reader.ReadBytes(LiterConvItem.BaseSize));
                    List.Add(twt);
                }
            }
        }
        #endregion

    }
}
