/*
 * Status packet of the base: a fixed 24-byte part (Length, ReadIndex, WriteIndex,
 * SzinkronizalatlanNaplokSzama, CiklusIdo, DatumIdo) followed by the bytes of a
 * TalsaTixWeatherStationBazisDisplayStatusBasePacket. FromBytes reads the fixed fields straight
 * into the backing fields and hands the rest to StatusBasePacket, and ToBytes writes them back in
 * the same order. The setters raise change notifications only on a real change, and Refresh goes
 * through them, so copying one packet onto another notifies just the fields that differ.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// TalsaTixWeatherStationBazisAllapotPacket
    /// </summary>
    public class TalsaTixWeatherStationBazisAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// Alap méret
        /// </summary>
        public const int BaseSize = 24;
        /// <summary>
        /// Set to BaseSize by both constructors and overwritten by FromBytes with the value from
        /// the device.
        /// </summary>
        private ushort _length;
        private uint _readIndex;
        private uint _writeIndex;
        private uint _szinkronizalatlanNaplokSzama;
        private uint _ciklusIdo;
        /// <summary>
        /// Refresh stores a copy of the source's value rather than the source's instance.
        /// </summary>
        private MicroDateTime _datumIdo;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public TalsaTixWeatherStationBazisAllapotPacket()
        {
            StatusBasePacket = new TalsaTixWeatherStationBazisDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            // DTDatumIdo starts as the DateTime of the default MicroDateTime so the two agree.
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public TalsaTixWeatherStationBazisAllapotPacket(StatusPacket sp, IFullStatusPacket fsp)
        {
            _length = BaseSize;
            _datumIdo = new MicroDateTime();
            // Writes the field directly instead of going through DTDatumIdo; the other counters
            // stay 0 until FromBytes or Refresh sets them.
            _dtDatumIdo = _datumIdo.ToDateTime();
            // Only the read and write file indexes come from the StatusPacket; the display part is
            // built from the full status packet.
            _readIndex = sp.ReadFileIndex;
            _writeIndex = sp.WriteFileIndex;
            StatusBasePacket = new TalsaTixWeatherStationBazisDisplayStatusBasePacket(fsp);
        }

        #region Tulajdonságok

        /// <summary>
        /// A csomag hossza byte-ban.
        /// </summary>
        public ushort Length
        {
            get { return _length; }
            set
            {
                if (_length != value)
                {
                    _length = value;
                    OnPropertyChanged("Length");
                }
            }
        }

        /// <summary>
        /// Read index
        /// </summary>
        public uint ReadIndex
        {
            get { return _readIndex; }
            set
            {
                if (_readIndex != value)
                {
                    _readIndex = value;
                    OnPropertyChanged("ReadIndex");
                }
            }
        }

        /// <summary>
        /// Write index
        /// </summary>
        public uint WriteIndex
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
        /// Szinkronizálatlan naplókból származó rekordok száma
        /// </summary>
        public uint SzinkronizalatlanNaplokSzama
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
        /// Ciklus idő
        /// </summary>
        public uint CiklusIdo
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
        /// Dátum idő
        /// </summary>
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                // Compares references, not values, so assigning a new MicroDateTime holding the
                // same time still raises DatumIdo.
                if (!Object.ReferenceEquals(_datumIdo, value))
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        #endregion

        /// <summary>
        /// Frissítés
        /// </summary>
        public override void Refresh(AAllapotPacket a)
        {
            // Throws InvalidCastException if a is another AAllapotPacket subtype. Values go
            // through the setters so only changed fields notify, and StatusBasePacket is refreshed
            // in place rather than replaced.
            var cap = (TalsaTixWeatherStationBazisAllapotPacket)a;
            this.Length = cap.Length;
            // Copied so that later in-place reads into the source's DatumIdo, as FromBytes does,
            // leave this packet unchanged.
            this.DatumIdo = cap.DatumIdo.Copy();
            this.DTDatumIdo = cap.DTDatumIdo;
            this.ReadIndex = cap.ReadIndex;
            this.WriteIndex = cap.WriteIndex;
            this.SzinkronizalatlanNaplokSzama = cap.SzinkronizalatlanNaplokSzama;
            this.CiklusIdo = cap.CiklusIdo;
            this.StatusBasePacket.Refresh(cap.StatusBasePacket);
        }

        /// <summary>
        /// Másol
        /// </summary>
        public override AAllapotPacket Copy()
        {
            // The copy gets its own DatumIdo instance, because Refresh copies the time.
            var ret = new TalsaTixWeatherStationBazisAllapotPacket();
            ret.Refresh(this);
            return ret;
        }

        /// <summary>
        /// Visszatér a csomag méretével.
        /// </summary>
        public override int GetSize()
        {
            // Variable part plus the fixed 24 bytes: a 40-byte status part gives 64.
            return this.StatusBasePacket.GetSize() + TalsaTixWeatherStationBazisAllapotPacket.BaseSize;
        }

        /// <summary>
        /// Becsüli a csomag méretét, az adatokból.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return this.StatusBasePacket.GetSizeFromBytes() + TalsaTixWeatherStationBazisAllapotPacket.BaseSize;
        }

        /// <summary>
        /// Visszatér a csomagnak megfelelő byte tömbbel.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (var ret = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ret);

                // The order must match FromBytes: 2-byte Length, four 4-byte counters, the time,
                // then the status part.
                writer.Write(Length);
                writer.Write(ReadIndex);
                writer.Write(WriteIndex);
                writer.Write(SzinkronizalatlanNaplokSzama);
                writer.Write(CiklusIdo);
                writer.Write(DatumIdo.ToBytes());
                writer.Write(StatusBasePacket.ToBytes());

                writer.Flush();
                return ret.GetBuffer();
            }
        }

        /// <summary>
        /// Felépíti a csomagot a paraméterül kapott byte tömbből.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Dobódik, ha a data null.
        /// </exception>
        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // With a 40-byte status part and 20 bytes of data the message reports 'hossz: 20,
            // szükséges hossz: 64'.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException(String.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}",data.Length, this.GetSizeFromBytes()));

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                // Reads into the backing fields, so no change notifications fire here, unlike
                // Refresh.
                Packets.ReadFromReader(reader, ref this._length);
                Packets.ReadFromReader(reader, ref this._readIndex);
                Packets.ReadFromReader(reader, ref this._writeIndex);
                Packets.ReadFromReader(reader, ref this._szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(reader, ref this._ciklusIdo);
                // Passed without ref, so the existing MicroDateTime instance is filled rather than
                // replaced.
                Packets.ReadFromReader(reader, this._datumIdo);
                // Everything after the first 24 bytes goes to the status part: 70 bytes of data
                // give it 46.
                this.StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - TalsaTixWeatherStationBazisAllapotPacket.BaseSize));
                // Unlike the log header, no ToLocalTime conversion is applied to this time.
                this.DTDatumIdo = this._datumIdo.ToDateTime();
            }
        }
    }
}
