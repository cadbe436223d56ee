/*
 * Device log records stored as hex text in a DataRow's ADAT_STRING column are decoded into
 * fixed-size packets. DebugPacket holds a raw 16-byte message and renders it as a spaced byte
 * dump. PacketResetLog holds a single 4-byte record id. Both DataRow constructors chain to the
 * parameterless one first, so default state exists before FromBytes overwrites it. Both types
 * write with BinaryWriter in the same field order that FromBytes reads back.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using TalsaTix;

namespace TalsaTix.Devices.TotemOszlop
{
    public class DebugPacket : ILog, IPacket
    {
        public const int BaseSize = 16;
        private byte[] _uzenet;        

        public DebugPacket()
        {
            // The message buffer starts as BaseSize zero bytes, so ToBytes yields a full-size
            // packet even before any data is read.
            _uzenet = new byte[DebugPacket.BaseSize];
            UzenetString = "";
        }
        public DebugPacket(DataRow dr)
            : this()
        {
            // Raises the same errors as FromBytes when the decoded hex text is shorter than
            // BaseSize.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        public byte[] Uzenet { get { return _uzenet; } set { _uzenet = value; } }
        public string UzenetString { get; set; } 
        public byte[] Adat { get; private set; }

        public override string ToString()
        {
            return String.Format("Üzenet: {0}; ", UzenetString);
        }

        public int GetSize()
        {
            return DebugPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return DebugPacket.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(Uzenet);
                writer.Flush();
                // GetBuffer returns the stream's whole internal array, which is exactly BaseSize
                // long while Uzenet still holds BaseSize bytes.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat keeps a reference to the caller's array, not a copy, so later changes to that
            // array show through Adat.
            Adat = data;
            using (MemoryStream m = new MemoryStream(data))
            {
                var reader = new BinaryReader(m);
                Packets.ReadFromReader(reader, ref  _uzenet);
                // UzenetString is rebuilt from the bytes just read, so ToString reflects the
                // decoded message; assigning Uzenet directly does not update it.
                UzenetString = Packets.ByteDumpWithoutAppendLine(this._uzenet, " ");
            }
        }
    }

    public class PacketResetLog : ILog, IPacket
    {
        public const int BaseSize = 4;
        private uint _rekordId;

        public PacketResetLog()
        {
        }
        public PacketResetLog(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        public uint RekordId { get { return _rekordId; } set { _rekordId = value; } }
        public byte[] Adat { get; private set; }

        public override string ToString()
        {
            return String.Format("RekordId: {0}; ", RekordId);
        }

        public int GetSize()
        {
            return PacketResetLog.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketResetLog.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(RekordId);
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
            using (MemoryStream m = new MemoryStream(data))
            {
                var reader = new BinaryReader(m);
                Packets.ReadFromReader(reader, ref  _rekordId);
            }
        }
    }
}
