/*
 * Holds a zone controller state snapshot: ReadIndex, WriteIndex, SzinkronizalatlanNaplokSzama,
 * CiklusIdo, DatumIdo and three byte fields, plus a nested ZonaVezerloStatusBasePacket. The wire
 * form is a 19-byte header followed by the nested packet's bytes. ToBytes writes the header and
 * then appends StatusBasePacket.ToBytes; FromBytes reads the header and hands every remaining byte
 * to the nested packet. Constructors build the snapshot from a StatusExtendedPacket, a
 * BaseLogPacket or a database row. Setters call OnPropertyChanged only when the value differs, so
 * Refresh notifies just for the fields that actually changed.
 */
using System;
using TalsaTix.Communications;
using System.Data;
using System.IO;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.ZonaVezerlo
{
    /// <summary>
    /// Zóna vezérlő állapot csomag
    /// </summary>
    public class ZonaVezerloAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// The header fields come to 13 bytes: 2 + 2 + 2 for the ushorts, 4 for CiklusIdo and 3 for
        /// the byte fields. That leaves 6 bytes for DatumIdo.ToBytes. FromBytes gives the nested
        /// packet everything after byte 19, so the date block must stay 6 bytes long for the
        /// offsets to line up.
        /// </summary>
        public const int BaseSize = 19;

        private ushort _readIndex;
        private ushort _writeIndex;
        private ushort _szinkronizalatlanNaplokSzama;
        private uint _ciklusIdo;
        private MicroDateTime _datumIdo;
        private byte _foglaltHelyekSzama;
        private byte _szabadHelyekSzama; 
        private byte _hibasMeroModulokSzama; 


        public ZonaVezerloAllapotPacket()
        {
            this.StatusBasePacket = new ZonaVezerloStatusBasePacket();
            // Creates DatumIdo here because FromBytes fills this existing object instead of
            // assigning a new one.
            this._datumIdo = new MicroDateTime();
            this.DTDatumIdo = this._datumIdo.ToDateTime();
        }

        public ZonaVezerloAllapotPacket(StatusExtendedPacket sp)
        {
            // Only ReadIndex and WriteIndex come from the reply's StatusPacket. The other header
            // values stay 0 and the nested packet starts empty. Fields are set directly, so no
            // change notifications fire.
            this._datumIdo = new MicroDateTime();
            this.DTDatumIdo = this._datumIdo.ToDateTime();
            this._readIndex = sp.StatusPacket.ReadIndex;
            this._writeIndex = sp.StatusPacket.WriteIndex;
            this.StatusBasePacket = new ZonaVezerloStatusBasePacket();
        }

        /// <summary>
        /// Konstruktor DBLog-ból történő állapot lekérdezéshez
        /// </summary>
        public ZonaVezerloAllapotPacket(BaseLogPacket baseLogPacket)
        {
            // DatumIdo is rebuilt from the log's DateTime. ILog must be a
            // ZonaVezerloStatusBasePacket; otherwise the as cast yields null, and later GetSize,
            // ToBytes or Refresh calls through StatusBasePacket throw NullReferenceException. The
            // nested packet is the log's own object, not a copy.
            this.DTDatumIdo = baseLogPacket.DTDatumIdo;
            this.DatumIdo = new MicroDateTime(this.DTDatumIdo);
            this.StatusBasePacket = baseLogPacket.ILog as ZonaVezerloStatusBasePacket;
        }

        public ZonaVezerloAllapotPacket(DataRow dr)
        {
            // DateTime.Parse reads datum_ido using the current culture and throws FormatException
            // on text it cannot parse. The nested packet decodes the row's ADAT_STRING column.
            this.DTDatumIdo = DateTime.Parse(dr["datum_ido"].ToString());
            this.DatumIdo = new MicroDateTime(this.DTDatumIdo);
            this.StatusBasePacket = new ZonaVezerloStatusBasePacket(dr);
        }

        public ushort ReadIndex
        {
            get
            {
                return this._readIndex;
            }
            set
            {
                if (this._readIndex != value)
                {
                    this._readIndex = value;
                    this.OnPropertyChanged("ReadIndex");
                }
            }
        }

        public ushort WriteIndex
        {
            get
            {
                return this._writeIndex;
            }
            set
            {
                if (this._writeIndex != value)
                {
                    this._writeIndex = value;
                    this.OnPropertyChanged("WriteIndex");
                }
            }
        }

        public ushort SzinkronizalatlanNaplokSzama
        {
            get
            {
                return this._szinkronizalatlanNaplokSzama;
            }
            set
            {
                if (this._szinkronizalatlanNaplokSzama != value)
                {
                    this._szinkronizalatlanNaplokSzama = value;
                    this.OnPropertyChanged("SzinkronizalatlanNaplokSzama");
                }
            }
        }

        public uint CiklusIdo
        {
            get
            {
                return this._ciklusIdo;
            }
            set
            {
                if (this._ciklusIdo != value)
                {
                    this._ciklusIdo = value;
                    this.OnPropertyChanged("CiklusIdo");
                }
            }
        }

        public MicroDateTime DatumIdo
        {
            get
            {
                return this._datumIdo;
            }
            set
            {
                if (this._datumIdo != value)
                {
                    this._datumIdo = value;
                    this.OnPropertyChanged("DatumIdo");
                }
            }
        }

        public byte FoglaltHelyekSzama
        {
            get
            {
                return this._foglaltHelyekSzama;
            }
            set
            {
                if (this._foglaltHelyekSzama != value)
                {
                    this._foglaltHelyekSzama = value;
                    this.OnPropertyChanged("FoglaltHelyekSzama");
                }
            }
        }

        public byte SzabadHelyekSzama
        {
            get
            {
                return this._szabadHelyekSzama;
            }
            set
            {
                if (this._szabadHelyekSzama != value)
                {
                    this._szabadHelyekSzama = value;
                    this.OnPropertyChanged("SzabadHelyekSzama");
                }
            }
        }

        public byte HibasMeroModulokSzama
        {
            get
            {
                return this._hibasMeroModulokSzama;
            }
            set
            {
                if (this._hibasMeroModulokSzama != value)
                {
                    this._hibasMeroModulokSzama = value;
                    this.OnPropertyChanged("HibasMeroModulokSzama");
                }
            }
        }

        public override void Refresh(AAllapotPacket a)
        {
            // The cast throws InvalidCastException for any other AAllapotPacket type. Values go
            // through the setters, so only changed ones raise notifications. The nested packet is
            // refreshed in place, not replaced.
            ZonaVezerloAllapotPacket ap = (ZonaVezerloAllapotPacket)a;
            this.DatumIdo = ap.DatumIdo.Copy();
            this.DTDatumIdo = ap.DTDatumIdo;
            this.ReadIndex = ap.ReadIndex;
            this.WriteIndex = ap.WriteIndex;
            this.SzinkronizalatlanNaplokSzama = ap.SzinkronizalatlanNaplokSzama;
            this.CiklusIdo = ap.CiklusIdo;
            this.FoglaltHelyekSzama = ap.FoglaltHelyekSzama;
            this.SzabadHelyekSzama = ap.SzabadHelyekSzama;
            this.HibasMeroModulokSzama = ap.HibasMeroModulokSzama;
            this.StatusBasePacket.Refresh(ap.StatusBasePacket);
        }

        public override AAllapotPacket Copy()
        {
            // A default instance brings its own nested packet, so Refresh fills the copy's
            // StatusBasePacket rather than sharing this one's.
            ZonaVezerloAllapotPacket a = new ZonaVezerloAllapotPacket();
            a.Refresh(this);
            return a;
        }

        public override int GetSize()
        {
            // With the zone controller's nested packet, this is 788 + 19 = 807 bytes.
            return this.StatusBasePacket.GetSize() + ZonaVezerloAllapotPacket.BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            return this.StatusBasePacket.GetSizeFromBytes() + ZonaVezerloAllapotPacket.BaseSize;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(memStream);

                writer.Write(ReadIndex);
                writer.Write(WriteIndex);
                writer.Write(SzinkronizalatlanNaplokSzama);
                writer.Write(CiklusIdo);
                writer.Write(DatumIdo.ToBytes());
                writer.Write(FoglaltHelyekSzama);
                writer.Write(SzabadHelyekSzama);
                writer.Write(HibasMeroModulokSzama);
                writer.Write(StatusBasePacket.ToBytes());

                writer.Flush();
                return memStream.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum is the nested packet's minimum plus 19, for example 807 with a
            // ZonaVezerloStatusBasePacket. The message reports both the actual and the required
            // length.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException(string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(memStream);
                // Reads go by ref straight into the backing fields and skip the setters, so
                // FromBytes raises no change notifications for header values.
                Packets.ReadFromReader(reader, ref this._readIndex);
                Packets.ReadFromReader(reader, ref this._writeIndex);
                Packets.ReadFromReader(reader, ref this._szinkronizalatlanNaplokSzama);
                Packets.ReadFromReader(reader, ref this._ciklusIdo);
                // _datumIdo is passed without ref, so the reader can only fill the existing
                // object. This is why every constructor makes sure one exists.
                Packets.ReadFromReader(reader, this._datumIdo);
                Packets.ReadFromReader(reader, ref this._foglaltHelyekSzama);
                Packets.ReadFromReader(reader, ref this._szabadHelyekSzama);
                Packets.ReadFromReader(reader, ref this._hibasMeroModulokSzama);
                // For an 807-byte input this passes 788 bytes; any extra trailing bytes also go to
                // the nested packet.
                this.StatusBasePacket.FromBytes(reader.ReadBytes(data.Length - ZonaVezerloAllapotPacket.BaseSize));
                // DTDatumIdo is set from the decoded date only after all reads are done.
                this.DTDatumIdo = this._datumIdo.ToDateTime();
            }
        }

    }
}
