/*
 * Serializes a list of uint device ids as a two-byte ushort count followed by four bytes for each
 * id. ToBytes writes the count and then each id in list order. FromBytes reads the count through
 * Packets.ReadFromReader and then reads that many ids, appending them to the list the instance
 * already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketListDeviceId : IPacket
    {
        private List<uint> _listDeviceId;

        public DisplayPacketListDeviceId()
		{
			_listDeviceId = new List<uint>();
		}

        /// <summary>
        /// Keeps the caller's list reference, so a later FromBytes adds to that same list.
        /// </summary>
        public DisplayPacketListDeviceId(List<uint> list)
        {
            _listDeviceId = list;
        }

        public List<uint> ListDeviceId
        {
            get
            {
                return _listDeviceId;
            }
            set
            {
                _listDeviceId = value;
            }
        }

        #region IPacket Members

        public int GetSize()
        {
            // Two count bytes plus four bytes per id; for example, three ids give 14.
            return (_listDeviceId.Count * 4) + 2;
        }

        public int GetSizeFromBytes()
        {
            // Uses the current list, so an instance that already holds ids demands a longer input.
            return (_listDeviceId.Count * 4) + 2;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);

                // The count is cast to a ushort, so the prefix matches the list only for up to
                // 65535 entries.
                writer.Write((ushort)_listDeviceId.Count);
                for (int i = 0; i < _listDeviceId.Count; i++)
                {
                    writer.Write(_listDeviceId[i]);
                }

                writer.Flush();
                return ms.GetBuffer();
            }
        }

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
                    // Appends rather than replaces, so entries already in the list stay in front
                    // of the decoded ones.
                    _listDeviceId.Add(reader.ReadUInt32());
                }
            }
        }

        #endregion
    }
}
