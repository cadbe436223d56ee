/*
 * Holds a status snapshot of the RFID reader and converts it to and from binary: a 24-byte header
 * with the length, the read and write indexes, two more counters and a time value, followed by a
 * status block of variable size. An instance is filled from a StatusExtendedPacket, by FromBytes,
 * or by Refresh from another instance of the same type, and Copy builds a new instance through
 * Refresh. The property setters raise change notifications only when the value differs, while
 * FromBytes and RefreshFromStatusPacket write the backing fields directly. Size checks and parsing
 * depend on whichever status block is attached at the time.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class RFIDReader4PinAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// The 2-byte length, four 4-byte counters and the time add up to 24 bytes, so the time
        /// takes 6 bytes here. The status block follows.
        /// </summary>
        public const int BaseSize = 24;
        /// <summary>
        /// ToBytes writes this value as stored and FromBytes reads it back; it is not recomputed
        /// from the status block, so after construction it holds only the header size of 24.
        /// </summary>
        private UInt16 _length;
        private UInt32 _readIndex;
        private UInt32 _writeIndex;
        private UInt32 _szinkronizalatlanNaplokSzama;
        private UInt32 _ciclusIdo;
        /// <summary>
        /// DTDatumIdo holds the same moment as a DateTime; the constructors, Refresh and FromBytes
        /// keep it in step, but the DatumIdo setter does not.
        /// </summary>
        private MicroDateTime _datumIdo;

       

        /// <summary>
        /// The default instance gets an empty display status block, so Copy and FromBytes have a
        /// block to refresh or parse into.
        /// </summary>
        public RFIDReader4PinAllapotPacket() : base()
        {
            StatusBasePacket = new RFIDReader4PinDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;

        }

        /// <summary>
        /// This constructor does not create a StatusBasePacket itself; it relies on
        /// RefreshFromStatusPacket to set one.
        /// </summary>
        public RFIDReader4PinAllapotPacket(StatusExtendedPacket sp)
        {
            _length = BaseSize;
            _datumIdo = new MicroDateTime();
            _dtDatumIdo = _datumIdo.ToDateTime();
            RefreshFromStatusPacket(sp);
        }
        public UInt16 Length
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

        public UInt32 ReadIndex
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

        public UInt32 WriteIndex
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

        public UInt32 SzinkronizalatlanNaplokSzama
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

        public UInt32 CiklusIdo
        {
            get { return _ciclusIdo; }
            set
            {
                if (_ciclusIdo != value)
                {
                    _ciclusIdo = value;
                    OnPropertyChanged("CiklusIdo");
                }
            }
        }

        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                // Compares by reference, so assigning a different instance with equal contents
                // still raises the change event.
                if ((object)_datumIdo != (object)value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        public override void Refresh(AAllapotPacket ap)
        {
            // The cast throws if a different AAllapotPacket type is passed in.
            RFIDReader4PinAllapotPacket ahp = (RFIDReader4PinAllapotPacket)ap;
            Length = ahp.Length;
            // Copying the time gives this packet its own MicroDateTime, so later changes to the
            // source's time object do not reach it.
            DatumIdo = ahp.DatumIdo.Copy();
            DTDatumIdo = ahp.DTDatumIdo;
            ReadIndex = ahp.ReadIndex;
            WriteIndex = ahp.WriteIndex;
            SzinkronizalatlanNaplokSzama = ahp.SzinkronizalatlanNaplokSzama;
            CiklusIdo = ahp.CiklusIdo;
            // Refreshes the block already attached here instead of taking the source's block, so
            // the two packets keep separate status blocks.
            StatusBasePacket.Refresh(ahp.StatusBasePacket);
            
        }

        public void RefreshFromStatusPacket(StatusExtendedPacket sp)
        {
            // Writes the backing fields directly, so no change notifications are raised for these
            // values.
            _readIndex = sp.StatusPacket.ReadFileIndex;
            _writeIndex = sp.StatusPacket.WriteFileIndex;
            // Replaces the block rather than refreshing it, so later calls to GetSize and
            // FromBytes work with this new block.
            StatusBasePacket = new RFIDReader4PinDisplayStatusBasePacket(sp.RFIDReader4PinFullStatusPacket);
        }
        public override AAllapotPacket Copy()
        {
            // Copy starts from the default constructor, then Refresh copies every field and the
            // contents of the status block into it.
            RFIDReader4PinAllapotPacket ahp = new RFIDReader4PinAllapotPacket();
            ahp.Refresh(this);
            return ahp;
        }

        public override int GetSize()
        {
            // Adds the header to the current status block; for example, a 40-byte block gives 64
            // bytes.
            return StatusBasePacket.GetSize() + BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            // The fields are written in the same order FromBytes reads them, and BinaryWriter
            // stores the integers little-endian.
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);

                w.Write(Length);
                
                w.Write(ReadIndex);
                w.Write(WriteIndex);
                w.Write(SzinkronizalatlanNaplokSzama);
                w.Write(CiklusIdo);
                w.Write(DatumIdo.ToBytes());

                w.Write(StatusBasePacket.ToBytes());

                w.Flush();
                return m.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");

            // The check uses the current status block's size, so the required length depends on
            // which status packet is in place.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (MemoryStream m = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(m);
                // Reading into the backing fields by reference skips the property setters, so none
                // of these values raise change notifications.
                Packets.ReadFromReader(r, ref _length);
               
                Packets.ReadFromReader(r, ref _readIndex);
                Packets.ReadFromReader(r, ref _writeIndex);
                Packets.ReadFromReader(r, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(r, ref _ciclusIdo);
                // The time is read into the existing MicroDateTime instance, and this field is not
                // replaced with a new object.
                Packets.ReadFromReader(r, _datumIdo);

                // Everything after the first 24 bytes goes to the status block, including any
                // extra trailing bytes.
                StatusBasePacket.FromBytes(r.ReadBytes(data.Length - BaseSize));
                // DTDatumIdo is derived only after parsing, so it matches the time just read.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
    }
}
