/*
 * Defines three fixed-size command packets. Each starts with a text marker encoded to a fixed
 * width by Packets.GetBytesFromString and is followed by little-endian 4-byte numbers. The restart
 * packet adds a record id, while the factory-reset and initialization packets add a record id and
 * a file index. Each sizes its stream to its declared constant, so the returned buffer matches
 * that length when the marker has the declared width. Only ResetPacket can be parsed; the other
 * two are send-only and throw NotSupportedException from FromBytes.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// Újraindulás csomag.
    /// </summary>
    public class ResetPacket : IPacket
    {
        public const int BaseSize = 10;//Reset = 6 + RecordId = 4

        string _resetString;
        byte[] _reset;
        uint _recordId;


        /// <summary>
        /// Konstruktor
        /// </summary>
        public ResetPacket(uint rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            // Reset holds the bytes actually sent. Changing ResetString afterwards does not update
            // Reset, and ToBytes writes only Reset.
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }

        public byte[] Reset
        {
            get { return _reset; }
            set { _reset = value; }
        }

        public string ResetString
        {
            get { return _resetString; }
            set { _resetString = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return ResetPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return ResetPacket.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                // The layout is the marker bytes, then RecordId as 4 little-endian bytes; with a
                // 6-byte marker that gives 6 + 4 = 10 = BaseSize.
                bw.Write(Reset);
                bw.Write(RecordId);

                bw.Flush();
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);

                // Reset and RecordId are filled in write order, but ResetString is left untouched.
                Packets.ReadFromReader(br, ref _reset);
                Packets.ReadFromReader(br, ref _recordId);
            }
        }

        #endregion
    }

    /// <summary>
    /// Gyári állapot.
    /// </summary>
    public class PacketGyariAllapotWithFileId : IPacket
    {
        public const int SIZE = 16; //Default = 8 + RecordId = 4 + Macro_Index = 4

        byte[] _default;
        uint _recordId;
        uint _fileIndex;


        /// <summary>
        /// Konstruktor
        /// </summary>
        public PacketGyariAllapotWithFileId(uint rekordId, uint fileId)
        {
            RecordId = rekordId;
            // The marker is encoded to 8 bytes so that 8 + 4 + 4 matches SIZE = 16.
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            FileIndex = fileId;
        }

        public byte[] Default
        {
            get { return _default; }
            set { _default = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return PacketGyariAllapotWithFileId.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketGyariAllapotWithFileId.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                // The wire order is marker, record id, file index, whatever the constructor's
                // parameter order.
                bw.Write(_default);
                bw.Write(_recordId);
                bw.Write(_fileIndex);

                bw.Flush();
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // This packet is only sent, so parsing is rejected outright.
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Inicializálás
    /// </summary>
    public class PacketInicWithFileId : IPacket
    {
        public const int SIZE = 13; //Inic = 5 + RecordId = 4 + Macro_Index = 4

        byte[] _inic;
        uint _recordId;
        uint _fileIndex;


        /// <summary>
        /// Konstruktor
        /// </summary>
        public PacketInicWithFileId(uint fileIndex, uint recordId)
        {
            // This constructor takes the file index first and the record id second, the reverse of
            // PacketGyariAllapotWithFileId, so argument order does not carry over between the two.
            // The 5-byte marker gives 5 + 4 + 4 = 13 = SIZE.
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
        }

        public byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }


        #region IPacket Members

        public int GetSize()
        {
            return PacketInicWithFileId.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketInicWithFileId.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                // Although the file index is passed to the constructor first, the record id is
                // written before it, matching the factory-reset packet.
                bw.Write(_inic);
                bw.Write(_recordId);
                bw.Write(_fileIndex);

                bw.Flush();
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // Like the factory-reset packet, this one is send-only.
            throw new NotSupportedException();
        }

        #endregion
    }
}
