/*
 * The body that BaseLogPacket creates for log types 0x01–0x03: two 4-byte unsigned values,
 * RekordId followed by InicializalasFileSorszam. FromBytes reads them in that order and keeps the
 * input in Adat. ToBytes writes them in the same order. The DataRow constructor turns the hex text
 * in ADAT_STRING into bytes and passes them to FromBytes.
 */
using System;
using TalsaTix.Communications;
using System.IO;
using System.Data;
using TalsaTix.Classes;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Reset log napló packet.
    /// </summary>
    public class PacketResetLog : ILog, IPacket
    {
        /// <summary>
        /// 4 bytes RekordId + 4 bytes InicializalasFileSorszam.
        /// </summary>
        public const int BaseSize = 8;
        private uint _rekordId;                 // 4 byte
        private uint _inicializalasFileSorszam;      // 4 byte

        #region Constructors

        public PacketResetLog()
        {
        }

        public PacketResetLog(DataRow dr): this()
        {
            // Throws as FromBytes does if the hex text gives fewer than 8 bytes.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion

        #region Properties

        public uint RekordId
        {
            get { return _rekordId; }
            set { _rekordId = value; }
        }

        public uint InicializalasFileSorszam
        {
            get { return _inicializalasFileSorszam; }
            set { _inicializalasFileSorszam = value; }
        }

        #endregion

        #region Methods

        public byte[] Adat { get; private set; }

        public override string ToString()
        {
            return String.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }

        public int GetSize()
        {
            return BaseSize;
        }
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }
        public byte[] ToBytes()
        {
            using (var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                // This order must match FromBytes, or a round trip would swap the two values.
                brOut.Write(RekordId);
                brOut.Write(InicializalasFileSorszam);
                
                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Longer input is accepted; only the first two values are read and the rest stays only
            // in Adat.
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;

            using (var msIn = new MemoryStream(data))
            {
                var brIn = new BinaryReader(msIn);

                Packets.ReadFromReader(brIn, ref _rekordId);
                Packets.ReadFromReader(brIn, ref _inicializalasFileSorszam);
            }
        }


        #endregion

    }
}
