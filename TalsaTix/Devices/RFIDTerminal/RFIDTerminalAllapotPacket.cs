/*
 * Holds the RFID terminal's status record and converts it to and from its binary form. The record
 * holds the log read and write indexes, a count of unsynchronised logs, a cycle time, a device
 * date-time and a nested display status block. The header fields come first on the wire, followed
 * by the RFIDTerminalDisplayStatusBasePacket. Sizes are BaseSize plus the size of the nested
 * block. Values can also be copied from another instance through Refresh, which raises change
 * notifications, or taken from a StatusExtendedPacket.
 */
using System;
using System.IO;
using System.Windows;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class RFIDTerminalAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// The header fields take 2 bytes for the length and 4 bytes each for the four uint fields,
        /// which makes 18. That leaves 6 of the 24 bytes for the date-time block.
        /// </summary>
        public const int BaseSize = 24;
        private ushort _length;
        private uint _readIndex;
        private uint _writeIndex;
        private uint _szinkronizalatlanNaplokSzama;
        private uint _ciklusIdo;
        private MicroDateTime _datumIdo;

        public RFIDTerminalAllapotPacket()
            : base()
        {
            // The nested status block must exist before Refresh, GetSize or FromBytes use it.
            StatusBasePacket = new RFIDTerminalDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        /// <summary>
        /// Here StatusBasePacket is created by RefreshFromStatusPacket. The DateTime field is
        /// assigned directly, so no change notification is raised.
        /// </summary>
        public RFIDTerminalAllapotPacket(StatusExtendedPacket sp)
        {
            _length = BaseSize;
            _datumIdo = new MicroDateTime();
            _dtDatumIdo = _datumIdo.ToDateTime();
            this.RefreshFromStatusPacket(sp);
        }

        /// <summary>
        /// Each setter in this class raises PropertyChanged only when the value actually changes.
        /// </summary>
        public ushort Length
        {
            get { return _length; }
            set { if (_length != value) { _length = value; OnPropertyChanged("Length"); } }
        }
        public uint ReadIndex
        {
            get { return _readIndex; }
            set { if (_readIndex != value) { _readIndex = value; OnPropertyChanged("ReadIndex"); } }
        }
        public uint WriteIndex
        {
            get { return _writeIndex; }
            set { if (_writeIndex != value) { _writeIndex = value; OnPropertyChanged("WriteIndex"); } }
        }
        public uint SzinkronizalatlanNaplokSzama
        {
            get { return _szinkronizalatlanNaplokSzama; }
            set { if (_szinkronizalatlanNaplokSzama != value) { _szinkronizalatlanNaplokSzama = value; OnPropertyChanged("SzinkronizalatlanNaplokSzama"); } }
        }
        public uint CiklusIdo
        {
            get { return _ciklusIdo; }
            set { if (_ciklusIdo != value) { _ciklusIdo = value; OnPropertyChanged("CiklusIdo"); } }
        }
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { if (_datumIdo != value) { _datumIdo = value; OnPropertyChanged("DatumIdo"); } }
        }

        public override void Refresh(AAllapotPacket a)
        {
            // The argument must be an RFIDTerminalAllapotPacket, otherwise the cast throws. The
            // date-time goes through its Copy. The nested block is refreshed in place, so this
            // object keeps its own StatusBasePacket instance.
            RFIDTerminalAllapotPacket s = (RFIDTerminalAllapotPacket)a;
            this.Length = s.Length;
            this.DatumIdo = s.DatumIdo.Copy();
            this.DTDatumIdo = s.DTDatumIdo;
            this.ReadIndex = s.ReadIndex;
            this.WriteIndex = s.WriteIndex;
            this.SzinkronizalatlanNaplokSzama = s.SzinkronizalatlanNaplokSzama;
            this.CiklusIdo = s.CiklusIdo;

            this.StatusBasePacket.Refresh(s.StatusBasePacket);
        }
        

        public void RefreshFromStatusPacket(StatusExtendedPacket sp)
        {
            // Only the two indexes are taken from the extended packet, and they are written to the
            // fields without notification. The nested block is replaced by a new one built from
            // the full status packet. The other header fields keep their current values.
            _readIndex = sp.StatusPacket.ReadFileIndex;
            _writeIndex = sp.StatusPacket.WriteFileIndex;
            this.StatusBasePacket = new RFIDTerminalDisplayStatusBasePacket(sp.RFIDTerminalFullStatusPacket);
        }

        #region IPacket Members

        public override AAllapotPacket Copy()
        {
            // The copy is built as a fresh instance filled through Refresh, so it gets its own
            // nested block rather than sharing this one.
            RFIDTerminalAllapotPacket s = new RFIDTerminalAllapotPacket();
            s.Refresh(this);
            return s;
        }

        public override int GetSize()
        {
            // With a RFIDTerminalDisplayStatusBasePacket as the nested block, this is 14 + 24 = 38
            // bytes.
            return StatusBasePacket.GetSize() + RFIDTerminalAllapotPacket.BaseSize;
        }

		public override int GetSizeFromBytes()
		{
			return StatusBasePacket.GetSizeFromBytes() + RFIDTerminalAllapotPacket.BaseSize;
		}

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                var writer = new BinaryWriter(ms);
                // The wire order is length, read index, write index, unsynchronised count, cycle
                // time, date-time, then the nested block. FromBytes reads in the same order.
                writer.Write(_length);
                writer.Write(_readIndex);
                writer.Write(_writeIndex);
                writer.Write(_szinkronizalatlanNaplokSzama);
                writer.Write(_ciklusIdo);
                writer.Write(_datumIdo.ToBytes());
                writer.Write(StatusBasePacket.ToBytes());
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum is the header plus the nested block's minimum, so 24 + 14 = 38 bytes
            // with the display block.
            if (data.Length < GetSizeFromBytes()) throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _length);
                Packets.ReadFromReader(reader, ref _readIndex);
                Packets.ReadFromReader(reader, ref _writeIndex);
                Packets.ReadFromReader(reader, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(reader, ref _ciklusIdo);
                Packets.ReadFromReader(reader, _datumIdo);
                // Everything after the 24-byte header is passed to the nested block, so a 40-byte
                // input hands it 16 bytes.
                this.StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - RFIDTerminalAllapotPacket.BaseSize));
                // The DateTime value is updated only after the date-time block has been read.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }

        #endregion

    }
}
