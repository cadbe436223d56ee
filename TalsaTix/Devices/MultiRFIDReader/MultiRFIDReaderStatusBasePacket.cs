/*
 * Status record of a multi RFID reader: an error code, an entry identifier and a card id,
 * serialised as 7 bytes. It serves as the status part of MultiRFIDReaderAllapotPacket. It is also
 * the ILog payload that BaseLogPacket uses for several status log types. Refresh copies the fields
 * through the change-notifying setters, and Copy builds a fresh instance and refreshes it from
 * this one.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MultiRFIDReader
{
    public class MultiRFIDReaderStatusBasePacket : AStatusBasePacket, ILog
    {
        #region Consts

        /// <summary>
        /// Made up of a 1-byte error code, the 4-byte BelepesiAzonosito and the 2-byte KartyaId.
        /// </summary>
        public const int BaseSize = 7;


        #endregion

        #region Private fields

        private uint _belepesiAzonosito;
        private ushort _kartyaId;

        #endregion

        #region Constructors

        public MultiRFIDReaderStatusBasePacket(): base()
        {
            this.Adat = new byte[0];
        }

        public MultiRFIDReaderStatusBasePacket(DataRow dr)
            : this()
        {
            // The row holds the packet as hex text in ADAT_STRING. That text is turned into bytes
            // and decoded with FromBytes.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion

        #region Properties
        /// <summary>
        /// GET, SET
        /// </summary>
        public uint BelepesiAzonosito
        {
            get { return _belepesiAzonosito; }
            // Notifies only on an actual change, so a Refresh with equal values stays silent.
            set { if (_belepesiAzonosito != value) { _belepesiAzonosito = value; OnPropertyChanged("BelepesiAzonosito"); } }
        }

        /// <summary>
        /// GET, SET
        /// </summary>
        public ushort KartyaId
        {
            get { return _kartyaId; }
            set { if (_kartyaId != value) { _kartyaId = value; OnPropertyChanged("KartyaId"); } }
        }

        /// <summary>
        /// GET
        /// </summary>
        public byte[] Adat { get; private set; }
        #endregion


        /// <summary>
        /// Lemásolja magába a paraméterként átadott objektum értékeit
        /// </summary>
        /// <param name="isbp"></param>
        public override void Refresh(AStatusBasePacket isbp)
        {
            MultiRFIDReaderStatusBasePacket sbp = isbp as MultiRFIDReaderStatusBasePacket;
            this.Error = sbp.Error;
            this.BelepesiAzonosito = sbp.BelepesiAzonosito;
            this.KartyaId = sbp.KartyaId;
            this.ErrorString = sbp.ErrorString;
        }

        /// <summary>
        /// Visszaadja magának klónozva magát
        /// </summary>
        /// <returns></returns>
        public override AStatusBasePacket Copy()
        {
            MultiRFIDReaderStatusBasePacket sbp = new MultiRFIDReaderStatusBasePacket();
            sbp.Refresh(this);
            return sbp;
        }

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public override uint GetError()
        {
            return this.Error;
        }

        #region Packets maganage

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            return MultiRFIDReaderStatusBasePacket.BaseSize;
        }        
        
        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            return MultiRFIDReaderStatusBasePacket.BaseSize;
        }

        /// <summary>
        /// A kártyaolvasó felé küldhető byte tömböt generálja ebből a csomagból
        /// </summary>
        /// <returns>byte tömb a kártyaolvasó felé küldendő csomagból</returns>
        public override byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter bWriter = new BinaryWriter(memStream);

                // Only the low byte of the error code is written, so an Error above 255 does not
                // survive a round trip; for example, 0x105 is written as 0x05.
                bWriter.Write((byte)this._error);
                bWriter.Write(_belepesiAzonosito);
                bWriter.Write(_kartyaId);

                bWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        /// <summary>
        /// A kártyaolvasótól kapott byte tömbből csinál csomagot
        /// </summary>
        public override void FromBytes(byte[] data)
        {            
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

            // Keeps the whole input array, including any bytes past the first seven.
            this.Adat = data;

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader bReader = new BinaryReader(memStream);

                // The single error byte is widened to uint, so a decoded error always falls in
                // 0–255.
                this._error = (uint)bReader.ReadByte();
                Packets.ReadFromReader(bReader, ref _belepesiAzonosito);
                Packets.ReadFromReader(bReader, ref _kartyaId);

                StringBuilder stringBuilder = new StringBuilder();
                // The builder never gets any text, so every decode sets ErrorString to an empty
                // string.
                this.ErrorString = stringBuilder.ToString();
            }
        }
        #endregion
    }   
}
