/*
 * Holds one weather station status record as a 24-byte header followed by a nested
 * WeatherStationDisplayStatusBasePacket, and converts it to and from bytes. The header carries
 * Length, ReadIndex, WriteIndex, SzinkronizalatlanNaplokSzama, CiklusIdo and a MicroDateTime.
 * ToBytes writes the header fields in declaration order and appends the nested packet's bytes.
 * FromBytes reads them back in the same order and hands everything after the header to the nested
 * packet. Refresh copies another instance through the property setters, and Copy is built on
 * Refresh.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.WeatherStation
{
    public class WeatherStationAllapotPacket : AAllapotPacket
    {
        #region Attributes

        /// <summary>
        /// The five numeric fields take 18 bytes (2+4+4+4+4), which leaves 6 of the 24 for the
        /// encoded DatumIdo. FromBytes uses this value to find where the nested status bytes begin.
        /// </summary>
        public const int BaseSize = 24;

        private ushort _length;
        private uint _readIndex;
        private uint _writeIndex;
        private uint _szinkronizalatlanNaplokSzama;
        private uint _ciklusIdo;
        private MicroDateTime _datumIdo;

        #endregion

        #region Constructor

        public WeatherStationAllapotPacket()
        {
            StatusBasePacket = new WeatherStationDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        /// <summary>
        /// Only the read and write indexes and the nested status come from sp. The log count and
        /// cycle time stay zero, DatumIdo is a default MicroDateTime and Length is BaseSize.
        /// </summary>
        public WeatherStationAllapotPacket(StatusExtendedPacket sp)
        {
            _length = BaseSize;

            _datumIdo = new MicroDateTime();
            _dtDatumIdo = _datumIdo.ToDateTime();

            _readIndex = sp.StatusPacket.ReadFileIndex;
            _writeIndex = sp.StatusPacket.WriteFileIndex;

            StatusBasePacket =
                new WeatherStationDisplayStatusBasePacket(sp.WeatherStationFullStatusPacket);
        }

        #endregion

        #region Properties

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

        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The argument is cast, so any other AAllapotPacket type throws InvalidCastException.
        /// Values go through the setters, so only changed ones raise PropertyChanged. The nested
        /// status is refreshed in place rather than replaced.
        /// </summary>
        public override void Refresh(AAllapotPacket a)
        {
            var p = (WeatherStationAllapotPacket) a;
            Length = p.Length;
            DatumIdo = p.DatumIdo.Copy();
            DTDatumIdo = p.DTDatumIdo;
            ReadIndex = p.ReadIndex;
            WriteIndex = p.WriteIndex;
            SzinkronizalatlanNaplokSzama = p.SzinkronizalatlanNaplokSzama;
            CiklusIdo = p.CiklusIdo;
            StatusBasePacket.Refresh(p.StatusBasePacket);
        }

        /// <summary>
        /// The parameterless constructor supplies the nested status object, and Refresh then fills
        /// both levels.
        /// </summary>
        public override AAllapotPacket Copy()
        {
            var p = new WeatherStationAllapotPacket();
            p.Refresh(this);
            return p;
        }

        public override int GetSize()
        {
            // With the display status nested, this is 24 + 44 = 68 bytes.
            return StatusBasePacket.GetSize() + BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            // This is the smallest input FromBytes accepts: 24 plus the nested minimum of 28, so
            // 52 bytes.
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            // GetSize() only sets the initial capacity. GetBuffer returns the stream's whole
            // internal array rather than a trimmed copy.
            using (var stream = new MemoryStream(GetSize()))
            {
                var wr = new BinaryWriter(stream);
                wr.Write(Length);
                wr.Write(ReadIndex);
                wr.Write(WriteIndex);
                wr.Write(SzinkronizalatlanNaplokSzama);
                wr.Write(CiklusIdo);
                wr.Write(DatumIdo.ToBytes());
                wr.Write(StatusBasePacket.ToBytes());
                wr.Flush();
                return stream.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException(
                    string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}",
                        data.Length, GetSizeFromBytes()));
            using (var stream = new MemoryStream(data))
            {
                var rd = new BinaryReader(stream);
                // Reading by ref into the backing fields skips the setters, so no PropertyChanged
                // is raised for these header values. The date is read into the existing _datumIdo
                // instance.
                Packets.ReadFromReader(rd, ref _length);
                Packets.ReadFromReader(rd, ref _readIndex);
                Packets.ReadFromReader(rd, ref _writeIndex);
                Packets.ReadFromReader(rd, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(rd, ref _ciklusIdo);
                Packets.ReadFromReader(rd, _datumIdo);
                // Everything after the 24-byte header goes to the nested packet: 44 bytes for a
                // 68-byte input, or 28 for the 52-byte minimum.
                StatusBasePacket.FromBytes(rd.ReadBytes(data.Length - BaseSize));
                // This is recomputed after the date bytes are read, so it matches the new
                // DatumIdo.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }

        #endregion
    }
}
