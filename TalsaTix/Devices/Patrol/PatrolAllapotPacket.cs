/*
 * Holds the device status shown to the user. A fixed part carries the length, the read and write
 * indices, the count of unsynchronised log rows, the cycle time and the device time; a status part
 * of variable size follows in StatusBasePacket. Setters raise a change notification only when the
 * value differs, and Refresh copies another instance through them so bound views update; Copy
 * builds a new instance and refreshes it from this one. FromBytes instead writes the backing
 * fields directly and passes the remaining bytes to StatusBasePacket.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.Patrol
{
    public class PatrolAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// A 2-byte Length, four 4-byte integers and a six-byte device time: 2 + 16 + 6 = 24.
        /// </summary>
        public const int BaseSize = 24;

        /// <summary>
        /// Packet méret.
        /// </summary>
        private ushort _length;

        private uint _readIndex;

        private uint _writeIndex;

        /// <summary>
        /// Eszközből kinyert és feldolgozott eszköz dátum idő.
        /// </summary>
        private MicroDateTime _datumIdo;

        /// <summary>
        /// Szinkronizálatlan naplósorok száma az eszközön.
        /// </summary>
        private uint _szinkronizalatlanNaplokSzama;
        
        private uint _ciklusIdo;

        #region Konstruktorok

        public PatrolAllapotPacket() :base()
        {
            this.StatusBasePacket = new PatrolDisplayStatusBasePacket();
            this._datumIdo = new MicroDateTime();
            this.DTDatumIdo = this._datumIdo.ToDateTime();
            // Length starts as the fixed-part size until FromBytes reads the real value from the
            // device data.
            this._length = PatrolAllapotPacket.BaseSize;
        }

        /// <summary>
        /// Konstruktor a file beolvasott állapotfileból.
        /// </summary>
        /// <param name="sp"></param>
        public PatrolAllapotPacket(StatusExtendedPacket sp)
        {
            // Does not chain to the parameterless constructor; it takes the file indices from the
            // status file's StatusPacket and builds the display status from its full status
            // packet, leaving the other counters at zero.
            this._length = PatrolAllapotPacket.BaseSize;
            this._datumIdo = new MicroDateTime();
            this.DTDatumIdo = this._datumIdo.ToDateTime();
            this._readIndex = sp.StatusPacket.ReadFileIndex;
            this._writeIndex = sp.StatusPacket.WriteFileIndex;
            this.StatusBasePacket = new PatrolDisplayStatusBasePacket(sp.PatrolFullStatusPacket);
        }

        #endregion

        #region Getterek, setterek

        public ushort Length
        {
            get { return this._length; }
            set
            {
                if (this._length != value)
                {
                    this._length = value;
                    this.OnPropertyChanged("Length");
                }
            }
        }

        public uint ReadIndex
        {
            get { return this._readIndex; }
            set
            {
                if (this._readIndex != value)
                {
                    this._readIndex = value;
                    this.OnPropertyChanged("ReadIndex");
                }
            }
        }

        public uint WriteIndex
        {
            get { return this._writeIndex; }
            set
            {
                if (this._writeIndex != value)
                {
                    this._writeIndex = value;
                    this.OnPropertyChanged("WriteIndex");
                }
            }
        }        

        public uint SzinkronizalatlanNaplokSzama
        {
            get { return this._szinkronizalatlanNaplokSzama; }
            set
            {
                if (this._szinkronizalatlanNaplokSzama != value)
                {
                    this._szinkronizalatlanNaplokSzama = value;
                    this.OnPropertyChanged("SzinkronizalatlanNaplokSzama");
                }
            }
        }

        /// <summary>
        /// Az eszköz logolási ideje.
        /// </summary>
        public uint CiklusIdo
        {
            get { return this._ciklusIdo; }
            set
            {
                if (this._ciklusIdo != value)
                {
                    this._ciklusIdo = value;
                    this.OnPropertyChanged("CiklusIdo");
                }
            }
        }

        public MicroDateTime DatumIdo
        {
            get { return this._datumIdo; }
            set
            {
                if (this._datumIdo != value)
                {
                    this._datumIdo = value;
                    this.OnPropertyChanged("DatumIdo");
                }
            }
        }

        #endregion

        #region Metódúsok

        public override void Refresh(AAllapotPacket a)
        {
            // Throws InvalidCastException when a is a different AAllapotPacket subtype.
            PatrolAllapotPacket p = (PatrolAllapotPacket)a;
            this.Length = p.Length;
            this.DatumIdo = p.DatumIdo.Copy();
            this.DTDatumIdo = p.DTDatumIdo;
            this.ReadIndex = p.ReadIndex;
            this.WriteIndex = p.WriteIndex;
            this.SzinkronizalatlanNaplokSzama = p.SzinkronizalatlanNaplokSzama;
            this.CiklusIdo = p.CiklusIdo;
            // The status part is refreshed in place, so this instance keeps its own
            // StatusBasePacket object.
            this.StatusBasePacket.Refresh(p.StatusBasePacket);
        }

        public override AAllapotPacket Copy()
        {
            PatrolAllapotPacket p = new PatrolAllapotPacket();
            // Works because the parameterless constructor has already created StatusBasePacket,
            // which Refresh then fills from this instance.
            p.Refresh(this);
            return p;
        }

        public override int GetSize()
        {
            // The total follows the status part, so GetSize changes whenever StatusBasePacket's
            // size does.
            return this.StatusBasePacket.GetSize() + PatrolAllapotPacket.BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            return this.StatusBasePacket.GetSizeFromBytes() + PatrolAllapotPacket.BaseSize;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                // Write order must match the read order in FromBytes: Length, ReadIndex,
                // WriteIndex, unsynchronised count, CiklusIdo, device time, then the status part.
                br.Write(Length);
                br.Write(this.ReadIndex);
                br.Write(this.WriteIndex);
                br.Write(this.SzinkronizalatlanNaplokSzama);
                br.Write(this.CiklusIdo);
                br.Write(this.DatumIdo.ToBytes());
                br.Write(this.StatusBasePacket.ToBytes());
                br.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum is the fixed 24 bytes plus the status part's own minimum, and the
            // message reports both the actual and the required length.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, this.GetSizeFromBytes()));

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // Reads go straight into the backing fields, so none of these values raises a
                // change notification here, unlike the path through Refresh.
                Packets.ReadFromReader(reader, ref this._length);
                Packets.ReadFromReader(reader, ref this._readIndex);
                Packets.ReadFromReader(reader, ref this._writeIndex);
                Packets.ReadFromReader(reader, ref this._szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(reader, ref this._ciklusIdo);
                Packets.ReadFromReader(reader, this._datumIdo);
                // Every byte after the first 24 goes to the status part, so any trailing data is
                // parsed as status rather than ignored.
                this.StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - PatrolAllapotPacket.BaseSize));
                // DTDatumIdo is derived only after the device time has been read into _datumIdo.
                this.DTDatumIdo = this._datumIdo.ToDateTime();
                
            }
        }
        
        #endregion
    }
}
