/*
 * Holds a 23-byte status block and moves its values between three sources: raw bytes through
 * FromBytes, another instance through Refresh and Copy, and a LogEventStatusGSMAtjelzo through
 * RefreshFromFullStatusPacket. ToBytes writes the same layout that FromBytes reads. Property
 * setters raise change notifications for their own property and for the read-only views built from
 * it. These views are the error flags and error text from the error word, a seven-line connection
 * summary from GSMStatusz and GSMSocketReady, and binary strings from Allapot and Riasztas.
 * FromBytes fills the backing fields directly, so listeners only hear about new values when they
 * are pushed through the setters, for example by Refresh.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace TalsaTix.Devices.GsmAtjelzo
{
    /// <summary>
    /// With DataContract, the data contract serializer includes only members marked DataMember.
    /// MaxFileSzam carries no such mark, so it is left out of that form, while ToBytes still writes
    /// it.
    /// </summary>
    [DataContract()]
    public class GsmAtjelzoDisplayStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// Wire size: Allapot 4, Error 4, Riasztas 4, three single bytes 3, Tapfeszultseg 4,
        /// MaxFileSzam 4, giving 23.
        /// </summary>
        public const int BaseSize = 23;

        /// <summary>
        /// The declaration order here is not the wire order; the byte layout is fixed by ToBytes
        /// and FromBytes alone. Tapfeszultseg is the only signed field and travels as a 4-byte
        /// signed integer.
        /// </summary>
        private byte _gsmStatusz;
        private uint _riasztas;
        private byte _gsmTereroSzazalek;
        private uint _allapot;
        private byte _gsmSocketReady;
        private int _tapfeszultseg;
        private UInt32 _maxFileSzam;

        /// <summary>
        /// All fields start at zero, so a fresh block reports no error, GSM level 0 and every
        /// connection flag false.
        /// </summary>
        public GsmAtjelzoDisplayStatusBasePacket()
            : base()
        {

        }

        /// <summary>
        /// Builds a status block from a status log event; MaxFileSzam is not set this way and stays
        /// 0.
        /// </summary>
        public GsmAtjelzoDisplayStatusBasePacket(LogEventStatusGSMAtjelzo pfsp)
            : this()
        {
            RefreshFromFullStatusPacket(pfsp);
        }

        /// <summary>
        /// Backed by the inherited _error field, which FromBytes also fills directly without going
        /// through this setter.
        /// </summary>
        public override uint Error
        {
            get { return _error; }
            set
            {
                if (this._error != value)
                {
                    this._error = value;
                    // The derived error properties are computed from _error, so each is notified
                    // whenever it changes.
                    OnPropertyChanged("Error");
                    OnPropertyChanged("ErrorString");
                    OnPropertyChanged("IsError");
                    OnPropertyChanged("IsRTCHiba");
                    OnPropertyChanged("IsFlashHiba");
                }
            }
        }

        /// <summary>
        /// One line per set error bit; with no known bit set, the result is empty.
        /// </summary>
        public override string ErrorString
        {
            get
            {
                MyStringBuilder errors = new MyStringBuilder();
                // Built fresh on each read, in a fixed order with RTC before Flash; Error = 3
                // gives both lines.
                if (IsRTCHiba) { errors.AppendLine("RTC hiba"); }
                if (IsFlashHiba) { errors.AppendLine("Flash hiba"); }
                return errors.ToString();
            }
        }

        public override bool IsError
        {
            // True for any nonzero error word, including bits other than 0 and 1. For example,
            // Error = 4 gives IsError true while ErrorString is empty.
            get { return Error > 0 ? true : false; }
        }

        public bool IsRTCHiba
        {
            // Bit 0 of the error word.
            get { return ((_error & 0x00000001) != 0); }
        }

        public bool IsFlashHiba
        {
            // Bit 1 of the error word.
            get { return ((_error & 0x00000002) != 0); }
        }

        /// <summary>
        /// Constant true; since it can never change, no setter raises a notification for it.
        /// </summary>
        public bool IsTap
        {
            get { return true; }
        }

        [DataMember()]
        public byte GSMStatusz
        {
            get { return _gsmStatusz; }
            set
            {
                if (this._gsmStatusz != value)
                {
                    this._gsmStatusz = value;
                    OnPropertyChanged("GSMStatusz");
                    // GSMStatusz is a stepwise level, so every level flag and the summary text are
                    // raised along with it.
                    OnPropertyChanged("IsGSMTap");
                    OnPropertyChanged("IsGSMSorosPortiKommunikacio");
                    OnPropertyChanged("IsGSMPinKodOk");
                    OnPropertyChanged("IsGSMKapcsolat");
                    OnPropertyChanged("IsGSMSMSFogadas");
                    OnPropertyChanged("IsGPRSKapcsolat");
                    OnPropertyChanged("IsGSMSzerverKommunikacio");
                    OnPropertyChanged("GSMStatuszString");
                }
            }
        }

        /// <summary>
        /// Each flag holds for its level and all higher ones; for example, level 4 gives power,
        /// serial, PIN and network but no SMS or GPRS.
        /// </summary>
        public bool IsGSMTap { get { return GSMStatusz > 0; } }
        public bool IsGSMSorosPortiKommunikacio { get { return GSMStatusz > 1; } }
        public bool IsGSMPinKodOk { get { return GSMStatusz > 2; } }
        public bool IsGSMKapcsolat { get { return GSMStatusz > 3; } }
        public bool IsGSMSMSFogadas { get { return GSMStatusz > 4; } }
        public bool IsGPRSKapcsolat { get { return GSMStatusz > 5; } }
        /// <summary>
        /// Depends on GSMSocketReady, not on the level.
        /// </summary>
        public bool IsGSMSzerverKommunikacio { get { return GSMSocketReady > 0; } }

        /// <summary>
        /// Always yields seven lines in a fixed order, one per flag, each in either its positive or
        /// its negative wording. For example, GSMStatusz = 3 with GSMSocketReady = 0 gives power,
        /// serial and PIN positive, and network, SMS, GPRS and server negative.
        /// </summary>
        public string GSMStatuszString
        {
            get
            {
                MyStringBuilder sb = new MyStringBuilder();

                if (IsGSMTap) { sb.AppendLine("Van gsm táp"); } else { sb.AppendLine("Nincs gsm táp"); }
                if (IsGSMSorosPortiKommunikacio) { sb.AppendLine("Van gsm soros porti kommunikáció"); } else { sb.AppendLine("Nincs gsm soros porti kommunikáció"); }
                if (IsGSMPinKodOk) { sb.AppendLine("GSM PIN kód rendben"); } else { sb.AppendLine("GSM PIN kód nem megfelelő"); }
                if (IsGSMKapcsolat) { sb.AppendLine("GSM hálózatra felcsatlakozott"); } else { sb.AppendLine("GSM hálózatra nincs felcsatlakozva"); }
                if (IsGSMSMSFogadas) { sb.AppendLine("SMS fogadásra képes"); } else { sb.AppendLine("SMS fogadásra nem képes"); }
                if (IsGPRSKapcsolat) { sb.AppendLine("Van GPRS kapcsolat"); } else { sb.AppendLine("Nincs GPRS kapcsolat"); }
                if (IsGSMSzerverKommunikacio) { sb.AppendLine("Van kommunikáció a szerverrel"); } else { sb.AppendLine("Nincs kommunikáció a szerverrel"); }
                return sb.ToString();
            }
        }

        [DataMember()]
        public byte GSMTereroSzazalek
        {
            get { return _gsmTereroSzazalek; }
            set
            {
                if (this._gsmTereroSzazalek != value)
                {
                    this._gsmTereroSzazalek = value;
                    OnPropertyChanged("GSMTereroSzazalek");
                }
            }
        }

        /// <summary>
        /// Any nonzero value counts as server communication. It is independent of GSMStatusz, so
        /// that flag can be true even at level 0.
        /// </summary>
        [DataMember()]
        public byte GSMSocketReady
        {
            get { return _gsmSocketReady; }
            set
            {
                if (this._gsmSocketReady != value)
                {
                    this._gsmSocketReady = value;
                    OnPropertyChanged("GSMSocketReady");
                    OnPropertyChanged("IsGSMSzerverKommunikacio");
                    OnPropertyChanged("GSMStatuszString");
                }
            }
        }

        [DataMember()]
        public int Tapfeszultseg
        {
            get { return _tapfeszultseg; }
            set
            {
                if (this._tapfeszultseg != value)
                {
                    this._tapfeszultseg = value;
                    OnPropertyChanged("Tapfeszultseg");
                }
            }
        }

        [DataMember()]
        public UInt32 Riasztas
        {
            get { return _riasztas; }
            set
            {
                if (this._riasztas != value)
                {
                    this._riasztas = value;
                    OnPropertyChanged("Riasztas");
                }
                // Raised even when the value is unchanged, so a Refresh always updates the
                // bit-string display.
                OnPropertyChanged("RiasztasBitString");
            }
        }

        /// <summary>
        /// Padded to at least 9 digits; wider values are not cut. For example, 5 gives "000000101".
        /// </summary>
        public string RiasztasBitString { get { return Convert.ToString(_riasztas, 2).PadLeft(9, '0'); } }

        [DataMember()]
        public UInt32 Allapot
        {
            get { return _allapot; }
            set
            {
                if (this._allapot != value)
                {
                    this._allapot = value;
                    OnPropertyChanged("Allapot");
                }
                // Raised even when the value is unchanged, as with Riasztas.
                OnPropertyChanged("AllapotBitString");
            }
        }

        /// <summary>
        /// Padded to at least 8 digits, so 3 gives "00000011".
        /// </summary>
        public string AllapotBitString { get { return Convert.ToString(_allapot, 2).PadLeft(8, '0'); } }

        public UInt32 MaxFileSzam
        {
            get { return _maxFileSzam; }
            set
            {
                if (this._maxFileSzam != value)
                {
                    this._maxFileSzam = value;
                    OnPropertyChanged("MaxFileSzam");
                }
            }
        }

        /// <summary>
        /// Copies only from a GsmAtjelzoDisplayStatusBasePacket; null or any other type leaves this
        /// instance unchanged. Values go through the setters, so each changed property notifies,
        /// and Allapot and Riasztas raise their bit-string notifications even when unchanged.
        /// Unlike RefreshFromFullStatusPacket, this also copies MaxFileSzam.
        /// </summary>
        public override void Refresh(AStatusBasePacket s)
        {
            GsmAtjelzoDisplayStatusBasePacket sbp = s as GsmAtjelzoDisplayStatusBasePacket;
            if (sbp != null)
            {
                Allapot = sbp.Allapot;
                Error = sbp.Error;
                Riasztas = sbp.Riasztas;
                GSMStatusz = sbp.GSMStatusz;
                GSMTereroSzazalek = sbp.GSMTereroSzazalek;
                GSMSocketReady = sbp.GSMSocketReady;
                Tapfeszultseg = sbp.Tapfeszultseg;
                MaxFileSzam = sbp.MaxFileSzam;
            }
        }

        public override AStatusBasePacket Copy()
        {
            // Starts from a zeroed instance and fills it through Refresh. A property added to the
            // class must also be added to Refresh, or every copy will leave it at zero.
            GsmAtjelzoDisplayStatusBasePacket ret = new GsmAtjelzoDisplayStatusBasePacket();
            ret.Refresh(this);

            return ret;
        }

        /// <summary>
        /// MaxFileSzam is not touched, so on an existing instance it keeps its previous value.
        /// Passing null throws NullReferenceException at the first member access.
        /// </summary>
        public void RefreshFromFullStatusPacket(LogEventStatusGSMAtjelzo l)
        {
            Allapot = l.Allapot;
            // The log event's byte-sized fields widen into the 32-bit properties here.
            Error = l.Hiba;
            Riasztas = l.Riasztas;
            GSMStatusz = l.GSMStatusz;
            GSMTereroSzazalek = l.GSMTereroSzazalek;
            GSMSocketReady = l.GSMSocketReady;
            Tapfeszultseg = l.Tapfeszultseg;
        }

        public override uint GetError()
        {
            // Same value as Error, for callers holding only the base type.
            return Error;
        }

        public override int GetSize()
        {
            // Fixed at 23 whatever the content. GsmAtjelzoAllapotPacket adds its own 24-byte
            // header to this to get 47.
            return BaseSize;
        }
        public override int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public override byte[] ToBytes()
        {
            // The stream starts with a capacity of exactly GetSize(), and the fields below total
            // 23 bytes, so GetBuffer returns a 23-byte array. A field added here needs BaseSize
            // raised to match; otherwise the buffer grows and GetBuffer can return trailing unused
            // bytes. BinaryWriter writes the multi-byte values little-endian.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // Write order defines the 23-byte layout and must match FromBytes.
                writer.Write(Allapot);
                writer.Write(Error);
                writer.Write(Riasztas);
                writer.Write(GSMStatusz);
                writer.Write(GSMTereroSzazalek);
                writer.Write(GSMSocketReady);
                writer.Write(Tapfeszultseg);
                writer.Write(MaxFileSzam);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Null gives ArgumentNullException and fewer than 23 bytes gives PacketException, both
            // before any field changes. Only the first 23 bytes are read, so longer input, such as
            // the remainder handed over by GsmAtjelzoAllapotPacket.FromBytes, has its extra bytes
            // ignored.
            int minSize = GetSizeFromBytes();
            if (data == null) { throw new ArgumentNullException("A 'data' értéke null."); }
            if (data.Length < minSize) { throw new PacketException("A 'data' mérete túl kicsi."); }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // Reads in the same order ToBytes writes: Allapot, error word, Riasztas, the three
                // single bytes, Tapfeszultseg, MaxFileSzam. Swapping any two shifts every field
                // after them.
                Packets.ReadFromReader(reader, ref _allapot);
                Packets.ReadFromReader(reader, ref _error);
                Packets.ReadFromReader(reader, ref _riasztas);
                Packets.ReadFromReader(reader, ref _gsmStatusz);
                Packets.ReadFromReader(reader, ref _gsmTereroSzazalek);
                Packets.ReadFromReader(reader, ref _gsmSocketReady);
                Packets.ReadFromReader(reader, ref _tapfeszultseg);
                // The backing fields are read directly, so no property change notifications fire
                // after a read.
                Packets.ReadFromReader(reader, ref _maxFileSzam);
            }
        }
    }
}
