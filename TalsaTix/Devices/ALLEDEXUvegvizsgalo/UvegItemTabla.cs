/*
 * Represents a table of glass items and turns it into a packet that starts with a one-byte item
 * count followed by each item's bytes. Both constructors leave the list holding UVEG_DARAB
 * entries, first filled with default items and then optionally overwritten from a caller's list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;
using static TalsaTix.Communications.Packets;

namespace TalsaTix.Devices.ALLEDEXUvegvizsgalo
{
    public class UvegItemTabla : IPacket
    {
        public const int UVEG_DARAB = 32;

        /// <summary>
        /// The count is cast to byte, so it fits the one-byte header only while the list holds at
        /// most 255 items.
        /// </summary>
        public byte Darabszam { get { return (byte)_listUvegItem.Count; } }
        public const int BASE_SIZE = 1;

        public List<UvegItem> _listUvegItem;

        public UvegItemTabla()
        {
            _listUvegItem = new List<UvegItem>();
            for (int i = 0; i < UVEG_DARAB; i++)
            {
                _listUvegItem.Add(new UvegItem());
            }
        }

        /// <summary>
        /// Overwrites slots from index 0 up to list.Count, and the remaining slots keep their
        /// default items; a list longer than UVEG_DARAB makes the indexer throw.
        /// </summary>
        public UvegItemTabla(List<UvegItem> list) : this()
        {
            for (int i = 0; i < list.Count; i++)
            {
                _listUvegItem[i] = list[i];
            }
        }

        public void AddUveg(UvegItem uveg)
        {
            // Both constructors already fill the list to UVEG_DARAB, so this returns without
            // adding unless items have been removed from the public list.
            if (_listUvegItem.Count >= UVEG_DARAB) { return; }
            _listUvegItem.Add(uveg);
        }

        public int GetSize()
        {
            // Uses a fresh UvegItem's size for every slot; for example, 32 items give 1 + 32 times
            // that size.
            return BASE_SIZE + (Darabszam * new UvegItem().GetSize());
        }
        public int GetSizeFromBytes()
        {
            return BASE_SIZE + (Darabszam * new UvegItem().GetSizeFromBytes());

        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Darabszam);
                foreach (UvegItem ui in _listUvegItem)
                {
                    bw.Write(ui.ToBytes());
                }
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) { throw new ArgumentNullException("A 'data' értéke null."); }
            // The size check uses the table's current item count, not the count stored in data.
            if (data.Length < GetSizeFromBytes()) { throw new PacketException("A 'data' mérete túl kicsi."); }
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                byte darabszam = 0;
                Packets.ReadFromReader(br, ref darabszam);
                for (int i = 0; i < darabszam; i++)
                {

                }
            }
        }

    }
}
