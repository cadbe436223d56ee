/*
 * Holds the status of a parking-space monitor: ring-buffer indexes, the
 * SzinkronizalatlanNaplokSzama counter, cycle time, a timestamp in two forms, occupied and free
 * counts, and a nested status base packet. ToBytes writes a fixed 20-byte head and then the nested
 * packet's bytes. FromBytes reads them back in the same order. Refresh copies from another
 * instance through the setters, and Copy builds on Refresh. The timestamp exists as DatumIdo and
 * DTDatumIdo, and each writer here sets both so they agree.
 */
using TalsaTix.Communications;
using TalsaTix.Database;
using System;
using System.IO;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.ZonaVezerlo;
using TalsaTix.Classes;
using TalsaTix.Xml;

namespace TalsaTix.Devices.ParkolohelyFigyelo
{
    /// <summary>
    /// Status of the monitor as stored and sent: indexes, cycle time, timestamp, occupied and free
    /// counts, then the status base packet.
    /// </summary>
    public class ParkolohelyFigyeloAllapotPacket : AAllapotPacket
    {
        #region Constructors...

        /// <summary>
        /// The timestamp starts from a default MicroDateTime, and DTDatumIdo is kept in step with
        /// it.
        /// </summary>
        public ParkolohelyFigyeloAllapotPacket()
            : base()
        {
            // A nested packet is always created, because GetSize, GetSizeFromBytes, ToBytes and
            // FromBytes all call into it without a null check.
            StatusBasePacket = new ParkolohelyFigyeloStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();
        }

        #endregion

        #region Fields...

        /// <summary>
        /// These are backing fields. FromBytes fills them by ref, so values loaded from bytes raise
        /// no PropertyChanged events.
        /// </summary>
        ushort _readIndex;
        ushort _writeIndex;
        ushort _szinkronizalatlanNaplokSzama;
        uint _ciklusIdo;
        MicroDateTime _datumIdo;
        ushort _foglaltHelyekSzama;
        ushort _szabadHelyekSzama;
        #endregion

        #region Properties...

        /// <summary>
        /// Every property here raises PropertyChanged only when the new value differs, so assigning
        /// the same value again is silent.
        /// </summary>
        public ushort ReadIndex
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

        public ushort WriteIndex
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

        public ushort SzinkronizalatlanNaplokSzama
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

        /// <summary>
        /// Setting DatumIdo does not update DTDatumIdo. Callers in this file set both.
        /// </summary>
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

        public ushort FoglaltHelyekSzama
        {
            get { return _foglaltHelyekSzama; }
            set
            {
                if (_foglaltHelyekSzama != value)
                {
                    _foglaltHelyekSzama = value;
                    OnPropertyChanged("FoglaltHelyekSzama");
                }
            }
        }

        public ushort SzabadHelyekSzama
        {
            get { return _szabadHelyekSzama; }
            set
            {
                if (_szabadHelyekSzama != value)
                {
                    _szabadHelyekSzama = value;
                    OnPropertyChanged("SzabadHelyekSzama");
                }
            }
        }
        #endregion

        #region Overrided methods...

        /// <summary>
        /// Copies values through the setters, so change events fire only for fields that differ;
        /// the status base packet is refreshed in place, not replaced.
        /// </summary>
        public override void Refresh(AAllapotPacket a)
        {
            // The cast throws InvalidCastException if a packet of another type is passed in.
            var ap = (ParkolohelyFigyeloAllapotPacket)a;

            DatumIdo = ap.DatumIdo;
            DTDatumIdo = ap.DTDatumIdo;
            ReadIndex = ap.ReadIndex;
            WriteIndex = ap.WriteIndex;            
            SzinkronizalatlanNaplokSzama = ap.SzinkronizalatlanNaplokSzama;
            CiklusIdo = ap.CiklusIdo;
            FoglaltHelyekSzama = ap.FoglaltHelyekSzama;
            SzabadHelyekSzama = ap.SzabadHelyekSzama;
            StatusBasePacket.Refresh(ap.StatusBasePacket);
        }

        public override AAllapotPacket Copy()
        {
            // The new instance gets its own nested packet from the constructor, and Refresh fills
            // it. The copy therefore does not share the nested packet object with the source.
            var ap = new ParkolohelyFigyeloAllapotPacket();
            ap.Refresh(this);
            return ap;
        }

        /// <summary>
        /// Fixed head size in bytes before the status base packet: three ushorts, one uint, the
        /// timestamp and two ushorts; this fixes the timestamp at 6 bytes.
        /// </summary>
        public const int BaseSize = 20;

        public override int GetSize()
        {
            // Example: with a status base packet holding no sensors, whose size is 9 (two uints
            // and a bool), the total is 9 + 20 = 29 bytes.
            return StatusBasePacket.GetSize() + BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            // This is the smallest length FromBytes accepts. With no sensors it is 8 + 20 = 28,
            // because the trailing flag of the nested packet is optional.
            return StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            // The stream's capacity starts at the expected size, so the buffer is sized for the
            // bytes about to be written.
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);

                bw.Write(ReadIndex);
                bw.Write(WriteIndex);
                bw.Write(SzinkronizalatlanNaplokSzama);

                bw.Write(CiklusIdo);
                bw.Write(DatumIdo.ToBytes());

                bw.Write(FoglaltHelyekSzama);
                bw.Write(SzabadHelyekSzama);
                bw.Write(StatusBasePacket.ToBytes());

                bw.Flush();
                // GetBuffer returns the whole internal buffer, which can be longer than the bytes
                // written.
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The required length is computed from the current nested packet's sensor count, not
            // from the count stored in the data.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException($"A 'data' mérete túl kicsi. hossz: {data.Length}, szükséges hossz: {GetSizeFromBytes()}");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Reads go in the same order as ToBytes: three ushorts, a uint, the timestamp, and
                // two ushorts.
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);

                Packets.ReadFromReader(br, ref _ciklusIdo);
                // A fresh timestamp object is created and then read into, replacing the field's
                // previous instance.
                _datumIdo = new MicroDateTime();
                Packets.ReadFromReader(br, _datumIdo);

                Packets.ReadFromReader(br, ref _foglaltHelyekSzama);
                Packets.ReadFromReader(br, ref _szabadHelyekSzama);
                // Everything after the fixed 20-byte head is handed to the status base packet, so
                // the field order here must match ToBytes exactly.
                StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));
                // DTDatumIdo is derived from the decoded timestamp only after all reads succeed,
                // so both timestamp forms match the loaded data.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }

        #endregion
    }
}
