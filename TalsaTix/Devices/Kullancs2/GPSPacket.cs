/*
 * Holds one GPS fix both as a 10-byte wire form and as display strings, and converts between the
 * two. FromBytes unpacks a flag byte (valid, north, east, satellite count), two 4-byte coordinates
 * and a speed byte into the string and number properties. The DataRow constructor goes the other
 * way: it rebuilds the packed byte and coordinate arrays from text columns so that ToBytes can
 * send them. Each coordinate keeps whole degrees in its top byte and the fraction of a degree, in
 * 600000ths, in its lower three bytes. Refresh and Copy move every field from one packet to
 * another, and the property setters raise change notifications.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;
using System.Text;
using System.Data;


namespace TalsaTix.Devices.Kullancs2
{
    public class GPSPacket : EntityBase, IPacket
    {
        #region Construct

        /// <summary>
        /// Defaults describe an invalid fix at 0, 0 with unknown directions. The two zeroed 4-byte
        /// arrays are what ToBytes writes if nothing else sets them.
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
        /// Szelesseg and Hosszusag must contain a '.' followed by a fractional part, because
        /// split[1] is read without a check; "47" alone throws, and the degree part must fit in a
        /// byte. Here GPS_VALOS is text compared with "valós", whereas FromDataRow parses it as a
        /// number.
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

            // The satellite count fills the low bits and the flags are ORed in above it. FromBytes
            // reads the count back from the low four bits only, so only counts from 0 to 15 come
            // back unchanged.
            StatuszLatitudeTurnLongitudeTurnMuholdakSzama = MuholdakSzama; 
            
            if (Valos.ToLower() == "valós")
                StatuszLatitudeTurnLongitudeTurnMuholdakSzama |= 0x80;

            if (LatitudeTurnString.ToLower() == "é")
                StatuszLatitudeTurnLongitudeTurnMuholdakSzama |= 0x40;

            if (LongitudeTurnString.ToLower() == "k")
                StatuszLatitudeTurnLongitudeTurnMuholdakSzama |= 0x20;

            // These hold the raw masked bits, 0x40 or 0 and 0x20 or 0, while FromBytes stores 1 or
            // 0.
            LatitudeTurn = (byte)(StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x40);
            LongitudeTurn = (byte)(StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x20);

            string[] split;


            split = Szelesseg.Split('.');
            SzelessegiFok = byte.Parse(split[0]);
            // The fractional part is scaled by 600000, so "47.5" gives 0.5 * 600000 = 300000,
            // the same as "47.50".
            SzelessegiFokPerc = (uint)Math.Round(double.Parse("0." + split[1], System.Globalization.CultureInfo.InvariantCulture) * 600000);
            // Example for 47.5: 300000 is 0x0493E0, so on a little-endian machine the array is E0
            // 93 04 00, and the next line puts 47 in the top byte. The fraction part stays at or
            // below 600000, which fits in the lower three bytes.
            Latitude = BitConverter.GetBytes(SzelessegiFokPerc);
            Latitude[3] = SzelessegiFok;

            split = Hosszusag.Split('.');
            HosszusagiFok = byte.Parse(split[0]);
            HosszusagiFokPerc = (uint)Math.Round(double.Parse("0." + split[1], System.Globalization.CultureInfo.InvariantCulture) * 600000);
            Longitude = BitConverter.GetBytes(HosszusagiFokPerc);
            Longitude[3] = HosszusagiFok;
        }

        /// <summary>
        /// Turns a degree byte and a fraction in 600000ths back into "degrees.fraction" text,
        /// taking the eight digits after the point of the float quotient. For 47 and 300000 the
        /// quotient is 0.5, formatted as "0.50000000", so the result is "47.50000000".
        /// </summary>
        private static string FokPerc(byte fok, uint fokperc)
        {
            var perc = ((float)fokperc/600000).ToString("0.00000000", System.Globalization.CultureInfo.InvariantCulture);
            return string.Format("{0}.{1}", fok.ToString(), perc.Split('.')[1]);
        }

        #endregion


        #region Properties
        /// <summary>
        /// The packed wire byte: bit 0x80 marks a valid fix, 0x40 north, 0x20 east, and the low
        /// bits hold the satellite count.
        /// </summary>
        private byte StatuszLatitudeTurnLongitudeTurnMuholdakSzama;

        private byte[] Latitude;
        private byte[] Longitude;
        
        private byte _sebesseg;
        public byte Sebesseg
        {
            get { return _sebesseg; }
            set
            {
                if (_sebesseg != value)
                {
                    _sebesseg = value ;
                    OnPropertyChanged("Sebesseg");
                }
            }
        }

        /// <summary>
        /// Set from the 0x80 flag in FromBytes and from GPS_VALOS in FromDataRow; the DataRow
        /// constructor leaves it at 0.
        /// </summary>
        private byte _statusz;
        /// <summary>
        /// 1, Valós, 0 nem valós
        /// </summary>
        public byte Statusz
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

        private string _valos;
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


        /// <summary>
        /// Degree byte and fraction in 600000ths, taken from the Latitude array in FromBytes or
        /// from Szelesseg in the DataRow constructor.
        /// </summary>
        public byte SzelessegiFok;
        public uint SzelessegiFokPerc;
        /// <summary>
        /// É = 1, D = 0
        /// </summary>
        public byte LatitudeTurn;

        private string _latitudeTurnString;
        /// <summary>
        /// É=É, D=D
        /// </summary>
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

        private string _szelesseg;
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

        public byte HosszusagiFok;
        public uint HosszusagiFokPerc;

        private string _hosszusag;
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
        /// <summary>
        /// K = 1, Ny = 0
        /// </summary>
        public byte LongitudeTurn;
        private string _longitudeTurnString;
        /// <summary>
        /// K=K, Ny=Ny
        /// </summary>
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

        private byte _muholdakSzama;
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

        #endregion

        #region Functions

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendFormat("{0}, ", Valos);
            sb.AppendFormat("{0}, {1}:, ", (char)LatitudeTurn, (char)LongitudeTurn);
            sb.AppendFormat("{0}, {1}, ", Szelesseg, Hosszusag);
            sb.AppendFormat("Sat: {0}, ", MuholdakSzama);
            sb.AppendFormat("V: {0}", Sebesseg);

            return sb.ToString();
        }

        public string ToStringWithTurns()
        {
            var sb = new StringBuilder();

            sb.AppendFormat("{0}, ", Valos);
            sb.AppendFormat("{0}: {1}, ", LatitudeTurnString, Szelesseg);
            sb.AppendFormat("{0}: {1}, ", LongitudeTurnString, Hosszusag);
            sb.AppendFormat("Sat: {0}, ", MuholdakSzama);
            sb.AppendFormat("V: {0}", Sebesseg);
           
            return sb.ToString();
        }

        public string ToStringCsv()
        {
            var sb = new StringBuilder();

            sb.AppendFormat("{0};", Valos);
            sb.AppendFormat("{0};", LatitudeTurnString);
            sb.AppendFormat("{0};", Szelesseg);
            sb.AppendFormat("{0};", LongitudeTurnString);
            sb.AppendFormat("{0};", Hosszusag);
            sb.AppendFormat("{0};", MuholdakSzama);
            sb.AppendFormat("{0}", Sebesseg);

            return sb.ToString();
        }


        /// <summary>
        /// Copies every field from gps, but the two coordinate arrays are assigned by reference, so
        /// both packets then share them. Setters raise PropertyChanged only for values that differ;
        /// the public fields and the packed byte change without notification.
        /// </summary>
        public void Refresh(GPSPacket gps)
        {
            StatuszLatitudeTurnLongitudeTurnMuholdakSzama = gps.StatuszLatitudeTurnLongitudeTurnMuholdakSzama;

            Latitude = gps.Latitude;
            Longitude = gps.Longitude;

            Sebesseg = gps.Sebesseg;
            Statusz = gps.Statusz;
            Valos = gps.Valos;
            SzelessegiFok = gps.SzelessegiFok;
            SzelessegiFokPerc = gps.SzelessegiFokPerc;
            LatitudeTurn = gps.LatitudeTurn;
            LatitudeTurnString = gps.LatitudeTurnString;
            Szelesseg = gps.Szelesseg;
            HosszusagiFok = gps.HosszusagiFok;
            HosszusagiFokPerc = gps.HosszusagiFokPerc;
            Hosszusag = gps.Hosszusag;
            LongitudeTurn = gps.LongitudeTurn;
            LongitudeTurnString = gps.LongitudeTurnString;
            MuholdakSzama = gps.MuholdakSzama;
        }

        /// <summary>
        /// The copy shares the Latitude and Longitude arrays with this packet, because Refresh
        /// assigns them by reference.
        /// </summary>
        public GPSPacket Copy()
        {
            var gps = new GPSPacket();
            gps.Refresh(this);

            return gps;
        }

        /// <summary>
        /// Sets only the display properties, Statusz and the count fields. The packed byte,
        /// coordinate arrays and degree fields keep their earlier values, so ToBytes afterwards
        /// still writes the previous fix. GPS_VALOS must be numeric here, and any value above 0
        /// counts as valid.
        /// </summary>
        public void FromDataRow(DataRow dr)
        {
            Statusz= byte.Parse(dr["GPS_VALOS"].ToString());
            Valos = Statusz > 0 ? "Valós" : "Érvénytelen";
            LatitudeTurnString = dr["GPS_SZELESSEGI_IRANY"].ToString();
            Szelesseg = dr["GPS_SZELESSEG"].ToString();
            LongitudeTurnString = dr["GPS_HOSSZUSAGI_IRANY"].ToString();
            Hosszusag = dr["GPS_HOSSZUSAG"].ToString();
            MuholdakSzama = byte.Parse(dr["GPS_MUHOLDAK_SZAMA"].ToString());
            Sebesseg = byte.Parse(dr["GPS_SEBESSEG"].ToString());
        }

        #endregion

        #region IPacket belső implementáció

        public int GetSize() { return Size; }

        public int GetSizeFromBytes() { return Size; }


        public const int Size = 10;
        
        #region To-From Bytes

        public byte[] ToBytes()
        {
            // The 10-byte layout is the packed flag byte, 4 latitude bytes, 4 longitude bytes and
            // 1 speed byte, which matches Size and the order FromBytes reads.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(StatuszLatitudeTurnLongitudeTurnMuholdakSzama);

                bw.Write(Latitude);                
                bw.Write(Longitude);

                // Sebesseg holds km/h cut down from the knots the device sends; rounding up gives
                // those knots back.
                bw.Write((byte)Math.Ceiling(Sebesseg / KNOT_TO_KMH));

                // Example: 10 knots arrive, FromBytes stores (byte)18.52 = 18 km/h, and the speed
                // write above gives ceil(18 / 1.852) = ceil(9.72) = 10.
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref StatuszLatitudeTurnLongitudeTurnMuholdakSzama);
                // The top three bits become the valid, north and east flags, each stored as 1 or 0
                // together with its matching text.
                Statusz = (StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x80) > 0 ? (byte)1 : (byte)0;
                Valos = Statusz > 0 ? "Valós" : "Érvénytelen";                

                LatitudeTurn = (StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x40) > 0 ? (byte)1 : (byte)0;
                LatitudeTurnString = LatitudeTurn > 0 ? "É" : "D";

                LongitudeTurn = (StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x20) > 0 ? (byte)1 : (byte)0;
                LongitudeTurnString = LongitudeTurn > 0 ? "K" : "Ny";

                // Only bits 0 to 3 form the count; bit 4 is not read.
                MuholdakSzama = (byte)(StatuszLatitudeTurnLongitudeTurnMuholdakSzama & 0x0f);

                // The top byte is whole degrees. The lower three bytes, copied into a zeroed
                // 4-byte buffer, give the fraction in 600000ths. BitConverter uses machine byte
                // order, the same order the DataRow constructor used to build the array.
                Packets.ReadFromReader(br, ref Latitude);
                SzelessegiFok = Latitude[3];
                var tmp = new byte[4];
                Buffer.BlockCopy(Latitude, 0, tmp, 0, 3);
                SzelessegiFokPerc = BitConverter.ToUInt32(tmp, 0);
                Szelesseg = FokPerc(SzelessegiFok,SzelessegiFokPerc);

                Packets.ReadFromReader(br, ref Longitude);
                HosszusagiFok = Longitude[3];
                tmp = new byte[4];
                Buffer.BlockCopy(Longitude, 0, tmp, 0, 3);
                HosszusagiFokPerc = BitConverter.ToUInt32(tmp, 0);
                Hosszusag = FokPerc(HosszusagiFok, HosszusagiFokPerc);

                // Reads the speed straight into the field, then converts knots to km/h; the byte
                // cast truncates, so 10 knots become 18. Writing the field bypasses the Sebesseg
                // setter, so no change notification is raised for it.
                Packets.ReadFromReader(br, ref _sebesseg);

                this._sebesseg = (byte)(this._sebesseg * KNOT_TO_KMH);

            }
        }

        /// <summary>
        /// Kilometres per hour in one knot.
        /// </summary>
        public const double KNOT_TO_KMH = 1.852;
        #endregion

        #endregion
    }
}
