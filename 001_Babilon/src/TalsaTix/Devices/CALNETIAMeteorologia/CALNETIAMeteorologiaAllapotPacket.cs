/*
 * Holds a CALNETIAMeteorologia device's status record. It consists of a fixed header (counters, a
 * cycle value and a MicroDateTime) followed by a nested status part kept in StatusBasePacket.
 * ToBytes writes the header fields in declaration order and then appends the nested packet's
 * bytes. FromBytes reads them back in the same order and hands every byte after the 24-byte header
 * to the nested packet. Both size methods return BaseSize plus whatever the nested packet reports.
 * Copy builds a fresh instance and fills it through Refresh, whose setter assignments fire change
 * notifications only for values that differ.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.CALNETIAMeteorologia
{
    public class CALNETIAMeteorologiaAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// Byte length of the header before the nested status part. The scalar fields take 18 of it
        /// (one ushort and four uints), and the rest is left for the DatumIdo encoding.
        /// </summary>
        public const int BaseSize = 24;

        /// <summary>
        /// Each setter raises OnPropertyChanged only when the value actually changes, so repeated
        /// Refresh calls with equal data raise nothing.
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
        /// FromBytes fills these fields directly through ref, which bypasses the setters, so
        /// parsing raises no property notifications for them.
        /// </summary>
        private ushort _length;
        private uint _readIndex;
        private uint _writeIndex;
        private uint _szinkronizalatlanNaplokSzama;
        private uint _ciklusIdo;
        private MicroDateTime _datumIdo;

        public CALNETIAMeteorologiaAllapotPacket()
        {
            // The nested status part must exist before any size, copy or serialization call,
            // because all of them delegate to it.
            StatusBasePacket = new CALNETIAMeteorologiaDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            // DTDatumIdo mirrors _datumIdo as a DateTime. It is set here, in Refresh and at the
            // end of FromBytes so the two stay in step.
            DTDatumIdo = _datumIdo.ToDateTime();
            // Length starts at the header size and is overwritten by Refresh or FromBytes.
            _length = BaseSize;
        }

        public override void Refresh(AAllapotPacket a)
        {
            // Throws InvalidCastException if given another AAllapotPacket subtype.
            CALNETIAMeteorologiaAllapotPacket aCALNETIA = (CALNETIAMeteorologiaAllapotPacket)a;
            Length = aCALNETIA.Length;
            DatumIdo = aCALNETIA.DatumIdo.Copy();
            DTDatumIdo = aCALNETIA.DTDatumIdo;
            ReadIndex = aCALNETIA.ReadIndex;
            WriteIndex = aCALNETIA.WriteIndex;
            SzinkronizalatlanNaplokSzama = aCALNETIA.SzinkronizalatlanNaplokSzama;
            CiklusIdo = aCALNETIA.CiklusIdo;
            // The nested part is refreshed in place rather than replaced, so this packet keeps its
            // own StatusBasePacket instance.
            StatusBasePacket.Refresh(aCALNETIA.StatusBasePacket);
        }

        public override AAllapotPacket Copy()
        {
            CALNETIAMeteorologiaAllapotPacket a = new CALNETIAMeteorologiaAllapotPacket();
            a.Refresh(this);
            return a;
        }

        public override int GetSize()
        {
            return StatusBasePacket.GetSize()+ BaseSize;
        }

        /// <summary>
        /// This is the minimum length FromBytes accepts. With the display status part created in
        /// the constructor (MinSize 0) it is 24.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            // The stream is created with capacity GetSize(). GetBuffer returns the whole
            // underlying array, so the result length equals that capacity as long as the written
            // bytes fit.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Length);
                bw.Write(ReadIndex);
                bw.Write(WriteIndex);
                bw.Write(SzinkronizalatlanNaplokSzama);
                bw.Write(CiklusIdo);
                // The write order here must match the read order in FromBytes.
                bw.Write(DatumIdo.ToBytes());
                bw.Write(StatusBasePacket.ToBytes());
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            // Example: against the minimum of 24, a 20-byte array is rejected here before any
            // field is read.
            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _length);
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(br, ref _ciklusIdo);
                Packets.ReadFromReader(br, _datumIdo);
                // The nested packet receives everything after the header, not just its minimum; a
                // 30-byte array hands it 6 bytes.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));
                // This is set after the reads because ReadFromReader fills _datumIdo directly and
                // the DatumIdo setter never runs.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
    }

}
