/*
 * Builds an outgoing index table for the terminal: a 9-byte header followed by up to 110 two-byte
 * card ids. Entries come from ids, elements or data rows, and any beyond the limit are dropped
 * without error. ToBytes writes the header, then the entries. Neither class reads data back; both
 * throw NotSupportedException from FromBytes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class PacketIndexTabla : IPacket
    {
        public const int INDEX_MAX_DARABSZAM = 110;
        /// <summary>
        /// TableSize 2 + count 1 + Index 2 + Verzio 4 bytes; a full table is 9 + 110 × 2 = 229
        /// bytes.
        /// </summary>
        public const int BASE_SIZE = 9;

        uint _verzio;
        ushort _tableSize;
        ushort _index;

        List<PacketIndexTablaElement> _indexes;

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

        /// <summary>
        /// Fits in a byte because AddIndex caps the list at INDEX_MAX_DARABSZAM.
        /// </summary>
        public byte Darabszam { get { return (byte)_indexes.Count; } }

        public void AddIndex(ushort kartyaId)
        {
            AddIndex(new PacketIndexTablaElement(kartyaId));
        }

        public void AddIndex(PacketIndexTablaElement indexElement)
        {
            // A 111th add returns without error, so callers must check Darabszam to know whether
            // an id was taken.
            if (_indexes.Count >= INDEX_MAX_DARABSZAM) return;

            _indexes.Add(indexElement);
        }

        public void AddIndex(DataRow row)
        {
            // The kartya_id column must hold numeric text; it is parsed as int and then narrowed
            // to ushort.
            ushort kartyaId = (ushort)int.Parse(row["kartya_id"].ToString());

            AddIndex(kartyaId);

        }

        #region IPacket Members

        public int GetSize()
        {
            // The new element is created only to ask for the per-entry size.
            return BASE_SIZE + Darabszam * new PacketIndexTablaElement().GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE + Darabszam * new PacketIndexTablaElement().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // The wire order is TableSize, count, Index, Verzio, which differs from the
                // property order above.
                writer.Write(_tableSize);
                writer.Write(Darabszam);
                writer.Write(_index);
                writer.Write(_verzio);
                foreach (PacketIndexTablaElement index in _indexes)
                {
                    writer.Write(index.ToBytes());
                }
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class PacketIndexTablaElement : IPacket
    {
        public const int BASE_SIZE = 2;

        private ushort _kartyaId;

        public PacketIndexTablaElement() { }

        public PacketIndexTablaElement(ushort kartyaId)
        {
            _kartyaId = kartyaId;
        }

        public ushort KartyaId { get { return _kartyaId; } }

        #region IPacket Members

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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(_kartyaId);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
