/*
 * Holds a device status record and converts it to and from bytes. The record is a length, read and
 * write indices, a count, a cycle time in seconds and a MicroDateTime, followed by a nested
 * GsmAtjelzoDisplayStatusBasePacket. ToBytes and FromBytes use the same field order, with the
 * nested packet always last, and both size methods add BaseSize to the nested packet's size.
 * Refresh copies another instance into this one through the property setters, and Copy is built on
 * Refresh. The setters raise change notifications, while FromBytes writes the backing fields
 * directly and raises none.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.GsmAtjelzo
{
    /// <summary>
    /// GSM Atjelző Packet
    /// </summary>
    public class GsmAtjelzoAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// Size of the fixed part before the nested packet. Length, ReadIndex, WriteIndex,
        /// SzinkronizalatlanNaplokSzama and CiklusIdo take 2+4+4+4+4 = 18 bytes of it, and the
        /// remaining 6 are counted for DatumIdo. FromBytes relies on this value to know where the
        /// nested packet starts.
        /// </summary>
        public const int BaseSize = 24;

        private UInt16 _length;
        /// <summary>
        /// Every property below follows the same pattern: the setter stores the value and raises
        /// OnPropertyChanged with the property name only when it differs, so assigning an equal
        /// value sends no notification.
        /// </summary>
        public UInt16 Length
        {
            get { return _length; }
            set
            {
                if (this._length != value)
                {
                    this._length = value;
                    OnPropertyChanged("Length");
                }
            }
        }

        private UInt32 _readIndex;
        /// <summary>
        /// Az aktuális log sorszáma
        /// </summary>
        public UInt32 ReadIndex
        {
            get { return _readIndex; }
            set
            {
                if (this._readIndex != value)
                {
                    this._readIndex = value;
                    OnPropertyChanged("ReadIndex");
                }
            }
        }  // Aktualis aramkorbol kiolvasott sorszam

        private UInt32 _writeIndex;
        public UInt32 WriteIndex
        {
            get { return _writeIndex; }
            set
            {
                if (this._writeIndex != value)
                {
                    this._writeIndex = value;
                    OnPropertyChanged("WriteIndex");
                }
            }
        }

        private UInt32 _szinkronizalatlanNaplokSzama;
        public UInt32 SzinkronizalatlanNaplokSzama
        {
            get { return _szinkronizalatlanNaplokSzama; }
            set
            {
                if (this._szinkronizalatlanNaplokSzama != value)
                {
                    this._szinkronizalatlanNaplokSzama = value;
                    OnPropertyChanged("SzinkronizalatlanNaplokSzama");
                }
            }
        }

        private UInt32 _ciklusIdo;
        /// <summary>
        /// Ciklusido a masodpercek szama.
        /// </summary>
        public UInt32 CiklusIdo
        {
            get { return _ciklusIdo; }
            set
            {
                if (this._ciklusIdo != value)
                {
                    this._ciklusIdo = value;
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
                if (this._datumIdo != value)
                {
                    this._datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        public GsmAtjelzoAllapotPacket()
            : base()
        {
            // The nested packet, a default MicroDateTime and its DateTime form are created here,
            // so size, Refresh and serialization calls work on a fresh instance; Length starts at
            // BaseSize.
            StatusBasePacket = new GsmAtjelzoDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        public override void Refresh(AAllapotPacket a)
        {
            // Refresh only acts when the argument is a GsmAtjelzoAllapotPacket; any other packet,
            // or null, leaves this instance unchanged and raises no error.
            GsmAtjelzoAllapotPacket pgp = a as GsmAtjelzoAllapotPacket;
            if (pgp != null)
            {
                Length = pgp.Length;
                // DatumIdo is taken through Copy() rather than by reference, and DTDatumIdo is
                // assigned separately because the DatumIdo setter does not recompute it.
                DatumIdo = pgp.DatumIdo.Copy();
                DTDatumIdo = pgp.DTDatumIdo;
                ReadIndex = pgp.ReadIndex;
                WriteIndex = pgp.WriteIndex;
                SzinkronizalatlanNaplokSzama = pgp.SzinkronizalatlanNaplokSzama;
                CiklusIdo = pgp.CiklusIdo;
                StatusBasePacket.Refresh(pgp.StatusBasePacket);
            }
        }

        public override AAllapotPacket Copy()
        {
            GsmAtjelzoAllapotPacket ret = new GsmAtjelzoAllapotPacket();
            // Copy depends entirely on Refresh, so a field added to this class must also be copied
            // in Refresh or it is lost in copies.
            ret.Refresh(this);

            return ret;
        }

        /// <summary>
        /// GetSize uses the nested packet's GetSize for writing, while GetSizeFromBytes uses the
        /// nested packet's GetSizeFromBytes, which is the value FromBytes checks the input length
        /// against.
        /// </summary>
        public override int GetSize()
        {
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
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(Length);
                writer.Write(ReadIndex);
                writer.Write(WriteIndex);
                writer.Write(SzinkronizalatlanNaplokSzama);
                writer.Write(CiklusIdo);
                writer.Write(DatumIdo.ToBytes());
                writer.Write(StatusBasePacket.ToBytes());

                writer.Flush();
                // GetBuffer returns the stream's whole internal array; its length matches the
                // capacity taken from GetSize() as long as the written bytes do not exceed it.
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null) { throw new ArgumentNullException("A 'data' értéke null."); }
            if (data.Length < GetSizeFromBytes()) { throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes())); }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // Values are read straight into the backing fields in the same order ToBytes
                // writes them, so FromBytes raises no OnPropertyChanged notifications.
                Packets.ReadFromReader(reader, ref _length);
                Packets.ReadFromReader(reader, ref _readIndex);
                Packets.ReadFromReader(reader, ref _writeIndex);
                Packets.ReadFromReader(reader, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(reader, ref _ciklusIdo);
                Packets.ReadFromReader(reader, _datumIdo);
                // Every byte after the fixed part goes to the nested packet: for a 40-byte input
                // it receives 40 - 24 = 16 bytes.
                StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - BaseSize));

                // DTDatumIdo is rebuilt last, after _datumIdo has been filled from the input.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
    }
}
