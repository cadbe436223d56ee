/*
 * Holds a device status record: a fixed header of Length, ReadIndex, WriteIndex,
 * SzinkronizalatlanNaplokSzama, CiklusIdo and DatumIdo, followed by a nested StatusBasePacket.
 * ToBytes writes the header and then the nested packet's bytes. FromBytes reads the same header
 * fields in the same order and passes the rest of the array to the nested packet, so the two
 * methods must change together. Refresh copies another instance through the property setters, and
 * Copy builds on it. DTDatumIdo mirrors DatumIdo as a DateTime and is recomputed after each
 * decode.
 */
using System;
using TalsaTix.Classes;
using System.IO;
using TalsaTix.Communications;
namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    public class TalsaTixWeatherStationAllapotPacket : AAllapotPacket
    {
        #region Constructor(s)
        /// <summary>
        /// Starts with an empty nested packet and Length set to BaseSize. DTDatumIdo is taken from
        /// the new DatumIdo so the two agree from the start.
        /// </summary>
        public TalsaTixWeatherStationAllapotPacket()
		: base()
		{
            StatusBasePacket = new TalsaTixWeatherStationDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
		}

        /// <summary>
        /// Builds the record from a received StatusExtendedPacket. Only the read and write file
        /// indexes come from it, and the nested packet is built from its full status packet. Fields
        /// are set directly, so no change notifications are raised here.
        /// </summary>
        public TalsaTixWeatherStationAllapotPacket(StatusExtendedPacket sp)
        {
            _length = BaseSize;
            _datumIdo = new MicroDateTime();
            _dtDatumIdo = _datumIdo.ToDateTime();
            _readIndex = sp.StatusPacket.ReadFileIndex;
            _writeIndex = sp.StatusPacket.WriteFileIndex;

            StatusBasePacket = new TalsaTixWeatherStationDisplayStatusBasePacket(sp.TalsaTixWeatherStationFullStatusPacket);
        }

		#endregion
        /// <summary>
        /// Byte count of the header that precedes the nested packet; GetSize, GetSizeFromBytes and
        /// FromBytes all add or subtract it.
        /// </summary>
        public const int BaseSize = 24; 
        
        #region Property/Field(s)
        #region _length
        private ushort _length;
        /// <summary>
        /// Each setter in this class raises OnPropertyChanged only when the value actually differs,
        /// so refreshing with equal values stays silent.
        /// </summary>
        public ushort Length
        {
            get { return _length; }
            set
            {
                if (_length != value)
                {
                    this._length = value;
                    OnPropertyChanged("Length");
                }
            }
        }
        #endregion

        #region _readIndex
        private uint _readIndex;
        public uint ReadIndex
        {
            get { return _readIndex; }
            set
            {
                if (_readIndex != value)
                {
                    this._readIndex = value;
                    OnPropertyChanged("ReadIndex");
                }
            }
        }
        #endregion
        #region _writeIndex
        private uint _writeIndex;
        public uint WriteIndex
        {
            get { return _writeIndex; }
            set
            {
                if (_writeIndex != value)
                {
                    this._writeIndex = value;
                    OnPropertyChanged("WriteIndex");
                }
            }
        }
        #endregion

        #region _szinkronizalatlanNaplokSzama
        private uint _szinkronizalatlanNaplokSzama;
        public uint SzinkronizalatlanNaplokSzama
        {
            get { return _szinkronizalatlanNaplokSzama; }
            set
            {
                if (_szinkronizalatlanNaplokSzama != value)
                {
                    this._szinkronizalatlanNaplokSzama = value;
                    OnPropertyChanged("SzinkronizalatlanNaplokSzama");
                }
            }
        }
        #endregion

        #region _ciklusIdo
        private uint _ciklusIdo;
        public uint CiklusIdo
        {
            get { return _ciklusIdo; }
            set
            {
                if (_ciklusIdo != value)
                {
                    this._ciklusIdo = value;
                    OnPropertyChanged("CiklusIdo");
                }
            }
        }
        #endregion
        #region _datumIdo
        private MicroDateTime _datumIdo;
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                if (_datumIdo != value)
                {
                    this._datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }
        #endregion
        /// <summary>
        /// Throws InvalidCastException if a is not this packet type. DatumIdo is taken from
        /// allapot.DatumIdo.Copy() rather than the same instance, and the nested packet is
        /// refreshed in place instead of replaced.
        /// </summary>
        public override void Refresh(AAllapotPacket a)
        {
            var allapot = (TalsaTixWeatherStationAllapotPacket)a;
            this.Length = allapot.Length;
            this.DatumIdo = allapot.DatumIdo.Copy();
            this.DTDatumIdo = allapot.DTDatumIdo;

            this.ReadIndex = allapot.ReadIndex;
            this.WriteIndex = allapot.WriteIndex;
            this.SzinkronizalatlanNaplokSzama = allapot.SzinkronizalatlanNaplokSzama;
            this.CiklusIdo = allapot.CiklusIdo;

            StatusBasePacket.Refresh(allapot.StatusBasePacket);
        }
        /// <summary>
        /// Relies on the default constructor having created a nested StatusBasePacket for Refresh
        /// to fill.
        /// </summary>
        public override AAllapotPacket Copy()
        {
            var a = new TalsaTixWeatherStationAllapotPacket();
            a.Refresh(this);
            return a;
        }
        #endregion
        #region IPacket Members

        public override int GetSize()
        {
            return StatusBasePacket.GetSize() + BaseSize;
        }
        /// <summary>
        /// Smallest array FromBytes accepts: the header plus the nested packet's own minimum.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }
        public override byte[] ToBytes()
        {
            // The stream starts with capacity GetSize(). GetBuffer returns the internal array, so
            // its length matches GetSize only while the written bytes exactly fill that capacity.
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
                // Field order here must match the reads in FromBytes.
                bw.Write(this.Length);
                bw.Write(this.ReadIndex);
                bw.Write(this.WriteIndex);
                bw.Write(this.SzinkronizalatlanNaplokSzama);
                bw.Write(this.CiklusIdo);
                bw.Write(this.DatumIdo.ToBytes());

                bw.Write(StatusBasePacket.ToBytes());

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // With a nested minimum of N, any array shorter than 24 + N bytes is rejected before
            // reading starts.
            if (data.Length < GetSizeFromBytes()) throw new PacketException(String.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));
            using (var ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);

                // Reads go straight into the backing fields, so no change notifications are raised
                // during a decode.
                Packets.ReadFromReader(br, ref _length);

                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(br, ref _ciklusIdo);
                Packets.ReadFromReader(br, _datumIdo);
                // Everything past the header goes to the nested packet; for example, a 40-byte
                // array hands it 16 bytes.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));
                // Recomputed last so DTDatumIdo reflects the DatumIdo just read.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
        #endregion
    }
}
