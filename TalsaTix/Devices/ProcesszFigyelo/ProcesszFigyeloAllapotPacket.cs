/*
 * Holds one process-monitor status snapshot: a MicroDateTime origin stamp followed by a status
 * part, with the stamp's DateTime form kept in DTDatumIdo. Serialization writes the stamp and then
 * the status bytes. Parsing reads the stamp first and hands all remaining bytes to the status
 * part, so the two must stay in that order. Refresh and Copy rebuild both the stamp and the status
 * part from another instance. Every path that changes the stamp also recomputes DTDatumIdo.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.ProcesszFigyelo
{
    public class ProcesszFigyeloAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// Fixed part added to the status part's size in both GetSize and GetSizeFromBytes.
        /// </summary>
        public const int BaseSize = 6;

        MicroDateTime _datumIdo;

        public ProcesszFigyeloAllapotPacket() 
        {
            StatusBasePacket = new ProcesszFigyeloStatusBasePacket();
            _datumIdo = new MicroDateTime();
            // DTDatumIdo is derived here because the field was assigned directly, bypassing the
            // DatumIdo setter that normally keeps it in step.
            DTDatumIdo = _datumIdo.ToDateTime();
        }

        /// <summary>
        /// A csomag eredetének dátuma és ideje.
        /// </summary>
        public MicroDateTime DatumIdo
        {
            get
            {
                return _datumIdo;
            }

            set
            {
                // Only a value that differs under MicroDateTime's != refreshes DTDatumIdo and
                // raises the change notification.
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    DTDatumIdo = _datumIdo.ToDateTime();
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        public override void Refresh(AAllapotPacket a)
        {
            // The cast throws InvalidCastException if a is any other AAllapotPacket subtype.
            ProcesszFigyeloAllapotPacket aaR = (ProcesszFigyeloAllapotPacket)a;
            DatumIdo = aaR.DatumIdo.Copy();
            // Overwrites the DateTime that the DatumIdo setter has just derived with the source's
            // own value.
            DTDatumIdo = aaR.DTDatumIdo;
            StatusBasePacket.Refresh(aaR.StatusBasePacket);
        }

        public override AAllapotPacket Copy()
        {
            var copy = new ProcesszFigyeloAllapotPacket
            {
                DatumIdo = new MicroDateTime(this.DTDatumIdo)
            };
            // The initializer's setter already derived DTDatumIdo; it is set again from the
            // rebuilt stamp so both forms agree.
            copy.DTDatumIdo = copy.DatumIdo.ToDateTime();
            copy.StatusBasePacket = this.StatusBasePacket.Copy();
            return copy;
        }

        #region IPacket interaface
        public override int GetSize()
        {
            // The status part's size is its current size.
            return StatusBasePacket.GetSize() + BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            using (var memory = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(memory);
                writer.Write(DatumIdo.ToBytes());
                writer.Write(StatusBasePacket.ToBytes());
                writer.Flush();
                return memory.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum length depends on the status part's GetSizeFromBytes, so it varies with
            // that part's contents.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (var memory = new MemoryStream(data))
            {
                var reader = new BinaryReader(memory);
                // The existing stamp object is filled from the stream without going through the
                // DatumIdo setter, so DTDatumIdo is refreshed by hand below.
                Packets.ReadFromReader(reader, DatumIdo);
                // Everything after the stamp goes to the status part; for example, a 20-byte array
                // with a 6-byte stamp gives it 14 bytes.
                StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - DatumIdo.GetSize()));
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }
        #endregion
    }
}
