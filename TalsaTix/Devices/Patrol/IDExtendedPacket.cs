/*
 * Serializes and parses a composite packet made of a nested IDPacketNew followed by a 2-byte
 * MaxNaploIndex and a 4-byte ParancsTablaRekordId. ToBytes and FromBytes walk these parts in the
 * same order, so the nested packet's size decides where the trailing six bytes begin. The nested
 * packet is created once in the constructor. It is passed to the reader without ref, so FromBytes
 * works on that same object and never replaces the reference callers see through IDPacket.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// 
    /// </summary>
    /// <CreateDate>2016.07.14.</CreateDate>
    public class IDExtendedPacket : IPacket
    {
        /// <summary>
        /// 
        /// </summary>
        public const int BaseSize = 6;

        #region Fields

        /// <summary>
        /// Created in the constructor and, with no property setter, never reassigned, so IDPacket
        /// is never null.
        /// </summary>
        private IDPacketNew _idPacket;
        private ushort _maxNaploIndex;
        private uint _parancsTablaRekordId;

        #endregion

        #region Classes

        /// <summary>
        /// 
        /// </summary>
        public IDExtendedPacket()
        {
            _idPacket = new IDPacketNew();
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public IDPacketNew IDPacket
        {
            get
            {
                return _idPacket;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public ushort MaxNaploIndex
        {
            get
            {
                return _maxNaploIndex;
            }
            set
            {
                _maxNaploIndex = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public uint ParancsTablaRekordId
        {
            get
            {
                return _parancsTablaRekordId;
            }
            set
            {
                _parancsTablaRekordId = value;
            }
        }

        #endregion
        
        #region Packet members

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            // Total length is 6 fixed bytes (ushort 2 + uint 4) plus the nested packet's own size;
            // for example, a 20-byte IDPacketNew gives 26.
            return (BaseSize + IDPacket.GetSize());
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            // Same figure as GetSize and used by FromBytes as the minimum input length, so it
            // follows the nested packet's current GetSize.
            return (BaseSize + IDPacket.GetSize());
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            // The capacity is preset to the expected length; GetBuffer then returns the stream's
            // backing array rather than a copy trimmed to the written length.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // -->
                bw.Write(IDPacket.ToBytes());
                // BinaryWriter writes the ushort as 2 little-endian bytes and then the uint as 4,
                // directly after the nested packet's bytes.
                bw.Write(MaxNaploIndex);
                bw.Write(ParancsTablaRekordId);
                // -->

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Shorter input is rejected before any field is touched; null input has already thrown
            // ArgumentNullException.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // -->
                Packets.ReadFromReader(br, _idPacket);
                // The read order mirrors ToBytes: nested packet first, then the ushort, then the
                // uint. Reordering either side breaks the round trip.
                Packets.ReadFromReader(br, ref _maxNaploIndex);
                Packets.ReadFromReader(br, ref _parancsTablaRekordId);
                // -->
            }
        }

        #endregion
    }
}
