/*
 * Builds outbound packets that list card ids for upload to the reader. Each packet has a header of
 * table size, entry count, index and version, followed by two-byte id elements. Entries are
 * gathered through AddIndex and serialized with ToBytes, and neither class supports reading back.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Communications;
using System.IO;
using System.Data;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    /// <summary>
    /// Vonalkód táblából feltöltés packet: PacketIndexTabla, és PacketIndexTablaElement
    /// </summary>

    public class PacketIndexTabla : IPacket
    {
        /// <summary>
        /// Adds beyond 110 are dropped silently, which also keeps the count within the one-byte
        /// Darabszam. A full packet is 9 + 110 × 2 = 229 bytes.
        /// </summary>
        public const int INDEX_MAX_DARABSZAM = 110;
        public const int BASE_SIZE = 2 //TableSize;
                     + 1 //_darabszam
                     + 2 //_index
                     + 4; //_verzio

        private UInt32 _verzio;
        private ushort _tableSize;
        private UInt16 _index;
        private List<PacketIndexTablaElement> _indexes;

        public PacketIndexTabla()
        {
            _indexes = new List<PacketIndexTablaElement>();
        }

        public UInt32 Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }

        public ushort TableSize
        {
            get { return _tableSize; }
            set { _tableSize = value; }
        }

        public UInt16 Index
        {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// Derived from the list, so it always matches the number of elements written.
        /// </summary>
        public byte Darabszam
        {
            get { return (byte)_indexes.Count; }
        }

        public void AddIndex(UInt16 kartyaId)
        {
            AddIndex(new PacketIndexTablaElement(kartyaId));
        }

        public void AddIndex(PacketIndexTablaElement indexElement)
        {
            if (_indexes.Count >= PacketIndexTabla.INDEX_MAX_DARABSZAM)
                return;
            _indexes.Add(indexElement);
        }

        public void AddIndex(DataRow row)
        {
            // The column is parsed as int and cast to 16 bits. In the default unchecked context
            // only the low 16 bits are kept.
            UInt16 id = (UInt16)int.Parse(row["kartya_id"].ToString());
            AddIndex(id);
        }
        public int GetSize()
        {
            return BASE_SIZE + Darabszam * (new PacketIndexTablaElement()).GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE + Darabszam * (new PacketIndexTablaElement()).GetSizeFromBytes();
        }

        /// <summary>
        /// Wire order is TableSize, count, _index, _verzio, then each element, matching BASE_SIZE.
        /// The stream capacity equals the bytes written, so GetBuffer returns an array exactly the
        /// packet's length.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);

                w.Write(_tableSize);
                w.Write(Darabszam);
                w.Write(_index);
                w.Write(_verzio);
                foreach (PacketIndexTablaElement p in _indexes)
                {
                    w.Write(p.ToBytes());
                }

                w.Flush();
                return m.GetBuffer();
            }
        }

        /// <summary>
        /// Only sending is supported; parsing throws.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// PacketIndexTabla adat tagja
    /// </summary>
    public class PacketIndexTablaElement : IPacket
    {
        /// <summary>
        /// One card id, written as two little-endian bytes.
        /// </summary>
        public const int BASE_SIZE = 2;

        private UInt16 _kartyaId;

        public PacketIndexTablaElement()
        {
        }

        public PacketIndexTablaElement(ushort kartyaId)
        {
            _kartyaId = kartyaId;
        }

        public UInt16 KartyaId
        {
            get { return _kartyaId; }
        }

        public int GetSize()
        {
            return BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);

                w.Write(_kartyaId);

                w.Flush();
                return m.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}
