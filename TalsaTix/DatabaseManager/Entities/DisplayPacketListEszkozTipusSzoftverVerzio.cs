/*
 * Converts a list of entry packets to bytes and back. ToBytes writes a ushort count and then each
 * entry's own ToBytes output. FromBytes reads the count, gives each new entry the next 8 bytes,
 * and appends it to the same list field. GetSize sets the write stream's starting capacity, and
 * GetSizeFromBytes sets the shortest accepted input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Layout: a ushort count, then each entry's bytes. Entries are read back as 8 bytes each, so
    /// three entries give 2 + 3 × 8 = 26 bytes.
    /// </summary>
    public class DisplayPacketListEszkozTipusSzoftverVerzio : IPacket
    {
        private List<DisplayPacketEszkozTipusSzoftverVerzio> _listFirmwareVersion;

        public DisplayPacketListEszkozTipusSzoftverVerzio()
        {
            _listFirmwareVersion = new List<DisplayPacketEszkozTipusSzoftverVerzio>();
        }

        public DisplayPacketListEszkozTipusSzoftverVerzio(List<DisplayPacketEszkozTipusSzoftverVerzio> list)
        {
            // The caller's list object is stored as is, so later changes on either side show up in
            // both.
            _listFirmwareVersion = list;
        }

        public List<DisplayPacketEszkozTipusSzoftverVerzio> ListFirmwareVersion
        {
            get
            {
                return _listFirmwareVersion;
            }
            set
            {
                _listFirmwareVersion = value;
            }
        }

        #region IPacket Members

        public int GetSize()
        {
            // Assumes every entry's ToBytes yields exactly 8 bytes, the same width FromBytes
            // reads.
            return (_listFirmwareVersion.Count * 8) + 2;
        }

        public int GetSizeFromBytes()
        {
            // Counts 4 bytes per entry already held. A fresh empty instance accepts any array of 2
            // or more bytes, and with 3 entries held it needs 3 × 4 + 2 = 14.
            return (_listFirmwareVersion.Count * 4) + 2;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);

                // The count is cast to ushort, so 65536 entries would be written as a count of 0.
                writer.Write((ushort)_listFirmwareVersion.Count);
                for (int i = 0; i < _listFirmwareVersion.Count; i++)
                {
                    writer.Write(_listFirmwareVersion[i].ToBytes());
                }

                writer.Flush();
                // GetBuffer returns the stream's whole underlying array, whose length is its
                // capacity rather than the bytes written.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Entries are appended to the current list, each parsed into a new instance from the next
        /// 8 bytes.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            else if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);
                ushort count = 0;

                Packets.ReadFromReader(reader, ref count);
                for (int i = 0; i < count; i++)
                {
                    DisplayPacketEszkozTipusSzoftverVerzio display = new DisplayPacketEszkozTipusSzoftverVerzio();
                    // Near the end of the data, ReadBytes returns fewer than 8 bytes instead of
                    // throwing.
                    display.FromBytes(reader.ReadBytes(8));
                    _listFirmwareVersion.Add(display);
                }
            }
        }

        #endregion
    }
}
