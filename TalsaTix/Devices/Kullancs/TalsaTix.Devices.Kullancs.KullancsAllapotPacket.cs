/*
 * Holds a device status snapshot of indexes, counters, a timestamp, mode and temperature, plus a
 * nested DisplayKullancsStatusBasePacket for the rest of the status. ToBytes and FromBytes use the
 * same field order, with the nested packet's bytes last, so the two must be changed together.
 * Refresh copies another instance field by field through the notifying properties, and Copy builds
 * on it. RefreshFromStatus updates only part of the state from a StatusPacket.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class KullancsAllapotPacket : AAllapotPacket
    {
        #region Members

        #region ChangeableMembers

        /// <summary>
        /// FromBytes reads these backing fields directly through ref, so that path raises no
        /// property change notifications for them.
        /// </summary>
        private System.UInt16 _readIndex;
        private System.UInt16 _writeIndex;
        private System.UInt16 _szinkronizalatlanNaplokSzama;
        private System.UInt16 _ciklusIdo;
        private MicroDateTime _datumIdo;
        private System.SByte _homerseklet;
        private System.Byte _mode;
        private String _modeString;
        #endregion ChangeableMembers

        /// <summary>
        /// Byte count of this packet's own fields. GetSize and GetSizeFromBytes add it to the
        /// nested status packet's size.
        /// </summary>
        public const int BaseSize = 16;
        #endregion Members

        #region Properties

        #region ChangeableProperties
        public System.UInt16 ReadIndex { get { return _readIndex; } set { if (_readIndex != value) { _readIndex = value; OnPropertyChanged("ReadIndex"); } } }
        public System.UInt16 WriteIndex { get { return _writeIndex; } set { if (_writeIndex != value) { _writeIndex = value; OnPropertyChanged("WriteIndex"); } } }
        public System.UInt16 SzinkronizalatlanNaplokSzama { get { return _szinkronizalatlanNaplokSzama; } set { if (_szinkronizalatlanNaplokSzama != value) { _szinkronizalatlanNaplokSzama = value; OnPropertyChanged("SzinkronizalatlanNaplokSzama"); } } }
        public System.UInt16 CiklusIdo { get { return _ciklusIdo; } set { if (_ciklusIdo != value) { _ciklusIdo = value; OnPropertyChanged("CiklusIdo"); } } }
        /// <summary>
        /// Compares references rather than contents, so a different MicroDateTime instance with an
        /// equal value still raises DatumIdo.
        /// </summary>
        public MicroDateTime DatumIdo { get { return _datumIdo; } set { if ((object)_datumIdo != (object)value) { _datumIdo = value; OnPropertyChanged("DatumIdo"); } } }

        public System.SByte Homerseklet { get { return _homerseklet; } set { if (_homerseklet != value) { _homerseklet = value; OnPropertyChanged("Homerseklet"); } } }

        public System.Byte Mode { get { return _mode; } set { if (_mode != value) { _mode = value; OnPropertyChanged("Mode"); } } }

        public String ModeString { get { return _modeString; } set { if (_modeString != value) { _modeString = value; OnPropertyChanged("ModeString"); } } }

        #endregion ChangeableProperties

        #endregion Properties

        #region Constructors

        public KullancsAllapotPacket()
            : base()
        {
            // Every instance gets a DisplayKullancsStatusBasePacket here. RefreshFromStatus casts
            // to this concrete type and relies on it.
            this.StatusBasePacket = new DisplayKullancsStatusBasePacket();
            this._datumIdo = new MicroDateTime();
            // Keeps DTDatumIdo in step with the fresh timestamp. FromBytes and Refresh set it
            // again whenever DatumIdo changes.
            DTDatumIdo = _datumIdo.ToDateTime();
        }

        #endregion Constructors

        #region Methods

        #region Overrides

        public override void Refresh(AAllapotPacket a)
        {
            // The cast throws InvalidCastException if a different AAllapotPacket subtype is
            // passed.
            KullancsAllapotPacket k = (KullancsAllapotPacket)a;
            // Takes a Copy of the timestamp instead of holding the other packet's reference.
            this.DatumIdo = k.DatumIdo.Copy();
            this.DTDatumIdo = k.DTDatumIdo;
            this.ReadIndex = k.ReadIndex;
            this.WriteIndex = k.WriteIndex;
            this.SzinkronizalatlanNaplokSzama = k.SzinkronizalatlanNaplokSzama;
            this.CiklusIdo = k.CiklusIdo;
            this.Mode = k.Mode;
            this.ModeString = k.ModeString;
            this.Homerseklet = k.Homerseklet;
            this.StatusBasePacket.Refresh(k.StatusBasePacket);
        }


        public override AAllapotPacket Copy()
        {
            KullancsAllapotPacket a = new KullancsAllapotPacket();
            // The status base packet made by the constructor is filled through Refresh, so it is
            // not shared with this one.
            a.Refresh(this);
            return a;
        }

        public void RefreshFromStatus(StatusPacket ap)
        {
            // Only the indexes, mode and nested status are updated. Counters, cycle time,
            // timestamp, temperature and ModeString keep their values.
            ReadIndex = ap.ReadIndex;
            WriteIndex = ap.WriteIndex;
            Mode = ap.Mode;
            (StatusBasePacket as DisplayKullancsStatusBasePacket).RefreshFromStatusBase(ap.StatusBasePacket);
        }

        #endregion Overrides

        public override int GetSize()
        {
            return this.StatusBasePacket.GetSize() + BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            return this.StatusBasePacket.GetSizeFromBytes() + BaseSize;
        }

        public override byte[] ToBytes()
        {
            // The capacity is only a sizing hint. The write order below must match the read order
            // in FromBytes.
            using(MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(this._readIndex);
                writer.Write(this.WriteIndex);
                writer.Write(this.SzinkronizalatlanNaplokSzama);
                writer.Write(this.CiklusIdo);
                writer.Write(this.DatumIdo.ToBytes());
                writer.Write(this.Mode);
                writer.Write(this.Homerseklet);
                writer.Write(this.StatusBasePacket.ToBytes());

                writer.Flush();

                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            // The length is checked against GetSizeFromBytes, which uses the nested packet's
            // minimum size rather than its full size.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _readIndex);
                Packets.ReadFromReader(reader, ref _writeIndex);
                Packets.ReadFromReader(reader, ref _szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(reader, ref _ciklusIdo);
                Packets.ReadFromReader(reader, _datumIdo);
                Packets.ReadFromReader(reader, ref _mode);
                Packets.ReadFromReader(reader, ref _homerseklet);
                Packets.ReadFromReader(reader, this.StatusBasePacket);

                DTDatumIdo = _datumIdo.ToDateTime();


                // Mode 0 gives Normál. Bit 0x01 is tested before 0x02, so Mode 3 gives Online. A
                // value with neither bit set, such as 0x04, leaves ModeString as it was.
                if (Mode == 0x00)
                    ModeString = "Normál";
                else if ((Mode & 0x01) > 0)
                    ModeString = "Online";
                else if ((Mode & 0x02) > 0)
                    ModeString = "Hibernált";
            }
        }

        #endregion Methods
    }
}
