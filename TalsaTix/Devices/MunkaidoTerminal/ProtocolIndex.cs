/*
 * Builds the byte image of a table of card ids. The image is a 9-byte head holding TableSize, the
 * element count, Index and Verzio, followed by one 2-byte id per element in insertion order.
 * PacketIndexTabla collects up to 110 PacketIndexTablaElement entries, taken from ids or from
 * database rows. It sizes its output buffer from that count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;
using System.Data;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class PacketIndexTabla : TalsaTix.Communications.IPacket
    {
        public const int INDEX_MAX_DARABSZAM = 110;
        /// <summary>
        /// 2 (TableSize) + 1 (count) + 2 (Index) + 4 (Verzio) = 9, in the order ToBytes writes
        /// them.
        /// </summary>
        public const int BASE_SIZE = 9;

        private uint _verzio;

        private ushort _tableSize;

        private ushort _index;

        private List<PacketIndexTablaElement> _indexes;

        public PacketIndexTabla()
        {
            _indexes = new List<PacketIndexTablaElement>();
        }

        public uint Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }

        public ushort TableSize
        {
            get { return _tableSize; }
            set { _tableSize = value; }
        }

        public ushort Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public byte Darabszam
        {
            get { return (byte)_indexes.Count; }
        }

        public void AddIndex(ushort kartyaId)
        {
            AddIndex(new PacketIndexTablaElement(kartyaId));
        }

        public void AddIndex(PacketIndexTablaElement indexElement)
        {
            // Ids past the 110th are ignored without notice; the cap also keeps Darabszam within a
            // byte.
            if (_indexes.Count >= PacketIndexTabla.INDEX_MAX_DARABSZAM)
                return;
            _indexes.Add(indexElement);
        }

        public void AddIndex(DataRow row)
        {
            // Parsed as int, then cast to ushort unchecked, so out-of-range ids wrap: 70000
            // becomes 4464. A DBNull column makes Parse throw FormatException.
            ushort kartyaId = (ushort)int.Parse(row["kartya_id"].ToString());
            AddIndex(kartyaId);
        }

        public int GetSize()
        {
            // Example: a full table is 9 + 110 × 2 = 229 bytes.
            return PacketIndexTabla.BASE_SIZE + Darabszam * new PacketIndexTablaElement().GetSize();
        }

        public int GetSizeFromBytes()
        {
            return PacketIndexTabla.BASE_SIZE + Darabszam * new PacketIndexTablaElement().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                // The head order differs from the field declaration order: TableSize, count,
                // Index, then Verzio.
                binWriter.Write(_tableSize);
                binWriter.Write(Darabszam);
                binWriter.Write(_index);
                binWriter.Write(_verzio);

                foreach (PacketIndexTablaElement k in _indexes)
                {
                    binWriter.Write(k.ToBytes());
                }

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void  FromBytes(byte[] data)
        {
 	        throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A single card id, written as 2 little-endian bytes.
    /// </summary>
    public class PacketIndexTablaElement : TalsaTix.Communications.IPacket
    {
        public const int BASE_SIZE = 2; 

        private ushort _kartyaId;

        public PacketIndexTablaElement()
        {}

        public PacketIndexTablaElement(ushort kartyaId)
        {
            _kartyaId = kartyaId;
        }

        public ushort KartyaId
        {
            get { return _kartyaId; }
        }

        public int GetSize()
        {
            return PacketIndexTablaElement.BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketIndexTablaElement.BASE_SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(_kartyaId);

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }
}
