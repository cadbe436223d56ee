/*
 * Holds one status snapshot of a multi RFID reader: log read and write indexes, the count of
 * unsynchronised logs, the cycle time, a reader timestamp and a nested
 * MultiRFIDReaderStatusBasePacket. The fixed BaseSize part is serialised first and the status
 * packet follows, so sizes and reads add the two together. Setters raise OnPropertyChanged only
 * when a value actually changes. Refresh moves state into this object through those setters, so a
 * refresh with unchanged values raises no events. Instances can also be built from a database row,
 * which fills only the time and the status packet.
 */
using System;
using System.IO;
using System.Data;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MultiRFIDReader
{
    public class MultiRFIDReaderAllapotPacket : AAllapotPacket
    {
        #region Public Consts
        /// <summary>
        /// Covers the fixed part in front of the status packet: four 16-bit values (8 bytes) plus
        /// the DatumIdo stamp.
        /// </summary>
        public const int BaseSize = 14;

        #endregion
        #region Private fields

        /// <summary>
        /// Naplóolvasó index
        /// </summary>
        private UInt16 _readIndex;
        /// <summary>
        /// Naplóíró index
        /// </summary>
        private UInt16 _writeIndex;
        /// <summary>
        /// Olvasatlan naplók száma
        /// </summary>
        private UInt16 _szinkronizalatlanNaplokSzama;
        /// <summary>
        /// Idő a legutóbbi ciklus óta (ezredmásodperc) (max 65 sec, folyamatos reset)
        /// </summary>
        private UInt16 _ciklusIdo;

        /// <summary>
        /// Holds the reader-side timestamp in its wire form. After FromBytes, DTDatumIdo holds the
        /// same moment as a DateTime.
        /// </summary>
        private MicroDateTime _datumIdo;
        #endregion

        #region Constructors

        public MultiRFIDReaderAllapotPacket()
            : base()
        {
			// A default status packet is present, so GetSize, GetSizeFromBytes and FromBytes can
			// work before any status has been assigned.
			StatusBasePacket = new MultiRFIDReaderStatusBasePacket();
            _datumIdo = new MicroDateTime();
			DTDatumIdo = DateTime.MinValue;
        }

        public MultiRFIDReaderAllapotPacket(MultiRFIDReaderStatusBasePacket sp):this()
        {
            this.StatusBasePacket = sp;
        }

        public MultiRFIDReaderAllapotPacket(DataRow dr) : this()
        {
            // DateTime.Parse uses the current culture, so the datum_ido text must be in a format
            // that culture accepts.
            DTDatumIdo = DateTime.Parse(dr["datum_ido"].ToString());
            DatumIdo = new MicroDateTime(DTDatumIdo);
            // The status packet decodes its bytes from the row's ADAT_STRING hex text. On this
            // path ReadIndex, WriteIndex, the counter and CiklusIdo stay at zero.
            StatusBasePacket = new MultiRFIDReaderStatusBasePacket(dr);
        }
        #endregion

        #region Properties

        /// <summary>
        ///GET, SET
        ///Naplóolvasó index
        /// </summary>
        public UInt16 ReadIndex
        {
            get { return _readIndex; }
            set
            {
                // Comparing first keeps listeners from being notified when the same value is
                // written again. The other setters follow the same pattern.
                if (_readIndex != value)
                {
                    _readIndex = value;
                    OnPropertyChanged("ReadIndex");
                }
            }
        }

        /// <summary>
		///GET, SET
        ///Naplóíró index
        /// </summary>
        public UInt16 WriteIndex
        {
            get { return _writeIndex; }
            set
            {
                if (_writeIndex != value)
                {
                    _writeIndex = value;
                    OnPropertyChanged("WriteIndex");
                }
            }
        }

        /// <summary>
		///GET, SET
        ///Olvasatlan naplók száma
        /// </summary>
        public UInt16 SzinkronizalatlanNaplokSzama
        {
            get { return _szinkronizalatlanNaplokSzama; }
            set 
            {
                if (_szinkronizalatlanNaplokSzama != value)
                {
                    _szinkronizalatlanNaplokSzama = value;
                    OnPropertyChanged("SzinkronizalatlanNaplokSzama");
                }
            }
        }

        /// <summary>
		///GET, SET
        ///Idő a legutóbbi ciklus óta (ezredmásodperc) (max 65 sec, folyamatos reset)
        /// </summary>
        public UInt16 CiklusIdo
        {
            get { return _ciklusIdo; }
            set 
            {
                if (_ciklusIdo != value)
                {
                    _ciklusIdo = value;
                    OnPropertyChanged("CiklusIdo");
                }
            }
        }

        /// <summary>
        /// GET, SET
        /// </summary>
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo;}
            set 
            {
                if (this._datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }
        #endregion

        /// <summary>
        /// Lemásolja a paraméterként átadott objektuum értékeit magának
        /// </summary>
        /// <param name="iap"></param>
        public override void Refresh(AAllapotPacket iap)
        {
            MultiRFIDReaderAllapotPacket ap = iap as MultiRFIDReaderAllapotPacket;
            this.ReadIndex = ap.ReadIndex;
            this.WriteIndex = ap.WriteIndex;
            this.SzinkronizalatlanNaplokSzama = ap.SzinkronizalatlanNaplokSzama;
            this.CiklusIdo = ap.CiklusIdo;
            this.DatumIdo = ap.DatumIdo.Copy();
			this.DTDatumIdo = ap.DTDatumIdo;
            // The status packet is refreshed in place, not replaced, so anything holding a
            // reference to this StatusBasePacket sees the new values.
            this.StatusBasePacket.Refresh(ap.StatusBasePacket);
        }

        /// <summary>
        /// Visszaadja saját magának egy klónját
        /// </summary>
        /// <returns></returns>
        public override AAllapotPacket Copy()
        {
            MultiRFIDReaderAllapotPacket ap = new MultiRFIDReaderAllapotPacket();
            // Both time fields of the copy come from DTDatumIdo through a MicroDateTime round
            // trip, so the two fields agree with each other in the copy.
            ap.DatumIdo = new MicroDateTime(this.DTDatumIdo);
            ap.DTDatumIdo = ap.DatumIdo.ToDateTime();
            ap.ReadIndex = this.ReadIndex;
            ap.WriteIndex = this.WriteIndex;
            ap.SzinkronizalatlanNaplokSzama = this.SzinkronizalatlanNaplokSzama;
            ap.CiklusIdo = this.CiklusIdo;
            // The status packet is cloned, not shared, so changes to the copy's status leave this
            // object's status untouched.
            ap.StatusBasePacket = this.StatusBasePacket.Copy();
            return ap;
        }

        #region Packets maganage

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            // Example: with the 7-byte status packet the snapshot is 14 + 7 = 21 bytes.
            return this.StatusBasePacket.GetSize() + BaseSize;
        }

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            return this.StatusBasePacket.GetSizeFromBytes() + BaseSize;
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

                // The write order must match FromBytes: ReadIndex, WriteIndex, the unsynchronised
                // count, CiklusIdo, DatumIdo, then the status packet. BinaryWriter stores the
                // 16-bit values little-endian.
                bWriter.Write(this.ReadIndex);
                bWriter.Write(this.WriteIndex);
                bWriter.Write(this.SzinkronizalatlanNaplokSzama);
                bWriter.Write(this.CiklusIdo);
                bWriter.Write(DatumIdo.ToBytes());
                bWriter.Write(this.StatusBasePacket.ToBytes());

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

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader bReader = new BinaryReader(memStream);

                // Values are read straight into the backing fields, bypassing the setters, so
                // decoding raises no OnPropertyChanged for them.
                Packets.ReadFromReader(bReader, ref _readIndex);
                Packets.ReadFromReader(bReader, ref _writeIndex);
                Packets.ReadFromReader(bReader, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(bReader, ref _ciklusIdo);
                Packets.ReadFromReader(bReader, _datumIdo);
				this.DTDatumIdo = _datumIdo.ToDateTime();
                // Everything after the fixed 14 bytes goes to the status packet. A 21-byte input
                // hands it 7 bytes, and any extra trailing bytes are passed on as well.
                StatusBasePacket.FromBytes(bReader.ReadBytes(data.Length - BaseSize));
            }


        }
        #endregion
    }
}
