/*
 * Holds a terminal state record: a fixed header followed by a nested
 * MunkaidoTerminalDisplayStatusBasePacket. The header carries a length value, read and write
 * indexes, a count, a cycle value and a MicroDateTime. An instance is filled in one of three ways:
 * from a StatusExtendedPacket, from another instance through Refresh, or from bytes. ToBytes and
 * FromBytes walk the header fields in the same order and then hand the rest to the nested packet.
 * Every size it reports is BaseSize plus whatever the nested packet reports.
 */
namespace TalsaTix.Devices.MunkaidoTerminal
{
    using TalsaTix.Communications;

    using System;
    using System.IO;

    public class MunkaidoTerminalAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// Fixed bytes ahead of the nested block. The five numeric header fields take 18 of them
        /// (one ushort plus four uints). GetSize relies on the remaining bytes covering everything
        /// else ToBytes writes before the nested block, the date included.
        /// </summary>
        public const int BaseSize = 24;

        private ushort _length;
        private uint _readIndex;
        private uint _writeIndex;
        private uint _szinkronizalatlanNaplokSzama;
        private uint _ciklusIdo;
        private MicroDateTime _datumIdo;

        /// <summary>
        /// Starts with an empty nested display packet and a fresh date, mirrored into DTDatumIdo.
        /// Copy relies on this constructor so that Refresh has a nested packet of its own to copy
        /// into.
        /// </summary>
        public MunkaidoTerminalAllapotPacket()
        {
            StatusBasePacket = new MunkaidoTerminalDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        /// <summary>
        /// Only the two indexes and the nested packet come from sp. The other header fields keep
        /// their defaults: zero, and BaseSize for Length.
        /// </summary>
        public MunkaidoTerminalAllapotPacket(StatusExtendedPacket sp)
        {
            _length = BaseSize;
            _datumIdo = new MicroDateTime();
            _dtDatumIdo = _datumIdo.ToDateTime();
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

        public override void Refresh(AAllapotPacket a)
        {
            // The cast throws InvalidCastException when a is another AAllapotPacket subtype.
            // Values go through the setters, so PropertyChanged fires only for fields that
            // actually differ. DatumIdo is taken through its Copy() rather than by reference
            // assignment.
            var d = (MunkaidoTerminalAllapotPacket)a;
            Length = d.Length;
            DatumIdo = d.DatumIdo.Copy();
            DTDatumIdo = d.DTDatumIdo;
            ReadIndex = d.ReadIndex;
            WriteIndex = d.WriteIndex;
            SzinkronizalatlanNaplokSzama = d.SzinkronizalatlanNaplokSzama;
            CiklusIdo = d.CiklusIdo;
            // The nested packet is refreshed in place rather than replaced, so an existing
            // reference to StatusBasePacket keeps seeing the new values.
            StatusBasePacket.Refresh(d.StatusBasePacket);
        }

        public void RefreshFromStatusPacket(StatusExtendedPacket sp)
        {
            // Writes the backing fields directly, so no PropertyChanged is raised for the indexes.
            // The nested packet, by contrast, is replaced by a new object built from the full
            // status packet.
            _readIndex = sp.StatusPacket.ReadFileIndex;
            _writeIndex = sp.StatusPacket.WriteFileIndex;
            StatusBasePacket = new MunkaidoTerminalDisplayStatusBasePacket(sp.MunkaidoTerminalFullStatusPacket);
        }

        public override AAllapotPacket Copy()
        {
            // The default constructor supplies a fresh nested packet, so Refresh copies into that
            // one instead of sharing this instance's.
            MunkaidoTerminalAllapotPacket d = new MunkaidoTerminalAllapotPacket();
            d.Refresh(this);
            return d;
        }

        public override int GetSize()
        {
            return StatusBasePacket.GetSize() + BaseSize;
        }

        /// <summary>
        /// Minimum accepted input length. With the display status block this is 24 + 14 = 38.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            // BinaryWriter writes little-endian. GetBuffer hands back the stream's whole internal
            // array, whose length equals GetSize() when the writes fill exactly the capacity given
            // here.
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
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

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (var mreader = new MemoryStream(data))
            {
                var br = new BinaryReader(mreader);
                // Reading by ref into the backing fields bypasses the setters, so no
                // PropertyChanged fires for these values. The read order must stay the same as the
                // write order in ToBytes.
                Packets.ReadFromReader(br, ref _length);
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(br, ref _ciklusIdo);
                Packets.ReadFromReader(br, _datumIdo);
                // Passes data.Length minus BaseSize bytes to the nested packet; a 38-byte buffer
                // gives it 14.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));
                
                // Rebuilt from the freshly read date so that DTDatumIdo and DatumIdo stay in step.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
    }
}
