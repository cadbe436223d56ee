/*
 * Models the zone controller's base status. It holds header values, one MeroModulStatusPacket for
 * each of 64 module slots, the display state and analog value, a status query counter, and mode
 * flags derived from Mode. FromBytes fills it from its own binary layout, which database rows also
 * hold as hex text. RefreshFromFullStatusPacket fills it from a decoded full status reply plus a
 * MeroModulPacket of thresholds. Both paths end by deriving Error from bit 0x10 of DisplayState,
 * building ErrorString and recomputing the mode flags from Mode. FromBytes writes raw values into
 * backing fields, so those raise no change notifications.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Data;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class ZonaVezerloStatusBasePacket : AStatusBasePacket, ILog, IPacket
    {
        #region FIELDS

        public static int MM_COUNT = 64;

        /// <summary>
        /// MinSize is 20 + 64 * 12 = 788 bytes, the length FromBytes requires before it reads
        /// anything.
        /// </summary>
        public static int MinSize = 20 + MM_COUNT * 12;
        public static int Size = 20 + MM_COUNT * 12;

        private short _tempTCN75Avg;

        private ushort _dioIn;

        private ushort _dioOut;

        private ushort _mode;

        private byte _mmCount;

        /// <summary>
        /// Refresh, FromBytes and RefreshFromFullStatusPacket update the elements in place rather
        /// than replacing them.
        /// </summary>
        private MeroModulStatusPacket[] _mmStatus;
        /// <summary>
        /// Kijelző státusza
        /// </summary>
        private byte _displayState;

        /// <summary>
        /// DisplayAnalog is not part of the byte layout; only Refresh and
        /// RefreshFromFullStatusPacket set it.
        /// </summary>
        private ushort _displayAnalog;

        /// <summary>
        /// None of the three flags is serialized; _refreshMode derives them from Mode.
        /// </summary>
        private bool _isUzemenKivul;

        private bool _isTesztUzem;

        private bool _isMeroModulSzoftverfrissites;

        /// <summary>
        /// Written last in the byte layout, as an 8-byte value.
        /// </summary>
        private ulong _statuszLekerdezesSzama;

        #endregion

        #region PROPERTIES

        public short TempTCN75Avg
        {
            get
            {
                return this._tempTCN75Avg;
            }
            set
            {
                if (this._tempTCN75Avg != value)
                {
                    this._tempTCN75Avg = value;
                    this.OnPropertyChanged("TempTCN75Avg");
                }
            }
        }

        public ushort DioIn
        {
            get
            {
                return this._dioIn;
            }
            set
            {
                if (this._dioIn != value)
                {
                    this._dioIn = value;
                    this.OnPropertyChanged("DioIn");
                }
            }
        }

        public ushort DioOut
        {
            get
            {
                return this._dioOut;
            }
            set
            {
                if (this._dioOut != value)
                {
                    this._dioOut = value;
                    this.OnPropertyChanged("DioOut");
                }
            }
        }

        public ushort Mode
        {
            get
            {
                return this._mode;
            }
            set
            {
                if (this._mode != value)
                {
                    this._mode = value;
                    this.OnPropertyChanged("Mode");
                }
            }
        }

        public byte MMCount
        {
            get
            {
                return this._mmCount;
            }
            set
            {
                if (this._mmCount != value)
                {
                    this._mmCount = value;
                    this.OnPropertyChanged("MMCount");
                }
            }
        }

        public MeroModulStatusPacket[] MMStatus
        {
            get
            {
                return this._mmStatus;
            }
            set
            {
                if (this._mmStatus != value)
                {
                    this._mmStatus = value;
                    this.OnPropertyChanged("MMStatus");
                }
            }
        }

        public byte DisplayState
        {
            get
            {
                return this._displayState;
            }
            set
            {
                if (this._displayState != value)
                {
                    this._displayState = value;
                    this.OnPropertyChanged("DisplayState");
                }
            }
        }

        public ushort DisplayAnalog
        {
            get
            {
                return this._displayAnalog;
            }
            set
            {
                if (this._displayAnalog != value)
                {
                    this._displayAnalog = value;
                    this.OnPropertyChanged("DisplayAnalog");
                }
            }
        }

        public bool IsUzemenKivul
        {
            get
            {
                return this._isUzemenKivul;
            }
            set
            {
                if (this._isUzemenKivul != value)
                {
                    this._isUzemenKivul = value;
                    this.OnPropertyChanged("IsUzemenKivul");
                }
            }
        }

        public bool IsTesztUzem
        {
            get
            {
                return this._isTesztUzem;
            }
            set
            {
                if (this._isTesztUzem != value)
                {
                    this._isTesztUzem = value;
                    this.OnPropertyChanged("IsTesztUzem");
                }
            }
        }

        public bool IsMeroModulSzoftverfrissites
        {
            get
            {
                return this._isMeroModulSzoftverfrissites;
            }
            set
            {
                if (this._isMeroModulSzoftverfrissites != value)
                {
                    this._isMeroModulSzoftverfrissites = value;
                    this.OnPropertyChanged("IsMeroModulSzoftverfrissites");
                }
            }
        }

        public ulong StatuszLekerdezesSzama
        {
            get
            {
                return this._statuszLekerdezesSzama;
            }
            set
            {
                if (this._statuszLekerdezesSzama != value)
                {
                    this._statuszLekerdezesSzama = value;
                    this.OnPropertyChanged("StatuszLekerdezesSzama");
                }
            }
        }

        #endregion

        #region CTOR

        public ZonaVezerloStatusBasePacket()
        {
            // Every slot gets a MeroModulStatusPacket up front, because all later code refreshes
            // slots in place and dereferences them without null checks.
            this.MMStatus = new MeroModulStatusPacket[ZonaVezerloStatusBasePacket.MM_COUNT];
            for (int i = 0; i < this.MMStatus.Length; i++)
                this.MMStatus[i] = new MeroModulStatusPacket();
            this.Adat = new byte[0];
        }

        /// <summary>
        /// Copies Id and GyariSzam from the first min(listMM.Count, 64) records. The remaining
        /// slots keep their defaults, and extra records are dropped.
        /// </summary>
        public ZonaVezerloStatusBasePacket(List<DBMeroModul> listMM)
            : this()
        {
            int count = listMM.Count;
            if (ZonaVezerloStatusBasePacket.MM_COUNT < count)
                count = ZonaVezerloStatusBasePacket.MM_COUNT;
            for (int i = 0; i < count; i++)
            {
                this.MMStatus[i].Id = listMM[i].Id;
                this.MMStatus[i].GyariSzam = listMM[i].GyariSzam;
            }
        }

        public ZonaVezerloStatusBasePacket(DataRow dr)
            : this()
        {
            // ADAT_STRING holds the packet bytes as hex text. If it decodes to fewer than 788
            // bytes, FromBytes throws PacketException.
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion

        #region INTERFACE

        #region ILog

        public byte[] Adat { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Bit 0x02 takes precedence over bit 0x01: Mode 0x03 gives IsTesztUzem true and
        /// IsUzemenKivul false, while Mode 0x01 gives IsUzemenKivul true. Bit 0x04 is independent,
        /// so Mode 0x05 sets both IsUzemenKivul and IsMeroModulSzoftverfrissites.
        /// </summary>
        private void _refreshMode()
        {
            if ((this.Mode & 0x02) > 0)
            {
                this.IsTesztUzem = true;
                this.IsUzemenKivul = false;
            }
            else
            {
                this.IsTesztUzem = false;
                if ((this.Mode & 0x1) > 0)
                    this.IsUzemenKivul = true;
                else this.IsUzemenKivul = false;
            }
            if ((this.Mode & 0x4) > 0)
                this.IsMeroModulSzoftverfrissites = true;
            else this.IsMeroModulSzoftverfrissites = false;
        }

        public override void Refresh(AStatusBasePacket s)
        {
            // The cast throws InvalidCastException for other AStatusBasePacket types, and
            // a.MMStatus must have at least as many slots as this packet. Error and ErrorString
            // are copied as they stand, not recomputed.
            ZonaVezerloStatusBasePacket a = (ZonaVezerloStatusBasePacket)s;
            this.TempTCN75Avg = a.TempTCN75Avg;
            this.DioIn = a.DioIn;
            this.DioOut = a.DioOut;
            this.Mode = a.Mode;
            this.MMCount = a.MMCount;
            for (int i = 0; i < this.MMStatus.Length; i++)
            {
                this.MMStatus[i].Refresh(a.MMStatus[i]);
            }
            this.DisplayState = a.DisplayState;
            this.DisplayAnalog = a.DisplayAnalog;
            this.IsUzemenKivul = a.IsUzemenKivul;
            this.IsTesztUzem = a.IsTesztUzem;
            this.IsMeroModulSzoftverfrissites = a.IsMeroModulSzoftverfrissites;
            this.Error = a.Error;
            this.ErrorString = a.ErrorString;
            this.StatuszLekerdezesSzama = a.StatuszLekerdezesSzama;
        }

        public override AStatusBasePacket Copy()
        {
            // The fresh instance owns its 64 slot objects, so Refresh copies module values into
            // them instead of sharing this packet's slots.
            ZonaVezerloStatusBasePacket a = new ZonaVezerloStatusBasePacket();
            a.Refresh(this);
            return a;
        }

        /// <summary>
        /// sbp supplies the header and per-module values, and kiolvasott supplies the per-module
        /// thresholds; neither may be null. MMGlobalCounter, MMGlobalError and DisplaySzoftver from
        /// sbp are not carried over.
        /// </summary>
        public virtual void RefreshFromFullStatusPacket(ZonaVezerloFullStatusPacket sbp, MeroModulPacket kiolvasott)
        {
            this.TempTCN75Avg = sbp.TempTCN75Avg;
            this.DioIn = sbp.DioIn;
            this.DioOut = sbp.DioOut;
            this.Mode = sbp.Mode;
            this.MMCount = sbp.MMCount;
            // Only min(64, sbp.MMStatus.Length) slots are updated. RefreshFromStatus is called on
            // each slot right after that slot's Status is assigned.
            int index = this.MMStatus.Length;
            if (sbp.MMStatus.Length < index)
                index = sbp.MMStatus.Length;
            for (int i = 0; i < index; i++)
            {
                this.MMStatus[i].Status = sbp.MMStatus[i];
                this.MMStatus[i].RefreshFromStatus();
            }
            // The bound comes from MMAnalog alone, so sbp.MMSzoftver must be at least as long.
            // Thresholds are applied only at indexes inside kiolvasott's arrays, so a shorter
            // MeroModulPacket leaves the thresholds of later slots unchanged.
            index = this.MMStatus.Length;
            if (sbp.MMAnalog.Length < index)
                index = sbp.MMAnalog.Length;
            for (int i = 0; i < index; i++)
            {
                this.MMStatus[i].Analog = sbp.MMAnalog[i];
                this.MMStatus[i].Szoftver = sbp.MMSzoftver[i];
                if (kiolvasott.MMAnalogKuszobAlso.Length > i)
                    this.MMStatus[i].ZonaVezerloAnalogKuszobAlso = kiolvasott.MMAnalogKuszobAlso[i];
                if (kiolvasott.MMAnalogKuszob.Length > i)
                    this.MMStatus[i].ZonaVezerloAnalogKuszob = kiolvasott.MMAnalogKuszob[i];
            }
            this.DisplayState = sbp.DisplayState;
            this.DisplayAnalog = sbp.DisplayAnalog;
            // DisplayState must be assigned before this line because _getKijelzoHiba reads it.
            // Mode must be assigned before _refreshMode for the same reason.
            this.Error = this._getKijelzoHiba();
            this._setErrorString();
            this._refreshMode();
        }

        public override uint GetError()
        {
            return Error;
        }

        public virtual void FromDataRow(DataRow dr)
        {
        }

        /// <summary>
        /// Only bit 0x10 produces a message. The final Remove drops the last character of the line
        /// break that AppendLine added; with no error the text stays empty.
        /// </summary>
        private void _setErrorString()
        {
            StringBuilder sb = new StringBuilder();
            if ((this._error & 0x10) != 0)
                sb.AppendLine("Kijelző kommunikációs hiba!");
            this.ErrorString = sb.ToString();
            if (this.ErrorString.Length > 0)
                this.ErrorString = this.ErrorString.Remove(this.ErrorString.Length - 1);
        }

        #region IPacket Members

        public override int GetSize()
        {
            return ZonaVezerloStatusBasePacket.Size;
        }

        public override int GetSizeFromBytes()
        {
            return ZonaVezerloStatusBasePacket.MinSize;
        }

        /// <summary>
        /// Layout: TempTCN75Avg, DioIn, DioOut and Mode at 2 bytes each, MMCount at 1 byte, then
        /// each slot's ToBytes in index order, then DisplayState and the 8-byte
        /// StatuszLekerdezesSzama.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(memStream);

                writer.Write(TempTCN75Avg);
                writer.Write(DioIn);
                writer.Write(DioOut);
                writer.Write(Mode);
                writer.Write(MMCount);
                for (int i = 0; i < MMStatus.Length; i++)
                {
                    writer.Write(MMStatus[i].ToBytes());
                }
                writer.Write(DisplayState);
                writer.Write(StatuszLekerdezesSzama);

                writer.Flush();
                return memStream.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int minSize = this.GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(memStream);
                // Reads go by ref into the backing fields and skip the setters, so these values
                // raise no change notifications.
                Packets.ReadFromReader(reader, ref this._tempTCN75Avg);
                Packets.ReadFromReader(reader, ref this._dioIn);
                Packets.ReadFromReader(reader, ref this._dioOut);
                Packets.ReadFromReader(reader, ref this._mode);
                Packets.ReadFromReader(reader, ref this._mmCount);
                for (int i = 0; i < this.MMStatus.Length; i++)
                {
                    // Each slot decodes its own share of the stream in turn, so the byte length of
                    // a slot decides where DisplayState and the counter after it start.
                    Packets.ReadFromReader(reader, this.MMStatus[i]);
                }
                Packets.ReadFromReader(reader, ref this._displayState);
                Packets.ReadFromReader(reader, ref this._statuszLekerdezesSzama);

                // The error text and mode flags are derived only after every field is read,
                // because they depend on DisplayState and Mode.
                this._error = this._getKijelzoHiba();
                this._setErrorString();
                this._refreshMode();
            }
            // Adat keeps the caller's array itself rather than a copy.
            this.Adat = data;
        }

        #endregion

        #region PRIVATE FUNCTIONS

        /// <summary>
        /// Returns 0x10 when bit 4 of DisplayState is set and 0 otherwise: DisplayState 0x13 gives
        /// 0x10, and 0x03 gives 0.
        /// </summary>
        private uint _getKijelzoHiba()
        {
            return (this.DisplayState & 0x10u);
        }

        #endregion
    }
}
