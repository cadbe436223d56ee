/*
 * Holds an RFID reader ID packet followed by a 16-bit log index and a 32-bit command table record
 * id, and converts that layout to and from bytes. ToBytes and FromBytes walk the fields in the
 * same order. Both size methods are computed from the current ID packet, so its size must already
 * be right before parsing.
 */
namespace TalsaTix.Devices.RFIDReader4Pin
{
    using System;

    using TalsaTix.Database;
    using TalsaTix.Communications;
    using TalsaTix.Utils;
    using System.IO;

    /// <summary>
    /// Az RFID olvasó azonosító csomag és a naplózási illetve a TransferBuffer Index értéket tartalmazó
    /// csomag.
    /// </summary>
    public class IDExtendedPacket : TalsaTix.Communications.IPacket
    {
        #region Konstansok
        /// <summary>
        /// Bytes after the ID packet: 2 for the UInt16 log index plus 4 for the UInt32 record id.
        /// </summary>
        public const int BaseSize = 6;
        #endregion Konstansok

        #region Konstruktorok
        public IDExtendedPacket()
        {
            // Created up front so GetSize, GetSizeFromBytes and FromBytes have an ID packet to
            // measure and fill.
            this._idPacket = new IDPacketNew();
        }
        #endregion Konstruktorok

        #region Privát változók
        private IDPacketNew _idPacket;
        private UInt16 _maxNaploIndex;
        private UInt32 _parancsTablaRekordId;
        #endregion Privát változók

        #region Properties

        public IDPacketNew IDPacket
        {
            get
            {
                return this._idPacket;
            }
            set
            {
                this._idPacket = value;
            }
        }

        public UInt16 MaxNaploIndex
        {
            get
            {
                return this._maxNaploIndex;
            }
            set
            {
                this._maxNaploIndex = value;
            }
        }

        public UInt32 ParancsTablaRekordId
        {
            get
            {
                return this._parancsTablaRekordId;
            }
            set
            {
                this._parancsTablaRekordId = value;
            }
        }
        #endregion Publikus tulajdonságok

        #region IPacket Members

        public int GetSize()
        {
            // For example, an ID packet of 10 bytes gives a total of 16.
            return BaseSize + this.IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            // Sized from the current ID packet rather than read from the data, so FromBytes
            // expects the ID part of the input to have that same size.
            return BaseSize + this.IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            // Capacity is preset to GetSize, so the buffer returned by GetBuffer has exactly that
            // length when the ID packet writes as many bytes as its GetSize reports.
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(this.IDPacket.ToBytes());
                bw.Write((UInt16)this.MaxNaploIndex);
                bw.Write((UInt32)this.ParancsTablaRekordId);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new TalsaTix.Communications.PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Order must mirror ToBytes: the ID packet first, then the log index, then the
                // record id.
                br.ReadFromReader(this._idPacket);
                br.ReadFromReader(ref this._maxNaploIndex);
                br.ReadFromReader(ref this._parancsTablaRekordId);
            }
        }
        #endregion
    }
}
