/*
 * Holds and serializes a reader status snapshot: a length, read and write indexes, an unsynced-log
 * count, a cycle time and a time value, followed by a nested display status block. An instance is
 * filled by parsing bytes, by copying another instance with Refresh, or from a
 * StatusExtendedPacket. ToBytes writes fields in the order FromBytes reads them, and both size
 * methods add the nested block's size to BaseSize. Property setters notify only on real changes,
 * while FromBytes and RefreshFromStatusPacket assign backing fields directly, so those fields
 * raise no notification on those paths.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    /// <summary>
    /// Reader status: 24-byte fixed part followed by a display status block of variable length.
    /// </summary>
    public class RFIDReader4AllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// length 2 + read index 4 + write index 4 + unsynced count 4 + cycle time 4 + date-time 6
        /// = 24.
        /// </summary>
        public const int BaseSize = 24;

        /// <summary>
        /// Starts at BaseSize in both constructors, not at the full size with the status block;
        /// FromBytes and Refresh overwrite it with the received value.
        /// </summary>
        private ushort _length;
        private uint _readIndex;
        private uint _writeIndex;
        private uint _szinkronizalatlanNaplokSzama;
        private uint _ciklusIdo;
        /// <summary>
        /// FromBytes hands this same object to the reader to fill, then converts it into
        /// DTDatumIdo.
        /// </summary>
        private MicroDateTime _datumIdo;

        public RFIDReader4AllapotPacket()
        {
            // The default constructor must create the status block, because Refresh refreshes that
            // block in place and Copy depends on it.
            StatusBasePacket = new RFIDReader4DisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            // Keeps the two time representations in agreement from the start.
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        /// <summary>
        /// This path never sets DTDatumIdo through the property and takes only the indexes and
        /// status from the status packet, leaving the other counters at 0.
        /// </summary>
        public RFIDReader4AllapotPacket(StatusExtendedPacket sp)
        {
            _length = BaseSize;
            _datumIdo = new MicroDateTime();
            _dtDatumIdo = _datumIdo.ToDateTime();

            // sp and its nested status packets must be non-null, or this constructor throws when
            // it reads them.
            RefreshFromStatusPacket(sp);
        }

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

        /// <summary>
        /// Throws InvalidCastException if given any other AAllapotPacket. Each setter raises change
        /// notification only when the value really differs.
        /// </summary>
        public override void Refresh(AAllapotPacket a)
        {
            // Values go through the setters, so bound views are notified of each changed field
            // while this object stays the same instance.
            RFIDReader4AllapotPacket tmp = (RFIDReader4AllapotPacket)a;

            this.Length = tmp.Length;
            // Copied rather than shared, so the two packets never hold one time object that a
            // later parse would change in both.
            this.DatumIdo = tmp.DatumIdo.Copy();
            this.DTDatumIdo = tmp.DTDatumIdo;
            this.ReadIndex = tmp.ReadIndex;
            this.WriteIndex = tmp.WriteIndex;
            this.SzinkronizalatlanNaplokSzama = tmp.SzinkronizalatlanNaplokSzama;
            this.CiklusIdo = tmp.CiklusIdo;
            // Refreshes the existing block in place, unlike RefreshFromStatusPacket, which swaps
            // in a new block.
            this.StatusBasePacket.Refresh(tmp.StatusBasePacket);
        }

        public void RefreshFromStatusPacket(StatusExtendedPacket sp)
        {
            // Writes backing fields directly, so no change notification is raised for the indexes.
            _readIndex = sp.StatusPacket.ReadFileIndex;
            _writeIndex = sp.StatusPacket.WriteFileIndex;
            // Replaces the status block object instead of refreshing it, so views bound to the old
            // instance do not see the change.
            StatusBasePacket = new RFIDReader4DisplayStatusBasePacket(sp.RFIDReader4FullStatusPacket);
        }

        public override AAllapotPacket Copy()
        {
            RFIDReader4AllapotPacket result = new RFIDReader4AllapotPacket();
            // Works only because the default constructor already created a status block for
            // Refresh to fill.
            result.Refresh(this);
            return result;
        }

        public override int GetSize()
        {
            // Example: a 10-byte status block gives 10 + 24 = 34 bytes.
            return StatusBasePacket.GetSize() + BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            // FromBytes checks the incoming length against this before reading anything.
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                // Only DatumIdo carries the time on the wire; DTDatumIdo is not written and is
                // rebuilt from it on parse.
                bw.Write(Length);
                bw.Write(ReadIndex);
                bw.Write(WriteIndex);
                bw.Write(SzinkronizalatlanNaplokSzama);
                bw.Write(CiklusIdo);
                bw.Write(DatumIdo.ToBytes());
                bw.Write(StatusBasePacket.ToBytes());

                bw.Flush();
                // GetBuffer returns the stream's underlying array, not a copy trimmed to the
                // written length.
                return stream.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum length comes from the status block's current state, since nothing has
            // been parsed yet.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);

                // Reading by ref fills the backing fields, so these values change without any
                // change notification.
                TalsaTix.Communications.Packets.ReadFromReader(br, ref _length);
                TalsaTix.Communications.Packets.ReadFromReader(br, ref _readIndex);
                TalsaTix.Communications.Packets.ReadFromReader(br, ref _writeIndex);
                TalsaTix.Communications.Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
                TalsaTix.Communications.Packets.ReadFromReader(br, ref _ciklusIdo);
                TalsaTix.Communications.Packets.ReadFromReader(br, _datumIdo);

                // The rest of the buffer after the 24-byte fixed part goes to the status block,
                // which assumes the fixed part was fully consumed.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - RFIDReader4AllapotPacket.BaseSize));
                // Derived only after the time bytes are read, so it reflects the parsed value.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
    }
}
