/*
 * Holds a device status snapshot: a fixed header of Length, ReadIndex, WriteIndex,
 * SzinkronizalatlanNaplokSzama, CiklusIdo and DatumIdo, followed by a nested
 * InfopultDisplayStatusBasePacket. It can be filled by parsing bytes, by copying another instance
 * through Refresh, or from a StatusExtendedPacket, which picks one of two full-status formats by
 * software version. ToBytes and FromBytes use the same field order, and every size is the header
 * plus the nested packet's size.
 */
using System;
using TalsaTix.Classes;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Infopult
{
    public class InfopultAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// Header bytes before the nested packet: 2 for the ushort Length and 16 for the four
        /// uints, with the remaining 6 taken by the encoded DatumIdo.
        /// </summary>
        public const int BaseSize = 24;

        private ushort _length;
        private uint _readIndex;
        private uint _writeIndex;
        private uint _szinkronizalatlanNaplokSzama;
        private uint _ciklusIdo;
        private MicroDateTime _datumIdo;

        public InfopultAllapotPacket()
            : base()
        {
            // Creating the nested packet up front lets GetSize, ToBytes and FromBytes delegate to
            // it straight away.
            StatusBasePacket = new InfopultDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
            _length = BaseSize;
        }

        public InfopultAllapotPacket(StatusExtendedPacket sp)
            : base()
        {
            _length = BaseSize;
            _datumIdo = new MicroDateTime();
            _dtDatumIdo = _datumIdo.ToDateTime();
            // This constructor does not create StatusBasePacket itself; RefreshFromStatusPacket
            // creates it.
            RefreshFromStatusPacket(sp);
        }

        public ushort Length
        {
            get { return _length; }
            set
            {
                // Setters raise PropertyChanged only when the value actually changes, and the
                // other header properties follow the same pattern.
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

        public override void Refresh(AAllapotPacket a)
        {
            // The cast throws InvalidCastException if a is any other AAllapotPacket subclass.
            InfopultAllapotPacket ugyap = (InfopultAllapotPacket)a;
            Length = ugyap.Length;
            DatumIdo = ugyap.DatumIdo.Copy();
            DTDatumIdo = ugyap.DTDatumIdo;
            ReadIndex = ugyap.ReadIndex;
            WriteIndex = ugyap.WriteIndex;
            SzinkronizalatlanNaplokSzama = ugyap.SzinkronizalatlanNaplokSzama;
            CiklusIdo = ugyap.CiklusIdo;
            // Updates the existing nested packet in place rather than replacing it, so it must
            // already be an InfopultDisplayStatusBasePacket for that packet's own Refresh cast to
            // succeed.
            StatusBasePacket.Refresh(ugyap.StatusBasePacket);
        }

        public void RefreshFromStatusPacket(StatusExtendedPacket sp)
        {
            // Assigns the fields directly, so ReadIndex and WriteIndex raise no PropertyChanged
            // here. Length, SzinkronizalatlanNaplokSzama, CiklusIdo and DatumIdo are left
            // unchanged.
            _readIndex = sp.StatusPacket.ReadFileIndex;
            _writeIndex = sp.StatusPacket.WriteFileIndex;
            // A fresh nested packet is built on every call, so values the chosen format does not
            // carry start at zero: MaxFileSzam always, and the third channel and Fordulat values
            // for the older format.
            StatusBasePacket = new InfopultDisplayStatusBasePacket();
            // Versions below the threshold are read from the 12-byte InfopultFullStatusPacket;
            // equal or higher versions are read from the 20-byte InfopultFullStatusPacket2.
            if (sp.SzoftverVerzio < sp.SzoftverVerzioHatar)
            {
                (StatusBasePacket as InfopultDisplayStatusBasePacket).RefreshFromFullStatusPacket(sp.InfopultFullStatusPacket);
            }
            else
            {
                (StatusBasePacket as InfopultDisplayStatusBasePacket).RefreshFromFullStatusPacket2(sp.InfopultFullStatusPacket2);
            }
        }

        public override AAllapotPacket Copy()
        {
            // Building a new instance and running Refresh on it gives a separate object with its
            // own nested status packet, filled with this packet's values.
            InfopultAllapotPacket buf = new InfopultAllapotPacket();
            buf.Refresh(this);
            return buf;
        }

        public override int GetSize()
        {
            // With the nested packet's Size of 30, this is 30 + 24 = 54 bytes.
            return StatusBasePacket.GetSize() + BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            // Minimum accepted input is the nested MinSize of 20 plus 24, which is 44 bytes.
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The write order must match the read order in FromBytes.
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

            // Input shorter than 44 bytes is rejected before any field is touched.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Values are read straight into the backing fields, so parsing raises no
                // PropertyChanged for these header properties.
                Packets.ReadFromReader(br, ref _length);
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(br, ref _ciklusIdo);
                Packets.ReadFromReader(br, _datumIdo);
                // Everything after the 24-byte header goes to the nested packet: a 54-byte input
                // hands it 30 bytes, and a 44-byte input hands it 20.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));

                // DTDatumIdo is recomputed only after DatumIdo has been parsed, so it reflects the
                // received time.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
    }
}
