/*
 * Holds the dosing device's state record: a fixed header of counters, cycle time and a timestamp,
 * followed by a nested AdagoloDisplayStatusBasePacket that carries the live status. ToBytes writes
 * the header and then the nested block's bytes, and FromBytes reads the same order back, handing
 * every byte after BaseSize to the nested packet. Refresh copies another instance through the
 * property setters so change notifications fire, and Copy refreshes a fresh default instance from
 * this one. The constructor taking a StatusExtendedPacket fills only the nested block; the header
 * fields keep their defaults apart from Length.
 */
using System;
using System.IO;

namespace TalsaTix.Devices.Adagolo
{
    using Communications;

    public class AdagoloAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// Byte length of the header that precedes the status block. Length (2 bytes) and the four
        /// UInt32 fields (16 bytes) give 18, and the layout leaves the remaining 6 to DatumIdo's
        /// bytes.
        /// </summary>
        public const int BaseSize = 24;

        #region Privát mezők

        private UInt16 _length;
        private UInt32 _readIndex;
        private UInt32 _writeIndex;
        private UInt32 _szinkronizalatlanNaplokSzama;
        private UInt32 _ciklusIdo;
        private MicroDateTime _datumIdo;

        #endregion

        #region Publikus tulajdonságok

        public UInt16 Length
        {
            get
            {
                return _length;
            }
            set
            {
                // The setter raises a change notification only when the value actually changes;
                // the other header properties follow the same pattern.
                if (_length != value)
                {
                    _length = value;
                    OnPropertyChanged("Length");
                }
            }
        }

        public UInt32 ReadIndex
        {
            get
            {
                return _readIndex;
            }
            set
            {
                if (_readIndex != value)
                {
                    _readIndex = value;
                    OnPropertyChanged("ReadIndex");
                }
            }
        }

        public UInt32 WriteIndex
        {
            get
            {
                return _writeIndex;
            }
            set
            {
                if (_writeIndex != value)
                {
                    _writeIndex = value;
                    OnPropertyChanged("WriteIndex");
                }
            }
        }

        public UInt32 SzinkronizalatlanNaplokSzama
        {
            get
            {
                return _szinkronizalatlanNaplokSzama;
            }
            set
            {
                if (_szinkronizalatlanNaplokSzama != value)
                {
                    _szinkronizalatlanNaplokSzama = value;
                    OnPropertyChanged("SzinkronizalatlanNaplokSzama");
                }
            }
        }

        public UInt32 CiklusIdo
        {
            get
            {
                return _ciklusIdo;
            }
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
            get
            {
                return _datumIdo;
            }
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

        #region Publikus metódusok

        #region Konstruktorok       
        public AdagoloAllapotPacket()
        {
            // The nested block must exist before Refresh, GetSize, ToBytes or FromBytes run,
            // because they call into it directly.
            StatusBasePacket = new AdagoloDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        /// <summary>
        /// Létrehoz egy AdagoloAllapotPacket-et a kapott StatusExtendedPacket alapján
        /// </summary>
        /// <param name="sp"></param>
        public AdagoloAllapotPacket(StatusExtendedPacket sp)
        {
            _length = BaseSize;
            _datumIdo = new MicroDateTime();
            _dtDatumIdo = _datumIdo.ToDateTime();

            RefreshFromStatusPacket(sp);
        }
        #endregion Konstruktorok

        public override void Refresh(AAllapotPacket a)
        {
            // Throws InvalidCastException if the argument is another AAllapotPacket subtype.
            AdagoloAllapotPacket ap = (AdagoloAllapotPacket)a;

            Length = ap.Length;
            DatumIdo = ap.DatumIdo.Copy();
            DTDatumIdo = ap.DTDatumIdo;
            ReadIndex = ap.ReadIndex;
            WriteIndex = ap.WriteIndex;
            SzinkronizalatlanNaplokSzama = ap.SzinkronizalatlanNaplokSzama;
            CiklusIdo = ap.CiklusIdo;
            
            // Updates this instance's existing nested block in place, so StatusBasePacket must
            // already be set here.
            StatusBasePacket.Refresh(ap.StatusBasePacket);
        }

        /// <summary>
        /// A kapott StatusExtendedPacket alapján beállítja a tulajdonságait
        /// </summary>
        /// <param name="sp"></param>
        public void RefreshFromStatusPacket(StatusExtendedPacket sp)
        {
            // Each call replaces the nested block with a new instance instead of updating the
            // current one.
            StatusBasePacket = new AdagoloDisplayStatusBasePacket();
            ((AdagoloDisplayStatusBasePacket)StatusBasePacket).RefreshFromFullStatusPacket(sp.AdagoloFullStatusPacket);
        }

        public override AAllapotPacket Copy()
        {
            AdagoloAllapotPacket aap = new AdagoloAllapotPacket();
            aap.Refresh(this);
            return aap;
        }

        public override int GetSize()
        {
            // With the AdagoloDisplayStatusBasePacket set by the constructors, this is 35 + 24 =
            // 59 bytes.
            return StatusBasePacket.GetSize() + BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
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
                // GetBuffer returns the stream's whole underlying array, so the result length is
                // the capacity, GetSize(), as long as the writes fit within it.
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");

            // The minimum is the header plus the nested block's minimum, for example 24 + 35 = 59
            // with the display status block.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException(@"A 'data' mérete túl kicsi. hossz: " + data.Length + ", szükséges hossz: " + GetSizeFromBytes().ToString());

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Header values are read straight into the backing fields, so parsing raises no
                // property change notifications for them.
                Packets.ReadFromReader(br, ref _length);
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(br, ref _ciklusIdo);
                Packets.ReadFromReader(br, _datumIdo);
                // The split uses data.Length, not the reader position, so the header must be
                // exactly BaseSize bytes. For example, a 60-byte buffer passes 36 bytes on.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - AdagoloAllapotPacket.BaseSize));

                // The DateTime view is recomputed only after the timestamp has been parsed.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }

        #endregion Publikus metódusok
    }
}
