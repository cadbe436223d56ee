/*
 * Holds one status packet of the meteorological device: five counters, a timestamp and a nested
 * display status packet, with change notification on each public setter. ToBytes writes Length,
 * ReadIndex, WriteIndex, SzinkronizalatlanNaplokSzama, CiklusIdo, the DatumIdo bytes and then the
 * nested packet, and FromBytes reads them back in the same order, so the two methods must be
 * changed together. Refresh copies every field from another instance of this type, and Copy builds
 * a new packet and fills it through Refresh. DTDatumIdo is kept as the DateTime form of DatumIdo
 * and is recomputed after each FromBytes.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.CALNETIAMeteorologia
{
    public class CALNETIAMeteorologiaAllapotPacket : AAllapotPacket
    {
        #region Constructors

        /// <summary>
        /// Starts with a default MicroDateTime whose DateTime form goes into DTDatumIdo, and with
        /// Length equal to BaseSize (24).
        /// </summary>
        public CALNETIAMeteorologiaAllapotPacket()
        {
            StatusBasePacket = new CALNETIAMeteorologiaDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Fixed byte count added to the nested packet's size in GetSize and GetSizeFromBytes, and
        /// subtracted from data.Length in FromBytes to get the number of bytes passed to the nested
        /// packet.
        /// </summary>
        public const int BaseSize = 24;

        private ushort _length;
        /// <summary>
        /// Like the other setters in this class, raises OnPropertyChanged only when the new value
        /// differs, so assigning the same value again notifies nothing.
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
        private uint _readIndex;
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
        private uint _writeIndex;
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
        private uint _szinkronizalatlanNaplokSzama;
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
        private uint _ciklusIdo;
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
        private MicroDateTime _datumIdo;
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


        #endregion Properties

        #region Methods

        /// <summary>
        /// The cast throws InvalidCastException if a is a different AAllapotPacket type. DatumIdo
        /// is taken through its Copy method rather than by assigning the reference, and the nested
        /// StatusBasePacket is refreshed in place instead of being replaced.
        /// </summary>
        public override void Refresh(AAllapotPacket a)
        {
            CALNETIAMeteorologiaAllapotPacket dlp = (CALNETIAMeteorologiaAllapotPacket)a;
            Length = dlp.Length;
            DatumIdo = dlp.DatumIdo.Copy();
            DTDatumIdo = dlp.DTDatumIdo;
            ReadIndex = dlp.ReadIndex;
            WriteIndex = dlp.WriteIndex;
            SzinkronizalatlanNaplokSzama = dlp.SzinkronizalatlanNaplokSzama;
            CiklusIdo = dlp.CiklusIdo;
            this.StatusBasePacket.Refresh(dlp.StatusBasePacket);
        }
        /// <summary>
        /// Builds a default packet and then overwrites all its fields through Refresh.
        /// </summary>
        public override AAllapotPacket Copy()
        {
            CALNETIAMeteorologiaAllapotPacket cccap = new CALNETIAMeteorologiaAllapotPacket();
            cccap.Refresh(this);
            return cccap;
        }
        /// <summary>
        /// Also used as the initial MemoryStream capacity in ToBytes.
        /// </summary>
        public override int GetSize()
        {
            return StatusBasePacket.GetSize() + BaseSize;
        }

        /// <summary>
        /// StatusBasePacket méretével és az egyéb byte-okkal együtt.
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }
        /// <summary>
        /// Byte tömb formájában térnek vissza az állapotjelző csomag adatai.
        /// </summary>
        /// <returns></returns>
        public override byte[] ToBytes()
        {
            // The write order here is the read order in FromBytes: the five counters, then the
            // DatumIdo bytes, then the nested packet.
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(Length);
                bw.Write(ReadIndex);
                bw.Write(WriteIndex);
                bw.Write(SzinkronizalatlanNaplokSzama);
                bw.Write(CiklusIdo);
                bw.Write(DatumIdo.ToBytes());
                bw.Write(StatusBasePacket.ToBytes());
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Byte tömböt átalakítja az objektum adataivá.
        /// </summary>
        /// <param name="data"> az adatok bytes formába</param>
        public override void FromBytes(byte[] data)
        {
            // Null input is rejected before any length check.
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum is the nested packet's own minimum plus 24; for example, a nested
            // minimum of 10 requires at least 34 bytes.
            if (data.Length < GetSizeFromBytes()) throw new PacketException(String.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The reads go into the backing fields by ref, so no OnPropertyChanged is raised
                // for these values.
                Packets.ReadFromReader(br, ref _length);
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(br, ref _ciklusIdo);
                Packets.ReadFromReader(br, _datumIdo);
                // Everything after the first 24 bytes is handed to the nested packet; for example,
                // a 40-byte array yields a 16-byte slice. ReadBytes returns fewer bytes if the
                // stream ends sooner.
                this.StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));
                // Keeps DTDatumIdo in step with the timestamp that was just read.
                this.DTDatumIdo = _datumIdo.ToDateTime();
            }
        }

        #endregion Methods
    }
}
