/*
 * Converts a GPS fix between a 10-byte device record and display-ready values. FromBytes splits
 * the flag byte into validity, direction and satellite fields, decodes each coordinate from three
 * fraction bytes plus a degree byte through FokPerc, and turns the raw knot speed into km/h.
 * ToBytes writes the stored flag byte, coordinate arrays and raw speed back out as they are. The
 * DataRow constructor goes the other way, rebuilding those raw fields from stored text so that
 * ToBytes can reproduce a record, while FromDataRow fills only the text and display properties.
 * Refresh and Copy move every field between instances, and the notifying properties raise a change
 * only when their value differs.
 */
using System;
using System.Data;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Kullancs
{
    /// <summary>
    /// Ten-byte GPS record: one flag byte, 4-byte latitude, 4-byte longitude, one raw speed byte.
    /// </summary>
    public class GPSPacket : EntityBase, IPacket
    {
        #region Constants
        /// <summary>
        /// One flag byte, two 4-byte coordinates and one speed byte give 10; FromBytes reads
        /// exactly these and ignores any later bytes.
        /// </summary>
        public const int Size = 10;
        /// <summary>
        /// Raw speed from the device is in knots; multiplying by this gives km/h.
        /// </summary>
        public const double KNOT_TO_KMH = 1.852;
        #endregion

        #region Private fields
        /// <summary>
        /// Bit 7 is validity, bit 6 latitude direction, bit 5 longitude direction, low 4 bits
        /// satellite count.
        /// </summary>
        private byte StatuszLatitudeTurnLongitudeTurnMuholdakSzama;

        /// <summary>
        /// Raw coordinate as sent by the device; ToBytes writes it unchanged, so it must stay
        /// exactly 4 bytes long for the record to keep its 10-byte layout.
        /// </summary>
        private byte[] Latitude;

        public byte SzelessegiFok;
        /// <summary>
        /// Fraction of a degree scaled by 600000 and held in three bytes, e.g. a quarter degree is
        /// 150000.
        /// </summary>
        public uint SzelessegiFokPerc;

        public byte LatitudeTurn;
        private string _latitudeTurnString;
        private string _szelesseg;

        private byte[] Longitude;

        public byte HosszusagiFok;
        public uint HosszusagiFokPerc;

        private string _hosszusag;
        public byte LongitudeTurn;
        private string _longitudeTurnString;

        private byte _muholdakSzama;

        /// <summary>
        /// Speed as carried in the record, in knots; _sebesseg below holds the km/h value shown to
        /// users.
        /// </summary>
        private byte _sebessegRaw;
        private byte _sebesseg;

        #region PROPERTY

        private Byte _statusz;
        private string _valos;
        private bool _isValos;

        /// <summary>
        /// Signed decimal degrees, negative when the direction bit is clear; only FromBytes and
        /// Refresh set these.
        /// </summary>
        private double _szelessegDouble;
        private double _hosszusagDouble;

        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// Numeric fields start at zero, so ToBytes on a new packet gives ten zero bytes; the turn
        /// strings get '-' placeholders until a record or row is loaded.
        /// </summary>
        public GPSPacket()
        {
            Latitude = new byte[4];
            Longitude = new byte[4];

            LatitudeTurnString = "-";
            LongitudeTurnString = "-";
            Szelesseg = "0";
            Hosszusag = "0";
            Valos = "Érvénytelen";
        }

        /// <summary>
        /// Every column is read as text; byte.Parse throws on non-numeric text or values above 255.
        /// Statusz, IsValos and the double coordinates are not set here and keep their defaults.
        /// </summary>
        public GPSPacket(DataRow dr)
            : this()
        {
            Valos = dr["GPS_VALOS"].ToString();
            LatitudeTurnString = dr["GPS_SZELESSEGI_IRANY"].ToString();
            Szelesseg = dr["GPS_SZELESSEG"].ToString();
            LongitudeTurnString = dr["GPS_HOSSZUSAGI_IRANY"].ToString();
            Hosszusag = dr["GPS_HOSSZUSAG"].ToString();
            MuholdakSzama = byte.Parse(dr["GPS_MUHOLDAK_SZAMA"].ToString());
            Sebesseg = byte.Parse(dr["GPS_SEBESSEG"].ToString());
            // Example: 37 km/h / 1.852 = 19.98, rounded to 20 knots, which FromBytes turns back
            // into 37 km/h.
            _sebessegRaw = (byte)Math.Round(Sebesseg / KNOT_TO_KMH);

            // Rebuilds the flag byte from row text; a satellite count above 15 would spill into
            // the direction and validity bits.
            StatuszLatitudeTurnLongitudeTurnMuholdakSzama = MuholdakSzama;
            // The comparison is case-insensitive; any text other than 'valós' leaves bit 7 clear.
            if (Valos.ToLower() == "valós")
                StatuszLatitudeTurnLongitudeTurnMuholdakSzama |= Convert.ToByte(1 << 7);
            // 'é' and 'k' are the lower-case forms of the 'É' and 'K' that FromBytes writes, so a
            // decoded packet stored as text sets the same bits again.
            if (LatitudeTurnString.ToLower() == "é")
                StatuszLatitudeTurnLongitudeTurnMuholdakSzama |= Convert.ToByte(1 << 6);
            if (LongitudeTurnString.ToLower() == "k")
                StatuszLatitudeTurnLongitudeTurnMuholdakSzama |= Convert.ToByte(1 << 5);
            // These keep the masked bit value (0x40 or 0x20), not the 0 or 1 that FromBytes
            // stores.
            LatitudeTurn = (byte)(StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x40);
            LongitudeTurn = (byte)(StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x20);

            // The coordinate text may omit the '.'; a missing fraction counts as zero.
            string[] tmp = Szelesseg.Split('.');
            SzelessegiFok = byte.Parse(tmp[0]);
            // Example: '47.5' gives degree 47 and Round(0.5 × 600000) = 300000; on a little-endian
            // machine BitConverter yields E0 93 04 00, and the degree byte then replaces the 00.
            SzelessegiFokPerc = (uint)Math.Round(double.Parse("0." + (tmp.Length > 1 ? tmp[1] : "0"), System.Globalization.CultureInfo.InvariantCulture) * 600000);
            Latitude = BitConverter.GetBytes(SzelessegiFokPerc);
            // The highest byte of the 4-byte value holds whole degrees; the lower three bytes hold
            // the fraction.
            Latitude[3] = SzelessegiFok;

            tmp = Hosszusag.Split('.');
            HosszusagiFok = byte.Parse(tmp[0]);
            // Same encoding as latitude, e.g. '19.25' gives degree 19 and fraction 150000.
            HosszusagiFokPerc = (uint)Math.Round(double.Parse("0." + (tmp.Length > 1 ? tmp[1] : "0"), System.Globalization.CultureInfo.InvariantCulture) * 600000);
            Longitude = BitConverter.GetBytes(HosszusagiFokPerc);
            Longitude[3] = HosszusagiFok;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Turns degrees plus a fraction scaled by 600000 into a decimal number, e.g. fok 47,
        /// fokperc 300000 gives 47.5.
        /// </summary>
        private static double FokPerc(byte fok, uint fokperc)
        {
            // Formatting, splitting and parsing use the invariant culture.
            string perc = ((float)fokperc / 600000).ToString("0.00000000", System.Globalization.CultureInfo.InvariantCulture);

            // Example: 300000 / 600000 formats as '0.50000000'; the digits after the point are
            // joined to the degree as '47.50000000', which parses to 47.5.
            return double.Parse(string.Format("{0}.{1}", fok.ToString(), perc.Split('.')[1]), System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion

        #region Public properties

        public byte Sebesseg
        {
            get
            {
                return _sebesseg;
            }
            set
            {
                // FromBytes writes _sebesseg directly, so decoding a record does not raise this
                // notification.
                if (_sebesseg != value)
                {
                    _sebesseg = value;
                    OnPropertyChanged("Sebesseg");
                }
            }
        }

        #region PROPERTY


        public Byte Statusz
        {
            get { return _statusz; }
            set
            {
                if (_statusz != value)
                {
                    _statusz = value;
                    OnPropertyChanged("Statusz");
                }
            }
        }

        public string Valos
        {
            get { return _valos; }
            set
            {
                if (_valos != value)
                {
                    _valos = value;
                    OnPropertyChanged("Valos");
                }
            }
        }

        public bool IsValos
        {
            get { return _isValos; }
            set
            {
                if (_isValos != value)
                {
                    _isValos = value;
                    OnPropertyChanged("IsValos");
                }
            }
        }

        public string LatitudeTurnString
        {
            get { return _latitudeTurnString; }
            set
            {
                if (_latitudeTurnString != value)
                {
                    _latitudeTurnString = value;
                    OnPropertyChanged("LatitudeTurnString");
                }
            }
        }

        public string Szelesseg
        {
            get { return _szelesseg; }
            set
            {
                if (_szelesseg != value)
                {
                    _szelesseg = value;
                    OnPropertyChanged("Szelesseg");
                }
            }
        }


        public string Hosszusag
        {
            get { return _hosszusag; }
            set
            {
                if (_hosszusag != value)
                {
                    _hosszusag = value;
                    OnPropertyChanged("Hosszusag");
                }
            }
        }

        public string LongitudeTurnString
        {
            get { return _longitudeTurnString; }
            set
            {
                if (_longitudeTurnString != value)
                {
                    _longitudeTurnString = value;
                    OnPropertyChanged("LongitudeTurnString");
                }
            }
        }

        public byte MuholdakSzama
        {
            get { return _muholdakSzama; }
            set
            {
                if (_muholdakSzama != value)
                {
                    _muholdakSzama = value;
                    OnPropertyChanged("MuholdakSzama");
                }
            }
        }

        /// <summary>
        /// Unlike the properties above, the decimal coordinates raise no change notification.
        /// </summary>
        public double SzelessegDouble
        {
            get { return _szelessegDouble; }
            set { _szelessegDouble = value; }
        }

        public double HosszusagDouble
        {
            get { return _hosszusagDouble; }
            set { _hosszusagDouble = value; }
        }

        #endregion

        #endregion

        #region Override methods

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}, ", Valos);
            // Casting the 0/1 turn bytes to char prints control characters, not letters.
            sb.AppendFormat("{0}, {1}:, ", (char)LatitudeTurn, (char)LongitudeTurn);
            sb.AppendFormat("{0}, {1}, ", Szelesseg, Hosszusag);
            sb.AppendFormat("Sat: {0}, ", MuholdakSzama);
            sb.AppendFormat("V: {0}", Sebesseg);
            return sb.ToString();
        }

        /// <summary>
        /// Uses the text direction fields, which both FromBytes and the DataRow constructor fill,
        /// giving output such as 'É: 47.5'.
        /// </summary>
        public string ToStringWithTurns()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}, ", Valos);
            sb.AppendFormat("{0}: {1}, ", LatitudeTurnString, Szelesseg);
            sb.AppendFormat("{0}: {1}, ", LongitudeTurnString, Hosszusag);
            sb.AppendFormat("Sat: {0}, ", MuholdakSzama);
            sb.AppendFormat("V: {0}", Sebesseg);
            return sb.ToString();
        }

        /// <summary>
        /// Seven semicolon-separated fields in the order validity, latitude direction, latitude,
        /// longitude direction, longitude, satellites, speed, with no trailing separator.
        /// </summary>
        public string ToStringCsv()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0};", Valos);
            sb.AppendFormat("{0};", LatitudeTurnString);
            sb.AppendFormat("{0};", Szelesseg);
            sb.AppendFormat("{0};", LongitudeTurnString);
            sb.AppendFormat("{0};", Hosszusag);
            sb.AppendFormat("{0};", MuholdakSzama);
            sb.AppendFormat("{0}", Sebesseg);
            return sb.ToString();
        }

        public string ToStringKoordinata()
        {
            return string.Format("{0}, {1}", Szelesseg, Hosszusag);
        }

        //GPS adatok frissítése
        public void Refresh(GPSPacket gps)
        {
            // Raw fields are copied first, then the display values, through setters that notify
            // only for values that differ. The Latitude and Longitude arrays are assigned by
            // reference, so after this call both packets hold the same arrays.
            this.StatuszLatitudeTurnLongitudeTurnMuholdakSzama = gps.StatuszLatitudeTurnLongitudeTurnMuholdakSzama;
            this.Latitude = gps.Latitude;
            this.Longitude = gps.Longitude;
            this._sebessegRaw = gps._sebessegRaw;
            this.Sebesseg = gps.Sebesseg;

            this.Statusz = gps.Statusz;
            this.Valos = gps.Valos;
            this.IsValos = gps.IsValos;
            this.SzelessegiFok = gps.SzelessegiFok;
            this.SzelessegiFokPerc = gps.SzelessegiFokPerc;
            this.LatitudeTurn = gps.LatitudeTurn;
            this.LatitudeTurnString = gps.LatitudeTurnString;
            this.Szelesseg = gps.Szelesseg;
            this.HosszusagiFok = gps.HosszusagiFok;
            this.HosszusagiFokPerc = gps.HosszusagiFokPerc;
            this.Hosszusag = gps.Hosszusag;
            this.LongitudeTurn = gps.LongitudeTurn;
            this.LongitudeTurnString = gps.LongitudeTurnString;
            this.MuholdakSzama = gps.MuholdakSzama;
            this.SzelessegDouble = gps.SzelessegDouble;
            this.HosszusagDouble = gps.HosszusagDouble;
        }  
        
        //Csak másolunk
        public GPSPacket Copy()
        {
            // The fresh instance starts from constructor defaults, and Refresh then overwrites
            // every field declared in this class, so none of those defaults survive.
            GPSPacket newGPS = new GPSPacket();
            newGPS.Refresh(this);
            return newGPS;
        }

        /// <summary>
        /// Only the display properties change here; the flag byte, coordinate arrays, raw speed and
        /// double coordinates keep their earlier values, so ToBytes still writes the previous
        /// record.
        /// </summary>
        public void FromDataRow(DataRow dr)
        {
            // Here GPS_VALOS must be numeric, unlike the DataRow constructor, which compares it
            // with text.
            Statusz = byte.Parse(dr["GPS_VALOS"].ToString());
            // Any non-zero number in the column counts as valid.
            Valos = (Statusz > 0) ? "Valós" : "Érvénytelen";
            LatitudeTurnString = dr["GPS_SZELESSEGI_IRANY"].ToString();
            Szelesseg = dr["GPS_SZELESSEG"].ToString();
            LongitudeTurnString = dr["GPS_HOSSZUSAGI_IRANY"].ToString();
            Hosszusag = dr["GPS_HOSSZUSAG"].ToString();
            MuholdakSzama = byte.Parse(dr["GPS_MUHOLDAK_SZAMA"].ToString());
            Sebesseg = byte.Parse(dr["GPS_SEBESSEG"].ToString());
        }
        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// The stored raw fields are written without being recomputed from the properties, so
        /// property edits made after decoding do not change the output.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                bw.Write(StatuszLatitudeTurnLongitudeTurnMuholdakSzama);
                bw.Write(Latitude);
                bw.Write(Longitude);
                bw.Write(_sebessegRaw);

                bw.Flush();

                // Capacity equals Size, so the returned buffer is exactly the 10 bytes written.
                return buffer.GetBuffer();
            }
        }

        /// <summary>
        /// Fields are read in wire order, flag byte, latitude, longitude and speed, and every
        /// derived field is recomputed from them.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream buffer = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(buffer);

                Packets.ReadFromReader(br, ref StatuszLatitudeTurnLongitudeTurnMuholdakSzama);
                // Statusz, the turn bytes and IsValos are normalised to 0 or 1 from the flag bits.
                Statusz = ((StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x80) > 0) ? (byte)1 : (byte)0;
                Valos = (Statusz > 0) ? "Érvényes" : "Érvénytelen";
                IsValos = (Statusz > 0);
                LatitudeTurn = ((StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x40) > 0) ? (byte)1 : (byte)0;
                LatitudeTurnString = (LatitudeTurn > 0) ? "É" : "D";
                LongitudeTurn = ((StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x20) > 0) ? (byte)1 : (byte)0;
                LongitudeTurnString = (LongitudeTurn > 0) ? "K" : "Ny";
                // The mask keeps only 4 bits, so at most 15 satellites can be reported.
                MuholdakSzama = (byte)(StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x0F);

                // Example: bytes E0 93 04 2F give degree 0x2F = 47 and fraction 0x0493E0 = 300000,
                // which FokPerc turns into 47.5.
                Packets.ReadFromReader(br, ref Latitude);
                SzelessegiFok = Latitude[3];
                byte[] tmp = new byte[4];
                // Only the low three bytes form the fraction; the fourth byte, the degrees, is
                // left as zero in tmp.
                Buffer.BlockCopy(Latitude, 0, tmp, 0, 3);
                SzelessegiFokPerc = BitConverter.ToUInt32(tmp, 0);
                SzelessegDouble = GPSPacket.FokPerc(SzelessegiFok, SzelessegiFokPerc);
                // The text form always uses '.' so it reads the same whatever the culture's
                // separator is.
                Szelesseg = SzelessegDouble.ToString().Replace(",", ".");
                // The sign is applied only to the double; Szelesseg keeps the unsigned value and
                // the direction is held separately.
                if (LatitudeTurn == 0)
                    SzelessegDouble *= -1;

                // Decoded the same way as latitude, with the longitude direction bit deciding the
                // sign of HosszusagDouble.
                Packets.ReadFromReader(br, ref Longitude);
                HosszusagiFok = Longitude[3];
                tmp = new byte[4];
                Buffer.BlockCopy(Longitude, 0, tmp, 0, 3);
                HosszusagiFokPerc = BitConverter.ToUInt32(tmp, 0);
                HosszusagDouble = GPSPacket.FokPerc(HosszusagiFok, HosszusagiFokPerc);
                Hosszusag = HosszusagDouble.ToString().Replace(",", ".");
                if (LongitudeTurn == 0)
                    HosszusagDouble *= -1;

                Packets.ReadFromReader(br, ref _sebessegRaw);
                // Example: 20 knots × 1.852 = 37.04, truncated to 37 km/h; anything above 137
                // knots overflows the byte.
                _sebesseg = (byte)((double)_sebessegRaw * KNOT_TO_KMH);
            }
        }

        #endregion
    }
}
