/*
 * Holds the device's full state snapshot: a fixed header with read and write indexes, the count of
 * unsynchronized logs, a cycle time and a date/time, followed by a
 * TotemOszlopDisplayStatusBasePacket block. Property setters raise change notifications only when
 * the value actually differs. Refresh routes every field through those setters, so copying one
 * snapshot into another notifies only for the fields that changed. Copy builds a fresh instance
 * and refreshes it from this one.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TotemOszlop
{
    public class TotemOszlopAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// BaseSize covers only the header fields written before the status block; GetSize and
        /// GetSizeFromBytes add the block's own size to it.
        /// </summary>
        public const int BaseSize = 16;
        private ushort _readIndex;
        private ushort _writeIndex;        
        private ushort _szinkronizalatlanNaplokSzama;
        private uint _ciklusIdo;
        private MicroDateTime _datumIdo;
        
        public ushort ReadIndex { get { return _readIndex; } set { if (_readIndex != value) { _readIndex = value; OnPropertyChanged("ReadIndex"); } } }
        public ushort WriteIndex { get { return _writeIndex; } set { if (_writeIndex != value) { _writeIndex = value; OnPropertyChanged("WriteIndex"); } } }
        public ushort SzinkronizalatlanNaplokSzama { get { return _szinkronizalatlanNaplokSzama; } set { if (_szinkronizalatlanNaplokSzama != value) { _szinkronizalatlanNaplokSzama = value; OnPropertyChanged("SzinkronizalatlanNaplokSzama"); } } }
        public uint CiklusIdo { get { return _ciklusIdo; } set { if (_ciklusIdo != value) { _ciklusIdo = value; OnPropertyChanged("CiklusIdo"); } } }
        public MicroDateTime DatumIdo { get { return _datumIdo; } set { if (_datumIdo != value) { _datumIdo = value; OnPropertyChanged("DatumIdo"); } } }

        public TotemOszlopAllapotPacket()
        {
            StatusBasePacket = new TotemOszlopDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
			// DTDatumIdo is a DateTime view of _datumIdo, and Refresh and FromBytes update it
			// alongside _datumIdo so the two stay in step.
			DTDatumIdo = _datumIdo.ToDateTime();
        }

        public override void Refresh(AAllapotPacket a)
        {
            // The cast throws InvalidCastException if a is a different AAllapotPacket type.
            var sP = (TotemOszlopAllapotPacket)a;
            // DatumIdo takes a copy, so this packet does not share its date object with the
            // source.
            DatumIdo = sP.DatumIdo.Copy();
            DTDatumIdo = sP.DTDatumIdo;
            ReadIndex = sP.ReadIndex;
            WriteIndex = sP.WriteIndex;
            SzinkronizalatlanNaplokSzama = sP.SzinkronizalatlanNaplokSzama;
            CiklusIdo = sP.CiklusIdo;
            StatusBasePacket.Refresh(sP.StatusBasePacket);
        }

        public override AAllapotPacket Copy()
        {
            var sP = new TotemOszlopAllapotPacket();
            sP.Refresh(this);
            return sP;
        }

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
                var writer = new BinaryWriter(ms);
                writer.Write(ReadIndex);
                writer.Write(WriteIndex);
                writer.Write(SzinkronizalatlanNaplokSzama);
                writer.Write(CiklusIdo);
                writer.Write(DatumIdo.ToBytes());
                writer.Write(StatusBasePacket.ToBytes());                
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException(String.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (MemoryStream m = new MemoryStream(data))
            {
                var reader = new BinaryReader(m);
                Packets.ReadFromReader(reader, ref  _readIndex);
                Packets.ReadFromReader(reader, ref  _writeIndex);
                Packets.ReadFromReader(reader, ref  _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(reader, ref  _ciklusIdo);
                Packets.ReadFromReader(reader, _datumIdo);
                // ReadBytes takes data.Length - BaseSize bytes from the current position for the
                // status block, e.g. 24 - 16 = 8 for a 24-byte packet; the block's own FromBytes
                // then checks its minimum length.
                StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - BaseSize));
                DTDatumIdo = _datumIdo.ToDateTime();

            }
        }
    }
}
